/*
 * Gives the scrollable height of a ListBox's templated ScrollViewer, so a binding can size an
 * element by how far the list's content overflows its viewport. The ScrollViewer is looked up by
 * the part name PART_ScrollViewer in the ListBox's template. A null value, a non-ListBox value or
 * a template without that part gives 120.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    public sealed class ListBoxWidgetHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value is ListBox)
            {
                var scrollViewer = (ScrollViewer)((ListBox)value).Template.FindName("PART_ScrollViewer", (ListBox)value);
                if (scrollViewer != null)
                    return scrollViewer.ScrollableHeight;
            }

            return 120;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var vis = (Visibility)value;
            return vis == Visibility.Visible ? true : false;
        }
    }
}
