using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Waf.Applications;
using System.Windows.Input;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.DataModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Applications.ViewModels
{
    /// <summary>
    /// A page that lists media. The main page's toolbar acts on the media selected on the page
    /// shown.
    /// </summary>
    public interface IMediaPage
    {
        IEnumerable<MediaItemViewModel> Medias { get; }

        List<MediaItemViewModel> SelectedMedias { get; }

        /// <summary>
        /// The media are gone from the catalogue.
        /// </summary>
        void RemoveMedias(ICollection<int> mediaIds);
    }

    /// <summary>
    /// What the toolbar does with the media selected on a page.
    /// </summary>
    public static class MediaPageActions
    {
        /// <summary>
        /// Deletes the selected media from the catalogue, and with fromDisk their files too.
        /// </summary>
        public static void DeleteSelected(this IMediaPage page, bool fromDisk)
        {
            var idTransaction = Guid.NewGuid();
            List<int> mediaIds = page.SelectedMedias.Select(media => media.MediaId).ToList();
            Common.ZZTools.ZZToolsClient.Instance.Callback.Deleting(idTransaction, mediaIds);
            Common.ZZTools.ZZToolsClient.Instance.DeleteMedias(idTransaction, mediaIds, Common.ZZTools.MediaAlbumTag.Media, fromDisk, false);
        }

        /// <summary>
        /// An item of the page; a double click on it opens the large preview over the page's media
        /// at this one.
        /// </summary>
        public static MediaItemViewModel NewItem(this IMediaPage page, MediaItemElement element, BigPreviewViewModel preview)
        {
            var item = new MediaItemViewModel(element);
            item.MediaDoubleClickCommand = new DelegateCommand(() =>
            {
                if (preview != null)
                {
                    preview.Open(page.Medias.Select(media => media.MediaItemElement).ToList(), item.MediaId);
                }
            });
            return item;
        }

        /// <summary>
        /// Turns the selected media a quarter clockwise.
        /// </summary>
        public static void RotateSelected(this IMediaPage page)
        {
            foreach (MediaItemViewModel media in page.SelectedMedias)
            {
                Domain.Media item = media.MediaItemElement.MediaItems;
                item.Exif_OrientationOfCamera = ((item.Exif_OrientationOfCamera.HasValue ? item.Exif_OrientationOfCamera.Value : 0) + 90) % 360;
                SendMediaChange(media);
            }
        }

        /// <summary>
        /// Makes the selected media the cover of its album.
        /// </summary>
        public static void SetSelectedAsCover(this IMediaPage page)
        {
            MediaItemViewModel media = page.SelectedMedias.FirstOrDefault();
            if (media != null)
            {
                Common.ZZTools.ZZToolsClient.Instance.SetAlbumChangeToZZTools(new AlbumItemChange
                {
                    AlbumId = media.MediaItemElement.AlbumId,
                    MediaId = media.MediaId,
                    AlbumItemChangeState = AlbumItemChangeState.ChangeStateCover,
                    AlbumViewLevel = Common.AlbumViewLevel.SecondLevel
                });
            }
        }

        /// <summary>
        /// Sends the service the changes made to the client's copy of the media.
        /// </summary>
        internal static void SendMediaChange(MediaItemViewModel media)
        {
            Common.ZZTools.ZZToolsClient.Instance.SetMediaChangeToZZTools(new MediaItemChange
            {
                MediaItemChangeState = MediaItemChangeState.Update, MediaId = media.MediaId, MediaItem = media.MediaItemElement.MediaItems
            });
        }
    }

    /// <summary>
    /// A view that lists media with thumbnails made for the items in view. The view remembers in
    /// _oldFirstVisibleIndex and _oldLastVisibleIndex the range it last asked for.
    /// </summary>
    public abstract class MediaCollectionViewModel<TView> : ViewModel<TView>, IMediaPage where TView : IView
    {
        public int _oldFirstVisibleIndex = -1;
        public int _oldLastVisibleIndex = -1;
        private bool _isMagicChecked;
        private MediaItemViewModel _selectedMagicMedia;

        protected MediaCollectionViewModel(TView view) : base(view)
        {
            PrivateCommand = new DelegateCommand(mark => MakeSelectedPrivate(bool.Parse((string)mark)));
            FavoriteCommand = new DelegateCommand(mark => MakeSelectedFavorite(bool.Parse((string)mark)));
        }

        public ObservableCollection<MediaItemViewModel> Medias { get; } = new ObservableCollection<MediaItemViewModel>();

        IEnumerable<MediaItemViewModel> IMediaPage.Medias => Medias;

        [Import(AllowDefault = true)]
        public BigPreviewViewModel BigPreview { get; set; }

        /// <summary>
        /// Marks the selected media private (parameter "True") or takes the mark off ("False").
        /// </summary>
        public ICommand PrivateCommand { get; }

        /// <summary>
        /// Marks the selected media as favourites (parameter "True") or takes the mark off ("False").
        /// </summary>
        public ICommand FavoriteCommand { get; }

        public List<MediaItemViewModel> SelectedMedias
        {
            get { return Medias.Where(media => media.IsSelected).ToList(); }
        }

        public List<int> SelectedMediaIds
        {
            get { return SelectedMedias.Select(media => media.MediaId).ToList(); }
        }

        /// <summary>
        /// Media whose private or favourite mark is taken off leave the page, which lists the marked
        /// ones.
        /// </summary>
        public void MakeSelectedPrivate(bool isPrivate)
        {
            Common.ZZTools.ZZToolsClient.Instance.PrivateMedias(Guid.NewGuid(), SelectedMediaIds, Common.ZZTools.MediaAlbumTag.Media, isPrivate, false);
            if (!isPrivate) SelectedMedias.ForEach(media => Medias.Remove(media));
        }

        public void MakeSelectedFavorite(bool isFavorite)
        {
            foreach (MediaItemViewModel media in SelectedMedias)
            {
                media.MediaItemElement.MediaItems.IsFavorite = isFavorite;
                MediaPageActions.SendMediaChange(media);
            }
            if (!isFavorite) SelectedMedias.ForEach(media => Medias.Remove(media));
        }

        public bool IsMagicChecked
        {
            get { return _isMagicChecked; }
            set { SetProperty(ref _isMagicChecked, value); }
        }

        public MediaItemViewModel SelectedMagicMedia
        {
            get { return _selectedMagicMedia; }
            set { SetProperty(ref _selectedMagicMedia, value); }
        }

        /// <summary>
        /// Shows the media the service sent, in place of the ones shown.
        /// </summary>
        public void ShowMedias(IEnumerable<MediaItemElement> mediaItemElements)
        {
            Medias.ReplaceWith(mediaItemElements.Select(element => this.NewItem(element, BigPreview)));
            _oldFirstVisibleIndex = -1;
            _oldLastVisibleIndex = -1;
        }

        /// <summary>
        /// The media are gone from the catalogue.
        /// </summary>
        public virtual void RemoveMedias(ICollection<int> mediaIds)
        {
            Medias.Where(media => mediaIds.Contains(media.MediaId)).ToList().ForEach(media => Medias.Remove(media));
        }

        public void GenerateThumbnailsForVisibleItems(int first, int last)
        {
            LoadThumbnails(Medias, first, last, false);
        }

        protected static void LoadThumbnails(IList<MediaItemViewModel> medias, int first, int last, bool isHighQuality)
        {
            for (int i = Math.Max(0, first); i <= last && i < medias.Count; i++)
            {
                medias[i].IsVisible = true;
                medias[i].LoadThumbnail(isHighQuality);
            }
        }
    }

    /// <summary>
    /// The photos of an album, with the bar of one series and the bar of the faces found in them.
    /// </summary>
    [Export]
    public class MediaListViewModel : MediaCollectionViewModel<IMediaListView>
    {
        private bool _isPanelBuilding;

        [ImportingConstructor]
        public MediaListViewModel(IMediaListView view) : base(view)
        {
            DuplicatesCommand = new DelegateCommand(() =>
            {
                if (SelectedMedias.Count > 0)
                {
                    if (Duplicates != null)
                    {
                        Duplicates.Open(SelectedMedias[0]);
                    }
                }
            });
            FacesCommand = new DelegateCommand(ShowFacesOfSelected);
        }

        /// <summary>
        /// The view tells its selection changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        public void NotifySelectionChanged()
        {
            EventHandler handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The face bar shows the faces of the selected media.
        /// </summary>
        public ICommand FacesCommand { get; }

        public void ShowFacesOfSelected()
        {
            Common.ZZTools.ZZToolsClient.Instance.GetFaceInfoForMedia(Guid.NewGuid(), SelectedMediaIds, Common.ZZTools.MediaAlbumTag.Media, false);
        }

        /// <summary>
        /// The duplicates dialog shows the duplicates of the first selected media.
        /// </summary>
        public ICommand DuplicatesCommand { get; }

        [Import(AllowDefault = true)]
        public MediaDuplicateViewModel Duplicates { get; set; }

        public ObservableCollection<MediaItemViewModel> BarMedias { get; } = new ObservableCollection<MediaItemViewModel>();

        public ObservableCollection<FaceItemElement> Faces { get; } = new ObservableCollection<FaceItemElement>();

        public bool IsPanelBuilding
        {
            get { return _isPanelBuilding; }
            set { SetProperty(ref _isPanelBuilding, value); }
        }

        public void GenerateThumbnailsForVisibleItemsForBar(int first, int last)
        {
            LoadThumbnails(BarMedias, first, last, false);
        }

        /// <summary>
        /// The bar shows the duplicates of the media asked about.
        /// </summary>
        public void ShowDuplicates(IEnumerable<MediaItemElement> mediaItemElements)
        {
            BarMedias.ReplaceWith(mediaItemElements.Select(element => this.NewItem(element, BigPreview)));
        }

        /// <summary>
        /// The media gone leave the bar too.
        /// </summary>
        public override void RemoveMedias(ICollection<int> mediaIds)
        {
            BarMedias.Where(media => mediaIds.Contains(media.MediaId)).ToList().ForEach(media => BarMedias.Remove(media));
            base.RemoveMedias(mediaIds);
        }

        public void ShowFaces(IEnumerable<FaceItemElement> faces)
        {
            Faces.ReplaceWith(faces);
        }

        /// <summary>
        /// The user says the faces in view are no faces.
        /// </summary>
        public void DeleteFAce(List<object> faces)
        {
            foreach (FaceItemElement face in faces.OfType<FaceItemElement>().ToList())
            {
                Common.ZZTools.ZZToolsClient.Instance.ChangeFace(Guid.NewGuid(), new FaceItemChange { FaceId = face.FaceId, FaceItemChangeState = FaceItemChangeState.UnFow });
                Faces.Remove(face);
            }
        }
    }

    [Export]
    public class SearchMediaListViewModel : MediaCollectionViewModel<ISearchMediaListView>
    {
        [ImportingConstructor]
        public SearchMediaListViewModel(ISearchMediaListView view) : base(view)
        {
        }

        public void GenerateThumbnailsForVisibleItemsForBar(int first, int last)
        {
            LoadThumbnails(Medias, first, last, false);
        }
    }

    [Export]
    public class MediaPrivateViewModel : MediaCollectionViewModel<IMediaPrivateView>
    {
        [ImportingConstructor]
        public MediaPrivateViewModel(IMediaPrivateView view) : base(view)
        {
        }
    }

    [Export]
    public class MediaFavoritesViewModel : MediaCollectionViewModel<IMediaFavoritesView>
    {
        [ImportingConstructor]
        public MediaFavoritesViewModel(IMediaFavoritesView view) : base(view)
        {
        }
    }

    /// <summary>
    /// The large preview: the thumbnails of its strip are the full pictures.
    /// </summary>
    [Export]
    public class BigPreviewViewModel : MediaCollectionViewModel<IBigPreviewView>
    {
        private MediaItemViewModel _selectedMedia;

        [ImportingConstructor]
        public BigPreviewViewModel(IBigPreviewView view) : base(view)
        {
            // The window is hidden, not closed, so that it can be shown again.
            view.Closing += (sender, e) =>
            {
                e.Cancel = true;
                view.Hide();
            };
        }

        /// <summary>
        /// The media shown large, in full.
        /// </summary>
        public MediaItemViewModel SelectedMedia
        {
            get { return _selectedMedia; }
            set
            {
                if (value != null)
                {
                    value.LoadThumbnail(true);
                }
                SetProperty(ref _selectedMedia, value);
            }
        }

        /// <summary>
        /// Opens the preview window on the media, at the one chosen.
        /// </summary>
        public void Open(IEnumerable<MediaItemElement> medias, int mediaId)
        {
            ShowMedias(medias);
            MediaItemViewModel selected = Medias.FirstOrDefault(media => media.MediaId == mediaId);
            SelectedMedia = selected != null ? selected : Medias.FirstOrDefault();
            ViewCore.Show();
        }

        public new void GenerateThumbnailsForVisibleItems(int first, int last)
        {
            LoadThumbnails(Medias, first, last, true);
        }
    }

    /// <summary>
    /// The Facebook sign-in: it asks the user to sign in, and says so when Facebook refused.
    /// </summary>
    [Export]
    public class FacebookAuthorizationViewModel : MediaCollectionViewModel<IFacebookAuthorizationView>
    {
        private bool _isRefused;

        [ImportingConstructor]
        public FacebookAuthorizationViewModel(IFacebookAuthorizationView view) : base(view)
        {
        }

        public bool IsRefused
        {
            get { return _isRefused; }
            set
            {
                SetProperty(ref _isRefused, value);
                RaisePropertyChanged("Message");
            }
        }

        /// <summary>
        /// The name of the text shown.
        /// </summary>
        public string Message
        {
            get { return IsRefused ? "FacebookAutorization_unlog" : "FacebookAutorization_body"; }
        }

        public void GenerateThumbnailsForVisibleItemsForBar(int first, int last)
        {
            LoadThumbnails(Medias, first, last, false);
        }
    }

    /// <summary>
    /// The timeline: one group of media a day.
    /// </summary>
    [Export]
    public class MediaTimelineViewModel : ViewModel<IMediaTimelineView>, IMediaPage
    {
        private TimelineGroupDataModel _newSelectedGroup;
        private MediaItemViewModel _selectedMedia;
        private TimelineGroupDataModel _selectedDay;

        [ImportingConstructor]
        public MediaTimelineViewModel(IMediaTimelineView view) : base(view)
        {
        }

        public ObservableCollection<TimelineGroupDataModel> Days { get; } = new ObservableCollection<TimelineGroupDataModel>();

        [Import(AllowDefault = true)]
        public BigPreviewViewModel BigPreview { get; set; }

        private Guid _albumsRequest;
        private readonly HashSet<Guid> _mediaRequests = new HashSet<Guid>();
        private readonly List<MediaItemElement> _medias = new List<MediaItemElement>();

        /// <summary>
        /// Asks for the catalogue's folder albums, then for the media of each.
        /// </summary>
        public void Refresh()
        {
            _albumsRequest = Guid.NewGuid();
            _mediaRequests.Clear();
            _medias.Clear();
            ShowMedias(_medias);
            Common.ZZTools.ZZToolsClient.Instance.GetAlbumCollection(_albumsRequest, SmartAlbumType.Folder);
        }

        /// <summary>
        /// Takes the albums it asked for; false for another request's.
        /// </summary>
        public bool ShowAlbums(Guid idTransaction, IEnumerable<AlbumItemElement> albums)
        {
            if (idTransaction != _albumsRequest)
            {
                return false;
            }
            foreach (AlbumItemElement album in albums)
            {
                var request = Guid.NewGuid();
                _mediaRequests.Add(request);
                Common.ZZTools.ZZToolsClient.Instance.GetMediaCollection(request, album.AlbumId);
            }
            return true;
        }

        /// <summary>
        /// Adds the media of an album it asked for; false for another request's.
        /// </summary>
        public bool AddMedias(Guid idTransaction, IEnumerable<MediaItemElement> mediaItemElements)
        {
            if (!_mediaRequests.Remove(idTransaction))
            {
                return false;
            }
            _medias.AddRange(mediaItemElements);
            ShowMedias(_medias);
            return true;
        }

        public void RemoveMedias(ICollection<int> mediaIds)
        {
            _medias.RemoveAll(media => mediaIds.Contains(media.MediaId));
            ShowMedias(_medias);
        }

        public ICollection<MediaItemViewModel> SelectedMedias { get; } = new ObservableCollection<MediaItemViewModel>();

        IEnumerable<MediaItemViewModel> IMediaPage.Medias => Days.SelectMany(day => day.Medias);

        List<MediaItemViewModel> IMediaPage.SelectedMedias => SelectedMedias.ToList();

        public bool IsMagicChecked { get; set; }

        public TimelineGroupDataModel NewSelectedGroup
        {
            get { return _newSelectedGroup; }
            set { SetProperty(ref _newSelectedGroup, value); }
        }

        public MediaItemViewModel SelectedMedia
        {
            get { return _selectedMedia; }
            set { SetProperty(ref _selectedMedia, value); }
        }

        public TimelineGroupDataModel SelectedDay
        {
            get { return _selectedDay; }
            set { SetProperty(ref _selectedDay, value); }
        }

        /// <summary>
        /// Groups the media by the day they were taken, newest first.
        /// </summary>
        public void ShowMedias(IEnumerable<MediaItemElement> mediaItemElements)
        {
            Days.Clear();
            SelectedMedias.Clear();
            foreach (var day in mediaItemElements.GroupBy(media => (media.MediaItems.Exif_CreationDate.HasValue ? media.MediaItems.Exif_CreationDate.Value : media.MediaItems.CreationDate).Date).OrderByDescending(day => day.Key))
            {
                var group = new TimelineGroupDataModel(day.Key);
                foreach (MediaItemElement media in day)
                {
                    MediaItemViewModel item = this.NewItem(media, BigPreview);
                    item.LoadThumbnail(false);
                    group.Medias.Add(item);
                }
                Days.Add(group);
            }
        }
    }

    /// <summary>
    /// The map of the media that carry coordinates.
    /// </summary>
    [Export]
    public class MediaMapViewModel : MediaCollectionViewModel<IMediaMapView>
    {
        [ImportingConstructor]
        public MediaMapViewModel(IMediaMapView view) : base(view)
        {
        }

        private object _map;

        public GMap.NET.WindowsPresentation.GMapControl Map
        {
            get { return (GMap.NET.WindowsPresentation.GMapControl)_map; }
            set { _map = value; }
        }

        public void Refresh()
        {
            Common.ZZTools.ZZToolsClient.Instance.GetGeoMediaCollection(Guid.NewGuid());
        }

        public void GenerateThumbnailsForVisibleItemsForGmapBar(int first, int last)
        {
            LoadThumbnails(Medias, first, last, false);
        }
    }

    /// <summary>
    /// Exports the selected media of the page shown: copies their files into the target folder,
    /// or, with IsZip, packs them into DraraZo.zip there.
    /// </summary>
    [Export]
    public class MediaExportViewModel : ViewModel<IMediaExportView>
    {
        private readonly MainViewModel _main;
        private int _progress;

        [ImportingConstructor]
        public MediaExportViewModel(IMediaExportView view, MainViewModel main) : base(view)
        {
            _main = main;
            ExportCommand = new DelegateCommand(() =>
            {
                IMediaPage page = _main.ShownPage;
                if (page != null)
                {
                    Export(page.SelectedMedias.Select(media => media.MediaItemElement.MediaItems.Path).ToList(), TargetFolder);
                }
            });
        }

        public ICommand ExportCommand { get; }

        public string TargetFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

        public bool IsZip { get; set; }

        /// <summary>
        /// The share of the files done, in percent.
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            private set { SetProperty(ref _progress, value); }
        }

        public void Export(IList<string> paths, string folder)
        {
            System.IO.Directory.CreateDirectory(folder);
            System.IO.Compression.ZipArchive zip = IsZip
                ? new System.IO.Compression.ZipArchive(System.IO.File.Create(System.IO.Path.Combine(folder, "DraraZo.zip")), System.IO.Compression.ZipArchiveMode.Create)
                : null;
            using (zip)
            {
                for (int i = 0; i < paths.Count; i++)
                {
                    string name = System.IO.Path.GetFileName(paths[i]);
                    if (zip != null)
                    {
                        System.IO.Compression.ZipFileExtensions.CreateEntryFromFile(zip, paths[i], name);
                    }
                    else
                    {
                        System.IO.File.Copy(paths[i], System.IO.Path.Combine(folder, name), true);
                    }
                    Progress = (i + 1) * 100 / paths.Count;
                }
            }
        }
    }
}
