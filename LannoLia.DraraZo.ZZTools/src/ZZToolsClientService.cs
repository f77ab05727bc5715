/*
 * Runs as one shared service instance that answers a photo-catalogue client. Most requests are
 * queued as work on one of several CustomThreadPool instances, and results go back through the
 * notification callback under the caller's transaction Guid. Because calls to the single instance
 * can overlap, the startup load is guarded by _lockAddAll and a set of volatile progress flags.
 * ApplicationOn starts a one-time load that splits into two chains: albums and media on one pool,
 * categories and tags on another. Steps that need both chains run from whichever chain finishes
 * last, and they lead on to smart albums, hypotheses and face detection tasks. ApplicationOff
 * disposes and clears the loaded albums and media, so the next ApplicationOn loads them again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.SearchModule;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.Domain.Tables;
using LannoLia.DraraZo.ZZTools.Core;
using LannoLia.DraraZo.ZZTools.Default;
using LannoLia.DraraZo.ZZTools.GeoTag;
using LannoLia.DraraZo.ZZTools.PhotoThisDay;
using LannoLia.DraraZo.ZZTools.Scan;
using LannoLia.DraraZo.ZZTools.Search;
using LannoLia.DraraZo.ZZTools.Services;

using System.ServiceModel;


namespace LannoLia.DraraZo.ZZTools
{
    #region Attributes

    // With InstanceContextMode.Single and ConcurrencyMode.Multiple, every client call shares this
    // one object and calls may run at the same time, which is why the load steps use a lock and
    // volatile flags. UseSynchronizationContext = false keeps callbacks off any synchronization
    // context.
    [CallbackBehavior(UseSynchronizationContext = false)]

    [Export(typeof(IZZToolsService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple,
       AutomaticSessionShutdown = false)]
    #endregion
    public class ZZToolsClientService : IZZToolsService
    {

        #region Locals

        /// <summary>
        /// Created in the constructor rather than imported. It is shared by every pool and by both
        /// load chains for all database reads and writes.
        /// </summary>
        private readonly IEntityService _entityService;
        private readonly IZZToolsCommonService _zzToolsCommonService;
        private readonly INotificationZZToolsService _notificationZzToolsCallback;
        private readonly IScanCore _scanCore;
        private readonly IScanMedia _scanMedia;
        private readonly ISearchMediaItems _searchController;
        private readonly ITagMedia _tagMedia;
        private readonly IFaceMedia _faceMedia;
        private readonly IGeoTagMedia _geoTagMedia;
        private readonly IDefaultConstructor _defaultConstructor;
        
        private readonly IDetective _detective;
        private readonly IPhotoThisDay _photoThisDay;

        /// <summary>
        /// Chooses how AddAlbumSync fills media. True reads all media and media-to-album links in
        /// one call and joins them in memory for each album; false queries the database once per
        /// album.
        /// </summary>
        private bool _fastAddMedia = true;

        /// <summary>
        /// Static, so it is shared by every instance of this class. The Elapsed handler disposes it
        /// and sets it to null after ApplicationOn returns.
        /// </summary>
        static Timer aTimer;
        /// <summary>
        /// Work queues by kind of request: _workAlbum for album lists and hypotheses; _workMedia
        /// for media lists, searches and person or face media; _workChangeItem for edits and for
        /// new tags, faces and geo tags; _workRefresh for tag info and face bundle refresh;
        /// _workfaceRefresh for face info.
        /// </summary>
        private readonly CustomThreadPool _workAlbum;
        private readonly CustomThreadPool _workChangeItem;
        private readonly CustomThreadPool _workMedia;
        private readonly CustomThreadPool _workRefresh;
        private readonly CustomThreadPool _workfaceRefresh;

        /// <summary>
        /// Each startup chain has its own pool. The first runs AddAlbumSync; the second runs
        /// AddCategory and, through it, AddTag.
        /// </summary>
        private readonly CustomThreadPool _runAppFirstCore;
        private readonly CustomThreadPool _runAppSeconCore;

        private object _lockMediaCollection = new object();
        /// <summary>
        /// Guards the start of the load in ApplicationOn and the join checks that both chains
        /// reach. Monitor locks are re-entrant, so RefreshAlbumAndMediaCollection can take this
        /// lock again while ApplicationOn already holds it.
        /// </summary>
        private object _lockAddAll = new object();

        /// <summary>
        /// AddCategory leaves these category names out of the client's category list. Matching is
        /// exact and case-sensitive, through Contains on the array.
        /// </summary>
        private string[] _blackListCategory =
        {
            "GeoT_Africa",
            "GeoT_America",
            "GeoT_Asia",
            "GeoT_AustraliaAndSouthPacific",
            "GeoT_Europe",
            "GeoT_RegionsAndCountries"
        };
        /// <summary>
        /// AddTag skips a geo tag only when its name exactly matches one of these entries, case
        /// included. For example, a tag named _FR is skipped, but _fr or _FRX is still loaded.
        /// </summary>
        private string[] _blackListGeoTag =
        {
            "_AD",
            "_AE",
            "_AF",
            "_AG",
            "_AI",
            "_AL",
            "_AM",
            "_AO",
            "_AQ",
            "_AR",
            "_AS",
            "_AT",
            "_AU",
            "_AW",
            "_AX",
            "_AZ",
            "_BA",
            "_BB",
            "_BD",
            "_BE",
            "_BF",
            "_BG",
            "_BH",
            "_BI",
            "_BJ",
            "_BL",
            "_BM",
            "_BN",
            "_BO",
            "_BQ",
            "_BR",
            "_BS",
            "_BT",
            "_BV",
            "_BW",
            "_BY",
            "_BZ",
            "_CA",
            "_CC",
            "_CD",
            "_CF",
            "_CG",
            "_CH",
            "_CI",
            "_CK",
            "_CL",
            "_CM",
            "_CN",
            "_CO",
            "_CR",
            "_CU",
            "_CV",
            "_CW",
            "_CX",
            "_CY",
            "_CZ",
            "_DE",
            "_DJ",
            "_DK",
            "_DM",
            "_DO",
            "_DZ",
            "_EC",
            "_EE",
            "_EG",
            "_EH",
            "_ER",
            "_ES",
            "_ET",
            "_EU",
            "_FI",
            "_FJ",
            "_FK",
            "_FM",
            "_FO",
            "_FR",
            "_GA",
            "_GB",
            "_GD",
            "_GE",
            "_GF",
            "_GG",
            "_GH",
            "_GI",
            "_GL",
            "_GM",
            "_GN",
            "_GP",
            "_GQ",
            "_GR",
            "_GS",
            "_GT",
            "_GU",
            "_GW",
            "_GY",
            "_HK",
            "_HM",
            "_HN",
            "_HR",
            "_HT",
            "_HU",
            "_ID",
            "_IE",
            "_IL",
            "_IM",
            "_IN",
            "_IO",
            "_IQ",
            "_IR",
            "_IS",
            "_IT",
            "_JE",
            "_JM",
            "_JO",
            "_JP",
            "_KE",
            "_KG",
            "_KH",
            "_KI",
            "_KM",
            "_KN",
            "_KP",
            "_KR",
            "_KW",
            "_KY",
            "_KZ",
            "_LA",
            "_LB",
            "_LC",
            "_LI",
            "_LK",
            "_LR",
            "_LS",
            "_LT",
            "_LU",
            "_LV",
            "_LY",
            "_MA",
            "_MC",
            "_MD",
            "_ME",
            "_MF",
            "_MG",
            "_MH",
            "_MK",
            "_ML",
            "_MM",
            "_MN",
            "_MO",
            "_MP",
            "_MQ",
            "_MR",
            "_MS",
            "_MT",
            "_MU",
            "_MV",
            "_MW",
            "_MX",
            "_MY",
            "_MZ",
            "_NA",
            "_NC",
            "_NE",
            "_NF",
            "_NG",
            "_NI",
            "_NL",
            "_NO",
            "_NP",
            "_NR",
            "_NU",
            "_NZ",
            "_OM",
            "_PA",
            "_PE",
            "_PF",
            "_PG",
            "_PH",
            "_PK",
            "_PL",
            "_PM",
            "_PN",
            "_PR",
            "_PS",
            "_PT",
            "_PW",
            "_PY",
            "_QA",
            "_RE",
            "_RO",
            "_RS",
            "_RU",
            "_RW",
            "_SA",
            "_SB",
            "_SC",
            "_SD",
            "_SE",
            "_SG",
            "_SH",
            "_SI",
            "_SJ",
            "_SK",
            "_SL",
            "_SM",
            "_SN",
            "_SO",
            "_SR",
            "_SS",
            "_ST",
            "_SU",
            "_SV",
            "_SX",
            "_SY",
            "_SZ",
            "_TC",
            "_TD",
            "_TF",
            "_TG",
            "_TH",
            "_TJ",
            "_TK",
            "_TL",
            "_TM",
            "_TN",
            "_TO",
            "_TR",
            "_TT",
            "_TV",
            "_TW",
            "_TZ",
            "_UA",
            "_UG",
            "_UM",
            "_US",
            "_UY",
            "_UZ",
            "_VA",
            "_VC",
            "_VE",
            "_VG",
            "_VI",
            "_VN",
            "_VU",
            "_WF",
            "_WS",
            "_YE",
            "_YT",
            "_ZA",
            "_ZM",
            "_ZW"

        };
        #endregion

        #region Constructors
        /// <summary>
        /// MEF builds the one shared instance through this constructor. Besides storing the
        /// imported services, the constructor creates the pools, hooks this instance to two ZZEvent
        /// singleton events and prepares the timer.
        /// </summary>
        [ImportingConstructor]
        public ZZToolsClientService(IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback, IScanCore scanCore,
            IScanMedia scanMedia, ISearchMediaItems searchController,
            ITagMedia tagMedia, IFaceMedia faceMedia, IGeoTagMedia geoTagMedia, IDefaultConstructor defaultConstructor, 
            IDetective detective, IPhotoThisDay photoThisDay)
        {
            _zzToolsCommonService = zzToolsCommonService;
            _entityService = new EntityService();
            
            _notificationZzToolsCallback = notificationZzToolsCallback;
            _scanCore = scanCore;

            _scanMedia = scanMedia;
            _searchController = searchController;

            _tagMedia = tagMedia;
            _faceMedia = faceMedia;
            _geoTagMedia = geoTagMedia;

            _defaultConstructor = defaultConstructor;

            _detective = detective;
            _photoThisDay = photoThisDay;

            _workAlbum = new CustomThreadPool();
            _workMedia = new CustomThreadPool();
            // _workChangeItem is the only pool given explicit constructor arguments; the other
            // pools use the defaults.
            _workChangeItem = new CustomThreadPool(1000, 3, 1);
            _workRefresh = new CustomThreadPool();
            _workfaceRefresh = new CustomThreadPool();
            _runAppFirstCore = new CustomThreadPool();
            _runAppSeconCore = new CustomThreadPool();

            // These subscriptions let other parts of the program request a person's media list or
            // a new normal tag without a client call. The two handlers near the end of the class
            // forward such requests to the matching public methods.
            ZZEvent.Instance.RefreshMediapersonCollection_Event += Instance_RefreshMediapersonCollection_Event;
            ZZEvent.Instance.AddSomeTag_Event += Instance_AddSomeTag_Event;
            // The interval is 600 ms and the Elapsed handler is attached, but the timer is not
            // started here.
            aTimer = new Timer(600);
            aTimer.Elapsed += ApplicationOn;
        }
        #endregion

        /// <summary>
        /// Binds the notification service to the calling client's callback channel. Unlike
        /// CheckChannel, it reads OperationContext.Current with no null check, so it only works
        /// inside a service call.
        /// </summary>
        public void InitializeChannel()
        {
            _notificationZzToolsCallback.NotificationObject =
                OperationContext.Current.GetCallbackChannel<INotificationZZToolsCallback>();
        }

        /// <summary>
        /// Pushes the current top albums, media count with pending task count, and categories to
        /// the client, then re-sends tags through the refresh, and tells the client the sync is
        /// complete. A fresh Guid is used because no request transaction exists here.
        /// </summary>
        public void SynchronizationRequest()
        {
            CheckChannel();
            _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(),
                _zzToolsCommonService.AlbumTopItemElements);
            _notificationZzToolsCallback.SendMediaItemElementsCountToClient(
                _zzToolsCommonService.MediaItemElementsCount, MediaTaskKeeper.Instance.TaskCount);
            _notificationZzToolsCallback.SendCategoryItemElementCollectionToClient(
                _zzToolsCommonService.CategoryGuid, _zzToolsCommonService.CategoryItemElements);
            _zzToolsCommonService.TagItemElementRefresh();
            _notificationZzToolsCallback.SynchronizationComplete();
        }

        /// <summary>
        /// IsStartSyncData makes the full load start once, until ApplicationOff empties the
        /// albums and media. Later calls only re-send zero new-media and zero new-face counts;
        /// one that comes during the load waits for it under the lock.
        /// </summary>
        public void ApplicationOn()
        {
            CheckChannel();
            lock (_lockAddAll)
            {
                if (!_zzToolsCommonService.IsStartSyncData)
                {
                    _zzToolsCommonService.IsStartSyncData = true;
                    // This call sets addMedia back to false before it queues the two chains, so
                    // the loop below cannot see a stale true left over from an earlier load.
                    RefreshAlbumAndMediaCollection();
                    // The client's next calls come in order after this one: they are answered once
                    // the albums and media are in memory.
                    while (!addMedia)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                }
            }
            // These two zero counts are sent on every call, including the one that ran the load,
            // and always after any load has reached its media step.
            _notificationZzToolsCallback.SendNewMediaToClient(0);
            _notificationZzToolsCallback.SendNewFaceToClient(0);
        }

        /// <summary>
        /// Elapsed handler for aTimer. A timer thread has no OperationContext, so CheckChannel
        /// inside ApplicationOn leaves the channel binding as it is.
        /// </summary>
        private void ApplicationOn(Object sender, ElapsedEventArgs e)
        {
            ApplicationOn();

            if (aTimer != null)
            {
                // The timer is disposed only after ApplicationOn returns. An Elapsed event raised
                // while the load is still waiting blocks at _lockAddAll and then finds
                // IsStartSyncData already set, so it does not start a second load.
                aTimer.Dispose();
                aTimer = null;
            }
        }

        public void ApplicationOff()
        {
            CheckChannel();
            // Each element is disposed before the lists are cleared. Only top albums, albums and
            // media are released; categories, tags and faces are not cleared here.
            foreach (var albumTopItemElement in _zzToolsCommonService.AlbumTopItemElements)
            {
                albumTopItemElement.Dispose();
            }

            foreach (var albumItemElement in _zzToolsCommonService.AlbumItemElements)
            {
                albumItemElement.Dispose();
            }

            foreach (var mediaItemElement in _zzToolsCommonService.MediasItemElements)
            {
                mediaItemElement.Dispose();
            }


            _zzToolsCommonService.AlbumTopItemElements.Clear();
            _zzToolsCommonService.AlbumItemElements.Clear();
            _zzToolsCommonService.MediasItemElements.Clear();
            _zzToolsCommonService.MediaItemElementsCount = 0;
            // The next client that comes on loads the catalogue again.
            _zzToolsCommonService.IsStartSyncData = false;

            GC.SuppressFinalize(_entityService);

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// The flag is set before WatchCatalogue is called again, so that call sees the new value.
        /// </summary>
        public void ChangeSystemWacherSettings(Guid idTransaction, bool isSystemWatcher)
        {
            _scanCore.IsSystemWatcher = isSystemWatcher;
            _scanMedia.WatchCatalogue();
        }

        public void CheckPhotoThisDay()
        {
            _photoThisDay.CheckPhotoThisDay();
        }
        #region Media_Album

        /// <summary>
        /// The top album list is read inside the queued work, so the client gets the list as it
        /// stands when the task runs, not as it stood when the request arrived.
        /// </summary>
        public void GetTopAlbumCollection(Guid idTransaction)
        {
            CheckChannel();
            _workAlbum.QueueUserTask(() =>
            {
                _notificationZzToolsCallback.AlbumTopCollectionToClient(idTransaction,
                    _zzToolsCommonService.AlbumTopItemElements);
            }, ts => { });
        }

        public void GetAlbumCollection(Guid idTransaction, SmartAlbumType smartAlbumType)
        {
            CheckChannel();
            // temp hands the result from the work delegate, which assigns it, to the second
            // delegate, which sends it. Because it starts as an empty list, an empty list is what
            // gets sent if the lookup never assigns it. The other collection requests below use
            // the same pattern.
            List<AlbumItemElement> temp = new List<AlbumItemElement>();
            _workAlbum.QueueUserTask(() =>
            {
                temp = _zzToolsCommonService.GetAlbumItemElementsByType(smartAlbumType);
            }, ts =>
            {
                _notificationZzToolsCallback.AlbumCollectionToClient(idTransaction, temp);
            });
        }

        public void CreateSmartAlbum(Guid idTransaction, string name, List<SearchItemElement> searchItemElements)
        {
            CheckChannel();
            // If a top-level album already has this name, the request stops here and the client
            // gets no reply.
            AlbumItemElement mediaItemElement = _zzToolsCommonService.GetAlbumTopItemElementByName(name);
            if (mediaItemElement == null)
            {
                SmartAlbum smartAlbum;

                // Each collection is a comma-joined list of tag ids for one operation. For
                // example, Include items with tag ids 3 and 7 give "3,7", and no Clarify items give
                // "".
                smartAlbum = new SmartAlbum
                {
                    Name = name,
                    Path = "SmartAlbum",
                    SearchCollection = GetLBPHString(searchItemElements, SearchOperation.Add),
                    ClarifyCollection = GetLBPHString(searchItemElements, SearchOperation.Clarify),
                    ExcludeCollection = GetLBPHString(searchItemElements, SearchOperation.Except)
                };

                // The in-memory element is added only when the database add reports success, so a
                // failed save leaves the client's album list unchanged.
                if (_entityService.AddSmartAlbum(smartAlbum))
                {
                    _zzToolsCommonService.AddSmartAlbumItemElements(smartAlbum);
                }
            }
        }


        public void IsCheckDuplicate(int MediaId, bool request)
        {
            CheckChannel();


            // An unknown MediaId is ignored without notice.
            MediaItemElement item = _zzToolsCommonService.GetMediaItemElementByMediaId(MediaId);
            if (item != null)
            {
                item.CheckDuplicate(request);
            }
        }

        public void PrivateMedias(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isPivate, bool allMedia)
        {
            CheckChannel();
            _workAlbum.QueueUserTask(() =>
            {
            }, ts =>
            {
            });
            // The scanner call runs on the calling thread, not on the album pool, and gets every
            // argument unchanged.
            _scanMedia.PrivateMedia(idTransaction, mediaIds, mediaAlbumTag, isPivate, allMedia);
        }

        /// <summary>
        /// Only Update and cover changes are handled. Other states just queue a collection.
        /// </summary>
        public void SetAlbumChangeToZZTools(AlbumItemChange albumItemChange)
        {
            CheckChannel();
            // Change notices share _workChangeItem with the tag, face and geo tag edits.
            _workChangeItem.QueueUserTask(() =>
            {
                if (albumItemChange.AlbumItemChangeState == AlbumItemChangeState.Update || albumItemChange.AlbumItemChangeState == AlbumItemChangeState.ChangeStateCover)
                {
                    switch (albumItemChange.AlbumViewLevel)
                    {
                        case AlbumViewLevel.TopLevel:
                            // People and Place previews are requested with 4 where the other types
                            // pass 1. Authors, Web and Socialnetwork share the middle-album
                            // preview. A type not listed in this switch sends nothing.
                            switch (albumItemChange.SmartAlbumType)
                            {
                                case SmartAlbumType.Folders:
                                    _notificationZzToolsCallback.SendAlbumChangeToClient(
                                        _zzToolsCommonService.GetAlbumPreview(1, albumItemChange));
                                    break;
                                case SmartAlbumType.Events:
                                    _notificationZzToolsCallback.SendAlbumChangeToClient(
                                        _zzToolsCommonService.GetAlbumPreview(1, albumItemChange));
                                    break;
                                case SmartAlbumType.People:
                                case SmartAlbumType.Place:
                                    _notificationZzToolsCallback.SendAlbumChangeToClient(
                                        _zzToolsCommonService.GetAlbumPreview(4, albumItemChange));
                                    break;
                                case SmartAlbumType.Authors:
                                case SmartAlbumType.Web:
                                case SmartAlbumType.Socialnetwork:
                                    _notificationZzToolsCallback.SendAlbumChangeToClient(
                                        _zzToolsCommonService.GetAlbumPreviewForMiddleAlbum(1, albumItemChange));
                                    break;
                                case SmartAlbumType.Tags:
                                    _notificationZzToolsCallback.SendAlbumChangeToClient(
                                        _zzToolsCommonService.GetAlbumPreviewForTagAlbum(1, albumItemChange));
                                    break;
                                case SmartAlbumType.SmartAlbums:
                                    _notificationZzToolsCallback.SendAlbumChangeToClient(
                                        _zzToolsCommonService.GetAlbumPreviewForSmartAlbum(1, albumItemChange));
                                    break;
                            }
                            break;
                        // Second-level changes are resolved by SetAlbumChange, whatever the album
                        // type.
                        case AlbumViewLevel.SecondLevel:
                            _notificationZzToolsCallback.SendAlbumChangeToClient(
                                _zzToolsCommonService.SetAlbumChange(albumItemChange));
                            break;
                    }
                }

                // A full collection runs after every queued change, whether or not it was handled.
                GC.Collect();
            }, ts => { });
        }

        public void SetMediaChangeToZZTools(MediaItemChange mediaItemChange)
        {
            CheckChannel();
            _workChangeItem.QueueUserTask(() =>
            {
                // Only an Update that carries a MediaItem, for a media id that is loaded, reaches
                // RotateMediaItem. Every other combination is dropped without a reply.
                if (mediaItemChange.MediaItemChangeState == MediaItemChangeState.Update)
                {
                    if (mediaItemChange.MediaItem != null)
                    {
                        MediaItemElement mediaimageElement =
                            _zzToolsCommonService.GetMediaItemElementByMediaId(mediaItemChange.MediaId);
                        if (mediaimageElement != null)
                        {
                            mediaimageElement.RotateMediaItem(mediaItemChange.MediaItem, _entityService);
                        }
                    }
                }

                GC.Collect();
            }, ts => { });
        }
        #endregion
        #region Media_MediaCollection

        public void GetMediaCollection(Guid idTransaction, int albumId)
        {
            CheckChannel();
            List<MediaItemElement> temp = new List<MediaItemElement>();
            _workMedia.QueueUserTask(() =>
            {
                temp = _zzToolsCommonService.GetMediaItemElementsByAlbumId(albumId);                
            }, ts =>
            {
                _notificationZzToolsCallback.MediaCollectionToClient(idTransaction, temp);
            });
        }

        public void GetSmartAlbumMediaCollection(Guid idTransaction, int smartAlbumId)
        {
            CheckChannel();
            AlbumItemElement albumItemElement = null;
            List<MediaItemElement> temp = new List<MediaItemElement>();
            _workMedia.QueueUserTask(() =>
            {
                albumItemElement =
                    _zzToolsCommonService.GetAlbumTopItemElementBySmartAlbumId(smartAlbumId);
                // The search is rerun on every request from the smart album's stored search items
                // rather than cached here. The results go back under the same idTransaction.
                temp = _searchController.SearchMediaBySearchDataModel(idTransaction, albumItemElement.GetSearchItemElements());
            }, ts =>
            {
                _notificationZzToolsCallback.MediaCollectionToClient(idTransaction, temp);
            });
        }
        #endregion
        #region Media_PrivateMediaCollection

        public void GetPrivateMediaCollection(Guid idTransaction)
        {
            CheckChannel();
            List<MediaItemElement> temp = new List<MediaItemElement>();
            _workMedia.QueueUserTask(() =>
            {

                temp = _zzToolsCommonService.GetPrivateMediaItemElements();

            }
            , ts => _notificationZzToolsCallback.MediaPriavteCollectionToClient(idTransaction, temp));
        }

        public void GetFavoritesMediaCollection(Guid idTransaction)
        {
            CheckChannel();
            List<MediaItemElement> temp = new List<MediaItemElement>();
            _workMedia.QueueUserTask(() => temp = _zzToolsCommonService.GetFavoritesMediaItemElements(),
                ts => _notificationZzToolsCallback.MediaFavoritesCollectionToClient(idTransaction, temp));
        }
        #endregion

        #region Media_MediaGeoCollection

        public void GetGeoMediaCollection(Guid idTransaction)
        {
            CheckChannel();
            List<MediaItemElement> temp = new List<MediaItemElement>();
            _workMedia.QueueUserTask(() =>
            {

                temp = _zzToolsCommonService.GetGeoMediaItemElements();

            }
            , ts => _notificationZzToolsCallback.MediaGeoCollectionToClient(idTransaction, temp));
        }
        #endregion
        #region Media_Duplicate
        /// <summary>
        /// Only queues a duplicate-media task with the detective; nothing is sent back to the
        /// client from here.
        /// </summary>
        public void RefreshDuplicate()
        {
            _detective.AddTaskDuplicateMedia();
        }
        #endregion
        #region Media_Delete
        public void DeleteMedias(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool deleteFromPC, bool allMedia)
        {
            CheckChannel();
            // The delete runs through the scanner on the calling thread. DeleteCancel below goes
            // to the same scanner.
            _scanMedia.DeleteMedia(idTransaction, mediaIds, mediaAlbumTag, deleteFromPC, allMedia);
        }

        public void DeleteCancel()
        {
            CheckChannel();
            _scanMedia.DeleteCancel();
        }
        #endregion
        #region Media_Scan

        public void ZZToolsScan(ScanState scanState, ImageSizeFilter imageSizeFilter, List<string> pathList)
        {
            CheckChannel();
            try
            {
                // ImageSizeFilter.None leaves IsCheckedForSize as it was. For example, a FullScan
                // sent with None after an earlier GreaterThan800 request still filters by size.
                switch (imageSizeFilter)
                {
                    case ImageSizeFilter.All:
                        _scanCore.IsCheckedForSize = false;
                        break;
                    case ImageSizeFilter.GreaterThan800:
                        _scanCore.IsCheckedForSize = true;
                        break;
                    case ImageSizeFilter.None:
                        break;
                    default:
                        // An unknown filter value throws before the scan state is read. The catch
                        // below logs it, so no scan starts.
                        throw new ArgumentOutOfRangeException("imageSizeFilter");
                }

                switch (scanState)
                {
                    // Each of the three start states calls Start before it hands work to the
                    // scanner.
                    case ScanState.FullScan:
                        _scanCore.Start();
                        _scanMedia.FullScan();                        
                        break;
                    case ScanState.PartialScan:
                        _scanCore.Start();
                        // Each path is scanned as a directory with RatioFiles.Part and
                        // StateFiles.Continue. A null pathList throws after Start has already run,
                        // and the throw is logged.
                        foreach (string path in pathList)
                        {
                            _scanMedia.DirectoryScan(new DirectoryInfo(path), RatioFiles.Part, StateFiles.Continue);
                        }
                        break;
                    case ScanState.FileScan:
                        _scanCore.Start();
                        foreach (var path in pathList)
                        {
                            _scanMedia.FileScan(new FileInfo(path), RatioFiles.Part, StateFiles.Continue);
                        }
                        break;
                    // Stop and pause here go through StopChiefCore and PauseCore, while ZZToolsScanStop
                    // and ZZToolsScanPause use Stop and Pause.
                    case ScanState.Stop:
                        _scanCore.StopChiefCore();
                        break;
                    case ScanState.Pause:
                        _scanCore.PauseCore(true);
                        break;
                    case ScanState.UnPause:
                        _scanCore.PauseCore(false);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("scanState");
                }
            }
            catch (Exception exception)
            {
                // Errors go only to the event log; the client gets no reply for a failed scan
                // request.
                EventLogs.WriteLog(exception, ELS._59_ZZToolsScan_ZZToolsClientService);
            }


        }

        public void ZZToolsScanStop()
        {
            CheckChannel();
            _scanCore.Stop();
        }

        public void ZZToolsScanPause(bool isPause)
        {
            CheckChannel();
            _scanCore.Pause(isPause);
        }

        public void SetScanLoadPerformance(LoadPerformance loadPerformance)
        {
            CheckChannel();
            _scanCore.InitCurentLoadPerformance(loadPerformance);
        }

        /// <summary>
        /// Only refreshes the callback binding through CheckChannel; it sends nothing itself.
        /// </summary>
        public void GetZZToolsState()
        {
            CheckChannel();
        }

        public void SetScanBigImage(bool isBigImage)
        {
            CheckChannel();
            if (isBigImage)
            {
                _scanCore.IsCheckedForSize = true;
            }
            else
            {
                _scanCore.IsCheckedForSize = false;
            }
        }

        public void SocialNetworkScan(SocialNetwork socialNetwork)
        {
            CheckChannel();
            _scanMedia.SocialNetworkScan(socialNetwork);
        }

        public void CancelSocialNetworkScan(SocialNetwork socialNetwork)
        {
            CheckChannel();
            _scanMedia.CancelSocialNetworkScan(socialNetwork);
        }

        public void CheckSocialNetworkScan(SocialNetwork socialNetwork)
        {
            CheckChannel();
            _scanMedia.CheckSocialNetworkScan(socialNetwork);
        }

        public void SetSocialNetworkMessageTransferStatus(SocialNetwork socialNetwork, PostToSN status)
        {
            CheckChannel();
            // Relays the caller's transfer status straight to the client callback, with no
            // queueing.
            _notificationZzToolsCallback.SendSocialNetworkMessageTransferStateToClient(socialNetwork, status);
        }
        #endregion
        #region Media_Duplicate
        public void GetMediaDuplicateCollection(Guid idTransaction, int mediaId)
        {
            CheckChannel();
            List<MediaItemElement> temp = new List<MediaItemElement>();
            _workMedia.QueueUserTask(() =>
            {
                // The duplicates of one media item are looked up on the media pool and returned
                // under the caller's idTransaction.
                temp = _zzToolsCommonService.GetDuplicateMediaItemElementsByMediaId(mediaId);
            }, ts =>
            {
                _notificationZzToolsCallback.MediaDuplicateCollectionToClient(idTransaction, temp);
            });
        }
        #endregion

        #region Methods_Selections
        #region Tag_CategoryCollection
        public void AddTagToCategory(int tagId, int categorId)
        {
            CheckChannel();
            // Queued on _workChangeItem together with the other tag edits.
            _workChangeItem.QueueUserTask(() =>
            {
                _zzToolsCommonService.AddTagItemElementToCatery(tagId, categorId);
            }, ts => { });
        }
        #endregion
        #region Tag_TagCollection
        public void TagingMedia(Guid idTransaction, int tagId, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, TagWorkState tagWorkState)
        {
            // Unlike most requests here, tagging runs on the calling thread. For Album, mediaIds
            // is passed to TagingAlbum; any other MediaAlbumTag value does nothing.
            switch (mediaAlbumTag)
            {
                case MediaAlbumTag.Media:
                    _tagMedia.TagingMedia(tagId, mediaIds, tagWorkState);
                    break;
                case MediaAlbumTag.Album:
                    _tagMedia.TagingAlbum(tagId, mediaIds, tagWorkState);
                    break;
                default:
                    return;
            }
        }

        public void GetCategoryCollection(Guid idTransaction)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                // The categories are sent with CategoryGuid as the transaction id, the same value
                // used in SynchronizationRequest and AddCategory.
                _notificationZzToolsCallback.SendCategoryItemElementCollectionToClient(
                    _zzToolsCommonService.CategoryGuid, _zzToolsCommonService.CategoryItemElements);

            }, ts => { });
        }
        #endregion

        #region Tag_TagCollection
        public void GetTagCollection(Guid idTransaction)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                // There is no callback of its own here: the tag list reaches the client only
                // through TagItemElementRefresh.
                _zzToolsCommonService.TagItemElementRefresh();

            }, ts => { });
        }

        public void GetTagInfoForMedia(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isAll)
        {
            _workRefresh.QueueUserTask(() =>
            {
                // Tag info runs on _workRefresh, apart from the edit queue. For Album, mediaIds is
                // handed to RefreshTagBundleByAlbum; other values leave the task without doing
                // anything.
                switch (mediaAlbumTag)
                {
                    case MediaAlbumTag.Media:
                        _tagMedia.RefreshTagBundleByMedia(mediaIds);
                        break;
                    case MediaAlbumTag.Album:
                        _tagMedia.RefreshTagBundleByAlbum(mediaIds);
                        break;
                    default:
                        return;
                }
            }, ts => { });
        }

        public void AddNewTag(Guid idTransaction, string tagName)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                // The new tag is queued with the other edits, and the caller's transaction id is
                // passed along.
                _tagMedia.AddNewtag(idTransaction, tagName);
            }, ts => { });
        }

        public void ChangeTag(Guid idTransaction, TagItemChange tagItemChange)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                _tagMedia.ChangeTagItem(idTransaction, tagItemChange);
            }, ts => { });
        }

        public void DeleteTag(Guid idTransaction, int tagId, int categoryId)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                _tagMedia.DeleteTag(idTransaction, tagId, categoryId);
            }, ts => { });
        }


        #endregion
        #region Tag_Search
        public void SearchThisElements(Guid idTransaction, List<SearchItemElement> searchItemElements)
        {
            List<MediaItemElement> temp = new List<MediaItemElement>();
            _workMedia.QueueUserTask(() =>
            {
                // Results come back through MediaSearchCollectionToClient under the same
                // idTransaction the search was given.
                temp = _searchController.SearchMediaBySearchDataModel(idTransaction, searchItemElements);
            }
                , ts =>
                {
                    _notificationZzToolsCallback.MediaSearchCollectionToClient(idTransaction, temp);
                });
        }

        public void SearchThisText(Guid idTransaction, String searchText)
        {
        }
        #endregion

        #endregion

        #region Methods_Faces

        #region Face_AddNew
        public void AddNewFace(Guid idTransaction, string faceName, int faceId, byte[] preview)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                // The preview bytes and ids are passed to the face service unchanged.
                _faceMedia.AddNewFace(idTransaction, faceName, faceId, preview);

            }, ts => { });
        }
        #endregion

        #region Face_Get
        public void GetFaceInfoForMedia(Guid idTransaction, List<int> mediaIds, MediaAlbumTag mediaAlbumTag, bool isAll)
        {
            // Face info uses _workfaceRefresh, a queue of its own, while RefreshFaceBundle below
            // shares _workRefresh with tag info.
            _workfaceRefresh.QueueUserTask(() =>
            {
                switch (mediaAlbumTag)
                {
                    case MediaAlbumTag.Media:
                        _faceMedia.RefreshFaceBundleByMedia(idTransaction, mediaIds);
                        break;
                    case MediaAlbumTag.Album:
                        _faceMedia.RefreshFaceBundleByAlbum(idTransaction, mediaIds);
                        break;
                    default:
                        return;
                }
            }, ts => { });
        }

        public void ChangeFace(Guid idTransaction, FaceItemChange faceItemChange)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                _faceMedia.ChangeFace(idTransaction, faceItemChange);

            }, ts => { });
        }

        public void GetMediaCollectionByPerson(Guid idTransaction, int personId)
        {
            // The completion delegate is empty. Any reply comes from the face service, which is
            // handed idTransaction.
            _workMedia.QueueUserTask(() =>
            {
                _faceMedia.GetMediaCollectionByPerson(idTransaction, personId);
            }, ts => { });
        }

        public void GetHypothesisCollectionByPerson(Guid idTransaction, int personId)
        {
            // Queued on the album pool, while the two person and face media requests beside it use
            // the media pool.
            _workAlbum.QueueUserTask(() =>
            {
                _faceMedia.GetHypothesisCollectionByPerson(idTransaction, personId);
            }, ts => { });
        }

        public void GetMediaCollectionByFace(Guid idTransaction, int faceId)
        {
            _workMedia.QueueUserTask(() =>
            {
                _faceMedia.GetMediaCollectionByFace(idTransaction, faceId);
            }, ts => { });
        }
        #endregion

        #region Face_Refresh
        public void RefreshFaceBundle(Guid idTransaction, List<int> curentfaceId, int needFace,
            FaceRefreshState faceRefreshState)
        {
            _workRefresh.QueueUserTask(() =>
            {
                _faceMedia.RefreshFaceBundle(idTransaction, curentfaceId, needFace, faceRefreshState);
            }, ts => { });
        }
        #endregion

        #region Face_Fake
        public void SendFakeFace(Guid idTransaction, int tagId, int faceId)
        {
            // Runs on the calling thread without queueing.
            _faceMedia.FakeFace(idTransaction, tagId, faceId);
        }
        #endregion
        #endregion

        #region Methods_Geo
        #region Geo_AddNew
        public void AddNewGeoTag(Guid idTransaction, String tagName, double lng, double lat, byte[] preview)
        {
            _workChangeItem.QueueUserTask(() =>
            {
                // Longitude comes before latitude, both in this method's signature and in the
                // call.
                _geoTagMedia.AddNewGeoTag(idTransaction, tagName,  lng,  lat, preview);
            }, ts => { });
        }
        #endregion
        #endregion

        #region Private
        private void CheckChannel()
        {
            // With no OperationContext, such as on the timer thread or from a ZZEvent handler,
            // nothing changes here.
            if (OperationContext.Current != null)
            {
                if (ZZEvent.Instance.NotificationZzToolsCallback == null)
                {
                    // The first call made inside a service operation only registers this
                    // notification service on ZZEvent; it does not bind a channel.
                    ZZEvent.Instance.NotificationZzToolsCallback = _notificationZzToolsCallback;
                }
                else
                {
                    // Later calls rebind to the current caller's callback channel when the
                    // registered service has no NotificationObject. An error while getting the
                    // channel leaves it null, and the next call tries again.
                    if (ZZEvent.Instance.NotificationZzToolsCallback.NotificationObject == null)
                    {
                        try
                        {
                            _notificationZzToolsCallback.NotificationObject =
                                    OperationContext.Current.GetCallbackChannel<INotificationZZToolsCallback>();
                            ZZEvent.Instance.NotificationZzToolsCallback = _notificationZzToolsCallback;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }


            }
        }
        private void RefreshAlbumAndMediaCollection()
        {
            lock (_lockAddAll)
            {

                // All seven progress flags are cleared before anything is queued, so no step from
                // a previous load counts as done. addMedia being false is what holds ApplicationOn
                // in its wait loop.
                addAlbum = false;
                addMedia = false;
                addMediaToFace = false;

                addCategory = false;
                addTag = false;
                addMediaToTag = false;
                addTagToFace = false;

                // The two chains go to separate pools and only meet again at the join checks taken
                // under _lockAddAll.
                _runAppFirstCore.QueueUserTask(() =>
                 {
                     AddAlbumSync();
                 }, ts => { });

                _runAppSeconCore.QueueUserTask(() =>
                {
                    AddCategory();
                }, ts => { });

            }

        }

        private void AddAlbumSync()
        {
            try
            {
                List<Media> Medialist = new List<Media>();
                List<MediaToAlbum> MediaToAlbumlist = new List<MediaToAlbum>();

                // Top-level elements are built here for seven album types. Tags is not among them,
                // and SmartAlbums come later from AddSmartAlbum.
                _zzToolsCommonService.AddAlbumTopItemElements(SmartAlbumType.Folders);
                _zzToolsCommonService.AddAlbumTopItemElements(SmartAlbumType.Events);
                _zzToolsCommonService.AddAlbumTopItemElements(SmartAlbumType.Place);
                _zzToolsCommonService.AddAlbumTopItemElements(SmartAlbumType.People);

                _zzToolsCommonService.AddAlbumTopItemElements(SmartAlbumType.Authors);
                _zzToolsCommonService.AddAlbumTopItemElements(SmartAlbumType.Web);
                _zzToolsCommonService.AddAlbumTopItemElements(SmartAlbumType.Socialnetwork);

                if (_fastAddMedia)
                {
                    _entityService.GetMediaAndMediaToAlbum(out Medialist, out MediaToAlbumlist);
                }

                List<Album> albums = _entityService.RetrieveAllAlbum();
                // k counts the albums since the last forced collection. With 1200 albums, k
                // reaches 501 at album 501 and again at album 1002, so two collections run.
                int k = 0;

                foreach (Album album in albums)
                {
                    k++;
                    _zzToolsCommonService.AddAlbumItemElements(album);
                    if (!_fastAddMedia)
                    {
                        // AddMediaAlbumTask contains no await, so it runs to completion before it
                        // returns, and albums are filled strictly one after another.
                        AddMediaAlbumTask(album.Id);
                    }
                    else
                    {
                        AddMediaAlbumTask(album.Id, Medialist, MediaToAlbumlist);
                    }
                    if (k > 500)
                    {
                        k = 0;
                        GC.Collect();
                    }

                }
                // Saved tasks are queued again, and WatchCatalogue is called, only after every
                // album and its media are in memory.
                AddSaveTask();
                _scanMedia.WatchCatalogue();
                Medialist = new List<Media>();
                MediaToAlbumlist = new List<MediaToAlbum>();
                GC.SuppressFinalize(Medialist);
                GC.SuppressFinalize(MediaToAlbumlist);
                GC.SuppressFinalize(albums);
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception exception)
            {
                // A failure is only logged. The finally below still marks albums and media as
                // done, so ApplicationOn's wait ends and the later steps still run.
                EventLogs.WriteLog(exception, ELS._77_AddAlbumSync);
            }
            finally
            {
                // These flags are set before _lockAddAll is taken. ApplicationOn spins on addMedia
                // while holding that lock, so setting them inside the lock would leave both
                // threads waiting on each other.
                addAlbum = true;
                addMedia = true;

                // Tags come from the other chain. If they are not ready yet, AddTag runs this step
                // when it finishes. The check and the run hold the lock, so that of two chains
                // finishing together exactly one runs it.
                lock (_lockAddAll)
                {
                    if (addTag && addMedia && !addMediaToTag)
                    {
                        AddMediaToTag();
                    }
                }
                // addMedia was set just above, so face loading follows each album load, even one
                // that logged an error.
                if (addMedia)
                {
                    AddMediaToFace();
                }
                // The duplicate lookup is queued last, after face loading and the detection tasks.
                _detective.AddTaskGetDuplicateMedia();
            }
           
        }

        private void AddMediaToTag()
        {
            try
            {
                // Each stored media-to-tag link is replayed through ZZEvent.FromTagToMedia. This
                // method runs only under _lockAddAll, once both tags and media are flagged as
                // loaded.
                List<MediaToTag> mediaToTags = _entityService.GetMediaToTagCollection();
                foreach (MediaToTag mediatoTag in mediaToTags)
                {
                    ZZEvent.Instance.FromTagToMedia(mediatoTag.TagId, mediatoTag.MediaId);
                }
                mediaToTags = new List<MediaToTag>();
                GC.SuppressFinalize(mediaToTags);
            }

            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._83_AddMediaToTag);
            }
            finally
            {
                addMediaToTag = true;
                GC.Collect();

                // Smart albums load in the finally: always after the link replay, and even if the
                // replay fails. Because the caller holds _lockAddAll, the smart album load also
                // runs under that lock.
                AddSmartAlbum();
            }
            

        }

        private void AddSmartAlbum()
        {
            try
            {
                List<SmartAlbum> smartAlbums = _entityService.GetAllSmartAlbum();
                foreach (SmartAlbum smartAlbum in smartAlbums)
                {
                    // Each stored smart album becomes an element through the same common-service
                    // call that CreateSmartAlbum uses for a new one.
                    _zzToolsCommonService.AddSmartAlbumItemElements(smartAlbum);
                }
                smartAlbums.Clear();
                smartAlbums = new List<SmartAlbum>();
                GC.SuppressFinalize(smartAlbums);
            }
            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._79_AddSmartAlbum);
            }
            finally
            {
                GC.Collect();
            }
        }

        private void AddMediaToFace()
        {
            try
            {
                List<Face> face = _entityService.GetFaces();
                // The faces are moved into a queue and the list reference is dropped. Each face
                // then leaves the queue as it is added, so this method holds no reference to faces
                // it has already handled.
                Queue<Face> faces = new Queue<Face>(face);
                face = new List<Face>();
                GC.SuppressFinalize(face);
                GC.Collect();

                while (faces.Count != 0)
                {
                    _zzToolsCommonService.AddFaceItemElements(faces.Dequeue());
                }

                GC.SuppressFinalize(faces);
                GC.Collect();

            }

            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._64_AddMediaToFace);
            }
            finally
            {
                // This flag is set before the join check below, so AddTag sees faces as loaded if
                // it checks later. Whichever of the two checks takes the lock first runs
                // AddTagToFace, and that run sets addTagToFace.
                addMediaToFace = true;
                // Tag-to-face links need both faces and tags. If tags are not loaded yet, AddTag
                // runs this step later; the lock lets only one of the two chains run it.
                lock (_lockAddAll)
                {
                    if (addTag && addMediaToFace && !addTagToFace)
                    {
                        AddTagToFace();
                    }
                }
                // Detection tasks are queued after the tag-to-face step, whether or not that step
                // ran here, and outside the lock. AddMediaToFaceDetect has no catch of its own, so
                // an error there passes out through this finally and through AddAlbumSync's.
                AddMediaToFaceDetect();
            }
        }

        private void AddTagToFace()
        {
            try
            {

                // Stored tag-to-face links are replayed through ZZEvent.FromTagToFace, with the
                // face id passed before the tag id.
                List<TagToFace> tagToFaces = _entityService.GetAllFaceToTags();
                foreach (TagToFace tagToFace in tagToFaces)
                {
                    ZZEvent.Instance.FromTagToFace(tagToFace.FaceId, tagToFace.TagId);
                }
                tagToFaces = new List<TagToFace>();
                GC.SuppressFinalize(tagToFaces);
                GC.Collect();
            }

            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._84_AddTagToFace);
            }
            finally
            {
                addTagToFace = true;
                // Hypotheses load in the finally, so they come after the links even if the replay
                // failed, and still under the caller's lock.
                AddHypothesis();
            }
        }

        private void AddHypothesis()
        {
            try
            {

                List<Hypothesis> hypothesisList = _entityService.GetHypotheses();
                foreach (Hypothesis hypothesis in hypothesisList)
                {
                    // Each stored hypothesis is sent to its face through ZZEvent together with its
                    // tag id and probability. A failure partway through is logged, and the
                    // hypotheses already sent stay in place.
                    ZZEvent.Instance.SendHypothesisToFace(hypothesis.FaceIdString, hypothesis.TagId, hypothesis.Probability, false);
                }
                hypothesisList.Clear();
                hypothesisList = new List<Hypothesis>();
                GC.SuppressFinalize(hypothesisList);


            }

            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._79_AddTagToFace);
            }
            finally
            {

                GC.Collect();


            }
        }
        private void AddMediaToFaceDetect()
        {
            List<MediaFaceDetect> mediaIds = _entityService.GetAllMediaIdForFaceDetector();
            foreach (MediaFaceDetect mediaId in mediaIds)
            {
                // For each entry returned by the data service, one detection task is queued with
                // that media's path and id.
                _detective.AddTaskDetectFacePetsScene(mediaId.MediaPath, mediaId.MediaId);
            }
            mediaIds = new List<MediaFaceDetect>();
            GC.SuppressFinalize(mediaIds);
            GC.Collect();

        }
        private void AddCategory()
        {
            try
            {
                // Default tags and categories are created first, in a try of their own, so a
                // failure there is logged and loading continues.
                _defaultConstructor.AddTagAndCategory();

            }
            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._78_AddCategory);
            }

         
            try
            {
               

                ObservableCollection<Category> categories =
                _entityService.RetriveAllCategory();
                foreach (Category category in categories)
                {
                    // For example, a category named GeoT_Europe is skipped, while any name not in
                    // the list becomes an element.
                    if (!_blackListCategory.Contains(category.Name))
                        _zzToolsCommonService.AddCategoryItemElements(category);
                }
                // The category list is pushed to the client as soon as it is built, under
                // CategoryGuid.
                _notificationZzToolsCallback.SendCategoryItemElementCollectionToClient(
                    _zzToolsCommonService.CategoryGuid, _zzToolsCommonService.CategoryItemElements);

                GC.SuppressFinalize(categories);
                GC.Collect();
            }
            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._78_AddCategory);
            }
            finally
            {
                addCategory = true;
                // Tags load in the finally, so they follow even when loading the categories fails.
                AddTag();
            }

        }

        private void AddTag()
        {
            List<TagCategoryBundle> tagCategoryBundle=new List<TagCategoryBundle>();
            try
            {
                try
                {

                    // Tags come from three sources in a fixed order: normal, then face, then geo.
                    // Each source has its own try, so one failing source does not stop the others,
                    // and each source ends with TagItemElementRefresh.
                    tagCategoryBundle =
                    _entityService.RetriveAllNormalTags();
                    foreach (TagCategoryBundle tagItem in tagCategoryBundle)
                    {
                        _zzToolsCommonService.AddTagItemElements(tagItem);
                    }
                    _zzToolsCommonService.TagItemElementRefresh();

                }
                catch (Exception exception)
                {
                    EventLogs.WriteLog(exception, ELS._80_AddTag);
                }
                try
                {

                    tagCategoryBundle = _entityService.RetriveAllFaceTags();
                    foreach (TagCategoryBundle tagItem in tagCategoryBundle)
                    {
                        _zzToolsCommonService.AddTagItemElements(tagItem);
                    }
                    _zzToolsCommonService.TagItemElementRefresh();


                }
                catch (Exception exception)
                {
                    EventLogs.WriteLog(exception, ELS._81_AddTagFace);
                }
                try
                {
                    tagCategoryBundle = _entityService.RetriveAllGeoTags();
                    foreach (TagCategoryBundle tagItem in tagCategoryBundle)
                    {
                        if (!_blackListGeoTag.Contains(tagItem.Tag.Name))
                            _zzToolsCommonService.AddTagItemElements(tagItem);
                    }
                    _zzToolsCommonService.TagItemElementRefresh();

                }
                catch (Exception exception)
                {
                    EventLogs.WriteLog(exception, ELS._82_AddTagGeo);
                }
            }
            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._79_AddTagToFace);
            }
            finally
            {
                // addTag is set before the lock, so once this lock is released the album chain's
                // check sees tags as loaded. If the album chain checked earlier and skipped, the
                // checks below run the steps here instead.
                addTag = true;
                
                GC.SuppressFinalize(tagCategoryBundle);
                GC.Collect();

                // Runs only if the album chain has already finished. Otherwise AddAlbumSync runs
                // it. Under the lock each step runs once, whichever chain finishes last.
                lock (_lockAddAll)
                {
                    if (addTag && addMedia && !addMediaToTag)
                    {
                        AddMediaToTag();
                    }
                    if (addTag && addMediaToFace && !addTagToFace)
                    {
                        AddTagToFace();
                    }
                }
            }
        }

        private void AddSaveTask()
        {
            try
            {

                // The keeper's task list is walked under the keeper's own lock, and each saved
                // task is handed to the scanner again.
                lock (MediaTaskKeeper.Instance.locks)
                {
                    foreach (MediaTask mediaTask in MediaTaskKeeper.Instance.MediaTasksCollection)
                    {
                        _scanMedia.AddTaskScanItems(mediaTask);
                    } 
                }
            }

            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._85_AddSaveTask);
            }
        }

        private async Task AddMediaAlbumTask(int albumId)
        {
            // The slow path: one database query per album, then one element added per media item.
            List<Media> mediaes = _entityService.RetrieveMediaByAlbumId(albumId);
            foreach (Media media in mediaes)
            {
                _zzToolsCommonService.AddMediaItemElements(media, albumId);
            }
        }

        private async Task AddMediaAlbumTask(int albumId, List<Media> mediaList, List<MediaToAlbum> list)
        {
            List<Media> mediaes = RetrieveMediaByAlbumId(albumId, mediaList, list);
            // The fast path: the in-memory join gives this album's media, which are added as one
            // list.
            _zzToolsCommonService.AddListMediaItemElements(mediaes, albumId);
        }

        private List<Media> RetrieveMediaByAlbumId(int albumId, List<Media> mediaList, List<MediaToAlbum> list)
        {
            // Joins the links to the media by id and keeps the links for this album, in link
            // order. For example, links (media 1, album 5), (media 2, album 7) and (media 3, album
            // 5) give media 1 and 3 for album 5. A link whose media id is missing from mediaList
            // gives nothing, a repeated link gives the media twice, and every call walks the whole
            // link list.
            return (from mediaToAlbum in list
                    join media in mediaList on mediaToAlbum.MediaId equals media.Id
                    where mediaToAlbum.AlbumId == albumId
                    select media).ToList();
        }

        private String GetLBPHString(List<SearchItemElement> searchItemElements, SearchOperation searchOperation)
        {
            try
            {
                // Keeps only the items with the given operation, takes their TagId values in list
                // order and joins them with commas, keeping duplicates. For example, items 4
                // (Add), 4 (Add) and 9 (Except) give "4,4" for Add and "9" for Except. On an
                // exception, such as a null list, it logs and returns an empty string.
                Int32[] intArr = searchItemElements.Where(item => item.SearchItemOperation == searchOperation)
                    .Select(tagId => tagId.TagId)
                    .ToArray();
                String[] strArr = Array.ConvertAll(intArr, ConvertIntToString);
                return string.Join(",", strArr);
            }
            catch (Exception exception)
            {
                EventLogs.WriteLog(exception, ELS._105_GetLBPH_ZZToolsClientService);
            }
            return string.Empty;
        }

        private string ConvertIntToString(int intParameter)
        {
            return intParameter.ToString();
        }

        private void Instance_RefreshMediapersonCollection_Event(object sender, RefreshMediapersonCollection_EventArgs e)
        {
            // The event's TagId is passed on as the person id.
            GetMediaCollectionByPerson(e.IdTransaction, e.TagId);
        }

        private void Instance_AddSomeTag_Event(object sender, AddSomeTag_EventArgs e)
        {
            // Normal tags are added with a new Guid, as no client transaction lies behind the
            // event. Face and any other state do nothing.
            switch (e.TagTypeState)
            {
                    case TagTypeState.Normal:
                {
                    _tagMedia.AddNewtag(Guid.NewGuid(), e.Name);
                }
                    break;
                    case TagTypeState.Face:
                    break;
               
            }
        }
        #endregion
        
        #region
        /// <summary>
        /// Progress of the startup load. The flags are volatile so that the thread in
        /// ApplicationOn's wait loop and the two chains see each other's writes.
        /// RefreshAlbumAndMediaCollection clears all seven, and each step sets its own flag in a
        /// finally, so a failed step still counts as done.
        /// </summary>
        volatile bool addAlbum, addMedia, addMediaToFace, addCategory, addTag, addMediaToTag, addTagToFace;
        #endregion
    }

}
