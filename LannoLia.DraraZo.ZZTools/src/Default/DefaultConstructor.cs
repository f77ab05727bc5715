/*
 * Seeds the entity store once with default categories and tags, and each step is guarded by a flag
 * persisted in application data. AddTagAndCategory is the entry point. It first adds three groups
 * of categories plus a "TagT_Smart" category holding a "Duplicates" tag, and then adds six tags
 * linked to "TagT_TagCategory". Each step reads its flag with bool.TryParse. When the flag is not
 * "true", the step runs and stores "true" or "false" depending on whether it succeeded, creating
 * the key when the lookup returns an empty string and updating it otherwise. Every entity gets a
 * PNG preview made from a resource bitmap and is stored in its own try block, so failures are
 * logged and turned into a false result instead of being thrown to the caller.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Resources.Category;
using LannoLia.DraraZo.Applications.Resources.Tags;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Domain;
using LannoLia.DraraZo.ZZTools.Services;

namespace LannoLia.DraraZo.ZZTools.Default
{
  /// <summary>
  /// Shared MEF part, so one instance seeds defaults for the whole container; each seeding step
  /// checks a persisted flag before doing anything.
  /// </summary>
  [Export(typeof (IDefaultConstructor))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class DefaultConstructor : IDefaultConstructor
  {
    private IZZToolsCommonService _zzToolsCommonService;

    /// <summary>
    /// Created in the constructor rather than imported; every flag read and write and every
    /// category, tag and link insert in this class goes through this one instance.
    /// </summary>
    private readonly IEntityService _entityService;

    private INotificationZZToolsService _notificationZzToolsCallback;


    #region Method

    /// <summary>
    /// MEF calls this once for the shared part with both imported services.
    /// </summary>
    [ImportingConstructor]
    public DefaultConstructor(IZZToolsCommonService zzToolsCommonService, INotificationZZToolsService notificationZzToolsCallback)
    {
      _zzToolsCommonService = zzToolsCommonService;
      _entityService = new EntityService();
      _notificationZzToolsCallback = notificationZzToolsCallback;
    }

    /// <summary>
    /// Categories are seeded before tags because AddNormalTag looks up the "TagT_TagCategory"
    /// category created in AddCategoriesNormalTagDefault.
    /// </summary>
    public void AddTagAndCategory()
    {
      // If category seeding fails and stores "false", tag seeding still runs; its own lookup of
      // "TagT_TagCategory" decides whether any tag can be added.
      AddDefaultCategories();
      AddNormalTagDefault();
    }

    /// <summary>
    /// Runs two independent flag-guarded steps in order, one for "IsDefaultCategories" and one for
    /// "IfFirstUpdate", and each step writes its own flag.
    /// </summary>
    private void AddDefaultCategories()
    {
      // Seeding runs only while the stored flag does not parse as true; a recorded "false" makes
      // the next call try again, so categories that were already added may be added a second time.
      if (!CheckIfDefaultCategories())
      {
        // AddCategoryDefault returns true only when all three groups succeeded. A partial failure
        // stores "false", and the next call then re-runs every group, including those that already
        // succeeded.
        if (AddCategoryDefault())
        {
          // An empty value means the key has never been written, so it is created; otherwise the
          // existing entry is overwritten.
          if (_entityService.GetApplicationDataByKey("IsDefaultCategories") == string.Empty)
          {
            _entityService.WriteToApplicationData("IsDefaultCategories", "true");
          }
          else
          {
            _entityService.UpdateApplicationData("IsDefaultCategories", "true");
          }
        }
        else
        {
          if (_entityService.GetApplicationDataByKey("IsDefaultCategories") == string.Empty)
          {
            _entityService.WriteToApplicationData("IsDefaultCategories", "false");
          }
          else
          {
            _entityService.UpdateApplicationData("IsDefaultCategories", "false");
          }
        }
      }
      // The "TagT_Smart" step has its own flag and runs even when the default categories were
      // seeded earlier, so it can be added to an existing library.
      if (!CheckIfFirstUpdate())
      {
        // AddFirstUpdate returns false only when building or storing the category, or the tag
        // work, throws. A stored "false" makes the next call repeat both parts.
        if (AddFirstUpdate())
        {
          if (_entityService.GetApplicationDataByKey("IfFirstUpdate") == string.Empty)
          {
            _entityService.WriteToApplicationData("IfFirstUpdate", "true");
          }
          else
          {
            _entityService.UpdateApplicationData("IfFirstUpdate", "true");
          }
        }
        else
        {
          if (_entityService.GetApplicationDataByKey("IfFirstUpdate") == string.Empty)
          {
            _entityService.WriteToApplicationData("IfFirstUpdate", "false");
          }
          else
          {
            _entityService.UpdateApplicationData("IfFirstUpdate", "false");
          }
        }
      }
    }

    /// <summary>
    /// Uses the same pattern with the "IsDefaultNormalTag" flag. When AddNormalTag reports any
    /// failure, all six tags are attempted again on the next call, including those already stored.
    /// </summary>
    private void AddNormalTagDefault()
    {
      if (!CheckIfDefaultNormalTag())
      {
        if (AddNormalTag())
        {
          if (_entityService.GetApplicationDataByKey("IsDefaultNormalTag") == string.Empty)
          {
            _entityService.WriteToApplicationData("IsDefaultNormalTag", "true");
          }
          else
          {
            _entityService.UpdateApplicationData("IsDefaultNormalTag", "true");
          }
        }
        else
        {
          if (_entityService.GetApplicationDataByKey("IsDefaultNormalTag") == string.Empty)
          {
            _entityService.WriteToApplicationData("IsDefaultNormalTag", "false");
          }
          else
          {
            _entityService.UpdateApplicationData("IsDefaultNormalTag", "false");
          }
        }
      }
    }

    /// <summary>
    /// A missing, empty or non-boolean value parses to false, and so does an exception from the
    /// lookup; every case other than a stored "true" counts as not yet done.
    /// </summary>
    private bool CheckIfDefaultCategories()
    {
      // bool.TryParse accepts "true" or "false" regardless of case and sets the out value to false
      // when parsing fails, so its own return value is not needed here.
      bool returnValue = false;
      try
      {
        bool.TryParse(_entityService.GetApplicationDataByKey("IsDefaultCategories"), out returnValue);
      }
      catch (Exception ex)
      {
        // After logging, control falls through to return false, so a store that cannot be read
        // makes the step run again.
        EventLogs.WriteLog(ex, ELS.L74);
      }
      return returnValue;
    }

    /// <summary>
    /// Follows the same rules as CheckIfDefaultCategories but reads the "IfFirstUpdate" key.
    /// </summary>
    private bool CheckIfFirstUpdate()
    {
      bool returnValue = false;
      try
      {
        bool.TryParse(_entityService.GetApplicationDataByKey("IfFirstUpdate"), out returnValue);
      }
      catch (Exception ex)
      {
        EventLogs.WriteLog(ex, ELS.L75);
      }
      return returnValue;
    }

    /// <summary>
    /// Follows the same rules but reads the "IsDefaultNormalTag" key that AddNormalTagDefault
    /// writes.
    /// </summary>
    private bool CheckIfDefaultNormalTag()
    {
      bool returnValue = false;
      try
      {
        bool.TryParse(_entityService.GetApplicationDataByKey("IsDefaultNormalTag"), out returnValue);
      }
      catch (Exception ex)
      {
        EventLogs.WriteLog(ex, ELS.L75);
      }
      return returnValue;
    }

    /// <summary>
    /// Returns false if either step throws; a -1 id from AddTagInt or a missing category quietly
    /// skips the link and still returns true.
    /// </summary>
    private bool AddFirstUpdate()
    {
      // Starts as true, and only the two catch blocks clear it, so a thrown exception is the only
      // way this method reports failure.
      bool allResult = true;

      try
      {
        // BitmapToByteArray runs inside the initializer, so an icon that fails to encode throws
        // before AddCategory is called and is caught below like a failed insert.
        Category tagCateory = new Category
          {
            Name = "TagT_Smart",
            Description = CategoryResource.TagT_Smart,
            Specification = "TagT_Smart",
            Destination = (int)DestinationType.TagT,
            TagItemCount = 5,
            SearchTagItemCount = 0,
            IsMultiLanguage = true,
            IsSearchOnly = true,
            PreviewImage = BitmapToByteArray(CategoryResource.IconTagT_Smart)
          };

        _entityService.AddCategory(tagCateory);
      }
      catch (Exception ex)
      {
        allResult = false;
        EventLogs.WriteLog(ex, ELS.L73);
      }


      try
      {
        // Looked up by name instead of using the object just built, because the Id is taken from
        // the stored row; if the add above failed, this can return null and the tag is skipped.
        Category faceCategory = _entityService.RetriveCategoryByName("TagT_Smart");
        if (faceCategory != null)
        {
          var tagDuplicates = new Tag
                                    {
                                      Name = "Duplicates",
                                      Description = TagsResource.Duplicates,
                                      Specification = "Duplicates",
                                      Destination = (int)DestinationType.TagT,
                                      IsMultiLanguage = true,
                                      IsSearchOnly = true,
                                      PreviewImage = BitmapToByteArray(TagsResource.IconDuplicates)
                                    };

          int tagDuplicatesId = _entityService.AddTagInt(tagDuplicates);
          if (tagDuplicatesId != -1)
          {
            // The link pairs the Id of the stored category row with the id AddTagInt returned.
            // Here the result of AddTagToCategory is not checked, unlike in AddNormalTag.
            _entityService.AddTagToCategory(new TagToCategory { CategoryId = faceCategory.Id, TagId = tagDuplicatesId });
          }
        }

      }
      catch (Exception ex)
      {
        allResult = false;
        EventLogs.WriteLog(ex, ELS.L73);
      }

      return allResult;
    }

    /// <summary>
    /// All three groups always run, so one failing group does not stop the others; the result is
    /// true only when all three succeed.
    /// </summary>
    private bool AddCategoryDefault()
    {
      bool allResult = true;
      bool normalResult = true;
      bool geoResult = true;
      bool faceResult = true;


      normalResult = AddCategoriesNormalTagDefault();
      geoResult = AddCategoriesGeoTagDefault();
      faceResult = AddCategoriesFaceTagDefault();

      // Nested checks combine the three results. For example, normal true and geo false returns
      // false without reading faceResult, while normal and geo both true return faceResult itself.
      if (normalResult)
      {
        if (geoResult)
        {
          return faceResult;
        }
      }

      return false;
    }

    /// <summary>
    /// Adds "TagT_Favorites" and "TagT_TagCategory", each in its own try block; a failure in the
    /// first still lets the second be added.
    /// </summary>
    private bool AddCategoriesNormalTagDefault()
    {
      bool returnValue = true;
      try
      {
        // The description comes from the face favourites resource although this is a tag category.
        Category normalTag = new Category
        {
          Name = "TagT_Favorites",
          Description = CategoryResource.Face_Favorites,
          Specification = "TagT_Favorites",
          Destination = (int)DestinationType.TagT,
          TagItemCount = 0,
          SearchTagItemCount = 2,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(CategoryResource.IconTagT_Favorites)
        };

        _entityService.AddCategory(normalTag);
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L70);
      }

      try
      {
        // AddNormalTag later looks this category up by name. If this insert fails and no earlier
        // run stored it, the lookup can find nothing and tag seeding returns false.
        Category tagCateoryTag = new Category
        {
          Name = "TagT_TagCategory",
          Description = CategoryResource.TagT_TagCategory,
          Specification = "TagT_TagCategory",
          Destination = (int)DestinationType.TagT,
          TagItemCount = 2,
          SearchTagItemCount = 4,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(CategoryResource.IconTagT_TagCategory)
        };

        _entityService.AddCategory(tagCateoryTag);
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L70);
      }

      return returnValue;
    }

    /// <summary>
    /// Each category has its own try block, so one failure is logged and the remaining categories
    /// are still added.
    /// </summary>
    private bool AddCategoriesFaceTagDefault()
    {
      // Each of the three face categories uses the FaceT destination and sets only the face item
      // counts.
      bool returnValue = true;

      try
      {
        // Building the object, including its preview, sits inside the same try as the insert, so
        // an icon error is handled like a store error.
        Category faceWhois = new Category
        {
          Name = "Face_WhoIsThis",
          Description = CategoryResource.Face_WhoIsThis,
          Specification = "Face_WhoIsThis",
          Destination = (int)DestinationType.FaceT,
          FaceItemCount = 0,
          SearchFaceItemCount = 0,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(CategoryResource.IconFace_WhoIsThis)
        };

        _entityService.AddCategory(faceWhois);
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L71);
      }

      try
      {
        Category faceFavorites = new Category
        {
          Name = "Face_Favorites",
          Description = CategoryResource.Face_Favorites,
          Specification = "Face_Favorites",
          Destination = (int)DestinationType.FaceT,
          FaceItemCount = 1,
          SearchFaceItemCount = 1,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(CategoryResource.IconFace_Favorites)
        };

        _entityService.AddCategory(faceFavorites);
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L71);
      }

      try
      {
        Category faceAllFace = new Category
        {
          Name = "Face_AllFace",
          Description = CategoryResource.Face_AllFace,
          Specification = "Face_AllFace",
          Destination = (int)DestinationType.FaceT,
          FaceItemCount = 3,
          SearchFaceItemCount = 3,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(CategoryResource.IconFace_AllFace)
        };

        _entityService.AddCategory(faceAllFace);
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L71);
      }
      return returnValue;
    }

    /// <summary>
    /// Adds two categories with the GeoT destination; the first takes its preview from the
    /// TagT_Favorites icon resource.
    /// </summary>
    private bool AddCategoriesGeoTagDefault()
    {
      bool returnValue = true;
      try
      {
        Category geoFavorites = new Category
        {
          Name = "GeoT_Favorites",
          Description = CategoryResource.GeoT_Favorites,
          Specification = "GeoT_Favorites",
          Destination = (int)DestinationType.GeoT,
          GeoTagItemCount = 0,
          SearchGeoTagItemCount = 0,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(CategoryResource.IconTagT_Favorites)
        };

        _entityService.AddCategory(geoFavorites);
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L72);
      }

      try
      {
        // Sets both tag and geo-tag counts even though its destination is GeoT.
        Category geoPlacesAndTravel = new Category
        {
          Name = "TagT_PlacesAndTravel",
          Description = CategoryResource.TagT_PlacesAndTravel,
          Specification = "TagT_PlacesAndTravel",
          Destination = (int)DestinationType.GeoT,
          TagItemCount = 3,
          SearchTagItemCount = 6,
          GeoTagItemCount = 2,
          SearchGeoTagItemCount = 2,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(CategoryResource.IconTagT_PlacesAndTravel)
        };

        _entityService.AddCategory(geoPlacesAndTravel);
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L72);
      }

      return returnValue;
    }

    /// <summary>
    /// Tags are linked to "TagT_TagCategory". If the lookup fails or finds no category, no tag is
    /// added and the run counts as failed, so it is retried later.
    /// </summary>
    private bool AddNormalTag()
    {
      bool returnValue = true;

      // Declared outside the try so that each later tag block can read its Id when linking.
      Category tagCateory = null;
      try
      {
        tagCateory = _entityService.RetriveCategoryByName("TagT_TagCategory");
        if (tagCateory == null)
        {
          // Returning before any tag is added makes AddNormalTagDefault store "false", and the
          // whole tag step is retried on the next AddTagAndCategory call.
          return false;
        }
      }
      catch (Exception ex)
      {
        EventLogs.WriteLog(ex, ELS.L76);
        return false;
      }

      // The six tags, Family, Friends, Work, Learning, Travel and Hobbies, each follow the same
      // add-then-link pattern in their own try block. If, for example, Friends fails, the other
      // five are still stored and linked, the method returns false, and the next run attempts all
      // six again.
      try
      {
        var tagFamily = new Tag
        {
          Name = "Family",
          Description = TagsResource.Family,
          Specification = "Family",
          Destination = (int)DestinationType.TagT,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(TagsResource.IconFamily)
        };
        // AddTagInt returns -1 when it fails; both that case and a failed link mark the whole run
        // as failed so it is retried later.
        int tagId = _entityService.AddTagInt(tagFamily);
        if (tagId != -1)
        {
          // Here the boolean result of AddTagToCategory is checked, so a stored tag whose link
          // fails still marks the run as failed.
          if (!_entityService.AddTagToCategory(new TagToCategory { CategoryId = tagCateory.Id, TagId = tagId }))
          {
            returnValue = false;
          }
        }
        else
        {
          returnValue = false;
        }
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L76);
      }
      // Declaring tagId again is allowed because the previous tagId belonged to the earlier try
      // block's scope.
      try
      {

        var tagFriends = new Tag
        {
          Name = "Friends",
          Description = TagsResource.Friends,
          Specification = "Friends",
          Destination = (int)DestinationType.TagT,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(TagsResource.IconFriends)
        };
        int tagId = _entityService.AddTagInt(tagFriends);
        if (tagId != -1)
        {
          if (!_entityService.AddTagToCategory(new TagToCategory { CategoryId = tagCateory.Id, TagId = tagId }))
          {
            returnValue = false;
          }
        }
        else
        {
          returnValue = false;
        }
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L76);
      }

      try
      {

        var tagWork = new Tag
        {
          Name = "Work",
          Description = TagsResource.Work,
          Specification = "Work",
          Destination = (int)DestinationType.TagT,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(TagsResource.IconWork)
        };
        int tagId = _entityService.AddTagInt(tagWork);
        if (tagId != -1)
        {
          if (!_entityService.AddTagToCategory(new TagToCategory { CategoryId = tagCateory.Id, TagId = tagId }))
          {
            returnValue = false;
          }
        }
        else
        {
          returnValue = false;
        }
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L76);
      }

      try
      {

        var tagLearning = new Tag
        {
          Name = "Learning",
          Description = TagsResource.Learning,
          Specification = "Learning",
          Destination = (int)DestinationType.TagT,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(TagsResource.IconLearning)
        };
        int tagId = _entityService.AddTagInt(tagLearning);
        if (tagId != -1)
        {
          if (!_entityService.AddTagToCategory(new TagToCategory { CategoryId = tagCateory.Id, TagId = tagId }))
          {
            returnValue = false;
          }
        }
        else
        {
          returnValue = false;
        }
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L76);
      }
      try
      {

        var tagTravel = new Tag
        {
          Name = "Travel",
          Description = TagsResource.Travel,
          Specification = "Travel",
          Destination = (int)DestinationType.TagT,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(TagsResource.IconTravel)
        };
        int tagId = _entityService.AddTagInt(tagTravel);
        if (tagId != -1)
        {
          if (!_entityService.AddTagToCategory(new TagToCategory { CategoryId = tagCateory.Id, TagId = tagId }))
          {
            returnValue = false;
          }
        }
        else
        {
          returnValue = false;
        }
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L76);
      }

      // This is the last of the six tags. After this block returnValue is true only if every tag
      // was both stored with an id other than -1 and linked.
      try
      {

        var tagHobbies = new Tag
        {
          Name = "Hobbies",
          Description = TagsResource.Hobbies,
          Specification = "Hobbies",
          Destination = (int)DestinationType.TagT,
          IsMultiLanguage = true,
          PreviewImage = BitmapToByteArray(TagsResource.IconHobbies)
        };
        int tagId = _entityService.AddTagInt(tagHobbies);
        if (tagId != -1)
        {
          if (!_entityService.AddTagToCategory(new TagToCategory { CategoryId = tagCateory.Id, TagId = tagId }))
          {
            returnValue = false;
          }
        }
        else
        {
          returnValue = false;
        }
      }
      catch (Exception ex)
      {
        returnValue = false;
        EventLogs.WriteLog(ex, ELS.L76);
      }
      return returnValue;
    }

    /// <summary>
    /// Encodes to PNG in memory; a null bitmap throws, and the caller's catch turns that into a
    /// failed step.
    /// </summary>
    public byte[] BitmapToByteArray(Bitmap bitmap)
    {
      // Stays null only if Save throws, and in that case the exception leaves the method before
      // the return is reached.
      byte[] returnValue = null;
      using (var stream = new MemoryStream())
      {
        bitmap.Save(stream, ImageFormat.Png);
        // ToArray copies the written bytes into a new array, so the result stays valid after the
        // using block disposes the stream.
        returnValue = stream.ToArray();
      }
      return returnValue;
    }

    #endregion
  }
}
