/*
 * Keeps the application's in-memory model of albums, top-level and smart albums, media, faces,
 * categories and tags, and answers lookups, random preview picks and search queries from it. Each
 * collection is a plain List guarded by locking on the list object itself. Add methods look up by
 * id first, so a repeat call returns the existing element instead of adding a second one. Changes
 * reach the user interface through the injected notification service and through ZZEvent, and most
 * database writes are queued on worker pools, so callers return before the rows change. Tag and
 * face refreshes stamp each request with a generation counter and drop results that a newer
 * request has overtaken, and a timer recomputes the visible media count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.SearchModule;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.ZZTools.Services
{
    /// <summary>
    /// MEF exports one shared instance for the interface, so every importer of
    /// IZZToolsCommonService in the same container sees the same lists and counters.
    /// </summary>
    [Export(typeof(IZZToolsCommonService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ZZToolsCommonService : IZZToolsCommonService
    {
        /// <summary>
        /// refreshTagLock serializes sending tag and face states. refreshMediaAlbumTagLock
        /// serializes gathering them from albums or media.
        /// </summary>
        private readonly object refreshTagLock = new object();
        private readonly object refreshMediaAlbumTagLock = new object();
        /// <summary>
        /// Created directly in the constructor, not imported. Most writes through it are wrapped in
        /// UserTask objects and queued on _workDB. UpdateAlbum in SetAlbumChange and
        /// AddTagToCategory in AddTagItemElementToCatery run on the calling thread instead.
        /// </summary>
        private readonly IEntityService _entityService;

        /// <summary>
        /// Read by the timer callback. While it is false the periodic recount does nothing, so
        /// MediaItemElementsCount changes only through the add methods.
        /// </summary>
        private bool _isStartSyncData;
        private INotificationZZToolsService _notificationZzToolsCallback;
        /// <summary>
        /// The lists below are created once in the constructor but can be replaced through the
        /// property setters. Each method locks on whatever list its property returns at the moment
        /// of the call.
        /// </summary>
        private List<SearchItemElement> _searchItemElements;
        private List<AlbumItemElement> _albumItemElements;
        /// <summary>
        /// Holds the entries shown above the album list: one per social smart album type, one per
        /// saved smart album keyed by SmartAlbumId, one per search or person tag keyed by TagId,
        /// and typed entries made by AddAlbumTopItemElements.
        /// </summary>
        private List<AlbumItemElement> _albumTopItemElements;
        /// <summary>
        /// Media list, searched by MediaId, AlbumId, path or flags. Both add methods check for an
        /// existing MediaId first, so they add at most one element per id.
        /// </summary>
        private List<MediaItemElement> _mediasItemElements;
        /// <summary>
        /// Face list keyed by FaceId and also searched by FaceIdString. The random face picks draw
        /// straight from it.
        /// </summary>
        private List<FaceItemElement> _faceItemElements;
        private List<CategoryItemElement> _categoryItemElements;
        private List<TagItemElement> _tagItemElements;
        /// <summary>
        /// CategoryGuid is replaced with a new Guid whenever a category or a new tag is added. Its
        /// value only shows that the set changed, not what changed.
        /// </summary>
        private Guid _categoryGuid;
        private Guid _tagGuid;
        /// <summary>
        /// Backing value for MediaItemElementsCount. The add methods raise it by one when an
        /// element is visible, and the timer overwrites it with the true count of visible elements.
        /// </summary>
        private int _mediaItemElementsCount;

        /// <summary>
        /// Generation counters. Each refresh bumps its counter and compares it again later, so a
        /// newer request makes older ones stop or skip their results.
        /// </summary>
        private volatile int _changeMediaAlbumTag;
        /// <summary>
        /// _changeFace is bumped by RefreshFaceItemElement and by the face-id overload of
        /// RefreshFaceBundleByMediaItem, and the random face picks stop when it moves.
        /// _changeFaceFirst is bumped only by the two methods that gather face ids from albums or
        /// media.
        /// </summary>
        private volatile int _changeFace;
        private volatile int _changeFaceFirst;
        /// <summary>
        /// One Random instance serves the whole service. PickRandom uses it for every preview and
        /// face draw.
        /// </summary>
        private Random _random;
        /// <summary>
        /// Kept in a field so the timer stays referenced for the life of the service. A
        /// System.Threading.Timer that nothing references can be collected and stop firing.
        /// </summary>
        private Timer _SyncTimer;

        /// <summary>
        /// Lock object used only inside CheckFolder.
        /// </summary>
        private readonly object _lockMediaPartPath = new object();
        /// <summary>
        /// TagPool runs the whole TagingMedia and TagingAlbum jobs. _workDB runs the database
        /// writes queued from those jobs, from GeoTagClean, from DeleteSmartAlbumItemElements and
        /// from AddToDB. _workAlbum runs only the deferred client notice in
        /// AddAlbumByTagTopItemElements.
        /// </summary>
        private CustomThreadPool TagPool;
        private CustomThreadPool _workDB;
        private CustomThreadPool _workAlbum;

        [ImportingConstructor]
        public ZZToolsCommonService(INotificationZZToolsService notificationZzToolsCallback)
        {
            // Every client notice about top albums, media counts and face collections goes through
            // this callback.
            _notificationZzToolsCallback = notificationZzToolsCallback;
            _searchItemElements = new List<SearchItemElement>();
            _albumItemElements = new List<AlbumItemElement>();
            _albumTopItemElements = new List<AlbumItemElement>();
            _mediasItemElements = new List<MediaItemElement>();
            _faceItemElements = new List<FaceItemElement>();
            _categoryItemElements = new List<CategoryItemElement>();
            _tagItemElements = new List<TagItemElement>();
            _entityService = new EntityService();
            _random = new Random();
            // Both Guids start with fresh random values, not Guid.Empty.
            _categoryGuid = Guid.NewGuid();
            _tagGuid = Guid.NewGuid();
            TimerCallback timerDelegate = MediaItemElementsCountSync;
            // This runs MediaItemElementsCountSync on a thread-pool thread every 30 seconds. That
            // method does nothing until IsStartSyncData is true.
            _SyncTimer = new Timer(timerDelegate, null, TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(30));

            // One pool runs the tagging jobs. Each job queues its per-media database writes on
            // _workDB, so they stay off the tagging thread.
            TagPool = new CustomThreadPool(100000, 5, 1);
            _workDB = new CustomThreadPool(100000);
            _workAlbum = new CustomThreadPool();
        }

        #region interface fields

        /// <summary>
        /// Turns on the timer's periodic recount. The property setter is the only place its value
        /// changes.
        /// </summary>
        public bool IsStartSyncData
        {
            get { return _isStartSyncData; }
            set { _isStartSyncData = value; }
        }

        public List<SearchItemElement> SearchItemElements
        {
            get { return _searchItemElements; }
            set { _searchItemElements = value; }
        }

        public List<AlbumItemElement> AlbumItemElements
        {
            get { return _albumItemElements; }
            set { _albumItemElements = value; }
        }

        public List<AlbumItemElement> AlbumTopItemElements
        {
            get { return _albumTopItemElements; }
            set { _albumTopItemElements = value; }
        }

        public List<MediaItemElement> MediasItemElements
        {
            get { return _mediasItemElements; }
            set { _mediasItemElements = value; }
        }

        public List<FaceItemElement> FaceItemElements
        {
            get { return _faceItemElements; }
            set { _faceItemElements = value; }
        }

        public Guid CategoryGuid
        {
            get { return _categoryGuid; }
            set { _categoryGuid = value; }
        }

        public Guid TagGuid
        {
            get { return _tagGuid; }
            set { _tagGuid = value; }
        }

        public List<CategoryItemElement> CategoryItemElements
        {
            get { return _categoryItemElements; }
            set { _categoryItemElements = value; }
        }

        public List<TagItemElement> TagItemElements
        {
            get { return _tagItemElements; }
            set { _tagItemElements = value; }
        }

        /// <summary>
        /// Holds the count of visible media as last computed. Between timer ticks it can differ
        /// from the list, because the add methods only increment it.
        /// </summary>
        public int MediaItemElementsCount
        {
            get { return _mediaItemElementsCount; }
            set { _mediaItemElementsCount = value; }
        }

        #endregion

        #region interface methods

        /// <summary>
        /// Finds or creates the element for an album, and for the three social smart album types
        /// keeps the matching top entry in step. The AlbumItemElements lock is held throughout, and
        /// AlbumTopItemElements is locked inside it, so code that needs both takes them in that
        /// order. Returns the existing element, a new element, or null for a smart album whose
        /// Description is none of the known types.
        /// </summary>
        public AlbumItemElement AddAlbumItemElements(Album album)
        {
            lock (AlbumItemElements)
            {
                AlbumItemElement albumItemElement = AlbumItemElements.FirstOrDefault(item => item.AlbumId == album.Id);

                // The album is already known. For social smart albums this may swap in the new
                // Album object and make this element the top entry for its type. A top entry is
                // replaced only when its album id differs and the new id is non-zero.
                if (albumItemElement != null)
                {
                    // Description is compared as exact, case-sensitive text. A differently cased
                    // value maps to None and skips the top-list handling below.
                    SmartAlbumType smartAlbumType = SmartAlbumType.None;

                    if (album.IsSmartAlbum)
                    {
                        switch (album.Description)
                        {
                            case "FacebookAlbum":
                                smartAlbumType = SmartAlbumType.FacebookAlbum;
                                break;
                            case "InstagramAlbum":
                                smartAlbumType = SmartAlbumType.InstagramAlbum;
                                break;
                            case "FlickrAlbum":
                                smartAlbumType = SmartAlbumType.FlickrAlbum;
                                break;
                        }

                        if (smartAlbumType == SmartAlbumType.FacebookAlbum || smartAlbumType == SmartAlbumType.InstagramAlbum || smartAlbumType == SmartAlbumType.FlickrAlbum)
                        {
                            lock (AlbumTopItemElements)
                            {
                                AlbumItemElement albumTopElement = AlbumTopItemElements.FirstOrDefault(item => item.SmartAlbumItemType == smartAlbumType);

                                // The stored Album object is swapped for the incoming one when the
                                // stored album is not smart, has no description, or has a
                                // different one. An element whose AlbumItem is null keeps it null.
                                if (albumItemElement.AlbumItem != null)
                                {
                                    if (!albumItemElement.AlbumItem.IsSmartAlbum || albumItemElement.AlbumItem.Description == null || albumItemElement.AlbumItem.Description != album.Description)
                                    {
                                        albumItemElement.AlbumItem = album;
                                    }
                                }

                                // No top entry of this type exists yet, so the known element
                                // becomes that entry and takes the smart type. The new type also
                                // changes how GetAlbumItemElementsByType classifies the element.
                                if (albumTopElement == null)
                                {
                                    albumItemElement.SmartAlbumItemType = smartAlbumType;
                                    AlbumTopItemElements.Add(albumItemElement);
                                    // Each notice carries a new Guid and the whole top list, not
                                    // just the changed entry.
                                    _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(), AlbumTopItemElements);
                                }
                                else if ((albumTopElement.AlbumId != albumItemElement.AlbumId && albumItemElement.AlbumId != 0) || (albumTopElement.AlbumId == 0 && albumItemElement.AlbumId != 0))
                                {
                                    albumTopElement.Dispose();
                                    AlbumTopItemElements.Remove(albumTopElement);
                                    albumItemElement.SmartAlbumItemType = smartAlbumType;
                                    AlbumTopItemElements.Add(albumItemElement);
                                    _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(), AlbumTopItemElements);
                                }
                            }
                        }
                    }

                    // CheckShow is called with the incoming album on every repeat call, whether or
                    // not the top list changed.
                    albumItemElement.CheckShow(album);
                    return albumItemElement;
                }

                // From here on, the album id is new to AlbumItemElements.
                AlbumItemElement smartAlbum = null;
                //Smart Album
                if (album.IsSmartAlbum)
                {
                    switch (album.Description)
                    {
                        case "FacebookAlbum":
                            smartAlbum = new AlbumItemElement(album, SmartAlbumType.FacebookAlbum);
                            break;
                        case "InstagramAlbum":
                            smartAlbum = new AlbumItemElement(album, SmartAlbumType.InstagramAlbum);
                            break;
                        case "FlickrAlbum":
                            smartAlbum = new AlbumItemElement(album, SmartAlbumType.FlickrAlbum);
                            break;
                    }

                    // Unlike the known-album path above, a new social smart album replaces any
                    // existing top entry of its type without comparing album ids.
                    lock (AlbumTopItemElements)
                    {
                        // For a smart album whose Description is none of the three types,
                        // smartAlbum stays null and no top entry matches it.
                        AlbumItemElement albumTopElement = AlbumTopItemElements.FirstOrDefault(item => smartAlbum != null && item.SmartAlbumItemType == smartAlbum.SmartAlbumItemType);

                        if (albumTopElement == null)
                        {
                            if (smartAlbum != null)
                            {
                                AlbumTopItemElements.Add(smartAlbum);
                                //event when add smart album top in Album List 
                                _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(), AlbumTopItemElements);
                            }
                        }
                        else
                        {
                            albumTopElement.Dispose();
                            AlbumTopItemElements.Remove(albumTopElement);
                            // albumTopElement can be found only when smartAlbum is non-null,
                            // because the search predicate requires it. This branch therefore
                            // always adds the replacement.
                            if (smartAlbum != null)
                            {
                                AlbumTopItemElements.Add(smartAlbum);
                                _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(), AlbumTopItemElements);
                            }

                        }
                    }

                }
                else
                {
                    // Ordinary albums become Folder elements and do not touch
                    // AlbumTopItemElements.
                    smartAlbum = new AlbumItemElement(album, SmartAlbumType.Folder);
                }

                // smartAlbum is null only for a smart album with an unknown Description. Then
                // nothing is added and the caller gets null.
                if (smartAlbum != null)
                {
                    AlbumItemElements.Add(smartAlbum);
                }

                return smartAlbum;
            }
        }

        /// <summary>
        /// Finds or creates the top entry for a saved smart album, matching on SmartAlbumId. The
        /// client is notified only when an entry is created; a repeat call returns the existing
        /// entry without a notice.
        /// </summary>
        public AlbumItemElement AddSmartAlbumItemElements(SmartAlbum smartAlbum)
        {
            lock (AlbumTopItemElements)
            {
                AlbumItemElement albumItemElement = AlbumTopItemElements.FirstOrDefault(item => item.SmartAlbumId == smartAlbum.Id);

                if (albumItemElement == null)
                {
                    AlbumItemElement smartAlbumElement = new AlbumItemElement(smartAlbum);

                    AlbumTopItemElements.Add(smartAlbumElement);
                    _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(), AlbumTopItemElements);
                    return smartAlbumElement;
                }
                return albumItemElement;
            }
        }

        /// <summary>
        /// Removes a saved smart album's top entry and queues its database delete. Returns the
        /// removed entry's AlbumName, or an empty string when no entry matches or something throws.
        /// The exception is logged, not rethrown.
        /// </summary>
        public string DeleteSmartAlbumItemElements(int smartAlbumId)
        {
            lock (AlbumTopItemElements)
            {
                try
                {
                    AlbumItemElement albumItemElement = AlbumTopItemElements.FirstOrDefault(item => item.SmartAlbumId == smartAlbumId);

                    if (albumItemElement != null)
                    {
                        AlbumTopItemElements.Remove(albumItemElement);
                        _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(), AlbumTopItemElements);
                        // The in-memory entry is removed and the client notified first. The
                        // database delete is queued to run later, so the returned name is
                        // available before the row is gone.
                        UserTask taskDb = new UserTask(() => {
                            _entityService.DeleteSmartAlbum(smartAlbumId);
                        });
                        // AddToDB puts the task on _workDB with an empty completion callback, so
                        // the outcome of the delete is not used here.
                        AddToDB(taskDb, ts => { });
                        return albumItemElement.AlbumName;
                    }
                    return string.Empty;
                }
                catch (Exception ex)
                {
                    EventLogs.WriteLog(ex, ELS.DeleteSmartAlbumItemElements);
                }

                return string.Empty;
            }

        }

        /// <summary>
        /// Finds or creates a top entry for a smart album type. Unlike the other add methods, it
        /// sends no client notice when it creates one.
        /// </summary>
        public AlbumItemElement AddAlbumTopItemElements(SmartAlbumType smartAlbumType)
        {
            lock (AlbumTopItemElements)
            {
                AlbumItemElement albumItemElement = AlbumTopItemElements.FirstOrDefault(item => item.SmartAlbumItemType == smartAlbumType);

                if (albumItemElement == null)
                {
                    AlbumItemElement smartAlbumElement = new AlbumItemElement(smartAlbumType);

                    AlbumTopItemElements.Add(smartAlbumElement);

                    return smartAlbumElement;

                }
                return albumItemElement;
            }
        }

        public AlbumItemElement GetAlbumTopItemElementBySmartAlbumId(int smartAlbumId)
        {
            lock (AlbumTopItemElements)
            {
                return AlbumTopItemElements.FirstOrDefault(item => item.SmartAlbumId == smartAlbumId);
            }
        }

        /// <summary>
        /// The name comparison uses string ==, so it is exact and case-sensitive. If two entries
        /// share a name, the first one wins.
        /// </summary>
        public AlbumItemElement GetAlbumTopItemElementByName(string smartAlbumName)
        {
            lock (AlbumTopItemElements)
            {
                return AlbumTopItemElements.FirstOrDefault(item => item.AlbumName == smartAlbumName);
            }
        }

        /// <summary>
        /// Finds or creates a top entry for a tag, matching on TagId. AddTagItemElements calls it
        /// while holding the TagItemElements lock, so that lock sits outside AlbumTopItemElements
        /// here.
        /// </summary>
        public AlbumItemElement AddAlbumByTagTopItemElements(TagItemElement tagItemElement)
        {
            lock (AlbumTopItemElements)
            {
                AlbumItemElement albumItemElement = AlbumTopItemElements.FirstOrDefault(item => item.TagId == tagItemElement.TagId);

                if (albumItemElement == null)
                {
                    AlbumItemElement smartAlbumElement = new AlbumItemElement(tagItemElement);

                    AlbumTopItemElements.Add(smartAlbumElement);
                    // The client notice is queued on the album pool. The list is passed by
                    // reference, so the client sees it as it is when the task runs.
                    UserTask taskCallBack = new UserTask(() =>
                    {
                        _notificationZzToolsCallback.AlbumTopCollectionToClient(Guid.NewGuid(), AlbumTopItemElements);
                    });

                    _workAlbum.QueueUserTask(taskCallBack, ts => { });

                    return smartAlbumElement;

                }

                return albumItemElement;
            }
        }

        /// <summary>
        /// Returns null both when no album has the path and when the lookup throws. The path
        /// comparison is exact string equality.
        /// </summary>
        public AlbumItemElement GetAlbumItemElementByPath(string path)
        {
            try
            {
                lock (AlbumItemElements)
                {
                    return AlbumItemElements.FirstOrDefault(item => item.Path == path);
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.AddFaceItemElementsByFaceId);
            }
            return null;
        }

        /// <summary>
        /// Adds one media element if it is new and an image, and keeps the visible count and the
        /// client in step. The MediasItemElements lock covers the lookup, the add and the client
        /// notice.
        /// </summary>
        public MediaItemElement AddMediaItemElements(Media media, int albumId)
        {
            lock (MediasItemElements)
            {
                // Lowercasing makes ".JPG" and ".jpg" look the same to the filter below.
                var extension = Path.GetExtension(media.Path);
                if (extension != null)
                {
                    extension = extension.ToLower();
                }

                // Only image extensions are kept. A null or missing extension, or any other type,
                // returns null and adds nothing.
                if (!Applications.Common.CrawlerService.ExtentionFilters.ImageExtensions.Contains(extension))
                {
                    return null;
                }

                MediaItemElement mediaItemElement = MediasItemElements.FirstOrDefault(item => item.MediaId == media.Id);

                if (mediaItemElement == null)
                {
                    MediaItemElement newMediaItemElement = new MediaItemElement(media, albumId, false);
                    MediasItemElements.Add(newMediaItemElement);

                    if (!newMediaItemElement.IsHide)
                    {
                        //sync count 
                        MediaItemElementsCount++;
                        //event when add media top in Media List 
                        _notificationZzToolsCallback.SendMediaItemElementsCountToClient(MediaItemElementsCount, MediaTaskKeeper.Instance.TaskCount);
                    }
                    return newMediaItemElement;
                }
                // An existing element that is not hidden still bumps the count. Calling this
                // method twice for the same media counts it twice until the timer sync recomputes
                // the count.
                if (!mediaItemElement.IsHide)
                {
                    //sync count 
                    MediaItemElementsCount++;
                    //event when add media top in Media List 
                    _notificationZzToolsCallback.SendMediaItemElementsCountToClient(MediaItemElementsCount, MediaTaskKeeper.Instance.TaskCount);
                }
                return mediaItemElement;

            }
        }

        /// <summary>
        /// Adds a batch of media for one album, then asks ZZEvent to sync the new ones into that
        /// album. Non-image files are skipped, and ids already present are skipped without touching
        /// the count, unlike in AddMediaItemElements. The File.Exists checks run while
        /// MediasItemElements is locked, so a large batch holds that lock for the whole disk scan.
        /// </summary>
        public bool AddListMediaItemElements(List<Media> medias, int albumId)
        {
            List<Media> tempMedias = new List<Media>();

            lock (MediasItemElements)
            {
                foreach (Media mediaItem in medias)
                {
                    var extension = Path.GetExtension(mediaItem.Path);
                    if (extension != null)
                    {
                        extension = extension.ToLower();
                    }

                    if (!Applications.Common.CrawlerService.ExtentionFilters.ImageExtensions.Contains(extension))
                    {
                        continue;
                    }

                    MediaItemElement mediaItemElement =
                        MediasItemElements.FirstOrDefault(item => item.MediaId == mediaItem.Id);
                    if (mediaItemElement == null)
                    {
                        MediaItemElement temp = new MediaItemElement(mediaItem, albumId, true);
                        // A media whose file is gone is still added to the list, but it is first
                        // marked through DeleteMediaItems(true).
                        if (!File.Exists(temp.MediaItems.Path))
                        {
                            temp.DeleteMediaItems(true);
                        }
                        MediasItemElements.Add(temp);
                        // tempMedias keeps the source Media objects, not the elements, so the
                        // IsDeleted and IsPrivate checks below read the incoming data.
                        tempMedias.Add(mediaItem);
                        if (!temp.IsHide)
                        {
                            //sync count 
                            MediaItemElementsCount++;
                            //event when add media top in Media List 
                            _notificationZzToolsCallback.SendMediaItemElementsCountToClient(MediaItemElementsCount, MediaTaskKeeper.Instance.TaskCount);
                        }

                    }
                }
            }

            // Gathered outside the lock. Only media that were newly added, not deleted and not
            // private are sent to the album sync. Media ids are unique in the list, so Add does
            // not throw on a duplicate key.
            Dictionary<int, string> SyncFolders = new Dictionary<int, string>();

            foreach (Media media in tempMedias)
            {
                if (!media.IsDeleted && !media.IsPrivate)
                {
                    SyncFolders.Add(media.Id, media.Path);
                }
            }
            // Called even when no media qualified, with an empty dictionary.
            ZZEvent.Instance.SyncMediasToAlbum(albumId, CountState.Path, SyncFolders);

            return false;
        }

        /// <summary>
        /// Each call returns a new list, so callers can enumerate it without holding the lock. The
        /// elements in it are still the shared ones.
        /// </summary>
        public List<AlbumItemElement> GetAlbumItemElementsByType(SmartAlbumType smartAlbumType)
        {
            lock (AlbumItemElements)
            {
                // Recent means every real folder album, meaning one that is not smart, and not a
                // typed lookup.
                if (smartAlbumType == SmartAlbumType.Recent)
                {
                    return
                        AlbumItemElements.Where(album => album.AlbumItem != null)
                            .Where(album => !album.AlbumItem.IsSmartAlbum)
                            .ToList();
                }

                // Matches on SmartAlbumItemType. An element that AddAlbumItemElements promoted to
                // a social top entry is returned under that social type, not as Folder.
                return AlbumItemElements.Where(item => item.SmartAlbumItemType == smartAlbumType).ToList();
            }
        }

        /// <summary>
        /// Exact string match on the album's Description. A null argument matches albums whose
        /// Description is null.
        /// </summary>
        public List<AlbumItemElement> GetAlbumItemElementByDescription(string description)
        {
            lock (AlbumItemElements)
            {
                return
                    AlbumItemElements.Where(album => album.AlbumItem != null)
                        .Where(item => item.AlbumItem.Description == description)
                        .ToList();
            }
        }

        /// <summary>
        /// Returns the visible media of one album. GetAllMediaItemElementsByAlbumId below also
        /// returns hidden ones.
        /// </summary>
        public List<MediaItemElement> GetMediaItemElementsByAlbumId(int albumId)
        {
            lock (MediasItemElements)
            {
                return MediasItemElements.Where(item => item.AlbumId == albumId && !item.IsHide).ToList();
            }
        }

        public List<MediaItemElement> GetAllMediaItemElementsByAlbumId(int albumId)
        {
            lock (MediasItemElements)
            {
                return MediasItemElements.Where(item => item.AlbumId == albumId).ToList();
            }
        }

        public List<MediaItemElement> GetPrivateMediaItemElements()
        {
            lock (MediasItemElements)
            {
                // Private media that are not deleted are returned even when hidden.
                return MediasItemElements.Where(item => item.IsPrivate && !item.IsDelete).ToList();
            }
        }

        /// <summary>
        /// The favourites that albums show: deleted and private media are left out.
        /// </summary>
        public List<MediaItemElement> GetFavoritesMediaItemElements()
        {
            lock (MediasItemElements)
            {
                return MediasItemElements.Where(item => item.MediaItems.IsFavorite && !item.IsHide).ToList();
            }
        }

        public List<MediaItemElement> GetGeoMediaItemElements()
        {
            lock (MediasItemElements)
            {
                // IsGeo is read from the element, and hidden media are left out.
                return MediasItemElements.Where(item => item.IsGeo && !item.IsHide).ToList();
            }
        }

        /// <summary>
        /// List.Contains is linear, so the cost grows with the media count times the number of ids.
        /// The result follows the order of MediasItemElements, not of the id list, and a repeated
        /// id in the input does not repeat an element.
        /// </summary>
        public List<MediaItemElement> GetMediaItemElementsByMediaIds(List<int> mediaId)
        {
            List<MediaItemElement> medias = new List<MediaItemElement>();
            lock (MediasItemElements)
            {
                medias = MediasItemElements.Where(item => mediaId.Contains(item.MediaId) && !item.IsHide).ToList();
            }
            return medias;
        }

        /// <summary>
        /// Returns the visible media whose path lies in the given directory or below, by running
        /// CheckFolder on each element. A new FolderItem is built for every media path on each
        /// call, all under the MediasItemElements lock.
        /// </summary>
        public List<MediaItemElement> GetAllMediaByPartPath(DirectoryInfo curentDirectory)
        {
            List<MediaItemElement> medias = new List<MediaItemElement>();
            // Exceptions from path parsing are logged, and an empty list is returned.
            try
            {
                lock (MediasItemElements)
                {
                    FolderItem tempFolderItem = new FolderItem(curentDirectory.FullName);

                    medias = MediasItemElements.Where(item => CheckFolder(tempFolderItem, new FolderItem(item.MediaPath)) && !item.IsHide).ToList();
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetAllMediaByPartPath);
            }

            return medias;
        }

        /// <summary>
        /// Returns the visible elements whose ids are in the media's MediaDuplicates list. An
        /// unknown media id gives an empty list.
        /// </summary>
        public List<MediaItemElement> GetDuplicateMediaItemElementsByMediaId(int mediaId)
        {
            List<MediaItemElement> medias = new List<MediaItemElement>();
            MediaItemElement mediaItemElement = GetMediaItemElementByMediaId(mediaId);

            try
            {
                if (mediaItemElement != null)
                {
                    medias = GetMediaItemElementsByMediaIds(mediaItemElement.MediaDuplicates);
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetDuplicateMediaItemElementsByMediaIds);
            }

            return medias;
        }

        /// <summary>
        /// The argument holds album ids. The result is the MediaIds of the visible media in those
        /// albums.
        /// </summary>
        public List<int> GetMediaIdsByMediaIds(List<int> albumId)
        {
            List<int> medias = new List<int>();
            lock (MediasItemElements)
            {
                medias = MediasItemElements.Where(item => albumId.Contains(item.AlbumId) && !item.IsHide).Select(media => media.MediaId).ToList();
            }
            return medias;
        }

        /// <summary>
        /// Same as the method above, but hidden media are included.
        /// </summary>
        public List<int> GetAllMediaIdsByMediaIds(List<int> albumId)
        {
            List<int> medias = new List<int>();
            lock (MediasItemElements)
            {
                medias = MediasItemElements.Where(item => albumId.Contains(item.AlbumId)).Select(media => media.MediaId).ToList();
            }
            return medias;
        }

        public MediaItemElement GetMediaItemElementByPath(string path)
        {
            MediaItemElement mediaItemElement = null;
            try
            {
                lock (MediasItemElements)
                {
                    // Takes the first element whose MediaPath equals the path exactly, or null
                    // when none does.
                    mediaItemElement = MediasItemElements.FirstOrDefault(item => item.MediaPath == path);
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetMediaItemElementByPath);
            }
            return mediaItemElement;
        }

        public MediaItemElement GetMediaItemElementByMediaId(int mediaId)
        {
            MediaItemElement mediaItemElement = null;
            try
            {
                lock (MediasItemElements)
                {
                    mediaItemElement = MediasItemElements.FirstOrDefault(item => item.MediaId == mediaId);
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetMediaItemElementByMediaId);
            }
            return mediaItemElement;
        }

        /// <summary>
        /// Applies an album change to the cached album and to the database. Only ChangeStateCover
        /// has an effect: it sets PreviewId to the given media and saves the album through
        /// UpdateAlbum on the calling thread. The same change object is returned unchanged.
        /// </summary>
        public AlbumItemChange SetAlbumChange(AlbumItemChange albumItemChange)
        {
            AlbumItemElement albumItemElement = null;

            lock (AlbumItemElements)
            {
                albumItemElement = AlbumItemElements.FirstOrDefault(item => item.AlbumId == albumItemChange.AlbumId);
            }

            if (albumItemElement != null)
            {
                switch (albumItemChange.AlbumItemChangeState)
                {
                    case AlbumItemChangeState.ChangeStateCover:
                        // Only the cover change is handled. The update runs on the calling thread,
                        // outside the list lock.
                        albumItemElement.AlbumItem.PreviewId = albumItemChange.MediaId;
                        _entityService.UpdateAlbum(albumItemElement.AlbumItem);
                        break;
                }
            }
            return albumItemChange;
        }

        /// <summary>
        /// Picks up to countPreview preview images for the top entry of the given smart type. It
        /// chooses random child albums, then random existing files inside them. The result goes
        /// into albumItemChange.IdAndPathPreview, keyed by media id, and the same object is
        /// returned.
        /// </summary>
        public AlbumItemChange GetAlbumPreview(int countPreview, AlbumItemChange albumItemChange)
        {
            List<int>
                randomAlbums = new List<int>();

            //smart albums
            AlbumItemElement tempAlbumItemElement = null;

            lock (AlbumTopItemElements)
            {
                tempAlbumItemElement =
                    AlbumTopItemElements.FirstOrDefault(
                        item => item.SmartAlbumItemType == albumItemChange.SmartAlbumType);
            }

            // Clearing first means the dictionary holds only this call's picks. When no top entry
            // matches, the caller gets it back empty.
            albumItemChange.IdAndPathPreview.Clear();
            if (tempAlbumItemElement != null)
            {
                int tempCounter = 0;

                // In this method the top entry's AlbumWithAlbumIdAndPath lock is released before
                // AlbumItemElements and each child album's AlbumWithMedia are locked in turn, so
                // no two of these locks are held together.
                lock (tempAlbumItemElement.AlbumWithAlbumIdAndPath)
                {
                    // Draws random album ids from the top element and ignores repeats. It stops at
                    // countPreview distinct ids, at 100 tries, or once every album id has been
                    // drawn.
                    do
                    {
                        tempCounter++;
                        if (tempAlbumItemElement.AlbumWithAlbumIdAndPath.Count > 0)
                        {
                            int itemValueAlbum = this.PickRandom(tempAlbumItemElement.AlbumWithAlbumIdAndPath);
                            if (!randomAlbums.Contains(itemValueAlbum))
                            {
                                randomAlbums.Add(itemValueAlbum);
                            }
                        }
                        else
                        {
                            break;
                        }
                    } while (randomAlbums.Count < countPreview
                             && tempCounter != 100 && randomAlbums.Count != tempAlbumItemElement.AlbumWithAlbumIdAndPath.Count);
                }

                // indexAlbum counts the albums visited, so randomAlbums.Count > indexAlbum is true
                // for every album but the last. For example, three albums and a countPreview of 5
                // give one preview each from the first two and up to three from the third.
                int indexAlbum = 0;
                foreach (int albumId in randomAlbums)
                {
                    indexAlbum++;

                    lock (AlbumItemElements)
                    {
                        // tempAlbumItemElement is reused for each child album. An album id with no
                        // element in AlbumItemElements is skipped.
                        tempAlbumItemElement = AlbumItemElements.FirstOrDefault(item => item.AlbumId == albumId);
                    }

                    if (tempAlbumItemElement != null)
                    {
                        lock (tempAlbumItemElement.AlbumWithMedia)
                        {
                            int counter = 0;

                            do
                            {
                                counter++;
                                if (tempAlbumItemElement.AlbumWithMedia.Count > 0)
                                {
                                    // ToList copies the dictionary on each draw. Each of up to 100
                                    // tries therefore costs time in proportion to the album's
                                    // media count.
                                    KeyValuePair<int, string> value =
                                        this.PickRandom(tempAlbumItemElement.AlbumWithMedia.ToList());
                                    // Files missing on disk and ids already picked are skipped.
                                    // The try counter still goes up, so a folder full of missing
                                    // files gives fewer previews and does not loop forever.
                                    if (File.Exists(value.Value) &&
                                        !albumItemChange.IdAndPathPreview.ContainsKey(value.Key))
                                    {
                                        albumItemChange.IdAndPathPreview.Add(value.Key, value.Value);

                                        // While later albums remain, one preview per album is
                                        // taken and the loop moves on, so previews spread across
                                        // albums. The last album keeps drawing until countPreview
                                        // is reached or 100 tries are used up.
                                        if (randomAlbums.Count > indexAlbum)
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    break;
                                }


                            } while (counter != 100 && albumItemChange.IdAndPathPreview.Count < countPreview);
                        }

                    }
                }
            }

            return albumItemChange;
        }

        /// <summary>
        /// Picks preview images directly from the top entry's own AlbumWithMedia, without going
        /// through child albums. It makes up to 100 draws and keeps each existing file not yet
        /// chosen.
        /// </summary>
        public AlbumItemChange GetAlbumPreviewForMiddleAlbum(int countPreview, AlbumItemChange albumItemChange)
        {
            //middle album
            AlbumItemElement tempAlbumItemElement = null;

            lock (AlbumTopItemElements)
            {
                tempAlbumItemElement =
                    AlbumTopItemElements.FirstOrDefault(
                        item => item.SmartAlbumItemType == albumItemChange.SmartAlbumType);
            }

            albumItemChange.IdAndPathPreview.Clear();
            if (tempAlbumItemElement != null)
            {
                lock (tempAlbumItemElement.AlbumWithMedia)
                {
                    int counter = 0;
                    do
                    {
                        counter++;
                        if (tempAlbumItemElement.AlbumWithMedia.Count > 0)
                        {
                            // The key list is rebuilt on every draw.
                            int mediaRandom =
                                this.PickRandom(tempAlbumItemElement.AlbumWithMedia.Select(item => item.Key).ToList());
                            // The key always comes from the same dictionary under the same lock,
                            // so this check always passes.
                            if (tempAlbumItemElement.AlbumWithMedia.ContainsKey(mediaRandom))
                            {
                                KeyValuePair<int, string> value = new KeyValuePair<int, string>(mediaRandom, tempAlbumItemElement.AlbumWithMedia[mediaRandom]);
                                if (File.Exists(value.Value) &&
                                    !albumItemChange.IdAndPathPreview.ContainsKey(value.Key))
                                {
                                    albumItemChange.IdAndPathPreview.Add(value.Key, value.Value);
                                }
                            }
                        }
                        else
                        {
                            break;
                        }

                    } while (counter != 100 && albumItemChange.IdAndPathPreview.Count < countPreview);
                }
            }

            return albumItemChange;
        }

        /// <summary>
        /// Picks previews from the media linked to a tag. Each random media id is resolved to its
        /// element and path.
        /// </summary>
        public AlbumItemChange GetAlbumPreviewForTagAlbum(int countPreview, AlbumItemChange albumItemChange)
        {
            //tag album
            TagItemElement tempTagItemElement = null;

            lock (TagItemElements)
            {
                tempTagItemElement =
                    TagItemElements.FirstOrDefault(
                        item => item.TagId == albumItemChange.TagId);
            }

            albumItemChange.IdAndPathPreview.Clear();
            if (tempTagItemElement != null)
            {
                lock (tempTagItemElement.TagWithMedia)
                {
                    int counter = 0;
                    do
                    {
                        counter++;
                        if (tempTagItemElement.TagWithMedia.Count > 0)
                        {
                            // The tag's media ids are resolved one by one. An id with no element
                            // is just a wasted try of the 100.
                            MediaItemElement mediaRandom = GetMediaItemElementByMediaId(this.PickRandom(tempTagItemElement.TagWithMedia.ToList()));
                            if (mediaRandom != null)
                            {
                                KeyValuePair<int, string> value = new KeyValuePair<int, string>(mediaRandom.MediaId, mediaRandom.MediaPath);
                                if (File.Exists(value.Value) &&
                                    !albumItemChange.IdAndPathPreview.ContainsKey(value.Key))
                                {
                                    albumItemChange.IdAndPathPreview.Add(value.Key, value.Value);
                                }
                            }
                        }
                        else
                        {
                            break;
                        }

                    } while (counter != 100 && albumItemChange.IdAndPathPreview.Count < countPreview);
                }
            }

            return albumItemChange;
        }



        /// <summary>
        /// Picks previews for a saved smart album. It runs the album's search rules over the tag
        /// links, then draws random existing files from the matching media ids.
        /// </summary>
        public AlbumItemChange GetAlbumPreviewForSmartAlbum(int countPreview, AlbumItemChange albumItemChange)
        {
            //smart album
            AlbumItemElement tempAlbumItemElement = null;

            lock (AlbumTopItemElements)
            {
                tempAlbumItemElement =
                    AlbumTopItemElements.FirstOrDefault(
                        item => item.SmartAlbumId == albumItemChange.SmartAlbumId);
            }

            albumItemChange.IdAndPathPreview.Clear();

            if (tempAlbumItemElement != null)
            {
                List<int> idItemMedia;
                List<int> tagsItemTemp;
                {
                    List<SearchItemElement> includedAndCollections = new List<SearchItemElement>();
                    List<SearchItemElement> includedOrCollections = new List<SearchItemElement>();
                    List<SearchItemElement> excludedCollections = new List<SearchItemElement>();

                    // Entries are sorted by SearchItemOperation, and any other operation is
                    // ignored.
                    foreach (var item in tempAlbumItemElement.SearchCollection)
                    {
                        switch (item.SearchItemOperation)
                        {
                            case SearchOperation.IncludedCollection:
                                includedAndCollections.Add(item);
                                break;
                            case SearchOperation.IncludedOrCollection:
                                includedOrCollections.Add(item);
                                break;
                            case SearchOperation.ExcludedCollection:
                                excludedCollections.Add(item);

                                break;
                        }
                    }

                    idItemMedia = new List<int>();
                    // The AND set seeds the candidates. With no AND entries but some OR or
                    // excluded entries, every visible media id is the seed, so the OR filter or
                    // the exclusion can narrow it. With no entries at all, the list stays empty
                    // and no preview is picked.
                    if (includedAndCollections.Count > 0)
                    {
                        idItemMedia = GetMediaIdByTagId(includedAndCollections);
                    }
                    else if (includedOrCollections.Count > 0 || excludedCollections.Count > 0)
                    {
                        idItemMedia = GetAllMediaId();
                    }

                    // countClarify below counts every OR entry, including the ones
                    // GetMediaIdByTagId skips: non-tag objects, tag id 0 and tags not in
                    // TagItemElements. A skipped entry adds no ids toward that count.
                    tagsItemTemp = GetMediaIdByTagId(includedOrCollections);

                    List<int> ExcludedMediaCollection = GetMediaIdByTagId(excludedCollections);

                    // GetMediaIdByTagId appends one list per tag, so an id found under several AND
                    // tags repeats here. This dedup makes the AND entries act as a union of their
                    // tags, not an intersection.
                    idItemMedia = idItemMedia.GroupBy(a => a).Select(x => x.First()).ToList();

                    int countClarify = includedOrCollections.Count;
                    // Keeps only media ids that occur once for every OR entry. With two OR tags,
                    // an id held by both appears twice and stays, while an id held by one tag
                    // appears once and is dropped. If a tag lists the same media twice, the count
                    // is off, so ids within one tag are assumed to be distinct.
                    tagsItemTemp = tagsItemTemp.GroupBy(a => a).Where(i => i.Count() == countClarify)
                        .Select(x => x.First()).ToList();
                    ExcludedMediaCollection = ExcludedMediaCollection.GroupBy(a => a).Select(x => x.First()).ToList();

                    idItemMedia = idItemMedia.Concat(tagsItemTemp).ToList();

                    // From here on idItemMedia is distinct and so is tagsItemTemp, so an id
                    // counted twice is in both lists. For example, with {1,2,3} and {2,5} the
                    // result is {2}. Without OR entries, idItemMedia stays as it is; with OR
                    // entries that no media matches, it ends empty.
                    if (includedOrCollections.Count != 0)
                    {
                        idItemMedia =
                            idItemMedia.GroupBy(a => a)
                                .Where(zz => zz.Count() >= 2 )
                                .Select(x => x.Key)
                                .ToList();
                    }

                    // Example without AND entries: one OR tag holding {4,6} and an excluded tag
                    // holding {6}. The seed is all visible ids, the OR set is {4,6}, and the join
                    // keeps {4,6} if both are visible. The exclusion then leaves {4}.
                    if (ExcludedMediaCollection.Count != 0)
                    {
                        idItemMedia = idItemMedia.Where(itemMedia => !ExcludedMediaCollection.Contains(itemMedia)).ToList();
                    }
                }
                // ItemCount is the size of the full search result, not the number of previews
                // picked below.
                albumItemChange.ItemCount = idItemMedia.Count;

                int tempCounter = 0;
                do
                {
                    tempCounter++;
                    if (idItemMedia.Count > 0)
                    {
                        // ToList copies idItemMedia on each draw. Ids whose element is gone just
                        // use up a try.
                        MediaItemElement itemMedia = GetMediaItemElementByMediaId(this.PickRandom(idItemMedia.ToList()));

                        if (itemMedia != null)
                        {
                            KeyValuePair<int, string> value = new KeyValuePair<int, string>(itemMedia.MediaId, itemMedia.MediaPath);

                            if (File.Exists(value.Value) && !albumItemChange.IdAndPathPreview.ContainsKey(value.Key))
                            {
                                albumItemChange.IdAndPathPreview.Add(value.Key, value.Value);

                            }
                        }

                    }
                    else
                    {
                        break;
                    }

                } while ((tempCounter != 100) && (albumItemChange.IdAndPathPreview.Count < countPreview));
            }

            return albumItemChange;
        }

        /// <summary>
        /// Finds or creates a category element by id. No client notice is sent.
        /// </summary>
        public CategoryItemElement AddCategoryItemElements(Category category)
        {
            lock (CategoryItemElements)
            {
                CategoryItemElement categoryItemElement =
                    CategoryItemElements.FirstOrDefault(item => item.CategoryId == category.Id);

                if (categoryItemElement != null)
                {
                    return categoryItemElement;
                }

                CategoryItemElement tempCategoryItemElement = new CategoryItemElement(category);
                CategoryItemElements.Add(tempCategoryItemElement);

                // Regenerates CategoryGuid whenever a category or a new tag is added, so anyone
                // comparing the Guid can tell the set changed.
                CategoryGuid = Guid.NewGuid();

                return tempCategoryItemElement;
            }
        }

        /// <summary>
        /// Finds or creates a tag element, links it to each listed category through ZZEvent, and
        /// adds a top album entry for search and person tags. Because TagItemElements is held while
        /// AddAlbumByTagTopItemElements locks AlbumTopItemElements, TagItemElements comes first in
        /// the lock order.
        /// </summary>
        public TagItemElement AddTagItemElements(TagCategoryBundle tag)
        {
            lock (TagItemElements)
            {
                TagItemElement tagItemElement = TagItemElements.FirstOrDefault(item => item.TagId == tag.Tag.Id);

                if (tagItemElement != null)
                {
                    // For a known tag, the category links are sent again and CategoryGuid stays
                    // unchanged.
                    foreach (int t in tag.CategoryIds)
                    {
                        ZZEvent.Instance.FromTagToCategory(t, tagItemElement, TagWorkState.AddTagItemElementToCategory);
                    }
                    return tagItemElement;
                }

                TagItemElement tempTagItemElement = new TagItemElement(tag.Tag);
                TagItemElements.Add(tempTagItemElement);
                CategoryGuid = Guid.NewGuid();

                foreach (int t in tag.CategoryIds)
                {
                    ZZEvent.Instance.FromTagToCategory(t, tempTagItemElement, TagWorkState.AddTagItemElementToCategory);
                }

                if (tempTagItemElement.TagItemItem != null)
                {
                    switch (tempTagItemElement.TagItemItem.Destination)
                    {
                        // Search and person tags also get a top album entry.
                        case (int)DestinationType.Search:
                        case (int)DestinationType.Person:
                            AddAlbumByTagTopItemElements(tempTagItemElement);
                            break;
                    }
                }

                return tempTagItemElement;
            }

        }

        /// <summary>
        /// Links a known tag to a category in memory through ZZEvent, and writes the TagToCategory
        /// row on the calling thread while TagItemElements is locked. An unknown tag id returns
        /// null and nothing is written.
        /// </summary>
        public TagItemElement AddTagItemElementToCatery(int tagId, int categoryId)
        {
            lock (TagItemElements)
            {
                TagItemElement tagItemElement = TagItemElements.FirstOrDefault(item => item.TagId == tagId);

                if (tagItemElement != null)
                {
                    ZZEvent.Instance.FromTagToCategory(categoryId, tagItemElement,
                        TagWorkState.AddTagItemElementToCategory);
                    _entityService.AddTagToCategory(new TagToCategory { TagId = tagId, CategoryId = categoryId });
                    return tagItemElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the TagIds of tags whose TagWithFace is not empty. After a logged exception, it
        /// returns an empty list.
        /// </summary>
        public List<int> GetAllPersonIdTagItemElement()
        {
            List<int> tagId = new List<int>();

            try
            {
                lock (TagItemElements)
                {
                    // Only the tags with faces are persons.
                    tagId = TagItemElements.Where(item => item.TagWithFace.Count > 0).Select(person => person.TagId).ToList();
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetAllPersonIdTagItemElement);
            }
            return tagId;
        }

        /// <summary>
        /// Deletes a tag element entirely: Delete() runs on it before it leaves the list.
        /// TagItemElementRefresh runs after the lock is released, so the tag lock is not held while
        /// categories are locked. Returns whether the tag was found.
        /// </summary>
        public bool DeleteTagItemElement(int tagId)
        {
            bool tempValue = false;

            lock (TagItemElements)
            {
                TagItemElement tagItemElement =
                    TagItemElements.FirstOrDefault(item => item.TagId == tagId);

                if (tagItemElement != null)
                {
                    tagItemElement.Delete();
                    TagItemElements.Remove(tagItemElement);
                    tempValue = true;
                }
            }

            // Every category's tag list is sent again, even when no tag was removed.
            TagItemElementRefresh();

            if (tempValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether the tag was found, not whether it was linked to that category.
        /// </summary>
        public bool DeleteTagItemElement(int tagId, int categoryId)
        {
            bool tempValue = false;

            lock (TagItemElements)
            {
                TagItemElement tagItemElement =
                    TagItemElements.FirstOrDefault(item => item.TagId == tagId);

                if (tagItemElement != null)
                {
                    // Only the link to one category is removed. The tag stays in TagItemElements.
                    tagItemElement.Delete(categoryId);

                    tempValue = true;
                }
            }

            TagItemElementRefresh();

            if (tempValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends each category's tag list to ZZEvent with a fresh Guid. It locks
        /// CategoryItemElements and then each category's CategoryWithTag, and raises the event
        /// while both are held.
        /// </summary>
        public void TagItemElementRefresh()
        {
            lock (CategoryItemElements)
            {
                foreach (CategoryItemElement category in CategoryItemElements)
                {
                    lock (category.CategoryWithTag)
                    {
                        ZZEvent.Instance.SendTagItemElementCollection(Guid.NewGuid(), category.CategoryId, category.CategoryWithTag);
                    }
                }
            }
        }

        /// <summary>
        /// Collects tag ids from every visible media in the given albums and passes them, with the
        /// media count, to RefreshTagBundleByMediaItem. tagL holds one entry per media per tag, so
        /// a tag on three media appears three times. Exceptions are logged.
        /// </summary>
        public void RefreshTagBundleByAlbum(List<int> albumIds)
        {
            List<int> tagL = new List<int>();
            int countMedia = 0;
            int number;
            try
            {
                number = GetChangeMediaAlbumTag();

                // Each call bumps the counter and keeps its own number. The compare is done right
                // after the bump, so a call that races another one skips its work.
                if (number == _changeMediaAlbumTag)
                {
                    // refreshMediaAlbumTagLock keeps two gatherings from interleaving. tagL and
                    // countMedia are local to each call.
                    lock (refreshMediaAlbumTagLock)
                    {
                        foreach (var albumId in albumIds)
                        {
                            List<MediaItemElement> mediaItemElements = new List<MediaItemElement>();

                            // countMedia adds every visible media of each album. An album id
                            // listed twice counts its media twice and repeats their tags.
                            lock (MediasItemElements)
                            {
                                mediaItemElements = MediasItemElements.Where(item => item.AlbumId == albumId && !item.IsHide).ToList();

                                countMedia += mediaItemElements.Count;
                                foreach (var item in mediaItemElements)
                                {
                                    lock (item.MediaWithTags)
                                    {
                                        tagL.AddRange(item.MediaWithTags);
                                    }
                                }
                            }
                        }
                    }
                    // Called outside refreshMediaAlbumTagLock, while the media version calls it
                    // inside. Both still take refreshTagLock.
                    RefreshTagBundleByMediaItem(tagL, countMedia);

                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.RefreshTagBundleByAlbum);
            }
        }

        /// <summary>
        /// Same as the album version but for explicit media ids, and hidden media are not filtered
        /// out. Here the state refresh runs inside refreshMediaAlbumTagLock, so that lock is taken
        /// before refreshTagLock.
        /// </summary>
        public void RefreshTagBundleByMedia(List<int> mediaIds)
        {
            List<int> tagL = new List<int>();
            int countMedia = 0;
            int number;
            try
            {
                number = GetChangeMediaAlbumTag();

                if (number == _changeMediaAlbumTag)
                {
                    lock (refreshMediaAlbumTagLock)
                    {
                        foreach (var mediaId in mediaIds)
                        {
                            List<MediaItemElement> mediaItemElements = new List<MediaItemElement>();

                            lock (MediasItemElements)
                            {
                                mediaItemElements =
                                    MediasItemElements.Where(item => item.MediaId == mediaId).ToList();

                                // Each id adds the number of elements found for it. An id with no
                                // element adds nothing, so countMedia reflects only known media.
                                countMedia += mediaItemElements.Count;
                                foreach (var item in mediaItemElements)
                                {
                                    lock (item.MediaWithTags)
                                    {
                                        tagL.AddRange(item.MediaWithTags);
                                    }
                                }
                            }
                        }
                        RefreshTagBundleByMediaItem(tagL, countMedia);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.RefreshTagBundleByAlbum);
            }
        }

        /// <summary>
        /// Queues one job on TagPool that links or unlinks a tag for each media id. In each step
        /// the in-memory link changes through ZZEvent at once, while the database row change is
        /// queued on _workDB, so the two can be briefly out of step. An unknown tag id ends the job
        /// with no effect.
        /// </summary>
        public void TagingMedia(int tagId, List<int> mediaIds, TagWorkState tagWorkState)
        {
            // The method returns as soon as the job is queued, and the empty callback ignores its
            // completion.
            TagPool.QueueUserTask(new UserTask(() =>
            {
                TagItemElement tempTag = null;
                lock (TagItemElements)
                {
                    tempTag = TagItemElements.FirstOrDefault(item => item.TagId == tagId);
                }

                if (tempTag == null)
                {
                    return;
                }

                foreach (int mediaId in mediaIds)
                {
                    // save in db
                    if (tempTag != null)
                    {
                        switch (tagWorkState)
                        {
                            // AddTagItemElementWithTagItemItem and any state other than add or
                            // delete skip the media. Only DeleteEntityTagItemElement falls through
                            // to the delete code after the switch.
                            case TagWorkState.AddTagItemElementWithTagItemItem:

                                continue;
                            case TagWorkState.AddEntityTagItemElement:

                                ZZEvent.Instance.FromTagToMedia(tagId, mediaId, TagWorkState.AddEntityTagItemElement);

                                UserTask taskAddDB = new UserTask(() =>
                                {
                                    _entityService.AddMediaToTagBy(mediaId, tagId);
                                });

                                _workDB.QueueUserTask(taskAddDB, ts => { });

                                // A geo tag with coordinates also writes its latitude and
                                // longitude to the media.
                                if (tempTag.TagItemItem != null && (tempTag.TagItemItem.Destination == (int)DestinationType.Map || tempTag.TagItemItem.Destination == (int)DestinationType.PersonMap) && tempTag.TagItemItem.Latitude != null && tempTag.TagItemItem.Longitude != null)
                                {
                                    // The nullable coordinates are cast to double only after both
                                    // null checks in the condition above.
                                    ZZEvent.Instance.WriteGeoToMedia(mediaId, (double)tempTag.TagItemItem.Latitude, (double)tempTag.TagItemItem.Longitude);
                                }

                                continue;
                            case TagWorkState.DeleteEntityTagItemElement:
                                break;
                            default:
                                continue;
                        }

                        //delete from db

                        ZZEvent.Instance.FromTagToMedia(tagId, mediaId, TagWorkState.DeleteEntityTagItemElement);

                        UserTask taskDeleteDB = new UserTask(() =>
                        {
                            _entityService.DeleteMediaToTagById(mediaId, tagId);
                        });

                        _workDB.QueueUserTask(taskDeleteDB, ts => { });
                    }
                }

                // After a geo tag is added, other geo tags are removed from the same media, so
                // each media keeps at most one place tag.
                if (tagWorkState == TagWorkState.AddEntityTagItemElement)
                {
                    if (tempTag.TagItemItem != null && (tempTag.TagItemItem.Destination == (int)DestinationType.Map || tempTag.TagItemItem.Destination == (int)DestinationType.PersonMap) && tempTag.TagItemItem.Latitude != null && tempTag.TagItemItem.Longitude != null)
                    {
                        // GeoTagClean keeps tagId and removes only the media's other tags for
                        // which CheckGeoTag is true.
                        GeoTagClean(mediaIds, tagId);
                    }
                }
            }), ts => { });
        }

        /// <summary>
        /// Works like TagingMedia, but inside the TagPool job it first expands the album ids into
        /// the MediaIds of their visible media. The tag is looked up after that, and when it is
        /// unknown each media is skipped instead of the job ending.
        /// </summary>
        public void TagingAlbum(int tagId, List<int> albumIds, TagWorkState tagWorkState)
        {
            TagPool.QueueUserTask(new UserTask(() =>
            {
                List<int> mediaIds = new List<int>();

                foreach (int albumId in albumIds)
                {
                    lock (MediasItemElements)
                    {
                        // An album id listed twice adds its media twice, so each of them is then
                        // processed twice.
                        mediaIds.AddRange(MediasItemElements.Where(item => item.AlbumId == albumId && !item.IsHide).Select(media => media.MediaId).ToList());
                    }
                }

                TagItemElement tempTag = null;

                lock (TagItemElements)
                {
                    tempTag = TagItemElements.FirstOrDefault(item => item.TagId == tagId);
                }

                foreach (int mediaId in mediaIds)
                {
                    // save in db
                    if (tempTag != null)
                    {
                        switch (tagWorkState)
                        {
                            case TagWorkState.AddTagItemElementWithTagItemItem:

                                continue;
                            case TagWorkState.AddEntityTagItemElement:

                                ZZEvent.Instance.FromTagToMedia(tagId, mediaId, TagWorkState.AddEntityTagItemElement);

                                UserTask taskAddDB = new UserTask(() =>
                                {
                                    _entityService.AddMediaToTagBy(mediaId, tagId);
                                });

                                _workDB.QueueUserTask(taskAddDB, ts => { });

                                if (tempTag.TagItemItem != null && (tempTag.TagItemItem.Destination == (int)DestinationType.Map || tempTag.TagItemItem.Destination == (int)DestinationType.PersonMap) && tempTag.TagItemItem.Latitude != null && tempTag.TagItemItem.Longitude != null)
                                {
                                    ZZEvent.Instance.WriteGeoToMedia(mediaId, (double)tempTag.TagItemItem.Latitude, (double)tempTag.TagItemItem.Longitude);
                                }

                                continue;
                            case TagWorkState.DeleteEntityTagItemElement:
                                break;
                            default:
                                continue;
                        }

                        //delete from db

                        ZZEvent.Instance.FromTagToMedia(tagId, mediaId, TagWorkState.DeleteEntityTagItemElement);

                        UserTask taskDeleteDB = new UserTask(() =>
                        {
                            _entityService.DeleteMediaToTagById(mediaId, tagId);
                        });

                        _workDB.QueueUserTask(taskDeleteDB, ts => { });
                    }
                }

                // Unlike TagingMedia, this needs no coordinates here. If the tag was not found,
                // tempTag is null and no place is cleaned.
                if (tagWorkState == TagWorkState.AddEntityTagItemElement)
                {
                    if (tempTag != null && tempTag.TagItemItem != null && (tempTag.TagItemItem.Destination == (int)DestinationType.Map || tempTag.TagItemItem.Destination == (int)DestinationType.PersonMap))
                    {
                        GeoTagClean(mediaIds, tagId);
                    }
                }
            }), ts => { });
        }
        #endregion

        #region Tags

        /// <summary>
        /// Returns the media ids of each tag entry one after another, keeping repeats across tags;
        /// the OR logic in GetAlbumPreviewForSmartAlbum counts those repeats. The tag is looked up
        /// under TagItemElements, and GetMediaId runs after that lock is released.
        /// </summary>
        public List<int> GetMediaIdByTagId(List<SearchItemElement> searchItemElements)
        {
            List<int> idMedia = new List<int>();
            foreach (var item in searchItemElements)
            {
                // Skips entries that are not tags, and tag id 0.
                if (item.SearchItemObject != SearchObject.TagObject || item.TagId == 0)
                {
                    continue;
                }
                TagItemElement tagItemElement;
                lock (TagItemElements)
                {
                    tagItemElement = TagItemElements.FirstOrDefault(it => it.TagId == item.TagId);
                }
                if (tagItemElement != null)
                {
                    idMedia.AddRange(tagItemElement.GetMediaId());
                }
            }

            return idMedia;
        }

        /// <summary>
        /// Returns the MediaIds of all visible media. GetAlbumPreviewForSmartAlbum uses them as the
        /// starting set when a smart album has no AND entries.
        /// </summary>
        public List<int> GetAllMediaId()
        {
            List<int> idMedia = new List<int>();

            lock (MediasItemElements)
            {
                idMedia = MediasItemElements.Where(item => !item.IsHide).Select(m => m.MediaId).ToList();
            } return idMedia;
        }

        public TagItemElement GetTagItemElementByTagId(int tagId)
        {
            lock (TagItemElements)
            {
                return TagItemElements.FirstOrDefault(item => item.TagId == tagId);
            }
        }

        /// <summary>
        /// The first tag whose Name matches wins. Null or empty input returns null without taking
        /// the lock.
        /// </summary>
        public TagItemElement GetTagItemElementByTagItemElement(string nameTagItemElement)
        {
            if (!string.IsNullOrEmpty(nameTagItemElement))
            {
                lock (TagItemElements)
                {
                    // The name match ignores case. It uses ToLower with the current culture, and a
                    // tag with a null Name throws.
                    return TagItemElements.FirstOrDefault(item => item.Name.ToLower() == nameTagItemElement.ToLower());
                }
            }
            else
            {
                return null;
            }
        }

        public TagItemElement GetTagItemElementByTagItemItemName(string nameTagItemElement)
        {
            if (!string.IsNullOrEmpty(nameTagItemElement))
            {
                lock (TagItemElements)
                {
                    // Tags without a TagItemItem are filtered out first, so the name compare does
                    // not dereference a null TagItemItem.
                    var value = TagItemElements.Where(tag => tag.TagItemItem != null).ToList();
                    return value.FirstOrDefault(item => item.TagItemItem.Name.ToLower() == nameTagItemElement.ToLower());
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// For each media, unlinks every other Map or PersonMap tag, in memory through ZZEvent and
        /// in the database through a queued delete. Media ids with no element are skipped. The
        /// TagPool jobs call it after a geo tag is added.
        /// </summary>
        public void GeoTagClean(List<int> mediaIds, int tagId)
        {
            foreach (int mediaId in mediaIds)
            {
                MediaItemElement mediaItemElement = GetMediaItemElementByMediaId(mediaId);
                if (mediaItemElement != null)
                {
                    // The tags are copied first because the delete events below may change the
                    // media's own collection while it is being read.
                    List<int> mediaTags = new List<int>(mediaItemElement.GetTagsCollection());
                    foreach (int mediaTagId in mediaTags)
                    {
                        if (mediaTagId != tagId)
                        {

                            if (CheckGeoTag(mediaTagId))
                            {
                                // The in-memory unlink happens at once, while the matching
                                // database delete waits on _workDB.
                                ZZEvent.Instance.FromTagToMedia(mediaTagId, mediaId, TagWorkState.DeleteEntityTagItemElement);

                                UserTask taskDeleteDB = new UserTask(() =>
                                {
                                    _entityService.DeleteMediaToTagById(mediaId, mediaTagId);
                                });

                                _workDB.QueueUserTask(taskDeleteDB, ts => { });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only for a known tag whose TagItemItem has a Map or PersonMap destination.
        /// Unknown tags and tags without a TagItemItem give false.
        /// </summary>
        public bool CheckGeoTag(int tagId)
        {
            TagItemElement tagItemElement;
            lock (TagItemElements)
            {
                tagItemElement = TagItemElements.FirstOrDefault(item => item.TagId == tagId);
            }
            if (tagItemElement != null && tagItemElement.TagItemItem != null)
            {
                if (tagItemElement.TagItemItem.Destination == (int)DestinationType.Map || tagItemElement.TagItemItem.Destination == (int)DestinationType.PersonMap)
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        #endregion

        #region Faces

        /// <summary>
        /// Finds or creates a face element by Id. No notice is sent, and the hidden state is not
        /// checked.
        /// </summary>
        public FaceItemElement AddFaceItemElements(Face face)
        {
            lock (FaceItemElements)
            {
                FaceItemElement faceItemElement = FaceItemElements.FirstOrDefault(item => item.FaceId == face.Id);

                if (faceItemElement != null)
                {
                    return faceItemElement;
                }

                FaceItemElement tempFaceItemElement = new FaceItemElement(face);
                FaceItemElements.Add(tempFaceItemElement);

                return tempFaceItemElement;
            }
        }

        public FaceItemElement GetFaceItemElementByFaceId(int faceId)
        {
            lock (FaceItemElements)
            {
                return FaceItemElements.FirstOrDefault(item => item.FaceId == faceId);
            }
        }

        /// <summary>
        /// Returns the visible faces linked to a tag. An unknown tag or a logged exception gives an
        /// empty list.
        /// </summary>
        public List<FaceItemElement> GetFaceItemElementsByTagId(int tagId)
        {
            List<FaceItemElement> faceItemElements = new List<FaceItemElement>();
            try
            {
                TagItemElement tempTagItemElements;
                lock (TagItemElements)
                {
                    tempTagItemElements = TagItemElements.FirstOrDefault(item => item.TagId == tagId);
                }
                if (tempTagItemElements != null)
                {
                    List<int> idFaceItem = tempTagItemElements.GetFaceId();

                    faceItemElements = AddFaceItemElementsByFaceId(idFaceItem);
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetFaceItemElementsByTagId);
            }

            return faceItemElements;
        }

        /// <summary>
        /// Maps face ids to their FaceIdString values. Ids not in FaceItemElements are left out.
        /// </summary>
        public List<string> GetFaceIdByFaceIds(List<int> faceIds)
        {
            List<string> idFace = new List<string>();
            try
            {
                lock (FaceItemElements)
                {
                    idFace = FaceItemElements.Where(item => faceIds.Contains(item.FaceId)).Select(face => face.FaceIdString).ToList();
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetFaceIdByFaceIds);
            }

            return idFace;
        }

        /// <summary>
        /// Collects the face ids of visible media in the given albums and sends the unrecognized
        /// faces to the client through RefreshFaceBundleByMediaItem. The gathering runs under
        /// refreshMediaAlbumTagLock.
        /// </summary>
        public void RefreshFaceBundleByAlbum(Guid idTransaction, List<int> albumIds)
        {
            List<int> tagL = new List<int>();

            int number;

            try
            {
                number = GetChangeFaceFirst();

                if (number == _changeFaceFirst)
                {
                    lock (refreshMediaAlbumTagLock)
                    {
                        foreach (var item in albumIds)
                        {
                            // Stops gathering once a newer face refresh has started. The return
                            // skips the send completely.
                            if (number == _changeFaceFirst)
                            {
                                List<MediaItemElement> mediaItemElements;

                                lock (MediasItemElements)
                                {
                                    mediaItemElements = MediasItemElements.Where(mm => mm.AlbumId == item && !mm.IsHide).ToList();

                                    foreach (var media in mediaItemElements)
                                    {
                                        lock (media.MediaWithFaces)
                                        {
                                            tagL.AddRange(media.MediaWithFaces);
                                        }
                                    }
                                }
                            }
                            else { return; }

                        }
                    }

                    // Sent after refreshMediaAlbumTagLock is released. The callee bumps
                    // _changeFace and takes refreshTagLock.
                    RefreshFaceBundleByMediaItem(idTransaction, tagL);
                }
            }

            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.RefreshTagBundleByAlbum);
            }
        }

        /// <summary>
        /// Same as the album version, except that the ids are media ids, hidden media are included,
        /// and the send runs while refreshMediaAlbumTagLock is still held.
        /// </summary>
        public void RefreshFaceBundleByMedia(Guid idTransaction, List<int> mediaIds)
        {
            int number = GetChangeFaceFirst();

            List<int> tagL = new List<int>();

            try
            {
                if (number == _changeFaceFirst)
                {
                    lock (refreshMediaAlbumTagLock)
                    {
                        foreach (var item in mediaIds)
                        {
                            if (number == _changeFaceFirst)
                            {
                                List<MediaItemElement> mediaItemElements;

                                lock (MediasItemElements)
                                {
                                    mediaItemElements = MediasItemElements.Where(mm => mm.MediaId == item).ToList();

                                    foreach (var media in mediaItemElements)
                                    {
                                        lock (media.MediaWithFaces)
                                        {
                                            tagL.AddRange(media.MediaWithFaces);
                                        }
                                    }
                                }
                            }
                            else { return; }

                        }
                        RefreshFaceBundleByMediaItem(idTransaction, tagL);
                    }

                }
            }

            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.RefreshTagBundleByAlbum);
            }
        }

        /// <summary>
        /// Bumps _changeFace and builds a face list for the client according to the mode. Last mode
        /// starts from the given faces; random mode uses them only to avoid repeats. Any other
        /// state does nothing beyond the bump.
        /// </summary>
        public void RefreshFaceItemElement(Guid idTransaction, List<int> curentfaceId, int needFace, FaceRefreshState faceRefreshState)
        {
            // Bumping the face counter here makes any running face refresh stale, so the newest
            // request wins.
            int number = GetChangeFace();

            switch (faceRefreshState)
            {
                // Last mode keeps the given faces first and then fills up at random. Random mode
                // only avoids them.
                case FaceRefreshState.FaceRefreshLastFaceItemElement:
                    RefreshFaceBundleByMediaItem(
                            idTransaction,
                            RefreshFaceItemElementAllLast(curentfaceId, needFace, number), number);
                    break;
                case FaceRefreshState.FaceRefreshRandomFaceItemElement:
                    RefreshFaceBundleByMediaItem(
                            idTransaction,
                            RefreshFaceItemElementAllRandom(curentfaceId, needFace, number), number);
                    break;
            }
        }


        /// <summary>
        /// Returns the visible media linked to a person tag. An unknown tag gives an empty list.
        /// </summary>
        public List<MediaItemElement> GetMediaItemElementCollectionByPerson(Guid idTransaction, int personId)
        {
            var personItemElement = GetTagItemElementByTagId(personId);

            if (personItemElement != null)
            {
                return GetMediaItemElementsByMediaIds(personItemElement.TagWithMedia);
            }
            return new List<MediaItemElement>();
        }

        /// <summary>
        /// Returns the visible faces the tag holds as hypotheses, and through the out parameter the
        /// tag's dictionary of face id to double. When the tag is unknown or an exception is logged
        /// first, the out value is a new empty dictionary.
        /// </summary>
        public List<FaceItemElement> GetHypothesisFaceItemElementsByTagId(Guid idTransaction, int personId, out Dictionary<int, double> faceItemHypothesis)
        {
            List<FaceItemElement> faceItemElements = new List<FaceItemElement>();
            faceItemHypothesis = new Dictionary<int, double>();

            try
            {
                TagItemElement tempTagItemElements;
                lock (TagItemElements)
                {
                    tempTagItemElements = TagItemElements.FirstOrDefault(item => item.TagId == personId);
                }
                if (tempTagItemElements != null)
                {
                    // This is the tag's own dictionary, not a copy, so the caller shares it.
                    faceItemHypothesis = tempTagItemElements.TagWithHypothesisFace;

                    List<int> idFaceItem = tempTagItemElements.GetHypothesisFaceId();

                    faceItemElements = AddFaceItemElementsByFaceId(idFaceItem);
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.GetFaceItemElementsByTagId);
            }

            return faceItemElements;
        }

        /// <summary>
        /// Returns the one media that holds the face, as a list. An unknown face, or a hidden
        /// media, gives an empty list.
        /// </summary>
        public List<MediaItemElement> GetMediaItemElementCollectionByFace(Guid idTransaction, int faceId)
        {
            var personItemElement = GetFaceItemElementByFaceId(faceId);

            if (personItemElement != null)
            {
                List<int> faceIds = new List<int>();
                {
                    // The list holds the face's media id, not a face id, so the result is the
                    // photo that contains this face.
                    faceIds.Add(personItemElement.MediaId);
                }

                return GetMediaItemElementsByMediaIds(faceIds);
            }
            return new List<MediaItemElement>();
        }

        /// <summary>
        /// Returns the visible faces whose FaceId is in the list, in FaceItemElements order.
        /// FaceItemElements itself is not changed.
        /// </summary>
        public List<FaceItemElement> AddFaceItemElementsByFaceId(List<int> curentfaceId)
        {
            List<FaceItemElement> items = new List<FaceItemElement>();

            try
            {
                lock (FaceItemElements)
                {
                    // Hidden faces are left out. Ids that are not found are silently skipped.
                    items = FaceItemElements.Where(item => curentfaceId.Contains(item.FaceId) && !item.IsHide).ToList();
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.AddFaceItemElementsByFaceId);
            }
            return items;
        }

        /// <summary>
        /// Same lookup, keyed by FaceIdString instead of FaceId.
        /// </summary>
        public List<FaceItemElement> AddFaceItemElementsByFaceId(List<string> curentfaceId)
        {
            List<FaceItemElement> items = new List<FaceItemElement>();

            try
            {
                lock (FaceItemElements)
                {
                    items =
                        FaceItemElements.Where(item => curentfaceId.Contains(item.FaceIdString) && !item.IsHide)
                            .ToList();
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.AddFaceItemElementsByFaceId);
            }
            return items;
        }

        /// <summary>
        /// Gathers visible faces from every tag other than personId that has faces. Each call to
        /// AddFaceItemElementsByFaceId takes the face lock on its own, outside the tag lock.
        /// </summary>
        public List<FaceItemElement> AddFaceItemElementsByOtherTagId(int personId)
        {
            List<FaceItemElement> items = new List<FaceItemElement>();

            try
            {
                List<TagItemElement> otherTagItemElements;
                lock (TagItemElements)
                {
                    otherTagItemElements = TagItemElements.Where(item => item.TagId != personId).ToList();
                }

                if (otherTagItemElements.Count > 0)
                {
                    foreach (TagItemElement item in otherTagItemElements)
                    {
                        // Faces from every tag except personId are gathered. A face linked to
                        // several such tags shows up more than once.
                        if (item.TagWithFace.Count > 0)
                        {
                            List<int> idItem = item.GetFaceId();

                            if (idItem.Count > 0)
                            {
                                items.AddRange(AddFaceItemElementsByFaceId(idItem));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.AddFaceItemElementsByFaceId);
            }
            return items;
        }

        #endregion

        /// <summary>
        /// Queues a database task on _workDB. Callers such as DeleteSmartAlbumItemElements pass an
        /// empty callback.
        /// </summary>
        public void AddToDB(UserTask task, System.Action<TaskStatus> callback)
        {
            _workDB.QueueUserTask(task, callback);
        }

        /// <summary>
        /// Next(n) returns 0 to n-1, so every index is equally likely. With 5 items, the pick is
        /// one of indexes 0 through 4.
        /// </summary>
        private T PickRandom<T>(IList<T> list)
        {
            // Throws if the list is empty, so every caller checks Count > 0 first.
            return list[_random.Next(list.Count)];
        }

        private void MediaItemElementsCountSync(Object state)
        {
            // The timer fires 10 seconds after construction and then every 30 seconds. It
            // recomputes the count from the list, which corrects any drift from the ++ increments
            // done in the add methods.
            if (IsStartSyncData)
            {
                lock (MediasItemElements)
                {
                    // The count and the notice are both produced under the media lock, so no media
                    // add can slip in between them.
                    MediaItemElementsCount = MediasItemElements.Where(item => !item.IsHide).Count();
                    _notificationZzToolsCallback.SendMediaItemElementsCountToClient(MediaItemElementsCount, MediaTaskKeeper.Instance.TaskCount);
                }
            }
        }

        private int GetChangeMediaAlbumTag()
        {
            // The ++ on a volatile field is not atomic. Two calls at the same time may both get
            // the same number. The value is only used as a staleness marker, compared with
            // equality.
            return ++_changeMediaAlbumTag;
        }

        private int GetChangeFace()
        {
            return ++_changeFace;

        }

        private int GetChangeFaceFirst()
        {
            return ++_changeFaceFirst;

        }

        /// <summary>
        /// Turns the tag occurrences gathered from a selection into tag states for ZZEvent, under
        /// refreshTagLock. countMedia is the number of selected media and separates tags on all of
        /// them from tags on only some. Example: countMedia 3 with input [7,7,7,9] makes tag 7
        /// certainly active and tag 9 questionable.
        /// </summary>
        private void RefreshTagBundleByMediaItem(List<int> mediaItem, int countMedia)
        {
            try
            {
                lock (refreshTagLock)
                {
                    List<int> tagL = new List<int>();
                    // Takes a new generation number. If another refresh bumps the counter before
                    // the loop below finishes, this call still sends the reset, but not its own
                    // per-tag states.
                    int generation = GetChangeMediaAlbumTag();

                    if (countMedia > 0)
                    {
                        List<StateTagControl> stateTagControls = new List<StateTagControl>();
                        // Groups the input by tag id with a count per group. The foreach below
                        // evaluates the query once.
                        var duplicateKeys = mediaItem
                                                 .GroupBy(tag => tag)
                                                 .Select(grouping => new { grouping, Count = grouping.Count() })
                                                 .Select(a => new { a.grouping.Key, a.Count });

                        foreach (var duplicateKey in duplicateKeys)
                        {
                            tagL.Add(duplicateKey.Key);
                            // A tag found on every selected media (count == countMedia) is shown
                            // as certainly active. A tag found on only some of them is shown as
                            // questionable. This only holds if each media lists a tag at most
                            // once.
                            if (duplicateKey.Count == countMedia)
                            {
                                stateTagControls.Add(new StateTagControl(duplicateKey.Key, StateControls.СertainlyActive));
                            }
                            else
                            {
                                stateTagControls.Add(new StateTagControl(duplicateKey.Key,
                                    StateControls.QuestionableActive));
                            }
                        }

                        // First resets every tag gathered here to non-active, then sends per-tag
                        // states. The order matters: the reset must come before the states or it
                        // would clear them.
                        ZZEvent.Instance.SendTagState(Guid.NewGuid(),
                            new StateTagControl(-1, StateControls.СertainlyNonactive, false, tagL));
                        if (generation == _changeMediaAlbumTag)
                        {
                            foreach (StateTagControl statePerson in stateTagControls)
                            {
                                ZZEvent.Instance.SendTagState(Guid.NewGuid(), statePerson);
                            }

                        }

                    }
                    else
                    {
                        // No media were selected, so all tags are reset and no per-tag state
                        // follows.
                        ZZEvent.Instance.SendTagState(Guid.NewGuid(),
                            new StateTagControl(-1, StateControls.СertainlyNonactive, false));
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.RefreshTagBundleByAlbum);
            }
        }

        /// <summary>
        /// Compares Path entries from the start. Example: if the folder's entries are [A, B] and
        /// the media's are [A, B, C, D], two matches return true, while [A, X, D] breaks at the
        /// second entry and returns false. A folder with no entries never returns true, because its
        /// first index access throws, and the exception is logged and gives false.
        /// </summary>
        private bool CheckFolder(FolderItem curentItem, FolderItem maybe)
        {
            // One shared lock serializes every path compare done inside the filter in
            // GetAllMediaByPartPath.
            lock (_lockMediaPartPath)
            {
                try
                {
                    int count = 0;
                    // Walks the segments of the media path. It returns true once every segment of
                    // curentItem matched, so the media lies in that directory or below it. If
                    // maybe is shorter than curentItem, the loop ends and returns false. If
                    // curentItem is shorter, it returns early before any index goes past its end.
                    for (int i = 0; i < maybe.Path.Count; i++)
                    {
                        if (!curentItem.Path[i].Equals(maybe.Path[i]))
                        {
                            break;
                        }
                        else
                        {
                            count++;
                            if (curentItem.Path.Count == count)
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    EventLogs.WriteLog(ex, ELS.GetAllMediaByPartPath);
                }
                return false;
            }
        }

        /// <summary>
        /// Sends the client the visible, unrecognized faces among the given face ids, with repeats
        /// removed. It runs under refreshTagLock and bumps _changeFace, so it also ends any random
        /// face pick still running.
        /// </summary>
        private void RefreshFaceBundleByMediaItem(Guid idTransaction, List<int> faceItem)
        {
            try
            {
                lock (refreshTagLock)
                {
                    List<int> tagL = new List<int>();

                    int generation = GetChangeFace();

                    // Keeps the first of each repeated id, in first-seen order.
                    tagL = faceItem.GroupBy(a => a).Select(x => x.First()).ToList();

                    List<FaceItemElement> faceItemElements = new List<FaceItemElement>();

                    // The face generation is checked before the scan, before each face and before
                    // the send. A newer refresh makes this one return without calling the client.
                    if (generation == _changeFace)
                    {
                        foreach (var faceId in tagL)
                        {
                            if (generation == _changeFace)
                            {
                                FaceItemElement face;
                                // Each face id is looked up on its own under the face lock, so the
                                // list is scanned once per id.
                                lock (FaceItemElements)
                                {
                                    face = FaceItemElements.FirstOrDefault(item => item.FaceId == faceId && !item.IsHide);

                                    // Only faces not yet recognized are sent, since the client
                                    // shows the faces that still need naming.
                                    if (face != null &&
                                        face.IsRecognized == false && face.IsFace)
                                    {
                                        faceItemElements.Add(face);
                                    }
                                }
                            }
                            else { return; }
                        }
                        if (generation == _changeFace)
                        {
                            _notificationZzToolsCallback.FaceCollectionToClient(idTransaction, faceItemElements);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.RefreshTagBundleByAlbum);
            }
        }

        /// <summary>
        /// Sends a face list already chosen by RefreshFaceItemElement, under refreshTagLock, but
        /// only while its generation number is still current.
        /// </summary>
        private void RefreshFaceBundleByMediaItem(Guid idTransaction, List<FaceItemElement> faceItem, int numberTransaction)
        {
            try
            {
                // A random or last-face pick that was overtaken by a newer RefreshFaceItemElement
                // call is dropped here instead of being sent.
                if (numberTransaction == _changeFace)
                {
                    lock (refreshTagLock)
                    {
                        _notificationZzToolsCallback.FaceCollectionToClient(idTransaction, faceItem);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.RefreshTagBundleByAlbum);
            }
        }

        /// <summary>
        /// Starts from the given faces that exist and are visible, tops up with random person
        /// faces, and then with any random unrecognized faces if the list is still short of
        /// needFace.
        /// </summary>
        private List<FaceItemElement> RefreshFaceItemElementAllLast(List<int> curentfaceId, int needFace, int numberTransaction)
        {
            List<FaceItemElement> tempFaces = new List<FaceItemElement>();

            tempFaces.AddRange(RefreshFaceItemElementAllRandomOnlyFace(curentfaceId, true, needFace, numberTransaction));

            // The fallback runs only when this request is still current and the person-only pass
            // came up short.
            if ((numberTransaction == _changeFace) && (tempFaces.Count < needFace))
            {
                tempFaces = RefreshFaceItemElementAllRandomFace(tempFaces, needFace, numberTransaction);
            }

            return tempFaces;
        }

        /// <summary>
        /// Same as the method above, but the given faces are only excluded from the picks and are
        /// not part of the result.
        /// </summary>
        private List<FaceItemElement> RefreshFaceItemElementAllRandom(List<int> curentfaceId, int needFace, int numberTransaction)
        {
            List<FaceItemElement> tempFaces = new List<FaceItemElement>();

            tempFaces.AddRange(RefreshFaceItemElementAllRandomOnlyFace(curentfaceId, false, needFace, numberTransaction));

            if ((numberTransaction == _changeFace) && (tempFaces.Count < needFace))
            {
                tempFaces = RefreshFaceItemElementAllRandomFace(tempFaces, needFace, numberTransaction);
            }

            return tempFaces;
        }

        /// <summary>
        /// Builds the first pass of a face list. In random mode the excluded ids count toward
        /// needFace: with 3 given ids and a needFace of 10, at most 7 faces are picked here, and
        /// with 10 or more given ids, none are. In last mode, given faces at or above needFace are
        /// returned alone.
        /// </summary>
        private List<FaceItemElement> RefreshFaceItemElementAllRandomOnlyFace(List<int> curentfaceId, bool curentAdd, int needFace, int numberTransaction)
        {
            int counter = 0;

            List<FaceItemElement> tempFaces = new List<FaceItemElement>();

            List<int> faceId = new List<int>();

            // With curentAdd set, the given faces are kept and returned first, but only those
            // found and not hidden. Without it, their ids only exclude those faces from the random
            // pick.
            if (curentAdd)
            {
                // AddFaceItemElementsByFaceId takes the face lock here and releases it before the
                // loop below takes it again.
                tempFaces.AddRange(AddFaceItemElementsByFaceId(curentfaceId));
                faceId = tempFaces.Select(item => item.FaceId).ToList();
            }
            else
            {
                faceId.AddRange(curentfaceId);
            }

            if (faceId.Count < needFace)
            {
                lock (FaceItemElements)
                {
                    // Random sampling with replacement, capped at 100 + needFace tries. Fewer than
                    // needFace faces may come back when few of them match. For example, needFace
                    // 20 allows at most 120 draws.
                    do
                    {
                        // A newer RefreshFaceItemElement call ends the draws early, and the faces
                        // picked so far are still returned.
                        if (numberTransaction != _changeFace)
                        {
                            break;
                        }
                        counter++;
                        if (FaceItemElements.Count > 0)
                        {
                            FaceItemElement tempFace = this.PickRandom(FaceItemElements);
                            // This first pass takes only faces that are linked to a person. The
                            // fallback in RefreshFaceItemElementAllRandomFace drops the IsPerson
                            // check to fill what is left.
                            if (tempFace != null && tempFace.IsPerson && tempFace.IsFace && !tempFace.IsRecognized && !tempFace.IsHide && !faceId.Contains(tempFace.FaceId))
                            {
                                tempFaces.Add(tempFace);
                                faceId.Add(tempFace.FaceId);
                            }
                        }
                        else
                        {
                            break;
                        }
                    } while (faceId.Count < needFace && counter != (100 + needFace));
                }
            }

            return tempFaces;
        }

        /// <summary>
        /// Second pass: it copies the faces so far and keeps drawing from all faces without the
        /// IsPerson requirement. Its id set is built only from the faces passed in, so in random
        /// mode the ids the first pass excluded can be picked here.
        /// </summary>
        private List<FaceItemElement> RefreshFaceItemElementAllRandomFace(List<FaceItemElement> curentFaceItemElements, int needFace, int numberTransaction)
        {
            int counter = 0;

            List<FaceItemElement> tempFaces = new List<FaceItemElement>();
            tempFaces.AddRange(curentFaceItemElements);

            List<int> faceId = new List<int>();
            faceId = tempFaces.Select(item => item.FaceId).ToList();

            if (faceId.Count < needFace)
            {
                lock (FaceItemElements)
                {
                    do
                    {
                        counter++;
                        // The generation is checked again on every draw, so a newer request stops
                        // this loop early.
                        if ((numberTransaction != _changeFace) || (FaceItemElements.Count <= 0))
                        {
                            break;
                        }
                        FaceItemElement tempFace = this.PickRandom(FaceItemElements);
                        if (tempFace != null && tempFace.IsFace && !tempFace.IsRecognized && !tempFace.IsHide && !faceId.Contains(tempFace.FaceId))
                        {
                            tempFaces.Add(tempFace);
                            faceId.Add(tempFace.FaceId);
                        }

                    } while (faceId.Count < needFace && counter != (100 + needFace));
                }
            }
            return tempFaces;
        }
    }
}
