/*
 * Declares the scan contract and the folder watcher that feeds it. IDirectoryMonitor raises Change
 * with standard FileSystemEventArgs. IScanMedia covers scans of the whole catalogue, a folder or a
 * file; private and delete requests by id; reruns of saved tasks; social network scans; and the
 * watcher callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ZZTools;

namespace LannoLia.DraraZo.ZZTools.Scan
{
    /// <summary>
    /// Has the same shape as FileSystemEventHandler, so a FileSystemWatcher handler's arguments can
    /// be passed straight on.
    /// </summary>
    public delegate void FileSystemEvent(object sender, FileSystemEventArgs e);

    /// <summary>
    /// Watches a folder tree and hands its changes to IScanMedia.
    /// </summary>
    public interface IDirectoryMonitor
    {
        event FileSystemEvent Change;
    }

    /// <summary>
    /// The import of pictures into the catalogue, and their deletion and privacy.
    /// </summary>
    public interface IScanMedia
    {
        void FullScan();
        void DirectoryScan(DirectoryInfo directoryInfo, RatioFiles ratioFiles, StateFiles stateFiles);
        void FileScan(FileInfo fileInfo, RatioFiles ratioFiles, StateFiles stateFiles);
        void PrivateMedia(Guid idTransaction, List<int> ids, MediaAlbumTag mediaAlbumTag, bool isPrivate, bool allMedia);
        void DeleteMedia(Guid idTransaction, List<int> ids, MediaAlbumTag mediaAlbumTag, bool deleteFromPc, bool allMedia);
        void DeleteCancel();
        void AddTaskScanItems(MediaTask mediaTask);
        void WatchCatalogue();
        void SocialNetworkScan(SocialNetwork socialNetwork);
        void CancelSocialNetworkScan(SocialNetwork socialNetwork);
        void CheckSocialNetworkScan(SocialNetwork socialNetwork);
        /// <summary>
        /// Watcher errors, renames and other changes arrive as three separate calls, matching
        /// FileSystemWatcher's Error, Renamed and Created/Changed/Deleted events.
        /// </summary>
        void SysWatcherError(ErrorEventArgs e);
        void DriveStateRenamed(RenamedEventArgs e);
        void DriveStateChanged(FileSystemEventArgs e);
    }
}
