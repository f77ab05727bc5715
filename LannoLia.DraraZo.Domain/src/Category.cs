/*
 * Tag category entity, a DataContract mapped to a table with a generated Id, carrying names,
 * counters, flags and a preview picture.
 */
using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Категория тэгов
    [DataContract]
    public class Category
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        /// <summary>
        /// Name, Description and Specification are each limited to 200 characters; IEntityService
        /// can look a category up by Name.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Name { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Description { get; set; }

        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(200)]
        public string Specification { get; set; }

        // "Назначение: как у Tag.Destination"
        [DataMember]
        public int Destination { get; set; }

        /// <summary>
        /// Six item counts in pairs, a plain one and a Search one for each of tags, faces and geo
        /// tags.
        /// </summary>
        [DataMember]
        public int TagItemCount { get; set; }

        [DataMember]
        public int SearchTagItemCount { get; set; }

        [DataMember]
        public int FaceItemCount { get; set; }

        [DataMember]
        public int SearchFaceItemCount { get; set; }

        [DataMember]
        public int GeoTagItemCount { get; set; }

        [DataMember]
        public int SearchGeoTagItemCount { get; set; }

        [DataMember]
        public bool IsMultiLanguage { get; set; }

        [DataMember]
        public bool IsSearchOnly { get; set; }

        /// <summary>
        /// MaxLength without a number leaves the size unbounded, and the image column type stores
        /// the bytes as one binary value.
        /// </summary>
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength]
        [System.ComponentModel.DataAnnotations.Schema.Column(TypeName = "image")]
        public byte[] PreviewImage { get; set; }
    }
}
