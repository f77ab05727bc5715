/*
 * Declares the notifications the service pushes to a connected client over the duplex channel;
 * IZZToolsService names it as its CallbackContract, and ZZToolsCallback implements it on the
 * client. Every operation is one-way, so each must return void. The service does not wait for the
 * client to handle a notification, and an exception thrown while handling one is never reported
 * back to the service. Many notifications carry an idTransaction Guid, which ZZToolsCallback uses
 * to decide which view model receives the result. Adding or changing a notification means changing
 * this interface, INotificationZZToolsService and ZZToolsCallback together.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ZZTools
{
    /// <summary>
    /// What the ZZTools service sends back to the client over the duplex channel.
    /// </summary>
    public interface INotificationZZToolsCallback
    {
        /// <summary>
        /// ZZToolsCallback handles this by calling Main.Synchronized; it carries no data, so a
        /// repeated notification simply calls it again.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SynchronizationComplete();

        /// <summary>
        /// ZZToolsCallback passes the list straight to AlbumsList.ShowTopAlbums and does not look
        /// at the Guid.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AlbumTopCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements);

        /// <summary>
        /// On the client, Timeline gets the first chance to take these albums by their Guid; only
        /// if it declines do they go to AlbumsList.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AlbumCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements);

        /// <summary>
        /// Handled like album collections: Timeline may claim the media by Guid, otherwise they go
        /// to MediaList and the client switches to the "Media" page.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MediaCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);

        /// <summary>
        /// The client shows these only when the Guid equals MediaDuplicates.RequestId; a list with
        /// any other Guid is dropped.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MediaDuplicateCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);

        /// <summary>
        /// The dictionary is keyed by int and holds double values; the client hands it to
        /// Faces.ShowHypotheses unchanged, together with the Guid and the face list.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FaceHypothesisToClient(Guid idTransaction, List<FaceItemElement> faceItemElements, Dictionary<int, double> faceItemHypothesis);

        /// <summary>
        /// Besides showing the list, the client uses its Count to compute the private-photo share
        /// for achievements.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void MediaPriavteCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);

        [OperationContract(IsOneWay = true)]
        void MediaFavoritesCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);

        [OperationContract(IsOneWay = true)]
        void MediaGeoCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);

        [OperationContract(IsOneWay = true)]
        void MediaSearchCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements);

        [OperationContract(IsOneWay = true)]
        void SendMediaChangeToClient(Guid idTransaction, MediaItemChange mediaItemChange);

        [OperationContract(IsOneWay = true)]
        void AlbumTopCountToClient(SmartAlbumType smartAlbumType, List<int> albumIds);

        [OperationContract(IsOneWay = true)]
        void AlbumTopHideToClient(SmartAlbumType smartAlbumType, AlbumItemElement albumItemElement);

        [OperationContract(IsOneWay = true)]
        void SyncMediasToAlbumToClient(int albumId, CountState isDoState, Dictionary<int, string> mediasCollection);

        [OperationContract(IsOneWay = true)]
        void SyncMediasCountInAlbumToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend);

        [OperationContract(IsOneWay = true)]
        void SendAlbumChangeToClient(AlbumItemChange albumItemChange);

        [OperationContract(IsOneWay = true)]
        void SyncChangeAlbumCollectionToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend);

        /// <summary>
        /// The client stores mediaCount in Main.MediaCount, which the achievement shares read
        /// later.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendMediaItemElementsCountToClient(int mediaCount, int approxMedia);

        [OperationContract(IsOneWay = true)]
        void SendScanPathToClient(string scanPath);

        [OperationContract(IsOneWay = true)]
        void SendCpuAndHddStateToClient(bool cpu, bool hdd);

        [OperationContract(IsOneWay = true)]
        void SendCoreScanStateToClient(bool state);

        [OperationContract(IsOneWay = true)]
        void SendSocialNetworkCurentFindFileAndFindFileCountToClient(SocialNetwork socialNetwork, int curentFile, int findFileCount);

        [OperationContract(IsOneWay = true)]
        void SendSocialNetworkScanCompleteToClient(SocialNetwork socialNetwork);

        [OperationContract(IsOneWay = true)]
        void SendSocialNetworkStateToClient(SocialNetwork socialNetwork, bool isImporting);

        [OperationContract(IsOneWay = true)]
        void SendCategoryItemElementCollectionToClient(Guid idTransaction, List<CategoryItemElement> categoryItemElements);

        [OperationContract(IsOneWay = true)]
        void SendTagItemElementCollectionToClient(Guid idTransaction, int categoryId, List<TagItemElement> tagItemElements);

        [OperationContract(IsOneWay = true)]
        void SendTagStateToClient(Guid idTransaction, StateTagControl stateTagControl);

        [OperationContract(IsOneWay = true)]
        void SendTagChangeToClient(Guid idTransaction, TagItemChange tagItemChange);

        /// <summary>
        /// Declared as one-way like the others; the client's handler does nothing with it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FromTagCountToMediaToClient(int mediaId, int tagId, TagTypeState tagType, TagWorkState tagWorkState);

        [OperationContract(IsOneWay = true)]
        void RefreshTagStateToClient();

        /// <summary>
        /// The client refreshes the tag states only when mediaId is among MediaList's selected
        /// media.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FromTagToMedia(int tagId, int mediaId, TagWorkState tagState);

        /// <summary>
        /// The client routes the list by Guid: it goes to Faces when the Guid matches
        /// Faces.RequestId, and to MediaList otherwise.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void FaceCollectionToClient(Guid idTransaction, List<FaceItemElement> faceItemElements);

        [OperationContract(IsOneWay = true)]
        void SendTagForTaggingCuentMediaToClient(Guid idTransaction, int tagId);

        /// <summary>
        /// The client treats countMediaCurent as the number of requested media deleted so far. It
        /// treats close as the end of that delete and stops tracking it.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendDeleteStateToClient(Guid idTransaction, int countAlbum, int countMedia, int countAlbumCurent, int countMediaCurent, bool close, string albumMessage, string mediaMessage);

        [OperationContract(IsOneWay = true)]
        void SendNewMediaToClient(int count);

        [OperationContract(IsOneWay = true)]
        void SendNewFaceToClient(int count);

        [OperationContract(IsOneWay = true)]
        void SendHypothesisCountToClent(int tagId, int hypothesisCount);

        [OperationContract(IsOneWay = true)]
        void SendDuplicateToClient(int mediaId, bool isDuplicate);

        /// <summary>
        /// The parameter has the same name as the method; the client passes the list on to
        /// Main.ShowPhotosThisDay.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PhotosThisDayToClient(List<Media> PhotosThisDayToClient);

        [OperationContract(IsOneWay = true)]
        void SendSocialNetworkMessageTransferStateToClient(SocialNetwork socialNetwork, PostToSN status);
    }
}
