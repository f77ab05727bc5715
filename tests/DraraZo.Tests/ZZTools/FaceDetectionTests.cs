/*
 * Exercises face detection end to end. Pictures are imported through the fixture, and the
 * service's detector marks each stored media with a scan level and a face count. The faces it
 * finds are read back both from the common service's in-memory list and from the database. Other
 * tests name faces so that a person's model is trained and hypotheses are made for the unnamed
 * faces. Others feed the detector unreadable and missing files and check that these are logged and
 * left unscanned. Detection runs in the background, so every check polls with WaitUntil or waits
 * for a callback.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.ZZTools;
using LannoLia.DraraZo.ZZTools.Services;
using Xunit;

namespace DraraZo.Tests.ZZTools
{
    /// <summary>
    /// The detector on real photographs from Debian's opencv-doc examples.
    /// </summary>
    [Collection("ZZTools service")]
    public class FaceDetectionTests
    {
        /// <summary>
        /// Copied under new names into a test's folder; each copy is expected to give exactly one
        /// face.
        /// </summary>
        internal const string Messi = "/usr/share/doc/opencv-doc/examples/data/messi5.jpg";
        private readonly ServiceFixture _service;

        public FaceDetectionTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Resolved from the fixture on each use rather than held in a field.
        /// </summary>
        private IZZToolsCommonService Common
        {
            get { return _service.Part<IZZToolsCommonService>(); }
        }

        private List<FaceItemElement> FacesOf(int mediaId)
        {
            // The list belongs to the service and may grow while detection runs. Filtering it
            // under a lock on the list and copying the result with ToList hands the caller a
            // snapshot.
            lock (Common.FaceItemElements)
            {
                return Common.FaceItemElements.Where(face => face.MediaId == mediaId).ToList();
            }
        }

        /// <summary>
        /// The service's log, read while the service may write it: under Mono a reader that does
        /// not share writing makes the service's append fail, and that entry is lost.
        /// </summary>
        private static string Log()
        {
            // FileMode.Open needs the log to exist already; a missing log throws rather than
            // returning an empty string.
            using (var reader = new StreamReader(new FileStream(Path.Combine(LannoLia.DraraZo.Applications.Common.Settings.ZZSettings.DataFolder, "ZZTools.log"),
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        private Media Stored(int albumId, string name)
        {
            // A fresh EntityService on each call reads the stored row again, so polling sees the
            // detector's later updates. Single throws if the album has no media of that name or
            // has more than one.
            return new EntityService().RetrieveMediaByAlbumId(albumId).Single(media => media.Name == name);
        }

        [Fact]
        public void DetectionAddsTheFacesOfAPhotographAndTellsTheClient()
        {
            string folder = Path.Combine(_service.Root, "Match");
            Directory.CreateDirectory(folder);
            File.Copy(Messi, Path.Combine(folder, "messi.jpg"));
            // A flat single-colour 320 by 240 picture gives the detector nothing to find, so it
            // can be checked for zero faces.
            _service.Picture("Match", "plain.jpg", Color.DarkGreen, 320, 240);
            int since = _service.Callback.Count;
            AlbumItemElement album = _service.Import("Match", 2);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);

            // A scan level of 1 on both media shows the detector has been through them. Only after
            // that can an empty face list below mean "no face" rather than "not looked at yet".
            ServiceFixture.WaitUntil(() => Stored(album.AlbumId, "messi.jpg").ScanLevel == 1 && Stored(album.AlbumId, "plain.jpg").ScanLevel == 1, "The detector did not look at the pictures.");
            FaceItemElement face = FacesOf(media["messi.jpg"]).Single();
            Assert.True(face.IsFace);
            Assert.Equal(1, Stored(album.AlbumId, "messi.jpg").CountFace);
            Face stored = new EntityService().GetFaces().Single(item => item.Id == face.FaceId);
            // The stored preview must decode as an image whose width lies between 30 and 80
            // pixels.
            using (var picture = new Bitmap(new MemoryStream(stored.PreviewImage)))
            {
                Assert.InRange(picture.Width, 30, 80);
            }
            // The new-face report must carry a count of 1, matching the one face found.
            _service.Callback.Wait("SendNewFaceToClient", args => (int)args[0] == 1, since);

            Assert.Empty(FacesOf(media["plain.jpg"]));
            Assert.Equal(0, Stored(album.AlbumId, "plain.jpg").CountFace);
            // No shipped photograph shows a cat: nothing is tagged Pets.
            Assert.DoesNotContain(new EntityService().RetriveAllNormalTags(), tag => tag.Tag.Name == "Pets");
        }

        [Fact]
        public void NamingFiveFacesOfAPersonTrainsItAndGivesHypothesesForTheOthers()
        {
            string folder = Path.Combine(_service.Root, "Team");
            Directory.CreateDirectory(folder);
            // Six copies of one photograph give six faces of one person: five to name, and the
            // sixth left unnamed to receive a hypothesis.
            for (int i = 1; i <= 6; i++)
            {
                File.Copy(Messi, Path.Combine(folder, "player" + i + ".jpg"));
            }
            AlbumItemElement album = _service.Import("Team", 6);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);
            // Waits until every one of the six media has exactly one face in the service's list
            // before any face is named.
            ServiceFixture.WaitUntil(() => media.Values.All(id => FacesOf(id).Count == 1), "The faces were not found.");
            int[] faces = Enumerable.Range(1, 6).Select(i => FacesOf(media["player" + i + ".jpg"]).Single().FaceId).ToArray();

            int since = _service.Callback.Count;
            for (int i = 0; i < 5; i++)
            {
                _service.Client.AddNewFace(Guid.NewGuid(), "Lionel", faces[i], new byte[] { 1 });
                // Copied into a local so that the wait's condition checks the face named in this
                // round.
                int named = faces[i];
                ServiceFixture.WaitUntil(() => Common.GetFaceItemElementByFaceId(named).IsRecognized, "The face was not named.");
            }

            int person = new EntityService().RetriveAllFaceTags().Single(tag => tag.Tag.Name == "Lionel").Tag.Id;
            // A file named after the person's tag id with .yml, in the FaceModels folder under the
            // data folder, shows that the model has been trained.
            ServiceFixture.WaitUntil(() => File.Exists(Path.Combine(LannoLia.DraraZo.Applications.Common.Settings.ZZSettings.DataFolder, "FaceModels", person + ".yml")), "The person's model was not trained.");
            _service.Callback.Wait("SendHypothesisCountToClent", args => (int)args[0] == person, since);
            Guid id = Guid.NewGuid();
            // A fresh id lets the wait below pick out this request's answer without needing since.
            _service.Client.GetHypothesisCollectionByPerson(id, person);
            object[] sent = _service.Callback.Wait("FaceHypothesisToClient", args => (Guid)args[0] == id);
            Assert.Contains(faces[5], ((List<FaceItemElement>)sent[1]).Select(face => face.FaceId));
            // The reply's third argument maps face ids to scores; the unnamed sixth face must
            // score between 0.5 and 1.0 for the person.
            Assert.InRange(((Dictionary<int, double>)sent[2])[faces[5]], 0.5, 1.0);
            // The hypothesis must also be stored, linking the person's tag to the sixth face's
            // FaceIdString.
            Assert.Contains(new EntityService().GetHypotheses(), hypothesis => hypothesis.TagId == person && hypothesis.FaceIdString == Common.GetFaceItemElementByFaceId(faces[5]).FaceIdString);
        }

        [Fact]
        public void APictureThatCannotBeReadIsSkippedAndLeftForLater()
        {
            string folder = Path.Combine(_service.Root, "Broken");
            Directory.CreateDirectory(folder);
            // A text file named like a picture is still imported as one media, so detection later
            // meets a file it cannot read.
            File.WriteAllText(Path.Combine(folder, "broken.jpg"), "not a picture");
            AlbumItemElement album = _service.Import("Broken", 1);
            int mediaId = _service.Media(album.AlbumId).Single().MediaId;

            // A task for a file that does not exist, attached to the same media id, must end up
            // logged.
            _service.Part<IDetective>().AddTaskDetectFacePetsScene(Path.Combine(folder, "missing.jpg"), mediaId);
            // The missing file's entry is awaited first; the broken file's entry from the import
            // is then checked in the same log. Neither file may raise the scan level above 0 or
            // yield a face.
            ServiceFixture.WaitUntil(() => Log().Contains("missing.jpg"), "The missing picture was not logged.");
            Assert.Contains("broken.jpg", Log());
            Assert.Equal(0, Stored(album.AlbumId, "broken.jpg").ScanLevel);
            Assert.Empty(FacesOf(mediaId));
        }
    }
}
