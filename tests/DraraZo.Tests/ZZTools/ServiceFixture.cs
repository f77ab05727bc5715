using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading.Tasks;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.Settings;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.ZZTools;
using Xunit;

namespace DraraZo.Tests.ZZTools
{
    /// <summary>
    /// One ZZTools service for all its tests, composed and hosted as the program does it, with its
    /// data folder in a temporary folder, and a client connected over net.tcp on localhost. Before
    /// the service starts, a scan task is left in the data folder as an interrupted scan leaves it.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private readonly CompositionContainer _container;
        private readonly ServiceHost _host;

        public ServiceFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "DraraZoTests-" + Guid.NewGuid().ToString("N"));
            ZZSettings.DataFolder = Path.Combine(Root, "Data");
            Directory.CreateDirectory(ZZSettings.DataFolder);
            SavedTaskPicture = Picture("Resumed", "saved.jpg", Color.Olive);
            using (FileStream stream = File.Create(Path.Combine(ZZSettings.DataFolder, "MediaTasks.xml")))
            {
                new DataContractSerializer(typeof(List<MediaTask>)).WriteObject(stream,
                    new List<MediaTask> { new MediaTask { FileInfo = new FileInfo(SavedTaskPicture), StateFiles = StateFiles.Create } });
            }

            _container = Program.CreateContainer();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/ZZTools";
            listener.Stop();
            _host = Program.CreateHost(_container.GetExportedValue<IZZToolsService>(), Address);
            _host.Open();

            Callback = new RecordingCallback();
            Client = Connect(() => new DuplexChannelFactory<IZZToolsService>(new InstanceContext(Callback), ZZToolsClient.Binding(), Address).CreateChannel(),
                channel => channel.InitializeChannel());
            // The tests load the machine; the scan must not pause for it.
            Client.SetScanLoadPerformance(LoadPerformance.NoPause);
            Folders(Client, Callback);
            Client.ApplicationOn();
            Callback.Wait("SendTagItemElementCollectionToClient", args => ((List<TagItemElement>)args[2]).Any(tag => tag.Name == "Family"));
        }

        public string Root { get; }

        public string Address { get; }

        public string SavedTaskPicture { get; }

        public IZZToolsService Client { get; }

        public RecordingCallback Callback { get; }

        public T Part<T>()
        {
            return _container.GetExportedValue<T>();
        }

        /// <summary>
        /// Draws a small JPEG of one colour under the test root and gives its path.
        /// </summary>
        public string Picture(string folder, string name, Color color, int width = 64, int height = 48)
        {
            return WritePicture(Path.Combine(Root, folder), name, color, width, height);
        }

        /// <summary>
        /// Draws a small JPEG of one colour in the folder and gives its path.
        /// </summary>
        public static string WritePicture(string directory, string name, Color color, int width = 64, int height = 48)
        {
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(color);
                }
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }

        public static string ExifTool(params string[] arguments)
        {
            var startInfo = new ProcessStartInfo("exiftool", string.Join(" ", arguments.Select(argument => "\"" + argument + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Scans the folder through the service, waits until its pictures are in the catalogue and
        /// gives the folder's album.
        /// </summary>
        public AlbumItemElement Import(string folder, int pictures)
        {
            string directory = Path.Combine(Root, folder);
            Client.ZZToolsScan(LannoLia.DraraZo.Applications.Common.CrawlerService.ScanState.PartialScan,
                LannoLia.DraraZo.Applications.Common.CrawlerService.ImageSizeFilter.All, new List<string> { directory });
            return WaitForAlbum(directory, pictures);
        }

        public AlbumItemElement WaitForAlbum(string directory, int pictures)
        {
            return WaitForAlbum(Client, Callback, directory, pictures);
        }

        /// <summary>
        /// Waits until the folder's album has that many visible media, and gives the album.
        /// </summary>
        public static AlbumItemElement WaitForAlbum(IZZToolsService client, RecordingCallback callback, string directory, int pictures)
        {
            AlbumItemElement album = null;
            WaitUntil(() =>
            {
                album = Folders(client, callback).FirstOrDefault(item => item.Path == directory);
                return album != null && Media(client, callback, album.AlbumId).Count == pictures;
            }, "The pictures of " + directory + " did not reach the catalogue.");
            return album;
        }

        /// <summary>
        /// Waits until the condition holds; fails after 60 seconds.
        /// </summary>
        public static void WaitUntil(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, what);
                System.Threading.Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Makes a connection and runs its first call. Mono's net.tcp listener now and then loses a
        /// connection that comes while it turns to accept the next one, and the client waits for
        /// its answer for ever; such a connection is left and a new one made.
        /// </summary>
        public static T Connect<T>(Func<T> create, Action<T> open)
        {
            for (int attempt = 1; ; attempt++)
            {
                T connection = create();
                if (Task.Run(() => open(connection)).Wait(TimeSpan.FromSeconds(10)))
                {
                    return connection;
                }
                Assert.True(attempt < 3, "The service did not accept the connection.");
            }
        }

        /// <summary>
        /// The visible media of an album, as the client receives them.
        /// </summary>
        public List<MediaItemElement> Media(int albumId)
        {
            return Media(Client, Callback, albumId);
        }

        /// <summary>
        /// The folder albums. Asked before the load, it also opens the service's callback channel
        /// with a single call: under Mono the channel opens at its first call back, and the load's
        /// concurrent calls would race to open it.
        /// </summary>
        public static List<AlbumItemElement> Folders(IZZToolsService client, RecordingCallback callback)
        {
            Guid id = Guid.NewGuid();
            client.GetAlbumCollection(id, SmartAlbumType.Folder);
            return (List<AlbumItemElement>)callback.Wait("AlbumCollectionToClient", args => (Guid)args[0] == id)[1];
        }

        public static List<MediaItemElement> Media(IZZToolsService client, RecordingCallback callback, int albumId)
        {
            Guid id = Guid.NewGuid();
            client.GetMediaCollection(id, albumId);
            return (List<MediaItemElement>)callback.Wait("MediaCollectionToClient", args => (Guid)args[0] == id)[1];
        }

        /// <summary>
        /// The ids of an album's visible media by file name.
        /// </summary>
        public Dictionary<string, int> MediaIds(int albumId)
        {
            return Media(albumId).ToDictionary(item => item.MediaItems.Name, item => item.MediaId);
        }

        public void Dispose()
        {
            try
            {
                ((IClientChannel)Client).Abort();
                _host.Abort();
                Directory.Delete(Root, true);
                _container.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }

    [CollectionDefinition("ZZTools service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
