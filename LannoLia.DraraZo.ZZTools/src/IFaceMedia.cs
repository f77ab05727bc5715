/*
 * Declares the face operations, all void, each taking a Guid idTransaction first, so whatever they
 * produce must reach the caller some way other than a return value.
 */
using System;
using System.Collections.Generic;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// Face work: naming faces and the face, person and hypothesis collections.
    /// </summary>
    public interface IFaceMedia
    {
        void AddNewFace(Guid idTransaction, string faceName, int faceId, byte[] preview);
        void RefreshFaceBundleByAlbum(Guid idTransaction, List<int> albumIds);
        void RefreshFaceBundleByMedia(Guid idTransaction, List<int> mediaIds);
        /// <summary>
        /// The three refreshes differ only in how the faces are chosen: by album ids, by media ids,
        /// or by face ids together with a needFace count and a FaceRefreshState.
        /// </summary>
        void RefreshFaceBundle(Guid idTransaction, List<int> curentfaceId, int needFace, FaceRefreshState faceRefreshState);
        void GetMediaCollectionByPerson(Guid idTransaction, int personId);
        void GetHypothesisCollectionByPerson(Guid idTransaction, int personId);
        void GetMediaCollectionByFace(Guid idTransaction, int faceId);
        void ChangeFace(Guid idTransaction, FaceItemChange faceItemChange);
        void FakeFace(Guid idTransaction, int tagId, int faceId);
    }
}
