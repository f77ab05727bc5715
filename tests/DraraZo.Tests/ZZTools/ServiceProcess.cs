using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.ZZTools;
using Xunit;

namespace DraraZo.Tests.ZZTools
{
    /// <summary>
    /// The service program run as its users run it, with mono, from a folder of its own whose
    /// config file gives it a data folder and an address on localhost; killed and started again
    /// over the same data folder, it restarts.
    /// </summary>
    public sealed class ServiceProcess : IDisposable
    {
        private readonly string _program;
        private Process _process;

        [DllImport("libc")]
        private static extern int symlink(string target, string link);

        public ServiceProcess(string root)
        {
            DataFolder = Path.Combine(root, "Data");
            string folder = Path.Combine(root, "Program");
            Directory.CreateDirectory(folder);
            string built = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            _program = Path.Combine(folder, Path.GetFileName(typeof(Program).Assembly.Location));
            // Mono reads the config file beside the program's real path: the program is copied,
            // the rest linked.
            File.Copy(typeof(Program).Assembly.Location, _program);
            foreach (string file in Directory.GetFiles(built).Where(file => !File.Exists(Path.Combine(folder, Path.GetFileName(file)))))
            {
                symlink(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ZZTools";
            listener.Stop();
            File.Delete(_program + ".config");
            File.WriteAllText(_program + ".config", "<configuration><appSettings>" +
                "<add key=\"ServiceAddress\" value=\"" + Address + "\" /><add key=\"DataFolder\" value=\"" + DataFolder + "\" />" +
                "<add key=\"ExifTool\" value=\"exiftool\" /><add key=\"Haarcascades\" value=\"/usr/share/opencv4/haarcascades\" />" +
                "</appSettings></configuration>");
        }

        public string DataFolder { get; }

        public string Address { get; }

        /// <summary>
        /// Starts the program, waits until it listens and connects a client that has told it the
        /// client is on.
        /// </summary>
        public IZZToolsService Start(RecordingCallback callback)
        {
            _process = Process.Start(new ProcessStartInfo("mono", "\"" + _program + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            Assert.Contains("listens", _process.StandardOutput.ReadLine());
            IZZToolsService client = ServiceFixture.Connect(() => new DuplexChannelFactory<IZZToolsService>(new InstanceContext(callback), ZZToolsClient.Binding(), Address).CreateChannel(),
                channel => channel.InitializeChannel());
            client.SetScanLoadPerformance(LoadPerformance.NoPause);
            ServiceFixture.Folders(client, callback);
            client.ApplicationOn();
            return client;
        }

        /// <summary>
        /// Stops the program at once, as a crash or a power cut would.
        /// </summary>
        public void Kill()
        {
            _process.Kill();
            _process.WaitForExit();
        }

        /// <summary>
        /// The visible media of the folder's album, by file name, once the catalogue has them.
        /// </summary>
        public static Dictionary<string, int> Media(IZZToolsService client, RecordingCallback callback, string folder, int count)
        {
            AlbumItemElement album = ServiceFixture.WaitForAlbum(client, callback, folder, count);
            return ServiceFixture.Media(client, callback, album.AlbumId).ToDictionary(item => item.MediaItems.Name, item => item.MediaId);
        }

        public void Dispose()
        {
            if (_process != null && !_process.HasExited)
            {
                Kill();
            }
        }
    }
}
