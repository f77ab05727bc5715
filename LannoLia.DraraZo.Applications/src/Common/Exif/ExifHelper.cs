using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;

namespace LannoLia.DraraZo.Applications.Common.Exif
{
    /// <summary>
    /// Reads and writes a picture's metadata through ExifTool (appSetting ExifTool, by default
    /// "exiftool" on the PATH). Keys and values are ExifTool's tag names and print formats, e.g.
    /// CreateDate "2014:05:06 12:34:56", GPSPosition "55 deg 45' 36.00\" N, 37 deg 37' 12.00\" E",
    /// Orientation "Rotate 90 CW".
    /// </summary>
    public class ExifHelper
    {
        private static readonly Lazy<ExifHelper> _instance = new Lazy<ExifHelper>(() => new ExifHelper());
        private readonly object _lock = new object();
        private Process _exifTool;
        private StreamWriter _input;

        private static readonly string[] _tags =
        {
            "ImageWidth", "ImageHeight", "CreateDate", "GPSPosition", "Orientation", "Make", "Model"
        };

        private ExifHelper()
        {
            // ExifTool keeps reading until it is told to stop, even after the program is gone.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                if (_exifTool != null && !_exifTool.HasExited)
                {
                    _input.WriteLine("-stay_open");
                    _input.WriteLine("False");
                    _input.Flush();
                }
            };
        }

        public static ExifHelper Instance
        {
            get { return _instance.Value; }
        }

        private static string ExifTool
        {
            get
            {
                string command = ConfigurationManager.AppSettings["ExifTool"];
                return command != null ? command : "exiftool";
            }
        }

        /// <summary>
        /// The tags of the file that ExifTool finds; an unreadable file gives none.
        /// </summary>
        public Dictionary<string, string> ReadExif(string path)
        {
            var exif = new Dictionary<string, string>();
            var arguments = new List<string> { "-s", "-charset", "filename=utf8" };
            foreach (string tag in _tags)
            {
                arguments.Add("-" + tag);
            }
            arguments.Add(path);
            foreach (string line in Run(arguments).Split('\n'))
            {
                int separator = line.IndexOf(':');
                if (separator > 0)
                {
                    exif[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
            return exif;
        }

        /// <summary>
        /// Writes the coordinates into the file's GPS tags, replacing the file.
        /// </summary>
        public void WriteGeoToMedia(string path, double latitude, double longitude)
        {
            Run(new List<string>
            {
                "-overwrite_original", "-charset", "filename=utf8",
                "-GPSLatitude=" + Math.Abs(latitude).ToString(CultureInfo.InvariantCulture),
                "-GPSLatitudeRef=" + (latitude < 0 ? "S" : "N"),
                "-GPSLongitude=" + Math.Abs(longitude).ToString(CultureInfo.InvariantCulture),
                "-GPSLongitudeRef=" + (longitude < 0 ? "W" : "E"),
                path
            });
        }

        /// <summary>
        /// One ExifTool process stays open and takes the requests one after another, each ended by
        /// -execute; its answer ends with the line {ready}.
        /// </summary>
        private string Run(IEnumerable<string> arguments)
        {
            lock (_lock)
            {
                if (_exifTool == null || _exifTool.HasExited)
                {
                    _exifTool = Process.Start(new ProcessStartInfo(ExifTool, "-stay_open True -@ -")
                    {
                        UseShellExecute = false,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        StandardOutputEncoding = Encoding.UTF8
                    });
                    _input = new StreamWriter(_exifTool.StandardInput.BaseStream, new UTF8Encoding(false)) { NewLine = "\n" };
                }
                foreach (string argument in arguments)
                {
                    _input.WriteLine(argument);
                }
                _input.WriteLine("-execute");
                _input.Flush();
                var output = new StringBuilder();
                string line;
                while ((line = _exifTool.StandardOutput.ReadLine()) != null && line != "{ready}")
                {
                    output.AppendLine(line);
                }
                return output.ToString();
            }
        }
    }
}
