/*
 * Catalogs image files into the media library, and removes, hides or restores library items in
 * batches while reporting progress to a client. The protected Add methods read a file's EXIF tags
 * and then pass it to AddOnlyNewMedia or AddAllMedia. Those build a Media record, fill it through
 * SetExifInformation, and then, under one lock, store it and attach it to its parent album's
 * element. The batch methods loop over mediaTask.MediaIds, send progress after each item, and stop
 * early once DeleteCancelMedias has set the shared _deleteCancel flag. Every task method removes
 * its MediaTask from MediaTaskKeeper when it ends, whether it succeeded or failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Exif;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.TaskPause;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.DTO;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Domain;

using LannoLia.DraraZo.ZZTools.Core;
using LannoLia.DraraZo.ZZTools.Services;
using System.Collections.Concurrent;

namespace LannoLia.DraraZo.ZZTools.Common
{
  /// <summary>
  /// Derived classes call the protected task methods. All of them share the imported services, the
  /// album lock and the cancel flag of a single instance.
  /// </summary>
  public abstract class ZZMedia
  {
    /// <summary>
    /// Serializes the store-and-attach steps of AddOnlyNewMedia and AddAllMedia within one
    /// instance, so concurrent tasks don't add a media item and its album elements at the same
    /// time.
    /// </summary>
    private object _albumLock = new object();
    /// <summary>
    /// The [Import] fields are filled by MEF composition, so every method here depends on the
    /// instance having been composed before it is called.
    /// </summary>
    [Import]
    private IScanCore _scanCore;

    [Import]
    private IZZToolsCommonService _zzToolsCommonService;

    [Import]
    private LannoLia.DraraZo.Applications.Common.ZZTools.INotificationZZToolsService _notificationZzToolsCallback;

    [Import]
    private IDetective _detective;

    /// <summary>
    /// 1024 * 1024 = 1048576 bytes; in a size-checked scan, only files strictly larger than this
    /// are considered.
    /// </summary>
    private const int _lengthMedia = 1024 * 1024;
    /// <summary>
    /// Minimum resolution, in thousands of pixels, that a size-checked file must exceed to be
    /// cataloged.
    /// </summary>
    private const int _mediaScore = 480;
    /// <summary>
    /// Marked volatile so that a true value written by DeleteCancelMedias on another thread is seen
    /// by a running batch loop.
    /// </summary>
    private volatile bool _deleteCancel = false;

    /// <summary>
    /// Handles one file event from a full scan: a Create adds the file if it is new and passes the
    /// size filter, and a Delete removes the matching item. Any exception is logged rather than
    /// rethrown, and the task is always removed from the keeper.
    /// </summary>
    protected async Task AddMediaByFullScan(MediaTask mediaTask, PauseToken pause, IEntityService entityService)
    {
      try
      {
        // The do/while(false) body runs exactly once.
        do
        {
          // Действия по добавлению в каталог
          switch (mediaTask.StateFiles)
          {
            case StateFiles.Create:
              if (File.Exists(mediaTask.FileInfo.FullName))
              {
                // With size checking on, both a byte threshold and a pixel threshold apply; with
                // it off, every existing file is passed on with its EXIF data.
                if (_scanCore.IsCheckedForSize)
                {
                  // A file of exactly 1048576 bytes fails this test and is skipped.
                  if (mediaTask.FileInfo.Length > _lengthMedia)
                  {
                    var tmpExif = ExifHelper.Instance.ReadExif(mediaTask.FileInfo.FullName);
                    int iTMPWidth = 0, iTMPHeight = 0;
                    // If a tag is missing, its dimension stays 0 and the product below is 0, so
                    // the file is skipped. A non-numeric value makes Convert.ToInt32 throw, which
                    // goes to the outer catch and is logged.
                    foreach (var xd in tmpExif)
                    {
                      if (xd.Key == "ImageWidth")
                      {
                        iTMPWidth = Convert.ToInt32(xd.Value);
                      }
                      if (xd.Key == "ImageHeight")
                      {
                        iTMPHeight = Convert.ToInt32(xd.Value);
                      }
                    }
                    // Integer division: 800 x 600 gives 480000 / 1000 = 480, which is not above
                    // 480, so it is skipped; 1024 x 768 gives 786, so it is added.
                    if ((iTMPHeight * iTMPWidth / 1000) > _mediaScore)
                    {
                      AddOnlyNewMedia(mediaTask, tmpExif, entityService);
                    }
                  }
                }
                else
                {
                  // No size filter applies here; the EXIF data is read and passed on as is.
                  var exif = ExifHelper.Instance.ReadExif(mediaTask.FileInfo.FullName);
                  AddOnlyNewMedia(mediaTask, exif, entityService);
                }
              }
              
              break;

            // Any StateFiles value other than Create or Delete does nothing, but still waits on
            // the pause token and removes the task.
            case StateFiles.Delete:
              DeleteMedia(mediaTask,entityService);
              break;
          }

          // Действия по работе с UI
          await pause.WaitWhilePausedAsync();
        } while (false);
      }
      catch (Exception exception)
      {
        EventLogs.WriteLog(exception, ELS.FilesArrayChanged_16);
      }
      finally
      {
        // Runs after the pause wait, so while paused the task stays in the keeper and counts
        // toward MediaTaskKeeper.Instance.TaskCount.
        MediaTaskKeeper.Instance.DeleteMediaTask(mediaTask);
      }
    }

    /// <summary>
    /// Adds a file sent by the client with no size filter. Unlike the scan path, it uses
    /// AddAllMedia, which also restores items already in the catalog but marked deleted.
    /// </summary>
    protected async Task AddMediaByFromClient(MediaTask mediaTask, PauseToken pause, IEntityService entityService)
    {
      try
      {
        do
        {
          // Действия по добавлению в каталог
          if (File.Exists(mediaTask.FileInfo.FullName))
          {
            var exif = ExifHelper.Instance.ReadExif(mediaTask.FileInfo.FullName);
            // If the file no longer exists, nothing is added, but the pause wait and the task
            // removal still happen.
            AddAllMedia(mediaTask, exif, entityService);
          }

          // Действия по работе с UI
          await pause.WaitWhilePausedAsync();
        } while (false);
      }
      catch (Exception exception)
      {
        EventLogs.WriteLog(exception, ELS.FilesArrayChanged_16);
      }
      finally
      {
        MediaTaskKeeper.Instance.DeleteMediaTask(mediaTask);
      }
    }

    /// <summary>
    /// Deletes each id in mediaTask.MediaIds through DeleteMedia, reporting before the loop, after
    /// each item, and once more with the done flag set to true.
    /// </summary>
    protected async Task DeleteMediaByMediaIds(Guid idTransaction, MediaTask mediaTask, PauseToken pause, IEntityService entityService)
    {
      try
      {
        do
        {
          // Reset at the start, so a cancel sent before this batch began is discarded.
          _deleteCancel = false;
          int AlbumsCount = mediaTask.AlbumIds.Count;
          int MediasCount = mediaTask.MediaIds.Count;
          int deleteMedia = 0;
          int deleteMediaFromPc = 0;

          // Действия с обновлением прогресса на клиенте
          _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, false, "", "");

          // Действия по удалению данных
          foreach (var mediaId in mediaTask.MediaIds)
          {
            // DeleteMedia reads the id from mediaTask, so the current id must be stored there
            // before each call.
            mediaTask.MediaId = mediaId;
            var res = DeleteMedia(mediaTask, entityService);
            // Counts items processed, whether or not an item was found. The deleteMedia count is
            // sent unchanged in each report.
            deleteMediaFromPc++;

            // Действия с обновлением прогресса на клиенте
            _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, false, "", res);

            // Checked only after an item is fully processed and reported, so cancelling stops
            // before the next id, never partway through one.
            if(_deleteCancel)
            {
              break;
            }
          }

          // Действия с обновлением прогресса на клиенте
          _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, true, "", "");

          // Действия по работе с UI
          await pause.WaitWhilePausedAsync();
        } while (false);
      }
      catch (Exception exception)
      {
        EventLogs.WriteLog(exception, ELS.FilesArrayChanged_16);
      }
      finally
      {
        MediaTaskKeeper.Instance.DeleteMediaTask(mediaTask);
      }
    }

    /// <summary>
    /// Same loop, reports and cancel handling as DeleteMediaByMediaIds, but each id from MediaIds
    /// goes to DeleteSmartAlbumItemElements, and its result is sent as the progress text.
    /// </summary>
    protected async Task DeleteSmartAlbumBySmartAlbumIds(Guid idTransaction, MediaTask mediaTask, PauseToken pause, IEntityService entityService)
    {
      try
      {
        do
        {
          _deleteCancel = false;
          int AlbumsCount = mediaTask.AlbumIds.Count;
          int MediasCount = mediaTask.MediaIds.Count;
          int deleteMedia = 0;
          int deleteMediaFromPc = 0;

          // Действия с обновлением прогресса на клиенте
          _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, false, "", "");

          // Действия по удалению данных
          foreach (var mediaId in mediaTask.MediaIds)
          {
            mediaTask.MediaId = mediaId;
            // Unlike DeleteMedia, this call does not depend on the id stored in mediaTask.MediaId.
            var res = _zzToolsCommonService.DeleteSmartAlbumItemElements(mediaId);
            deleteMediaFromPc++;

            // Действия с обновлением прогресса на клиенте
            _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, false, "", res);

            if (_deleteCancel)
            {
              break;
            }
          }

          // Действия с обновлением прогресса на клиенте
          _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, true, "", "");

          // Действия по работе с UI
          await pause.WaitWhilePausedAsync();
        } while (false);
      }
      catch (Exception exception)
      {
        EventLogs.WriteLog(exception, ELS.FilesArrayChanged_16);
      }
      finally
      {
        MediaTaskKeeper.Instance.DeleteMediaTask(mediaTask);
      }
    }

    /// <summary>
    /// Same loop and reports as DeleteMediaByMediaIds, but each item's private state is set through
    /// PrivateMedia. If an exception escapes the loop, it is logged and the closing report with the
    /// done flag is not sent.
    /// </summary>
    protected async Task PriavteMediaByMediaIds(Guid idTransaction, MediaTask mediaTask, PauseToken pause, IEntityService entityService)
    {
      try
      {
        do
        {
          _deleteCancel = false;
          int AlbumsCount = mediaTask.AlbumIds.Count;
          int MediasCount = mediaTask.MediaIds.Count;
          int deleteMedia = 0;
          int deleteMediaFromPc = 0;

          // Действия с обновлением прогресса на клиенте
          _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, false, "", "");

          // Действия по удалению данных
          foreach (var mediaId in mediaTask.MediaIds)
          {
            mediaTask.MediaId = mediaId;
            // PrivateMedia also reads mediaTask.MediaId, which is why it is set on the line above.
            var res = PrivateMedia(mediaTask, entityService);
            deleteMediaFromPc++;

            // Действия с обновлением прогресса на клиенте
            _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, false, "", res);

            if (_deleteCancel)
            {
              break;
            }
          }

          // Действия с обновлением прогресса на клиенте
          _notificationZzToolsCallback.SendDeleteStateToClient(idTransaction, AlbumsCount, MediasCount, deleteMedia, deleteMediaFromPc, true, "", "");

          // Действия по работе с UI
          await pause.WaitWhilePausedAsync();
        } while (false);
      }
      catch (Exception exception)
      {
        EventLogs.WriteLog(exception, ELS.FilesArrayChanged_16);
      }
      finally
      {
        MediaTaskKeeper.Instance.DeleteMediaTask(mediaTask);
      }
    }

    /// <summary>
    /// Only raises the flag; a running batch loop sees it after its current item.
    /// </summary>
    protected async Task DeleteCancelMedias()
    {
      _deleteCancel = true;
    }
    /// <summary>
    /// Hands duplicate detection to the detective service; nothing else is done here.
    /// </summary>
    public void CheckDuplicate()
    {
      _detective.AddTaskDuplicateMedia();
    }

    /// <summary>
    /// Catalogs a file only when no item exists for its path; a known path, even one marked
    /// deleted, is left unchanged.
    /// </summary>
    private void AddOnlyNewMedia(MediaTask mediaTask, Dictionary<string, string> exifFile, IEntityService entityService)
    {
      try
      {
        // Обновляем информацию о сканировании
        _notificationZzToolsCallback.SendScanPathToClient(mediaTask.FileInfo.FullName);

        // Ищем в каталоге
        var mediaItemElement = _zzToolsCommonService.GetMediaItemElementByPath(mediaTask.FileInfo.FullName);

        // Looked up by full path, so the same file under another path counts as new.
        if (mediaItemElement == null)
        {
          var mfile = new Media();

          mfile.Name = mediaTask.FileInfo.Name;
          mfile.Path = mediaTask.FileInfo.FullName;
          mfile.CreationDate = mediaTask.FileInfo.CreationTime;
          mfile.IsImage = true;
          mfile.MediaLength = mediaTask.FileInfo.Length;
          mfile.AddToDBDate = DateTime.Now;
          if (mediaTask.FileInfo.Directory != null)
          {
            mfile.Directory = mediaTask.FileInfo.DirectoryName;
          }
          // EXIF values can overwrite CreationDate, which was just set from the file system time.
          SetExifInformation(ref mfile, exifFile);

          // The store, the recognition request and the album attachment happen under one lock, so
          // they run as one step against other calls on this instance.
          lock (_albumLock)
          {
            // Добавляем папку и файл в базу
            Album parentAlbum = null;
            // Recognition is requested after AddMediaIfNotAdded, so whatever Id that call leaves
            // on mfile is the one sent. The request is sent even if no parent album comes back.
            parentAlbum = entityService.AddMediaIfNotAdded(mfile);

            // Отсылаем медиа на проверку
            ZZEvent.Instance.SendToRecognizeMedia(mfile.Path, mfile.Id);

            // With no parent album, the media is stored but gets no album element, and no progress
            // is sent.
            if (parentAlbum != null)
            {
              // The album is marked not deleted before its element is created, so a new file
              // brings a deleted album back.
              if (parentAlbum.IsDeleted)
              {
                parentAlbum.IsDeleted = false;
              }

              // The returned element's AlbumId links the media element; if it is null, the media
              // element is not added.
              var element = _zzToolsCommonService.AddAlbumItemElements(parentAlbum);
              if (element != null)
              {
                _zzToolsCommonService.AddMediaItemElements(mfile, element.AlbumId);

                // Показали прогресс в UI
                _notificationZzToolsCallback.SendNewMediaToClient(1);
              }
            }
          }
        }
      }
      catch (Exception exception)
      {
        EventLogs.WriteLog(exception, ELS.MediaWork_57);
      }
    }

    /// <summary>
    /// Like AddOnlyNewMedia for new paths, but when a path already has an item whose media is
    /// marked deleted, that item is restored instead.
    /// </summary>
    private void AddAllMedia(MediaTask mediaTask, Dictionary<string, string> exifFile, IEntityService entityService)
    {
      try
      {
        // Обновляем информацию о сканировании
        _notificationZzToolsCallback.SendScanPathToClient(mediaTask.FileInfo.FullName);

        // Ищем медиа в каталоге
        var mediaItemElement = _zzToolsCommonService.GetMediaItemElementByPath(mediaTask.FileInfo.FullName);
        if (mediaItemElement == null) // если не найдено
        {
          var mfile = new Media();

          mfile.Name = mediaTask.FileInfo.Name;
          mfile.Path = mediaTask.FileInfo.FullName;
          mfile.CreationDate = mediaTask.FileInfo.CreationTime;
          mfile.IsImage = true;
          mfile.MediaLength = mediaTask.FileInfo.Length;
          mfile.AddToDBDate = DateTime.Now;
          if (mediaTask.FileInfo.Directory != null)
          {
            mfile.Directory = mediaTask.FileInfo.DirectoryName;
          }
          SetExifInformation(ref mfile, exifFile);

          lock (_albumLock)
          {
            // Добавляем папку и файл в базу
            Album parentAlbum = null;
            parentAlbum = entityService.AddMediaIfNotAdded(mfile);

            // Отсылаем медиа на проверку
            ZZEvent.Instance.SendToRecognizeMedia(mfile.Path, mfile.Id);

            if (parentAlbum != null)
            {
              if (parentAlbum.IsDeleted)
              {
                parentAlbum.IsDeleted = false;
              }

              var element = _zzToolsCommonService.AddAlbumItemElements(parentAlbum);
              if (element != null)
              {
                _zzToolsCommonService.AddMediaItemElements(mfile, element.AlbumId);

                // Показали прогресс в UI
                _notificationZzToolsCallback.SendNewMediaToClient(1);
              }
            }
          }
        }
        else
        {
          // An item that exists and is not deleted, or that has no MediaItems, is left alone.
          if ((mediaItemElement.MediaItems != null) && mediaItemElement.MediaItems.IsDeleted)
          {
            // если каталоге удалено

            lock (_albumLock)
            {
              Album parentAlbum = null;
              AlbumItemElement element = null;

              // ищем родительский альбом
              parentAlbum = entityService.RetrieveAlbumByMediaId(mediaItemElement.MediaItems.Id);
              if (parentAlbum != null)
              {
                // вернули обратно в каталог
                if (parentAlbum.IsDeleted)
                {
                  parentAlbum.IsDeleted = false;
                }
                // добавили flag в альбом
                element = _zzToolsCommonService.AddAlbumItemElements(parentAlbum);
                if (element != null)
                {
                  // вернули обратно в каталоге
                  mediaItemElement.RestoreMediaItem(false, element.AlbumId);
                  // Показали прогресс в UI
                  _notificationZzToolsCallback.SendNewMediaToClient(1);
                }
              }
              else
              {
                // в случае если по какой-то причине не нашли родительский альбом - отправляем на проверку
                parentAlbum = null;
                // Fallback: the existing media record is sent through AddMediaIfNotAdded to get a
                // parent album.
                parentAlbum = entityService.AddMediaIfNotAdded(mediaItemElement.MediaItems);

                if (parentAlbum != null)
                {
                  // вернули обратно в каталог
                  if (parentAlbum.IsDeleted)
                  {
                    parentAlbum.IsDeleted = false;
                  }
                  // добавили flag в альбом
                  element = _zzToolsCommonService.AddAlbumItemElements(parentAlbum);
                  if (element != null)
                  {
                    // вернули обратно в каталоге
                    mediaItemElement.RestoreMediaItem(false, element.AlbumId);
                    // In this branch the media element is added as well as restored; the branch
                    // above only restores it.
                    _zzToolsCommonService.AddMediaItemElements(mediaItemElement.MediaItems, element.AlbumId);

                    // Показали прогресс в UI
                    _notificationZzToolsCallback.SendNewMediaToClient(1);
                  }
                }
              }
            }
          }
        }

      }
      catch (Exception exception)
      {
        EventLogs.WriteLog(exception, ELS.MediaWork_57);
      }
    }

    /// <summary>
    /// Finds one item by id or by path and deletes it from the catalog, and also from the PC when
    /// DeleteFromPc is set. It returns the item's name, or an empty string if nothing matched.
    /// </summary>
    private string DeleteMedia(MediaTask mediaTask, IEntityService entityService)
    {
      string str = string.Empty;
      MediaItemElement item = null;
      // Any WhatDelete value other than these two leaves item null, so nothing is deleted, but the
      // count is still sent.
      switch (mediaTask.WhatDelete)
      {
        case WhatDelete.MediaById:
          item = _zzToolsCommonService.GetMediaItemElementByMediaId(mediaTask.MediaId);
          break;

        case WhatDelete.MediaByPath:
          item = _zzToolsCommonService.GetMediaItemElementByPath(mediaTask.MediaPath);
          break;
      }

      // A lookup that finds nothing leaves the shared count unchanged.
      if (item != null)
      {
        str = item.Name;
        if (mediaTask.DeleteFromPc)
        {
          item.DeleteMediaItemsFromPC(false, entityService);
        }
        else
        {
          item.DeleteMediaItems(false, entityService);
        }
        // The shared item count drops by one per found item, whichever way it was deleted.
        _zzToolsCommonService.MediaItemElementsCount -= 1;
      }

      // Показали прогресс в UI
      _notificationZzToolsCallback.SendMediaItemElementsCountToClient(_zzToolsCommonService.MediaItemElementsCount, MediaTaskKeeper.Instance.TaskCount);

      return str;
    }

    /// <summary>
    /// Sets or clears the private flag on one item found by id or by path, and returns its name, or
    /// an empty string if nothing matched.
    /// </summary>
    private string PrivateMedia(MediaTask mediaTask, IEntityService entityService)
    {
      string str = string.Empty;
      MediaItemElement item = null;
      switch (mediaTask.WhatDelete)
      {
        case WhatDelete.PrivateById:
          item = _zzToolsCommonService.GetMediaItemElementByMediaId(mediaTask.MediaId);
          break;

        case WhatDelete.PrivateByPath:
          item = _zzToolsCommonService.GetMediaItemElementByPath(mediaTask.MediaPath);
          break;
      }

      if (item != null)
      {
        str = item.Name;
        item.PrivateMediaItems(mediaTask.IsPrivate, false, entityService);
        // Making an item private removes it from the visible count (-1); clearing the flag adds it
        // back (+1).
        _zzToolsCommonService.MediaItemElementsCount += mediaTask.IsPrivate ? -1 : 1;
      }

      // Показали прогресс в UI
      _notificationZzToolsCallback.SendMediaItemElementsCountToClient(_zzToolsCommonService.MediaItemElementsCount, MediaTaskKeeper.Instance.TaskCount);

      return str;
    }

    /// <summary>
    /// Copies known EXIF tags onto the media. Each tag has its own try block, so one bad value is
    /// logged and the other tags are still applied.
    /// </summary>
    private void SetExifInformation(ref Media media, Dictionary<string, string> exifFile)
    {
      foreach (var di in exifFile)
      {
        try
        {
          switch (di.Key)
          {
            case "ImageWidth":
              media.Exif_MediaResolution_X = Convert.ToInt32(di.Value);
              break;
            case "ImageHeight":
              media.Exif_MediaResolution_Y = Convert.ToInt32(di.Value);
              break;
            case "CreateDate":
              try
              {
                string tmp = di.Value;
                // The expected layout "yyyy:MM:dd HH:mm:ss" is 19 characters, so longer values are
                // cut to that length. Shorter ones are skipped, and the file system creation date
                // is kept.
                if (tmp.Length > 19)
                {
                  tmp = tmp.Substring(0, 19);
                }
                if (tmp.Length >= 19)
                {
                  // Sets both the EXIF date and CreationDate, so the EXIF time replaces the file's
                  // creation time.
                  DateTime dateTime = DateTime.ParseExact(tmp, "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                  media.Exif_CreationDate = dateTime;
                  media.CreationDate = dateTime;
                }
              }
              catch (Exception ex)
              {
                EventLogs.WriteLog(media.Path , ELS.WriteExifInformation_108);
                EventLogs.WriteLog(ex, ELS.WriteExifInformation_108);
              }
              break;
            case "GPSPosition":
              try
              {
                double latitude;
                double longitude;
                // A value that is not two comma-separated parts gives 0 for both coordinates, and
                // those zeros are still stored.
                ParseGPS(di.Value, out latitude, out longitude);
                media.Exif_GeolocationCoordinates_Lantitude = latitude;
                media.Exif_GeolocationCoordinates_Longitude = longitude;
              }
              catch (Exception ex)
              {
                EventLogs.WriteLog(ex, ELS.WriteExifInformation_109);
              }
              break;
            case "Orientation":
              // Only these four texts are mapped, compared after lowercasing; any other
              // orientation leaves the field unchanged.
              switch (di.Value.ToLower())
              {
                case "rotate 90 cw":
                  media.Exif_OrientationOfCamera = 90;
                  break;
                case "rotate 180 cw":
                  media.Exif_OrientationOfCamera = 180;
                  break;
                case "rotate 270 cw":
                  media.Exif_OrientationOfCamera = 270;
                  break;
                case "horizontal (normal)":
                  media.Exif_OrientationOfCamera = 0;
                  break;
              }
              break;
            case "Make":
              // Make and Model are both appended after a space, starting from the current value.
              // From null, the result is " <make> <model>" with a leading space, and the order
              // follows the dictionary's enumeration.
              media.Exif_ManufacturerAndModelOfCamera = media.Exif_ManufacturerAndModelOfCamera + " " + di.Value;
              break;
            case "Model":
              media.Exif_ManufacturerAndModelOfCamera = media.Exif_ManufacturerAndModelOfCamera + " " + di.Value;
              break;
          }
        }
        catch (Exception ex)
        {
          EventLogs.WriteLog(ex, ELS.WriteExifInformation_56);
        }
      }
    }

    //-----------------------------------------------------------------
    // Parse Composition GPS
    //-----------------------------------------------------------------
    private void ParseGPS(string value, out double latitude, out double longitude)
    {
      // Example: "37 deg 30' 0.00\" N, 122 deg 15' 0.00\" W" splits into two parts, giving 37.5
      // and -122.25.
      var coordinates = value.Split(',');
      if (coordinates.Length == 2)
      {
        latitude = DMSToDecimalDegrees(coordinates[0]);
        longitude = DMSToDecimalDegrees(coordinates[1]);
      }
      else
      {
        latitude = 0;
        longitude = 0;
      }
    }

    /// <summary>
    /// Converts one degrees-minutes-seconds text with a hemisphere letter after the closing double
    /// quote into signed decimal degrees. It returns 0 unless exactly three numbers and a
    /// recognized letter are found.
    /// </summary>
    private double DMSToDecimalDegrees(string _str)
    {
      WENS wens = WENS.East;

      bool Successful = false;
      bool WensDetected = false;
      double Degrees = 0;
      double Minutes = 0;
      double Seconds = 0;

      List<double> list = new List<double>();

      string value = string.Empty;
      bool flag = false;
      // Digits and dots build up a number; any other character ends it. A number at the very end
      // of the string is never ended, so it is not added.
      for (int i = 0; i < _str.Length; i++)
      {
        // Only digits and '.' are collected, so a minus sign is treated as a separator and the
        // sign comes only from the hemisphere letter.
        if (char.IsDigit(_str[i]) || _str[i] == '.')
        {
          value = value + _str[i].ToString();
        }
        else
        {
          flag = true;
        }

        // Runs of separators such as " deg " produce empty values, which are skipped without
        // adding to the list.
        if (flag == true)
        {
          flag = false;

          if (!string.IsNullOrWhiteSpace(value))
          {
            var number = 0.0;

            // If parsing fails, for example on "1.2.3", number is set to 0 and that 0 is still
            // added, keeping the count of numbers.
            double.TryParse(value,
              System.Globalization.NumberStyles.Number,
              System.Globalization.CultureInfo.InvariantCulture.NumberFormat, out number);

            list.Add(number);
          }
          value = string.Empty;
        }
      }

      // For "37 deg 30' 0.00\" W", the numbers are 37, 30 and 0; any count other than three makes
      // the result 0.
      if (list.Count == 3)
      {
        Successful = true;
        Degrees = list[0];
        Minutes = list[1];
        Seconds = list[2];
      }

      // Splitting on the double quote must give exactly two parts, the second being the hemisphere
      // letter; two or more quotes leave no hemisphere detected.
      string[] split = _str.Split('"');

      if (split.Length == 2)
      {
        // Only spaces are trimmed; any other text after the quote does not match and leaves the
        // hemisphere undetected.
        string hemisphere = split[1].ToLower().TrimStart(' ').TrimEnd(' ');
        switch (hemisphere)
        {
          case "w":
            wens = WENS.West;
            WensDetected = true;
            break;
          case "e":
            wens = WENS.East;
            WensDetected = true;
            break;
          case "n":
            wens = WENS.North;
            WensDetected = true;
            break;
          case "s":
            wens = WENS.South;
            WensDetected = true;
            break;
        }
      }

      // Both the three numbers and the hemisphere letter are required; missing either one gives
      // 0.0.
      if (Successful)
      {
        if (WensDetected)
        {
          // Minutes are divided by 60 and seconds by 3600: 37 + 30/60 + 0/3600 = 37.5.
          var result = Degrees + (Minutes / 60) + (Seconds / 3600);

          // West and south give negative degrees, so 37 deg 30' 0" W gives -37.5.
          if ((WENS.West == wens) || (WENS.South == wens))
          {
            return result * (-1.0);
          }
          else
          {
            return result;
          }
        }
      }

      // 0.0 also serves as the failure value, so a failed parse cannot be told apart from a real
      // zero coordinate.
      return 0.0;
    }
  }
}
