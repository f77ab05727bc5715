/*
 * Picks an item container style for a category list. Bundles get a face-category style chosen by
 * their category's Specification, and other items get the general category style.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.DataModels;

#endregion

namespace LannoLia.DraraZo.Presentation.Helper.SSelector
{
    /// <summary>
    /// Provides styles for category items.
    /// </summary>
    public class TagCategoryFaceListBoxItemStyleSelector : StyleSelector
    {

        /// <summary>
        /// Styles are found with FindResource starting from the container, so every key must
        /// resolve in its resource scope or the call throws. The as cast gives null for a key that
        /// names something other than a Style.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            FrameworkElement feContainer = container as FrameworkElement;
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);

            TagBundle tagbund = null;
            if (item is TagBundle)
            {
                tagbund = ((TagBundle)item);
                // Each of the four known Specification values maps to its own style, and any other
                // value falls through to TagOtherFaceListBoxItem.
                if (tagbund.Category.Specification == "Face_WhoIsThis") return feContainer.FindResource("TagWhoisitFaceCategoryListBoxItem") as Style;
                else if (tagbund.Category.Specification == "Face_TheFrequentlyUsed") return feContainer.FindResource("TagOftenViewedFaceCategoryListBoxItem") as Style;
                else if (tagbund.Category.Specification == "Face_Favorites") return feContainer.FindResource("TagFavoritesFaceCategoryListBoxItem") as Style;
                else if (tagbund.Category.Specification == "Face_AllFace") return feContainer.FindResource("TagAllFaceCategoryListBoxItem") as Style;
                else return feContainer.FindResource("TagOtherFaceListBoxItem") as Style;
            }
            else
            {
                // Non-bundle items get TagCategoryListBoxItem whether or not they are the
                // control's first item.
                if (item == itemsControl.Items[0]) return feContainer.FindResource("TagCategoryListBoxItem") as Style;
                else return feContainer.FindResource("TagCategoryListBoxItem") as Style;
            } 
        }
    }
}
