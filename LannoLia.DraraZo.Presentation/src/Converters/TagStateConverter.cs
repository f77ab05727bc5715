using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using LannoLia.DraraZo.Applications.Common.ZZTools;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// How a tag (first value, its id) stands for the selected media (second value, the tag
    /// states), as a three-state check: all of them carry it, some do, or none.
    /// </summary>
    public sealed class TagStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var states = values[1] as Dictionary<int, StateControls>;
            StateControls state;
            if (!(values[0] is int) || states == null || !states.TryGetValue((int)values[0], out state))
            {
                return false;
            }
            return state == StateControls.СertainlyActive ? true : state == StateControls.QuestionableActive ? (bool?)null : false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
