using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

namespace LannoLia.DraraZo.Applications.Common.Settings
{
    /// <summary>
    /// The service's numbered settings, kept as "key=value" lines in ZZSettings.txt in the data
    /// folder. Keys: 3 system watcher, 7 size check, 9/10 core busy, 11 load profile, 12 pause,
    /// 15 importing.
    /// </summary>
    public class ZZSettings
    {
        private static readonly Lazy<ZZSettings> _instance = new Lazy<ZZSettings>(() => new ZZSettings());
        private static string _dataFolder;
        private readonly Dictionary<int, string> _values = new Dictionary<int, string>();
        private readonly string _file;

        private ZZSettings()
        {
            _file = Path.Combine(DataFolder, "ZZSettings.txt");
            if (File.Exists(_file))
            {
                foreach (string line in File.ReadAllLines(_file))
                {
                    int separator = line.IndexOf('=');
                    int key;
                    if (separator > 0 && int.TryParse(line.Substring(0, separator), out key))
                    {
                        _values[key] = line.Substring(separator + 1);
                    }
                }
            }
        }

        public static ZZSettings Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// The folder of the database, settings, saved tasks and logs: appSetting DataFolder, by
        /// default DraraZoData under the public documents folder (where a system has none, under
        /// the user's home folder).
        /// </summary>
        public static string DataFolder
        {
            get
            {
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                if (_dataFolder == null)
                {
                    string folder = ConfigurationManager.AppSettings["DataFolder"];
                    _dataFolder = folder != null ? folder
                        : Path.Combine(documents == string.Empty ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : documents, "DraraZoData");
                }
                return _dataFolder;
            }
            set { _dataFolder = value; }
        }

        /// <summary>
        /// An unknown key gives an empty string.
        /// </summary>
        public string Load(int key)
        {
            lock (_values)
            {
                string value;
                return _values.TryGetValue(key, out value) ? value : string.Empty;
            }
        }

        public bool Save(int key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
                Directory.CreateDirectory(DataFolder);
                File.WriteAllLines(_file, _values.Select(pair => pair.Key + "=" + pair.Value));
                return true;
            }
        }
    }
}
