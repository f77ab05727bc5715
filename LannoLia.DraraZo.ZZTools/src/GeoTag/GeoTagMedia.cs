/*
 * Finds or creates a map tag for a place name and sends that tag's id to the client for a given
 * transaction. AddNewGeoTag first looks the name up through the common service; a match is
 * reported at once. Otherwise a new map-destination tag is saved through the entity service,
 * linked to the "TagT_PlacesAndTravel" category, added to the common service's tag elements, and
 * then reported. When no preview bytes are supplied, a bundled travel icon is encoded as PNG and
 * used instead.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Resources.Tags;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.ZZTools.Services;

namespace LannoLia.DraraZo.ZZTools.GeoTag
{
    [Export(typeof (IGeoTagMedia))]
    internal class GeoTagMedia : IGeoTagMedia
    {
        private IZZToolsCommonService _zzToolsCommonService;
        private readonly IEntityService _entityService;
        private INotificationZZToolsService _notificationZzToolsCallback;

        [ImportingConstructor]
        private GeoTagMedia(IZZToolsCommonService zzToolsCommonService,
            INotificationZZToolsService notificationZzToolsCallback)
        {
            _zzToolsCommonService = zzToolsCommonService;
            // Unlike the two imported services, the entity service is created here, so each
            // instance holds its own EntityService.
            _entityService = new EntityService();
            _notificationZzToolsCallback = notificationZzToolsCallback;
        }

        public void AddNewGeoTag(Guid idTransaction, string tagName, double lng, double lat, byte[] preview)
        {
            var tag = GetTagItemElementByName(tagName);

            if (tag == null)
            {
                byte[] preview1 = new byte[0];

                // preview must not be null; a zero-length array selects the icon, so an empty
                // preview gets a PNG of IconTravel.
                if (preview.Length > 0)
                {
                    preview1 = preview;
                }
                else
                {
                    preview1 = BitmapToByteArray(TagsResource.IconTravel);
                }


                var tagNew = new LannoLia.DraraZo.Domain.Tag
                {
                    Name = tagName,
                    Description = "GeoTag Tag",
                    Specification = tagName,
                    Latitude = lat,
                    Longitude = lng,
                    Destination = (int)DestinationType.Map,
                    PreviewImage = preview1
                };
                // Each step runs only if the one before it succeeded, so if AddTag or
                // AddTagToCategory returns false, nothing is sent to the client for this
                // transaction.
                if (_entityService.AddTag(tagNew))
                {
                    if (
                        _entityService.AddTagToCategory("TagT_PlacesAndTravel", tagNew.Id, 0)
                        )
                    {
                        _zzToolsCommonService.AddTagItemElements(new TagCategoryBundle
                        (
                            tagNew,
                            new List<int> {_entityService.RetriveCategoryIdByName("TagT_PlacesAndTravel")}
                            )
                            );
                        _notificationZzToolsCallback.SendTagForTaggingCuentMediaToClient(idTransaction, tagNew.Id);
                    }
                }
            }
            else
            {
                _notificationZzToolsCallback.SendTagForTaggingCuentMediaToClient(idTransaction, tag.TagId);
            }
        }

        /// <summary>
        /// Tag item elements are searched first and tag item items second; the first match wins,
        /// and null means neither source knows the name.
        /// </summary>
        private TagItemElement GetTagItemElementByName(string tagName)
        {
            //first look in tagItems
            var tag = _zzToolsCommonService.GetTagItemElementByTagItemElement(tagName);

            if (tag != null)
                return tag;

            //second look in tagItemItems if exists return
            tag = _zzToolsCommonService.GetTagItemElementByTagItemItemName(tagName);
            if (tag != null)
            {
                return tag;
            }

            return null;
        }


        /// <summary>
        /// ToArray copies the encoded bytes out of the stream, so the array is still valid after
        /// the stream is disposed.
        /// </summary>
        public byte[] BitmapToByteArray(Bitmap bitmap)
        {
            byte[] bitmapAsByteArray = null;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                bitmap.Save(memoryStream, ImageFormat.Png);
                bitmapAsByteArray = memoryStream.ToArray();
            }
            return bitmapAsByteArray;
        }
    }
}
