/*
 * Contract for the catalogue's store, grouped into media and albums, smart albums, tags and their
 * links to media and categories, categories, faces with their tag links and hypotheses, and string
 * key-value application data. The Detective assigns a new EntityService to a field of this type
 * and calls AddFace, SetMediaFaces, UpdateMedia, AddHypothesis and DeleteHypotheses on it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.Domain.Tables;

namespace LannoLia.DraraZo.Applications.Services
{
    /// <summary>
    /// The catalogue's database.
    /// </summary>
    public interface IEntityService
    {
        /// <summary>
        /// Fills both lists in one call through out parameters: the media and the media-to-album
        /// link rows.
        /// </summary>
        void GetMediaAndMediaToAlbum(out List<Media> medias, out List<MediaToAlbum> mediaToAlbums);
        List<Media> RetrieveMediaByAlbumId(int albumId);
        Album AddMediaIfNotAdded(Media media);
        Album RetrieveAlbumByMediaId(int mediaId);
        void UpdateMedia(Media media);
        void SetMediaGeo(int mediaId, double latitude, double longitude);
        List<MediaFaceDetect> GetAllMediaIdForFaceDetector();

        List<Album> RetrieveAllAlbum();
        void UpdateAlbum(Album album);
        bool AddSmartAlbum(SmartAlbum smartAlbum);
        List<SmartAlbum> GetAllSmartAlbum();
        void DeleteSmartAlbum(int smartAlbumId);

        bool AddTag(Tag tag);
        int AddTagInt(Tag tag);
        void ChangeTag(Tag tag);
        void DeleteTagById(int tagId);
        List<TagCategoryBundle> RetriveAllNormalTags();
        List<TagCategoryBundle> RetriveAllFaceTags();
        List<TagCategoryBundle> RetriveAllGeoTags();
        List<MediaToTag> GetMediaToTagCollection();
        void AddMediaToTagBy(int mediaId, int tagId);
        void DeleteMediaToTagById(int mediaId, int tagId);

        void AddCategory(Category category);
        ObservableCollection<Category> RetriveAllCategory();
        Category RetriveCategoryByName(string name);
        int RetriveCategoryIdByName(string name);
        bool AddTagToCategory(TagToCategory tagToCategory);
        bool AddTagToCategory(string categoryName, int tagId, int order);
        void DeleteTagToCategory(int tagId, int categoryId);

        List<Face> GetFaces();
        void AddFace(Face face);
        void SetMediaFaces(int mediaId, int countFace);
        void AddHypothesis(Hypothesis hypothesis);
        /// <summary>
        /// Takes a tag id, not a hypothesis id; the Detective calls it after retraining that
        /// person's model and before the new model adds fresh hypotheses.
        /// </summary>
        void DeleteHypotheses(int tagId);
        List<TagToFace> GetAllFaceToTags();
        bool AddTagToFace(TagToFace tagToFace);
        void DeleteTagToFace(int tagId, int faceId);
        void UpdateFace(Face face);
        List<Hypothesis> GetHypotheses();

        /// <summary>
        /// Application data is string values by string key, with writing and updating as separate
        /// calls.
        /// </summary>
        string GetApplicationDataByKey(string key);
        void WriteToApplicationData(string key, string value);
        void UpdateApplicationData(string key, string value);
    }
}
