/*
 * Defines the duplex WCF contract that clients call on the ZZTools service: scanning, albums,
 * media, tags, faces, search, deletion and social-network import. Because CallbackContract is
 * INotificationZZToolsCallback, a binding that supports duplex is required; ZZToolsClient uses
 * net.tcp. Every operation is one-way, so a client call returns once the message is sent and does
 * not wait for the work to finish. Service-side exceptions are not reported back to the caller.
 * ZZToolsClient implements this interface by forwarding each call to a WCF channel created for the
 * same contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.DataModels;

namespace LannoLia.DraraZo.Applications.Common.ZZTools
{
    /// <summary>
    /// The operations of the ZZTools service. Every operation is one-way: its results come back
    /// through INotificationZZToolsCallback.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(INotificationZZToolsCallback))]
    public interface IZZToolsService
    {
        /// <summary>
        /// ZZToolsClient.Channel sends this right after it creates each new channel, so it is
        /// always the first message on every connection.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void InitializeChannel();

        [OperationContract(IsOneWay = true)]
        void SynchronizationRequest();

        [OperationContract(IsOneWay = true)]
        void ApplicationOn();

        [OperationContract(IsOneWay = true)]
        void ApplicationOff();

        /// <summary>
        /// Like most operations here, it takes an idTransaction Guid chosen by the caller.
        /// ZZToolsCallback later uses the Guid on incoming results to pick a target, so a caller
        /// that wants a result routed should reuse the Guid it stored in the view model.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ChangeSystemWacherSettings(Guid idTransaction, bool isSystemWatcher);

        [OperationContract(IsOneWay = true)]
        void CheckPhotoThisDay();

        [OperationContract(IsOneWay = true)]
        void GetTopAlbumCollection(Guid idTransaction);

        [OperationContract(IsOneWay = true)]
        void GetAlbumCollection(Guid idTransaction, SmartAlbumType smartAlbumType);

        [OperationContract(IsOneWay = true)]
        void CreateSmartAlbum(Guid idTransaction, string name, List<SearchItemElement> searchItemElements);

        /// <summary>
        /// One of the few operations with no Guid; the client cannot tell this request's results
        /// apart from others by transaction.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void IsCheckDuplicate(int MediaId, bool request);

        /// <summary>
        /// Takes the same media selection as DeleteMedias, TagingMedia, GetTagInfoForMedia and
        /// GetFaceInfoForMedia: a list of media ids, a MediaAlbumTag and a flag.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PrivateMedias(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isPivate, bool allMedia);

        [OperationContract(IsOneWay = true)]
        void SetAlbumChangeToZZTools(AlbumItemChange albumItemChange);

        [OperationContract(IsOneWay = true)]
        void SetMediaChangeToZZTools(MediaItemChange mediaItemChange);

        [OperationContract(IsOneWay = true)]
        void GetMediaCollection(Guid idTransaction, int albumId);

        [OperationContract(IsOneWay = true)]
        void GetSmartAlbumMediaCollection(Guid idTransaction, int smartAlbumId);

        [OperationContract(IsOneWay = true)]
        void GetPrivateMediaCollection(Guid idTransaction);

        [OperationContract(IsOneWay = true)]
        void GetFavoritesMediaCollection(Guid idTransaction);

        [OperationContract(IsOneWay = true)]
        void GetGeoMediaCollection(Guid idTransaction);

        [OperationContract(IsOneWay = true)]
        void RefreshDuplicate();

        /// <summary>
        /// Deletion progress arrives through SendDeleteStateToClient. The client removes media from
        /// its pages only if ZZToolsCallback.Deleting was called first with the same Guid and the
        /// same id list.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeleteMedias(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool deleteFromPC, bool allMedia);

        /// <summary>
        /// Takes no Guid, so it does not say which delete it applies to.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void DeleteCancel();

        /// <summary>
        /// pathList is sent as it is; an empty or null list is passed through without any check on
        /// the client side.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ZZToolsScan(ScanState scanState, ImageSizeFilter imageSizeFilter, List<string> pathList);

        [OperationContract(IsOneWay = true)]
        void ZZToolsScanStop();

        [OperationContract(IsOneWay = true)]
        void ZZToolsScanPause(bool isPause);

        [OperationContract(IsOneWay = true)]
        void SetScanLoadPerformance(LoadPerformance loadPerformance);

        [OperationContract(IsOneWay = true)]
        void GetZZToolsState();

        [OperationContract(IsOneWay = true)]
        void SetScanBigImage(bool isBigImage);

        [OperationContract(IsOneWay = true)]
        void SocialNetworkScan(SocialNetwork socialNetwork);

        [OperationContract(IsOneWay = true)]
        void CancelSocialNetworkScan(SocialNetwork socialNetwork);

        [OperationContract(IsOneWay = true)]
        void CheckSocialNetworkScan(SocialNetwork socialNetwork);

        [OperationContract(IsOneWay = true)]
        void SetSocialNetworkMessageTransferStatus(SocialNetwork socialNetwork, PostToSN status);

        /// <summary>
        /// The client shows the resulting list only when MediaDuplicates.RequestId equals this
        /// Guid.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetMediaDuplicateCollection(Guid idTransaction, int mediaId);

        [OperationContract(IsOneWay = true)]
        void AddTagToCategory(int tagId, int categorId);

        [OperationContract(IsOneWay = true)]
        void TagingMedia(Guid idTransaction, int tagId, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, TagWorkState tagWorkState);

        [OperationContract(IsOneWay = true)]
        void GetCategoryCollection(Guid idTransaction);

        [OperationContract(IsOneWay = true)]
        void GetTagCollection(Guid idTransaction);

        [OperationContract(IsOneWay = true)]
        void GetTagInfoForMedia(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isAll);

        [OperationContract(IsOneWay = true)]
        void AddNewTag(Guid idTransaction, string tagName);

        [OperationContract(IsOneWay = true)]
        void ChangeTag(Guid idTransaction, TagItemChange tagItemChange);

        [OperationContract(IsOneWay = true)]
        void DeleteTag(Guid idTransaction, int tagId, int categoryId);

        [OperationContract(IsOneWay = true)]
        void SearchThisElements(Guid idTransaction, List<SearchItemElement> searchItemElements);

        [OperationContract(IsOneWay = true)]
        void SearchThisText(Guid idTransaction, String searchText);

        /// <summary>
        /// The preview bytes travel inside the message, which the binding accepts up to
        /// int.MaxValue bytes.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AddNewFace(Guid idTransaction, string faceName, int faceId, byte[] preview);

        [OperationContract(IsOneWay = true)]
        void GetFaceInfoForMedia(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isAll);

        [OperationContract(IsOneWay = true)]
        void ChangeFace(Guid idTransaction, FaceItemChange faceItemChange);

        /// <summary>
        /// Face results whose Guid does not equal Faces.RequestId are sent to MediaList instead, so
        /// the Guid decides where they appear.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GetMediaCollectionByPerson(Guid idTransaction, int personId);

        [OperationContract(IsOneWay = true)]
        void GetHypothesisCollectionByPerson(Guid idTransaction, int personId);

        [OperationContract(IsOneWay = true)]
        void GetMediaCollectionByFace(Guid idTransaction, int faceId);

        /// <summary>
        /// curentfaceId lists face ids the caller already holds; it is passed on together with
        /// needFace and the FaceRefreshState.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RefreshFaceBundle(Guid idTransaction, List<int> curentfaceId, int needFace, FaceRefreshState faceRefreshState);

        [OperationContract(IsOneWay = true)]
        void SendFakeFace(Guid idTransaction, int tagId, int faceId);

        /// <summary>
        /// The coordinates come longitude first and latitude second; callers must keep this order,
        /// because both are plain doubles and the compiler cannot catch a swap.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AddNewGeoTag(Guid idTransaction, String tagName, double lng, double lat, byte[] preview);
    }
}
