/*
 * Drives the service's media jobs through the shared fixture's client and checks both the
 * callbacks and the stored state. The jobs covered are making media private and public again,
 * deleting media with and without their files, cancelling a delete, finding duplicates, sending
 * this day's photos, writing a geo tag's place into files, and naming a face. The tests also cover
 * scan pause, stop and load controls, the full-scan size filter, and the folder watcher. Requests
 * that carry a transaction id are matched by that id. Requests without one note the callback count
 * first and wait from there. Tests that switch a shared service setting switch it back before
 * ending.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.Settings;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.ZZTools.Core;
using LannoLia.DraraZo.ZZTools.Services;
using Xunit;

namespace DraraZo.Tests.ZZTools
{
    [Collection("ZZTools service")]
    public class MediaJobTests
    {
        private readonly ServiceFixture _service;

        public MediaJobTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Sends one request under a fresh transaction id and waits for the named reply carrying
        /// that id; the reply's second argument is the list of media. No since is needed, because
        /// the id alone tells this reply from every other.
        /// </summary>
        private List<MediaItemElement> Collection(string name, Action<Guid> request)
        {
            Guid id = Guid.NewGuid();
            request(id);
            return (List<MediaItemElement>)_service.Callback.Wait(name, args => (Guid)args[0] == id)[1];
        }

        private int NewTagFromTheClient(Action<Guid> request)
        {
            Guid id = Guid.NewGuid();
            request(id);
            // The new tag's id arrives as the reply's second argument, under the same transaction
            // id the request was given.
            return (int)_service.Callback.Wait("SendTagForTaggingCuentMediaToClient", args => (Guid)args[0] == id)[1];
        }

        [Fact]
        public void PrivateMediaLeaveTheAlbumAndComeBack()
        {
            _service.Picture("Private", "secret.jpg", Color.Black);
            _service.Picture("Private", "open.jpg", Color.White);
            AlbumItemElement album = _service.Import("Private", 2);
            int secret = _service.MediaIds(album.AlbumId)["secret.jpg"];

            Guid id = Guid.NewGuid();
            // The fourth argument makes the media private; the wait ends on the delete-state call
            // whose close flag (args[5]) is set for this transaction.
            _service.Client.PrivateMedias(id, new List<int> { secret }, MediaAlbumTag.Media, true, false);
            _service.Callback.Wait("SendDeleteStateToClient", args => (Guid)args[0] == id && (bool)args[5]);

            Assert.Contains(Collection("MediaPriavteCollectionToClient", _service.Client.GetPrivateMediaCollection), media => media.MediaId == secret);
            // The private media must leave the album list while remaining stored with IsPrivate
            // set.
            Assert.Equal("open.jpg", _service.Media(album.AlbumId).Single().MediaItems.Name);
            Assert.True(new EntityService().RetrieveMediaByAlbumId(album.AlbumId).Single(media => media.Id == secret).IsPrivate);

            // Making public is requested here by album id with MediaAlbumTag.Album, and both media
            // must come back to the album.
            _service.Client.PrivateMedias(Guid.NewGuid(), new List<int> { album.AlbumId }, MediaAlbumTag.Album, false, true);
            ServiceFixture.WaitUntil(() => _service.Media(album.AlbumId).Count == 2, "The private media did not come back.");
        }

        private int MediaCount()
        {
            int since = _service.Callback.Count;
            _service.Client.SynchronizationRequest();
            // The first argument of the count report is the media count; each synchronization
            // sends a fresh one.
            return (int)_service.Callback.Wait("SendMediaItemElementsCountToClient", null, since)[0];
        }

        [Fact]
        public void TheMediaCountFollowsWhatIsMadePrivatePublicAndDeleted()
        {
            _service.Picture("Counted", "counted.jpg", Color.Gainsboro);
            _service.Picture("Counted", "gone.jpg", Color.Firebrick);
            AlbumItemElement album = _service.Import("Counted", 2);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);
            int before = MediaCount();

            foreach (bool isPrivate in new[] { true, false })
            {
                Guid id = Guid.NewGuid();
                _service.Client.PrivateMedias(id, new List<int> { media["counted.jpg"] }, MediaAlbumTag.Media, isPrivate, false);
                _service.Callback.Wait("SendDeleteStateToClient", args => (Guid)args[0] == id && (bool)args[5]);
                // Worked: with before at 5, making counted.jpg private must give 4, and making it
                // public again must give 5.
                Assert.Equal(isPrivate ? before - 1 : before, MediaCount());
            }
            Guid delete = Guid.NewGuid();
            // 999999 is an id with no media; the close must still arrive, and the count must drop
            // by one for gone.jpg alone.
            _service.Client.DeleteMedias(delete, new List<int> { media["gone.jpg"], 999999 }, MediaAlbumTag.Media, false, false);
            _service.Callback.Wait("SendDeleteStateToClient", args => (Guid)args[0] == delete && (bool)args[5]);
            Assert.Equal(before - 1, MediaCount());
        }

        [Fact]
        public void APersonsPictureLargerThanSixteenKilobytesCrossesTheWireBothWays()
        {
            var preview = new byte[40000];
            // A fixed seed makes the 40000 bytes the same on every run, which is more than 16 KB.
            new Random(7).NextBytes(preview);
            int person = NewTagFromTheClient(id => _service.Client.AddNewFace(id, "Wide face", -5, preview));

            int since = _service.Callback.Count;
            _service.Client.GetTagCollection(Guid.NewGuid());
            // The match waits for a tag collection that contains the new person; the tag list is
            // the third argument.
            object[] sent = _service.Callback.Wait("SendTagItemElementCollectionToClient", args => ((List<TagItemElement>)args[2]).Any(tag => tag.TagId == person), since);
            // The preview must come back byte for byte equal to what was sent.
            Assert.Equal(preview, ((List<TagItemElement>)sent[2]).Single(tag => tag.TagId == person).TagItemItem.PreviewImage);
        }

        [Fact]
        public void AGpsPositionWithZeroMinutesOrSecondsPutsThePictureOnTheMap()
        {
            string picture = _service.Picture("Azores", "ponta.jpg", Color.DarkCyan);
            // 37.75 degrees is 37 degrees 45 minutes with zero seconds, and 25 degrees has zero
            // minutes and seconds. The W reference must make the stored longitude -25.0.
            ServiceFixture.ExifTool("-overwrite_original", "-GPSLatitude=37.75", "-GPSLatitudeRef=N", "-GPSLongitude=25", "-GPSLongitudeRef=W", picture);
            AlbumItemElement album = _service.Import("Azores", 1);

            Media stored = _service.Media(album.AlbumId).Single().MediaItems;
            Assert.Equal(37.75, stored.Exif_GeolocationCoordinates_Lantitude);
            Assert.Equal(-25.0, stored.Exif_GeolocationCoordinates_Longitude);
            Assert.Contains(Collection("MediaGeoCollectionToClient", _service.Client.GetGeoMediaCollection), media => media.MediaItems.Name == "ponta.jpg");
        }

        [Fact]
        public void DeletedMediaLeaveTheCatalogueAndWithTheirFileTheDisk()
        {
            string kept = _service.Picture("Delete", "kept.jpg", Color.Maroon);
            string erased = _service.Picture("Delete", "erased.jpg", Color.Lime);
            AlbumItemElement album = _service.Import("Delete", 2);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);

            _service.Client.DeleteMedias(Guid.NewGuid(), new List<int> { media["kept.jpg"] }, MediaAlbumTag.Media, false, false);
            // The fourth argument set to true must remove the file from disk, while the first call
            // leaves kept.jpg's file in place.
            _service.Client.DeleteMedias(Guid.NewGuid(), new List<int> { media["erased.jpg"] }, MediaAlbumTag.Media, true, false);

            ServiceFixture.WaitUntil(() => _service.Media(album.AlbumId).Count == 0, "The media were not deleted.");
            Assert.True(File.Exists(kept));
            Assert.False(File.Exists(erased));
            // Deleted media stay in the database, flagged IsDeleted, rather than being removed.
            Assert.All(new EntityService().RetrieveMediaByAlbumId(album.AlbumId), item => Assert.True(item.IsDeleted));

            // Scanning the folder again restores the media whose file is still there.
            _service.Client.ZZToolsScan(ScanState.PartialScan, ImageSizeFilter.All, new List<string> { Path.GetDirectoryName(kept) });
            // Only kept.jpg still has its file, so the album must grow back to exactly one media.
            ServiceFixture.WaitUntil(() => _service.Media(album.AlbumId).Count == 1, "The media was not restored.");
        }

        [Fact]
        public void ACancelledDeleteStopsAtTheNextMedia()
        {
            var notification = _service.Part<INotificationZZToolsService>();
            // The service's current callback is saved so that the finally block can restore it;
            // otherwise later tests in the collection would stop seeing replies.
            INotificationZZToolsCallback client = notification.NotificationObject;
            var local = new RecordingCallback();
            local.OnCall = (name, args) =>
            {
                // args[4] is the count of media handled so far. When it reaches 3, the cancel is
                // sent from inside the callback, before the delete moves on to the next media.
                if (name == "SendDeleteStateToClient" && (int)args[4] == 3)
                {
                    _service.Part<IZZToolsService>().DeleteCancel();
                }
            };
            notification.NotificationObject = local;
            try
            {
                Guid id = Guid.NewGuid();
                // Fifty ids from 900000 up, called on the service directly so that the reports
                // reach the local recorder. The closing report must show the count stopped at 3
                // rather than 50.
                _service.Part<IZZToolsService>().DeleteMedias(id, Enumerable.Range(900000, 50).ToList(), MediaAlbumTag.Media, false, false);
                object[] closed = local.Wait("SendDeleteStateToClient", args => (Guid)args[0] == id && (bool)args[5]);
                Assert.Equal(3, (int)closed[4]);
            }
            finally
            {
                notification.NotificationObject = client;
            }
        }

        [Fact]
        public void CopiesOfAPictureAreFoundAsDuplicates()
        {
            string original = _service.Picture("Twins", "original.jpg", Color.Indigo);
            File.Copy(original, Path.Combine(Path.GetDirectoryName(original), "copy.jpg"));
            _service.Picture("Twins", "different.jpg", Color.Khaki);
            int since = _service.Callback.Count;
            AlbumItemElement album = _service.Import("Twins", 3);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);

            _service.Client.RefreshDuplicate();
            // Exactly one of the two identical files is reported, and it must be the one with the
            // larger media id. The second argument marks it as a duplicate.
            _service.Callback.Wait("SendDuplicateToClient", args => (int)args[0] == Math.Max(media["original.jpg"], media["copy.jpg"]) && (bool)args[1], since);

            List<MediaItemElement> duplicates = Collection("MediaDuplicateCollectionToClient", id => _service.Client.GetMediaDuplicateCollection(id, media["original.jpg"]));
            // Asking for the original's duplicates gives the copy alone, and the picture of
            // another colour has none.
            Assert.Equal("copy.jpg", duplicates.Single().MediaItems.Name);
            Assert.Empty(Collection("MediaDuplicateCollectionToClient", id => _service.Client.GetMediaDuplicateCollection(id, media["different.jpg"])));
        }

        [Fact]
        public void PicturesTakenOnThisDayInEarlierYearsAreSent()
        {
            string then = _service.Picture("ThisDay", "then.jpg", Color.Tan);
            string other = _service.Picture("ThisDay", "other.jpg", Color.Wheat);
            // ExifTool writes the date as yyyy:MM:dd. then.jpg gets today's day and month three
            // years back at 10:00, and other.jpg gets a date 40 days before that.
            ServiceFixture.ExifTool("-overwrite_original", "-CreateDate=" + DateTime.Today.AddYears(-3).ToString("yyyy:MM:dd") + " 10:00:00", then);
            ServiceFixture.ExifTool("-overwrite_original", "-CreateDate=" + DateTime.Today.AddYears(-3).AddDays(-40).ToString("yyyy:MM:dd") + " 10:00:00", other);
            AlbumItemElement album = _service.Import("ThisDay", 2);
            // The stored creation date must equal that same day three years ago at 10:00, showing
            // that the written date was read back at import.
            Assert.Equal(DateTime.Today.AddYears(-3).AddHours(10), _service.Media(album.AlbumId).Single(media => media.MediaItems.Name == "then.jpg").MediaItems.Exif_CreationDate);

            int since = _service.Callback.Count;
            _service.Client.CheckPhotoThisDay();

            // The match waits for a this-day list that contains then.jpg; the other picture's
            // month and day differ, so it must not be in that list.
            var sent = (List<Media>)_service.Callback.Wait("PhotosThisDayToClient", args => ((List<Media>)args[0]).Any(media => media.Name == "then.jpg"), since)[0];
            Assert.DoesNotContain(sent, media => media.Name == "other.jpg");
        }

        [Fact]
        public void AGeoTagWritesItsPlaceIntoTheTaggedFiles()
        {
            string picture = _service.Picture("Geo", "place.jpg", Color.SeaGreen);
            AlbumItemElement album = _service.Import("Geo", 1);
            int mediaId = _service.Media(album.AlbumId).Single().MediaId;
            // The second numeric argument ends up as the stored longitude, as the check below
            // shows, and the third as the latitude.
            int paris = NewTagFromTheClient(id => _service.Client.AddNewGeoTag(id, "Paris", 2.3522, 48.8566, new byte[0]));

            _service.Client.TagingMedia(Guid.NewGuid(), paris, new List<int> { mediaId }, MediaAlbumTag.Media, TagWorkState.AddEntityTagItemElement);

            // Worked: 48.8566 degrees is 48 degrees and 0.8566 × 60 = 51.4 minutes, shown by
            // ExifTool as 48 deg 51'. Likewise 2.3522 gives 0.3522 × 60 = 21.1, so 2 deg 21'.
            ServiceFixture.WaitUntil(() => ServiceFixture.ExifTool("-s", "-GPSPosition", picture).Contains("48 deg 51'"), "The place was not written into the file.");
            Assert.Contains("2 deg 21'", ServiceFixture.ExifTool("-s", "-GPSPosition", picture));
            ServiceFixture.WaitUntil(() => new EntityService().RetrieveMediaByAlbumId(album.AlbumId).Single().Exif_GeolocationCoordinates_Longitude == 2.3522, "The place was not stored.");
            Assert.Contains(Collection("MediaGeoCollectionToClient", _service.Client.GetGeoMediaCollection), media => media.MediaId == mediaId);
            // Adding a geo tag with the same name again, even with other coordinates, must return
            // the existing tag's id rather than make a second tag.
            Assert.Equal(paris, NewTagFromTheClient(id => _service.Client.AddNewGeoTag(id, "Paris", 0, 0, new byte[0])));
        }

        [Fact]
        public void NamingAFaceMakesAPersonWhoseMediaAndFacesAreSent()
        {
            string folder = Path.Combine(_service.Root, "Faces");
            Directory.CreateDirectory(folder);
            File.Copy(FaceDetectionTests.Messi, Path.Combine(folder, "portrait.jpg"));
            File.Copy(FaceDetectionTests.Messi, Path.Combine(folder, "group.jpg"));
            AlbumItemElement album = _service.Import("Faces", 2);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);
            List<FaceItemElement> faces = null;
            ServiceFixture.WaitUntil(() =>
            {
                Guid request = Guid.NewGuid();
                _service.Client.GetFaceInfoForMedia(request, media.Values.ToList(), MediaAlbumTag.Media, false);
                // Each poll sends a new request and waits for its reply, and it stops once both
                // copies' faces are found.
                faces = (List<FaceItemElement>)_service.Callback.Wait("FaceCollectionToClient", args => (Guid)args[0] == request)[1];
                return faces.Count == 2;
            }, "The faces were not found.");
            int portrait = faces.Single(face => face.MediaId == media["portrait.jpg"]).FaceId;
            int group = faces.Single(face => face.MediaId == media["group.jpg"]).FaceId;

            Guid id = Guid.NewGuid();
            _service.Client.AddNewFace(id, "Anna", portrait, new byte[] { 1 });
            // Naming must report a PeopleWait change for the named face, under this request's
            // transaction id.
            var change = (TagItemChange)_service.Callback.Wait("SendTagChangeToClient", args => (Guid)args[0] == id)[1];
            Assert.Equal(TagItemChangeState.PeopleWait, change.TagItemChangeState);
            Assert.Equal(portrait, change.FaceId);
            int anna = new EntityService().RetriveAllFaceTags().Single(tag => tag.Tag.Name == "Anna").Tag.Id;
            Assert.Contains(new EntityService().GetAllFaceToTags(), link => link.TagId == anna && link.FaceId == portrait);

            // The person's media must be only the portrait, and asking by the group picture's own
            // face must give only the group picture.
            Assert.Equal("portrait.jpg", Collection("MediaCollectionToClient", request => _service.Client.GetMediaCollectionByPerson(request, anna)).Single().MediaItems.Name);
            Assert.Equal("group.jpg", Collection("MediaCollectionToClient", request => _service.Client.GetMediaCollectionByFace(request, group)).Single().MediaItems.Name);
        }

        [Fact]
        public void ScanControlsReachTheScanCore()
        {
            var scanCore = _service.Part<IScanCore>();

            _service.Client.SetScanLoadPerformance(LoadPerformance.HardPause);
            // Each control reaches the scan core asynchronously, so each change is awaited before
            // the next one is made.
            ServiceFixture.WaitUntil(() => scanCore.CurentLoadPerformance == LoadPerformance.HardPause, "The load profile was not set.");

            _service.Client.ZZToolsScanPause(true);
            ServiceFixture.WaitUntil(() => scanCore.PauseChiefTokenSource.IsPaused, "The scan was not paused.");
            // The pause must also reach the saved settings: the entry that
            // ZZSettings.Instance.Load reads here must read "True".
            Assert.Equal("True", ZZSettings.Instance.Load(12));
            _service.Client.ZZToolsScan(ScanState.UnPause, ImageSizeFilter.None, null);
            ServiceFixture.WaitUntil(() => !scanCore.PauseChiefTokenSource.IsPaused, "The scan was not resumed.");

            // A task for a file that does not exist waits in the queue, so Stop has something to
            // drop.
            MediaTaskKeeper.Instance.AddMediaTask(new MediaTask { FileInfo = new FileInfo(Path.Combine(_service.Root, "never.jpg")) });
            _service.Client.ZZToolsScanStop();
            ServiceFixture.WaitUntil(() => MediaTaskKeeper.Instance.TaskCount == 0, "Stop did not drop the waiting tasks.");
            // Stop empties the queue but must leave the core able to scan again, which is why
            // IsStop is false afterwards.
            Assert.False(scanCore.IsStop);
            // Restores the load profile so that later tests in the collection do not scan with
            // pauses.
            _service.Client.SetScanLoadPerformance(LoadPerformance.NoPause);
        }

        [Fact]
        public void AFullScanTakesOnlyLargePicturesWhileTheSizeFilterIsOn()
        {
            _service.Picture("Sizes", "first.jpg", Color.Plum);
            // Importing one picture first gives the folder an album; small.jpg and large.png are
            // added afterwards and left to the full scan.
            AlbumItemElement album = _service.Import("Sizes", 1);
            string small = _service.Picture("Sizes", "small.jpg", Color.Peru);
            string large = Path.Combine(_service.Root, "Sizes", "large.png");
            using (var bitmap = new Bitmap(1000, 800, PixelFormat.Format24bppRgb))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, 1000, 800), ImageLockMode.WriteOnly, bitmap.PixelFormat);
                // Random bytes keep the PNG from compressing to a small file; Stride covers a
                // whole padded row, and at 1000 × 3 bytes a row is 3000 bytes.
                var noise = new byte[data.Stride * 800];
                new Random(1).NextBytes(noise);
                Marshal.Copy(noise, 0, data.Scan0, noise.Length);
                bitmap.UnlockBits(data);
                bitmap.Save(large, ImageFormat.Png);
            }

            _service.Client.ZZToolsScan(ScanState.FullScan, ImageSizeFilter.GreaterThan800, null);
            // With the filter on, the album must reach 2 media, first.jpg and large.png, and the
            // queue must empty without small.jpg.
            _service.WaitForAlbum(Path.GetDirectoryName(small), 2);
            ServiceFixture.WaitUntil(() => MediaTaskKeeper.Instance.TaskCount == 0, "The full scan did not end.");
            Assert.Contains(_service.Media(album.AlbumId), media => media.MediaPath == large);

            _service.Client.ZZToolsScan(ScanState.FullScan, ImageSizeFilter.All, null);
            // An unfiltered full scan must then bring in small.jpg as the third media.
            _service.WaitForAlbum(Path.GetDirectoryName(small), 3);
        }

        [Fact]
        public void TheSystemWatcherAddsNewPicturesOfACataloguedFolderOnlyWhileOn()
        {
            _service.Picture("Watched", "before.jpg", Color.Azure);
            AlbumItemElement album = _service.Import("Watched", 1);
            // Switches the watcher and waits until the scan core reports the new state, so that
            // files created next meet a watcher already on or off.
            Func<bool, bool> switchWatcher = isOn =>
            {
                _service.Client.ChangeSystemWacherSettings(Guid.NewGuid(), isOn);
                ServiceFixture.WaitUntil(() => _service.Part<IScanCore>().IsSystemWatcher == isOn, "The watcher was not switched.");
                return isOn;
            };

            switchWatcher(true);
            _service.Picture("Watched", "arrived.jpg", Color.Ivory);
            string outside = _service.Picture("Unwatched", "outside.jpg", Color.Bisque);
            // arrived.jpg must be added to the catalogued folder's album, while outside.jpg, whose
            // folder has no album, is checked at the end.
            _service.WaitForAlbum(album.Path, 2);

            switchWatcher(false);
            _service.Picture("Watched", "unseen.jpg", Color.Linen);
            // Leaves unseen.jpg time to be created and passed by while the watcher is still off,
            // before it is switched on again.
            System.Threading.Thread.Sleep(500);
            switchWatcher(true);
            _service.Picture("Watched", "again.jpg", Color.Honeydew);
            ServiceFixture.WaitUntil(() => _service.Media(album.AlbumId).Any(media => media.MediaItems.Name == "again.jpg"), "The watcher did not come back on.");

            // What came after them has arrived; the picture of the folder outside the catalogue
            // and the one added while the watcher was off have not.
            Assert.DoesNotContain(_service.Media(album.AlbumId), media => media.MediaItems.Name == "unseen.jpg");
            Assert.Null(_service.Part<IZZToolsCommonService>().GetMediaItemElementByPath(outside));
            // Leaves the watcher off, as the other tests in the collection expect to find it.
            switchWatcher(false);
        }
    }
}
