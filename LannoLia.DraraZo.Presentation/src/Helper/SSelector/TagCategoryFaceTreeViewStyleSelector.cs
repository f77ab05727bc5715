/*
 * Picks a tree item style. Bundles whose category Specification is "Face_WhoIsThis" get the
 * who-is-this style, and other bundles get the plain category style.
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
    public class TagCategoryFaceTreeViewStyleSelector : StyleSelector
    {

        public override Style SelectStyle(object item, DependencyObject container)
        {
            FrameworkElement feContainer = container as FrameworkElement;
            ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(container);

            TagBundle tagbund = null;
            if (item is TagBundle)
            {
                tagbund = ((TagBundle)item);
                if (tagbund.Category.Specification == "Face_WhoIsThis") return feContainer.FindResource("TagWhoisitFaceCategoryTreeViewItem") as Style;
                else return feContainer.FindResource("TagCategoryTreeViewItem") as Style;
            }
            else
            {
                // Non-bundle items are styled by position instead: the first item of the owning
                // control gets the who-is-this style, and all later ones get the plain category
                // style.
                if (item == itemsControl.Items[0]) return feContainer.FindResource("TagWhoisitFaceCategoryTreeViewItem") as Style;
                else return feContainer.FindResource("TagCategoryTreeViewItem") as Style;
            } 
        }
    }
}
