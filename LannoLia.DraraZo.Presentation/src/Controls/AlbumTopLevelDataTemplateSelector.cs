/*
 * Chooses the thumbnail template for each top-level album tile from the album view model's
 * SmartAlbumType. Most album kinds get the normal thumbnail template, while recently added and
 * live photo albums get the double-tiled template. Templates are looked up by resource key
 * starting from the container, so they must be defined in resources reachable from it.
 */
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.ViewModels;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// 需要根据相簿的种类使出不同的 DataTemplate
    /// </summary>
    public class AlbumTopLevelDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// 专辑最高层（根目录）的切换样式选择器
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The container is cast once and used as the starting point of every resource lookup
            // below.
            FrameworkElement element = container as FrameworkElement;
            if (item is AlbumItemViewModel)
            {
                switch ((item as AlbumItemViewModel).SmartAlbumType)
                {
                    case SmartAlbumType.AlbumWithPhotos:
                    case SmartAlbumType.Pano:
                    case SmartAlbumType.SelfieAlbum:
                    case SmartAlbumType.ScreenshotAlbam:
                    case SmartAlbumType.SlideShow:
                    case SmartAlbumType.Vodeo:
                    case SmartAlbumType.AnimatedAlbum:
                        // Example: a Pano album resolves the "AlbumNormalThumbnailTemplate" key.
                        return element.FindResource("AlbumNormalThumbnailTemplate") as DataTemplate;

                    //缩略图最上层是双层图片的模板
                    case SmartAlbumType.RecentlyAddedAlbum:
                    case SmartAlbumType.LivePhotoAlbum:
                        return element.FindResource("TopAlbumDoubleTiledThumbnailTemplate") as DataTemplate;
                    default:
                        break;
                }
            }
            // Items that are not AlbumItemViewModel, and album types outside both case lists, fall
            // through to the normal template. A container that is not a FrameworkElement yields
            // null.
            if (element!=null)
                return element.FindResource("AlbumNormalThumbnailTemplate") as DataTemplate;
            else
                return null;
        }
    }
}
