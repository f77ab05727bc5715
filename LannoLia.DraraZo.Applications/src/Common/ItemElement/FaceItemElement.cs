using System.Runtime.Serialization;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.Common.ItemElement
{
    /// <summary>
    /// A face found on a media. It is recognized once a person is named for it, and a person
    /// candidate while the recognizer has a hypothesis for it.
    /// </summary>
    [DataContract]
    public class FaceItemElement
    {
        public FaceItemElement(Face face)
        {
            FaceItem = face;
            FaceId = face.Id;
            MediaId = face.MediaId;
            FaceIdString = face.FaceIdString;
            IsFace = face.IsFace;
            IsHide = face.IsHide;
            ZZEvent.Instance.Register(this);
        }

        [DataMember]
        public int FaceId { get; set; }

        [DataMember]
        public int MediaId { get; set; }

        [DataMember]
        public string FaceIdString { get; set; }

        [DataMember]
        public Face FaceItem { get; set; }

        /// <summary>
        /// The tag of the person named for this face, 0 when none.
        /// </summary>
        [DataMember]
        public int PersonId { get; set; }

        [DataMember]
        public bool IsFace { get; set; }

        [DataMember]
        public bool IsHide { get; set; }

        [DataMember]
        public bool IsPerson { get; set; }

        [DataMember]
        public bool IsRecognized { get; set; }

        public void Person(int tagId)
        {
            ZZEvent.Instance.FromTagToFace(FaceId, tagId);
        }

        /// <summary>
        /// The user says this is not a face.
        /// </summary>
        public void UnFace()
        {
            IsFace = false;
            FaceItem.IsFace = false;
        }

        /// <summary>
        /// The user puts the face aside; it is not offered again.
        /// </summary>
        public void WaitFace()
        {
            IsHide = true;
            FaceItem.IsHide = true;
        }

        /// <summary>
        /// The user says the face is not the person tagId.
        /// </summary>
        public void FaceFace(int tagId)
        {
            ZZEvent.Instance.FromTagToFace(FaceId, tagId, false);
        }
    }
}
