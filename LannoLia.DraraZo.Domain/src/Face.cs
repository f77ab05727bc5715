using System.Runtime.Serialization;

namespace LannoLia.DraraZo.Domain
{
    // Лицо, найденное на медиафайле
    [DataContract]
    public class Face
    {
        [DataMember]
        [System.ComponentModel.DataAnnotations.Key]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [DataMember]
        public int MediaId { get; set; }

        // "Идентификатор лица для распознавания"
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string FaceIdString { get; set; }

        // "Изображение лица, вырезанное из медиафайла"
        [DataMember]
        [System.ComponentModel.DataAnnotations.MaxLength]
        [System.ComponentModel.DataAnnotations.Schema.Column(TypeName = "image")]
        public byte[] PreviewImage { get; set; }

        // False once the user says it is no face.
        [DataMember]
        public bool IsFace { get; set; } = true;

        // True once the user puts the face aside.
        [DataMember]
        public bool IsHide { get; set; }
    }
}
