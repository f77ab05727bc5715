/*
 * Finds the catalogue's visible media whose taken date falls on today's month and day in an
 * earlier year, and pushes them to the client as one list. CheckPhotoThisDay reads the media
 * collection shared through IZZToolsCommonService and sends the result through
 * INotificationZZToolsService, both while holding a lock on that collection.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.ZZTools.Services;

namespace LannoLia.DraraZo.ZZTools.PhotoThisDay
{
    public interface IPhotoThisDay
    {
        void CheckPhotoThisDay();
    }

    /// <summary>
    /// Sends the client the visible media taken on today's day and month in an earlier year (the
    /// EXIF date, else the file date).
    /// </summary>
    [Export(typeof(IPhotoThisDay))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PhotoThisDay : IPhotoThisDay
    {
        private readonly IZZToolsCommonService _zzToolsCommonService;
        private readonly INotificationZZToolsService _notificationZzToolsCallback;

        [ImportingConstructor]
        public PhotoThisDay(IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback)
        {
            _zzToolsCommonService = zzToolsCommonService;
            _notificationZzToolsCallback = notificationZzToolsCallback;
        }

        public void CheckPhotoThisDay()
        {
            // Read once, so every item is compared against the same date even if the query runs
            // across midnight.
            DateTime today = DateTime.Today;
            // Other code locks this same shared collection. ToList finishes enumerating it, and
            // the client call is made, before the lock is released.
            lock (_zzToolsCommonService.MediasItemElements)
            {
                _notificationZzToolsCallback.PhotosThisDayToClient(_zzToolsCommonService.MediasItemElements
                    .Where(media => !media.IsHide)
                    .Select(media => media.MediaItems)
                    .Where(media =>
                    {
                        DateTime taken = media.Exif_CreationDate.HasValue ? media.Exif_CreationDate.Value : media.CreationDate;
                        // Example: a photo taken on 14 March 2019 matches on 14 March 2024, but
                        // one taken on 14 March 2024 does not, because its year is not earlier.
                        // Photos from 29 February match only in leap years.
                        return taken.Month == today.Month && taken.Day == today.Day && taken.Year < today.Year;
                    })
                    .ToList());
            }
        }
    }
}
