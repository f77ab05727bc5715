/*
 * Stands in for the client on the service's duplex channel and records every callback as its
 * method name plus an array of its arguments in parameter order, so that tests read them by index.
 * Tests either wait by name, by a match on the arguments, and by how many calls came before, or
 * they install OnCall to act the moment a call arrives. The recorded list is shared between the
 * threads that deliver callbacks and the test thread. Every access to it therefore takes a lock on
 * the list itself. With UseSynchronizationContext off and ConcurrencyMode.Multiple, callbacks are
 * dispatched concurrently on worker threads, so a test thread blocked in Wait cannot hold them up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace DraraZo.Tests.ZZTools
{
    /// <summary>
    /// The client's side of the duplex channel in the tests: it records every call that reaches
    /// it, and a test waits for the call it expects.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class RecordingCallback : INotificationZZToolsCallback
    {
        /// <summary>
        /// Every call in arrival order; nothing is ever removed, so an index taken through Count
        /// stays valid for the rest of the run.
        /// </summary>
        private readonly List<Tuple<string, object[]>> _calls = new List<Tuple<string, object[]>>();

        /// <summary>
        /// Runs on every call as it arrives.
        /// </summary>
        public Action<string, object[]> OnCall { get; set; }

        /// <summary>
        /// How many calls have reached the client; taken before a request, it tells the calls
        /// that the request caused from those before.
        /// </summary>
        public int Count
        {
            // Read under the same lock as Add, so the value never counts a call that is only half
            // recorded.
            get
            {
                lock (_calls)
                {
                    return _calls.Count;
                }
            }
        }

        /// <summary>
        /// The arguments of the first call of that name recorded after the first since calls that
        /// match; fails after 60 seconds. A request with its own id is told by the id.
        /// </summary>
        public object[] Wait(string name, Func<object[], bool> match = null, int since = 0)
        {
            // Polls every 20 ms against a deadline taken from the clock, and throws a
            // TimeoutException naming the call once the 60 seconds pass. A match that never
            // succeeds therefore costs a full minute before the test fails.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < end)
            {
                object[] found = Find(name, match, since);
                if (found != null)
                {
                    return found;
                }
                Thread.Sleep(20);
            }
            throw new TimeoutException("No " + name + " reached the client.");
        }

        /// <summary>
        /// Non-blocking form of Wait: returns null at once when no matching call has arrived. since
        /// skips that many calls from the start of the list, whatever their names.
        /// </summary>
        public object[] Find(string name, Func<object[], bool> match = null, int since = 0)
        {
            lock (_calls)
            {
                // The match runs under the lock, so it must not wait for other callbacks. An
                // exception thrown in it, such as a failed cast of an argument, propagates to the
                // caller. The recorded argument array itself is returned, not a copy.
                return _calls.Skip(since).Where(call => call.Item1 == name && (match == null || match(call.Item2))).Select(call => call.Item2).FirstOrDefault();
            }
        }

        /// <summary>
        /// Both the list entry and the OnCall handler receive the same args array.
        /// </summary>
        private void Add(string name, params object[] args)
        {
            lock (_calls)
            {
                _calls.Add(Tuple.Create(name, args));
            }
            // Runs after the lock is released, so a handler that calls into the service, as the
            // cancelled delete test does, does not block other callbacks from being recorded or
            // tests from reading. The handler runs on the delivering thread before this callback
            // returns.
            OnCall?.Invoke(name, args);
        }

        /// <summary>
        /// nameof keeps each recorded name equal to the method name that tests pass to Wait as a
        /// string. A call with no arguments is recorded with an empty params array, so its args are
        /// never null.
        /// </summary>
        public void SynchronizationComplete() => Add(nameof(SynchronizationComplete));
        public void AlbumTopCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements) => Add(nameof(AlbumTopCollectionToClient), idTransaction, albumItemElements);
        public void AlbumCollectionToClient(Guid idTransaction, List<AlbumItemElement> albumItemElements) => Add(nameof(AlbumCollectionToClient), idTransaction, albumItemElements);
        public void MediaCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements) => Add(nameof(MediaCollectionToClient), idTransaction, mediaItemElements);
        public void MediaDuplicateCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements) => Add(nameof(MediaDuplicateCollectionToClient), idTransaction, mediaItemElements);
        /// <summary>
        /// Recorded as three arguments: the transaction id, the face list at index 1 and the score
        /// dictionary at index 2.
        /// </summary>
        public void FaceHypothesisToClient(Guid idTransaction, List<FaceItemElement> faceItemElements, Dictionary<int, double> faceItemHypothesis) => Add(nameof(FaceHypothesisToClient), idTransaction, faceItemElements, faceItemHypothesis);
        public void MediaPriavteCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements) => Add(nameof(MediaPriavteCollectionToClient), idTransaction, mediaItemElements);
        public void MediaFavoritesCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements) => Add(nameof(MediaFavoritesCollectionToClient), idTransaction, mediaItemElements);
        public void MediaGeoCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements) => Add(nameof(MediaGeoCollectionToClient), idTransaction, mediaItemElements);
        public void MediaSearchCollectionToClient(Guid idTransaction, List<MediaItemElement> mediaItemElements) => Add(nameof(MediaSearchCollectionToClient), idTransaction, mediaItemElements);
        public void SendMediaChangeToClient(Guid idTransaction, MediaItemChange mediaItemChange) => Add(nameof(SendMediaChangeToClient), idTransaction, mediaItemChange);
        public void AlbumTopCountToClient(SmartAlbumType smartAlbumType, List<int> albumIds) => Add(nameof(AlbumTopCountToClient), smartAlbumType, albumIds);
        public void AlbumTopHideToClient(SmartAlbumType smartAlbumType, AlbumItemElement albumItemElement) => Add(nameof(AlbumTopHideToClient), smartAlbumType, albumItemElement);
        /// <summary>
        /// Arguments keep their parameter order so that index-based reads in the tests line up with
        /// the signature, here album id, state, then the media dictionary.
        /// </summary>
        public void SyncMediasToAlbumToClient(int albumId, CountState isDoState, Dictionary<int, string> mediasCollection) => Add(nameof(SyncMediasToAlbumToClient), albumId, isDoState, mediasCollection);
        public void SyncMediasCountInAlbumToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend) => Add(nameof(SyncMediasCountInAlbumToClient), albumItemElement, smartAlbumType, isAttend);
        public void SendAlbumChangeToClient(AlbumItemChange albumItemChange) => Add(nameof(SendAlbumChangeToClient), albumItemChange);
        public void SyncChangeAlbumCollectionToClient(AlbumItemElement albumItemElement, SmartAlbumType smartAlbumType, CountState isAttend) => Add(nameof(SyncChangeAlbumCollectionToClient), albumItemElement, smartAlbumType, isAttend);
        /// <summary>
        /// args[0] is the media count that the count helper in the tests reads back; the
        /// approximate figure follows at args[1].
        /// </summary>
        public void SendMediaItemElementsCountToClient(int mediaCount, int approxMedia) => Add(nameof(SendMediaItemElementsCountToClient), mediaCount, approxMedia);
        public void SendScanPathToClient(string scanPath) => Add(nameof(SendScanPathToClient), scanPath);
        public void SendCpuAndHddStateToClient(bool cpu, bool hdd) => Add(nameof(SendCpuAndHddStateToClient), cpu, hdd);
        public void SendCoreScanStateToClient(bool state) => Add(nameof(SendCoreScanStateToClient), state);
        public void SendSocialNetworkCurentFindFileAndFindFileCountToClient(SocialNetwork socialNetwork, int curentFile, int findFileCount) => Add(nameof(SendSocialNetworkCurentFindFileAndFindFileCountToClient), socialNetwork, curentFile, findFileCount);
        public void SendSocialNetworkScanCompleteToClient(SocialNetwork socialNetwork) => Add(nameof(SendSocialNetworkScanCompleteToClient), socialNetwork);
        public void SendSocialNetworkStateToClient(SocialNetwork socialNetwork, bool isImporting) => Add(nameof(SendSocialNetworkStateToClient), socialNetwork, isImporting);
        public void SendCategoryItemElementCollectionToClient(Guid idTransaction, List<CategoryItemElement> categoryItemElements) => Add(nameof(SendCategoryItemElementCollectionToClient), idTransaction, categoryItemElements);
        /// <summary>
        /// The tag list sits at index 2 here, after the category id, unlike the collection replies
        /// whose list is at index 1.
        /// </summary>
        public void SendTagItemElementCollectionToClient(Guid idTransaction, int categoryId, List<TagItemElement> tagItemElements) => Add(nameof(SendTagItemElementCollectionToClient), idTransaction, categoryId, tagItemElements);
        public void SendTagStateToClient(Guid idTransaction, StateTagControl stateTagControl) => Add(nameof(SendTagStateToClient), idTransaction, stateTagControl);
        public void SendTagChangeToClient(Guid idTransaction, TagItemChange tagItemChange) => Add(nameof(SendTagChangeToClient), idTransaction, tagItemChange);
        public void FromTagCountToMediaToClient(int mediaId, int tagId, TagTypeState tagType, TagWorkState tagWorkState) => Add(nameof(FromTagCountToMediaToClient), mediaId, tagId, tagType, tagWorkState);
        public void RefreshTagStateToClient() => Add(nameof(RefreshTagStateToClient));
        public void FromTagToMedia(int tagId, int mediaId, TagWorkState tagState) => Add(nameof(FromTagToMedia), tagId, mediaId, tagState);
        public void FaceCollectionToClient(Guid idTransaction, List<FaceItemElement> faceItemElements) => Add(nameof(FaceCollectionToClient), idTransaction, faceItemElements);
        public void SendTagForTaggingCuentMediaToClient(Guid idTransaction, int tagId) => Add(nameof(SendTagForTaggingCuentMediaToClient), idTransaction, tagId);
        /// <summary>
        /// Indices as read by the tests: 0 is the transaction id, 4 is the number of media handled
        /// so far, and 5 is the close flag that ends a delete.
        /// </summary>
        public void SendDeleteStateToClient(Guid idTransaction, int countAlbum, int countMedia, int countAlbumCurent, int countMediaCurent, bool close, string albumMessage, string mediaMessage) => Add(nameof(SendDeleteStateToClient), idTransaction, countAlbum, countMedia, countAlbumCurent, countMediaCurent, close, albumMessage, mediaMessage);
        public void SendNewMediaToClient(int count) => Add(nameof(SendNewMediaToClient), count);
        public void SendNewFaceToClient(int count) => Add(nameof(SendNewFaceToClient), count);
        public void SendHypothesisCountToClent(int tagId, int hypothesisCount) => Add(nameof(SendHypothesisCountToClent), tagId, hypothesisCount);
        public void SendDuplicateToClient(int mediaId, bool isDuplicate) => Add(nameof(SendDuplicateToClient), mediaId, isDuplicate);
        /// <summary>
        /// The parameter has the same name as the method; nameof gives "PhotosThisDayToClient"
        /// either way, so the list is recorded at args[0] under the method's name.
        /// </summary>
        public void PhotosThisDayToClient(List<Media> PhotosThisDayToClient) => Add(nameof(PhotosThisDayToClient), PhotosThisDayToClient);
        public void SendSocialNetworkMessageTransferStateToClient(SocialNetwork socialNetwork, PostToSN status) => Add(nameof(SendSocialNetworkMessageTransferStateToClient), socialNetwork, status);
    }
}
