/*
 * Declares the in-memory catalogue the ZZTools service keeps, as lists of album, top-album, media,
 * face, tag, category and search elements. It also declares the lookups, adders, tagging calls and
 * face refreshes that work on those lists. Every list property has a setter, so a caller can
 * replace a whole list as well as grow it through the Add… methods. The client tests read it from
 * the running service and poll its lookups, taking a null result to mean the item has not arrived
 * yet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.ZZTools.Services
{
    /// <summary>
    /// The service's in-memory catalogue: albums, media, tags, categories and faces.
    /// </summary>
    public interface IZZToolsCommonService
    {
        bool IsStartSyncData { get; set; }
        List<SearchItemElement> SearchItemElements { get; set; }
        List<AlbumItemElement> AlbumItemElements { get; set; }
        List<AlbumItemElement> AlbumTopItemElements { get; set; }
        List<MediaItemElement> MediasItemElements { get; set; }
        List<FaceItemElement> FaceItemElements { get; set; }
        Guid CategoryGuid { get; set; }
        Guid TagGuid { get; set; }
        List<CategoryItemElement> CategoryItemElements { get; set; }
        List<TagItemElement> TagItemElements { get; set; }
        /// <summary>
        /// Declared apart from MediasItemElements, so nothing in this contract ties this count to
        /// that list's Count.
        /// </summary>
        int MediaItemElementsCount { get; set; }
        AlbumItemElement AddAlbumItemElements(Album album);
        AlbumItemElement AddSmartAlbumItemElements(SmartAlbum smartAlbum);
        string DeleteSmartAlbumItemElements(int smartAlbumId);
        AlbumItemElement AddAlbumTopItemElements(SmartAlbumType smartAlbumType);
        AlbumItemElement GetAlbumTopItemElementBySmartAlbumId(int smartAlbumId);
        AlbumItemElement GetAlbumTopItemElementByName(string smartAlbumName);
        AlbumItemElement AddAlbumByTagTopItemElements(TagItemElement tagItemElement);
        AlbumItemElement GetAlbumItemElementByPath(string path);
        MediaItemElement AddMediaItemElements(Media media, int albumId);
        /// <summary>
        /// Reports only success as a bool for the whole list, while AddMediaItemElements returns
        /// the element it added.
        /// </summary>
        bool AddListMediaItemElements(List<Media> medias, int albumId);
        List<AlbumItemElement> GetAlbumItemElementsByType(SmartAlbumType smartAlbumType);
        List<AlbumItemElement> GetAlbumItemElementByDescription(string description);
        List<MediaItemElement> GetMediaItemElementsByAlbumId(int albumId);
        List<MediaItemElement> GetAllMediaItemElementsByAlbumId(int albumId);
        List<MediaItemElement> GetPrivateMediaItemElements();
        List<MediaItemElement> GetFavoritesMediaItemElements();
        List<MediaItemElement> GetGeoMediaItemElements();
        List<MediaItemElement> GetMediaItemElementsByMediaIds(List<int> mediaId);
        List<MediaItemElement> GetAllMediaByPartPath(DirectoryInfo curentDirectory);
        List<MediaItemElement> GetDuplicateMediaItemElementsByMediaId(int mediaId);
        List<int> GetMediaIdsByMediaIds(List<int> albumId);
        List<int> GetAllMediaIdsByMediaIds(List<int> albumId);
        MediaItemElement GetMediaItemElementByPath(string path);
        MediaItemElement GetMediaItemElementByMediaId(int mediaId);
        /// <summary>
        /// SetAlbumChange and the GetAlbumPreview… family each take an AlbumItemChange and return
        /// one. The preview variants also take the number of previews wanted, and there is one
        /// variant for the middle, tag and smart kinds of album.
        /// </summary>
        AlbumItemChange SetAlbumChange(AlbumItemChange albumItemChange);
        AlbumItemChange GetAlbumPreview(int countPreview, AlbumItemChange albumItemChange);
        AlbumItemChange GetAlbumPreviewForMiddleAlbum(int countPreview, AlbumItemChange albumItemChange);
        AlbumItemChange GetAlbumPreviewForTagAlbum(int countPreview, AlbumItemChange albumItemChange);
        AlbumItemChange GetAlbumPreviewForSmartAlbum(int countPreview, AlbumItemChange albumItemChange);
        CategoryItemElement AddCategoryItemElements(Category category);
        TagItemElement AddTagItemElements(TagCategoryBundle tag);
        TagItemElement AddTagItemElementToCatery(int tagId, int categoryId);
        List<int> GetAllPersonIdTagItemElement();
        /// <summary>
        /// Two overloads: one takes the tag id alone and the other also names a category, so a
        /// caller can remove a tag from a single category.
        /// </summary>
        bool DeleteTagItemElement(int tagId);
        bool DeleteTagItemElement(int tagId, int categoryId);
        void TagItemElementRefresh();
        void RefreshTagBundleByAlbum(List<int> albumIds);
        void RefreshTagBundleByMedia(List<int> mediaIds);
        void TagingMedia(int tagId, List<int> mediaIds, TagWorkState tagWorkState);
        void TagingAlbum(int tagId, List<int> albumIds, TagWorkState tagWorkState);
        List<int> GetMediaIdByTagId(List<SearchItemElement> searchItemElements);
        List<int> GetAllMediaId();
        TagItemElement GetTagItemElementByTagId(int tagId);
        /// <summary>
        /// The client tests call this with a tag's display name and use null-conditional access on
        /// the result, expecting null while no tag of that name exists.
        /// </summary>
        TagItemElement GetTagItemElementByTagItemElement(string nameTagItemElement);
        TagItemElement GetTagItemElementByTagItemItemName(string nameTagItemElement);
        void GeoTagClean(List<int> mediaIds, int tagId);
        bool CheckGeoTag(int tagId);
        FaceItemElement AddFaceItemElements(Face face);
        FaceItemElement GetFaceItemElementByFaceId(int faceId);
        List<FaceItemElement> GetFaceItemElementsByTagId(int tagId);
        List<string> GetFaceIdByFaceIds(List<int> faceIds);
        /// <summary>
        /// The face operations carry an idTransaction Guid. The client tests pass a fresh
        /// Guid.NewGuid() with every request they send.
        /// </summary>
        void RefreshFaceBundleByAlbum(Guid idTransaction, List<int> albumIds);
        void RefreshFaceBundleByMedia(Guid idTransaction, List<int> mediaIds);
        void RefreshFaceItemElement(Guid idTransaction, List<int> curentfaceId, int needFace, FaceRefreshState faceRefreshState);
        List<MediaItemElement> GetMediaItemElementCollectionByPerson(Guid idTransaction, int personId);
        /// <summary>
        /// Besides the faces it returns, it fills an int-to-double dictionary through the out
        /// parameter, so the caller gets both from one call.
        /// </summary>
        List<FaceItemElement> GetHypothesisFaceItemElementsByTagId(Guid idTransaction, int personId, out Dictionary<int, double> faceItemHypothesis);
        List<MediaItemElement> GetMediaItemElementCollectionByFace(Guid idTransaction, int faceId);
        List<FaceItemElement> AddFaceItemElementsByFaceId(List<int> curentfaceId);
        List<FaceItemElement> AddFaceItemElementsByFaceId(List<string> curentfaceId);
        List<FaceItemElement> AddFaceItemElementsByOtherTagId(int personId);
        /// <summary>
        /// Gives no return value: the caller learns the TaskStatus only when the callback is
        /// invoked.
        /// </summary>
        void AddToDB(UserTask task, System.Action<TaskStatus> callback);
    }
}
