using System.Windows.Controls;
using System.Windows.Data;
using LannoLia.DraraZo.Applications.DataModels;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Defines a converter that converts the SearchOperation value to a string value.
    /// </summary>
    public sealed class SearchOperationConverter : IValueConverter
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

            if (val != null)
            {
                // Matching is on the ToString text, so a SearchOperation value and a string of the
                // same name give the same result.
                if (val.ToString() == "Include") return "Include";
                if (val.ToString() == "Clarify") return "Clarify";
                if (val.ToString() == "Exclude") return "Exclude";
            }

            // Null and any unlisted text give null.
            return null;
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
            if (value != null && value is System.Windows.Controls.ComboBoxItem)
            {
                // The selected ComboBoxItem must have its Tag set, because its ToString is called.
                if (((ComboBoxItem)value).Tag.ToString() == "Include") return SearchOperation.Include;
                if (((ComboBoxItem)value).Tag.ToString() == "Exclude") return SearchOperation.Exclude;
                if (((ComboBoxItem)value).Tag.ToString() == "Clarify") return SearchOperation.Clarify;
            }
            // Any other input, including null or a value that is not a ComboBoxItem, maps to
            // Include, so the source always receives a valid operation.
            return SearchOperation.Include;
        }
    }
}
