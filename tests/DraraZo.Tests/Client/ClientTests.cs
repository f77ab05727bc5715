using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using DraraZo.Tests.ZZTools;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.ZZTools;
using Xunit;

namespace DraraZo.Tests.Client
{
    /// <summary>
    /// The client's half, joined to the real service on localhost: ZZToolsClient sends a job and
    /// its callback hands the result to the view model that shows it.
    /// </summary>
    [Collection("ZZTools service")]
    public class ClientTests : IDisposable
    {
        private readonly ServiceFixture _service;
        private readonly ZZToolsClient _client;

        public ClientTests(ServiceFixture service)
        {
            _service = service;
            _client = new ZZToolsClient(service.Address);
        }

        public void Dispose()
        {
            _client.Close();
            // The service answers the client that connected last; the tests' own client takes it back.
            _service.Client.InitializeChannel();
        }

        private class View : IAlbumsListView, IMediaListView
        {
            public object DataContext { get; set; }
        }

        [Fact]
        public void TheTopAlbumsReachTheAlbumsList()
        {
            var albums = new AlbumsListViewModel(new View());
            _client.Callback.AlbumsList = albums;

            _client.GetTopAlbumCollection(Guid.NewGuid());

            ServiceFixture.WaitUntil(() => albums.TopAlbums.Any(album => album.SmartAlbumType == SmartAlbumType.Folders), "The top albums did not reach the list.");
            Assert.Equal(LannoLia.DraraZo.Applications.Common.AlbumViewLevel.TopLevel, albums.CurrentAlbumViewLevel);
        }

        [Fact]
        public void DroppedFilesAreImportedAndTheirAlbumShowsThem()
        {
            string dropped = _service.Picture("Dropped", "dropped.jpg", Color.Crimson);
            var media = new MediaListViewModel(new View());
            _client.Callback.MediaList = media;

            _client.ZZToolsScan(ScanState.RunningSingleFile, ImageSizeFilter.MOBILE_PHONE, new List<string> { dropped });
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByPath(dropped) != null, "The dropped file was not imported.");
            _client.GetMediaCollection(Guid.NewGuid(), common.GetMediaItemElementByPath(dropped).AlbumId);

            ServiceFixture.WaitUntil(() => media.Medias.Count == 1, "The album's media did not reach the list.");
            Assert.Equal("dropped.jpg", media.Medias[0].Name);
            media.GenerateThumbnailsForVisibleItems(0, 5);
            Assert.Equal(dropped, media.Medias[0].Thumbnail);
        }
    }
}
