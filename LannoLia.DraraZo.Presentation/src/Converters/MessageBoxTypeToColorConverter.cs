/*
 * Maps a MessageBoxType value to a solid brush for display, falling back to the same blue brush
 * used for Info when the value is null, unset or not one of the three handled members; the mapping
 * runs one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Defines a converter that converts the value of the MessageBoxType enumeration to a color value.
    /// </summary>
    public sealed class MessageBoxTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BrushConverter brushConverter = new BrushConverter();
            // A fresh brush is built on each call; this one doubles as the fallback and matches
            // the Info colour.
            Brush background = brushConverter.ConvertFromString("#FF00AEEF") as SolidColorBrush;

            if (value == null || value == DependencyProperty.UnsetValue)
                return background;

            // Any other non-null, set value type, such as a string, makes this cast throw
            // InvalidCastException.
            switch ((LannoLia.DraraZo.Applications.ViewModels.MessageBoxType)value)
            {
                case LannoLia.DraraZo.Applications.ViewModels.MessageBoxType.Error: return brushConverter.ConvertFromString("#FFED1944") as SolidColorBrush;
                case LannoLia.DraraZo.Applications.ViewModels.MessageBoxType.Info: return brushConverter.ConvertFromString("#FF00AEEF") as SolidColorBrush;
                case LannoLia.DraraZo.Applications.ViewModels.MessageBoxType.Success: return brushConverter.ConvertFromString("#FF00A651") as SolidColorBrush;
            }

            return background;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
