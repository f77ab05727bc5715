/*
 * Inverts a Visibility binding value. Visible becomes Collapsed, while Collapsed and Hidden both
 * become Visible. ConvertBack applies the same mapping, so a round trip that starts from Hidden
 * comes back as Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    public sealed class InvertedVisibilityToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                if ((Visibility)value == Visibility.Visible)
                    return Visibility.Collapsed;
                if ((Visibility)value == Visibility.Collapsed)
                    return Visibility.Visible;
                if ((Visibility)value == Visibility.Hidden)
                    return Visibility.Visible;
            }

            // Null or any non-Visibility input falls through to Collapsed, which takes the target
            // element out of layout.
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                if ((Visibility)value == Visibility.Visible)
                    return Visibility.Collapsed;
                if ((Visibility)value == Visibility.Collapsed)
                    return Visibility.Visible;
                if ((Visibility)value == Visibility.Hidden)
                    return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
    }
}
