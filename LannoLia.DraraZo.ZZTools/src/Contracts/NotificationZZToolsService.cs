/*
 * Relays server-side notifications to one client callback, held in NotificationObject. Every
 * public method follows the same path: if a callback is attached, it calls the callback method of
 * the same name with the same arguments. If that call throws, it clears the callback, logs the
 * exception through Program.WriteLog, and does not rethrow. After one failed delivery, every later
 * notification is skipped silently until something assigns a new callback. The only state kept
 * apart from the callback is two counters, which build up new-media and new-face totals between
 * successful deliveries.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ComponentModel.Composition;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.ZZTools.Contracts
{
	/// <summary>
	/// The Shared creation policy makes MEF give the same instance to every importer of
	/// INotificationZZToolsService. The callback and the two counters below are therefore shared by
	/// all services that send notifications through it.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(INotificationZZToolsService))]
	public class NotificationZZToolsService : INotificationZZToolsService
	{
		/// <summary>
		/// The one attached client callback, or null when none is attached. Any method's catch
		/// block resets it to null, so one failed call on any notification stops all notification
		/// kinds until a caller sets it again.
		/// </summary>
		public INotificationZZToolsCallback NotificationObject
		{ get; set; }

		/// <summary>
		/// This is the pattern every method below repeats. It calls only when a callback exists,
		/// and a missing callback is not an error: the call just does nothing. Both catch blocks do
		/// the same work, so any exception type, communication or other, ends with the callback
		/// dropped and the exception logged.
		/// </summary>
		public void SynchronizationComplete()
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SynchronizationComplete();
				}
				catch (CommunicationException ex)
				{
					// Clearing the callback stops later notifications from calling it again. The
					// exception is swallowed here, so the caller of SynchronizationComplete gets
					// no signal that delivery failed.
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		#region AlbumService NotificationObject

		/// <summary>
		/// Passes idTransaction and the album list through unchanged. An empty or null list is not
		/// checked here and goes to the callback as given.
		/// </summary>
		public void AlbumTopCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.AlbumTopCollectionToClient(idTransaction, albumItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		/// <summary>
		/// Has the same shape as AlbumTopCollectionToClient but calls the callback's
		/// AlbumCollectionToClient. A failure here also silences the top-collection notification
		/// and every other notification.
		/// </summary>
		public void AlbumCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.AlbumCollectionToClient(idTransaction, albumItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		#endregion

		#region MediaService NotificationObject Collection

		/// <summary>
		/// Forwards a media list with its transaction id. As with every method here, nothing is
		/// validated or copied before the call.
		/// </summary>
		public void MediaCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.MediaCollectionToClient(idTransaction, mediaItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Calls the callback's MediaDuplicateCollectionToClient with the same idTransaction and
		/// list it was given.
		/// </summary>
		public void MediaDuplicateCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.MediaDuplicateCollectionToClient(idTransaction, mediaItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards the face list together with a dictionary from int keys to double values. Both
		/// objects are passed as received, with no check that their sizes or keys match.
		/// </summary>
		public void FaceHypothesisToClient(Guid idTransaction, 
                                           List<FaceItemElement> faceItemElements, 
                                           Dictionary<int, double> faceItemHypothesis)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.FaceHypothesisToClient(idTransaction, faceItemElements, faceItemHypothesis);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		/// <summary>
		/// Forwards to the callback member of the same name, spelled exactly as it stands here.
		/// Renaming either side alone breaks the interface match.
		/// </summary>
		public void MediaPriavteCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.MediaPriavteCollectionToClient(idTransaction, mediaItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		/// <summary>
		/// Calls the callback's MediaFavoritesCollectionToClient with its idTransaction and media
		/// list passed through unchanged.
		/// </summary>
		public void MediaFavoritesCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.MediaFavoritesCollectionToClient(idTransaction, mediaItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		/// <summary>
		/// Calls the callback's MediaGeoCollectionToClient with its idTransaction and media list
		/// passed through unchanged.
		/// </summary>
		public void MediaGeoCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.MediaGeoCollectionToClient(idTransaction, mediaItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		/// <summary>
		/// Calls the callback's MediaSearchCollectionToClient with its idTransaction and media list
		/// passed through unchanged.
		/// </summary>
		public void MediaSearchCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.MediaSearchCollectionToClient(idTransaction, mediaItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Sends a single MediaItemChange rather than a list, keyed by the same kind of transaction
		/// id as the collection methods.
		/// </summary>
		public void SendMediaChangeToClient(Guid idTransaction, MediaItemChange mediaItemChange)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendMediaChangeToClient(idTransaction, mediaItemChange);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		#endregion

		#region MediaService NotificationObject

		/// <summary>
		/// Takes a SmartAlbumType and a list of album ids, with no transaction id, and forwards
		/// both unchanged.
		/// </summary>
		public void AlbumTopCountToClient(SmartAlbumType smartAlbumType, List<int> albumIds)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.AlbumTopCountToClient(smartAlbumType, albumIds);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		/// <summary>
		/// Forwards one AlbumItemElement for the given SmartAlbumType, as received.
		/// </summary>
		public void AlbumTopHideToClient(SmartAlbumType smartAlbumType, AlbumItemElement albumItemElement)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.AlbumTopHideToClient(smartAlbumType, albumItemElement);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards an album id, a CountState and a dictionary from int keys to strings. The
		/// dictionary is passed as is, null included.
		/// </summary>
		public void SyncMediasToAlbumToClient(int albumId,
		                                      CountState isDoState,
		                                      Dictionary<int, string> mediasCollection)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SyncMediasToAlbumToClient(albumId, isDoState, mediasCollection);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Takes the same three argument types in the same order as
		/// SyncChangeAlbumCollectionToClient but calls a different callback member, so the two
		/// cannot be swapped.
		/// </summary>
		public void SyncMediasCountInAlbumToClient(
			AlbumItemElement albumItemElement,
			SmartAlbumType smartAlbumType,
			CountState isAttend)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SyncMediasCountInAlbumToClient(albumItemElement, smartAlbumType, isAttend);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// The only album notification that carries just a change object, with no type or
		/// transaction id.
		/// </summary>
		public void SendAlbumChangeToClient(AlbumItemChange albumItemChange)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendAlbumChangeToClient(albumItemChange);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Has a signature identical to SyncMediasCountInAlbumToClient but calls the callback's
		/// SyncChangeAlbumCollectionToClient.
		/// </summary>
		public void SyncChangeAlbumCollectionToClient(
			AlbumItemElement albumItemElement,
			SmartAlbumType smartAlbumType,
			CountState isAttend)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SyncChangeAlbumCollectionToClient(albumItemElement, smartAlbumType, isAttend);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Passes both integers through unchanged. No relation between mediaCount and approxMedia
		/// is enforced here.
		/// </summary>
		public void SendMediaItemElementsCountToClient(int mediaCount, int approxMedia)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendMediaItemElementsCountToClient(mediaCount, approxMedia);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		#endregion

		#region SettingService NotificationObject

		/// <summary>
		/// Forwards the scan path string as given, with no check for null or empty text.
		/// </summary>
		public void SendScanPathToClient(string scanPath)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendScanPathToClient(scanPath);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Sends the two boolean flags in cpu, hdd order. Swapping the arguments at a call site
		/// would not be caught, because both are bool.
		/// </summary>
		public void SendCpuAndHddStateToClient(bool cpu, bool hdd)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendCpuAndHddStateToClient(cpu, hdd);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards a single boolean state.
		/// </summary>
		public void SendCoreScanStateToClient(bool state)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendCoreScanStateToClient(state);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards the SocialNetwork value and two integers in the order given. No check is made
		/// that curentFile stays within findFileCount.
		/// </summary>
		public void SendSocialNetworkCurentFindFileAndFindFileCountToClient(SocialNetwork socialNetwork,
												   int curentFile,
												   int findFileCount)
		{

			if (NotificationObject != null)
				try
				{
					NotificationObject.SendSocialNetworkCurentFindFileAndFindFileCountToClient(socialNetwork, curentFile, findFileCount);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards only the SocialNetwork value.
		/// </summary>
		public void SendSocialNetworkScanCompleteToClient(SocialNetwork socialNetwork)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendSocialNetworkScanCompleteToClient(socialNetwork);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards the SocialNetwork value and the isImporting flag.
		/// </summary>
		public void SendSocialNetworkStateToClient(SocialNetwork socialNetwork, bool isImporting)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendSocialNetworkStateToClient(socialNetwork, isImporting);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		#endregion

		#region TagService NotificationObject
		/// <summary>
		/// Forwards the category list with its transaction id, unchanged.
		/// </summary>
		public void SendCategoryItemElementCollectionToClient(Guid idTransaction, List<CategoryItemElement> categoryItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendCategoryItemElementCollectionToClient(idTransaction, categoryItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// The categoryId travels with the tag list, so the callback receives the category and its
		/// tags in one call.
		/// </summary>
		public void SendTagItemElementCollectionToClient(Guid idTransaction, int categoryId, List<TagItemElement> tagItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendTagItemElementCollectionToClient(idTransaction, categoryId, tagItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards a StateTagControl value keyed by transaction id.
		/// </summary>
		public void SendTagStateToClient(Guid idTransaction, StateTagControl stateTagControl)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendTagStateToClient(idTransaction, stateTagControl);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards a single TagItemChange keyed by transaction id.
		/// </summary>
		public void SendTagChangeToClient(Guid idTransaction, TagItemChange tagItemChange)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendTagChangeToClient(idTransaction, tagItemChange);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Takes mediaId before tagId. FromTagToMedia below takes them in the opposite order, and
		/// both are int, so a mix-up compiles without error.
		/// </summary>
		public void FromTagCountToMediaToClient(int mediaId, int tagId, TagTypeState tagType, TagWorkState tagWorkState)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.FromTagCountToMediaToClient(mediaId, tagId, tagType, tagWorkState);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Takes no arguments. As elsewhere, it does nothing when no callback is attached.
		/// </summary>
		public void RefreshTagStateToClient()
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.RefreshTagStateToClient();
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Takes tagId before mediaId, the reverse of FromTagCountToMediaToClient, and forwards
		/// them in that order.
		/// </summary>
		public void FromTagToMedia(int tagId, int mediaId, TagWorkState tagState)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.FromTagToMedia(tagId, mediaId, tagState);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		#endregion

		#region FaceService NotificationObject
		/// <summary>
		/// Forwards the face list with its transaction id, unchanged.
		/// </summary>
		public void FaceCollectionToClient(Guid idTransaction, List<FaceItemElement> faceItemElements)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.FaceCollectionToClient(idTransaction, faceItemElements);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		/// <summary>
		/// Forwards a transaction id and one tag id. The member name is kept as spelled so it still
		/// matches the callback.
		/// </summary>
		public void SendTagForTaggingCuentMediaToClient(Guid idTransaction, int tagId)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendTagForTaggingCuentMediaToClient(idTransaction, tagId);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
		#endregion

		#region ActionService

        /// <summary>
        /// All eight arguments reach the callback in the same order they are declared. Several are
        /// adjacent ints or strings, so a change to the order on either side would still compile.
        /// </summary>
        public void SendDeleteStateToClient(Guid idTransaction, 
                                            int countAlbum, 
                                            int countMedia, 
                                            int countAlbumCurent, 
                                            int countMediaCurent,
											bool close,
                                            string albumMessage, 
                                            string mediaMessage)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendDeleteStateToClient(idTransaction, 
                                                   countAlbum, countMedia, 
                                                   countAlbumCurent, countMediaCurent, 
                                                   close,
                                                   albumMessage, mediaMessage);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}
    
		#endregion

		#region Other
		/// <summary>
		/// Holds new-media counts that have not yet been delivered to a callback. It starts at zero
		/// and is shared by every caller of this instance.
		/// </summary>
		private int _newMediaCount = 0;
		public void SendNewMediaToClient(int count)
		{
            // The count is added before the null check so that counts reported while no client is
            // attached are kept, not dropped. For example, calls with 3 and then 4 while detached
            // leave 7. A later call with 2, once a callback is set, sends 9.
            _newMediaCount += count;
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendNewMediaToClient(_newMediaCount);
					// The reset happens only after the callback returns. If the call throws, the
					// accumulated total stays and is added to the next count sent after a callback
					// is attached again.
					_newMediaCount = 0;
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Holds new-face counts not yet delivered. It works the same way as _newMediaCount.
		/// </summary>
		private int _newFaceCount = 0;
		public void SendNewFaceToClient(int count)
		{
			// As in SendNewMediaToClient, counts build up while detached. For example, 1, then 1,
			// then 5 sends 7 on the first successful call, after which the counter returns to
			// zero.
			_newFaceCount += count;
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendNewFaceToClient(_newFaceCount);
					// Reset only on success, so a failed delivery keeps the total for the next
					// attempt.
					_newFaceCount = 0;
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards the tag id and hypothesis count. The member name is kept as spelled to match
		/// the callback.
		/// </summary>
		public void SendHypothesisCountToClent(int tagId, int hypothesisCount)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendHypothesisCountToClent(tagId, hypothesisCount);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}

		/// <summary>
		/// Forwards a media id with its duplicate flag.
		/// </summary>
		public void SendDuplicateToClient(int mediaId, bool isDuplicate)
		{
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendDuplicateToClient(mediaId, isDuplicate);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}


		/// <summary>
		/// This one sends a list of Media domain objects rather than item elements. The parameter
		/// has the same name as the method and is passed through unchanged.
		/// </summary>
		public void PhotosThisDayToClient(List<Media> PhotosThisDayToClient)
		{
			if (NotificationObject != null)
				try
				{
                    NotificationObject.PhotosThisDayToClient(PhotosThisDayToClient);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
		}


        /// <summary>
        /// Forwards the SocialNetwork value and a PostToSN status, with the same drop-and-log
        /// handling when the call fails.
        /// </summary>
        public void SendSocialNetworkMessageTransferStateToClient(SocialNetwork socialNetwork, PostToSN status)
        {
			if (NotificationObject != null)
				try
				{
					NotificationObject.SendSocialNetworkMessageTransferStateToClient(socialNetwork, status);
				}
				catch (CommunicationException ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
				catch (Exception ex)
				{
					NotificationObject = null;
					Program.WriteLog(ex);
				}
        }
		#endregion
	}
}
