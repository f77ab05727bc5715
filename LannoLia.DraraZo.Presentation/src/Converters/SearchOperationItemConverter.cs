using System.Windows.Data;
using LannoLia.DraraZo.Applications.DataModels;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Defines a converter that converts the value of the SearchOperation to Boolean value.
    /// </summary>
    public sealed class SearchOperationItemConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object val = value;

            // A null value or null parameter gives false.
            if (val != null && parameter != null)
            {
                // True when both have the same text, for example SearchOperation.Exclude with the
                // parameter "Exclude". The comparison is ordinal and case-sensitive.
                if (val.ToString() == parameter.ToString()) return true;
                if (val.ToString() == parameter.ToString()) return true;
                if (val.ToString() == parameter.ToString()) return true;
            }

            return false;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; always returns null.
            return null;
        }
    }
}
