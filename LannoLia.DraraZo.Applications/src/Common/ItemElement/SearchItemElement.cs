using System.Collections.Generic;
using System.Runtime.Serialization;
using LannoLia.DraraZo.Applications.Common.SearchModule;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ItemElement
{
    /// <summary>
    /// One term of a search: a tag and what the search does with its media.
    /// </summary>
    [DataContract]
    public class SearchItemElement
    {
        [DataMember]
        public SearchOperation SearchItemOperation { get; set; }

        [DataMember]
        public SearchObject SearchItemObject { get; set; }

        [DataMember]
        public int TagId { get; set; }

        /// <summary>
        /// The tag's name, as the search panel shows the term; the service does not need it.
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// A tag with the ids of the categories it belongs to.
    /// </summary>
    public class TagCategoryBundle
    {
        public TagCategoryBundle(Tag tag, List<int> categoryIds)
        {
            Tag = tag;
            CategoryIds = categoryIds;
        }

        public Tag Tag { get; }

        public IEnumerable<int> CategoryIds { get; }
    }
}
