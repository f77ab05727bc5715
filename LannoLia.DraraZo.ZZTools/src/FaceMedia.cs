/*
 * Binds a person's name to detected faces and passes face requests from a client on to the shared
 * ZZTools service, the entity store and the notification callback. AddNewFace finds the name's tag
 * or creates a face tag in the "Face_AllFace" category. It then links the face to that tag, queues
 * the face's media for tagging and tells the client. On an existing tag, it starts model training
 * through the detective when the tag's face count is a positive multiple of five. The other public
 * methods mostly forward, while ChangeFace and FakeFace update a face element and persist the
 * change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.ZZTools.Services;

namespace LannoLia.DraraZo.ZZTools
{
  [Export(typeof(IFaceMedia))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class FaceMedia : IFaceMedia
  {
    private IZZToolsCommonService _zzToolsCommonService;
    private readonly IEntityService _entityService;
    private INotificationZZToolsService _notificationZzToolsCallback;
    private IDetective _detective;

    /// <summary>
    /// Only AddNewFace takes this lock, so the name lookup and any tag creation run as one step on
    /// the shared instance; without it, two concurrent calls for the same new name could both find
    /// no tag and both create one.
    /// </summary>
    private object lockFace = new object();
    [ImportingConstructor]
    public FaceMedia(IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback, IDetective detective)
    {
      _zzToolsCommonService = zzToolsCommonService;
      // Not supplied by the container, so each FaceMedia builds and owns its own EntityService.
      _entityService = new EntityService();
      _notificationZzToolsCallback = notificationZzToolsCallback;
      _detective = detective;
    }

    public void AddNewFace(Guid idTransaction, string faceName, int faceId, byte[] preview)
    {
      lock (lockFace)
      {
        // Null when neither lookup in GetTagItemElementByName matches the name.
        TagItemElement tag = GetTagItemElementByName(faceName);
        if (tag != null && tag.TagItemItem != null)
        {
          // A Face destination falls through to the face binding below, as does any value not
          // listed. Tag and place names are re-added as normal tags, and geo names are ignored;
          // none of these three binds the face.
          switch ((DestinationType)tag.TagItemItem.Destination)
          {
            case DestinationType.FaceT:
              break;
            case DestinationType.TagT:
              ZZEvent.Instance.AddSomeTag(faceName, TagTypeState.Normal);
              return;
            case DestinationType.PlaceT:
              ZZEvent.Instance.AddSomeTag(faceName, TagTypeState.Normal);
              return;
            case DestinationType.GeoT:
              return;
          }
        }

        // A found tag whose TagItemItem is null skips the switch and goes to the existing-tag
        // branch.
        if (tag == null)
        {
          var newTag = new Domain.Tag
          {
            Name = faceName,
            Description = "FaceTag Tag",
            Specification = faceName,
            Destination = (int)DestinationType.FaceT,
            PreviewImage = preview
          };

          // Both the tag insert and the category link must succeed; otherwise nothing below runs
          // and the client gets no message.
          if (_entityService.AddTag(newTag) && _entityService.AddTagToCategory("Face_AllFace", newTag.Id, 0))
          {
            _zzToolsCommonService.AddTagItemElements(new TagCategoryBundle(newTag, new List<int> { _entityService.RetriveCategoryIdByName("Face_AllFace") }));

            // A faceId of -5 skips the face binding, and the client receives only the new tag id.
            if (faceId != -5)
            {
              var tagToFace = new TagToFace
              {
                TagId = newTag.Id,
                FaceId = faceId,
                IsPrime = true
              };

              if (_entityService.AddTagToFace(tagToFace))
              {
                var faceItemElement = _zzToolsCommonService.GetFaceItemElementByFaceId(faceId);
                if (faceItemElement != null)
                {
                  // Marks the face with the new person, queues its media for tagging in Wait state
                  // and sends the client a PeopleWait change for this face.
                  faceItemElement.Person(newTag.Id);
                  _zzToolsCommonService.TagingMedia(newTag.Id, new List<int> { faceItemElement.MediaId }, TagWorkState.Wait);
                  _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(-2, faceId,
                                                                                                    TagItemChangeState.PeopleWait,
              
                                                                                                    true));
                }
              }
            }
            else
            {
              _notificationZzToolsCallback.SendTagForTaggingCuentMediaToClient(idTransaction, newTag.Id);
            }
          }
        }
        else
        {
          if (faceId != -5)
          {
            var tagToFace = new TagToFace
            {
              TagId = tag.TagId,
              FaceId = faceId,
              IsPrime = true
            };

            if (_entityService.AddTagToFace(tagToFace))
            {
              FaceItemElement faceItemElement = _zzToolsCommonService.GetFaceItemElementByFaceId(faceId);
              if (faceItemElement != null)
              {
                faceItemElement.Person(tag.TagId);
                _zzToolsCommonService.TagingMedia(tag.TagId, new List<int> { faceItemElement.MediaId }, TagWorkState.Wait);
                _notificationZzToolsCallback.SendTagChangeToClient(idTransaction, new TagItemChange(-2, faceId,
                                                                                                    TagItemChangeState.PeopleWait,
                                                                                                    true));
                // With 10 faces, 10 % 5 == 0 starts training on the tag's face ids; 7 does not,
                // and the num > 0 check stops a count of 0 from starting it.
                int num = tag.GetFaceCount();
                if (num > 0 && num % 5 == 0)
                {
                  _detective.AddTaskFaceModelsTraining(_zzToolsCommonService.GetFaceIdByFaceIds(tag.GetFaceId()), tag.TagId);
                }
              }
            }
          }
          // Refreshes the person's media collection when the preview has exactly five bytes,
          // whether or not a face was bound above.
          if (preview.Length == 5)
          {
            ZZEvent.Instance.RefreshMediapersonCollection(idTransaction, tag.TagId);
          }
        }
      }
    }

    public void RefreshFaceBundleByAlbum(Guid idTransaction, List<int> albumIds)
    {
      _zzToolsCommonService.RefreshFaceBundleByAlbum(idTransaction, albumIds);
    }

    public void RefreshFaceBundleByMedia(Guid idTransaction, List<int> mediaIds)
    {
      _zzToolsCommonService.RefreshFaceBundleByMedia(idTransaction, mediaIds);
    }

    public void RefreshFaceBundle(Guid idTransaction, List<int> curentfaceId, int needFace, FaceRefreshState faceRefreshState)
    {
      _zzToolsCommonService.RefreshFaceItemElement(idTransaction, curentfaceId, needFace, faceRefreshState);
    }

    public void GetMediaCollectionByPerson(Guid idTransaction, int personId)
    {
      _notificationZzToolsCallback.MediaCollectionToClient(idTransaction, _zzToolsCommonService.GetMediaItemElementCollectionByPerson(idTransaction, personId));
    }

    public void GetHypothesisCollectionByPerson(Guid idTransaction, int personId)
    {
      // The out argument replaces this dictionary, so the initial instance is never read.
      Dictionary<int, double> simpleHypothesis = new Dictionary<int, double>();
      List<FaceItemElement> hypothesisFaceItemElements =
      _zzToolsCommonService.GetHypothesisFaceItemElementsByTagId(idTransaction, personId, out simpleHypothesis);
      _notificationZzToolsCallback.FaceHypothesisToClient(idTransaction, hypothesisFaceItemElements, simpleHypothesis);
    }

    public void GetMediaCollectionByFace(Guid idTransaction, int faceId)
    {
      _notificationZzToolsCallback.MediaCollectionToClient(idTransaction, _zzToolsCommonService.GetMediaItemElementCollectionByFace(idTransaction, faceId));
    }

    public void ChangeFace(Guid idTransaction, FaceItemChange faceItemChange)
    {
      FaceItemElement faceItemElement = _zzToolsCommonService.GetFaceItemElementByFaceId(faceItemChange.FaceId);
      // Only UnFow and PeopleWait change the element in memory and then persist its FaceItem; the
      // remaining states leave both unchanged.
      switch (faceItemChange.FaceItemChangeState)
      {
        case FaceItemChangeState.UnFow:
          faceItemElement.UnFace();
          _entityService.UpdateFace(faceItemElement.FaceItem);
          break;
        case FaceItemChangeState.PeopleWait:
          faceItemElement.WaitFace();
          _entityService.UpdateFace(faceItemElement.FaceItem);
          break;
        case FaceItemChangeState.People:
        case FaceItemChangeState.Unknown:
        case FaceItemChangeState.CmpleteWait:
          break;
      }
    }

    /// <summary>
    /// Applies the element's FaceFace with the tag and removes the stored tag-to-face link; does
    /// nothing when no element exists for faceId.
    /// </summary>
    public void FakeFace(Guid idTransaction, int tagId, int faceId)
    {
      var faceItemElement = _zzToolsCommonService.GetFaceItemElementByFaceId(faceId);
      if (faceItemElement != null)
      {
        faceItemElement.FaceFace(tagId);
        _entityService.DeleteTagToFace(tagId, faceId);
      }
    }

    #region private methods

    /// <summary>
    /// Matches the tag element's own name first and falls back to its item's name, returning null
    /// when neither lookup finds one.
    /// </summary>
    private TagItemElement GetTagItemElementByName(string tagName)
    {
      TagItemElement returnValue = _zzToolsCommonService.GetTagItemElementByTagItemElement(tagName);
      if (returnValue != null)
      {
        return returnValue;
      }
      returnValue = _zzToolsCommonService.GetTagItemElementByTagItemItemName(tagName);
      if (returnValue != null)
      {
        return returnValue;
      }
      return null;
    }
    #endregion
  }
}
