/*
 * Carries out tag requests from clients, each answered through the notification service under the
 * caller's transaction id. Creating, renaming, re-iconing, replacing and deleting a tag update the
 * in-memory tag elements held by IZZToolsCommonService and the database through IEntityService.
 * Tagging calls are passed to the common service. The built-in Pets, Documents and Travel tags are
 * looked up by name and created the first time they are needed. The class also listens for a
 * global geo-write event: it queues an EXIF write on its own pool and hands a database geo update
 * to the common service.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.ZZTools.Services;
using System.Collections.Generic;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using System.ComponentModel.Composition;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Resources.Tags;
using LannoLia.DraraZo.Applications.Common.Exif;
using LannoLia.DraraZo.Applications.Common.ZZTools;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// MEF exports this class under ITagMedia, so callers get it by that interface and never build
    /// it themselves.
    /// </summary>
    [Export(typeof(ITagMedia))]
    internal class TagMedia : ITagMedia
    {
        private IZZToolsCommonService _zzToolsCommonService;
        /// <summary>
        /// Created here rather than imported; every database read and write in this class goes
        /// through this one instance.
        /// </summary>
        private readonly IEntityService _entityService;
        private INotificationZZToolsService _notificationZzToolsCallback;
        private CustomThreadPool _workChangeTag;
        /// <summary>
        /// Runs the EXIF geo writes queued by Instance_WriteGeoToMediaByPath_Event.
        /// </summary>
        private CustomThreadPool _workWriteExifToMedia;

        /// <summary>
        /// The constructor has no access modifier and so is private; MEF reaches it through
        /// ImportingConstructor and supplies both services.
        /// </summary>
        [ImportingConstructor]
        TagMedia(IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback)
        {
            _zzToolsCommonService = zzToolsCommonService;
            _entityService = new EntityService();

            _notificationZzToolsCallback = notificationZzToolsCallback;

            _workChangeTag = new CustomThreadPool(10000);
            _workWriteExifToMedia = new CustomThreadPool(1000);

            // Subscribes to the shared ZZEvent instance, so geo writes raised anywhere reach this
            // object once it exists.
            ZZEvent.Instance.WriteGeoToMediaByPath_Event += Instance_WriteGeoToMediaByPath_Event;
        }

        /// <summary>
        /// If the change is of tag has to put answer(ok, some problem) with tagId, so that the client can make the change
        /// </summary>
        public void ChangeTagItem(Guid idTransaction, TagItemChange tagItemChange)
        {
            // Nothing is the state used to ask for a tag's faces, not a no-op; SomethingWrong,
            // GetFace and any unknown value are ignored and get no reply.
            switch (tagItemChange.TagItemChangeState)
            {
                case TagItemChangeState.Rename:
                    RenameTag(idTransaction, tagItemChange.TagId, tagItemChange.ChangeName);
                    break;
                case TagItemChangeState.Change:
                    ChangeTag(idTransaction, tagItemChange.TagId, tagItemChange.TagItem);
                    break;
                case TagItemChangeState.Icon:
                    ChangeIcon(idTransaction, tagItemChange.TagId, tagItemChange.IconTag);
                    break;
                case TagItemChangeState.Nothing:
                    GetFaceForTag(idTransaction, tagItemChange.TagId);
                    break;
                case TagItemChangeState.SomethingWrong:
                case TagItemChangeState.GetFace:
                default:
                    break;
            }
        }

        public void AddNewtag(Guid idTransaction, string tagName)
        {
            // The name is checked first so that an existing tag is reused: its id goes back to the
            // client and no duplicate row is created.
            var tag = GetTagItemElementByName(tagName);

            if (tag == null)
            {
                #region Insert New Tag
                Tag tag_add = new Tag()
                {
                    Name = tagName,
                    Description = "NormalTag Tag",
                    Specification = tagName,
                    Destination = (int)DestinationType.TagT,
                    PreviewImage = BitmapToByteArray(TagsResource.IconNewTag)
                };
                // Each step runs only if the one before returned true. The tag is added, linked to
                // "TagT_TagCategory" with 0, and then put in memory under that category's id. If
                // either database step fails, the client gets no reply.
                if (_entityService.AddTag(tag_add))
                {
                    if (_entityService.AddTagToCategory("TagT_TagCategory", tag_add.Id, 0))
                    {
                        _zzToolsCommonService.AddTagItemElements(new TagCategoryBundle(tag_add, new List<int>() { _entityService.RetriveCategoryIdByName("TagT_TagCategory") }));


                        // The id sent back is the one tag_add holds after AddTag has run.
                        _notificationZzToolsCallback.SendTagForTaggingCuentMediaToClient(idTransaction, tag_add.Id);
                    }
                }
                #endregion
            }
            else
            {
                _notificationZzToolsCallback.SendTagForTaggingCuentMediaToClient(idTransaction, tag.TagId);
            }
        }

        /// <summary>
        /// With the idTransaction is obtained the client who wants to make the change, so that answer.( Server - client )
        /// client make the change to your window without having to wait for the result of the operation, to make the change number tage tagId with the new name,
        /// and then it is the job of updating the database and the server explorer tags.
        /// 
        /// (1) Change table database
        /// (2) Change in memory tags
        /// (3) Return answer ok or not + (message error)   : client
        /// (4) if it has done a correct (1) and (2) ; Notify client that produced change(Notification)  : Client
        /// 
        ///  answer(OK, some problem) with tagId, So that the client can make the change
        ///  (1) See what tags exist with this new name
        ///  (2) Change tag from our table and idTag
        ///  (3) Answer to the client
        ///  (4) Notification to client
        ///  
        /// Notification with this idTransaction
        ///  - new name of tagId
        ///  - notify that the change has been able to make( Server - Client )
        /// </summary>
        public void RenameTag(Guid idTransaction, int tagId, string tagName)
        {
            try
            {
                // The tag must already be in memory; if it is not, the reply is SomethingWrong
                // with no tag attached.
                var tagItemElement = _zzToolsCommonService.GetTagItemElementByTagId(tagId);
                if (tagItemElement == null)
                {
                    _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(tagId, TagItemChangeState.SomethingWrong, null, "somethingWrong"));
                    return;
                }

                // The name is checked against element names and item names, as
                // GetTagItemElementByName does. A match gives the "existTag" error and leaves the
                // tag unchanged.
                var tag = GetTagItemElementByName(tagName);
                if (tag == null)
                {
                    if (tagItemElement.TagItemItem != null)
                    {
                        // Both the element and its Tag item are renamed in memory before the
                        // client is told.
                        tagItemElement.Name = tagName;
                        tagItemElement.TagItemItem.Name = tagName;
                        // After a rename the tag is no longer flagged multi-language, so the name
                        // the client chose is the one that is kept.
                        tagItemElement.TagItemItem.IsMultiLanguage = false;

                        // The client is answered before the change is saved. If ChangeTag below
                        // throws, the catch sends a second, SomethingWrong reply for the same
                        // transaction.
                        _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(tagItemElement.TagItemItem.Id, TagItemChangeState.Rename, tagItemElement.TagItemItem));//
                        _entityService.ChangeTag(tagItemElement.TagItemItem);
                    }
                    else
                    {
                        _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(tagId, TagItemChangeState.SomethingWrong, tagItemElement.TagItemItem, "somethingWrong"));
                    }
                }
                else
                {
                    _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(tagId, TagItemChangeState.SomethingWrong, tagItemElement.TagItemItem, "existTag"));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a lookup, ends in a generic "somethingWrong"
                // reply with no tag attached.
                _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(tagId, TagItemChangeState.SomethingWrong, null, "somethingWrong"));
            }
        }

        /// <summary>
        /// Replaces the preview image bytes and saves the tag. An unknown tag or an exception
        /// changes nothing and sends no reply.
        /// </summary>
        public void ChangeIcon(Guid idTransaction, int tagId, Byte[] icon)
        {
            try
            {
                var tagItemElement = _zzToolsCommonService.GetTagItemElementByTagId(tagId);
                if (tagItemElement != null && tagItemElement.TagItemItem != null)
                {
                    tagItemElement.TagItemItem.PreviewImage = icon;
                    _entityService.ChangeTag(tagItemElement.TagItemItem);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// eliminate from database tag and from the memory of the server
        /// </summary>
        public void DeleteTag(Guid idTransaction, int tagId, int categoryId)
        {
            // A categoryId of -1 removes the tag everywhere, in memory and in the database. Any
            // other value removes only its link to that one category. Memory is updated before the
            // database in both branches.
            if (categoryId == -1)
            {
                _zzToolsCommonService.DeleteTagItemElement(tagId);
                _entityService.DeleteTagById(tagId);
            }
            else
            {
                _zzToolsCommonService.DeleteTagItemElement(tagId, categoryId);
                _entityService.DeleteTagToCategory(tagId, categoryId);
            }
        }

        /// <summary>
        /// tagId is used only to find the element. The whole item is then replaced by the supplied
        /// Tag, and it is that object that gets saved.
        /// </summary>
        public void ChangeTag(Guid idTransaction, int tagId, Tag tag)
        {
            try
            {
                var tagItemElement = _zzToolsCommonService.GetTagItemElementByTagId(tagId);
                if (tagItemElement != null && tagItemElement.TagItemItem != null)
                {
                    tagItemElement.TagItemItem = tag;
                    _entityService.ChangeTag(tagItemElement.TagItemItem);
                }
            }
            catch (Exception ex)
            {
            }
        }
        #region Tagging

        public void RefreshTagBundleByAlbum(List<int> albumIds)
        {
            _zzToolsCommonService.RefreshTagBundleByAlbum(albumIds);
        }

        public void RefreshTagBundleByMedia(List<int> mediaIds)
        {
            _zzToolsCommonService.RefreshTagBundleByMedia(mediaIds);
        }

        /// <summary>
        /// The tag and media ids are passed on unchanged; the common service does the tagging
        /// itself.
        /// </summary>
        public void TagingMedia(int tagId, List<int> mediaIds, TagWorkState tagWorkState)
        {
            _zzToolsCommonService.TagingMedia(tagId, mediaIds, tagWorkState);
        }

        public void TagingAlbum(int tagId, List<int> albumIds, TagWorkState tagWorkState)
        {
            _zzToolsCommonService.TagingAlbum(tagId, albumIds, tagWorkState);
        }

        /// <summary>
        /// Uses the existing "Pets" tag, or creates it. If creating fails (-1), the media stay
        /// untagged and the caller is not told.
        /// </summary>
        public void TagingPets(List<int> mediaIds, TagWorkState tagWorkState)
        {
            var tagItemElement = GetTagItemElementByName("Pets");
            if (tagItemElement != null)
            {
                _zzToolsCommonService.TagingMedia(tagItemElement.TagId, mediaIds, tagWorkState);
            }
            else
            {
                var tagId = CreatePetsTag();
                if (tagId != -1)
                {
                    _zzToolsCommonService.TagingMedia(tagId, mediaIds, tagWorkState);
                }
            }
        }

        /// <summary>
        /// Works like TagingPets, with the "Documents" tag and CreateDocumentsTag.
        /// </summary>
        public void TagingDocuments(List<int> mediaIds, TagWorkState tagWorkState)
        {
            var tagItemElement = GetTagItemElementByName("Documents");
            if (tagItemElement != null)
            {
                _zzToolsCommonService.TagingMedia(tagItemElement.TagId, mediaIds, tagWorkState);
            }
            else
            {
                var tagId = CreateDocumentsTag();
                if (tagId != -1)
                {
                    _zzToolsCommonService.TagingMedia(tagId, mediaIds, tagWorkState);
                }
            }
        }

        /// <summary>
        /// Works like TagingPets, with the "Travel" tag and CreateTravelTag.
        /// </summary>
        public void TagingTravels(List<int> mediaIds, TagWorkState tagWorkState)
        {
            var tagItemElement = GetTagItemElementByName("Travel");
            if (tagItemElement != null)
            {
                _zzToolsCommonService.TagingMedia(tagItemElement.TagId, mediaIds, tagWorkState);
            }
            else
            {
                var tagId = CreateTravelTag();
                if (tagId != -1)
                {
                    _zzToolsCommonService.TagingMedia(tagId, mediaIds, tagWorkState);
                }
            }
        }

        #endregion

        #region NEW CONTEXT METHODS
        /// <summary>
        /// Return TagItemElement with tagsName equsl to name
        /// </summary>
        private TagItemElement GetTagItemElementByName(string tagName)
        {
            // Element names are searched first and Tag item names second; the first non-null
            // result is returned, and null if both miss. Despite the variable names, each lookup
            // returns a single element.
            var tagItemElementList = _zzToolsCommonService.GetTagItemElementByTagItemElement(tagName);
            if (tagItemElementList != null)
            {
                return tagItemElementList;
            }
            else
            {
                var tagItemElementListTagItemItemsNames = _zzToolsCommonService.GetTagItemElementByTagItemItemName(tagName);
                if(tagItemElementListTagItemItemsNames != null)
                {
                    return tagItemElementListTagItemItemsNames;
                }
            }

            return null;
        }

        /// <summary>
        /// Encodes the bitmap as PNG in memory; the bytes become a tag's PreviewImage. ToArray
        /// copies the data before the using block disposes the stream.
        /// </summary>
        public byte[] BitmapToByteArray(Bitmap bitmap)
        {
            byte[] result = null;
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                result = stream.ToArray();
            }
            return result;
        }
        #endregion

        #region Faces

        private void GetFaceForTag(Guid idTransaction, int tagId)
        {
            // Replies with the GetFace state and the face list. A null list sends nothing, so the
            // client gets no answer.
            var faceItemElementList = _zzToolsCommonService.GetFaceItemElementsByTagId(tagId);

            if (faceItemElementList != null)
            {
                _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(tagId, TagItemChangeState.GetFace, faceItemElementList));
            }
        }

        #endregion

        /// <summary>
        /// Same steps as AddNewtag, but the description comes from resources and the tag is marked
        /// multi-language. Returns the new id only when both AddTag and AddTagToCategory succeed;
        /// in every other case it returns -1, and exceptions are logged.
        /// </summary>
        private int CreateTravelTag()
        {
            try
            {
                Tag tagTravel = new Tag()
                {
                    Name = "Travel",
                    Description = TagsResource.Travel,
                    Specification = "Travel",
                    Destination = (int)DestinationType.TagT,
                    IsMultiLanguage = true,
                    PreviewImage = BitmapToByteArray(TagsResource.IconTravel)
                };
                // The inner if, with its block, is the whole body of this brace-less if, so the
                // tag is added to memory only after both database steps succeed.
                if (_entityService.AddTag(tagTravel))
                    if (_entityService.AddTagToCategory("TagT_TagCategory", tagTravel.Id, 0))
                    {
                        _zzToolsCommonService.AddTagItemElements(new TagCategoryBundle(tagTravel, new List<int>() { _entityService.RetriveCategoryIdByName("TagT_TagCategory") }));
                        return tagTravel.Id;
                    }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.TAG_CREATE_TRAVEL_TAG);
            }
            return -1;
        }

        /// <summary>
        /// Same steps as CreateTravelTag for "Documents", with its own icon and log code.
        /// </summary>
        private int CreateDocumentsTag()
        {
            try
            {
                Tag tagDocument = new Tag()
                {
                    Name = "Documents",
                    Description = TagsResource.Documents,
                    Specification = "Documents",
                    Destination = (int)DestinationType.TagT,
                    IsMultiLanguage = true,
                    PreviewImage = BitmapToByteArray(TagsResource.IconDocument)
                };
                if (_entityService.AddTag(tagDocument))
                    if (_entityService.AddTagToCategory("TagT_TagCategory", tagDocument.Id, 0))
                    {
                        _zzToolsCommonService.AddTagItemElements(new TagCategoryBundle(tagDocument, new List<int>() { _entityService.RetriveCategoryIdByName("TagT_TagCategory") }));
                        return tagDocument.Id;
                    }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.TAG_CREATE_DOCUMENTS_TAG);
            }
            return -1;
        }

        /// <summary>
        /// Same steps as CreateTravelTag for "Pets", with the cat icon and its own log code.
        /// </summary>
        private int CreatePetsTag()
        {
            try
            {
                Tag tag = new Tag()
                {
                    Name = "Pets",
                    Description = TagsResource.Pets,
                    Specification = "Pets",
                    Destination = (int)DestinationType.TagT,
                    IsMultiLanguage = true,
                    PreviewImage = BitmapToByteArray(TagsResource.IconCat)
                };
                if (_entityService.AddTag(tag))
                    if (_entityService.AddTagToCategory("TagT_TagCategory", tag.Id, 0))
                    {
                        _zzToolsCommonService.AddTagItemElements(new TagCategoryBundle(tag, new List<int>() { _entityService.RetriveCategoryIdByName("TagT_TagCategory") }));
                        return tag.Id;
                    }
            }
            catch (Exception ex)
            {
                EventLogs.WriteLog(ex, ELS.TAG_CREATE_PETS_TAG);
            }
            return -1;
        }

        private void Instance_WriteGeoToMediaByPath_Event(object sender, WriteGeoToMediaByPath_EventArgs e)
        {
            // The file write and the database write are queued separately, with no order between
            // them, so either can finish first. Both completion callbacks are empty.
            _workWriteExifToMedia.QueueUserTask(
                new UserTask(
                () =>
                {
                    ExifHelper.Instance.WriteGeoToMedia(e.MediaPath, e.Latitude, e.Longitude);
                }),
                (ts) =>
                {
                });


            // The database update goes to the common service's AddToDB rather than to a local
            // pool; failures there are logged with the media-geo code.
            _zzToolsCommonService.AddToDB(
                new UserTask(
                () =>
                {
                    try
                    {
                        _entityService.SetMediaGeo(e.MediaId, e.Latitude, e.Longitude);
                    }
                    catch (Exception ex)
                    {
                        EventLogs.WriteLog(ex, ELS.MEDIA_MEDIA_TO_GEO_LOCATION);
                    }
                }),
                (ts) =>
                {
                });
        }
    }
}
