/*
 * Exercises the ZZTools service end to end through a shared ServiceFixture. Each test sends a
 * request through the fixture's client, then waits among the recorded callbacks for the matching
 * reply, usually picked out by a fresh Guid, or polls EntityService until a change is stored. The
 * fixture is shared by the "ZZTools service" collection, so its data outlives each test. For that
 * reason the tests use their own folder and tag names and read only callbacks that arrive after a
 * count taken before the request. Pictures are written into a folder and imported as an album, and
 * their media ids then drive tagging, tag searches, album covers and smart albums.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.SearchModule;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;
using Xunit;

namespace DraraZo.Tests.ZZTools
{
    /// <summary>
    /// xUnit shares one ServiceFixture among the classes in this collection and runs them one at a
    /// time, so one test's callbacks do not interleave with another's.
    /// </summary>
    [Collection("ZZTools service")]
    public class AlbumTagSearchTests
    {
        private readonly ServiceFixture _service;

        public AlbumTagSearchTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Adds a tag under a fresh request Guid and returns the id from the reply carrying that
        /// Guid. A name that is already stored, even in a different case, gives back the existing
        /// id.
        /// </summary>
        private int NewTag(string name)
        {
            Guid id = Guid.NewGuid();
            _service.Client.AddNewTag(id, name);
            return (int)_service.Callback.Wait("SendTagForTaggingCuentMediaToClient", args => (Guid)args[0] == id)[1];
        }

        private void Tag(int tagId, params int[] mediaIds)
        {
            // Only callbacks after this count are searched, so links that earlier tests made for
            // the same pair do not satisfy the wait.
            int since = _service.Callback.Count;
            _service.Client.TagingMedia(Guid.NewGuid(), tagId, mediaIds.ToList(), MediaAlbumTag.Media, TagWorkState.AddEntityTagItemElement);
            // The service reports each media item separately; waiting for every one ensures all
            // links exist before the caller goes on.
            foreach (int mediaId in mediaIds)
            {
                _service.Callback.Wait("FromTagToMedia", args => (int)args[0] == tagId && (int)args[1] == mediaId, since);
            }
        }

        /// <summary>
        /// Returns the names of the media found, sorted so the asserts do not depend on the order
        /// of the reply.
        /// </summary>
        private List<string> Search(params SearchItemElement[] terms)
        {
            Guid id = Guid.NewGuid();
            _service.Client.SearchThisElements(id, terms.ToList());
            return ((List<MediaItemElement>)_service.Callback.Wait("MediaSearchCollectionToClient", args => (Guid)args[0] == id)[1])
                .Select(media => media.MediaItems.Name).OrderBy(name => name).ToList();
        }

        private static SearchItemElement Term(SearchOperation operation, int tagId)
        {
            return new SearchItemElement { SearchItemOperation = operation, SearchItemObject = SearchObject.TagObject, TagId = tagId };
        }

        [Fact]
        public void TheCoverOfAnAlbumIsChangedAndKept()
        {
            _service.Picture("Cover", "first.jpg", Color.Coral);
            _service.Picture("Cover", "second.jpg", Color.Navy);
            AlbumItemElement album = _service.Import("Cover", 2);
            // MediaIds maps each file name in the album to its media id.
            int cover = _service.MediaIds(album.AlbumId)["second.jpg"];
            // The count is taken before the change, so only the reply to this change is awaited.
            int since = _service.Callback.Count;

            _service.Client.SetAlbumChangeToZZTools(new AlbumItemChange
            {
                AlbumId = album.AlbumId, MediaId = cover, AlbumItemChangeState = AlbumItemChangeState.ChangeStateCover, AlbumViewLevel = AlbumViewLevel.SecondLevel
            });

            _service.Callback.Wait("SendAlbumChangeToClient", args => ((AlbumItemChange)args[0]).AlbumId == album.AlbumId, since);
            // After the reply, the stored preview id is read back through EntityService to check
            // that the change was kept.
            Assert.Equal(cover, new EntityService().RetrieveAllAlbum().Single(item => item.Id == album.AlbumId).PreviewId);
        }

        [Fact]
        public void ARotationIsKept()
        {
            _service.Picture("Rotate", "turn.jpg", Color.Teal);
            AlbumItemElement album = _service.Import("Rotate", 1);
            MediaItemElement media = _service.Media(album.AlbumId).Single();
            // The change is sent as the whole media item carrying the new orientation.
            media.MediaItems.Exif_OrientationOfCamera = 90;

            _service.Client.SetMediaChangeToZZTools(new MediaItemChange { MediaItemChangeState = MediaItemChangeState.Update, MediaId = media.MediaId, MediaItem = media.MediaItems });

            // The test awaits no reply here; it polls the stored item until the new orientation
            // shows.
            ServiceFixture.WaitUntil(() => new EntityService().RetrieveMediaByAlbumId(album.AlbumId).Single().Exif_OrientationOfCamera == 90, "The rotation was not stored.");
        }

        [Fact]
        public void TheTopAlbumsOfEachKindAreSentOnRequest()
        {
            Guid id = Guid.NewGuid();
            _service.Client.GetTopAlbumCollection(id);
            var tops = (List<AlbumItemElement>)_service.Callback.Wait("AlbumTopCollectionToClient", args => (Guid)args[0] == id)[1];
            // Each kind must appear exactly once among the top albums; Assert.Single fails if
            // there are none or more than one.
            foreach (SmartAlbumType kind in new[] { SmartAlbumType.Folders, SmartAlbumType.Events, SmartAlbumType.Place, SmartAlbumType.People, SmartAlbumType.Authors, SmartAlbumType.Web, SmartAlbumType.Socialnetwork })
            {
                Assert.Single(tops, top => top.SmartAlbumItemType == kind);
            }
        }

        [Fact]
        public void ANewTagIsStoredOnceAndRenamedIconedAndDeleted()
        {
            int tagId = NewTag("Holidays");
            // A name that differs only in case is the same tag, so the second add returns the
            // first id.
            Assert.Equal(tagId, NewTag("holidays"));
            var entityService = new EntityService();
            int tagCategory = entityService.RetriveCategoryIdByName("TagT_TagCategory");
            // The new tag is placed in the category named TagT_TagCategory.
            Assert.Contains(entityService.RetriveAllNormalTags(), tag => tag.Tag.Id == tagId && tag.CategoryIds.Contains(tagCategory));

            Guid rename = Guid.NewGuid();
            _service.Client.ChangeTag(rename, new TagItemChange(tagId, TagItemChangeState.Rename, (Tag)null) { ChangeName = "Vacation" });
            var renamed = (TagItemChange)_service.Callback.Wait("SendTagChangeToClient", args => (Guid)args[0] == rename)[1];
            Assert.Equal(TagItemChangeState.Rename, renamed.TagItemChangeState);
            // The service tells the client before it stores the new name.
            ServiceFixture.WaitUntil(() => entityService.RetriveAllNormalTags().Single(tag => tag.Tag.Id == tagId).Tag.Name == "Vacation", "The new name was not stored.");

            Guid clash = Guid.NewGuid();
            // The test expects Family to be taken already, so the service refuses the rename and
            // replies SomethingWrong with the message existTag.
            _service.Client.ChangeTag(clash, new TagItemChange(tagId, TagItemChangeState.Rename, (Tag)null) { ChangeName = "Family" });
            var refused = (TagItemChange)_service.Callback.Wait("SendTagChangeToClient", args => (Guid)args[0] == clash)[1];
            Assert.Equal(TagItemChangeState.SomethingWrong, refused.TagItemChangeState);
            Assert.Equal("existTag", refused.Message);

            // The icon bytes are stored as the tag's PreviewImage.
            _service.Client.ChangeTag(Guid.NewGuid(), new TagItemChange(tagId, TagItemChangeState.Icon, (Tag)null) { IconTag = new byte[] { 1, 2, 3 } });
            ServiceFixture.WaitUntil(() => entityService.RetriveAllNormalTags().Single(tag => tag.Tag.Id == tagId).Tag.PreviewImage.SequenceEqual(new byte[] { 1, 2, 3 }), "The icon was not stored.");

            // After deletion the tag is gone from the stored list, and the common service finds no
            // element for its id.
            _service.Client.DeleteTag(Guid.NewGuid(), tagId, -1);
            ServiceFixture.WaitUntil(() => entityService.RetriveAllNormalTags().All(tag => tag.Tag.Id != tagId), "The tag was not deleted.");
            Assert.Null(_service.Part<LannoLia.DraraZo.ZZTools.Services.IZZToolsCommonService>().GetTagItemElementByTagId(tagId));
        }

        [Fact]
        public void ATagAddedToACategoryIsListedInIt()
        {
            int tagId = NewTag("Concerts");
            int favorites = new EntityService().RetriveCategoryIdByName("TagT_Favorites");

            // The test waits for no reply to AddTagToCategory; the count is taken after it, and
            // the next collection request must list the tag under Favorites.
            _service.Client.AddTagToCategory(tagId, favorites);
            int since = _service.Callback.Count;
            _service.Client.GetTagCollection(Guid.NewGuid());

            // Collections arrive one per category: args[1] is the category id and args[2] its
            // tags.
            _service.Callback.Wait("SendTagItemElementCollectionToClient",
                args => (int)args[1] == favorites && ((List<TagItemElement>)args[2]).Any(tag => tag.TagId == tagId), since);
        }

        [Fact]
        public void TaggedMediaAreStoredAndTheirTagStateIsSent()
        {
            _service.Picture("Tagged", "p1.jpg", Color.Gold);
            _service.Picture("Tagged", "p2.jpg", Color.Silver);
            AlbumItemElement album = _service.Import("Tagged", 2);
            // Sorting the ids makes media[0] and media[1] stable picks.
            int[] media = _service.Media(album.AlbumId).Select(item => item.MediaId).OrderBy(id => id).ToArray();
            int tagId = NewTag("Garden");

            Tag(tagId, media[0]);
            // Beyond the reply that Tag waited for, the link itself is polled in storage.
            ServiceFixture.WaitUntil(() => new EntityService().GetMediaToTagCollection().Any(link => link.TagId == tagId && link.MediaId == media[0]), "The tag link was not stored.");

            int since = _service.Callback.Count;
            _service.Client.GetTagInfoForMedia(Guid.NewGuid(), media.ToList(), MediaAlbumTag.Media, false);
            // Only one of the two media carries the tag, so its state for the pair is
            // QuestionableActive.
            _service.Callback.Wait("SendTagStateToClient", args => ((StateTagControl)args[1]).TagId == tagId && ((StateTagControl)args[1]).StateControl == StateControls.QuestionableActive, since);

            since = _service.Callback.Count;
            // Tagging by album id reaches every media item in the album; media[1], untagged until
            // now, gets its own FromTagToMedia.
            _service.Client.TagingMedia(Guid.NewGuid(), tagId, new List<int> { album.AlbumId }, MediaAlbumTag.Album, TagWorkState.AddEntityTagItemElement);
            _service.Callback.Wait("FromTagToMedia", args => (int)args[0] == tagId && (int)args[1] == media[1], since);
        }

        [Fact]
        public void SearchIncludesClarifiesAndExcludesByTags()
        {
            _service.Picture("Search", "s1.jpg", Color.Red);
            _service.Picture("Search", "s2.jpg", Color.Green);
            _service.Picture("Search", "s3.jpg", Color.Blue);
            AlbumItemElement album = _service.Import("Search", 3);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);
            int sea = NewTag("Sea");
            int sun = NewTag("Sun");
            // s1 carries Sea, s2 carries Sea and Sun, and s3 carries Sun.
            Tag(sea, media["s1.jpg"], media["s2.jpg"]);
            Tag(sun, media["s2.jpg"], media["s3.jpg"]);

            // Include takes the media with the tag: s1 and s2.
            Assert.Equal(new[] { "s1.jpg", "s2.jpg" }, Search(Term(SearchOperation.Include, sea)));
            // Clarify narrows the result to media that also carry the tag; only s2 has both.
            Assert.Equal(new[] { "s2.jpg" }, Search(Term(SearchOperation.Include, sea), Term(SearchOperation.Clarify, sun)));
            // Snow is on no picture, so clarifying by it leaves nothing. If Snow already exists,
            // NewTag returns that same id.
            Assert.Empty(Search(Term(SearchOperation.Include, sea), Term(SearchOperation.Clarify, NewTag("Snow"))));
            // Exclude removes media with the tag; s2 carries Sun, so only s1 remains.
            Assert.Equal(new[] { "s1.jpg" }, Search(Term(SearchOperation.Include, sea), Term(SearchOperation.Exclude, sun)));
            // Two Includes combine: s1 and s2 through Sea, and s3 through Sun.
            Assert.Equal(new[] { "s1.jpg", "s2.jpg", "s3.jpg" }, Search(Term(SearchOperation.Include, sea), Term(SearchOperation.Include, sun)));
        }

        [Fact]
        public void ASmartAlbumKeepsItsSearchAndShowsItsMedia()
        {
            _service.Picture("Smart", "m1.jpg", Color.Orange);
            _service.Picture("Smart", "m2.jpg", Color.Purple);
            AlbumItemElement album = _service.Import("Smart", 2);
            Dictionary<string, int> media = _service.MediaIds(album.AlbumId);
            int cats = NewTag("Cats");
            int dogs = NewTag("Dogs");
            // m1 carries Cats; m2 carries Cats and Dogs.
            Tag(cats, media["m1.jpg"], media["m2.jpg"]);
            Tag(dogs, media["m2.jpg"]);

            Func<string, SearchItemElement[], AlbumItemElement> create = (name, terms) =>
            {
                // The new album is found by its name in a top-album collection, looking only at
                // replies after this count.
                int since = _service.Callback.Count;
                _service.Client.CreateSmartAlbum(Guid.NewGuid(), name, terms.ToList());
                return ((List<AlbumItemElement>)_service.Callback.Wait("AlbumTopCollectionToClient",
                    args => ((List<AlbumItemElement>)args[1]).Any(item => item.AlbumName == name), since)[1]).Single(item => item.AlbumName == name);
            };
            Func<AlbumItemElement, List<string>> shown = album =>
            {
                Guid id = Guid.NewGuid();
                // Media are fetched by the smart album's id, not its album id.
                _service.Client.GetSmartAlbumMediaCollection(id, album.SmartAlbumId);
                return ((List<MediaItemElement>)_service.Callback.Wait("MediaCollectionToClient", args => (Guid)args[0] == id)[1]).Select(media => media.MediaItems.Name).ToList();
            };
            AlbumItemElement smart = create("Only cats", new[] { Term(SearchOperation.Include, cats), Term(SearchOperation.Exclude, dogs) });
            SmartAlbum stored = new EntityService().GetAllSmartAlbum().Single(item => item.Id == smart.SmartAlbumId);
            // With one tag each, the stored include and exclude lists are just that tag's id as
            // text.
            Assert.Equal(cats.ToString(), stored.SearchCollection);
            Assert.Equal(dogs.ToString(), stored.ExcludeCollection);
            // Cats without Dogs leaves only m1.
            Assert.Equal(new[] { "m1.jpg" }, shown(smart));

            // Refined by a tag no picture carries, the album shows nothing, and its preview neither.
            AlbumItemElement none = create("Cats in snow", new[] { Term(SearchOperation.Include, cats), Term(SearchOperation.Clarify, NewTag("Snow")) });
            Assert.Empty(shown(none));
            int mark = _service.Callback.Count;
            _service.Client.SetAlbumChangeToZZTools(new AlbumItemChange
            {
                AlbumItemChangeState = AlbumItemChangeState.Update, AlbumViewLevel = AlbumViewLevel.TopLevel, SmartAlbumType = SmartAlbumType.SmartAlbums, SmartAlbumId = none.SmartAlbumId
            });
            // Here the change is the reply's args[0], matched by smart album id among the replies
            // after the mark.
            Assert.Empty(((AlbumItemChange)_service.Callback.Wait("SendAlbumChangeToClient", args => ((AlbumItemChange)args[0]).SmartAlbumId == none.SmartAlbumId, mark)[0]).IdAndPathPreview);
        }
    }
}
