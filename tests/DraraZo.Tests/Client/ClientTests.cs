/*
 * Drives the client side of DraraZo against a service running on the local machine, shared with
 * other test classes through ServiceFixture. Each test builds the view models it needs on plain
 * View objects, hangs them on the client's callback, and starts a command or a client request. It
 * then polls with ServiceFixture.WaitUntil, because answers reach the view models later through
 * the callback, and it reads the service's catalogue through _service.Part to see the effect
 * there. The constructor connects a fresh client per test, and Dispose hands the service back to
 * the fixture's own client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using DraraZo.Tests.ZZTools;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Controllers;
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
        /// <summary>
        /// The service shared by the whole collection. Its pictures, folders under Root and
        /// catalogue outlive each test, which is why every test writes into a folder with a name of
        /// its own.
        /// </summary>
        private readonly ServiceFixture _service;
        /// <summary>
        /// The client this test connects; the constructor also makes it ZZToolsClient.Instance, the
        /// client seen by code that reaches for the static instance.
        /// </summary>
        private readonly ZZToolsClient _client;

        public ClientTests(ServiceFixture service)
        {
            _service = service;
            // Connect is given a factory and the step that opens the channel; per the note in
            // Dispose, the service then answers this client.
            _client = ServiceFixture.Connect(() => new ZZToolsClient(service.Address), client => client.InitializeChannel());
            ZZToolsClient.Instance = _client;
        }

        public void Dispose()
        {
            _client.Close();
            // Cleared so that no later test finds a closed client in the static instance.
            ZZToolsClient.Instance = null;
            // The service answers the client that connected last; the tests' own client takes it back.
            _service.Client.InitializeChannel();
        }

        /// <summary>
        /// The client's views, where WPF is not: one for each view contract, as the views the
        /// Presentation assembly exports.
        /// </summary>
        private class ViewExports : ExportProvider
        {
            private readonly Dictionary<string, View> _views = new Dictionary<string, View>();

            protected override IEnumerable<Export> GetExportsCore(ImportDefinition definition, AtomicComposition atomicComposition)
            {
                // The import's contract name is looked up as a type in the assembly that declares
                // IMainView. Contracts that are not interfaces View implements, such as view
                // models or services, get no export here and are left to the AssemblyCatalog.
                Type contract = typeof(IMainView).Assembly.GetType(definition.ContractName);
                if (contract == null || !contract.IsInterface || !contract.IsAssignableFrom(typeof(View)))
                {
                    return Enumerable.Empty<Export>();
                }
                // MEF matches a typed import against the ExportTypeIdentity metadata, so without
                // this entry the export would not satisfy the import.
                var metadata = new Dictionary<string, object> { { CompositionConstants.ExportTypeIdentityMetadataName, definition.ContractName } };
                // The view is made on first use and kept by contract name, so every import of one
                // view contract gets the same View while each contract gets its own. For example,
                // two parts importing IMainView share one instance.
                return new[] { new Export(definition.ContractName, metadata, () => _views.TryGetValue(definition.ContractName, out View view) ? view : _views[definition.ContractName] = new View()) };
            }
        }

        [Fact]
        public void TheClientStartsFromItsCompositionAndShowsTheAlbumsPageWithTheServicesAlbums()
        {
            // Joins the real application parts with the fake views above, so the controller and
            // view models are composed as in the application.
            using (var container = new CompositionContainer(new AssemblyCatalog(typeof(ApplicationController).Assembly), new ViewExports()))
            {
                var controller = container.GetExportedValue<ApplicationController>();

                // Run starts the application; the albums, the first sync and the start wizard
                // checked below all arrive after it through the service's callbacks.
                controller.Run();

                MainViewModel main = container.GetExportedValue<MainViewModel>();
                AlbumsListViewModel albums = container.GetExportedValue<AlbumsListViewModel>();
                // Waited for, since the top albums come back through the callback after Run has
                // returned.
                ServiceFixture.WaitUntil(() => albums.TopAlbums.Any(album => album.SmartAlbumType == SmartAlbumType.Folders), "The albums page did not get the top albums.");
                Assert.True(main.IsAlbumsPage);
                ServiceFixture.WaitUntil(() => main.StartWizard.IsShown, "The start wizard did not follow the first sync.");
                // By the time the wizard shows, the initialization dialog is expected to be hidden
                // again.
                Assert.False(((View)main.InitializationDialog).IsShown);
                Assert.NotNull(main.PreferencesDialog);
                Assert.NotNull(container.GetExportedValue<MediaTimelineViewModel>().BigPreview);
            }
        }

        [Fact]
        public void AClientStartedAfterAnotherHasExitedGetsTheWholeCatalogueAgain()
        {
            // The reload runs on a service of its own, so that its work does not hold up the others' tests.
            string root = Path.Combine(Path.GetTempPath(), "DraraZoAgain-" + Guid.NewGuid().ToString("N"));
            using (var service = new ServiceProcess(root))
            {
                // A single picture in a fresh root, so this service's catalogue holds exactly one
                // medium and the count asserted below is 1.
                string picture = ServiceFixture.WritePicture(Path.Combine(root, "Again"), "again.jpg", Color.Plum);
                // ExifTool sets the capture date to today one year back, in its yyyy:MM:dd time
                // form. The picture therefore falls on this day of an earlier year and is expected
                // among the photos of this day.
                ServiceFixture.ExifTool("-overwrite_original", "-CreateDate=" + DateTime.Today.AddYears(-1).ToString("yyyy:MM:dd") + " 09:00:00", picture);
                var callback = new RecordingCallback();
                IZZToolsService scanner = service.Start(callback);
                // The scan runs on the raw service channel, before any client exists.
                // ServiceProcess.Media then follows it with the expected count of 1 for the
                // picture's folder.
                scanner.ZZToolsScan(ScanState.PartialScan, ImageSizeFilter.All, new List<string> { Path.GetDirectoryName(picture) });
                ServiceProcess.Media(scanner, callback, Path.GetDirectoryName(picture), 1);
                // A first client connects and its controller only shuts down, standing for a
                // client that has run and exited.
                ZZToolsClient.Instance = ServiceFixture.Connect(() => new ZZToolsClient(service.Address), client => client.InitializeChannel());
                using (var container = new CompositionContainer(new AssemblyCatalog(typeof(ApplicationController).Assembly), new ViewExports()))
                {
                    container.GetExportedValue<ApplicationController>().Shutdown();
                }

                // A second client connects to the same service; the waits below check that it is
                // sent the catalogue again rather than an empty one.
                ZZToolsClient.Instance = ServiceFixture.Connect(() => new ZZToolsClient(service.Address), client => client.InitializeChannel());
                using (var container = new CompositionContainer(new AssemblyCatalog(typeof(ApplicationController).Assembly), new ViewExports()))
                {
                    container.GetExportedValue<ApplicationController>().Run();

                    MainViewModel main = container.GetExportedValue<MainViewModel>();
                    AlbumsListViewModel albums = container.GetExportedValue<AlbumsListViewModel>();
                    ServiceFixture.WaitUntil(() => main.PhotosThisDay.Any(media => media.Name == "again.jpg"), "The second client did not get the photos of this day.");
                    ServiceFixture.WaitUntil(() => albums.TopAlbums.Any(album => album.SmartAlbumType == SmartAlbumType.Folders), "The second client did not get the top albums.");
                    ServiceFixture.WaitUntil(() => main.MediaCount != 0, "The second client did not get the media count.");
                    Assert.Equal(1, main.MediaCount);
                    // Dispose closes only _client, so this client is closed here, before the
                    // service is disposed.
                    ZZToolsClient.Instance.Close();
                }
            }
            // Deleted only after the service has been disposed at the end of the using block.
            Directory.Delete(root, true);
        }

        [Fact]
        public void DroppedFilesAreImportedAndTheirAlbumShowsThem()
        {
            // One picture written into the shared service's folder named Dropped.
            string dropped = _service.Picture("Dropped", "dropped.jpg", Color.Crimson);
            var media = new MediaListViewModel(new View());
            _client.Callback.MediaList = media;
            // Only the main page's view is given. The status bar text checked below is this view
            // model's ScanPath.
            var main = new MainViewModel(new View(), null, null, null, null, null, null, null, null, null, null, null);
            _client.Callback.Main = main;

            // RunningSingleFile scans the file itself rather than its folder, with the phone size
            // filter.
            _client.ZZToolsScan(ScanState.RunningSingleFile, ImageSizeFilter.MOBILE_PHONE, new List<string> { dropped });
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByPath(dropped) != null, "The dropped file was not imported.");
            ServiceFixture.WaitUntil(() => main.ScanPath == dropped, "The status bar did not show the file scanned.");
            // The album id comes from the service's element for the file, so the list requested is
            // the album the file was imported into.
            _client.GetMediaCollection(Guid.NewGuid(), common.GetMediaItemElementByPath(dropped).AlbumId);

            ServiceFixture.WaitUntil(() => media.Medias.Count == 1, "The album's media did not reach the list.");
            Assert.Equal("dropped.jpg", media.Medias[0].Name);
            // Thumbnails are asked for items 0 to 5. The single item here is expected to use the
            // picture's own path as its thumbnail.
            media.GenerateThumbnailsForVisibleItems(0, 5);
            Assert.Equal(dropped, media.Medias[0].Thumbnail);
        }
    

        private MediaListViewModel ShowFolder(string folder, params Color[] colors)
        {
            // Names follow the colours' order: two colours give p0.jpg and p1.jpg in the folder.
            return ShowPictures(colors.Select((color, i) => _service.Picture(folder, "p" + i + ".jpg", color)).ToList());
        }

        /// <summary>
        /// Scans the pictures' folder and lists its media as the album opened shows them.
        /// </summary>
        private MediaListViewModel ShowPictures(List<string> paths)
        {
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            // paths must be non-empty and share the folder of paths[0], since only that folder is
            // scanned and only that item's album is opened.
            _client.ZZToolsScan(ScanState.LocateFolder, ImageSizeFilter.All, new List<string> { Path.GetDirectoryName(paths[0]) });
            ServiceFixture.WaitUntil(() => paths.All(path => common.GetMediaItemElementByPath(path) != null), "The folder was not imported.");
            var media = new MediaListViewModel(new View());
            // Set before the request so the callback's answer fills this list.
            _client.Callback.MediaList = media;
            _client.GetMediaCollection(Guid.NewGuid(), common.GetMediaItemElementByPath(paths[0]).AlbumId);
            // Waits for exactly as many items as pictures, so a list holding leftovers of another
            // album would keep waiting.
            ServiceFixture.WaitUntil(() => media.Medias.Count == paths.Count, "The album's media did not reach the list.");
            return media;
        }

        private TagsViewModel TagsPanel(MediaListViewModel media)
        {
            // The panel is built on the media list. The tests select items there and then expect
            // the panel's tagging to act on that selection.
            var tags = new TagsViewModel(new View(), media);
            _client.Callback.Tags = tags;
            // The categories arrive through the callback. Until at least one has arrived, the
            // panel has nowhere to list a tag.
            _client.GetCategoryCollection(Guid.NewGuid());
            ServiceFixture.WaitUntil(() => tags.Categories.Count > 0, "The categories did not reach the tags panel.");
            return tags;
        }

        [Fact]
        public void ANewTagIsListedInTheTagsPanelTagsTheSelectionShowsItsStateARefusedRenameIsUndoneAndAConfirmedOneReachesTheTree()
        {
            MediaListViewModel media = ShowFolder("ClientTags", Color.Aqua, Color.Olive);
            TagsViewModel tags = TagsPanel(media);
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            media.Medias[0].IsSelected = true;

            // With the first item selected, adding a tag is expected both to list the tag and to
            // tag that medium on the service.
            tags.AddTagCommand.Execute("Picnic");

            ServiceFixture.WaitUntil(() => tags.TagNames.Contains("Picnic"), "The new tag was not listed.");
            ServiceFixture.WaitUntil(() => common.GetTagItemElementByTagItemElement("Picnic").GetMediaId().Contains(media.Medias[0].MediaId), "The selected media was not tagged.");
            TagItemElement picnic = tags.Categories.SelectMany(category => category.CategoryWithTag).First(tag => tag.Name == "Picnic");
            // Asks for the tag states of the selection again; the new tag should come back fully
            // active for the selected medium.
            media.NotifySelectionChanged();
            ServiceFixture.WaitUntil(() => tags.TagStates.TryGetValue(picnic.TagId, out var state) && state == StateControls.СertainlyActive, "The tag state did not come back.");

            tags.MessageBox = new MessageBoxShellViewModel(new View());
            tags.IsEditMode = true;
            // The name is changed on the element before the command runs. The rename is expected
            // to be refused with the message existTag, and the old name put back in the tree.
            picnic.Name = "Family";
            tags.RenameCommand.Execute(picnic);
            ServiceFixture.WaitUntil(() => tags.MessageBox.Message == "existTag", "The refused rename was not reported in the message box.");
            ServiceFixture.WaitUntil(() => tags.Categories.SelectMany(category => category.CategoryWithTag).Any(tag => tag.TagId == picnic.TagId && tag.Name == "Picnic"), "The refused name was not undone.");

            // A rename the service confirms, as it sends it, to a panel that no service refresh reaches.
            var renamed = new TagsViewModel(new View(), media);
            var callback = new ZZToolsCallback { Tags = renamed };
            // The fresh panel is first given the current categories, so the tag to be renamed is
            // in its tree when the change comes.
            callback.SendCategoryItemElementCollectionToClient(Guid.NewGuid(), tags.Categories.ToList());
            var raised = new List<string>();
            renamed.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            // A Rename change for the tag's id, carrying a Domain Tag with the new name. The panel
            // must raise TagCategories and show the new name in its tree.
            callback.SendTagChangeToClient(Guid.NewGuid(), new TagItemChange(picnic.TagId, TagItemChangeState.Rename, new LannoLia.DraraZo.Domain.Tag { Id = picnic.TagId, Name = "Outing" }));
            Assert.Contains("TagCategories", raised);
            Assert.Contains(renamed.TagCategories.SelectMany(category => category.CategoryWithTag), tag => tag.TagId == picnic.TagId && tag.Name == "Outing");
        }

        [Fact]
        public void APlaceTypedForThePositionPickedOnTheMapIsListedAndTagsTheSelection()
        {
            MediaListViewModel media = ShowFolder("ClientPlace", Color.Wheat);
            TagsViewModel tags = TagsPanel(media);
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            media.Medias[0].IsSelected = true;

            // The map position is set before the command; the place tag is expected to keep this
            // latitude, as the assertion on TagItemItem checks.
            tags.ManagementTASS.CurentLatitude = 48.8556;
            tags.ManagementTASS.CurentLongitude = 2.2986;
            tags.AutoSearchText = "Champ de Mars";
            // PlaceCommand takes no parameter. The place's name comes from AutoSearchText, and the
            // selected medium is what gets tagged.
            tags.PlaceCommand.Execute(null);

            ServiceFixture.WaitUntil(() => tags.TagNames.Contains("Champ de Mars"), "The new place was not listed.");
            TagItemElement place = common.GetTagItemElementByTagItemElement("Champ de Mars");
            Assert.Equal(48.8556, place.TagItemItem.Latitude);
            ServiceFixture.WaitUntil(() => place.GetMediaId().Contains(media.Medias[0].MediaId), "The selection was not tagged with the place.");
        }

        [Fact]
        public void TheSearchPanelFindsTheMediaOfATagPickedByNameAndKeepsASmartAlbum()
        {
            MediaListViewModel media = ShowFolder("ClientSearch", Color.Navy, Color.Salmon);
            TagsViewModel tags = TagsPanel(media);
            media.Medias[1].IsSelected = true;
            // Only the second item is selected, so the tag's media count must reach exactly 1.
            tags.AddTag("Harbour");
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            ServiceFixture.WaitUntil(() => common.GetTagItemElementByTagItemElement("Harbour")?.GetMediaId().Count == 1, "The media was not tagged.");
            ServiceFixture.WaitUntil(() => tags.TagNames.Contains("Harbour"), "The new tag did not reach the tags panel.");

            var search = new SearchViewModel(new View()) { Tags = tags };
            var results = new SearchMediaListViewModel(new View());
            _client.Callback.SearchMediaList = results;
            // Two terms are added and one removed, so the search runs with the single remaining
            // term, which is expected to be an Include term.
            search.AddTerm("Harbour");
            search.AddTerm("Family");
            search.RemoveTermCommand.Execute(search.Terms.Single(term => term.Name == "Family"));
            Assert.Equal(LannoLia.DraraZo.Applications.DataModels.SearchOperation.Include, search.Terms.Single().SearchItemOperation);
            // Results come through the callback's SearchMediaList and must be exactly the one
            // tagged medium.
            search.Search();
            ServiceFixture.WaitUntil(() => results.Medias.Count == 1 && results.Medias[0].MediaId == media.Medias[1].MediaId, "The search results did not come back.");

            // The search is kept as a smart album, which must then be found by its name among the
            // service's top album elements.
            search.CreateSmartAlbum("Harbour days");
            ServiceFixture.WaitUntil(() => common.GetAlbumTopItemElementByName("Harbour days") != null, "The smart album was not kept.");
        }

        [Fact]
        public void TheSelectedMediaIsRotatedAndMadeTheAlbumCover()
        {
            MediaListViewModel media = ShowFolder("ClientRotate", Color.Moccasin, Color.Chocolate);
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            media.Medias[1].IsSelected = true;

            // One rotation must leave the camera orientation at 90 in the service's element.
            // Setting the cover must make the album's PreviewId this medium, read back through
            // EntityService.
            media.RotateSelected();
            media.SetSelectedAsCover();

            int mediaId = media.Medias[1].MediaId;
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByMediaId(mediaId).MediaItems.Exif_OrientationOfCamera == 90, "The media was not rotated.");
            ServiceFixture.WaitUntil(() => new LannoLia.DraraZo.Applications.Services.EntityService().RetrieveAlbumByMediaId(mediaId).PreviewId == mediaId, "The cover was not changed.");
        }

        [Fact]
        public void TheSelectedMediaAreMadePrivateAndDeletedFromTheList()
        {
            MediaListViewModel media = ShowFolder("ClientDelete", Color.Sienna, Color.Orchid);
            var mainPage = new View();
            var main = new MainViewModel(mainPage, new View(), new View(), new View(), (View)media.View, null, new View(), new View(), null, null, null, null);
            // The shell wraps the main page view. The dialogs below are given this shell, so at
            // the end the test can check which view the shell holds as its dialog.
            main.Shell = new ShellViewModel(new View(), mainPage, new View());
            var progress = new View();
            main.ProgressDialog = progress;
            main.MessageBox = new MessageBoxShellViewModel(new View()) { Shell = main.Shell };
            var achievements = new AchievementViewModel(new View()) { Shell = main.Shell };
            // The stored achievements are emptied before the run; the private-photos achievement
            // waited for below is expected to show in this run.
            LannoLia.DraraZo.Applications.Properties.Settings.Default.Achievements = string.Empty;
            _client.Callback.Main = main;
            _client.Callback.Achievements = achievements;
            // The synchronization request gives the main view model its media count, which is
            // waited for before acting.
            _client.SynchronizationRequest();
            ServiceFixture.WaitUntil(() => main.MediaCount > 0, "The media count did not come.");
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            int first = media.Medias[0].MediaId, second = media.Medias[1].MediaId;

            media.Medias[0].IsSelected = true;
            // Marks the first item private on the service. The private page, hung on MediaPrivate,
            // is then expected to get it.
            media.MakeSelectedPrivate(true);
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByMediaId(first).IsPrivate, "The media was not made private.");
            var secret = new MediaPrivateViewModel(new View());
            _client.Callback.MediaPrivate = secret;
            main.ShowPage("Private");
            ServiceFixture.WaitUntil(() => secret.Medias.Any(item => item.MediaId == first), "The private page did not get the media.");
            // Making a medium private is expected to show a percentage achievement, asserted to
            // lie between 1 and 100.
            ServiceFixture.WaitUntil(() => achievements.Achievement == "Achievements_PrivatePhotos_percent" && ((View)achievements.View).IsShown, "The achievement was not shown.");
            Assert.InRange(achievements.Percent, 1, 100);
            achievements.CloseCommand.Execute(null);
            secret.Medias.Single(item => item.MediaId == first).IsSelected = true;
            // The command parameter is the string "False", not a bool. The item leaves the private
            // page at once, before the service is seen to clear the flag.
            secret.PrivateCommand.Execute("False");
            Assert.DoesNotContain(secret.Medias, item => item.MediaId == first);
            ServiceFixture.WaitUntil(() => !common.GetMediaItemElementByMediaId(first).IsPrivate, "The media was not made public again.");

            media.Medias[0].IsSelected = false;
            media.Medias[1].IsSelected = true;
            main.ShowPage("Media");
            // DeleteCommand first asks for confirmation: the message is set, and the medium stays
            // undeleted until OK is answered.
            main.DeleteCommand.Execute(null);
            Assert.Equal("DeleteMediaConfirmationString", main.MessageBox.Message);
            Assert.False(common.GetMediaItemElementByMediaId(second).IsDelete);
            main.MessageBox.AnswerCommand.Execute(main.MessageBox.Buttons.Single(button => button.ButtonText == ZZMessageBoxButton.OK));
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByMediaId(second).IsDelete, "The media was not deleted.");
            // After the delete the item leaves the list, DeleteState is empty and the progress
            // dialog is hidden. The shell's dialog still refers to the progress view, and the main
            // page is enabled again.
            ServiceFixture.WaitUntil(() => media.Medias.All(item => item.MediaId != second) && main.DeleteState == string.Empty && !progress.IsShown, "The deleted media did not leave the list.");
            Assert.Same(progress, main.Shell.Dialog);
            Assert.True(mainPage.IsEnabled);
        }
    

        [Fact]
        public void TheToolbarActsOnTheSelectionOfThePageShownAndItsWindowsOpenAgainAfterTheyClosed()
        {
            MediaListViewModel media = ShowFolder("ClientToolbar", Color.Firebrick, Color.Lavender);
            // The last argument gives the main view model a favourites view, and the favourites
            // page model below is built on that same view.
            var main = new MainViewModel(new View(), new View(), new View(), new View(), (View)media.View, null, new View(), new View(), null, null, null, new View());
            var favorites = new MediaFavoritesViewModel((View)main.FavoritesView);
            _client.Callback.MediaFavorites = favorites;
            var slideView = new View();
            main.SlideShow = new SlideShowViewModel(slideView);
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            int hidden = media.Medias[0].MediaId, shown = media.Medias[1].MediaId;
            // The second picture is made a favourite, then the selections are crossed: the media
            // list selects the first picture while the favourites page selects the second.
            media.Medias[1].IsSelected = true;
            media.FavoriteCommand.Execute("True");
            main.ShowPage("Favorites");
            ServiceFixture.WaitUntil(() => favorites.Medias.Any(item => item.MediaId == shown), "The favourites page did not get the media.");
            media.Medias[1].IsSelected = false;
            media.Medias[0].IsSelected = true;
            favorites.Medias.Single(item => item.MediaId == shown).IsSelected = true;

            // With the favourites page shown, rotate and slide show must act on that page's
            // selection, the second picture. The first picture's orientation stays null.
            main.RotateCommand.Execute(null);
            main.SlideShowCommand.Execute(null);

            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByMediaId(shown).MediaItems.Exif_OrientationOfCamera == 90, "The media of the page shown was not rotated.");
            Assert.Null(common.GetMediaItemElementByMediaId(hidden).MediaItems.Exif_OrientationOfCamera);
            // Export is expected to copy only the selected picture of the page shown into the
            // target folder; here that is p1.jpg.
            var export = new MediaExportViewModel(new View(), main) { TargetFolder = Path.Combine(_service.Root, "ClientToolbarExport") };
            export.ExportCommand.Execute(null);
            Assert.Equal(new[] { media.Medias[1].Name }, Directory.GetFiles(export.TargetFolder).Select(Path.GetFileName));
            Assert.Equal(common.GetMediaItemElementByMediaId(shown).MediaPath, main.SlideShow.CurrentPicture);
            // After the slide show's view is closed, running the command again must show the same
            // view once more.
            slideView.Close();
            main.SlideShowCommand.Execute(null);
            Assert.True(slideView.IsShown);
        }

        [Fact]
        public void TheImportPageScansWithThePreferredSizeFilterAndShowsThatASocialNetworkImportedNothing()
        {
            string folder = Path.GetDirectoryName(_service.Picture("ClientImport", "imported.jpg", Color.Coral));
            var preferences = new PreferencesViewModel(new View());
            var import = new MediaImportViewModel(new View()) { InstagramView = new View() };
            _client.Callback.MediaImport = import;
            var scanCore = _service.Part<LannoLia.DraraZo.ZZTools.Core.IScanCore>();
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();

            // The preference is expected to reach the scan: IsBigImagesOnly true turns the
            // service's size check on, and false takes it off on the next scan.
            preferences.IsBigImagesOnly = true;
            import.Scan(ScanState.PartialScan, new List<string> { folder });
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByPath(Path.Combine(folder, "imported.jpg")) != null, "The folder was not imported.");
            Assert.True(scanCore.IsCheckedForSize);
            preferences.IsBigImagesOnly = false;
            import.Scan(ScanState.PartialScan, new List<string> { folder });
            ServiceFixture.WaitUntil(() => !scanCore.IsCheckedForSize, "The size filter was not taken off.");

            import.SocialNetworkCommand.Execute("Instagram");
            // The Instagram import is expected to show its view and end with nothing imported. The
            // Facebook sign-in is expected to report that it was refused.
            Assert.Same(import.InstagramView, import.ShownInstagramView);
            ServiceFixture.WaitUntil(() => import.IsNothingImported, "The import from Instagram did not end.");
            import.FacebookAuthorization = new FacebookAuthorizationViewModel(new View());
            import.SocialNetworkCommand.Execute("Facebook");
            ServiceFixture.WaitUntil(() => import.FacebookAuthorization.Message == "FacebookAutorization_unlog", "The Facebook sign-in did not say it was refused.");
        }

        [Fact]
        public void AFavouriteFromTheMediaListIsShownOnTheFavouritesPageUntilItsMarkIsTakenOff()
        {
            MediaListViewModel media = ShowFolder("ClientFavorites", Color.Gold, Color.Teal);
            var main = new MainViewModel(new View(), new View(), new View(), new View(), new View(), null, new View(), new View(), null, null, null, new View());
            var favorites = new MediaFavoritesViewModel(new View());
            _client.Callback.MediaFavorites = favorites;
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            int favorite = media.Medias[1].MediaId;

            media.Medias[1].IsSelected = true;
            media.FavoriteCommand.Execute("True");
            int albumId = media.Medias[1].MediaItemElement.AlbumId;
            // The favourite mark is checked in the store through EntityService, not only in the
            // in-memory catalogue.
            ServiceFixture.WaitUntil(() => new LannoLia.DraraZo.Applications.Services.EntityService().RetrieveMediaByAlbumId(albumId).Single(item => item.Id == favorite).IsFavorite, "The favourite mark was not stored.");
            main.ShowPage("Favorites");
            ServiceFixture.WaitUntil(() => favorites.Medias.Any(item => item.MediaId == favorite), "The favourites page did not get the media.");
            Assert.True(main.IsFavoritesPage);

            favorites.Medias.Single(item => item.MediaId == favorite).IsSelected = true;
            // Taking the mark off removes the item from the page at once; the service's element is
            // seen to follow later.
            favorites.FavoriteCommand.Execute("False");
            Assert.DoesNotContain(favorites.Medias, item => item.MediaId == favorite);
            ServiceFixture.WaitUntil(() => !common.GetMediaItemElementByMediaId(favorite).MediaItems.IsFavorite, "The favourite mark was not taken off.");
        }

        [Fact]
        public void TheMapGetsTheGeotaggedMediaAndTheMainPageThePhotosTakenOnThisDay()
        {
            string there = _service.Picture("ClientMap", "there.jpg", Color.Khaki);
            string nowhere = _service.Picture("ClientMap", "nowhere.jpg", Color.Ivory);
            // Only there.jpg gets GPS coordinates and a capture date two years back. The map must
            // therefore list it but not nowhere.jpg, and the photos of this day must include it.
            ServiceFixture.ExifTool("-overwrite_original", "-GPSLatitude=48.8566", "-GPSLatitudeRef=N", "-GPSLongitude=2.3522", "-GPSLongitudeRef=E",
                "-CreateDate=" + DateTime.Today.AddYears(-2).ToString("yyyy:MM:dd") + " 09:00:00", there);
            // LocateFolder scans the folder through the client; the map is asked for only once
            // both pictures are in the catalogue.
            _client.ZZToolsScan(ScanState.LocateFolder, ImageSizeFilter.All, new List<string> { Path.GetDirectoryName(there) });
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByPath(there) != null && common.GetMediaItemElementByPath(nowhere) != null, "The folder was not imported.");
            var map = new MediaMapViewModel(new View());
            var main = new MainViewModel(new View(), new View(), new View(), new View(), new View(), null, new View(), new View(), null, new View(), null, null);
            _client.Callback.MediaMap = map;
            _client.Callback.Main = main;

            main.ShowPage("Map");
            ServiceFixture.WaitUntil(() => map.Medias.Any(media => media.Name == "there.jpg"), "The geotagged media did not reach the map.");
            Assert.DoesNotContain(map.Medias, media => media.Name == "nowhere.jpg");
            main.CheckPhotoThisDay();
            ServiceFixture.WaitUntil(() => main.PhotosThisDay.Any(media => media.Name == "there.jpg"), "The photos of this day did not reach the main page.");
        }

        [Fact]
        public void AnErrorReportIsMailedWithTheErrorInItsSubjectAndBody()
        {
            // Port 0 lets the system pick a free port, and the sender below is pointed at
            // LocalEndpoint's port.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            // A minimal SMTP server on a background task. It greets with 220 and answers commands
            // with 250, or 354 for DATA, then stays silent over the message lines until the lone
            // dot. It ends at QUIT and returns every line it received.
            var mail = System.Threading.Tasks.Task.Run(() =>
            {
                using (var connection = listener.AcceptTcpClient())
                using (var reader = new StreamReader(connection.GetStream()))
                using (var writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                {
                    var received = new System.Text.StringBuilder();
                    writer.WriteLine("220 localhost");
                    bool data = false;
                    for (string line; (line = reader.ReadLine()) != null && !line.StartsWith("QUIT"); )
                    {
                        received.AppendLine(line);
                        // Inside the message only the closing dot gets a reply. For example, after
                        // DATA the Subject line is stored but not answered, and the dot resets
                        // data and is answered with 250.
                        if (data && line != ".") continue;
                        data = line.StartsWith("DATA");
                        writer.WriteLine(data ? "354 go on" : "250 ok");
                    }
                    writer.WriteLine("221 bye");
                    return received.ToString();
                }
            });
            var sender = new LannoLia.DraraZo.Applications.Common.Helpers.EmailSender
            {
                FromEmail = "client@example.org", ToEmail = "developers@example.org", SmtpHost = "localhost",
                Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port, ApplicationTitle = "DraraZo", ApplicationVersion = "1.0"
            };

            // The report is expected to carry the exception's message in the subject, after the
            // title and version, and its type and message in the body.
            sender.SendEmail(new LannoLia.DraraZo.Applications.Common.Helpers.ExceptionReportEntity(new InvalidOperationException("The album is gone.")));

            // A bounded wait, so a sender that never connects fails the test instead of hanging
            // it.
            Assert.True(mail.Wait(TimeSpan.FromSeconds(30)), "The mail server got no mail.");
            listener.Stop();
            Assert.Contains("Subject: DraraZo 1.0: The album is gone.", mail.Result);
            Assert.Contains("System.InvalidOperationException: The album is gone.", mail.Result);
            Assert.Contains("RCPT TO:<developers@example.org>", mail.Result);
        }

        [Fact]
        public void AnAlbumOpensFromTheTopLevelDownToItsMedia()
        {
            // Called only so that the service has a ClientAlbum folder with two pictures; the list
            // it returns is not used.
            ShowFolder("ClientAlbum", Color.Gray, Color.Violet);
            var albums = new AlbumsListViewModel(new View());
            var media = new MediaListViewModel(new View());
            _client.Callback.AlbumsList = albums;
            _client.Callback.MediaList = media;
            _client.GetTopAlbumCollection(Guid.NewGuid());
            ServiceFixture.WaitUntil(() => albums.TopAlbums.Any(album => album.SmartAlbumType == SmartAlbumType.Folders), "The top albums did not come.");
            // Thumbnails are asked for every top album, indices 0 to Count-1, and the Folders
            // album's thumbnail must then exist as a file.
            albums.GenerateThumbnailsForVisibleItems(0, albums.TopAlbums.Count - 1);
            ServiceFixture.WaitUntil(() => File.Exists(albums.TopAlbums.First(album => album.SmartAlbumType == SmartAlbumType.Folders).Thumbnail), "The cover of the folders did not come.");

            // Opening the Folders top album goes one level down and lists the folder albums.
            // ClientAlbum's cover must be one of its own two pictures.
            albums.OpenAlbumCommand.Execute(albums.TopAlbums.First(album => album.SmartAlbumType == SmartAlbumType.Folders));
            ServiceFixture.WaitUntil(() => albums.Albums.Any(album => album.Name == "ClientAlbum"), "The folder albums did not come.");
            Assert.Equal(LannoLia.DraraZo.Applications.Common.AlbumViewLevel.SecondLevel, albums.CurrentAlbumViewLevel);
            Assert.Contains(Path.GetFileName(albums.Albums.First(album => album.Name == "ClientAlbum").Thumbnail), new[] { "p0.jpg", "p1.jpg" });

            // Emptied so that the count of 2 waited for can only come from opening ClientAlbum.
            media.Medias.Clear();
            albums.OpenAlbum(albums.Albums.First(album => album.Name == "ClientAlbum"));
            ServiceFixture.WaitUntil(() => media.Medias.Count == 2, "The album's media did not come.");
        }

        [Fact]
        public void TheStartWizardScansTheFolderChosenAndTellsHowManyPhotosItFound()
        {
            string folder = Path.GetDirectoryName(_service.Picture("ClientWizard", "w1.jpg", Color.Gold));
            _service.Picture("ClientWizard", "w2.jpg", Color.Coral);
            // IsShown is set so that the review step below can be seen to hide the wizard.
            var wizard = new StartWizardViewModel(new View()) { MediaImport = new MediaImportViewModel(new View()), IsShown = true };
            _client.Callback.Main = new MainViewModel(new View(), null, null, null, null, null, null, null, null, null, null, null) { StartWizard = wizard };

            wizard.Scan(ScanState.PartialScan, new List<string> { folder });

            // Two pictures were written in the folder, so Found must reach 2.
            ServiceFixture.WaitUntil(() => wizard.Found == 2, "The wizard did not tell what it found.");
            wizard.ReviewCommand.Execute(null);
            Assert.False(wizard.IsShown);
        }

        [Fact]
        public void TheTimelineShowsTheCatalogueByDayAndADoubleClickOpensTheLargePreview()
        {
            MediaListViewModel media = ShowFolder("ClientTimeline", Color.Beige, Color.Maroon);
            var timelineView = new View();
            // The same timeline view is given to the main view model. ShowPage("Timeline") must
            // then report the timeline page and fill the days with both pictures.
            var timeline = new MediaTimelineViewModel(timelineView) { BigPreview = new BigPreviewViewModel(new View()) };
            _client.Callback.Timeline = timeline;
            var main = new MainViewModel(new View(), null, null, null, null, null, null, null, timelineView, null, null, null);
            _client.Callback.Main = main;
            List<int> ids = media.Medias.Select(item => item.MediaId).ToList();

            main.ShowPage("Timeline");

            // Counts only items of this folder, since the catalogue shared with other tests fills
            // the timeline too.
            ServiceFixture.WaitUntil(() => timeline.Days.SelectMany(day => day.Medias).Count(item => ids.Contains(item.MediaId)) == 2, "The timeline did not get the catalogue.");
            Assert.True(main.IsTimelinePage);
            MediaItemViewModel second = timeline.Days.SelectMany(day => day.Medias).Single(item => item.MediaId == ids[1]);
            // A double click must open the large preview on that very item.
            second.MediaDoubleClickCommand.Execute(null);
            Assert.Equal(ids[1], timeline.BigPreview.SelectedMedia.MediaId);
            Assert.True(((View)timeline.BigPreview.View).IsShown);
        }

        [Fact]
        public void NamedFacesLeaveTheFacesPageForThePersonsListAndTheFacesGuessedToBeThatPersonStandInItsGroup()
        {
            string folder = Path.Combine(_service.Root, "ClientFaces");
            Directory.CreateDirectory(folder);
            // Six copies of one face picture, m0.jpg to m5.jpg, so every medium holds a face of
            // the same person.
            List<string> paths = Enumerable.Range(0, 6).Select(i => Path.Combine(folder, "m" + i + ".jpg")).ToList();
            paths.ForEach(path => File.Copy(FaceDetectionTests.Messi, path));
            MediaListViewModel media = ShowPictures(paths);
            // Ordered by name so that ids[0] to ids[5] follow m0 to m5.
            List<int> ids = media.Medias.OrderBy(item => item.Name).Select(item => item.MediaId).ToList();
            TagsViewModel tags = TagsPanel(media);
            var faces = new FacesViewModel(new View()) { Tags = tags };
            _client.Callback.Faces = faces;
            // Only the faces of this folder's media, as the shared catalogue holds other faces.
            Func<List<FaceItemElement>> shown = () => faces.FaceGroups.SelectMany(group => group.Faces).Where(face => ids.Contains(face.MediaId)).ToList();
            ServiceFixture.WaitUntil(() =>
            {
                // Refresh(50) is sent again on every poll, followed by a 200 ms pause for the
                // answer. The wait ends once all six faces are shown.
                faces.Refresh(50);
                System.Threading.Thread.Sleep(200);
                return shown().Count == 6;
            }, "The faces page did not get the faces.");

            // Five of the six faces are named one by one, and each must leave the unnamed faces
            // before the next is picked.
            foreach (int mediaId in ids.Take(5))
            {
                faces.SelectedFace = shown().Single(face => face.MediaId == mediaId);
                faces.NewName = "Leo";
                faces.NameCommand.Execute(null);
                ServiceFixture.WaitUntil(() => shown().All(face => face.MediaId != mediaId), "The named face did not leave the page.");
            }

            ServiceFixture.WaitUntil(() => tags.TagNames.Contains("Leo"), "The person was not listed in the tags panel.");
            // The sixth face, never named, is expected to be guessed as the same person and to
            // stand in that person's group.
            ServiceFixture.WaitUntil(() => faces.FaceGroups.Any(group => group.Name == "Leo" && group.Faces.Any(face => face.MediaId == ids[5])), "The face guessed to be the person did not stand in its group.");
            faces.FaceInfo = new FaceInfoDialogViewModel(new View());
            faces.InfoCommand.Execute(faces.FaceGroups.First(group => group.Name == "Leo"));
            faces.FaceInfo.Email = "leo@example.org";
            faces.FaceInfo.PersonBirdthDay = new DateTime(1987, 6, 24);
            // Saving the person's details must reach the store, where they are read back through
            // EntityService by the tag's name.
            faces.FaceInfo.SaveCommand.Execute(null);
            ServiceFixture.WaitUntil(() => new LannoLia.DraraZo.Applications.Services.EntityService().RetriveAllFaceTags().Single(tag => tag.Tag.Name == "Leo").Tag.PersonBirdthDay == new DateTime(1987, 6, 24), "The person's details were not kept.");
            media.Medias.Single(item => item.MediaId == ids[5]).IsSelected = true;
            // FacesCommand is expected to fill the face bar with the faces of the selected medium.
            media.FacesCommand.Execute(null);
            ServiceFixture.WaitUntil(() => media.Faces.Any(face => face.MediaId == ids[5]), "The face bar did not get the faces of the selection.");
        }

        [Fact]
        public void TheDuplicatesDialogDeletesTheCopiesChosenAndTheMediaKeptIsNoLongerADuplicate()
        {
            // Both pictures share one colour, so the service is expected to find one of them a
            // duplicate of the other.
            MediaListViewModel media = ShowFolder("ClientDuplicates", Color.Tomato, Color.Tomato);
            var common = _service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>();
            ServiceFixture.WaitUntil(() => common.GetMediaItemElementByMediaId(media.Medias[0].MediaId).MediaDuplicates.Count == 1, "The duplicate was not found.");
            // Which of the two is the copy is read from the service's IsDuplicate flag rather than
            // assumed from the file names.
            MediaItemViewModel copy = media.Medias.Single(item => common.GetMediaItemElementByMediaId(item.MediaId).MediaItems.IsDuplicate);
            MediaItemViewModel original = media.Medias.Single(item => item != copy);
            var mainPage = new View();
            var main = new MainViewModel(mainPage, null, null, null, null, null, null, null, null, null, null, null) { ProgressDialog = new View() };
            main.Shell = new ShellViewModel(new View(), mainPage, new View());
            var duplicates = new MediaDuplicateViewModel(new View()) { Shell = main.Shell };
            media.Duplicates = duplicates;
            _client.Callback.MediaDuplicates = duplicates;
            _client.Callback.Main = main;
            copy.IsSelected = true;

            media.DuplicatesCommand.Execute(null);
            ServiceFixture.WaitUntil(() => duplicates.Medias.Count == 2, "The duplicates did not come.");
            // The dialog lists the selected copy first and the original second, while the bar
            // lists only the original.
            Assert.Equal(new[] { copy.MediaId, original.MediaId }, duplicates.Medias.Select(item => item.MediaId));
            Assert.Equal(new[] { original.MediaId }, media.BarMedias.Select(item => item.MediaId));
            // The second entry, the original, is the one chosen for deletion.
            duplicates.Medias[1].IsSelected = true;
            duplicates.DeleteCommand.Execute(null);

            ServiceFixture.WaitUntil(() => duplicates.Medias.Count == 1 && media.Medias.Count == 1 && media.BarMedias.Count == 0, "The copy deleted did not leave the dialog, the list and the bar.");
            ServiceFixture.WaitUntil(() => main.DeleteState == string.Empty, "The delete did not end.");
            // The duplicates dialog stays the shell's dialog and the main page stays disabled
            // after the delete. The original is deleted, and the copy that is kept is no longer a
            // duplicate.
            Assert.Same(duplicates.View, main.Shell.Dialog);
            Assert.False(mainPage.IsEnabled);
            Assert.True(common.GetMediaItemElementByMediaId(original.MediaId).IsDelete);
            ServiceFixture.WaitUntil(() => !copy.IsDuplicate && !common.GetMediaItemElementByMediaId(copy.MediaId).MediaItems.IsDuplicate, "The media kept is still a duplicate.");
        }
    }
}
