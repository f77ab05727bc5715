/*
 * Converts a bool or nullable bool binding value to a Visibility. True gives Visible. False, null
 * or any non-bool value gives Hidden, so the element keeps its layout space. ConvertBack maps
 * Visible to true and every other Visibility to false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    public sealed class BoolToVisibilityHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var isDefined = false;
            if (value is bool)
                isDefined = (bool)value;

            if (value is bool?)
            {
                var nvalue = (bool?)value;
                isDefined = nvalue.HasValue ? nvalue.Value : false;
            }

            return isDefined ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var vis = (Visibility) value;
            return vis == Visibility.Visible ? true : false;
        }
    }
}
