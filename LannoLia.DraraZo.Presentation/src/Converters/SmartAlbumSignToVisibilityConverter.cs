using System;
using System.Windows;
using System.Windows.Data;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Defines a converter that converts the AlbumItemViewModel value to a Visibility value.
    /// </summary>
    public sealed class SmartAlbumSignToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values that are not an AlbumItemViewModel, including null, fall through to
            // Collapsed.
            if (value is AlbumItemViewModel)
            {
                // Each parameter is paired with exactly one SmartAlbumType. The comparison is
                // ordinal and case-sensitive, so the XAML parameter must match exactly. For the
                // four online services the item must also have IsSmartAlbum set.
                if (((string)parameter == "FacebookSign")
                        && (((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.Facebook)
                        && (((AlbumItemViewModel)value).IsSmartAlbum == true)
                    )
                    return System.Windows.Visibility.Visible;
                if ((string)parameter == "InstagramSign"
                        && ((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.Instagram
                        && ((AlbumItemViewModel)value).IsSmartAlbum == true
                    )
                    return System.Windows.Visibility.Visible;
                if ((string)parameter == "FlickrSign"
                        && ((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.Flickr
                        && ((AlbumItemViewModel)value).IsSmartAlbum == true
                    )
                    return System.Windows.Visibility.Visible;
                if ((string)parameter == "DropboxSign"
                        && ((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.Dropbox
                        && ((AlbumItemViewModel)value).IsSmartAlbum == true
                    )
                    return System.Windows.Visibility.Visible;
                // Tag-based and user-based albums show their sign from the type alone;
                // IsSmartAlbum is not checked.
                if ((string)parameter == "SmartAlbumByTagSign"
                        && ((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.SmartAlbumByTag
                    )
                    return System.Windows.Visibility.Visible;
                if ((string)parameter == "SmartAlbumByUserSign"
                        && ((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.SmartAlbumByUser
                    )
                    return System.Windows.Visibility.Visible;
            }
            // Every other parameter or item collapses the sign.
            return System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
