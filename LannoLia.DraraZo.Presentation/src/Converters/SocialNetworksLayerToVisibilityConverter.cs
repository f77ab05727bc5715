using System;
using System.Windows;
using System.Windows.Data;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Defines a converter that converts the AlbumItemViewModel value to a Visibility value.
    /// </summary>
    public sealed class SocialNetworksLayerToVisibilityConverter : IValueConverter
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
                // The parameter names the service this layer belongs to and must be a string or
                // null, since any other type makes the cast throw. The layer shows only when the
                // item's SmartAlbumType matches that service and the item has no Album.
                if (((string)parameter == "Facebook")
                        && (((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.Facebook)
                        && (((AlbumItemViewModel)value).Album == null)
                    )
                    return System.Windows.Visibility.Visible;
                if ((string)parameter == "Instagram"
                        && ((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.Instagram
                        && ((AlbumItemViewModel)value).Album == null
                    )
                    return System.Windows.Visibility.Visible;
                if ((string)parameter == "Flickr"
                        && ((AlbumItemViewModel)value).SmartAlbumType == SmartAlbumType.Flickr
                        && ((AlbumItemViewModel)value).Album == null
                    )
                    return System.Windows.Visibility.Visible;
            }
            // Unknown parameters and unmatched items collapse the element, so it takes no layout
            // space.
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
