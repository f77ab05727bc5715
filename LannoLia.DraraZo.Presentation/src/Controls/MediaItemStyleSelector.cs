/*
 * Gives the add-more placeholder item its own container style and every other non-null item the
 * photo item style, looking both up by key from the container. TryFindResource returns null for a
 * missing key, and any exception during selection also results in null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.Controls
{
    public class MediaItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// 这个函数起初是为 PhotoItem 看上图还是下图的，但是后来，
        /// 由于加了要求显示空 PhotoItem, 以求与得到语音反馈的 Semantic Zoom 配合工作
        /// 这个选择器就变成了直接替换 PhotoItem 的样式的
        /// LayoutRoot 中会对三种图片（有图片的、空图片、添加图片的 PhotoItem) 作出双击后不同的响应
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            try
            {
                FrameworkElement element = container as FrameworkElement;

                if (element != null && item != null && item is AddMoreMediaItemsViewModel)
                    return element.TryFindResource("AddMoreContainerStyle") as Style;
                
                // Checked after the add-more case, so it covers every other item type.
                if (element != null && item != null)
                    return element.TryFindResource("PhotoItemContainerStyle") as Style;
                
                else
                    return null;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
