/*
 * Join row between a person tag and a face, keyed by its own generated Id.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Связь тэга (человека) с лицом
    [DataContract]
    public class TagToFace
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DataMember]
        public int TagId { get; set; }

        /// <summary>
        /// Refers to the face by its int id, whereas Hypothesis refers to it by FaceIdString.
        /// </summary>
        [DataMember]
        public int FaceId { get; set; }

        // "Основное лицо человека"
        [DataMember]
        public bool IsPrime { get; set; }
    }
}
