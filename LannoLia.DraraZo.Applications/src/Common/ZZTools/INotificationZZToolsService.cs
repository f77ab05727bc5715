/*
 * Mirrors INotificationZZToolsCallback one for one, with the same method names and parameters. It
 * adds a settable NotificationObject property whose type is that callback contract. The interface
 * carries no ServiceContract or OperationContract attributes, so WCF does not expose it; it is a
 * plain .NET interface used inside the service process. Its members must stay in step with the
 * callback interface, because every notification the client can receive is declared in both
 * places.
 */
using System;
using System.Collections.Generic;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ZZTools
{
    /// <summary>
    /// The service side of the client callback: each call is forwarded to NotificationObject,
    /// the callback channel of the connected client.
    /// </summary>
    public interface INotificationZZToolsService
    {
        /// <summary>
        /// Typed as the callback contract, so any INotificationZZToolsCallback can be assigned
        /// here, including the ZZToolsCallback class.
        /// </summary>
        INotificationZZToolsCallback NotificationObject { get; set; }

        /// <summary>
        /// The methods below are listed in the same order as in INotificationZZToolsCallback, which
        /// makes it easy to compare the two interfaces when either one changes.
        /// </summary>
        void SynchronizationComplete();
        void AlbumTopCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements);
        void AlbumCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements);
        void MediaCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);
        void MediaDuplicateCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);
        /// <summary>
        /// The Dictionary&lt;int, double&gt; travels to the client unchanged; its keys and values
        /// are not checked or converted at this layer.
        /// </summary>
        void FaceHypothesisToClient(Guid idTransaction, List<FaceItemElement> faceItemElements, Dictionary<int, double> faceItemHypothesis);
        void MediaPriavteCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);
        void MediaFavoritesCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);
        void MediaGeoCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);
        void MediaSearchCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);
        void SendMediaChangeToClient(Guid idTransaction, MediaItemChange mediaItemChange);
        void AlbumTopCountToClient(SmartAlbumType smartAlbumType, List<int> albumIds);
        void AlbumTopHideToClient(SmartAlbumType smartAlbumType, AlbumItemElement albumItemElement);
        void SyncMediasToAlbumToClient(int albumId, CountState isDoState, Dictionary<int, string> mediasCollection);
        void SyncMediasCountInAlbumToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend);
        void SendAlbumChangeToClient(AlbumItemChange albumItemChange);
        void SyncChangeAlbumCollectionToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend);
        void SendMediaItemElementsCountToClient(int mediaCount, int approxMedia);
        void SendScanPathToClient(string scanPath);
        void SendCpuAndHddStateToClient(bool cpu, bool hdd);
        void SendCoreScanStateToClient(bool state);
        void SendSocialNetworkCurentFindFileAndFindFileCountToClient(SocialNetwork socialNetwork, int curentFile, int findFileCount);
        void SendSocialNetworkScanCompleteToClient(SocialNetwork socialNetwork);
        void SendSocialNetworkStateToClient(SocialNetwork socialNetwork, bool isImporting);
        void SendCategoryItemElementCollectionToClient(Guid idTransaction, List<CategoryItemElement> categoryItemElements);
        void SendTagItemElementCollectionToClient(Guid idTransaction, int categoryId, List<TagItemElement> tagItemElements);
        void SendTagStateToClient(Guid idTransaction, StateTagControl stateTagControl);
        void SendTagChangeToClient(Guid idTransaction, TagItemChange tagItemChange);
        void FromTagCountToMediaToClient(int mediaId, int tagId, TagTypeState tagType, TagWorkState tagWorkState);
        void RefreshTagStateToClient();
        void FromTagToMedia(int tagId, int mediaId, TagWorkState tagState);
        void FaceCollectionToClient(Guid idTransaction, List<FaceItemElement> faceItemElements);
        void SendTagForTaggingCuentMediaToClient(Guid idTransaction, int tagId);
        /// <summary>
        /// The client reads countMediaCurent as a count of the requested media ids that are already
        /// done, taken from the front of the list. Reporting them out of order would make the
        /// client remove the wrong media.
        /// </summary>
        void SendDeleteStateToClient(Guid idTransaction, int countAlbum, int countMedia, int countAlbumCurent, int countMediaCurent, bool close, string albumMessage, string mediaMessage);
        void SendNewMediaToClient(int count);
        void SendNewFaceToClient(int count);
        void SendHypothesisCountToClent(int tagId, int hypothesisCount);
        void SendDuplicateToClient(int mediaId, bool isDuplicate);
        /// <summary>
        /// The parameter shares the method's name, which is legal in C# because parameters and
        /// methods live in different scopes.
        /// </summary>
        void PhotosThisDayToClient(List<Media> PhotosThisDayToClient);
        void SendSocialNetworkMessageTransferStateToClient(SocialNetwork socialNetwork, PostToSN status);
    }
}
