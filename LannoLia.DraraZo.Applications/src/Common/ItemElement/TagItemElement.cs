/*
 * In-memory link records for tags and categories. Each element registers itself with ZZEvent as
 * soon as it is built and keeps its links as id lists that ZZEvent edits; the Get methods return
 * snapshots taken under the list's own lock, the same lock ZZEvent's Change takes, so callers can
 * iterate without racing those edits.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ItemElement
{
    /// <summary>
    /// A tag in the service's memory with the media, faces, hypotheses and categories linked to it.
    /// </summary>
    [DataContract]
    public class TagItemElement
    {
        public TagItemElement(Tag tag)
        {
            TagItemItem = tag;
            TagId = tag.Id;
            Name = tag.Name;
            TagWithMedia = new List<int>();
            TagWithFace = new List<int>();
            TagWithHypothesisFace = new Dictionary<int, double>();
            TagWithCategory = new List<int>();
            // Registers by TagId, replacing any element already registered with that id.
            ZZEvent.Instance.Register(this);
        }

        [DataMember]
        public int TagId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Tag TagItemItem { get; set; }

        [DataMember]
        public List<int> TagWithMedia { get; set; }

        [DataMember]
        public List<int> TagWithFace { get; set; }

        /// <summary>
        /// Faces that may show this person: face id and probability.
        /// </summary>
        [DataMember]
        public Dictionary<int, double> TagWithHypothesisFace { get; set; }

        /// <summary>
        /// Not a DataMember, so categories are not serialized; changed only through
        /// ZZEvent.FromTagToCategory.
        /// </summary>
        internal List<int> TagWithCategory { get; set; }

        public List<int> GetMediaId()
        {
            lock (TagWithMedia)
            {
                // The copy is made under the lock; later link changes do not affect the returned
                // list.
                return TagWithMedia.ToList();
            }
        }

        public List<int> GetFaceId()
        {
            lock (TagWithFace)
            {
                return TagWithFace.ToList();
            }
        }

        public int GetFaceCount()
        {
            lock (TagWithFace)
            {
                return TagWithFace.Count;
            }
        }

        public List<int> GetHypothesisFaceId()
        {
            lock (TagWithHypothesisFace)
            {
                return TagWithHypothesisFace.Keys.ToList();
            }
        }

        /// <summary>
        /// Unlinks the tag from its categories, media and faces.
        /// </summary>
        public void Delete()
        {
            // Iterates a copy because each Delete(categoryId) removes that id from
            // TagWithCategory.
            foreach (int categoryId in TagWithCategory.ToList())
            {
                Delete(categoryId);
            }
            // Each removal is also sent to the client and drops this tag from the media's tag list
            // and tag count.
            foreach (int mediaId in GetMediaId())
            {
                ZZEvent.Instance.FromTagToMedia(TagId, mediaId, TagWorkState.DeleteEntityTagItemElement);
            }
            // Unlinking a face also removes this tag from the face's media, and clears the face's
            // person only if it names this tag.
            foreach (int faceId in GetFaceId())
            {
                ZZEvent.Instance.FromTagToFace(faceId, TagId, false);
            }
            // Unregistered last, so the steps above still find this tag in ZZEvent.
            ZZEvent.Instance.Unregister(this);
        }

        public void Delete(int categoryId)
        {
            ZZEvent.Instance.FromTagToCategory(categoryId, this, TagWorkState.DeleteEntityTagItemElement);
        }
    }

    [DataContract]
    public class CategoryItemElement
    {
        public CategoryItemElement(Category category)
        {
            CategoryItem = category;
            CategoryId = category.Id;
            // Holds element references; TagItemElement has no Equals override, so ZZEvent matches
            // them by reference.
            CategoryWithTag = new List<TagItemElement>();
            ZZEvent.Instance.Register(this);
        }

        [DataMember]
        public int CategoryId { get; set; }

        [DataMember]
        public Category CategoryItem { get; set; }

        [DataMember]
        public List<TagItemElement> CategoryWithTag { get; set; }
    }
}
