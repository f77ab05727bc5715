using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Waf.Applications;
using System.Windows.Input;
using LannoLia.DraraZo.Applications.Common.CrawlerService;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Applications.Common.ZZTools;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Applications.ViewModels
{
    /// <summary>
    /// The start wizard on the main page: it finds all the photos or those of a folder and tells
    /// how many it found, until the user goes to review them.
    /// </summary>
    [Export]
    public class StartWizardViewModel : ViewModel<IStartWizardView>
    {
        private bool _isShown;
        private bool _isStarted;
        private int _found;

        [ImportingConstructor]
        public StartWizardViewModel(IStartWizardView view) : base(view)
        {
            FindAllCommand = new DelegateCommand(() => Scan(ScanState.FullScan, new List<string>()));
            ReviewCommand = new DelegateCommand(() => IsShown = false);
        }

        /// <summary>
        /// The import page's scans, with the size filter chosen in the preferences.
        /// </summary>
        [Import(AllowDefault = true)]
        public MediaImportViewModel MediaImport { get; set; }

        public ICommand FindAllCommand { get; }

        public ICommand ReviewCommand { get; }

        public bool IsShown
        {
            get { return _isShown; }
            set { SetProperty(ref _isShown, value); }
        }

        /// <summary>
        /// A scan has started; the wizard counts what it finds.
        /// </summary>
        public bool IsStarted
        {
            get { return _isStarted; }
            private set { SetProperty(ref _isStarted, value); }
        }

        public int Found
        {
            get { return _found; }
            private set { SetProperty(ref _found, value); }
        }

        /// <summary>
        /// Scans the whole computer (FullScan) or the folder chosen.
        /// </summary>
        public void Scan(ScanState scanState, List<string> paths)
        {
            Found = 0;
            IsStarted = true;
            if (MediaImport != null)
            {
                MediaImport.Scan(scanState, paths);
            }
        }

        public void MediaFound(int count)
        {
            if (IsShown && IsStarted)
            {
                Found += count;
            }
        }
    }

    /// <summary>
    /// The achievements, each shown once when the catalogue reaches it: 1000 and 5000 photos, all
    /// the photos of a full scan found, and the share of photos that are tagged or private.
    /// </summary>
    [Export]
    public class AchievementViewModel : ViewModel<IAchievementView>
    {
        private bool _isFullScanStarted;

        [ImportingConstructor]
        public AchievementViewModel(IAchievementView view) : base(view)
        {
            CloseCommand = new DelegateCommand(() => ViewCore.Close());
        }

        [Import(AllowDefault = true)]
        public ShellViewModel Shell { get; set; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// The name of the text of the achievement shown.
        /// </summary>
        public string Achievement { get; private set; }

        public int Percent { get; private set; }

        public bool IsReached(string achievement)
        {
            return Properties.Settings.Default.Achievements.Split(',').Contains(achievement);
        }

        public void Reach(string achievement, int percent)
        {
            if (IsReached(achievement))
            {
                return;
            }
            Properties.Settings.Default.Achievements += "," + achievement;
            Properties.Settings.Default.Save();
            Achievement = achievement;
            Percent = percent;
            RaisePropertyChanged("Achievement");
            RaisePropertyChanged("Percent");
            if (Shell != null)
            {
                Shell.ShowDialog(ViewCore);
            }
        }

        public void MediaCount(int count)
        {
            if (count >= 1000)
            {
                Reach("Achievements_CrawlerPhotos_1000", 0);
            }
            if (count >= 5000)
            {
                Reach("Achievements_CrawlerPhotos_5000", 0);
            }
        }

        public void FullScanStarted()
        {
            _isFullScanStarted = true;
        }

        /// <summary>
        /// The scan has stopped: a full scan started here has found all the photos.
        /// </summary>
        public void ScanState(bool isScanning)
        {
            if (!isScanning && _isFullScanStarted)
            {
                _isFullScanStarted = false;
                Reach("Achievements_CrawlerPhotos_All", 0);
            }
        }

        public void Shared(string achievement, int count, int mediaCount)
        {
            if (count > 0 && mediaCount > 0)
            {
                Reach(achievement, Math.Min(100, count * 100 / mediaCount));
            }
        }
    }

    /// <summary>
    /// The duplicates of a media: the media first, then its copies. The user deletes the copies
    /// selected, which leaves the media no longer a duplicate, or asks the service to look again.
    /// </summary>
    [Export]
    public class MediaDuplicateViewModel : MediaCollectionViewModel<IMediaDuplicateView>
    {
        private MediaItemViewModel _media;

        [ImportingConstructor]
        public MediaDuplicateViewModel(IMediaDuplicateView view) : base(view)
        {
            DeleteCommand = new DelegateCommand(() => MessageBox.Confirm("DuplicatesDialogDeleteMessageText", DeleteSelectedCopies));
            RefreshCommand = new DelegateCommand(Refresh);
        }

        [Import(AllowDefault = true)]
        public ShellViewModel Shell { get; set; }

        [Import(AllowDefault = true)]
        public MessageBoxShellViewModel MessageBox { get; set; }

        public ICommand DeleteCommand { get; }

        public ICommand RefreshCommand { get; }

        /// <summary>
        /// The request of the duplicates shown.
        /// </summary>
        public Guid RequestId { get; private set; }

        public void Open(MediaItemViewModel media)
        {
            _media = media;
            Medias.Clear();
            Ask();
            if (Shell != null)
            {
                Shell.ShowDialog(ViewCore);
            }
        }

        public void ShowDuplicates(IEnumerable<MediaItemElement> duplicates)
        {
            ShowMedias(new[] { _media.MediaItemElement }.Concat(duplicates));
            LoadThumbnails(Medias, 0, Medias.Count - 1, false);
        }

        public void DeleteSelectedCopies()
        {
            this.DeleteSelected(false);
            if (SelectedMedias.Count == Medias.Count - 1)
            {
                ZZToolsClient.Instance.IsCheckDuplicate(Medias.Single(media => !media.IsSelected).MediaId, false);
            }
        }

        /// <summary>
        /// The service looks for duplicates again and sends the media's anew.
        /// </summary>
        public void Refresh()
        {
            ZZToolsClient.Instance.RefreshDuplicate();
            Ask();
        }

        private void Ask()
        {
            RequestId = Guid.NewGuid();
            ZZToolsClient.Instance.GetMediaDuplicateCollection(RequestId, _media.MediaId);
        }
    }

    /// <summary>
    /// The person of a face: a new one is made from a face with its name, and a person's name,
    /// e-mail, birthday and description are kept in its tag.
    /// </summary>
    [Export]
    public class FaceInfoDialogViewModel : ViewModel<IFaceInfoDialogView>
    {
        private FaceItemElement _face;
        private TagItemElement _person;

        [ImportingConstructor]
        public FaceInfoDialogViewModel(IFaceInfoDialogView view) : base(view)
        {
            SaveCommand = new DelegateCommand(Save);
            CloseCommand = new DelegateCommand(() => ViewCore.Close());
        }

        [Import(AllowDefault = true)]
        public ShellViewModel Shell { get; set; }

        public ICommand SaveCommand { get; }

        public ICommand CloseCommand { get; }

        public string FirstName { get; set; }

        public string Email { get; set; }

        public DateTime? PersonBirdthDay { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The dialog makes a new person from a face.
        /// </summary>
        public bool IsNewPerson
        {
            get { return _person == null; }
        }

        public void OpenFace(FaceItemElement face)
        {
            _face = face;
            Open(null);
        }

        public void OpenPerson(TagItemElement person)
        {
            _face = null;
            Open(person);
        }

        private void Open(TagItemElement person)
        {
            _person = person;
            Domain.Tag tag = person != null ? person.TagItemItem : null;
            FirstName = tag != null && tag.FirstName != null ? tag.FirstName : person != null ? person.Name : null;
            Email = tag != null ? tag.Email : null;
            PersonBirdthDay = tag == null || tag.PersonBirdthDay == default(DateTime) ? (DateTime?)null : tag.PersonBirdthDay;
            Description = tag != null ? tag.Description : null;
            foreach (string property in new[] { "FirstName", "Email", "PersonBirdthDay", "Description", "IsNewPerson" })
            {
                RaisePropertyChanged(property);
            }
            if (Shell != null)
            {
                Shell.ShowDialog(ViewCore);
            }
        }

        /// <summary>
        /// Makes the person of the face, or keeps the person's details.
        /// </summary>
        public void Save()
        {
            if (_person == null && _face != null && !string.IsNullOrWhiteSpace(FirstName))
            {
                FacesViewModel.NameFace(_face, FirstName);
            }
            else if (_person != null && _person.TagItemItem != null)
            {
                Domain.Tag tag = _person.TagItemItem;
                tag.FirstName = FirstName;
                tag.Email = Email;
                tag.PersonBirdthDay = PersonBirdthDay.HasValue ? PersonBirdthDay.Value : default(DateTime);
                tag.Description = Description;
                ZZToolsClient.Instance.ChangeTag(Guid.NewGuid(), new TagItemChange(_person.TagId, TagItemChangeState.Change, tag));
            }
            ViewCore.Close();
        }
    }
}
