using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LannoLia.DraraZo.Applications.Common.SearchModule;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ItemElement
{
    /// <summary>
    /// An album in the service's memory: a folder or social-network album, a top-level album of a
    /// kind (Folders, Events, …), a smart album (a saved search) or the album of a tag.
    /// </summary>
    [DataContract]
    public class AlbumItemElement : IDisposable
    {
        public AlbumItemElement(Album album, SmartAlbumType smartAlbumType) : this(smartAlbumType, album.Name)
        {
            AlbumItem = album;
            AlbumId = album.Id;
            Path = album.Path;
            ZZEvent.Instance.Register(this);
        }

        /// <summary>
        /// The smart album's three comma-joined lists of tag ids become its search terms.
        /// </summary>
        public AlbumItemElement(SmartAlbum smartAlbum) : this(SmartAlbumType.SmartAlbums, smartAlbum.Name)
        {
            SmartAlbumId = smartAlbum.Id;
            Path = smartAlbum.Path;
            SearchCollection = SearchTerms(smartAlbum.SearchCollection, SearchOperation.Include)
                .Concat(SearchTerms(smartAlbum.ClarifyCollection, SearchOperation.Clarify))
                .Concat(SearchTerms(smartAlbum.ExcludeCollection, SearchOperation.Exclude))
                .ToList();
        }

        /// <summary>
        /// The top-level album of a kind.
        /// </summary>
        public AlbumItemElement(SmartAlbumType smartAlbumType) : this(smartAlbumType, smartAlbumType.ToString())
        {
            ZZEvent.Instance.RegisterTop(this);
        }

        public AlbumItemElement(TagItemElement tagItemElement) : this(SmartAlbumType.Tags, tagItemElement.Name)
        {
            TagId = tagItemElement.TagId;
        }

        private AlbumItemElement(SmartAlbumType smartAlbumType, string albumName)
        {
            SmartAlbumItemType = smartAlbumType;
            AlbumName = albumName;
            AlbumWithAlbumIdAndPath = new List<int>();
            AlbumWithMedia = new Dictionary<int, string>();
            SearchCollection = new List<SearchItemElement>();
        }

        [DataMember]
        public int AlbumId { get; set; }

        [DataMember]
        public int SmartAlbumId { get; set; }

        [DataMember]
        public int TagId { get; set; }

        [DataMember]
        public Album AlbumItem { get; set; }

        [DataMember]
        public string AlbumName { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public SmartAlbumType SmartAlbumItemType { get; set; }

        /// <summary>
        /// For a top-level album: the ids of the albums under it.
        /// </summary>
        [DataMember]
        public List<int> AlbumWithAlbumIdAndPath { get; set; }

        /// <summary>
        /// The visible media of the album: id and path.
        /// </summary>
        [DataMember]
        public Dictionary<int, string> AlbumWithMedia { get; set; }

        [DataMember]
        public List<SearchItemElement> SearchCollection { get; set; }

        public List<SearchItemElement> GetSearchItemElements()
        {
            return SearchCollection.ToList();
        }

        /// <summary>
        /// Takes the deleted flag of the album as it was added again.
        /// </summary>
        public void CheckShow(Album album)
        {
            if (AlbumItem != null)
            {
                AlbumItem.IsDeleted = album.IsDeleted;
            }
        }

        public void Dispose()
        {
            ZZEvent.Instance.Unregister(this);
        }

        private static IEnumerable<SearchItemElement> SearchTerms(string tagIds, SearchOperation searchOperation)
        {
            return (tagIds != null ? tagIds : string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(tagId => new SearchItemElement
                {
                    SearchItemOperation = searchOperation,
                    SearchItemObject = SearchObject.TagObject,
                    TagId = int.Parse(tagId)
                });
        }
    }
}
