using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Common;
using System.Collections.ObjectModel;

namespace LannoLia.DraraZo.Presentation.Converters
{
    /// <summary>
    /// Defines a converter that converts the value of a DateTime object to an AvailableMonth object.
    /// </summary>
    public sealed class DateToMonthConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The list always has twelve entries, January to December, whatever the input.
            ObservableCollection<AvailableMonth> months = new ObservableCollection<AvailableMonth>();
            // A default DateTime is 1 January of year 1, so each entry starts on the first of its
            // month in year 1. The label uses the current thread culture, not the culture
            // parameter.
            DateTime dt = new DateTime();
            for (int i = 1; i <= 12; i++)
            {
                months.Add(new AvailableMonth(dt.ToString("MMM").ToUpper(), dt, false));
                dt = dt.AddMonths(1);
            }

            // A value that is not an IEnumerable<DateTime> leaves every month disabled and in year
            // 1.
            IEnumerable<DateTime> dates = value as IEnumerable<DateTime>;
            if (dates != null)
            {
                int newYear = 0;

                foreach (DateTime date in dates)
                {
                    // Each date enables its month; with several dates in one month, the last one
                    // enumerated is kept. The entry is written back so the change reaches the list
                    // even if AvailableMonth is a value type.
                    AvailableMonth month = months[date.Month - 1];
                    month.IsEnabled = true;
                    month.FullDate = date;
                    months[date.Month - 1] = month;

                    // If the dates span years, the year of the last date wins.
                    newYear = date.Year;
                }

                for(int i = 1; i <= 12; i++)
                {
                    AvailableMonth month = months[i - 1];
                    // Months still in year 1 had no date and are moved into newYear. For example,
                    // with newYear 2014, AddYears(2013) turns 1 March 0001 into 1 March 2014. An
                    // empty sequence leaves newYear at 0 and these dates unchanged.
                    if (month.FullDate.Year == 1)
                    {
                        if (newYear > 0)
                        {
                            month.FullDate = month.FullDate.AddYears(newYear - 1);
                            months[i - 1] = month;
                        }
                        else if (newYear == 0)
                        {
                            month.FullDate = month.FullDate.AddYears(newYear);
                            months[i - 1] = month;
                        }
                    }
            }
            }

            return months;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
