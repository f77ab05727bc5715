/*
 * Picks the template for one day cell: a past-or-future placeholder, the first available day of a
 * month, or an ordinary day. The choice depends on IsFirstAvailableOfTheMonth, which can change
 * after the cell is built. To handle that, the selector subscribes to the day's PropertyChanged
 * and forces the ContentPresenter to select again when that property changes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.Common;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// DayDataTemplateSelector 是根据每一天的图片情势采用那种模板的模板选择器
    /// </summary>
    public class DayDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// DayDataTemplateSelector 是根据每一天的图片情势采用那种模板的模板选择器
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is DayInfo)
            {
                var dayInfo = item as DayInfo;
                // The handler is declared before it is assigned so the lambda can unsubscribe
                // itself; it fires at most once, and each reselection subscribes a fresh one.
                PropertyChangedEventHandler handler = null;
                handler = (sender, args) =>
                {
                    if (args.PropertyName == "IsFirstAvailableOfTheMonth")
                    {
                        dayInfo.PropertyChanged -= handler;
                        ContentPresenter presenter = (ContentPresenter)container;
                        // Clearing and then restoring the selector makes the presenter run
                        // selection again, since assigning the same value alone raises no change.
                        presenter.ContentTemplateSelector = null;
                        presenter.ContentTemplateSelector = this;
                    }
                };
                dayInfo.PropertyChanged += handler;
                // Placeholder days take priority over the first-available flag.
                if (dayInfo.FakePastOrFutureDayImage != PastOrFutureImage.NotPastOrFutureDay)
                {
                    return element.FindResource("PastOrFutureDayTemplate") as DataTemplate;
                }
                else if (dayInfo.IsFirstAvailableOfTheMonth)
                    return element.FindResource("FirstAvailableOfTheMonthDayTemplate") as DataTemplate;
                else
                    return element.FindResource("OrdinaryDayTemplate") as DataTemplate;
            }
            else
                return null;
        }
    }
}
