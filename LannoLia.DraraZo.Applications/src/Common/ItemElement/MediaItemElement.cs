using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ItemElement
{
    /// <summary>
    /// A media in the service's memory, with the tags, faces and duplicates linked to it.
    /// </summary>
    [DataContract]
    public class MediaItemElement : IDisposable
    {
        /// <param name="isLoading">True while the catalogue is loaded from the database, which
        /// adds the media to their albums all at once; a media found later joins its album here.</param>
        public MediaItemElement(Media media, int albumId, bool isLoading)
        {
            MediaItems = media;
            MediaId = media.Id;
            AlbumId = albumId;
            MediaWithTags = new List<int>();
            MediaWithFaces = new List<int>();
            MediaDuplicates = new List<int>();
            ZZEvent.Instance.Register(this);
            if (!isLoading && !IsHide)
            {
                ZZEvent.Instance.SyncMediasToAlbum(albumId, ZZTools.CountState.Path, new Dictionary<int, string> { { MediaId, MediaPath } });
            }
        }

        [DataMember]
        public int AlbumId { get; set; }

        [DataMember]
        public int MediaId { get; set; }

        [DataMember]
        public Media MediaItems { get; set; }

        public string MediaPath
        {
            get { return MediaItems.Path; }
        }

        public string Name
        {
            get { return MediaItems.Name; }
        }

        public bool IsDelete
        {
            get { return MediaItems.IsDeleted; }
        }

        public bool IsPrivate
        {
            get { return MediaItems.IsPrivate; }
        }

        /// <summary>
        /// Deleted and private media are left out of albums, searches and counts.
        /// </summary>
        public bool IsHide
        {
            get { return IsDelete || IsPrivate; }
        }

        public bool IsGeo
        {
            get { return MediaItems.Exif_GeolocationCoordinates_Lantitude != null && MediaItems.Exif_GeolocationCoordinates_Longitude != null; }
        }

        [DataMember]
        public List<int> MediaWithTags { get; set; }

        [DataMember]
        public List<int> MediaWithFaces { get; set; }

        /// <summary>
        /// The other media with the same content.
        /// </summary>
        [DataMember]
        public List<int> MediaDuplicates { get; set; }

        public IEnumerable<int> GetTagsCollection()
        {
            lock (MediaWithTags)
            {
                return new List<int>(MediaWithTags);
            }
        }

        /// <summary>
        /// The user's answer to whether this media is a duplicate.
        /// </summary>
        public void CheckDuplicate(bool isDuplicate)
        {
            MediaItems.IsDuplicate = isDuplicate;
            if (ZZEvent.Instance.NotificationZzToolsCallback != null)
            {
                ZZEvent.Instance.NotificationZzToolsCallback.SendDuplicateToClient(MediaId, isDuplicate);
            }
        }

        /// <summary>
        /// Takes the media out of the catalogue; the row is kept, marked deleted, so a later scan
        /// can restore it.
        /// </summary>
        public void DeleteMediaItems(bool isLoading, IEntityService entityService = null)
        {
            MediaItems.IsDeleted = true;
            if (entityService != null)
            {
                entityService.UpdateMedia(MediaItems);
            }
        }

        public void DeleteMediaItemsFromPC(bool isLoading, IEntityService entityService)
        {
            if (File.Exists(MediaPath))
            {
                File.Delete(MediaPath);
            }
            DeleteMediaItems(isLoading, entityService);
        }

        public void PrivateMediaItems(bool isPrivate, bool isLoading, IEntityService entityService)
        {
            MediaItems.IsPrivate = isPrivate;
            entityService.UpdateMedia(MediaItems);
        }

        public void RestoreMediaItem(bool isLoading, int albumId)
        {
            AlbumId = albumId;
            MediaItems.IsDeleted = false;
            new EntityService().UpdateMedia(MediaItems);
        }

        /// <summary>
        /// Takes the orientation and the favourite mark the client set on its copy of the media.
        /// </summary>
        public void RotateMediaItem(Media media, IEntityService entityService)
        {
            MediaItems.Exif_OrientationOfCamera = media.Exif_OrientationOfCamera;
            MediaItems.IsFavorite = media.IsFavorite;
            entityService.UpdateMedia(MediaItems);
        }

        public void Dispose()
        {
            ZZEvent.Instance.Unregister(this);
        }
    }
}
