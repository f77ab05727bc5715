/*
 * Implements IZZToolsService on the client by forwarding each call to a WCF duplex channel that it
 * creates on demand. Every operation reads the Channel property, which, under _lock, builds a new
 * DuplexChannelFactory whenever there is no channel or the current one is neither Opened nor
 * Created. Each new factory wraps the same Callback object in its InstanceContext, so view models
 * attached to Callback once keep receiving notifications across reconnects. Every new channel
 * first sends InitializeChannel. Close drops the connection, and the next call on any operation
 * connects again.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Applications.Common.ZZTools
{
    /// <summary>
    /// The client's connection to the ZZTools service: a duplex net.tcp channel to the service's
    /// address (setting ServiceAddress) whose results come back to Callback. It connects on first
    /// use and again when the channel has failed.
    /// </summary>
    public class ZZToolsClient : IZZToolsService
    {
        /// <summary>
        /// Backs Instance; the internal setter can replace it, so later reads of Instance return
        /// the new client.
        /// </summary>
        private static ZZToolsClient _instance;
        private readonly string _address;
        /// <summary>
        /// Guards _factory and _channel together in Channel and Close, so the two always describe
        /// the same connection.
        /// </summary>
        private readonly object _lock = new object();
        private DuplexChannelFactory<IZZToolsService> _factory;
        private IZZToolsService _channel;

        /// <summary>
        /// The address is only stored here; no connection is made until the first operation reads
        /// Channel.
        /// </summary>
        public ZZToolsClient(string address)
        {
            _address = address;
        }

        /// <summary>
        /// The client of the service at the setting ServiceAddress.
        /// </summary>
        public static ZZToolsClient Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Built on the first read of Instance, using the ServiceAddress setting.
                    _instance = new ZZToolsClient(Properties.Settings.Default.ServiceAddress);
                }
                return _instance;
            }
            internal set { _instance = value; }
        }

        /// <summary>
        /// Created once per client and never replaced, which is what lets every rebuilt factory
        /// share it.
        /// </summary>
        public ZZToolsCallback Callback { get; } = new ZZToolsCallback();

        /// <summary>
        /// The duplex net.tcp binding of the service and its clients.
        /// </summary>
        public static NetTcpBinding Binding()
        {
            // SecurityMode.None turns off transport and message security. The int.MaxValue message
            // size and maximum reader quotas let large collections and byte[] previews through. A
            // ReceiveTimeout of TimeSpan.MaxValue keeps an idle duplex session from timing out
            // while the client waits for notifications.
            return new NetTcpBinding(SecurityMode.None)
            {
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max,
                ReceiveTimeout = TimeSpan.MaxValue
            };
        }

        private IZZToolsService Channel
        {
            get
            {
                lock (_lock)
                {
                    // Because && binds tighter than ||, this reads: no channel, or a state other
                    // than both Opened and Created. A Created channel is kept because WCF opens it
                    // on its first call; Faulted, Closed, Closing and Opening all cause a rebuild.
                    if (_channel == null || ((ICommunicationObject)_channel).State != CommunicationState.Opened && ((ICommunicationObject)_channel).State != CommunicationState.Created)
                    {
                        if (_factory != null)
                        {
                            // Abort ends the old factory and its channels at once and does not
                            // wait or throw, as Close can on a faulted channel.
                            _factory.Abort();
                        }
                        _factory = new DuplexChannelFactory<IZZToolsService>(new InstanceContext(Callback), Binding(), _address);
                        _channel = _factory.CreateChannel();
                        // Sent while the lock is still held, so this is the first message on the
                        // new channel, before the call that asked for it.
                        _channel.InitializeChannel();
                    }
                    // Only getting the channel is locked; the caller's operation runs after the
                    // lock is released, so sends are not serialized by _lock.
                    return _channel;
                }
            }
        }

        public void Close()
        {
            lock (_lock)
            {
                // Abort is used rather than Close, so this returns immediately even if the channel
                // has faulted.
                if (_factory != null)
                {
                    _factory.Abort();
                }
                // Clearing _channel is what makes the next read of Channel build a new factory.
                _channel = null;
            }
        }

        public void InitializeChannel()
        {
            // The public InitializeChannel is forwarded like any other operation, and reading
            // Channel may already have sent one on a fresh channel.
            Channel.InitializeChannel();
        }

        public void SynchronizationRequest()
        {
            // Each forwarder reads Channel anew, so any of them can trigger a reconnect. Being
            // one-way, it returns once the message is sent, and a transport failure surfaces here
            // as an exception.
            Channel.SynchronizationRequest();
        }

        public void ApplicationOn()
        {
            Channel.ApplicationOn();
        }

        public void ApplicationOff()
        {
            Channel.ApplicationOff();
        }

        public void ChangeSystemWacherSettings(Guid idTransaction, bool isSystemWatcher)
        {
            Channel.ChangeSystemWacherSettings(idTransaction, isSystemWatcher);
        }

        public void CheckPhotoThisDay()
        {
            Channel.CheckPhotoThisDay();
        }

        public void GetTopAlbumCollection(Guid idTransaction)
        {
            Channel.GetTopAlbumCollection(idTransaction);
        }

        public void GetAlbumCollection(Guid idTransaction, SmartAlbumType smartAlbumType)
        {
            Channel.GetAlbumCollection(idTransaction, smartAlbumType);
        }

        public void CreateSmartAlbum(Guid idTransaction, string name, List<SearchItemElement> searchItemElements)
        {
            Channel.CreateSmartAlbum(idTransaction, name, searchItemElements);
        }

        public void IsCheckDuplicate(int MediaId, bool request)
        {
            Channel.IsCheckDuplicate(MediaId, request);
        }

        public void PrivateMedias(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isPivate, bool allMedia)
        {
            Channel.PrivateMedias(idTransaction, mediaIds, mediaAlbumTag, isPivate, allMedia);
        }

        public void SetAlbumChangeToZZTools(AlbumItemChange albumItemChange)
        {
            Channel.SetAlbumChangeToZZTools(albumItemChange);
        }

        public void SetMediaChangeToZZTools(MediaItemChange mediaItemChange)
        {
            Channel.SetMediaChangeToZZTools(mediaItemChange);
        }

        public void GetMediaCollection(Guid idTransaction, int albumId)
        {
            Channel.GetMediaCollection(idTransaction, albumId);
        }

        public void GetSmartAlbumMediaCollection(Guid idTransaction, int smartAlbumId)
        {
            Channel.GetSmartAlbumMediaCollection(idTransaction, smartAlbumId);
        }

        public void GetPrivateMediaCollection(Guid idTransaction)
        {
            Channel.GetPrivateMediaCollection(idTransaction);
        }

        public void GetFavoritesMediaCollection(Guid idTransaction)
        {
            Channel.GetFavoritesMediaCollection(idTransaction);
        }

        public void GetGeoMediaCollection(Guid idTransaction)
        {
            Channel.GetGeoMediaCollection(idTransaction);
        }

        public void RefreshDuplicate()
        {
            Channel.RefreshDuplicate();
        }

        public void DeleteMedias(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool deleteFromPC, bool allMedia)
        {
            // The ids are not recorded here. Callers that want pages cleared as progress arrives
            // call Callback.Deleting with the same Guid and list beforehand.
            Channel.DeleteMedias(idTransaction, mediaIds, mediaAlbumTag, deleteFromPC, allMedia);
        }

        public void DeleteCancel()
        {
            Channel.DeleteCancel();
        }

        public void ZZToolsScan(ScanState scanState, ImageSizeFilter imageSizeFilter, List<string> pathList)
        {
            Channel.ZZToolsScan(scanState, imageSizeFilter, pathList);
        }

        public void ZZToolsScanStop()
        {
            Channel.ZZToolsScanStop();
        }

        public void ZZToolsScanPause(bool isPause)
        {
            Channel.ZZToolsScanPause(isPause);
        }

        public void SetScanLoadPerformance(LoadPerformance loadPerformance)
        {
            Channel.SetScanLoadPerformance(loadPerformance);
        }

        public void GetZZToolsState()
        {
            Channel.GetZZToolsState();
        }

        public void SetScanBigImage(bool isBigImage)
        {
            Channel.SetScanBigImage(isBigImage);
        }

        public void SocialNetworkScan(SocialNetwork socialNetwork)
        {
            Channel.SocialNetworkScan(socialNetwork);
        }

        public void CancelSocialNetworkScan(SocialNetwork socialNetwork)
        {
            Channel.CancelSocialNetworkScan(socialNetwork);
        }

        public void CheckSocialNetworkScan(SocialNetwork socialNetwork)
        {
            Channel.CheckSocialNetworkScan(socialNetwork);
        }

        public void SetSocialNetworkMessageTransferStatus(SocialNetwork socialNetwork, PostToSN status)
        {
            Channel.SetSocialNetworkMessageTransferStatus(socialNetwork, status);
        }

        public void GetMediaDuplicateCollection(Guid idTransaction, int mediaId)
        {
            // The reply is shown only if Callback.MediaDuplicates.RequestId equals idTransaction
            // when it arrives.
            Channel.GetMediaDuplicateCollection(idTransaction, mediaId);
        }

        public void AddTagToCategory(int tagId, int categorId)
        {
            Channel.AddTagToCategory(tagId, categorId);
        }

        public void TagingMedia(Guid idTransaction, int tagId, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, TagWorkState tagWorkState)
        {
            Channel.TagingMedia(idTransaction, tagId, mediaIds, mediaAlbumTag, tagWorkState);
        }

        public void GetCategoryCollection(Guid idTransaction)
        {
            Channel.GetCategoryCollection(idTransaction);
        }

        public void GetTagCollection(Guid idTransaction)
        {
            Channel.GetTagCollection(idTransaction);
        }

        public void GetTagInfoForMedia(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isAll)
        {
            Channel.GetTagInfoForMedia(idTransaction, mediaIds, mediaAlbumTag, isAll);
        }

        public void AddNewTag(Guid idTransaction, string tagName)
        {
            Channel.AddNewTag(idTransaction, tagName);
        }

        public void ChangeTag(Guid idTransaction, TagItemChange tagItemChange)
        {
            Channel.ChangeTag(idTransaction, tagItemChange);
        }

        public void DeleteTag(Guid idTransaction, int tagId, int categoryId)
        {
            Channel.DeleteTag(idTransaction, tagId, categoryId);
        }

        public void SearchThisElements(Guid idTransaction, List<SearchItemElement> searchItemElements)
        {
            Channel.SearchThisElements(idTransaction, searchItemElements);
        }

        public void SearchThisText(Guid idTransaction, String searchText)
        {
            Channel.SearchThisText(idTransaction, searchText);
        }

        public void AddNewFace(Guid idTransaction, string faceName, int faceId, byte[] preview)
        {
            // The preview bytes go into the message, which the binding accepts up to int.MaxValue
            // bytes.
            Channel.AddNewFace(idTransaction, faceName, faceId, preview);
        }

        public void GetFaceInfoForMedia(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isAll)
        {
            Channel.GetFaceInfoForMedia(idTransaction, mediaIds, mediaAlbumTag, isAll);
        }

        public void ChangeFace(Guid idTransaction, FaceItemChange faceItemChange)
        {
            Channel.ChangeFace(idTransaction, faceItemChange);
        }

        public void GetMediaCollectionByPerson(Guid idTransaction, int personId)
        {
            Channel.GetMediaCollectionByPerson(idTransaction, personId);
        }

        public void GetHypothesisCollectionByPerson(Guid idTransaction, int personId)
        {
            Channel.GetHypothesisCollectionByPerson(idTransaction, personId);
        }

        public void GetMediaCollectionByFace(Guid idTransaction, int faceId)
        {
            // Face results with a Guid other than Faces.RequestId are shown in MediaList instead
            // of Faces.
            Channel.GetMediaCollectionByFace(idTransaction, faceId);
        }

        public void RefreshFaceBundle(Guid idTransaction, List<int> curentfaceId, int needFace, FaceRefreshState faceRefreshState)
        {
            Channel.RefreshFaceBundle(idTransaction, curentfaceId, needFace, faceRefreshState);
        }

        public void SendFakeFace(Guid idTransaction, int tagId, int faceId)
        {
            Channel.SendFakeFace(idTransaction, tagId, faceId);
        }

        public void AddNewGeoTag(Guid idTransaction, String tagName, double lng, double lat, byte[] preview)
        {
            // Longitude is passed before latitude, matching the order of the contract's
            // parameters.
            Channel.AddNewGeoTag(idTransaction, tagName, lng, lat, preview);
        }
    }
}
