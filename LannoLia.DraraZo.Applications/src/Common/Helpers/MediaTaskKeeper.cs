/*
 * Keeps one process-wide list of pending MediaTask items that survives restarts. Add, delete and
 * clear change the list under locks and only raise a dirty flag; a timer checks the flag every
 * second and, when it is set, rewrites the whole XML file with DataContractSerializer. The
 * constructor reloads the file, so the first access to Instance restores the tasks of an earlier
 * run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using LannoLia.DraraZo.Applications.Common.Settings;

namespace LannoLia.DraraZo.Applications.Common.Helpers
{
    /// <summary>
    /// The media tasks not yet done. They are saved to MediaTasks.xml in the data folder within a
    /// second of a change, so that the tasks of an interrupted scan are found again after a
    /// restart; a large scan does not rewrite the file for every picture.
    /// </summary>
    public class MediaTaskKeeper
    {
        /// <summary>
        /// Lazy makes construction, and with it the file load and the timer start, happen once, on
        /// first use of Instance.
        /// </summary>
        private static readonly Lazy<MediaTaskKeeper> _instance = new Lazy<MediaTaskKeeper>(() => new MediaTaskKeeper());
        private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(List<MediaTask>));
        private readonly List<MediaTask> _mediaTasks;
        private readonly string _file;
        private readonly Timer _saveTimer;
        private bool _isChanged;

        /// <summary>
        /// The same lock guards every change, TaskCount and the save, so holding it also keeps a
        /// save from running mid-enumeration.
        /// </summary>
        public readonly object locks = new object();

        private MediaTaskKeeper()
        {
            _file = Path.Combine(ZZSettings.DataFolder, "MediaTasks.xml");
            // Started before the list is loaded, but Save writes nothing until a change raises the
            // flag.
            _saveTimer = new Timer(state => Save(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
            _mediaTasks = new List<MediaTask>();
            try
            {
                if (File.Exists(_file))
                {
                    using (FileStream stream = File.OpenRead(_file))
                    {
                        // On a read or format error, the empty list made above is kept and the
                        // error is logged.
                        _mediaTasks = (List<MediaTask>)_serializer.ReadObject(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS._85_AddSaveTask);
            }
        }

        public static MediaTaskKeeper Instance
        {
            get { return _instance.Value; }
        }

        public int TaskCount
        {
            get
            {
                lock (locks)
                {
                    return _mediaTasks.Count;
                }
            }
        }

        /// <summary>
        /// Enumerate it only while holding locks.
        /// </summary>
        public IEnumerable<MediaTask> MediaTasksCollection
        {
            get { return _mediaTasks; }
        }

        public void AddMediaTask(MediaTask mediaTask)
        {
            lock (locks)
            {
                // Duplicates, as judged by MediaTask's Equals, are ignored and leave the flag
                // unchanged.
                if (!_mediaTasks.Contains(mediaTask))
                {
                    _mediaTasks.Add(mediaTask);
                    _isChanged = true;
                }
            }
        }

        public void DeleteMediaTask(MediaTask mediaTask)
        {
            lock (locks)
            {
                // Remove returns false when the task is absent, so only a real removal raises the
                // flag.
                _isChanged |= _mediaTasks.Remove(mediaTask);
            }
        }

        public void CleanAllTask()
        {
            lock (locks)
            {
                _mediaTasks.Clear();
                _isChanged = true;
            }
        }

        private void Save()
        {
            lock (locks)
            {
                if (!_isChanged)
                {
                    return;
                }
                // Cleared before writing: if the write fails, the file stays as it was until the
                // next change raises the flag again.
                _isChanged = false;
                try
                {
                    Directory.CreateDirectory(ZZSettings.DataFolder);
                    using (FileStream stream = File.Create(_file))
                    {
                        _serializer.WriteObject(stream, _mediaTasks);
                    }
                }
                catch (Exception ex)
                {
                    EventLogs.WriteLog(ex, ELS._85_AddSaveTask);
                }
            }
        }
    }
}
