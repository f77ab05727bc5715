/*
 * Join row between a tag and a category, keyed by its own generated Id; IEntityService deletes one
 * by tag and category id.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Связь тэга с категорией
    [DataContract]
    public class TagToCategory
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DataMember]
        public int CategoryId { get; set; }

        [DataMember]
        public int TagId { get; set; }
    }
}
