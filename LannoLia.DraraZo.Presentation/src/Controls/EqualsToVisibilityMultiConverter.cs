using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// <para>此类的主要功能是：参数与值比较</para>
    /// <para>如果相同则可见性为 Visible；如果不同则可见性为 Hidden，或者反之。</para>
    /// </summary>
    public class EqualsToVisibilityMultiConverter : IMultiValueConverter
    {

        /// <summary>
        /// 此函数的主要功能是：值与参数比较，若相等，则返回 Visibility.Visible，否则，返回 Visibility.Hidden
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="typeTarget"></param>
        /// <param name="param">参数</param>
        /// <param name="culture"></param>
        /// <returns>Visibility.Visible，或 Visibility.Hidden</returns>
        public object Convert(object[] value, Type typeTarget, object param, CultureInfo culture)
        {
            // At least two values are required. An optional third value forces the match result
            // when it is a true bool; the unset placeholder before its source resolves does not.
            bool visible = Equals(value[0], value[1]);
            if (value.Length == 3 && value[2] is bool)
                visible |= (bool)value[2];
            bool _boolParam;
            // A parameter that parses as true, in any casing, inverts the result. Hidden rather
            // than Collapsed keeps the layout space. Example: values 3, 3 with parameter "True"
            // gives Hidden.
            if (param is string && bool.TryParse(param as string, out _boolParam) && _boolParam)
                return visible ? Visibility.Hidden : Visibility.Visible;
            else
                return visible ? Visibility.Visible : Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] typeTarget, object param, CultureInfo culture)
        {
            return null;
        }
    }
}
