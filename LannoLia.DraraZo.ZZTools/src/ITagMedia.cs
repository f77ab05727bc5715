/*
 * Declares the tag operations in two groups. The first six take a Guid idTransaction and void
 * results. The refresh and tagging calls take no transaction at all, and the tagging calls carry a
 * TagWorkState.
 */
using System;
using System.Collections.Generic;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// Tag work: new tags, renames, icons, deletion and tagging of media and albums.
    /// </summary>
    public interface ITagMedia
    {
        void ChangeTagItem(Guid idTransaction, TagItemChange tagItemChange);
        void AddNewtag(Guid idTransaction, string tagName);
        void RenameTag(Guid idTransaction, int tagId, string tagName);
        void ChangeIcon(Guid idTransaction, int tagId, Byte[] icon);
        void DeleteTag(Guid idTransaction, int tagId, int categoryId);
        void ChangeTag(Guid idTransaction, int tagId, Tag tag);
        void RefreshTagBundleByAlbum(List<int> albumIds);
        void RefreshTagBundleByMedia(List<int> mediaIds);
        /// <summary>
        /// TagingMedia and TagingAlbum name their tag by id. The pets, documents and travels
        /// variants take no tag id, so the implementation decides which tag they apply.
        /// </summary>
        void TagingMedia(int tagId, List<int> mediaIds, TagWorkState tagWorkState);
        void TagingAlbum(int tagId, List<int> albumIds, TagWorkState tagWorkState);
        void TagingPets(List<int> mediaIds, TagWorkState tagWorkState);
        void TagingDocuments(List<int> mediaIds, TagWorkState tagWorkState);
        void TagingTravels(List<int> mediaIds, TagWorkState tagWorkState);
    }
}
