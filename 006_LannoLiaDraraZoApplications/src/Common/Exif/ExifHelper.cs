using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;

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

        private static readonly string[] _tags =
        {
            "ImageWidth", "ImageHeight", "CreateDate", "GPSPosition", "Orientation", "Make", "Model"
        };

        public static ExifHelper Instance
        {
            get { return _instance.Value; }
        }

        private static string ExifTool
        {
            get { return ConfigurationManager.AppSettings["ExifTool"] ?? "exiftool"; }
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

        private static string Run(IEnumerable<string> arguments)
        {
            var startInfo = new ProcessStartInfo(ExifTool)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                CreateNoWindow = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8
            };
            var quoted = new List<string>();
            foreach (string argument in arguments)
            {
                quoted.Add("\"" + argument.Replace("\"", "\\\"") + "\"");
            }
            startInfo.Arguments = string.Join(" ", quoted);
            using (Process process = Process.Start(startInfo))
            {
                process.ErrorDataReceived += (sender, e) => { };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }
}
