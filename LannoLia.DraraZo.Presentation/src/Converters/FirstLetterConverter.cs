using System;
using System.Globalization;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Groups names by their first letter, upper-cased; an empty name goes under "#".
    /// </summary>
    public class FirstLetterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            return string.IsNullOrEmpty(text) ? "#" : char.ToUpper(text[0], culture).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
