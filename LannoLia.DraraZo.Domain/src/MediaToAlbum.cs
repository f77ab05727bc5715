/*
 * Join row between a media and an album by their ids, keyed by its own generated Id rather than by
 * the pair.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Связь медиафайла с альбомом
    [DataContract]
    public class MediaToAlbum
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DataMember]
        public int MediaId { get; set; }

        [DataMember]
        public int AlbumId { get; set; }
    }
}
