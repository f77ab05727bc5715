/*
 * Data contracts for the change messages exchanged with the client about albums, media, faces and
 * tags. Each carries the ids involved, a state enum saying what is asked or reported, and any
 * payload; only members marked DataMember travel, and a received instance holds only what the
 * message carried, since DataContractSerializer does not run constructors or initializers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ItemElement
{
    /// <summary>
    /// A change to an album asked for by the client, or the answer with the album's previews.
    /// </summary>
    [DataContract]
    public class AlbumItemChange
    {
        [DataMember]
        public int AlbumId { get; set; }

        [DataMember]
        public int MediaId { get; set; }

        [DataMember]
        public int SmartAlbumId { get; set; }

        [DataMember]
        public int TagId { get; set; }

        [DataMember]
        public int ItemCount { get; set; }

        [DataMember]
        public AlbumItemChangeState AlbumItemChangeState { get; set; }

        [DataMember]
        public AlbumViewLevel AlbumViewLevel { get; set; }

        [DataMember]
        public SmartAlbumType SmartAlbumType { get; set; }

        /// <summary>
        /// Preview media: id and path.
        /// </summary>
        [DataMember]
        public Dictionary<int, string> IdAndPathPreview { get; set; } = new Dictionary<int, string>();
    }

    /// <summary>
    /// Sends the full Media entity along with its id and state.
    /// </summary>
    [DataContract]
    public class MediaItemChange
    {
        [DataMember]
        public MediaItemChangeState MediaItemChangeState { get; set; }

        [DataMember]
        public int MediaId { get; set; }

        [DataMember]
        public Media MediaItem { get; set; }
    }

    /// <summary>
    /// Only a face id and its state travel; no face data is included.
    /// </summary>
    [DataContract]
    public class FaceItemChange
    {
        [DataMember]
        public int FaceId { get; set; }

        [DataMember]
        public FaceItemChangeState FaceItemChangeState { get; set; }
    }

    /// <summary>
    /// A change to a tag asked for by the client (rename, change, icon, faces of a person), or the
    /// service's answer to it.
    /// </summary>
    [DataContract]
    public class TagItemChange
    {
        /// <summary>
        /// Chains to the three-argument constructor, then adds the text Message.
        /// </summary>
        public TagItemChange(int tagId, TagItemChangeState tagItemChangeState, Tag tagItem, string message)
            : this(tagId, tagItemChangeState, tagItem)
        {
            Message = message;
        }

        /// <summary>
        /// There is no parameterless constructor; DataContractSerializer does not need one.
        /// </summary>
        public TagItemChange(int tagId, TagItemChangeState tagItemChangeState, Tag tagItem)
        {
            TagId = tagId;
            TagItemChangeState = tagItemChangeState;
            TagItem = tagItem;
        }

        /// <summary>
        /// Carries faces instead of a Tag; TagItem and Message stay null.
        /// </summary>
        public TagItemChange(int tagId, TagItemChangeState tagItemChangeState, List<FaceItemElement> faceItemElements)
        {
            TagId = tagId;
            TagItemChangeState = tagItemChangeState;
            FaceItemElements = faceItemElements;
        }

        /// <summary>
        /// Carries one face id and a done flag; TagItem, Message and FaceItemElements stay null.
        /// </summary>
        public TagItemChange(int tagId, int faceId, TagItemChangeState tagItemChangeState, bool isDone)
        {
            TagId = tagId;
            FaceId = faceId;
            TagItemChangeState = tagItemChangeState;
            IsDone = isDone;
        }

        [DataMember]
        public int TagId { get; set; }

        [DataMember]
        public int FaceId { get; set; }

        [DataMember]
        public TagItemChangeState TagItemChangeState { get; set; }

        /// <summary>
        /// The new name, for Rename.
        /// </summary>
        [DataMember]
        public string ChangeName { get; set; }

        [DataMember]
        public Tag TagItem { get; set; }

        /// <summary>
        /// Like ChangeName, set only through its property; no constructor fills it.
        /// </summary>
        [DataMember]
        public byte[] IconTag { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public List<FaceItemElement> FaceItemElements { get; set; }

        [DataMember]
        public bool IsDone { get; set; }
    }
}
