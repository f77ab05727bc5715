/*
 * Turns a photo count bound on a tile into tooltip text by formatting the
 * PhotosAtThisDayTooltipText resource with that count. Any value that is not an int is shown as a
 * count of 0, and conversion is one-way.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Presentation.Properties;

namespace LannoLia.DraraZo.Presentation.Controls
{

    /// <summary>
    /// 构造磁贴上显示的照片数量的提示
    /// </summary>
    internal class ItemsCountToTooltipTextValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !(value is int))
                return GetResourceStringByName("PhotosAtThisDayTooltipText", 0);
            else
            return GetResourceStringByName("PhotosAtThisDayTooltipText", (int) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public string GetResourceStringByName(string resourceName, params object[] args)
        {
            string resString = string.Empty;
            // Switches the thread's UI culture to the language in the application settings before
            // the lookup, so CultureInfo.CurrentUICulture below matches it; the change stays on
            // the thread afterwards.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(Applications.Properties.Settings.Default.Language.Name);
            // The args fill the resource's format placeholders, and here the count is the only
            // one.
            resString = string.Format(Properties.Resources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture), args);
            return resString;

        }
    }
}
