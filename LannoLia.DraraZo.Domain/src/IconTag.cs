/*
 * Icon entity that stores nothing but its generated Id, the value other records point to.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Иконка тэга; Tag.IconId ссылается на Id
    [DataContract]
    public class IconTag
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
    }
}
