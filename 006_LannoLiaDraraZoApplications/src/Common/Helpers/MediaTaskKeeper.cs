using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using LannoLia.DraraZo.Applications.Common.Settings;

namespace LannoLia.DraraZo.Applications.Common.Helpers
{
    /// <summary>
    /// The media tasks not yet done. They are saved to MediaTasks.xml in the data folder on every
    /// change, so that the tasks of an interrupted scan are found again after a restart.
    /// </summary>
    public class MediaTaskKeeper
    {
        private static readonly Lazy<MediaTaskKeeper> _instance = new Lazy<MediaTaskKeeper>(() => new MediaTaskKeeper());
        private static readonly DataContractSerializer _serializer = new DataContractSerializer(typeof(List<MediaTask>));
        private readonly List<MediaTask> _mediaTasks;
        private readonly string _file;

        public readonly object locks = new object();

        private MediaTaskKeeper()
        {
            _file = Path.Combine(ZZSettings.DataFolder, "MediaTasks.xml");
            _mediaTasks = new List<MediaTask>();
            try
            {
                if (File.Exists(_file))
                {
                    using (FileStream stream = File.OpenRead(_file))
                    {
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
                if (!_mediaTasks.Contains(mediaTask))
                {
                    _mediaTasks.Add(mediaTask);
                    Save();
                }
            }
        }

        public void DeleteMediaTask(MediaTask mediaTask)
        {
            lock (locks)
            {
                if (_mediaTasks.Remove(mediaTask))
                {
                    Save();
                }
            }
        }

        public void CleanAllTask()
        {
            lock (locks)
            {
                _mediaTasks.Clear();
                Save();
            }
        }

        private void Save()
        {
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
