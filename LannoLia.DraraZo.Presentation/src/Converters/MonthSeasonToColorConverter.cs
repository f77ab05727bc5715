/*
 * Colours a month number by its three-month group, returning a transparent brush for null, unset
 * or out-of-range values; converting back always throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace LannoLia.DraraZo.Presentation.Converters
{
    public sealed class MonthSeasonToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BrushConverter brushConverter = new BrushConverter();
            Brush background = brushConverter.ConvertFromString("#00000000") as SolidColorBrush;

            if (value == null || value == DependencyProperty.UnsetValue)
                return background;

            // The value must be a boxed int; for example 3 falls into the March to May group,
            // while 0 or 13 reach the transparent fallback.
            switch ((int)value)
            {
                // December shares the group of January and February, so the groups wrap across the
                // year end.
                case 1:
                case 2:
                case 12: return brushConverter.ConvertFromString("#FF7cc0da") as SolidColorBrush;
                case 3:
                case 4:
                case 5: return brushConverter.ConvertFromString("#FF87da7c") as SolidColorBrush;
                case 6:
                case 7:
                case 8: return brushConverter.ConvertFromString("#FFe88b28") as SolidColorBrush;
                case 9:
                case 10:
                case 11: return brushConverter.ConvertFromString("#FFa44343") as SolidColorBrush;
            }

            return background;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
