/*
 * Tag-to-tag link row holding the two tag ids as plain integers, with its own generated Id and no
 * navigation properties.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Связь тэга с тэгом: Tag.CommunicationTags по TagId, Tag.CommunicationTags1 по TagId1
    [DataContract]
    public class CommunicationTag
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DataMember]
        public int TagId { get; set; }

        [DataMember]
        public int TagId1 { get; set; }
    }
}
