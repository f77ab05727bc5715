/*
 * Turns catalogue scans, watcher events and client requests into MediaTask objects. Each task is
 * first recorded with MediaTaskKeeper, then wrapped in a Task that calls one of the inherited
 * ZZMedia workers, and handed to the scan core with a priority: High for single files and id
 * requests, Medium for folders, Low for full scans and restarts. Every wrapped task gets the scan
 * core's pause token and waits on its worker, so the core sees the task end only when the work is
 * done. The album collection of IZZToolsCommonService is read under a lock on the collection
 * itself. The monitor dictionary and the social-network set each have their own lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.DTO;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.ZZTools.Common;
using LannoLia.DraraZo.ZZTools.Core;
using LannoLia.DraraZo.ZZTools.Services;
using SocialNetworks;

namespace LannoLia.DraraZo.ZZTools.Scan
{
    /// <summary>
    /// Turns scan, delete and private requests into media tasks: each task is kept by
    /// MediaTaskKeeper and run on the scan core through ZZMedia's add, delete and private work.
    /// Every scanned folder is watched; while the system watcher is on, files created, deleted or
    /// renamed there are scanned or deleted too.
    /// </summary>
    [Export(typeof(IScanMedia))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ScanMedia : ZZMedia, IScanMedia
    {
        private readonly IScanCore _scanCore;
        private readonly IZZToolsCommonService _zzToolsCommonService;
        private readonly INotificationZZToolsService _notificationZzToolsCallback;
        private readonly IEntityService _entityService;
        /// <summary>
        /// One monitor per path, keyed by the exact string, so "C:\a" and "C:\a\" count as
        /// different folders. Watch adds entries and nothing here removes them.
        /// </summary>
        private readonly Dictionary<string, DirectoryMonitor> _monitors = new Dictionary<string, DirectoryMonitor>();
        /// <summary>
        /// Networks whose scan is marked as in progress; CheckSocialNetworkScan reports membership
        /// in this set to the client.
        /// </summary>
        private readonly HashSet<SocialNetwork> _socialNetworkScans = new HashSet<SocialNetwork>();

        [ImportingConstructor]
        public ScanMedia(IScanCore scanCore, IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback)
        {
            _scanCore = scanCore;
            _zzToolsCommonService = zzToolsCommonService;
            _notificationZzToolsCallback = notificationZzToolsCallback;
            // One EntityService is made here and passed to every worker task, so all tasks from
            // this instance share it.
            _entityService = new EntityService();
        }

        /// <summary>
        /// Scans the pictures folder and every folder already in the catalogue: pictures not in the
        /// catalogue are added and media whose file is gone are deleted.
        /// </summary>
        public void FullScan()
        {
            List<string> roots;
            lock (_zzToolsCommonService.AlbumItemElements)
            {
                // Folder-album paths are copied under the lock, so the long disk walk below does
                // not hold the album list.
                roots = _zzToolsCommonService.AlbumItemElements
                    .Where(album => album.SmartAlbumItemType == SmartAlbumType.Folder && album.Path != null)
                    .Select(album => album.Path).ToList();
            }
            // My Pictures is always a root, even before any folder album exists. If it is also an
            // album path, Distinct below drops the duplicate.
            roots.Add(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
            // Runs on the thread pool. FullScan returns before any file is checked, and failures
            // reach only the event log.
            Task.Run(() =>
            {
                // This stays true while files are collected and tasks queued, not while the queued
                // tasks run. The finally block resets it even after an exception.
                _scanCore.IsImportingNow = true;
                try
                {
                    // Union of the pictures on disk and the media the catalogue holds under each
                    // root. The HashSet merges paths that are found both ways.
                    var files = new HashSet<string>();
                    foreach (string root in roots.Where(root => root != string.Empty && Directory.Exists(root)).Distinct())
                    {
                        Watch(root);
                        files.UnionWith(Pictures(new DirectoryInfo(root), SearchOption.AllDirectories).Select(file => file.FullName));
                        files.UnionWith(_zzToolsCommonService.GetAllMediaByPartPath(new DirectoryInfo(root)).Select(media => media.MediaPath));
                    }
                    // Keeps only mismatches. A picture on disk with no media item (true vs false)
                    // is queued as Create. A catalogue path whose file is gone (false vs true) is
                    // queued as Delete by path. A path that is present on both sides is skipped.
                    foreach (string file in files.Where(file => File.Exists(file) != (_zzToolsCommonService.GetMediaItemElementByPath(file) != null)))
                    {
                        Queue(File.Exists(file)
                            ? new MediaTask { FileInfo = new FileInfo(file), StateFiles = StateFiles.Create }
                            : new MediaTask { FileInfo = new FileInfo(file), StateFiles = StateFiles.Delete, WhatDelete = WhatDelete.MediaByPath, MediaPath = file },
                            CorePriority.Low, true);
                    }
                }
                catch (Exception ex)
                {
                    EventLogs.WriteLog(ex, ELS.FilesArrayChanged_16);
                }
                finally
                {
                    _scanCore.IsImportingNow = false;
                }
            });
        }

        /// <summary>
        /// Adds the pictures of the folder and its subfolders; deleted media found again are
        /// restored.
        /// </summary>
        public void DirectoryScan(DirectoryInfo directoryInfo, RatioFiles ratioFiles, StateFiles stateFiles)
        {
            // Watch keeps at most one monitor per path, so rescanning a folder adds no second
            // monitor.
            Watch(directoryInfo.FullName);
            foreach (FileInfo file in Pictures(directoryInfo, SearchOption.AllDirectories))
            {
                // StateFiles comes from the caller and is stored in the task. AddTaskScanItems
                // later uses it to choose a worker when the task is rerun.
                Queue(new MediaTask { FileInfo = file, StateFiles = stateFiles }, CorePriority.Medium, false);
            }
        }

        public void FileScan(FileInfo fileInfo, RatioFiles ratioFiles, StateFiles stateFiles)
        {
            // The extension is lower-cased before the lookup, so ".JPG" and ".jpg" are treated
            // alike.
            if (ExtentionFilters.ImageExtensions.Contains(fileInfo.Extension.ToLower()))
            {
                // Single files go in at High priority, ahead of folder scans (Medium) and full
                // scans (Low).
                Queue(new MediaTask { FileInfo = fileInfo, StateFiles = stateFiles }, CorePriority.High, false);
            }
        }

        /// <summary>
        /// Makes media private or public again; for albums, their media (with allMedia, also those
        /// already hidden).
        /// </summary>
        public void PrivateMedia(Guid idTransaction, List<int> ids, MediaAlbumTag mediaAlbumTag, bool isPrivate, bool allMedia)
        {
            MediaTask mediaTask = IdTask(ids, mediaAlbumTag, allMedia);
            mediaTask.IsPrivate = isPrivate;
            // PrivateById is how AddTaskScanItems tells a saved private task from a delete task
            // when it reruns it.
            mediaTask.WhatDelete = WhatDelete.PrivateById;
            MediaTaskKeeper.Instance.AddMediaTask(mediaTask);
            _scanCore.AddTaskToScanCore(new Task(() => PriavteMediaByMediaIds(idTransaction, mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService).Wait()), CorePriority.High);
        }

        /// <summary>
        /// Deletes media from the catalogue, and with deleteFromPc their files too. Album ids are
        /// folder albums; an id that is no folder album but a smart album deletes that smart
        /// album.
        /// </summary>
        public void DeleteMedia(Guid idTransaction, List<int> ids, MediaAlbumTag mediaAlbumTag, bool deleteFromPc, bool allMedia)
        {
            if (mediaAlbumTag == MediaAlbumTag.Album)
            {
                List<int> smartAlbumIds;
                lock (_zzToolsCommonService.AlbumItemElements)
                {
                    // An id counts as a smart-album candidate only if no entry in the album list
                    // has it. The next line keeps it only if a smart album is found for it. That
                    // second check runs outside the lock.
                    smartAlbumIds = ids.Where(id => _zzToolsCommonService.AlbumItemElements.All(album => album.AlbumId != id)).ToList();
                }
                smartAlbumIds = smartAlbumIds.Where(id => _zzToolsCommonService.GetAlbumTopItemElementBySmartAlbumId(id) != null).ToList();
                if (smartAlbumIds.Count > 0)
                {
                    // The smart-album ids fill both AlbumIds and MediaIds. This task is queued
                    // directly, without being recorded with MediaTaskKeeper.
                    var smartAlbumTask = new MediaTask { AlbumIds = smartAlbumIds, MediaIds = smartAlbumIds };
                    _scanCore.AddTaskToScanCore(new Task(() => DeleteSmartAlbumBySmartAlbumIds(idTransaction, smartAlbumTask, _scanCore.PauseChiefTokenSource.Token, _entityService).Wait()), CorePriority.High);
                    // Example: for ids {3, 7, 9} where 7 is a smart album, 7 is deleted as a smart
                    // album and 3 and 9 go on as folder albums. If every id was a smart album,
                    // nothing more is queued.
                    ids = ids.Except(smartAlbumIds).ToList();
                    if (ids.Count == 0)
                    {
                        return;
                    }
                }
            }
            MediaTask mediaTask = IdTask(ids, mediaAlbumTag, allMedia);
            mediaTask.DeleteFromPc = deleteFromPc;
            mediaTask.WhatDelete = WhatDelete.MediaById;
            // Recorded before queuing, so a delete that has not yet run can still be rerun through
            // AddTaskScanItems.
            MediaTaskKeeper.Instance.AddMediaTask(mediaTask);
            _scanCore.AddTaskToScanCore(new Task(() => DeleteMediaByMediaIds(idTransaction, mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService).Wait()), CorePriority.High);
        }

        public void DeleteCancel()
        {
            // Blocks the caller until the inherited cancel work completes.
            DeleteCancelMedias().Wait();
        }

        /// <summary>
        /// Runs a task saved before the service stopped.
        /// </summary>
        public void AddTaskScanItems(MediaTask mediaTask)
        {
            // Delete-by-path tasks from Deleted or FullScan also carry a FileInfo. Unless marked
            // Continue, they go to AddMediaByFullScan, just as Queue first sent them. Tasks
            // without a FileInfo are id tasks.
            if (mediaTask.FileInfo != null)
            {
                // The client's folder and file scans keep their tasks as Continue.
                _scanCore.AddTaskToScanCore(new Task(() => (mediaTask.StateFiles == StateFiles.Continue
                    ? AddMediaByFromClient(mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService)
                    : AddMediaByFullScan(mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService)).Wait()), CorePriority.Low);
            }
            else if (mediaTask.WhatDelete == WhatDelete.PrivateById)
            {
                // The task holds no caller transaction, so a fresh Guid is made.
                _scanCore.AddTaskToScanCore(new Task(() => PriavteMediaByMediaIds(Guid.NewGuid(), mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService).Wait()), CorePriority.Low);
            }
            else
            {
                // Any other task without a FileInfo is rerun as a delete by id.
                _scanCore.AddTaskToScanCore(new Task(() => DeleteMediaByMediaIds(Guid.NewGuid(), mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService).Wait()), CorePriority.Low);
            }
        }

        /// <summary>
        /// Social networks need their sign-in services, which answer through a stand-in: the scan
        /// ends at once, unsigned.
        /// </summary>
        public void SocialNetworkScan(SocialNetwork socialNetwork)
        {
            // Marked before sign-in, so a CheckSocialNetworkScan made during sign-in reports the
            // network as importing.
            lock (_socialNetworkScans)
            {
                _socialNetworkScans.Add(socialNetwork);
            }
            // If sign-in fails, the mark is removed and the client is told the state is false. The
            // completion notice is sent in both cases, and on success the mark stays.
            if (!SocialNetworkClient.SignIn(socialNetwork.ToString()))
            {
                CancelSocialNetworkScan(socialNetwork);
            }
            _notificationZzToolsCallback.SendSocialNetworkScanCompleteToClient(socialNetwork);
        }

        public void CancelSocialNetworkScan(SocialNetwork socialNetwork)
        {
            lock (_socialNetworkScans)
            {
                _socialNetworkScans.Remove(socialNetwork);
            }
            CheckSocialNetworkScan(socialNetwork);
        }

        public void CheckSocialNetworkScan(SocialNetwork socialNetwork)
        {
            bool isImporting;
            lock (_socialNetworkScans)
            {
                // Membership is read under the lock. The client call happens after release, so a
                // slow callback does not hold the set.
                isImporting = _socialNetworkScans.Contains(socialNetwork);
            }
            _notificationZzToolsCallback.SendSocialNetworkStateToClient(socialNetwork, isImporting);
        }

        public void SysWatcherError(ErrorEventArgs e)
        {
            EventLogs.WriteLog(e.GetException(), ELS.SystemWatcher);
        }

        public void DriveStateRenamed(RenamedEventArgs e)
        {
            if (_scanCore.IsSystemWatcher)
            {
                // A rename is handled as a delete of the old path followed by a create of the new
                // one. Deleted reads the catalogue now, before any queued task runs.
                Deleted(e.OldFullPath);
                Created(e.FullPath);
            }
        }

        public void DriveStateChanged(FileSystemEventArgs e)
        {
            // With the system watcher off, events are dropped, not saved for later.
            if (_scanCore.IsSystemWatcher)
            {
                if (e.ChangeType == WatcherChangeTypes.Deleted)
                {
                    Deleted(e.FullPath);
                }
                else
                {
                    // Created, Changed and any other type all land here. A changed picture is
                    // therefore queued for scanning again.
                    Created(e.FullPath);
                }
            }
        }

        private void Created(string path)
        {
            // The path is checked when the event is handled. If it has already disappeared again,
            // neither branch runs.
            if (File.Exists(path))
            {
                FileScan(new FileInfo(path), RatioFiles.Part, StateFiles.Create);
            }
            else if (Directory.Exists(path))
            {
                DirectoryScan(new DirectoryInfo(path), RatioFiles.Part, StateFiles.Create);
            }
        }

        /// <summary>
        /// A deleted file deletes its media; a deleted folder, the media under it.
        /// </summary>
        private void Deleted(string path)
        {
            var paths = new List<string> { path };
            // A deleted file contributes its own path. A deleted folder adds, through
            // GetAllMediaByPartPath, the media stored under it.
            paths.AddRange(_zzToolsCommonService.GetAllMediaByPartPath(new DirectoryInfo(path)).Select(media => media.MediaPath));
            // Only paths still in the catalogue are queued, so an unknown path or a duplicate
            // queues nothing more.
            foreach (string mediaPath in paths.Distinct().Where(mediaPath => _zzToolsCommonService.GetMediaItemElementByPath(mediaPath) != null))
            {
                Queue(new MediaTask { FileInfo = new FileInfo(mediaPath), StateFiles = StateFiles.Delete, WhatDelete = WhatDelete.MediaByPath, MediaPath = mediaPath }, CorePriority.High, true);
            }
        }

        private void Queue(MediaTask mediaTask, CorePriority corePriority, bool onlyNew)
        {
            // Recorded before queuing, so a task that has not started is still kept for
            // AddTaskScanItems to rerun.
            MediaTaskKeeper.Instance.AddMediaTask(mediaTask);
            // onlyNew chooses AddMediaByFullScan (full scans and deletes by path) over
            // AddMediaByFromClient (client and watcher scans).
            _scanCore.AddTaskToScanCore(onlyNew
                ? new Task(() => AddMediaByFullScan(mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService).Wait())
                : new Task(() => AddMediaByFromClient(mediaTask, _scanCore.PauseChiefTokenSource.Token, _entityService).Wait()), corePriority);
        }

        /// <summary>
        /// For albums, the ids are album ids, and allMedia chooses between GetAllMediaIdsByMediaIds
        /// and GetMediaIdsByMediaIds to expand them. Otherwise the ids are media ids used as given,
        /// and AlbumIds stays unset.
        /// </summary>
        private MediaTask IdTask(List<int> ids, MediaAlbumTag mediaAlbumTag, bool allMedia)
        {
            if (mediaAlbumTag == MediaAlbumTag.Album)
            {
                return new MediaTask
                {
                    AlbumIds = ids,
                    MediaIds = allMedia ? _zzToolsCommonService.GetAllMediaIdsByMediaIds(ids) : _zzToolsCommonService.GetMediaIdsByMediaIds(ids)
                };
            }
            return new MediaTask { MediaIds = ids };
        }

        private static IEnumerable<FileInfo> Pictures(DirectoryInfo directoryInfo, SearchOption searchOption)
        {
            // Enumerated lazily and filtered with the same lower-cased extension rule as FileScan.
            return directoryInfo.EnumerateFiles("*", searchOption)
                .Where(file => ExtentionFilters.ImageExtensions.Contains(file.Extension.ToLower()));
        }

        /// <summary>
        /// With the system watcher on, watches the catalogue's folders, as the scans that found
        /// them did.
        /// </summary>
        public void WatchCatalogue()
        {
            if (!_scanCore.IsSystemWatcher)
            {
                return;
            }
            List<string> folders;
            lock (_zzToolsCommonService.AlbumItemElements)
            {
                folders = _zzToolsCommonService.AlbumItemElements
                    .Where(album => album.SmartAlbumItemType == SmartAlbumType.Folder && Directory.Exists(album.Path))
                    .Select(album => album.Path).ToList();
            }
            folders.ForEach(Watch);
        }

        private void Watch(string path)
        {
            lock (_monitors)
            {
                // The check and the insert happen under one lock, so two scans of the same folder
                // cannot create two monitors.
                if (!_monitors.ContainsKey(path))
                {
                    try
                    {
                        _monitors[path] = new DirectoryMonitor(path, this);
                    }
                    catch (Exception ex)
                    {
                        // A monitor that fails to construct is logged and not stored, so a later
                        // Watch of that path tries again.
                        EventLogs.WriteLog(ex, ELS.SystemWatcher);
                    }
                }
            }
        }
    }
}
