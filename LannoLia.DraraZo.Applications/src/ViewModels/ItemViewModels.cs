using System.Collections.Generic;
using System.Linq;
using System.Waf.Foundation;
using System.Windows.Input;
using LannoLia.DraraZo.Applications.Common.ItemElement;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Applications.ViewModels
{
    /// <summary>
    /// A media as a list shows it. Its thumbnail, the media's path, is given once the item has been
    /// visible; a large preview asks for the full picture.
    /// </summary>
    public class MediaItemViewModel : Model
    {
        private bool _isVisible;
        private bool _isVisibleBig;
        private bool _isSelected;
        private string _thumbnail;

        public MediaItemViewModel(MediaItemElement mediaItemElement)
        {
            MediaItemElement = mediaItemElement;
        }

        public MediaItemElement MediaItemElement { get; }

        public int MediaId
        {
            get { return MediaItemElement.MediaId; }
        }

        public string Name
        {
            get { return MediaItemElement.MediaItems.Name; }
        }

        public bool IsDuplicate
        {
            get { return MediaItemElement.MediaItems.IsDuplicate; }
            set
            {
                MediaItemElement.MediaItems.IsDuplicate = value;
                RaisePropertyChanged();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsVisibleBig
        {
            get { return _isVisibleBig; }
            set { SetProperty(ref _isVisibleBig, value); }
        }

        public string Thumbnail
        {
            get { return _thumbnail; }
            private set { SetProperty(ref _thumbnail, value); }
        }

        public bool IsLowQualityThumbnailLoaded { get; private set; }

        public bool IsHighQualityThumbnailLoaded { get; private set; }

        public ICommand MediaDoubleClickCommand { get; set; }

        public void LoadThumbnail(bool isHighQuality)
        {
            Thumbnail = MediaItemElement.MediaItems.Path;
            IsLowQualityThumbnailLoaded = true;
            IsHighQualityThumbnailLoaded |= isHighQuality;
        }
    }

    /// <summary>
    /// An album as the album lists show it.
    /// </summary>
    public class AlbumItemViewModel : Model
    {
        private string _thumbnail;

        public AlbumItemViewModel(AlbumItemElement albumItemElement)
        {
            AlbumItemElement = albumItemElement;
        }

        public AlbumItemElement AlbumItemElement { get; }

        public string Name
        {
            get { return AlbumItemElement.AlbumName; }
        }

        /// <summary>
        /// Media found by a scan join the album; the first gives it its cover.
        /// </summary>
        public void AddMedias(Dictionary<int, string> medias)
        {
            foreach (var media in medias)
            {
                AlbumItemElement.AlbumWithMedia[media.Key] = media.Value;
            }
            RaisePropertyChanged("Thumbnail");
        }

        public SmartAlbumType SmartAlbumType
        {
            get { return AlbumItemElement.SmartAlbumItemType; }
        }

        public bool IsSmartAlbum
        {
            get { return AlbumItemElement.AlbumItem != null ? AlbumItemElement.AlbumItem.IsSmartAlbum : AlbumItemElement.SmartAlbumId != 0; }
        }

        public Album Album
        {
            get { return AlbumItemElement.AlbumItem; }
        }

        /// <summary>
        /// The path of the cover: the preview the service sent, else the album's cover media, else
        /// its first media.
        /// </summary>
        public string Thumbnail
        {
            get
            {
                Dictionary<int, string> medias = AlbumItemElement.AlbumWithMedia;
                if (_thumbnail != null)
                {
                    return _thumbnail;
                }
                string cover;
                return medias.TryGetValue(Album != null ? Album.PreviewId : 0, out cover) ? cover : medias.Values.FirstOrDefault();
            }
            set { SetProperty(ref _thumbnail, value); }
        }
    }

    /// <summary>
    /// The last tile of a photo grid, which asks for more photos.
    /// </summary>
    public class AddMoreMediaItemsViewModel : Model
    {
    }

    public enum ZZMessageBoxButton
    {
        Cancel,
        No,
        NoThanks,
        OK,
        Cool,
        Share,
        Yes
    }

    public enum MessageBoxType
    {
        Error,
        Info,
        Success
    }

    /// <summary>
    /// A button of the in-window message box.
    /// </summary>
    public class ButtonInfo
    {
        public ButtonInfo(ZZMessageBoxButton buttonText)
        {
            ButtonText = buttonText;
        }

        public ZZMessageBoxButton ButtonText { get; }
    }
}
