/*
 * Data for the timeline strips: DayInfo holds one day's date, a fixed past-or-future marker and a
 * first-of-month flag that notifies bindings when it changes; AvailableMonth pairs a month's
 * display name and date with whether it can be picked.
 */
using System;
using System.Waf.Foundation;

namespace LannoLia.DraraZo.Applications.Common
{
    public enum PastOrFutureImage
    {
        NotPastOrFutureDay,
        PastDay,
        FutureDay
    }

    /// <summary>
    /// A day of the timeline's day strip.
    /// </summary>
    public class DayInfo : Model
    {
        private bool _isFirstAvailableOfTheMonth;

        public DayInfo(DateTime date, PastOrFutureImage fakePastOrFutureDayImage)
        {
            Date = date;
            FakePastOrFutureDayImage = fakePastOrFutureDayImage;
        }

        public DateTime Date { get; }

        /// <summary>
        /// Fixed at construction; only IsFirstAvailableOfTheMonth can change afterwards.
        /// </summary>
        public PastOrFutureImage FakePastOrFutureDayImage { get; }

        public bool IsFirstAvailableOfTheMonth
        {
            get { return _isFirstAvailableOfTheMonth; }
            // SetProperty from the Model base raises PropertyChanged only when the new value
            // differs from the stored one.
            set { SetProperty(ref _isFirstAvailableOfTheMonth, value); }
        }
    }

    /// <summary>
    /// A month of the timeline's month strip; enabled when it has media.
    /// </summary>
    public struct AvailableMonth
    {
        public AvailableMonth(string name, DateTime fullDate, bool isEnabled)
        {
            Name = name;
            FullDate = fullDate;
            IsEnabled = isEnabled;
        }

        public string Name { get; set; }

        public DateTime FullDate { get; set; }

        public bool IsEnabled { get; set; }
    }
}
