/*
 * Passes the bound value through unchanged in one direction; converting back always throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace LannoLia.DraraZo.Presentation.Converters
{
    public class FoundTagTextConverter  : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No conversion happens: the target receives the same object, including null.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
