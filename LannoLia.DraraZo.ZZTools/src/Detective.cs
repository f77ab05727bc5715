/*
 * Face-queue worker with two entry points: the ZZEvent raised for each scanned media and the
 * public AddTask methods, each of which wraps its job into an unstarted task and hands it to the
 * scan core with a priority. Detection reads the picture, stores each face it cuts out, then
 * compares the new faces with every person model on disk. Training rewrites one person's model and
 * runs only that model over all faces nobody is named for. Duplicate search hashes files and
 * regroups media by hash. _modelLock and _duplicateLock keep these jobs apart where they share
 * files or lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Common.Settings;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.Domain.Tables;
using LannoLia.DraraZo.ZZTools.Core;
using LannoLia.DraraZo.ZZTools.Services;
using OpenCvSharp;
using OpenCvSharp.Face;
using Scene;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// Runs on the scan core's face queue; every media the scan adds is looked at.
    /// Duplicates: media whose files have the same content (the MD5 of the file, kept as
    /// Media.HashCode) list each other in MediaDuplicates, and all but the first added of them are
    /// marked IsDuplicate.
    /// Faces and pets: OpenCV's Haar cascades (appSetting Haarcascades) find the frontal faces and
    /// cat faces of a picture. Each face is stored with its picture cut out of the media, and a
    /// picture with a cat face is tagged Pets.
    /// Persons: the named faces of a person train an LBPH face recognizer, kept as
    /// FaceModels/{tagId}.yml in the data folder. A face nobody is named for gets a hypothesis for
    /// each person whose model finds it close: the probability is 1 - distance / 100, kept from 0.5.
    /// </summary>
    [Export(typeof(IDetective))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class Detective : IDetective
    {
        private readonly IZZToolsCommonService _zzToolsCommonService;
        private readonly INotificationZZToolsService _notificationZzToolsCallback;
        private readonly IScanCore _scanCore;
        private readonly IEntityService _entityService;
        private readonly ITagMedia _tagMedia;
        /// <summary>
        /// Serializes FindDuplicates runs, since each one rewrites MediaDuplicates and IsDuplicate
        /// for whole groups.
        /// </summary>
        private readonly object _duplicateLock = new object();
        /// <summary>
        /// Held while a model is trained and written and while Recognize reads models, so a
        /// prediction never reads a .yml file that is being written.
        /// </summary>
        private readonly object _modelLock = new object();
        /// <summary>
        /// Every face picture is scaled to this size by Gray, for training and prediction alike.
        /// </summary>
        private static readonly Size FaceSize = new Size(100, 100);
        /// <summary>
        /// With probability = 1 - distance / 100, this keeps LBPH distances of 50 and below.
        /// </summary>
        private const double MinimumProbability = 0.5;

        [ImportingConstructor]
        public Detective(IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback, IScanCore scanCore, ITagMedia tagMedia)
        {
            _zzToolsCommonService = zzToolsCommonService;
            _notificationZzToolsCallback = notificationZzToolsCallback;
            _scanCore = scanCore;
            _tagMedia = tagMedia;
            _entityService = new EntityService();
            // For each scanned media, queues its duplicate check at FaceCore_Medium and its face,
            // pet and scene detection at FaceCore_Low.
            ZZEvent.Instance.SendToRecognizeMedia_Event += (sender, e) =>
            {
                AddTask(() => FindDuplicates(new List<int> { e.MediaId }), CorePriority.FaceCore_Medium);
                AddTaskDetectFacePetsScene(e.MediaPath, e.MediaId);
            };
        }

        private static string Haarcascades
        {
            get
            {
                string folder = ConfigurationManager.AppSettings["Haarcascades"];
                // The appSetting wins; without it a fixed system folder is used.
                return folder != null ? folder : "/usr/share/opencv4/haarcascades";
            }
        }

        private static string ModelFolder
        {
            // Each person's model is {tagId}.yml here, and Recognize parses the tag id back from
            // the file name.
            get { return Path.Combine(ZZSettings.DataFolder, "FaceModels"); }
        }

        /// <summary>
        /// This and AddTaskGetDuplicateMedia both scan all media and differ only in priority, High
        /// here and Low there.
        /// </summary>
        public void AddTaskDuplicateMedia()
        {
            AddTask(() => FindDuplicates(null), CorePriority.FaceCore_High);
        }

        public void AddTaskGetDuplicateMedia()
        {
            AddTask(() => FindDuplicates(null), CorePriority.FaceCore_Low);
        }

        public void AddTaskDetectFacePetsScene(string path, int mediaId)
        {
            AddTask(() => DetectFacePetsScene(path, mediaId), CorePriority.FaceCore_Low);
        }

        public void AddTaskFaceModelsTraining(List<string> faceIdStrings, int tagId)
        {
            AddTask(() => TrainPerson(faceIdStrings, tagId), CorePriority.FaceCore_High);
        }

        /// <summary>
        /// A picture that cannot be read is logged and left for the next start.
        /// </summary>
        private void DetectFacePetsScene(string path, int mediaId)
        {
            using (Mat picture = Read(path))
            {
                if (picture.Empty())
                {
                    EventLogs.WriteLog("The detector cannot read " + path, ELS.ScanCoreFaceCore);
                    return;
                }
                using (Mat gray = picture.CvtColor(ColorConversionCodes.BGR2GRAY))
                {
                    // Faces are found on the gray copy but cut from the colour picture, so the
                    // stored preview is in colour; each face is saved before it becomes an
                    // in-memory FaceItemElement.
                    Rect[] faces = Detect("haarcascade_frontalface_default.xml", gray);
                    var newFaces = new List<FaceItemElement>();
                    foreach (Rect rect in faces)
                    {
                        using (var cut = new Mat(picture, rect))
                        {
                            var face = new Face { MediaId = mediaId, FaceIdString = Guid.NewGuid().ToString("N"), PreviewImage = cut.ToBytes(".png") };
                            _entityService.AddFace(face);
                            newFaces.Add(_zzToolsCommonService.AddFaceItemElements(face));
                        }
                    }
                    // The in-memory media, if loaded, gets ScanLevel 1 and its face count;
                    // SetMediaFaces stores the count either way.
                    MediaItemElement media = _zzToolsCommonService.GetMediaItemElementByMediaId(mediaId);
                    if (media != null)
                    {
                        media.MediaItems.ScanLevel = 1;
                        media.MediaItems.CountFace = faces.Length;
                    }
                    _entityService.SetMediaFaces(mediaId, faces.Length);
                    if (faces.Length > 0)
                    {
                        _notificationZzToolsCallback.SendNewFaceToClient(faces.Length);
                        // Only this picture's new faces are compared, against every model file;
                        // with no model folder yet, the list is empty and no hypothesis is made.
                        Recognize(newFaces, Directory.Exists(ModelFolder) ? Directory.GetFiles(ModelFolder, "*.yml") : new string[0]);
                    }
                    if (Detect("haarcascade_frontalcatface.xml", gray).Length > 0)
                    {
                        _tagMedia.TagingPets(new List<int> { mediaId }, TagWorkState.AddEntityTagItemElement);
                    }
                    // Document and travel tags are decided on the colour picture by SceneDetector.
                    if (SceneDetector.IsDocument(picture))
                    {
                        _tagMedia.TagingDocuments(new List<int> { mediaId }, TagWorkState.AddEntityTagItemElement);
                    }
                    if (SceneDetector.IsTravel(picture))
                    {
                        _tagMedia.TagingTravels(new List<int> { mediaId }, TagWorkState.AddEntityTagItemElement);
                    }
                }
            }
        }

        /// <summary>
        /// The picture as an OpenCV matrix, empty when it cannot be read. It is decoded by
        /// System.Drawing: once the process has loaded the system's JPEG library for
        /// System.Drawing, OpenCV's own JPEG decoder fails.
        /// </summary>
        private static Mat Read(string path)
        {
            try
            {
                // Cloning to 24bpp RGB gives three bytes per pixel in blue-green-red order, the
                // layout CV_8UC3 and the later BGR2GRAY conversion expect, whatever the source
                // format.
                using (var image = new System.Drawing.Bitmap(path))
                using (System.Drawing.Bitmap bitmap = image.Clone(new System.Drawing.Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
                        System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
                    try
                    {
                        // FromPixelData wraps the locked bitmap memory with its row stride,
                        // padding included; Clone copies it into OpenCV's own memory before
                        // UnlockBits and disposal release the original.
                        return Mat.FromPixelData(bitmap.Height, bitmap.Width, MatType.CV_8UC3, data.Scan0, data.Stride).Clone();
                    }
                    finally
                    {
                        bitmap.UnlockBits(data);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, a missing file or an unreadable format alike, gives an empty Mat
                // for the caller to check.
                return new Mat();
            }
        }

        private static Rect[] Detect(string cascade, Mat gray)
        {
            // The cascade file is loaded on every call. A scale factor of 1.1 steps the search
            // size by 10%, 5 neighbouring hits are needed to keep a detection, and objects under
            // 30×30 pixels are ignored.
            using (var classifier = new CascadeClassifier(Path.Combine(Haarcascades, cascade)))
            {
                return classifier.DetectMultiScale(gray, 1.1, 5, HaarDetectionTypes.ScaleImage, new Size(30, 30));
            }
        }

        /// <summary>
        /// Trains the person's model on the person's faces, then gives every face nobody is named
        /// for the person's hypothesis anew.
        /// </summary>
        private void TrainPerson(List<string> faceIdStrings, int tagId)
        {
            List<FaceItemElement> faces = _zzToolsCommonService.AddFaceItemElementsByFaceId(faceIdStrings);
            // When none of the face ids is found, the old model and hypotheses stay as they are.
            if (faces.Count == 0)
            {
                return;
            }
            string model = Path.Combine(ModelFolder, tagId + ".yml");
            lock (_modelLock)
            {
                // Every picture gets the one label tagId, so the model knows only this person;
                // Recognize ignores the predicted label and uses the distance.
                List<Mat> pictures = faces.Select(face => Gray(face.FaceItem.PreviewImage)).ToList();
                using (LBPHFaceRecognizer recognizer = LBPHFaceRecognizer.Create())
                {
                    recognizer.Train(pictures, pictures.Select(picture => tagId));
                    // The folder is created at the first training, and later trainings overwrite
                    // the file.
                    Directory.CreateDirectory(ModelFolder);
                    recognizer.Write(model);
                }
                pictures.ForEach(picture => picture.Dispose());
            }
            TagItemElement person = _zzToolsCommonService.GetTagItemElementByTagId(tagId);
            if (person != null)
            {
                // The person's hypotheses are cleared in memory under the list's own lock, then in
                // the store, before the new model makes new ones; other persons keep theirs.
                lock (person.TagWithHypothesisFace)
                {
                    person.TagWithHypothesisFace.Clear();
                }
            }
            List<FaceItemElement> unknown;
            lock (_zzToolsCommonService.FaceItemElements)
            {
                // The unnamed faces are snapshotted under the collection lock, so recognition runs
                // without holding it.
                unknown = _zzToolsCommonService.FaceItemElements.Where(face => face.IsFace && !face.IsRecognized).ToList();
            }
            _entityService.DeleteHypotheses(tagId);
            Recognize(unknown, new[] { model });
        }

        private void Recognize(List<FaceItemElement> faces, IEnumerable<string> models)
        {
            lock (_modelLock)
            {
                foreach (string model in models)
                {
                    // A model file whose name is not an integer throws here; AddTask's catch logs
                    // it, and the remaining models are skipped.
                    int tagId = int.Parse(Path.GetFileNameWithoutExtension(model));
                    using (LBPHFaceRecognizer recognizer = LBPHFaceRecognizer.Create())
                    {
                        recognizer.Read(model);
                        foreach (FaceItemElement face in faces.Where(face => face.FaceItem != null && face.FaceItem.PreviewImage != null))
                        {
                            using (Mat picture = Gray(face.FaceItem.PreviewImage))
                            {
                                int label;
                                double distance;
                                recognizer.Predict(picture, out label, out distance);
                                // A distance of 30 gives 0.7 and is kept; a distance of 60 gives
                                // 0.4 and is dropped; a distance above 100 gives a negative value.
                                double probability = 1 - distance / 100;
                                if (probability >= MinimumProbability)
                                {
                                    // One hypothesis per face and model, so a face can get
                                    // hypotheses for several persons.
                                    _entityService.AddHypothesis(new Hypothesis { FaceIdString = face.FaceIdString, TagId = tagId, Probability = probability });
                                    ZZEvent.Instance.SendHypothesisToFace(face.FaceIdString, tagId, probability, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        private static Mat Gray(byte[] png)
        {
            // Decodes the stored PNG straight to one channel and scales it to FaceSize; the caller
            // owns and disposes the result.
            using (Mat picture = Cv2.ImDecode(png, ImreadModes.Grayscale))
            {
                return picture.Resize(FaceSize);
            }
        }

        private void AddTask(Action work, CorePriority corePriority)
        {
            // The catch logs any failure of the job, so it does not end the task with an
            // exception.
            _scanCore.AddTaskToScanCore(new Task(() =>
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    EventLogs.WriteLog(ex, ELS.ScanCoreFaceCore);
                }
            }), corePriority);
        }

        /// <summary>
        /// Gives the media (all when mediaIds is null) their content hash, then links each of them
        /// with the other media of the same hash.
        /// </summary>
        private void FindDuplicates(List<int> mediaIds)
        {
            lock (_duplicateLock)
            {
                List<MediaItemElement> medias;
                lock (_zzToolsCommonService.MediasItemElements)
                {
                    // Works on a snapshot of the media that are not deleted, taken under the
                    // collection lock.
                    medias = _zzToolsCommonService.MediasItemElements.Where(media => !media.IsDelete).ToList();
                }
                // Only media without a hash are hashed, and only the given ids when mediaIds is
                // set; a missing file keeps a null hash and stays out of the grouping.
                foreach (MediaItemElement media in medias.Where(media => media.MediaItems.HashCode == null && (mediaIds == null || mediaIds.Contains(media.MediaId))))
                {
                    if (File.Exists(media.MediaPath))
                    {
                        media.MediaItems.HashCode = HashCode(media.MediaPath);
                        _entityService.UpdateMedia(media.MediaItems);
                    }
                }
                // Whole groups are rebuilt even for one new media, since a new file can make an
                // existing media a duplicate.
                foreach (var group in medias.Where(media => media.MediaItems.HashCode != null).GroupBy(media => media.MediaItems.HashCode))
                {
                    // The lowest MediaId comes first and is the original. For ids 7, 3 and 12 with
                    // one hash, 3 lists 7 and 12 and is not a duplicate, while 7 and 12 list the
                    // other two and are.
                    List<MediaItemElement> same = group.OrderBy(media => media.MediaId).ToList();
                    // On a targeted run, groups without any of the given media are left untouched.
                    if (mediaIds != null && !same.Any(media => mediaIds.Contains(media.MediaId)))
                    {
                        continue;
                    }
                    foreach (MediaItemElement media in same)
                    {
                        lock (media.MediaDuplicates)
                        {
                            media.MediaDuplicates.Clear();
                            // A group of one ends with an empty list and IsDuplicate false.
                            media.MediaDuplicates.AddRange(same.Where(other => other != media).Select(other => other.MediaId));
                        }
                        bool isDuplicate = media != same[0];
                        // Only a changed flag is stored and sent to the client.
                        if (media.MediaItems.IsDuplicate != isDuplicate)
                        {
                            media.MediaItems.IsDuplicate = isDuplicate;
                            _entityService.UpdateMedia(media.MediaItems);
                            _notificationZzToolsCallback.SendDuplicateToClient(media.MediaId, isDuplicate);
                        }
                    }
                }
            }
        }

        private static string HashCode(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                // BitConverter gives upper-case hex pairs joined by hyphens; removing the hyphens
                // leaves 32 characters. The whole file is read.
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
