/*
 * Implements the callback contract on the client and turns each notification into a call on a view
 * model. Every view model is an optional settable property; a notification whose target is null is
 * dropped. Results that carry a Guid are routed by it. Timeline may claim album and media lists
 * first. MediaDuplicates and Faces accept only results matching their RequestId, and faces with
 * another Guid go to MediaList. The one piece of state the class keeps is _deletes, filled by
 * Deleting before a delete's progress arrives. ConcurrencyMode.Multiple lets WCF dispatch several
 * callbacks at once, which is why _deletes is locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ZZTools
{
    /// <summary>
    /// Receives what the service sends and hands each result to the view model that shows it.
    /// The application controller gives it the view models once they are created. Callbacks run
    /// on the thread that opened the connection, the UI thread in the client.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ZZToolsCallback : INotificationZZToolsCallback
    {
        /// <summary>
        /// Main is read by many handlers: for page switching, for media counts, scan and delete
        /// state, and as the source of MediaCount for achievement shares.
        /// </summary>
        public MainViewModel Main { get; set; }

        public AlbumsListViewModel AlbumsList { get; set; }

        public MediaListViewModel MediaList { get; set; }

        public SearchMediaListViewModel SearchMediaList { get; set; }

        public MediaPrivateViewModel MediaPrivate { get; set; }

        public MediaFavoritesViewModel MediaFavorites { get; set; }

        public MediaMapViewModel MediaMap { get; set; }

        public FacesViewModel Faces { get; set; }

        public TagsViewModel Tags { get; set; }

        public MediaTimelineViewModel Timeline { get; set; }

        public MediaImportViewModel MediaImport { get; set; }

        public MediaDuplicateViewModel MediaDuplicates { get; set; }

        public AchievementViewModel Achievements { get; set; }

        public void SynchronizationComplete()
        {
            // Every handler tests its view model for null first, so a notification that arrives
            // before the controller sets the property is lost, not queued.
            if (Main != null)
            {
                Main.Synchronized();
            }
        }

        public void AlbumTopCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements)
        {
            if (AlbumsList != null)
            {
                AlbumsList.ShowTopAlbums(albumItemElements);
            }
        }

        public void AlbumCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements)
        {
            // Timeline.ShowAlbums returning true means Timeline took the result. When it returns
            // false, or Timeline is null, AlbumsList gets the albums whatever their Guid.
            if (Timeline == null || !Timeline.ShowAlbums(idTransaction, albumItemElements))
            {
                if (AlbumsList != null)
                {
                    AlbumsList.ShowAlbums(albumItemElements);
                }
            }
        }

        public void MediaCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
        {
            // When Timeline accepts the media, the method returns early and the page does not
            // change.
            if (Timeline != null && Timeline.AddMedias(idTransaction, mediaItemElements))
            {
                return;
            }
            if (MediaList != null)
            {
                MediaList.ShowMedias(mediaItemElements);
            }
            if (Main != null)
            {
                // The switch to "Media" happens even when MediaList is null.
                Main.ShowPage("Media");
            }
        }

        public void MediaDuplicateCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
        {
            // A Guid mismatch drops the result for MediaList too, because MediaList is only
            // updated inside this check.
            if (MediaDuplicates != null && MediaDuplicates.RequestId == idTransaction)
            {
                MediaDuplicates.ShowDuplicates(mediaItemElements);
                if (MediaList != null)
                {
                    MediaList.ShowDuplicates(mediaItemElements);
                }
            }
        }

        public void FaceHypothesisToClient(Guid idTransaction, List<FaceItemElement> faceItemElements, Dictionary<int, double> faceItemHypothesis)
        {
            if (Faces != null)
            {
                Faces.ShowHypotheses(idTransaction, faceItemElements, faceItemHypothesis);
            }
        }

        public void MediaPriavteCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
        {
            if (MediaPrivate != null)
            {
                MediaPrivate.ShowMedias(mediaItemElements);
            }
            // The media count leaves the private media out; the share is of all the media.
            if (Achievements != null && Main != null)
            {
                // Example: with 30 private media and Main.MediaCount of 270, this calls Shared
                // with 30 and 300.
                Achievements.Shared("Achievements_PrivatePhotos_percent", mediaItemElements.Count, Main.MediaCount + mediaItemElements.Count);
            }
        }

        public void MediaFavoritesCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
        {
            if (MediaFavorites != null)
            {
                MediaFavorites.ShowMedias(mediaItemElements);
            }
        }

        public void MediaGeoCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
        {
            if (MediaMap != null)
            {
                MediaMap.ShowMedias(mediaItemElements);
            }
        }

        public void MediaSearchCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
        {
            if (SearchMediaList != null)
            {
                SearchMediaList.ShowMedias(mediaItemElements);
            }
            if (Main != null)
            {
                // As with the media page, the switch to "SearchList" happens even when
                // SearchMediaList is null.
                Main.ShowPage("SearchList");
            }
        }

        public void SendMediaChangeToClient(Guid idTransaction, MediaItemChange mediaItemChange)
        {
        }

        public void AlbumTopCountToClient(SmartAlbumType smartAlbumType, List<int> albumIds)
        {
        }

        public void AlbumTopHideToClient(SmartAlbumType smartAlbumType, AlbumItemElement albumItemElement)
        {
        }

        public void SyncMediasToAlbumToClient(int albumId, CountState isDoState, Dictionary<int, string> mediasCollection)
        {
            if (AlbumsList != null)
            {
                // Only the album id and the id-to-string dictionary are passed on; the CountState
                // is not.
                AlbumsList.AddMediasToAlbum(albumId, mediasCollection);
            }
        }

        public void SyncMediasCountInAlbumToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend)
        {
        }

        public void SendAlbumChangeToClient(AlbumItemChange albumItemChange)
        {
            if (AlbumsList != null)
            {
                AlbumsList.ShowAlbumPreview(albumItemChange);
            }
        }

        public void SyncChangeAlbumCollectionToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend)
        {
        }

        public void SendMediaItemElementsCountToClient(int mediaCount, int approxMedia)
        {
            if (Main != null)
            {
                // The achievement shares read Main.MediaCount when their own notification arrives,
                // so they use whatever count this method last stored.
                Main.MediaCount = mediaCount;
            }
            if (Achievements != null)
            {
                // Achievements are told the same count separately from Main.
                Achievements.MediaCount(mediaCount);
            }
        }

        public void SendScanPathToClient(string scanPath)
        {
            if (Main != null)
            {
                Main.ScanPath = scanPath;
            }
        }

        public void SendCpuAndHddStateToClient(bool cpu, bool hdd)
        {
            if (Main != null)
            {
                Main.IsCpuLoaded = cpu;
                Main.IsHddLoaded = hdd;
            }
        }

        public void SendCoreScanStateToClient(bool state)
        {
            if (Main != null)
            {
                // Main and Achievements both receive the scan state; either may be null without
                // affecting the other.
                Main.IsScanning = state;
            }
            if (Achievements != null)
            {
                Achievements.ScanState(state);
            }
        }

        public void SendSocialNetworkCurentFindFileAndFindFileCountToClient(SocialNetwork socialNetwork, int curentFile, int findFileCount)
        {
        }

        public void SendSocialNetworkScanCompleteToClient(SocialNetwork socialNetwork)
        {
            if (MediaImport != null)
            {
                MediaImport.SocialNetworkScanComplete(socialNetwork);
            }
        }

        public void SendSocialNetworkStateToClient(SocialNetwork socialNetwork, bool isImporting)
        {
            if (MediaImport != null)
            {
                MediaImport.ShowSocialNetworkState(socialNetwork, isImporting);
            }
        }

        public void SendCategoryItemElementCollectionToClient(Guid idTransaction, List<CategoryItemElement> categoryItemElements)
        {
            if (Tags != null)
            {
                Tags.ShowCategories(categoryItemElements);
            }
        }

        public void SendTagItemElementCollectionToClient(Guid idTransaction, int categoryId, List<TagItemElement> tagItemElements)
        {
            if (Tags != null)
            {
                Tags.ShowTags(categoryId, tagItemElements);
            }
            if (Achievements != null)
            {
                // A missing Tags or Main is replaced by 0. With Main null the total passed is 0,
                // whatever the tagged count.
                Achievements.Shared("Achievements_PhotoTags_percent", Tags != null ? Tags.TaggedMediaCount : 0, Main != null ? Main.MediaCount : 0);
            }
        }

        public void SendTagStateToClient(Guid idTransaction, StateTagControl stateTagControl)
        {
            if (Tags != null)
            {
                Tags.ShowTagState(stateTagControl);
            }
        }

        public void SendTagChangeToClient(Guid idTransaction, TagItemChange tagItemChange)
        {
            if (Tags != null)
            {
                Tags.TagChanged(tagItemChange);
            }
            // A PeopleWait change also marks the face given by FaceId as named in Faces. Tags
            // still receives the change first.
            if (tagItemChange.TagItemChangeState == TagItemChangeState.PeopleWait)
            {
                if (Faces != null)
                {
                    Faces.FaceNamed(tagItemChange.FaceId);
                }
            }
        }

        public void FromTagCountToMediaToClient(int mediaId, int tagId, TagTypeState tagType, TagWorkState tagWorkState)
        {
        }

        public void RefreshTagStateToClient()
        {
        }

        public void FromTagToMedia(int tagId, int mediaId, TagWorkState tagState)
        {
            // The check relies on MediaList.SelectedMediaIds; a change to a media that is not
            // selected causes no refresh.
            if (MediaList != null && MediaList.SelectedMediaIds.Contains(mediaId))
            {
                if (Tags != null)
                {
                    Tags.RefreshTagStates();
                }
            }
        }

        public void FaceCollectionToClient(Guid idTransaction, List<FaceItemElement> faceItemElements)
        {
            // Example: if Faces.RequestId is G1, faces sent with G1 go to Faces. Faces sent with
            // any other Guid, such as a per-media face lookup, go to MediaList.
            if (Faces != null && Faces.RequestId == idTransaction)
            {
                Faces.ShowFaces(faceItemElements);
            }
            else
            {
                if (MediaList != null)
                {
                    MediaList.ShowFaces(faceItemElements);
                }
            }
        }

        public void SendTagForTaggingCuentMediaToClient(Guid idTransaction, int tagId)
        {
            if (Tags != null)
            {
                // The selected media are tagged before the tag list is refreshed, so the refresh
                // reflects the new tag.
                Tags.TagSelectedMedia(tagId, true);
                Tags.RefreshTags();
            }
        }

        /// <summary>
        /// The media each delete asked for; as the service reports them done, in their order,
        /// they leave every list.
        /// </summary>
        private readonly Dictionary<Guid, List<int>> _deletes = new Dictionary<Guid, List<int>>();

        /// <summary>
        /// Must be called before the service reports progress for this Guid; otherwise those
        /// reports remove nothing from the pages. Calling it again with the same Guid replaces the
        /// earlier list.
        /// </summary>
        public void Deleting(Guid idTransaction, List<int> mediaIds)
        {
            lock (_deletes)
            {
                _deletes[idTransaction] = mediaIds;
            }
        }

        public void SendDeleteStateToClient(Guid idTransaction, int countAlbum, int countMedia, int countAlbumCurent, int countMediaCurent, bool close, string albumMessage, string mediaMessage)
        {
            List<int> mediaIds;
            lock (_deletes)
            {
                // mediaIds is set whenever the Guid is known, but the entry is removed only on the
                // report with close set. Earlier reports leave it in place so later ones can take
                // a longer prefix of the list.
                if (_deletes.TryGetValue(idTransaction, out mediaIds) && close)
                {
                    _deletes.Remove(idTransaction);
                }
            }
            if (mediaIds != null)
            {
                // Take assumes the service deletes the media in list order. Example: ids [5, 9,
                // 12, 20] with countMediaCurent 2 remove 5 and 9; a later report of 3 passes 5, 9
                // and 12, sending the first two again. A count above the list length takes all
                // ids, and 0 or less takes none.
                List<int> done = mediaIds.Take(countMediaCurent).ToList();
                // Every page in the array implements IMediaPage, so one loop clears the deleted
                // media everywhere they may be shown; pages that are still null are skipped.
                foreach (IMediaPage page in new IMediaPage[] { MediaList, SearchMediaList, MediaPrivate, MediaFavorites, MediaMap, Timeline, MediaDuplicates })
                {
                    if (page != null)
                    {
                        page.RemoveMedias(done);
                    }
                }
            }
            if (Main != null)
            {
                // Main shows progress even for a Guid that Deleting never recorded; it receives
                // only the media counts and close.
                Main.ShowDeleteState(countMedia, countMediaCurent, close);
            }
        }

        public void SendNewMediaToClient(int count)
        {
            // StartWizard is checked separately because Main may exist while its StartWizard is
            // null.
            if (Main != null && Main.StartWizard != null)
            {
                Main.StartWizard.MediaFound(count);
            }
        }

        public void SendNewFaceToClient(int count)
        {
        }

        public void SendHypothesisCountToClent(int tagId, int hypothesisCount)
        {
            if (Faces != null)
            {
                // Only the tag id is passed; Faces reloads the hypotheses for that tag itself.
                Faces.RefreshHypotheses(tagId);
            }
        }

        public void SendDuplicateToClient(int mediaId, bool isDuplicate)
        {
            if (MediaList != null)
            {
                // ToList is needed because ForEach is a List<T> method. Every media with that id
                // is updated, and an id not in the list changes nothing.
                MediaList.Medias.Where(media => media.MediaId == mediaId).ToList().ForEach(media => media.IsDuplicate = isDuplicate);
            }
        }

        public void PhotosThisDayToClient(List<Media> PhotosThisDayToClient)
        {
            if (Main != null)
            {
                Main.ShowPhotosThisDay(PhotosThisDayToClient);
            }
        }

        public void SendSocialNetworkMessageTransferStateToClient(SocialNetwork socialNetwork, PostToSN status)
        {
        }
    }
}
