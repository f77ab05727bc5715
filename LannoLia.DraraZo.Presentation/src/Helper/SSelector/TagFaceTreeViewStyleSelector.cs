#region Using Directives

using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.DataModels;

#endregion

namespace LannoLia.DraraZo.Presentation.Helper.SSelector
{
    /// <summary>
    /// Provides styles for Tag items.
    /// </summary>
    public class TagFaceTreeViewStyleSelector : StyleSelector
    {
        /// <summary>
        /// Selects a style for a tag item. A bundle that holds a face without a tag gets the
        /// "who is it" style, every other item gets the tag style.
        /// </summary>
        /// <param name="item">The item to find a style for.</param>
        /// <param name="container">The element to apply the style to.</param>
        /// <returns>The style for the item.</returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Get FrameworkElement from DependencyObject.
            FrameworkElement feContainer = container as FrameworkElement;

            // Looked up but not used for the choice below.
            ItemsControl itemsControl =
            ItemsControl.ItemsControlFromItemContainer(container);

            TagBundle tagbund = null;
            if (item is TagBundle)
            {
                tagbund = ((TagBundle)item);
                // Only a face with no tag yet takes the "who is it" style; a bundle with both gets
                // the normal tag style.
                if (tagbund.Tag == null && tagbund.Face != null) return feContainer.FindResource("TagWhoisitFaceTreeViewItem") as Style;
                else return feContainer.FindResource("TagFaceTreeViewItem") as Style;

            }
            else return feContainer.FindResource("TagFaceTreeViewItem") as Style;
        }
    }
}
