using System;
using System.Collections.Generic;
using System.IO;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.ZZTools.Scan;
using System.Security.Permissions;
using System.Threading;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// Every caller must hold full trust. The demand is checked when a member of this type is
    /// invoked.
    /// </summary>
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class DirectoryMonitor : IDirectoryMonitor
    {
        private readonly FileSystemWatcher _fileSystemWatcher;
        /// <summary>
        /// Events waiting to settle, one per path, each with the time its path was last seen.
        /// Guarded by locking this dictionary, because watcher callbacks and timer callbacks run on
        /// different threads.
        /// </summary>
        private readonly Dictionary<FileSystemEventArgs, DateTime> _pendingEvents;
        /// <summary>
        /// Created stopped. The first queued event arms it and OnTimeout stops it again, so it only
        /// ticks while something is pending.
        /// </summary>
        private readonly Timer _timer;
        private bool _timerStarted;
        private readonly IScanMedia _scanMedia;
        public DirectoryMonitor(string dirPath, IScanMedia scanMedia)
        {
            _scanMedia = scanMedia;

            _fileSystemWatcher = new FileSystemWatcher();
            _pendingEvents = new Dictionary<FileSystemEventArgs, DateTime>(new PathComparer());

            _fileSystemWatcher.Path = dirPath;
            // Only file and directory names are watched, so Changed is raised mainly for
            // name-related changes and not for content writes.
            _fileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
            _fileSystemWatcher.EnableRaisingEvents = true;
            _fileSystemWatcher.IncludeSubdirectories = true;
            _fileSystemWatcher.InternalBufferSize = 64;
            _fileSystemWatcher.Created += OnChange;
            _fileSystemWatcher.Changed += OnChange;
            _fileSystemWatcher.Deleted += OnChange;
            // Renames skip the settling queue and are passed on at once.
            _fileSystemWatcher.Renamed += OnRenamed;
            _fileSystemWatcher.Error += OnError;

            // Due time and period are both Infinite, so no callback runs until OnChange arms the
            // timer.
            _timer = new Timer(OnTimeout, null, Timeout.Infinite, Timeout.Infinite);
        }

        public event FileSystemEvent Change;

        private void OnError(object sender, ErrorEventArgs e)
        {
            _scanMedia.SysWatcherError(e);
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            _scanMedia.DriveStateRenamed(e);
        }

        /// <summary>
        /// Queues a created, changed or deleted event instead of passing it on at once. A later
        /// event of the same path takes the place of the earlier one. Storing the current time
        /// under the lock lets OnTimeout tell when the path has gone quiet.
        /// </summary>
        private void OnChange(object sender, FileSystemEventArgs e)
        {
            lock (_pendingEvents)
            {
                _pendingEvents.Remove(e);
                _pendingEvents[e] = DateTime.Now;

                // Only the first event after an idle period starts the timer. Later events just
                // add entries, so the 100 ms ticks keep their rhythm.
                if (!_timerStarted)
                {
                    // Ticks every 100 ms. Because readiness needs 75 ms of age, an event is
                    // usually delivered on the first or second tick after it arrives. For example,
                    // an event at t=30 is 70 ms old at t=100 and 170 ms old at t=200, so it goes
                    // out at t=200.
                    _timer.Change(100, 100);
                    _timerStarted = true;
                }
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread. It drains settled events and stops the timer
        /// once nothing is left.
        /// </summary>
        private void OnTimeout(object state)
        {
            try
            {
                List<FileSystemEventArgs> readyPaths;
                lock (_pendingEvents)
                {
                    // Find all events older than 75 milliseconds.
                    readyPaths = FindReadyPaths(_pendingEvents);
                    // Removed inside the lock so that the same event is never delivered twice by
                    // overlapping ticks.
                    readyPaths.ForEach(path => _pendingEvents.Remove(path));

                    // The timer is stopped and the flag cleared in the same lock as OnChange. An
                    // event that arrives right afterwards therefore re-arms the timer rather than
                    // being left waiting.
                    if (_pendingEvents.Count == 0)
                    {
                        // No more events to process.
                        _timer.Change(Timeout.Infinite, Timeout.Infinite);
                        _timerStarted = false;
                    }
                }

                // Delivered outside the lock so that slow scanning does not block the watcher
                // callbacks that enqueue new events.
                foreach (var fileSystemEventArgs in readyPaths)
                {
                    _scanMedia.DriveStateChanged(fileSystemEventArgs);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged here. Letting it escape a timer callback would end the
                // process.
                EventLogs.WriteLog(ex, ELS.EXCEPTION_THREAD_ON_TIMEOUT_DIRECTORY_MONITOR);
            }
            
        }

        /// <summary>
        /// Returns the pending events whose last timestamp is at least 75 ms old. It only reads the
        /// dictionary; the caller removes the results while holding the lock.
        /// </summary>
        private List<FileSystemEventArgs> FindReadyPaths(Dictionary<FileSystemEventArgs, DateTime> events)
        {
            var results = new List<FileSystemEventArgs>();
            var now = DateTime.Now;
            foreach (var pair in events)
            {
                // If the path hasn't triggered an event for at least 75 milliseconds then it's ready to process.
                var interval = now.Subtract(pair.Value).TotalMilliseconds;
                if (interval >= 75)
                {
                    results.Add(pair.Key);
                }
            }

            return results;
        }

        /// <summary>
        /// Events are the same pending entry when they name the same path.
        /// </summary>
        private sealed class PathComparer : IEqualityComparer<FileSystemEventArgs>
        {
            public bool Equals(FileSystemEventArgs x, FileSystemEventArgs y)
            {
                return x.FullPath == y.FullPath;
            }

            public int GetHashCode(FileSystemEventArgs e)
            {
                return e.FullPath.GetHashCode();
            }
        }
    }
}
