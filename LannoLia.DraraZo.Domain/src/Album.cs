/*
 * Album entity, serialised as a DataContract and mapped to a table whose Id the database generates
 * on insert.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Альбом: папка на диске или альбом социальной сети
    [DataContract]
    public class Album
    {
        /// <summary>
        /// Stays 0 on a new album until the store assigns the identity value.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Name { get; set; }

        // "Для альбома социальной сети: FacebookAlbum, InstagramAlbum, FlickrAlbum"
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string Description { get; set; }

        /// <summary>
        /// Path is limited to 260 characters, Name to 200 and Description to 100.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(260)]
        public string Path { get; set; }

        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public bool IsSmartAlbum { get; set; }

        // "Медиафайл обложки альбома"
        [DataMember]
        public int PreviewId { get; set; }
    }
}
