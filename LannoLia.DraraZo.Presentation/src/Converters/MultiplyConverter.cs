using System;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Defines a multi-converter that multiplies values.
    /// </summary>
    public class MultiplyConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="values">An array of values from the source.</param>
        /// <param name="targetType">The type of the property binding target.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starting at 1.0 means an empty array, or one with no doubles, returns 1.0.
            double value = 1.0;
            for (int i = 0; i < values.Length; i++)
            {
                // Only boxed doubles count. Ints, strings, null and DependencyProperty.UnsetValue
                // are skipped rather than failing. For example, {200.0, "x", 0.5} gives 100.0.
                if (values[i] is double) value *= (double)values[i];
            }

            return value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; any attempt to convert back throws.
            throw new Exception("Not implemented");
        }
    }
}
