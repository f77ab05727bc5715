/*
 * Works out which media items in the list box are on screen and asks the view model to generate
 * thumbnails for that index range. The work runs after scrolling or when the list becomes visible.
 * ShowVisibleItems gets the ScrollViewer from the scroll event sender or from the list box
 * template. It then defers the scan to application-idle priority, walks the items in order and
 * passes the first and last indexes it found. When magic mode is checked, a mouse handler stores
 * the clicked item on the view model. The view model is read from DataContext on every access.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Waf.Applications;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
    [Export(typeof(IMediaFavoritesView))]
    public partial class MediaFavoritesView : IMediaFavoritesView
    {
        private MediaFavoritesViewModel ViewModel
        {
            // Yields null when DataContext is not a MediaFavoritesViewModel.
            get { return DataContext as MediaFavoritesViewModel; }
        }
        public MediaFavoritesView()
        {
            InitializeComponent();
            Scale = 1.0F;
        }

        public float Scale { get; set; }


        private void MediaListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        private void HandleMediaScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ShowVisibleItems(sender);
        }
        public void ShowVisibleItems(object sender)
        {
            ScrollViewer scrollViewer;
            // Scroll events pass the ScrollViewer itself; a null sender falls back to the template
            // part named PART_ScrollViewer, and the method stops if the template has none.
            if (sender is ScrollViewer) scrollViewer = (ScrollViewer)sender;
            else
            {
                scrollViewer = (ScrollViewer)MediaListBox.Template.FindName("PART_ScrollViewer", MediaListBox);
                if (scrollViewer == null) return;
            }

            bool visibleAreaEntered = false;
            bool visibleAreaLeft = false;
            int invisibleItemDisplayed = 0;
            int firstVisibleIndex = 0, lastVisibleIndex = 0;

            // Running at ApplicationIdle lets layout finish first, so containers have positions to
            // measure; the flags and indexes above are captured by this delegate.
            Dispatcher.BeginInvoke(new Action(delegate()
            {

                foreach (MediaItemViewModel item in MediaListBox.Items)
                {
                    // item in visible area has been loaded
                    // and no need to worry about invisbile item below the threshold
                    if (item.IsVisible && item.IsLowQualityThumbnailLoaded && item.IsHighQualityThumbnailLoaded) continue;

                    // A virtualized item with no generated container yields null here, which
                    // IsFullyOrPartiallyVisible treats as not visible.
                    FrameworkElement container = (FrameworkElement)MediaListBox.ItemContainerGenerator.ContainerFromItem(item);

                    if (!IsFullyOrPartiallyVisible(container, scrollViewer))
                    {
                        item.IsVisible = false;
                    }
                    // Example: items 0–2 are off screen, 3–7 are visible and 8 onward are off.
                    // firstVisibleIndex becomes 3, and item 8 sets visibleAreaLeft. The counter
                    // then reaches 11 at item 18, so the loop breaks with lastVisibleIndex 18.
                    if (!visibleAreaLeft && IsFullyOrPartiallyVisible(container, scrollViewer))
                    {
                        if (!visibleAreaEntered) firstVisibleIndex = MediaListBox.Items.IndexOf(item);
                        visibleAreaEntered = true;

                    }
                    else if (visibleAreaEntered)
                    {
                        visibleAreaLeft = true;
                        lastVisibleIndex = MediaListBox.Items.IndexOf(item);
                    }

                    // correct the wrong visible determination of last item that will unfortunately be rendere out of view if visible (could be a wpf bug).                     
                    if (visibleAreaEntered)
                    {
                        lastVisibleIndex = MediaListBox.Items.IndexOf(item);
                        // render a few more items below the visible area then break to ensure all visible items have been rendered
                        if (visibleAreaLeft && ++invisibleItemDisplayed > 10) break;
                    }
                }

                // If no item was visible, both indexes stay 0, so the range 0..0 is still
                // requested.
                if (ViewModel != null && lastVisibleIndex >= firstVisibleIndex) ViewModel.GenerateThumbnailsForVisibleItems(firstVisibleIndex, lastVisibleIndex);
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);

        }

        /// <summary>
        /// Maps the child's bounds into the viewer's coordinates and tests overlap with the
        /// viewer's own area. An item at y=390 with height 50 in a 400-high viewer overlaps, so it
        /// counts.
        /// </summary>
        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            if (child == null || scrollViewer == null) return false;
            try
            {
                // Throws InvalidOperationException when scrollViewer is not an ancestor of child;
                // that case and any other failure report not visible.
                GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                Rect childPosition = childTransform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                Rect childPositionFull = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                return childPositionFull.IntersectsWith(childPosition);
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        private void MediaListBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Passing null makes ShowVisibleItems look up the template's ScrollViewer itself.
            if ((bool)e.NewValue) ShowVisibleItems(null);
        }

        // Magic By PreviewMouseDown
        private void MagicByPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.IsMagicChecked)
            {
                MediaListBox.CaptureMouse();
                var selected = new ObservableCollection<int>();
                var ctrl = sender as ListBox;
                if (ctrl == null)
                {
                    return;
                }
                // Maps the clicked element up to its ListBoxItem; a click outside any item gives
                // null and leaves SelectedMagicMedia unchanged.
                var item = ItemsControl.ContainerFromElement(MediaListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
                if (item != null)
                {
                    MediaItemViewModel mediaReaction = (MediaItemViewModel)item.Content;
                    this.ViewModel.SelectedMagicMedia = mediaReaction;
                }
            }
        }
        public void IsMagic()
        {
            if (ViewModel.IsMagicChecked)
            {
                if (MediaListBox.SelectedItems.Count != 0)
                    MediaListBox.SetValue(Selector.SelectedValueProperty, MediaListBox.SelectedItems.Cast<object>().Last());
            }

        }

    }
}
