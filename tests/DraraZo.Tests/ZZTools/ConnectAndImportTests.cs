/*
 * Checks through the shared service fixture that the first start seeds the default categories and
 * tags, that a synchronization request is answered, that a scan task saved from an earlier run is
 * finished during start-up, and that folder and single-file scans put pictures into albums. The
 * tests share the fixture's client and its recording callback with every class in the "ZZTools
 * service" collection. Before a request, a test notes the callback's call count and passes it as
 * since. Callback.Wait then matches only calls that arrived after the request, not replies left
 * over from earlier tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.ZZTools.Default;
using Xunit;

namespace DraraZo.Tests.ZZTools
{
    [Collection("ZZTools service")]
    public class ConnectAndImportTests
    {
        private readonly ServiceFixture _service;

        public ConnectAndImportTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void TheFirstStartCreatesTheDefaultCategoriesAndTagsOnce()
        {
            // The start-up's seeding is run a second time once the catalogue has loaded: the
            // saved task runs at the end of the load.
            _service.WaitForAlbum(Path.GetDirectoryName(_service.SavedTaskPicture), 1);
            // Taken only after the load has finished, so the category reply from the start-up's
            // own seeding is not mistaken for the answer to this request.
            int since = _service.Callback.Count;
            _service.Client.GetCategoryCollection(Guid.NewGuid());
            var categories = (List<CategoryItemElement>)_service.Callback.Wait("SendCategoryItemElementCollectionToClient", null, since)[1];
            Assert.Contains(categories, category => category.CategoryItem.Name == "TagT_TagCategory");
            Assert.Contains(categories, category => category.CategoryItem.Name == "Face_AllFace");

            // Running the seeding again by hand must add nothing: Assert.Single fails if the
            // Family tag or the tag category now appears twice, and the stored IsDefaultNormalTag
            // flag must still read "true".
            _service.Part<IDefaultConstructor>().AddTagAndCategory();
            var entityService = new EntityService();
            Assert.Single(entityService.RetriveAllNormalTags(), tag => tag.Tag.Name == "Family");
            Assert.Single(entityService.RetriveAllCategory(), category => category.Name == "TagT_TagCategory");
            Assert.Equal("true", entityService.GetApplicationDataByKey("IsDefaultNormalTag"));
        }

        [Fact]
        public void SynchronizationSendsTheTopAlbumsAndTheMediaCount()
        {
            int since = _service.Callback.Count;
            _service.Client.SynchronizationRequest();
            // The match skips any top-album collection that has no social network album, so the
            // Folders check below runs on a complete list.
            var tops = (List<AlbumItemElement>)_service.Callback.Wait("AlbumTopCollectionToClient",
                args => ((List<AlbumItemElement>)args[1]).Any(album => album.SmartAlbumItemType == SmartAlbumType.Socialnetwork), since)[1];
            Assert.Contains(tops, album => album.SmartAlbumItemType == SmartAlbumType.Folders);
            // Both waits search from since, so their order does not matter even if the count or
            // the completion arrived before the top albums.
            _service.Callback.Wait("SendMediaItemElementsCountToClient", null, since);
            _service.Callback.Wait("SynchronizationComplete", null, since);
        }

        [Fact]
        public void AScanTaskLeftByAnInterruptedScanIsDoneAtStart()
        {
            _service.WaitForAlbum(Path.GetDirectoryName(_service.SavedTaskPicture), 1);
            // The task for the saved picture must have left the keeper's queue once that picture
            // is in its album. Tasks are compared by full path, and the null-conditional skips any
            // task that has no FileInfo.
            Assert.Equal(0, LannoLia.DraraZo.Applications.Common.Helpers.MediaTaskKeeper.Instance.MediaTasksCollection.Count(task => task.FileInfo?.FullName == _service.SavedTaskPicture));
        }

        [Fact]
        public void AFolderScanAddsItsPicturesToTheFolderAlbum()
        {
            _service.Picture("Import", "a.jpg", Color.Red);
            _service.Picture("Import", "b.png", Color.Blue);
            // A text file in the same folder must be ignored: Import is told to expect two media,
            // and only the two pictures' names are checked.
            File.WriteAllText(Path.Combine(_service.Root, "Import", "notes.txt"), "not a picture");
            int since = _service.Callback.Count;

            AlbumItemElement album = _service.Import("Import", 2);

            Assert.Equal("Import", album.AlbumName);
            // Names are sorted before comparing, so the order in which the scan added them does
            // not matter.
            Assert.Equal(new[] { "a.jpg", "b.png" }, _service.Media(album.AlbumId).Select(media => media.MediaItems.Name).OrderBy(name => name));
            // A new-media report with a count of 1 and a scan-path report ending in a.jpg must be
            // among the calls made after since.
            _service.Callback.Wait("SendNewMediaToClient", args => (int)args[0] == 1, since);
            _service.Callback.Wait("SendScanPathToClient", args => ((string)args[0]).EndsWith("a.jpg"), since);
        }

        [Fact]
        public void AFileScanAddsOnlyThatFile()
        {
            string picture = _service.Picture("Single", "one.jpg", Color.Green);
            // A second picture in the same folder shows that a file scan does not widen to its
            // folder: the album must end up holding one.jpg alone.
            _service.Picture("Single", "other.jpg", Color.Yellow);

            _service.Client.ZZToolsScan(ScanState.FileScan, ImageSizeFilter.All, new List<string> { picture });

            AlbumItemElement album = _service.WaitForAlbum(Path.GetDirectoryName(picture), 1);
            Assert.Equal("one.jpg", _service.Media(album.AlbumId).Single().MediaItems.Name);
        }
    }
}
