/*
 * Derives a preview width from a Media item's EXIF resolution so the preview keeps the image's
 * aspect ratio at the fixed height of 85. The width is X * 85 / Y, so a 4000 x 3000 image gives
 * about 113.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Presentation.Converters
{
    public sealed class PreviewWitdhConverter : IValueConverter
    {
        private const int PreviewHeight = 85;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value, a missing X or Y, or a Y of zero all fall back to a width of 120,
            // which also avoids dividing by zero.
            return value == null 
                ? (object)120 
                : (value as Media).Exif_MediaResolution_X == null || (value as Media).Exif_MediaResolution_Y == null || (value as Media).Exif_MediaResolution_Y == 0 ? (object)120 : (double)(((value as Media).Exif_MediaResolution_X * PreviewHeight) / (value as Media).Exif_MediaResolution_Y).Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var vis = (Visibility)value;
            return vis == Visibility.Visible ? true : false;
        }
    }
}
