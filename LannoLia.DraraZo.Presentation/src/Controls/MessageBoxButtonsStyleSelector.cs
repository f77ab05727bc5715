/*
 * Chooses a button style for each ButtonInfo in a message box from its ZZMessageBoxButton value.
 * Cancel gets the red style, No, NoThanks and OK get the blue one, Cool gets the gray one, and the
 * rest get the normal gray button style. Styles are found by key from the container, and
 * FindResource throws when a key is not reachable.
 */
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// 这个类是 ItemsControl 的 XAML 样式，也就是 Style 的选择器
    /// </summary>
    public class MessageBoxButtonsStyleSelector : StyleSelector
    {
        /// <summary>
        /// 这个类是 Style 的选择器，根据人的选择来决定显示哪种按钮
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is ButtonInfo)
            {
                // The switch is on the ButtonText value, so two buttons with the same value always
                // share a style.
                switch ((item as ButtonInfo).ButtonText)
                {
                    case ZZMessageBoxButton.Cancel:
                        return element.FindResource("RedBLBIStyle") as Style;  //这里是 StyleResources 样式文件里面定义的样式
                    case ZZMessageBoxButton.No:
                    case ZZMessageBoxButton.NoThanks:
                    case ZZMessageBoxButton.OK:
                        return element.FindResource("BlueBLBIStyle") as Style;
                    case ZZMessageBoxButton.Cool:
                        return element.FindResource("GrayBLBIStyle") as Style;
                    case ZZMessageBoxButton.Share:
                    case ZZMessageBoxButton.Yes:
                    default:
                        return element.FindResource("NormalGrayButtonStyle") as Style;
                }
            }
            // Items that are not ButtonInfo still get the normal gray style; only a null item or a
            // non-FrameworkElement container yields null.
            if (element != null && item != null)
                return element.FindResource("NormalGrayButtonStyle") as Style;
            else
                return null;
        }

    }
}
