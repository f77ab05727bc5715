/*
 * Negates a bool for one-way bindings; a null or non-bool value makes the cast throw, and
 * converting back always throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
