using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.ZZTools.Core;
using LannoLia.DraraZo.ZZTools.Services;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// Runs on the scan core's face queue. Duplicates: media whose files have the same content
    /// (the MD5 of the file, kept as Media.HashCode) list each other in MediaDuplicates, and all
    /// but the first added of them are marked IsDuplicate. Every media the scan adds is checked.
    /// </summary>
    [Export(typeof(IDetective))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class Detective : IDetective
    {
        private readonly IZZToolsCommonService _zzToolsCommonService;
        private readonly INotificationZZToolsService _notificationZzToolsCallback;
        private readonly IScanCore _scanCore;
        private readonly IEntityService _entityService;
        private readonly object _duplicateLock = new object();

        [ImportingConstructor]
        public Detective(IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback, IScanCore scanCore)
        {
            _zzToolsCommonService = zzToolsCommonService;
            _notificationZzToolsCallback = notificationZzToolsCallback;
            _scanCore = scanCore;
            _entityService = new EntityService();
            ZZEvent.Instance.SendToRecognizeMedia_Event += (sender, e) => AddTask(() => FindDuplicates(new List<int> { e.MediaId }), CorePriority.FaceCore_Medium);
        }

        public void AddTaskDuplicateMedia()
        {
            AddTask(() => FindDuplicates(null), CorePriority.FaceCore_High);
        }

        public void AddTaskGetDuplicateMedia()
        {
            AddTask(() => FindDuplicates(null), CorePriority.FaceCore_Low);
        }

        /// <summary>
        /// Face, pet and scene detection come with the detector.
        /// </summary>
        public void AddTaskDetectFacePetsScene(string path, int mediaId)
        {
        }

        /// <summary>
        /// Person recognition comes with the detector.
        /// </summary>
        public void AddTaskFaceModelsTraining(List<string> faceIdStrings, int tagId)
        {
        }

        private void AddTask(Action work, CorePriority corePriority)
        {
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
                    medias = _zzToolsCommonService.MediasItemElements.Where(media => !media.IsDelete).ToList();
                }
                foreach (MediaItemElement media in medias.Where(media => media.MediaItems.HashCode == null && (mediaIds == null || mediaIds.Contains(media.MediaId))))
                {
                    if (File.Exists(media.MediaPath))
                    {
                        media.MediaItems.HashCode = HashCode(media.MediaPath);
                        _entityService.UpdateMedia(media.MediaItems);
                    }
                }
                foreach (var group in medias.Where(media => media.MediaItems.HashCode != null).GroupBy(media => media.MediaItems.HashCode))
                {
                    List<MediaItemElement> same = group.OrderBy(media => media.MediaId).ToList();
                    if (mediaIds != null && !same.Any(media => mediaIds.Contains(media.MediaId)))
                    {
                        continue;
                    }
                    foreach (MediaItemElement media in same)
                    {
                        lock (media.MediaDuplicates)
                        {
                            media.MediaDuplicates.Clear();
                            media.MediaDuplicates.AddRange(same.Where(other => other != media).Select(other => other.MediaId));
                        }
                        bool isDuplicate = media != same[0];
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
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
