/*
 * Central registry of the in-memory media, tag, face, category and album elements, keyed by id,
 * which also keeps their cross-links in step. Elements call Register from their constructors and
 * Unregister when removed; link methods look both sides up and edit their lists through Change, so
 * each pair is updated together and a missing side is skipped. Link changes and counts are pushed
 * to the client through NotificationZzToolsCallback when it is set, and work belonging elsewhere,
 * such as writing geodata or recognizing media, is raised as events for other parts to handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Applications.Common
{
    public class RefreshMediapersonCollection_EventArgs : EventArgs
    {
        public Guid IdTransaction { get; set; }

        public int TagId { get; set; }
    }

    public class AddSomeTag_EventArgs : EventArgs
    {
        public string Name { get; set; }

        public TagTypeState TagTypeState { get; set; }
    }

    public class WriteGeoToMediaByPath_EventArgs : EventArgs
    {
        public int MediaId { get; set; }

        public string MediaPath { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public class SendToRecognizeMedia_EventArgs : EventArgs
    {
        public int MediaId { get; set; }

        public string MediaPath { get; set; }
    }

    /// <summary>
    /// The hub that keeps the in-memory elements linked to each other: every element registers
    /// itself here when it is created and leaves when it is disposed or deleted. Links that change
    /// are forwarded to the client through NotificationZzToolsCallback; requests that belong to
    /// another part are raised as events.
    /// </summary>
    public class ZZEvent
    {
        /// <summary>
        /// One hub per process, built on first use of Instance.
        /// </summary>
        private static readonly Lazy<ZZEvent> _instance = new Lazy<ZZEvent>(() => new ZZEvent());
        /// <summary>
        /// Guards all six dictionaries. In the shown code this lock is always taken before a list's
        /// own lock, as in Change and the hypothesis update; taking them in the other order
        /// elsewhere could deadlock.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Dictionary<int, MediaItemElement> _medias = new Dictionary<int, MediaItemElement>();
        private readonly Dictionary<int, TagItemElement> _tags = new Dictionary<int, TagItemElement>();
        private readonly Dictionary<int, FaceItemElement> _faces = new Dictionary<int, FaceItemElement>();
        private readonly Dictionary<int, CategoryItemElement> _categories = new Dictionary<int, CategoryItemElement>();
        private readonly Dictionary<int, AlbumItemElement> _albums = new Dictionary<int, AlbumItemElement>();
        /// <summary>
        /// The top albums keyed by smart album type; SyncMediasToAlbum looks up the Folders one.
        /// </summary>
        private readonly Dictionary<SmartAlbumType, AlbumItemElement> _topAlbums = new Dictionary<SmartAlbumType, AlbumItemElement>();

        public static ZZEvent Instance
        {
            get { return _instance.Value; }
        }

        /// <summary>
        /// Optional: every notification is skipped while it is null.
        /// </summary>
        public INotificationZZToolsService NotificationZzToolsCallback { get; set; }

        public event EventHandler<RefreshMediapersonCollection_EventArgs> RefreshMediapersonCollection_Event;

        public event EventHandler<AddSomeTag_EventArgs> AddSomeTag_Event;

        public event EventHandler<WriteGeoToMediaByPath_EventArgs> WriteGeoToMediaByPath_Event;

        public event EventHandler<SendToRecognizeMedia_EventArgs> SendToRecognizeMedia_Event;

        public void AddSomeTag(string name, TagTypeState tagTypeState)
        {
            // Copied to a local, so a handler removed on another thread between the check and the
            // call is not invoked as null.
            EventHandler<AddSomeTag_EventArgs> handler = AddSomeTag_Event;
            if (handler != null)
            {
                handler(this, new AddSomeTag_EventArgs { Name = name, TagTypeState = tagTypeState });
            }
        }

        public void RefreshMediapersonCollection(Guid idTransaction, int tagId)
        {
            EventHandler<RefreshMediapersonCollection_EventArgs> handler = RefreshMediapersonCollection_Event;
            if (handler != null)
            {
                handler(this, new RefreshMediapersonCollection_EventArgs { IdTransaction = idTransaction, TagId = tagId });
            }
        }

        public void SendToRecognizeMedia(string path, int mediaId)
        {
            EventHandler<SendToRecognizeMedia_EventArgs> handler = SendToRecognizeMedia_Event;
            if (handler != null)
            {
                handler(this, new SendToRecognizeMedia_EventArgs { MediaPath = path, MediaId = mediaId });
            }
        }

        /// <summary>
        /// Links a stored tag to a media while the catalogue loads; the client is not told.
        /// </summary>
        public void FromTagToMedia(int tagId, int mediaId)
        {
            // Always adds; there is no removal form without a notification.
            LinkTagToMedia(tagId, mediaId, true);
        }

        /// <summary>
        /// Adds (AddEntityTagItemElement) or removes (DeleteEntityTagItemElement) the link and
        /// tells the client.
        /// </summary>
        public void FromTagToMedia(int tagId, int mediaId, TagWorkState tagWorkState)
        {
            // Any state other than AddEntityTagItemElement removes the link. The client is told
            // even when neither side is registered.
            LinkTagToMedia(tagId, mediaId, tagWorkState == TagWorkState.AddEntityTagItemElement);
            if (NotificationZzToolsCallback != null)
            {
                NotificationZzToolsCallback.FromTagToMedia(tagId, mediaId, tagWorkState);
            }
        }

        public void FromTagToFace(int faceId, int tagId)
        {
            FromTagToFace(faceId, tagId, true);
        }

        /// <summary>
        /// Names the person tagId for the face, or with isLink false takes the name back. The
        /// person's tag then also holds the face's media.
        /// </summary>
        public void FromTagToFace(int faceId, int tagId, bool isLink)
        {
            lock (_lock)
            {
                FaceItemElement face;
                _faces.TryGetValue(faceId, out face);
                TagItemElement tag;
                _tags.TryGetValue(tagId, out tag);
                // When unlinking, the face's person is cleared only if it currently names tagId,
                // so removing a stale link leaves a newer name alone; the tag's face list and the
                // media link change either way.
                if (face != null && (isLink || face.PersonId == tagId))
                {
                    // Unlinking resets PersonId to 0 and both flags to false.
                    face.PersonId = isLink ? tagId : 0;
                    face.IsRecognized = isLink;
                    face.IsPerson = isLink;
                }
                if (tag != null)
                {
                    Change(tag.TagWithFace, faceId, isLink);
                }
                if (face != null)
                {
                    // Links or unlinks tagId with the face's media; this runs while _lock is
                    // already held, which is allowed because Monitor locks are reentrant.
                    LinkTagToMedia(tagId, face.MediaId, isLink);
                }
            }
        }

        public void FromTagToCategory(int categoryId, TagItemElement tagItemElement, TagWorkState tagWorkState)
        {
            // Any state other than DeleteEntityTagItemElement adds the link.
            bool isLink = tagWorkState != TagWorkState.DeleteEntityTagItemElement;
            lock (_lock)
            {
                // The tag side is changed even when the category is not registered.
                Change(tagItemElement.TagWithCategory, categoryId, isLink);
                CategoryItemElement category;
                if (_categories.TryGetValue(categoryId, out category))
                {
                    Change(category.CategoryWithTag, tagItemElement, isLink);
                }
            }
        }

        /// <summary>
        /// Records the probability that the face shows the person tagId; with isSend the client
        /// gets the person's new number of hypotheses.
        /// </summary>
        public void SendHypothesisToFace(string faceIdString, int tagId, double probability, bool isSend)
        {
            int count;
            lock (_lock)
            {
                // Faces are found by FaceIdString with a linear scan over all faces; the first
                // match wins.
                FaceItemElement face = _faces.Values.FirstOrDefault(item => item.FaceIdString == faceIdString);
                TagItemElement tag;
                if (face == null || !_tags.TryGetValue(tagId, out tag))
                {
                    // For an unknown face or tag, nothing is recorded and the client is not told.
                    return;
                }
                // Set to true even if the face has no name yet.
                face.IsPerson = true;
                lock (tag.TagWithHypothesisFace)
                {
                    // Repeated calls for the same face overwrite the probability instead of adding
                    // an entry, so count is the number of distinct faces.
                    tag.TagWithHypothesisFace[face.FaceId] = probability;
                    count = tag.TagWithHypothesisFace.Count;
                }
            }
            // The notification is sent after the lock is released, so a slow client call does not
            // hold up other link changes.
            if (isSend)
            {
                if (NotificationZzToolsCallback != null)
                {
                    NotificationZzToolsCallback.SendHypothesisCountToClent(tagId, count);
                }
            }
        }

        public void SendTagItemElementCollection(Guid idTransaction, int categoryId, List<TagItemElement> tagItemElements)
        {
            if (NotificationZzToolsCallback != null)
            {
                NotificationZzToolsCallback.SendTagItemElementCollectionToClient(idTransaction, categoryId, tagItemElements);
            }
        }

        public void SendTagState(Guid idTransaction, StateTagControl stateTagControl)
        {
            if (NotificationZzToolsCallback != null)
            {
                NotificationZzToolsCallback.SendTagStateToClient(idTransaction, stateTagControl);
            }
        }

        /// <summary>
        /// Adds visible media to a folder album and the album to the Folders top album.
        /// </summary>
        public void SyncMediasToAlbum(int albumId, CountState countState, Dictionary<int, string> medias)
        {
            lock (_lock)
            {
                AlbumItemElement album;
                if (_albums.TryGetValue(albumId, out album))
                {
                    // Entries for ids already present are overwritten with the new path.
                    lock (album.AlbumWithMedia)
                    {
                        foreach (var media in medias)
                        {
                            album.AlbumWithMedia[media.Key] = media.Value;
                        }
                    }
                    AlbumItemElement folders;
                    // Only a Folder album is listed in the Folders top album, and only if that top
                    // album is registered.
                    if (album.SmartAlbumItemType == SmartAlbumType.Folder && _topAlbums.TryGetValue(SmartAlbumType.Folders, out folders))
                    {
                        lock (folders.AlbumWithAlbumIdAndPath)
                        {
                            Change(folders.AlbumWithAlbumIdAndPath, albumId, true);
                        }
                    }
                }
            }
            // The client is told even when albumId is not registered and nothing changed here.
            if (NotificationZzToolsCallback != null)
            {
                NotificationZzToolsCallback.SyncMediasToAlbumToClient(albumId, countState, medias);
            }
        }

        /// <summary>
        /// Gives the media the coordinates and has them written into its file.
        /// </summary>
        public void WriteGeoToMedia(int mediaId, double latitude, double longitude)
        {
            MediaItemElement media;
            lock (_lock)
            {
                // Only the lookup is locked; the coordinate fields below are set without it.
                _medias.TryGetValue(mediaId, out media);
            }
            if (media == null)
            {
                return;
            }
            // The in-memory values change at once; writing them into the file is left to the
            // WriteGeoToMediaByPath_Event handler, and nothing is written if none is attached.
            media.MediaItems.Exif_GeolocationCoordinates_Lantitude = latitude;
            media.MediaItems.Exif_GeolocationCoordinates_Longitude = longitude;
            EventHandler<WriteGeoToMediaByPath_EventArgs> handler = WriteGeoToMediaByPath_Event;
            if (handler != null)
            {
                handler(this, new WriteGeoToMediaByPath_EventArgs
                {
                    MediaId = mediaId,
                    MediaPath = media.MediaPath,
                    Latitude = latitude,
                    Longitude = longitude
                });
            }
        }

        internal void Register(MediaItemElement media)
        {
            lock (_lock)
            {
                // Replaces any element with the same id.
                _medias[media.MediaId] = media;
                // Faces may register before their media; this catches up links to faces already
                // known, and Register(FaceItemElement) covers the opposite order.
                foreach (FaceItemElement face in _faces.Values.Where(item => item.MediaId == media.MediaId))
                {
                    Change(media.MediaWithFaces, face.FaceId, true);
                }
            }
        }

        internal void Register(FaceItemElement face)
        {
            lock (_lock)
            {
                _faces[face.FaceId] = face;
                MediaItemElement media;
                if (_medias.TryGetValue(face.MediaId, out media))
                {
                    Change(media.MediaWithFaces, face.FaceId, true);
                }
            }
        }

        internal void Register(TagItemElement tag)
        {
            lock (_lock)
            {
                _tags[tag.TagId] = tag;
            }
        }

        internal void Register(CategoryItemElement category)
        {
            lock (_lock)
            {
                _categories[category.CategoryId] = category;
            }
        }

        internal void Register(AlbumItemElement album)
        {
            lock (_lock)
            {
                _albums[album.AlbumId] = album;
            }
        }

        internal void RegisterTop(AlbumItemElement album)
        {
            lock (_lock)
            {
                // One top album per type; a later registration of the same type replaces the
                // earlier one.
                _topAlbums[album.SmartAlbumItemType] = album;
            }
        }

        internal void Unregister(MediaItemElement media)
        {
            lock (_lock)
            {
                // Removes by id, even if a different element now holds that id.
                _medias.Remove(media.MediaId);
            }
        }

        internal void Unregister(TagItemElement tag)
        {
            lock (_lock)
            {
                _tags.Remove(tag.TagId);
            }
        }

        internal void Unregister(AlbumItemElement album)
        {
            lock (_lock)
            {
                AlbumItemElement known;
                // Removed only when the registered element is this very instance, so disposing an
                // old album does not drop a newer one with the same id or type.
                if (_albums.TryGetValue(album.AlbumId, out known) && known == album)
                {
                    _albums.Remove(album.AlbumId);
                }
                // An album may be in both dictionaries; each is checked separately.
                if (_topAlbums.TryGetValue(album.SmartAlbumItemType, out known) && known == album)
                {
                    _topAlbums.Remove(album.SmartAlbumItemType);
                }
            }
        }

        private void LinkTagToMedia(int tagId, int mediaId, bool isLink)
        {
            lock (_lock)
            {
                TagItemElement tag;
                if (_tags.TryGetValue(tagId, out tag))
                {
                    // Both sides are optional: an unregistered tag or media is skipped, and the
                    // other side is still changed.
                    Change(tag.TagWithMedia, mediaId, isLink);
                }
                MediaItemElement media;
                if (_medias.TryGetValue(mediaId, out media))
                {
                    Change(media.MediaWithTags, tagId, isLink);
                    lock (media.MediaWithTags)
                    {
                        // CountTag follows the list after every link change; for example, a media
                        // with tags 3 and 7 that loses tag 7 gets CountTag 1.
                        media.MediaItems.CountTag = media.MediaWithTags.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Adding an item already present and removing an absent one both leave the list unchanged;
        /// Contains and Remove use the item's Equals.
        /// </summary>
        private static void Change<T>(List<T> list, T item, bool isAdd)
        {
            lock (list)
            {
                if (!isAdd)
                {
                    list.Remove(item);
                }
                else if (!list.Contains(item))
                {
                    list.Add(item);
                }
            }
        }
    }
}
