using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// The client's text of the name a view model gives: the parameter, if any, and the value
    /// make the name. With several values, the first is the name and the others fill the text's
    /// placeholders.
    /// </summary>
    public sealed class ResourceTextConverter : IValueConverter, IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null ? null : Properties.Resources.ResourceManager.GetString(parameter + value.ToString(), Properties.Resources.Culture);
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (string)Convert(values[0], targetType, parameter, culture);
            return text == null ? null : string.Format(text, values.Skip(1).ToArray());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
