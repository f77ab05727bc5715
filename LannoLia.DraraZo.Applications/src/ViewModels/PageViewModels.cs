using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Waf.Applications;
using System.Windows.Input;
using System.Windows.Media;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.Helpers;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Services;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Applications.ViewModels
{
    /// <summary>
    /// The main page. The lists that keep a scroll position are asked to reset it through
    /// NeedToRefreshScrollViewFromMainView.
    /// </summary>
    [Export]
    public class MainViewModel : ViewModel<IMainView>
    {
        public delegate void NeedToResetScrollViewDelegate();

        public static event NeedToResetScrollViewDelegate NeedToRefreshScrollViewFromMainView;

        private int _mediaCount;

        private string _currentPage = "Albums";

        [ImportingConstructor]
        public MainViewModel(IMainView view, ITagsView tagsView, ISearchView searchView, IAlbumsListView albumsView, IMediaListView mediaView,
            IMediaImportView importView, ISearchMediaListView searchListView, IFacesView facesView, IMediaTimelineView timelineView,
            IMediaMapView mapView, IMediaPrivateView privateView, IMediaFavoritesView favoritesView) : base(view)
        {
            TagsView = tagsView;
            SearchView = searchView;
            AlbumsView = albumsView;
            MediaView = mediaView;
            ImportView = importView;
            SearchListView = searchListView;
            FacesView = facesView;
            TimelineView = timelineView;
            MapView = mapView;
            PrivateView = privateView;
            FavoritesView = favoritesView;
            ShowPageCommand = new DelegateCommand(page => ShowPage((string)page));
            DeleteCommand = new DelegateCommand(() =>
            {
                IMediaPage page = ShownPage;
                if (page != null && page.SelectedMedias.Count > 0)
                {
                    MessageBox.Confirm("DeleteMediaConfirmationString", () => page.DeleteSelected(false));
                }
            });
            RotateCommand = new DelegateCommand(() =>
            {
                IMediaPage page = ShownPage;
                if (page != null) page.RotateSelected();
            });
            AlbumCoverCommand = new DelegateCommand(() =>
            {
                IMediaPage page = ShownPage;
                if (page != null) page.SetSelectedAsCover();
            });
            SlideShowCommand = new DelegateCommand(() =>
            {
                IMediaPage page = ShownPage;
                if (page != null && SlideShow != null) SlideShow.Start(page.Medias.Select(media => media.MediaItemElement).ToList());
            });
            PreviewCommand = new DelegateCommand(() =>
            {
                IMediaPage page = ShownPage;
                if (page != null && BigPreview != null) BigPreview.Open(page.Medias.Select(media => media.MediaItemElement).ToList(), page.SelectedMedias.Select(media => media.MediaId).FirstOrDefault());
            });
        }

        [Import(AllowDefault = true)]
        public ShellViewModel Shell { get; set; }

        [Import(AllowDefault = true)]
        public IActivationDialogView ActivationDialog { get; set; }

        [Import(AllowDefault = true)]
        public PreferencesViewModel Preferences { get; set; }

        /// <summary>
        /// The view that the preferences' view model set up; the view is made anew for each import.
        /// </summary>
        public IPreferencesView PreferencesDialog
        {
            get { return Preferences != null ? (IPreferencesView)Preferences.View : null; }
        }

        [Import(AllowDefault = true)]
        public IAboutDialogView AboutDialog { get; set; }

        [Import(AllowDefault = true)]
        public IMediaExportView ExportDialog { get; set; }

        [Import(AllowDefault = true)]
        public IHelpLayerView HelpLayer { get; set; }

        /// <summary>
        /// Shows the dialog named: Activation, Preferences, About, Help or Export.
        /// </summary>
        public ICommand ShowDialogCommand
        {
            get
            {
                return new DelegateCommand(name =>
                {
                    IDialogView dialog = (string)name == "Activation" ? ActivationDialog
                        : (string)name == "Preferences" ? PreferencesDialog
                        : (string)name == "About" ? AboutDialog
                        : (string)name == "Help" ? HelpLayer
                        : (IDialogView)ExportDialog;
                    if (dialog != null)
                    {
                        if (Shell != null)
                        {
                            Shell.ShowDialog(dialog);
                        }
                    }
                });
            }
        }

        [Import(AllowDefault = true)]
        public MessageBoxShellViewModel MessageBox { get; set; }

        [Import(AllowDefault = true)]
        public IInitializationWindowView InitializationDialog { get; set; }

        [Import(AllowDefault = true)]
        public StartWizardViewModel StartWizard { get; set; }

        /// <summary>
        /// Shown while the client connects to the service and the catalogue's first sync comes.
        /// </summary>
        public void Connecting()
        {
            if (InitializationDialog != null)
            {
                InitializationDialog.DataContext = this;
                if (Shell != null)
                {
                    Shell.ShowDialog(InitializationDialog);
                }
            }
        }

        /// <summary>
        /// The first sync has come; the start wizard follows when the preferences ask for it.
        /// </summary>
        public void Synchronized()
        {
            if (InitializationDialog != null)
            {
                InitializationDialog.Close();
            }
            if (StartWizard != null && Properties.Settings.Default.ShowMasterAtStartUp)
            {
                StartWizard.IsShown = true;
            }
        }

        [Import(AllowDefault = true)]
        public SlideShowViewModel SlideShow { get; set; }

        [Import(AllowDefault = true)]
        public BigPreviewViewModel BigPreview { get; set; }

        public ICommand DeleteCommand { get; }

        public ICommand RotateCommand { get; }

        public ICommand AlbumCoverCommand { get; }

        public ICommand SlideShowCommand { get; }

        public ICommand PreviewCommand { get; }

        /// <summary>
        /// The page shown, when it lists media.
        /// </summary>
        public IMediaPage ShownPage
        {
            get
            {
                object view = IsMediaPage ? MediaView : IsFavoritesPage ? FavoritesView : IsPrivatePage ? PrivateView
                    : IsSearchListPage ? SearchListView : IsTimelinePage ? TimelineView : IsMapPage ? MapView : null;
                IView shown = view as IView;
                return shown != null ? shown.GetViewModel<IMediaPage>() : null;
            }
        }

        public object TagsView { get; }

        public object SearchView { get; }

        public object AlbumsView { get; }

        public object MediaView { get; }

        public object ImportView { get; }

        public object SearchListView { get; }

        public object FacesView { get; }

        public object TimelineView { get; }

        public object MapView { get; }

        public object PrivateView { get; }

        public object FavoritesView { get; }

        public ICommand ShowPageCommand { get; }

        /// <summary>
        /// The page shown: Albums, Media, Timeline, Faces, Map, Private, Favorites, Import or SearchList.
        /// </summary>
        public string CurrentPage
        {
            get { return _currentPage; }
            private set
            {
                _currentPage = value;
                foreach (string page in new[] { "Albums", "Media", "Timeline", "Faces", "Map", "Private", "Favorites", "Import", "SearchList" })
                {
                    RaisePropertyChanged("Is" + page + "Page");
                }
            }
        }

        public bool IsAlbumsPage => CurrentPage == "Albums";

        public bool IsMediaPage => CurrentPage == "Media";

        public bool IsTimelinePage => CurrentPage == "Timeline";

        public bool IsFacesPage => CurrentPage == "Faces";

        public bool IsMapPage => CurrentPage == "Map";

        public bool IsPrivatePage => CurrentPage == "Private";

        public bool IsFavoritesPage => CurrentPage == "Favorites";

        public bool IsImportPage => CurrentPage == "Import";

        public bool IsSearchListPage => CurrentPage == "SearchList";

        /// <summary>
        /// Shows the page and asks the service for what it lists.
        /// </summary>
        public void ShowPage(string page)
        {
            CurrentPage = page;
            switch (page)
            {
                case "Albums":
                    ZZToolsClient.Instance.GetTopAlbumCollection(Guid.NewGuid());
                    break;
                case "Faces":
                    IView facesView = FacesView as IView;
                    FacesViewModel faces = facesView != null ? facesView.GetViewModel<FacesViewModel>() : null;
                    if (faces != null)
                    {
                        faces.Refresh(50);
                    }
                    break;
                case "Timeline":
                    IView timelineView = TimelineView as IView;
                    MediaTimelineViewModel timeline = timelineView != null ? timelineView.GetViewModel<MediaTimelineViewModel>() : null;
                    if (timeline != null)
                    {
                        timeline.Refresh();
                    }
                    break;
                case "Map":
                    ZZToolsClient.Instance.GetGeoMediaCollection(Guid.NewGuid());
                    break;
                case "Private":
                    ZZToolsClient.Instance.GetPrivateMediaCollection(Guid.NewGuid());
                    break;
                case "Favorites":
                    ZZToolsClient.Instance.GetFavoritesMediaCollection(Guid.NewGuid());
                    break;
            }
        }

        public int MediaCount
        {
            get { return _mediaCount; }
            set { SetProperty(ref _mediaCount, value); }
        }

        /// <summary>
        /// How far the last delete or private change has come: done of all.
        /// </summary>
        public string DeleteState { get; private set; }

        /// <summary>
        /// The same in percent.
        /// </summary>
        public int DeleteProgress { get; private set; }

        /// <summary>
        /// Asks the service to stop the delete or private change under way.
        /// </summary>
        public ICommand DeleteCancelCommand { get; } = new DelegateCommand(() => ZZToolsClient.Instance.DeleteCancel());

        [Import(AllowDefault = true)]
        public IProgressMessageDialogView ProgressDialog { get; set; }

        private bool _isProgressShown;
        private IDialogView _dialogUnderProgress;

        public ObservableCollection<Domain.Media> PhotosThisDay { get; } = new ObservableCollection<Domain.Media>();

        /// <summary>
        /// Shows the progress in its dialog while the change runs, and closes the dialog at its end.
        /// </summary>
        public void ShowDeleteState(int countMedia, int countMediaCurent, bool close)
        {
            DeleteState = close ? string.Empty : countMediaCurent + "/" + countMedia;
            DeleteProgress = countMedia == 0 ? 0 : countMediaCurent * 100 / countMedia;
            RaisePropertyChanged("DeleteState");
            RaisePropertyChanged("DeleteProgress");
            if (ProgressDialog != null && close == _isProgressShown)
            {
                _isProgressShown = !close;
                if (close)
                {
                    ProgressDialog.Hide();
                    // The dialog the change was started from, such as the duplicates, comes back.
                    if (_dialogUnderProgress != null)
                    {
                        Shell.ShowDialog(_dialogUnderProgress);
                    }
                }
                else
                {
                    _dialogUnderProgress = Shell != null && !((System.Windows.UIElement)Shell.MainView).IsEnabled ? Shell.Dialog : null;
                    ProgressDialog.DataContext = this;
                    if (Shell != null)
                    {
                        Shell.ShowDialog(ProgressDialog);
                    }
                }
            }
        }

        private string _scanPath;
        private bool _isScanning;
        private bool _isCpuLoaded;
        private bool _isHddLoaded;

        /// <summary>
        /// The file the service is scanning.
        /// </summary>
        public string ScanPath
        {
            get { return _scanPath; }
            set { SetProperty(ref _scanPath, value); }
        }

        public bool IsScanning
        {
            get { return _isScanning; }
            set { SetProperty(ref _isScanning, value); }
        }

        /// <summary>
        /// The service's scan waits while the processor or the disk is busy.
        /// </summary>
        public bool IsCpuLoaded
        {
            get { return _isCpuLoaded; }
            set { SetProperty(ref _isCpuLoaded, value); }
        }

        public bool IsHddLoaded
        {
            get { return _isHddLoaded; }
            set { SetProperty(ref _isHddLoaded, value); }
        }

        public void CheckPhotoThisDay()
        {
            ZZToolsClient.Instance.CheckPhotoThisDay();
        }

        [Import(AllowDefault = true)]
        public ILastYearView LastYearDialog { get; set; }

        /// <summary>
        /// Shows the photos taken on this day in earlier years, if there are any.
        /// </summary>
        public void ShowPhotosThisDay(IEnumerable<Domain.Media> medias)
        {
            PhotosThisDay.ReplaceWith(medias);
            if (PhotosThisDay.Count > 0 && LastYearDialog != null)
            {
                LastYearDialog.DataContext = this;
                if (Shell != null)
                {
                    Shell.ShowDialog(LastYearDialog);
                }
            }
        }

        public static void RefreshScrollView()
        {
            NeedToResetScrollViewDelegate handler = NeedToRefreshScrollViewFromMainView;
            if (handler != null)
            {
                handler();
            }
        }
    }

    /// <summary>
    /// The top-level albums and the albums of the kind chosen.
    /// </summary>
    [Export]
    public class AlbumsListViewModel : ViewModel<IAlbumsListView>
    {
        public int _oldFirstVisibleIndex = -1;
        public int _oldLastVisibleIndex = -1;
        private Common.AlbumViewLevel _currentAlbumViewLevel;
        private AlbumItemViewModel _selectedMagicAlbum;

        [ImportingConstructor]
        public AlbumsListViewModel(IAlbumsListView view) : base(view)
        {
            OpenAlbumCommand = new DelegateCommand(album =>
            {
                if (album is AlbumItemViewModel item)
                {
                    OpenAlbum(item);
                }
            });
        }

        public ICommand OpenAlbumCommand { get; }

        public ObservableCollection<AlbumItemViewModel> TopAlbums { get; } = new ObservableCollection<AlbumItemViewModel>();

        public ObservableCollection<AlbumItemViewModel> Albums { get; } = new ObservableCollection<AlbumItemViewModel>();

        public Common.AlbumViewLevel CurrentAlbumViewLevel
        {
            get { return _currentAlbumViewLevel; }
            set { SetProperty(ref _currentAlbumViewLevel, value); }
        }

        public bool IsMagicChecked { get; set; }

        public AlbumItemViewModel SelectedMagicAlbum
        {
            get { return _selectedMagicAlbum; }
            set { SetProperty(ref _selectedMagicAlbum, value); }
        }

        /// <summary>
        /// A top-level album opens the albums of its kind (the folder albums for Folders, the
        /// media found for a smart album); an album opens its media.
        /// </summary>
        public void OpenAlbum(AlbumItemViewModel album)
        {
            AlbumItemElement element = album.AlbumItemElement;
            if (element.SmartAlbumId != 0)
            {
                ZZToolsClient.Instance.GetSmartAlbumMediaCollection(Guid.NewGuid(), element.SmartAlbumId);
            }
            else if (CurrentAlbumViewLevel == Common.AlbumViewLevel.TopLevel && element.AlbumId == 0)
            {
                ZZToolsClient.Instance.GetAlbumCollection(Guid.NewGuid(), element.SmartAlbumItemType == SmartAlbumType.Folders ? SmartAlbumType.Folder : element.SmartAlbumItemType);
            }
            else
            {
                ZZToolsClient.Instance.GetMediaCollection(Guid.NewGuid(), element.AlbumId);
            }
        }

        public void ShowTopAlbums(IEnumerable<AlbumItemElement> albums)
        {
            Show(TopAlbums, albums);
            CurrentAlbumViewLevel = Common.AlbumViewLevel.TopLevel;
        }

        public void ShowAlbums(IEnumerable<AlbumItemElement> albums)
        {
            Show(Albums, albums);
            CurrentAlbumViewLevel = Common.AlbumViewLevel.SecondLevel;
        }

        /// <summary>
        /// Asks the service for the covers of the albums in view.
        /// </summary>
        public void GenerateThumbnailsForVisibleItems(int first, int last)
        {
            IList<AlbumItemViewModel> albums = CurrentAlbumViewLevel == Common.AlbumViewLevel.TopLevel ? TopAlbums : Albums;
            for (int i = Math.Max(0, first); i <= last && i < albums.Count; i++)
            {
                AlbumItemElement album = albums[i].AlbumItemElement;
                ZZToolsClient.Instance.SetAlbumChangeToZZTools(new AlbumItemChange
                {
                    AlbumId = album.AlbumId,
                    SmartAlbumId = album.SmartAlbumId,
                    TagId = album.TagId,
                    SmartAlbumType = album.SmartAlbumItemType,
                    AlbumItemChangeState = AlbumItemChangeState.Update,
                    AlbumViewLevel = CurrentAlbumViewLevel == Common.AlbumViewLevel.TopLevel ? Common.AlbumViewLevel.TopLevel : Common.AlbumViewLevel.SecondLevel
                });
            }
        }

        /// <summary>
        /// Shows the preview the service found for the album it was asked about.
        /// </summary>
        public void ShowAlbumPreview(AlbumItemChange change)
        {
            string path = change.IdAndPathPreview.Values.FirstOrDefault();
            AlbumItemViewModel album = (change.AlbumViewLevel == Common.AlbumViewLevel.TopLevel ? TopAlbums : Albums).FirstOrDefault(item =>
                item.SmartAlbumType == change.SmartAlbumType && item.AlbumItemElement.AlbumId == change.AlbumId
                && item.AlbumItemElement.SmartAlbumId == change.SmartAlbumId && item.AlbumItemElement.TagId == change.TagId);
            if (album != null && path != null)
            {
                album.Thumbnail = path;
            }
        }

        /// <summary>
        /// Media found by a scan join the album shown.
        /// </summary>
        public void AddMediasToAlbum(int albumId, Dictionary<int, string> medias)
        {
            foreach (AlbumItemViewModel album in TopAlbums.Concat(Albums).Where(item => item.AlbumItemElement.AlbumId == albumId && albumId != 0))
            {
                album.AddMedias(medias);
            }
        }

        private static void Show(ObservableCollection<AlbumItemViewModel> list, IEnumerable<AlbumItemElement> albums)
        {
            list.ReplaceWith(albums.Select(album => new AlbumItemViewModel(album)));
        }
    }

    /// <summary>
    /// The faces that still need a name, grouped by the person the service guesses: first the
    /// faces it has no guess for ("?"), then a group for each named person with the faces that
    /// may show that person, the likeliest first.
    /// </summary>
    [Export]
    public class FacesViewModel : ViewModel<IFacesView>
    {
        private readonly Dictionary<Guid, int> _hypothesisRequests = new Dictionary<Guid, int>();
        private List<FaceItemElement> _unknownFaces = new List<FaceItemElement>();

        [ImportingConstructor]
        public FacesViewModel(IFacesView view) : base(view)
        {
            NameCommand = new DelegateCommand(() =>
            {
                if (SelectedFace != null && !string.IsNullOrWhiteSpace(NewName))
                {
                    NameFace(SelectedFace, NewName);
                }
            });
            InfoCommand = new DelegateCommand(group =>
            {
                FaceGroup faceGroup = group as FaceGroup;
                TagItemElement person = faceGroup != null ? Persons.FirstOrDefault(item => item.TagId == faceGroup.PersonId) : null;
                if (person != null)
                {
                    if (FaceInfo != null)
                    {
                        FaceInfo.OpenPerson(person);
                    }
                }
                else if (SelectedFace != null)
                {
                    if (FaceInfo != null)
                    {
                        FaceInfo.OpenFace(SelectedFace);
                    }
                }
            });
        }

        /// <summary>
        /// The named persons: the tagging panel's face tags.
        /// </summary>
        [Import(AllowDefault = true)]
        public TagsViewModel Tags { get; set; }

        public FaceItemElement SelectedFace { get; set; }

        public string NewName { get; set; }

        public ICommand NameCommand { get; }

        [Import(AllowDefault = true)]
        public FaceInfoDialogViewModel FaceInfo { get; set; }

        /// <summary>
        /// Opens the person's details: those of the group's person, or a new person for the face
        /// chosen.
        /// </summary>
        public ICommand InfoCommand { get; }

        public ObservableCollection<FaceGroup> FaceGroups { get; } = new ObservableCollection<FaceGroup>();

        /// <summary>
        /// The request of the faces shown; the service's other face lists go to the media list.
        /// </summary>
        public Guid RequestId { get; private set; }

        private IEnumerable<TagItemElement> Persons
        {
            get { return Tags != null ? Tags.FaceCategories.SelectMany(category => category.CategoryWithTag).GroupBy(tag => tag.TagId).Select(tag => tag.First()) : Enumerable.Empty<TagItemElement>(); }
        }

        /// <summary>
        /// Asks for up to count faces that still need a name, the likely persons first, and for
        /// the faces that may show each named person.
        /// </summary>
        public void Refresh(int count)
        {
            RequestId = Guid.NewGuid();
            List<int> shown = FaceGroups.SelectMany(group => group.Faces).Select(face => face.FaceId).ToList();
            ZZToolsClient.Instance.RefreshFaceBundle(RequestId, shown, count, FaceRefreshState.FaceRefreshLastFaceItemElement);
            foreach (TagItemElement person in Persons)
            {
                RefreshHypotheses(person.TagId);
            }
        }

        /// <summary>
        /// Asks again for the faces that may show the person, once the page has asked for faces.
        /// </summary>
        public void RefreshHypotheses(int personId)
        {
            if (RequestId == Guid.Empty)
            {
                return;
            }
            var request = Guid.NewGuid();
            lock (_hypothesisRequests)
            {
                _hypothesisRequests[request] = personId;
            }
            ZZToolsClient.Instance.GetHypothesisCollectionByPerson(request, personId);
        }

        /// <summary>
        /// Names the person on the face; the service makes the person if the name is new.
        /// </summary>
        public static void NameFace(FaceItemElement face, string name)
        {
            ZZToolsClient.Instance.AddNewFace(Guid.NewGuid(), name, face.FaceId, face.FaceItem != null && face.FaceItem.PreviewImage != null ? face.FaceItem.PreviewImage : new byte[0]);
        }

        /// <summary>
        /// The faces that still need a name; those guessed to be a person stand in that person's
        /// group.
        /// </summary>
        public void ShowFaces(IEnumerable<FaceItemElement> faces)
        {
            _unknownFaces = faces.ToList();
            ShowGroup(0, "?", _unknownFaces);
        }

        /// <summary>
        /// The faces the service guesses to be the person asked about, the likeliest first.
        /// </summary>
        public void ShowHypotheses(Guid idTransaction, IEnumerable<FaceItemElement> faces, Dictionary<int, double> hypothesis)
        {
            int personId;
            lock (_hypothesisRequests)
            {
                if (!_hypothesisRequests.TryGetValue(idTransaction, out personId))
                {
                    return;
                }
                _hypothesisRequests.Remove(idTransaction);
            }
            TagItemElement named = Persons.FirstOrDefault(person => person.TagId == personId);
            string name = named != null ? named.Name : null;
            ShowGroup(personId, name, faces.OrderByDescending(face =>
            {
                double probability;
                return hypothesis.TryGetValue(face.FaceId, out probability) ? probability : 0;
            }).ToList());
            ShowGroup(0, "?", _unknownFaces);
        }

        /// <summary>
        /// The face has its person; it leaves the page.
        /// </summary>
        public void FaceNamed(int faceId)
        {
            _unknownFaces.RemoveAll(face => face.FaceId == faceId);
            foreach (FaceGroup group in FaceGroups)
            {
                group.Faces.Where(face => face.FaceId == faceId).ToList().ForEach(face => group.Faces.Remove(face));
            }
        }

        private void ShowGroup(int personId, string name, List<FaceItemElement> faces)
        {
            FaceGroup group = FaceGroups.FirstOrDefault(item => item.PersonId == personId);
            if (personId == 0)
            {
                List<int> guessed = FaceGroups.Where(item => item.PersonId != 0).SelectMany(item => item.Faces).Select(face => face.FaceId).ToList();
                faces = faces.Where(face => !guessed.Contains(face.FaceId)).ToList();
            }
            if (group == null && (personId == 0 || faces.Count > 0))
            {
                group = new FaceGroup(name) { PersonId = personId };
                FaceGroups.Insert(personId == 0 ? 0 : FaceGroups.Count, group);
            }
            else if (group != null && personId != 0 && faces.Count == 0)
            {
                FaceGroups.Remove(group);
                return;
            }
            if (group != null)
            {
                group.Faces.ReplaceWith(faces);
            }
        }

        public class FaceGroup
        {
            public FaceGroup(string name)
            {
                Name = name;
            }

            public string Name { get; }

            /// <summary>
            /// The person the group's faces may show; 0 for the faces with no guess.
            /// </summary>
            public int PersonId { get; set; }

            public ObservableCollection<FaceItemElement> Faces { get; } = new ObservableCollection<FaceItemElement>();
        }
    }

    /// <summary>
    /// The tagging panel: the categories with their tags, and the place map.
    /// </summary>
    [Export]
    public class TagsViewModel : ViewModel<ITagsView>
    {
        private string _autoSearchText;
        private string _testLocation;

        private readonly MediaListViewModel _mediaList;
        private string _message;

        [ImportingConstructor]
        public TagsViewModel(ITagsView view, MediaListViewModel mediaList) : base(view)
        {
            _mediaList = mediaList;
            AddTagCommand = new DelegateCommand(name =>
            {
                if (!string.IsNullOrWhiteSpace(name as string))
                {
                    AddTag((string)name);
                }
            });
            TagSelectedCommand = new DelegateCommand(tag => TagSelectedMedia(((TagItemElement)tag).TagId, true));
            RenameCommand = new DelegateCommand(tag => RenameTag(((TagItemElement)tag).TagId, ((TagItemElement)tag).Name));
            PlaceCommand = new DelegateCommand(PushAddOrTaggingGeoTag);
            mediaList.SelectionChanged += (sender, e) => RefreshTagStates();
        }

        public ICommand AddTagCommand { get; }

        public ICommand TagSelectedCommand { get; }

        /// <summary>
        /// Gives the tag the name edited in the panel's edit mode.
        /// </summary>
        public ICommand RenameCommand { get; }

        /// <summary>
        /// Tags the selection with the place typed, at the position picked on the map.
        /// </summary>
        public ICommand PlaceCommand { get; }

        private bool _isEditMode;

        /// <summary>
        /// The panel shows the tags' names for editing.
        /// </summary>
        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { SetProperty(ref _isEditMode, value); }
        }

        /// <summary>
        /// Asks the service for the tags again, after one was made or its change refused.
        /// </summary>
        public void RefreshTags()
        {
            ZZToolsClient.Instance.GetTagCollection(Guid.NewGuid());
        }

        public IEnumerable<CategoryItemElement> TagCategories
        {
            get { return CategoriesOf(Common.DestinationType.TagT); }
        }

        public IEnumerable<CategoryItemElement> FaceCategories
        {
            get { return CategoriesOf(Common.DestinationType.FaceT); }
        }

        public IEnumerable<CategoryItemElement> PlaceCategories
        {
            get { return CategoriesOf(Common.DestinationType.GeoT); }
        }

        /// <summary>
        /// How many media carry a tag of the tag categories.
        /// </summary>
        public int TaggedMediaCount
        {
            get { return TagCategories.SelectMany(category => category.CategoryWithTag).SelectMany(tag => tag.TagWithMedia).Distinct().Count(); }
        }

        public IEnumerable<string> TagNames
        {
            get { return Categories.SelectMany(category => category.CategoryWithTag).Select(tag => tag.Name).Distinct().ToList(); }
        }

        private IEnumerable<CategoryItemElement> CategoriesOf(Common.DestinationType destination)
        {
            return Categories.Where(category => category.CategoryItem.Destination == (int)destination).ToList();
        }

        /// <summary>
        /// How each tag stands for the selected media.
        /// </summary>
        public Dictionary<int, StateControls> TagStates { get; } = new Dictionary<int, StateControls>();

        /// <summary>
        /// Says in the message box what went wrong.
        /// </summary>
        [Import(AllowDefault = true)]
        public MessageBoxShellViewModel MessageBox { get; set; }

        /// <summary>
        /// The service's word on the last change that went wrong ("existTag", "somethingWrong"),
        /// which names its text.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        /// <summary>
        /// Creates the tag (or finds it by name); the service answers with its id, and the selected
        /// media are tagged with it.
        /// </summary>
        public void AddTag(string name)
        {
            ZZToolsClient.Instance.AddNewTag(Guid.NewGuid(), name);
        }

        public void RenameTag(int tagId, string name)
        {
            ZZToolsClient.Instance.ChangeTag(Guid.NewGuid(), new TagItemChange(tagId, TagItemChangeState.Rename, (Domain.Tag)null) { ChangeName = name });
        }

        public void TagSelectedMedia(int tagId, bool isTagged)
        {
            List<int> mediaIds = _mediaList.SelectedMediaIds;
            if (mediaIds.Count > 0)
            {
                ZZToolsClient.Instance.TagingMedia(Guid.NewGuid(), tagId, mediaIds, MediaAlbumTag.Media,
                    isTagged ? TagWorkState.AddEntityTagItemElement : TagWorkState.DeleteEntityTagItemElement);
            }
        }

        /// <summary>
        /// Asks how the tags stand for the selected media.
        /// </summary>
        public void RefreshTagStates()
        {
            ZZToolsClient.Instance.GetTagInfoForMedia(Guid.NewGuid(), _mediaList.SelectedMediaIds, MediaAlbumTag.Media, false);
        }

        /// <summary>
        /// A tag id -1 with IsChecked false starts a new answer.
        /// </summary>
        public void ShowTagState(StateTagControl state)
        {
            if (state.TagId == -1)
            {
                TagStates.Clear();
            }
            else
            {
                TagStates[state.TagId] = state.StateControl;
            }
            RaisePropertyChanged("TagStates");
        }

        public void TagChanged(TagItemChange change)
        {
            if (change.TagItemChangeState == TagItemChangeState.SomethingWrong)
            {
                Message = change.Message;
                if (MessageBox != null)
                {
                    MessageBox.Show(change.Message, MessageBoxType.Error, null, ZZMessageBoxButton.OK);
                }
                RefreshTags();
                return;
            }
            if (change.TagItemChangeState == TagItemChangeState.PeopleWait)
            {
                RefreshTags();
            }
            if (change.TagItemChangeState == TagItemChangeState.Rename && change.TagItem != null)
            {
                foreach (TagItemElement tag in Categories.SelectMany(category => category.CategoryWithTag).Where(tag => tag.TagId == change.TagId))
                {
                    tag.Name = change.TagItem.Name;
                }
                RaiseTagsChanged();
            }
        }

        public ObservableCollection<CategoryItemElement> Categories { get; } = new ObservableCollection<CategoryItemElement>();

        public ObservableCollection<string> SearchDropDown { get; } = new ObservableCollection<string>();

        // Kept as objects, so that the view model loads where WPF does not exist.
        private object _taggingMap;
        private object _placeaBrowser;

        public GMap.NET.WindowsPresentation.GMapControl TaggingMap
        {
            get { return (GMap.NET.WindowsPresentation.GMapControl)_taggingMap; }
            set { _taggingMap = value; }
        }

        public System.Windows.Controls.WebBrowser PlaceaBrowser
        {
            get { return (System.Windows.Controls.WebBrowser)_placeaBrowser; }
            set { _placeaBrowser = value; }
        }

        public IManagementTaggingAndSearchService ManagementTASS { get; set; } = new ManagementTaggingAndSearchService();

        public string AutoSearchText
        {
            get { return _autoSearchText; }
            set { SetProperty(ref _autoSearchText, value); }
        }

        public string TestLocation
        {
            get { return _testLocation; }
            set { SetProperty(ref _testLocation, value); }
        }

        public void ShowCategories(IEnumerable<CategoryItemElement> categories)
        {
            Categories.ReplaceWith(categories);
            RaiseTagsChanged();
        }

        /// <summary>
        /// Puts the category's tags, as the service sent them, into the category shown.
        /// </summary>
        public void ShowTags(int categoryId, List<TagItemElement> tags)
        {
            CategoryItemElement category = Categories.FirstOrDefault(item => item.CategoryId == categoryId);
            if (category != null)
            {
                category.CategoryWithTag = tags;
                RaiseTagsChanged();
            }
        }

        /// <summary>
        /// The trees and the names show the tags anew.
        /// </summary>
        private void RaiseTagsChanged()
        {
            RaisePropertyChanged("Categories");
            RaisePropertyChanged("TagCategories");
            RaisePropertyChanged("FaceCategories");
            RaisePropertyChanged("PlaceCategories");
            RaisePropertyChanged("TagNames");
        }

        /// <summary>
        /// Offers the names of the tags that contain the keywords.
        /// </summary>
        public void FillSearchDropDownByKeywords(string keywords)
        {
            SearchDropDown.ReplaceWith(Categories.SelectMany(category => category.CategoryWithTag).Select(tag => tag.Name)
                .Where(name => name != null && name.IndexOf(keywords, StringComparison.CurrentCultureIgnoreCase) >= 0).Distinct());
        }

        /// <summary>
        /// Creates the place at the position chosen on the map.
        /// </summary>
        public void PushAddOrTaggingGeoTag()
        {
            if (ManagementTASS != null && !string.IsNullOrEmpty(AutoSearchText))
            {
                AddOrTaggingGeoTag(AutoSearchText, ManagementTASS.CurentCountry, ManagementTASS.CurentLongitude, ManagementTASS.CurentLatitude);
            }
        }

        public void AddOrTaggingGeoTag(string nameTag, string country, double lng, double lat)
        {
            ZZToolsClient.Instance.AddNewGeoTag(Guid.NewGuid(), nameTag, lng, lat, new byte[0]);
        }
    }

    /// <summary>
    /// The search panel: the tags to include, to clarify with and to exclude.
    /// </summary>
    [Export]
    public class SearchViewModel : ViewModel<ISearchView>
    {
        [ImportingConstructor]
        public SearchViewModel(ISearchView view) : base(view)
        {
            IncludeCommand = new DelegateCommand(tag => AddTerm(((TagItemElement)tag).TagId, DataModels.SearchOperation.Include));
            ClarifyCommand = new DelegateCommand(tag => AddTerm(((TagItemElement)tag).TagId, DataModels.SearchOperation.Clarify));
            ExcludeCommand = new DelegateCommand(tag => AddTerm(((TagItemElement)tag).TagId, DataModels.SearchOperation.Exclude));
            SearchCommand = new DelegateCommand(Search);
            ClearCommand = new DelegateCommand(() => Terms.Clear());
            RemoveTermCommand = new DelegateCommand(term => Terms.Remove((SearchItemElement)term));
            CreateSmartAlbumCommand = new DelegateCommand(name =>
            {
                if (!string.IsNullOrWhiteSpace(name as string))
                {
                    CreateSmartAlbum((string)name);
                }
            });
        }

        /// <summary>
        /// The tags to choose from: the tagging panel's.
        /// </summary>
        [Import(AllowDefault = true)]
        public TagsViewModel Tags { get; set; }

        public ICommand IncludeCommand { get; }

        public ICommand ClarifyCommand { get; }

        public ICommand ExcludeCommand { get; }

        public ICommand SearchCommand { get; }

        public ICommand ClearCommand { get; }

        public ICommand RemoveTermCommand { get; }

        public ICommand CreateSmartAlbumCommand { get; }

        public ObservableCollection<SearchItemElement> Terms { get; } = new ObservableCollection<SearchItemElement>();

        /// <summary>
        /// What a tag picked by its name does in the search.
        /// </summary>
        public DataModels.SearchOperation TermOperation { get; set; } = DataModels.SearchOperation.Include;

        public void AddTerm(int tagId, DataModels.SearchOperation searchOperation)
        {
            TagItemElement named = Tags != null ? Tags.Categories.SelectMany(category => category.CategoryWithTag).FirstOrDefault(tag => tag.TagId == tagId) : null;
            Terms.Add(new SearchItemElement
            {
                TagId = tagId, SearchItemOperation = searchOperation, SearchItemObject = Common.SearchModule.SearchObject.TagObject,
                Name = named != null ? named.Name : null
            });
        }

        /// <summary>
        /// Adds the tag of that name, picked in the search box, with the operation chosen.
        /// </summary>
        public void AddTerm(string name)
        {
            TagItemElement tag = Tags != null ? Tags.Categories.SelectMany(category => category.CategoryWithTag).FirstOrDefault(item => item.Name == name) : null;
            if (tag != null)
            {
                AddTerm(tag.TagId, TermOperation);
            }
        }

        public void Search()
        {
            ZZToolsClient.Instance.SearchThisElements(Guid.NewGuid(), Terms.ToList());
        }

        /// <summary>
        /// Keeps the search as a smart album of that name.
        /// </summary>
        public void CreateSmartAlbum(string name)
        {
            ZZToolsClient.Instance.CreateSmartAlbum(Guid.NewGuid(), name, Terms.ToList());
        }
    }

    /// <summary>
    /// The message box over the main page: a text of the client's resources, by its name, and the
    /// buttons that answer it.
    /// </summary>
    [Export]
    public class MessageBoxShellViewModel : ViewModel<IMessageBoxShellView>
    {
        private Action<ZZMessageBoxButton> _answered;

        [ImportingConstructor]
        public MessageBoxShellViewModel(IMessageBoxShellView view) : base(view)
        {
            AnswerCommand = new DelegateCommand(button => Answer(((ButtonInfo)button).ButtonText));
        }

        [Import(AllowDefault = true)]
        public ShellViewModel Shell { get; set; }

        public string Message { get; set; }

        public MessageBoxType MessageBoxType { get; set; }

        public ObservableCollection<ButtonInfo> Buttons { get; } = new ObservableCollection<ButtonInfo>();

        public ICommand AnswerCommand { get; }

        public void Show(string message, MessageBoxType messageBoxType, Action<ZZMessageBoxButton> answered, params ZZMessageBoxButton[] buttons)
        {
            Message = message;
            MessageBoxType = messageBoxType;
            RaisePropertyChanged("Message");
            RaisePropertyChanged("MessageBoxType");
            Buttons.ReplaceWith(buttons.Select(button => new ButtonInfo(button)));
            _answered = answered;
            if (Shell != null)
            {
                Shell.ShowMessage(ViewCore);
            }
        }

        public void Answer(ZZMessageBoxButton button)
        {
            if (Shell != null)
            {
                Shell.CloseMessage();
            }
            Action<ZZMessageBoxButton> answered = _answered;
            _answered = null;
            if (answered != null)
            {
                answered(button);
            }
        }
    }

    public static class MessageBoxShell
    {
        /// <summary>
        /// Asks for a confirmation in the message box, where there is one; the action runs on OK.
        /// </summary>
        public static void Confirm(this MessageBoxShellViewModel messageBox, string message, Action action)
        {
            if (messageBox == null)
            {
                action();
                return;
            }
            messageBox.Show(message, MessageBoxType.Info, button =>
            {
                if (button == ZZMessageBoxButton.OK)
                {
                    action();
                }
            }, ZZMessageBoxButton.OK, ZZMessageBoxButton.Cancel);
        }
    }

    /// <summary>
    /// The import page; its drop zone's border changes colour while something is dragged over it.
    /// It scans the whole computer, a folder or the files dropped, with the size filter chosen,
    /// and imports from a social network, showing that network's view.
    /// </summary>
    [Export]
    public class MediaImportViewModel : ViewModel<IMediaImportView>
    {
        private Brush _dragDropColorBorder;
        private IDialogView _socialNetworkDialog;

        [ImportingConstructor]
        public MediaImportViewModel(IMediaImportView view) : base(view)
        {
            _dragDropColorBorder = DragDropColorFirst;
            FindAllCommand = new DelegateCommand(() => Scan(ScanState.FullScan, new List<string>()));
            SocialNetworkCommand = new DelegateCommand(network => ImportFrom((SocialNetwork)Enum.Parse(typeof(SocialNetwork), (string)network)));
            CloseCommand = new DelegateCommand(() =>
            {
                if (_socialNetworkDialog != null)
                {
                    _socialNetworkDialog.Close();
                }
            });
        }

        public ICommand FindAllCommand { get; }

        /// <summary>
        /// Imports from the social network named: Facebook, Instagram or Flickr.
        /// </summary>
        public ICommand SocialNetworkCommand { get; }

        public ICommand CloseCommand { get; }

        [Import(AllowDefault = true)]
        public ShellViewModel Shell { get; set; }

        [Import(AllowDefault = true)]
        public IFacebookView FacebookView { get; set; }

        [Import(AllowDefault = true)]
        public IFlickrView FlickrView { get; set; }

        [Import(AllowDefault = true)]
        public IInstagramView InstagramView { get; set; }

        /// <summary>
        /// The Instagram view, shown on the page while it imports from Instagram.
        /// </summary>
        public object ShownInstagramView { get; private set; }

        /// <summary>
        /// Scans the files or folders, or with FullScan the whole computer, with the size filter
        /// chosen in the preferences.
        /// </summary>
        public void Scan(ScanState scanState, List<string> paths)
        {
            if (scanState == ScanState.FullScan)
            {
                if (Achievements != null)
                {
                    Achievements.FullScanStarted();
                }
            }
            ZZToolsClient.Instance.ZZToolsScan(scanState, Properties.Settings.Default.ImageSizeFilter, paths);
        }

        [Import(AllowDefault = true)]
        public AchievementViewModel Achievements { get; set; }

        /// <summary>
        /// The Facebook sign-in, shown in the Facebook view.
        /// </summary>
        [Import(AllowDefault = true)]
        public FacebookAuthorizationViewModel FacebookAuthorization { get; set; }

        public SocialNetwork? ImportingFrom { get; private set; }

        public bool IsImporting { get; private set; }

        /// <summary>
        /// The import from the social network ended with nothing imported.
        /// </summary>
        public bool IsNothingImported { get; private set; }

        /// <summary>
        /// Shows the social network's view and asks the service to import from it.
        /// </summary>
        public void ImportFrom(SocialNetwork socialNetwork)
        {
            ImportingFrom = socialNetwork;
            IsImporting = true;
            IsNothingImported = false;
            RaisePropertyChanged("ImportingFrom");
            RaisePropertyChanged("IsNothingImported");
            _socialNetworkDialog = socialNetwork == SocialNetwork.Facebook ? FacebookView : socialNetwork == SocialNetwork.Flickr ? (IDialogView)FlickrView : null;
            ShownInstagramView = socialNetwork == SocialNetwork.Instagram ? InstagramView : null;
            RaisePropertyChanged("ShownInstagramView");
            if (socialNetwork == SocialNetwork.Facebook && FacebookAuthorization != null)
            {
                FacebookAuthorization.IsRefused = false;
            }
            if (_socialNetworkDialog != null)
            {
                _socialNetworkDialog.DataContext = this;
                if (Shell != null)
                {
                    Shell.ShowDialog(_socialNetworkDialog);
                }
            }
            ZZToolsClient.Instance.SocialNetworkScan(socialNetwork);
        }

        public void ShowSocialNetworkState(SocialNetwork socialNetwork, bool isImporting)
        {
            if (socialNetwork == ImportingFrom)
            {
                IsImporting = isImporting;
                RaisePropertyChanged("IsImporting");
            }
        }

        public void SocialNetworkScanComplete(SocialNetwork socialNetwork)
        {
            if (socialNetwork == ImportingFrom)
            {
                IsNothingImported = !IsImporting;
                RaisePropertyChanged("IsNothingImported");
                if (socialNetwork == SocialNetwork.Facebook && FacebookAuthorization != null)
                {
                    FacebookAuthorization.IsRefused = IsNothingImported;
                }
            }
        }

        public Brush DragDropColorFirst { get; } = Brushes.Gray;

        public Brush DragDropColorSecond { get; } = Brushes.DodgerBlue;

        public Brush DragDropColorBorder
        {
            get { return _dragDropColorBorder; }
            set { SetProperty(ref _dragDropColorBorder, value); }
        }
    }

    /// <summary>
    /// The activation dialog: step 0 buys a key, step 1 enters one.
    /// </summary>
    [Export]
    public class ActivationDialogViewModel : ViewModel<IActivationDialogView>
    {
        private int _currentStep;

        [ImportingConstructor]
        public ActivationDialogViewModel(IActivationDialogView view) : base(view)
        {
            ActivateCommand = new DelegateCommand(key => Activate(key as string));
            CloseCommand = new DelegateCommand(() => ViewCore.Close());
        }

        public ICommand ActivateCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// The licence server refused the last key.
        /// </summary>
        public bool IsRefused { get; private set; }

        public int CurrentStep
        {
            get { return _currentStep; }
            set { SetProperty(ref _currentStep, value); }
        }

        public bool IsActivated { get; private set; }

        /// <summary>
        /// Asks the licence server to accept the key.
        /// </summary>
        public bool Activate(string key)
        {
            IsActivated = LicenseServer.LicenseServerClient.Activate(key);
            IsRefused = !IsActivated;
            RaisePropertyChanged("IsActivated");
            RaisePropertyChanged("IsRefused");
            return IsActivated;
        }
    }

    [Export]
    public class AutoUpdaterViewModel : ViewModel<IAutoUpdaterView>
    {
        [ImportingConstructor]
        public AutoUpdaterViewModel(IAutoUpdaterView view) : base(view)
        {
        }

        /// <summary>
        /// The page of release notes that the update window shows.
        /// </summary>
        public static string ChangeLogURL { get; set; }

        public string NewVersion { get; private set; }

        /// <summary>
        /// Asks the update server for a version newer than this one.
        /// </summary>
        public bool CheckForUpdates()
        {
            string newVersion;
            string changeLogUrl;
            bool isNewer = UpdateServer.UpdateServerClient.TryGetUpdate(GetType().Assembly.GetName().Version.ToString(), out newVersion, out changeLogUrl);
            NewVersion = newVersion;
            ChangeLogURL = changeLogUrl;
            return isNewer;
        }
    }

    /// <summary>
    /// The preferences: the language of the program and the size of the pictures imported.
    /// </summary>
    [Export]
    public class PreferencesViewModel : ViewModel<IPreferencesView>
    {
        [ImportingConstructor]
        public PreferencesViewModel(IPreferencesView view) : base(view)
        {
        }

        public IEnumerable<System.Globalization.CultureInfo> Languages { get; } =
            new[] { "en-US", "ru-RU", "uk-UA" }.Select(name => new System.Globalization.CultureInfo(name)).ToList();

        public System.Globalization.CultureInfo Language
        {
            get { return Properties.Settings.Default.Language; }
            set
            {
                Properties.Settings.Default.Language = value;
                Properties.Settings.Default.Save();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The start wizard is shown when the client starts.
        /// </summary>
        public bool IsShowMasterAtStartUp
        {
            get { return Properties.Settings.Default.ShowMasterAtStartUp; }
            set
            {
                Properties.Settings.Default.ShowMasterAtStartUp = value;
                Properties.Settings.Default.Save();
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Only pictures larger than 800 pixels are imported.
        /// </summary>
        public bool IsBigImagesOnly
        {
            get { return Properties.Settings.Default.ImageSizeFilter == ImageSizeFilter.GreaterThan800; }
            set
            {
                Properties.Settings.Default.ImageSizeFilter = value ? ImageSizeFilter.GreaterThan800 : ImageSizeFilter.All;
                Properties.Settings.Default.Save();
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// The help overlay; it closes on a click.
    /// </summary>
    [Export]
    public class HelpLayerViewModel : ViewModel<IHelpLayerView>
    {
        [ImportingConstructor]
        public HelpLayerViewModel(IHelpLayerView view) : base(view)
        {
            CloseCommand = new DelegateCommand(() => ViewCore.Close());
        }

        public ICommand CloseCommand { get; }

        public void SizeChanged()
        {
            RaisePropertyChanged("SizeChanged");
        }
    }

    /// <summary>
    /// The slide show over the photos it is given: every four seconds the next picture fades in
    /// over the previous one.
    /// </summary>
    [Export]
    public class SlideShowViewModel : MediaCollectionViewModel<ISlideShowView>
    {
        private int _index;
        private string _currentPicture;
        private string _previousPicture;
        private System.Windows.Threading.DispatcherTimer _timer;

        [ImportingConstructor]
        public SlideShowViewModel(ISlideShowView view) : base(view)
        {
            // The window is hidden, not closed, so that it can be shown again.
            view.Closing += (sender, e) =>
            {
                e.Cancel = true;
                if (_timer != null)
                {
                    _timer.Stop();
                }
                view.Hide();
            };
        }

        public event EventHandler StartSlideShow;

        public event EventHandler ResetSlideShow;

        public string CurrentPicture
        {
            get { return _currentPicture; }
            private set { SetProperty(ref _currentPicture, value); }
        }

        public string PreviousPicture
        {
            get { return _previousPicture; }
            private set { SetProperty(ref _previousPicture, value); }
        }

        public void Start(IEnumerable<MediaItemElement> medias)
        {
            ShowMedias(medias);
            _index = -1;
            EventHandler handler = ResetSlideShow;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            ViewCore.Show();
            Next();
            if (_timer != null)
            {
                _timer.Stop();
            }
            _timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
            _timer.Tick += (sender, e) => Next();
            _timer.Start();
        }

        public void Next()
        {
            if (Medias.Count == 0)
            {
                return;
            }
            _index = (_index + 1) % Medias.Count;
            PreviousPicture = CurrentPicture;
            CurrentPicture = Medias[_index].MediaItemElement.MediaItems.Path;
            EventHandler handler = StartSlideShow;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
