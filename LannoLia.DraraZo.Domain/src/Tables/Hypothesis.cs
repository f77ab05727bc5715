/*
 * Face-to-person guess entity with a generated Id, as written by the Detective.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain.Tables
{
    // Гипотеза: лицо FaceIdString принадлежит человеку TagId с вероятностью Probability
    [DataContract]
    public class Hypothesis
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// The Detective fills this with a GUID in 32 hex digits, well under the limit.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string FaceIdString { get; set; }

        [DataMember]
        public int TagId { get; set; }

        /// <summary>
        /// The Detective stores 1 - distance / 100 here and only values of 0.5 and up, so a
        /// distance of 30 is kept as 0.7.
        /// </summary>
        [DataMember]
        public double Probability { get; set; }
    }
}
