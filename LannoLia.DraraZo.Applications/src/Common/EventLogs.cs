/*
 * Appends one text line per call to ZZTools.log in the settings data folder, tagging each line
 * with the ELS value of the code that wrote it. Both overloads end in the string overload, which
 * serializes writers inside the process with one lock and swallows every I/O error, so a logging
 * call cannot break its caller.
 */
using System;
using System.IO;
using LannoLia.DraraZo.Applications.Common.Settings;

namespace LannoLia.DraraZo.Applications.Common
{
    /// <summary>
    /// The place in the code that writes a log entry.
    /// </summary>
    public enum ELS
    {
        /// <summary>
        /// Each member's name is written between brackets in the log line, so renaming a member
        /// changes the text that later lines carry.
        /// </summary>
        AddFaceItemElementsByFaceId,
        DeleteSmartAlbumItemElements,
        ERROR_SEARCH_BAD_VALUES,
        EXCEPTION_THREAD_ON_TIMEOUT_DIRECTORY_MONITOR,
        FilesArrayChanged_16,
        GetAllMediaByPartPath,
        GetAllPersonIdTagItemElement,
        GetDuplicateMediaItemElementsByMediaIds,
        GetFaceIdByFaceIds,
        GetFaceItemElementsByTagId,
        GetMediaItemElementByMediaId,
        GetMediaItemElementByPath,
        L70,
        L71,
        L72,
        L73,
        L74,
        L75,
        L76,
        MEDIA_MEDIA_TO_GEO_LOCATION,
        MediaWork_57,
        NetServices,
        PerformanceTimerTick,
        RefreshTagBundleByAlbum,
        ScanCoreAddTaskToScanCore,
        ScanCoreChiefCore,
        ScanCoreChiefCoreAssist,
        ScanCoreChiefCoreQueue,
        ScanCoreFaceCore,
        ScanCoreInitCurentLoadPerformance,
        ScanCoreSwCore,
        SystemWatcher,
        TAG_CREATE_TRAVEL_TAG,
        TAG_CREATE_DOCUMENTS_TAG,
        TAG_CREATE_PETS_TAG,
        WriteExifInformation_108,
        WriteExifInformation_109,
        WriteExifInformation_56,
        _105_GetLBPH_ZZToolsClientService,
        _59_ZZToolsScan_ZZToolsClientService,
        _64_AddMediaToFace,
        _77_AddAlbumSync,
        _78_AddCategory,
        _79_AddSmartAlbum,
        _79_AddTagToFace,
        _80_AddTag,
        _81_AddTagFace,
        _82_AddTagGeo,
        _83_AddMediaToTag,
        _84_AddTagToFace,
        _85_AddSaveTask
    }

    /// <summary>
    /// Appends entries to ZZTools.log in the data folder. Logging never throws.
    /// </summary>
    public static class EventLogs
    {
        private static readonly object _lock = new object();

        public static void WriteLog(Exception exception, ELS els)
        {
            // exception must not be null: ToString runs here, outside the try of the other
            // overload, and its text includes the stack trace and inner exceptions.
            WriteLog(exception.ToString(), els);
        }

        public static void WriteLog(string message, ELS els)
        {
            try
            {
                lock (_lock)
                {
                    // Runs on every write, so a data folder removed while running is recreated; it
                    // does nothing when the folder exists.
                    Directory.CreateDirectory(ZZSettings.DataFolder);
                    // Line layout: local time in the sortable "s" pattern without a zone, then the
                    // ELS name in brackets, then the message.
                    File.AppendAllText(Path.Combine(ZZSettings.DataFolder, "ZZTools.log"),
                        DateTime.Now.ToString("s") + " [" + els + "] " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
