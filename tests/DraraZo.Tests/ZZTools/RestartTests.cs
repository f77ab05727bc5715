/*
 * Runs the service program over a fresh temporary data folder, has it scan pictures and detect
 * faces, then changes face marks, tags, categories and settings, pauses it partway through a
 * folder scan, kills it and starts it again over the same folder. Two private helpers send a
 * request through the client and block on the matching callback recorded by RecordingCallback.
 * After the restart the test checks that the service resumes the interrupted scan once unpaused,
 * notices a newly added file with no scan requested, and still reports the face and tag changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using Xunit;

namespace DraraZo.Tests.ZZTools
{
    /// <summary>
    /// The service program killed and started again over the same data folder.
    /// </summary>
    public class RestartTests
    {
        private static List<FaceItemElement> Faces(IZZToolsService client, RecordingCallback callback, List<int> mediaIds)
        {
            // A fresh request id lets the wait pick out this request's reply even when earlier
            // face replies are already recorded.
            Guid id = Guid.NewGuid();
            client.GetFaceInfoForMedia(id, mediaIds, MediaAlbumTag.Media, false);
            return (List<FaceItemElement>)callback.Wait("FaceCollectionToClient", args => (Guid)args[0] == id)[1];
        }

        private static List<TagItemElement> Tags(IZZToolsService client, RecordingCallback callback, int categoryId, string name)
        {
            // Nothing here matches the reply by request id, so only replies recorded after this
            // count are accepted, and the wait goes on until the category's list holds a tag with
            // the given name.
            int since = callback.Count;
            client.GetTagCollection(Guid.NewGuid());
            return (List<TagItemElement>)callback.Wait("SendTagItemElementCollectionToClient",
                args => (int)args[1] == categoryId && ((List<TagItemElement>)args[2]).Any(tag => tag.Name == name), since)[2];
        }

        [Fact]
        public void SettingsMarksAndAnInterruptedFolderScanHoldAfterARestart()
        {
            string root = Path.Combine(Path.GetTempPath(), "DraraZoRestart-" + Guid.NewGuid().ToString("N"));
            using (var service = new ServiceProcess(root))
            {
                string kept = Path.GetDirectoryName(ServiceFixture.WritePicture(Path.Combine(root, "Kept"), "kept.jpg", Color.Olive));
                string block = Path.GetDirectoryName(ServiceFixture.WritePicture(Path.Combine(root, "Block"), "block.jpg", Color.Navy));
                string later = Path.GetDirectoryName(ServiceFixture.WritePicture(Path.Combine(root, "Later"), "later1.jpg", Color.Pink));
                ServiceFixture.WritePicture(later, "later2.jpg", Color.Teal);
                string faces = Path.Combine(root, "Faces");
                Directory.CreateDirectory(faces);
                for (int i = 0; i < 3; i++)
                {
                    File.Copy(FaceDetectionTests.Messi, Path.Combine(faces, "f" + i + ".jpg"));
                }
                var callback = new RecordingCallback();
                IZZToolsService client = service.Start(callback);
                client.ZZToolsScan(ScanState.PartialScan, ImageSizeFilter.All, new List<string> { kept, faces });
                List<int> faceMedia = ServiceProcess.Media(client, callback, faces, 3).Values.ToList();
                ServiceProcess.Media(client, callback, kept, 1);
                List<FaceItemElement> found = null;
                // Detection can finish after the media appear, so the request is repeated until
                // all three faces come back.
                ServiceFixture.WaitUntil(() => (found = Faces(client, callback, faceMedia)).Count == 3, "The faces were not found.");

                client.ChangeFace(Guid.NewGuid(), new FaceItemChange { FaceId = found[0].FaceId, FaceItemChangeState = FaceItemChangeState.UnFow });
                client.ChangeFace(Guid.NewGuid(), new FaceItemChange { FaceId = found[1].FaceId, FaceItemChangeState = FaceItemChangeState.PeopleWait });
                Guid named = Guid.NewGuid();
                client.AddNewFace(named, "Lionel", found[2].FaceId, new byte[] { 1 });
                callback.Wait("SendTagChangeToClient", args => (Guid)args[0] == named);
                int since = callback.Count;
                client.GetCategoryCollection(Guid.NewGuid());
                // With no predicate, the first category collection recorded after since is taken.
                var categories = (List<CategoryItemElement>)callback.Wait("SendCategoryItemElementCollectionToClient", null, since)[1];
                int people = categories.Single(category => category.CategoryItem.Name == "Face_AllFace").CategoryId;
                int places = categories.Single(category => category.CategoryItem.Name == "TagT_PlacesAndTravel").CategoryId;
                // This waits until the new name shows up as a tag in the people category, then
                // links that tag to the third face.
                client.SendFakeFace(Guid.NewGuid(), Tags(client, callback, people, "Lionel").Single(tag => tag.Name == "Lionel").TagId, found[2].FaceId);
                Guid made = Guid.NewGuid();
                client.AddNewTag(made, "Ferry");
                // The reply's second argument carries the id of the newly made tag.
                int ferry = (int)callback.Wait("SendTagForTaggingCuentMediaToClient", args => (Guid)args[0] == made)[1];
                client.AddTagToCategory(ferry, places);
                client.ChangeSystemWacherSettings(Guid.NewGuid(), true);
                client.SetScanLoadPerformance(LoadPerformance.HardPause);
                // Paused, the scan of Block runs one task and waits in it, and so does the scan of
                // Later, so the service is stopped in the middle of that folder scan.
                client.ZZToolsScan(ScanState.Pause, ImageSizeFilter.None, null);
                client.ZZToolsScan(ScanState.PartialScan, ImageSizeFilter.All, new List<string> { block });
                ServiceProcess.Media(client, callback, block, 1);
                client.ZZToolsScan(ScanState.PartialScan, ImageSizeFilter.All, new List<string> { later });
                // The scan of Later counts as kept only once both of its file names appear in the
                // tasks file on disk.
                ServiceFixture.WaitUntil(() => new[] { "later1.jpg", "later2.jpg" }.All(File.ReadAllText(Path.Combine(service.DataFolder, "MediaTasks.xml")).Contains), "The folder scan's tasks were not kept.");
                // Intersect must match all three lines, so every one of them has to be written to
                // the settings file before the kill.
                ServiceFixture.WaitUntil(() => File.ReadAllLines(Path.Combine(service.DataFolder, "ZZSettings.txt")).Intersect(new[] { "3=True", "11=HardPause", "12=True" }).Count() == 3,
                    "The watcher, the load profile and the pause were not kept.");
                // Killing the process skips any orderly shutdown, so only what is already on disk
                // carries over.
                service.Kill();

                // A new recorder is needed because the old one only holds calls from the killed
                // process.
                callback = new RecordingCallback();
                client = service.Start(callback);

                // Once the catalogue is loaded, the kept tasks are queued again and the kept pause
                // holds them until the scan goes on.
                ServiceProcess.Media(client, callback, kept, 1);
                client.ZZToolsScan(ScanState.UnPause, ImageSizeFilter.None, null);
                // The two Later pictures only reach the catalogue after the unpause, from the
                // tasks kept before the kill.
                ServiceProcess.Media(client, callback, later, 2);

                // No scan is requested for this file, so the second Kept item has to come from the
                // service noticing it by itself.
                ServiceFixture.WritePicture(kept, "arrived.jpg", Color.Plum);
                ServiceProcess.Media(client, callback, kept, 2);
                // Of the three marked faces, only the named one is still returned after the
                // restart.
                Assert.Equal(new[] { found[2].FaceId }, Faces(client, callback, faceMedia).Select(face => face.FaceId));
                Assert.Contains(Tags(client, callback, places, "Ferry"), tag => tag.TagId == ferry);
            }
            // This runs after the service is disposed and is skipped if an assertion throws.
            Directory.Delete(root, true);
        }
    }
}
