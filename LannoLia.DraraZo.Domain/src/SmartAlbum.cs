/*
 * Saved tag search entity with a generated Id, a name, a path and three tag-id lists.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Умный альбом: сохраненный поиск по тэгам; каждая коллекция - Id тэгов через запятую
    [DataContract]
    public class SmartAlbum
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Name { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(260)]
        public string Path { get; set; }

        /// <summary>
        /// The three collections have no MaxLength, unlike Name and Path, so a list of any length
        /// fits, for example "3,7,12".
        /// </summary>
        [DataMember]
        public string SearchCollection { get; set; }

        [DataMember]
        public string ClarifyCollection { get; set; }

        [DataMember]
        public string ExcludeCollection { get; set; }
    }
}
