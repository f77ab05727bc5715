/*
 * Shows a GMap.NET map with a scrollable preview list of media items, and asks the view model to
 * generate thumbnails only for items near the visible part of that list. The constructor checks
 * connectivity with a blocking ping and switches the map to cache-only tiles if it fails. Scroll
 * events and RefreshVisibleItems both lead into ShowVisibleItems. That method defers its scan to
 * idle dispatcher time, computes an index range, and passes it to the view model. The view model
 * is resolved lazily and receives the map control once the map has loaded.
 */
namespace LannoLia.DraraZo.Presentation.Views
{
    using System;
    using System.ComponentModel.Composition;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Waf.Applications;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using GMap.NET.MapProviders;
    using GMap.NET.WindowsPresentation;

    using LannoLia.DraraZo.Applications.Views;
    using LannoLia.DraraZo.Applications.ViewModels;
    using GMap.NET;

    /// <summary>
    /// Interaction logic for MediaMapView.xaml
    /// </summary>
    [Export(typeof(IMediaMapView))]
    public partial class MediaMapView : IMediaMapView
    {
        /// <summary>
        /// Resolved on first access rather than in the constructor, so the lookup through
        /// ViewHelper runs only when a handler first needs the view model.
        /// </summary>
        private readonly Lazy<MediaMapViewModel> _viewModel;
        private MediaMapViewModel ViewModel { get { return _viewModel.Value; } }

        object IView.DataContext { get => this.DataContext; set => this.DataContext = value; }

        public MediaMapView()
        {
            InitializeComponent();
            _viewModel = new Lazy<MediaMapViewModel>(() => ViewHelper.GetViewModel<MediaMapViewModel>(this));

            // The ping can hold up construction for up to its 4444 ms timeout; on failure the map
            // only serves tiles already in its cache.
            if (!Stuff.PingNetwork("pingtest.com")) { MainMap.Manager.Mode = AccessMode.CacheOnly; }

            MainMap.MapProvider = GoogleMapProvider.Instance;
            MainMap.Position = new PointLatLng(54.6961334816182, 25.2985095977783);
        }

        private void ScrollIntoView(object sender, SelectionChangedEventArgs e)
        {
            this.PreviewListBox.ScrollIntoView(this.PreviewListBox.SelectedItem);
        }

        private void HandleMediaScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ShowVisibleItems(sender);
        }

        public void ShowVisibleItems(object sender)
        {
            // Sender is null when called from RefreshVisibleItems, so the list's own templated
            // scroll viewer is looked up instead.
            var scrollViewer = sender as ScrollViewer;
            if(scrollViewer == null)
            {
                scrollViewer = this.PreviewListBox.Template.FindName("PART_ScrollViewer",
                                                               this.PreviewListBox) as ScrollViewer;
                if(scrollViewer == null) { return; } // probably no ScrollViewer exist in the ListBox's Template
            }

            // These locals form a small state machine: before the visible run, inside it, then
            // past it, with a counter for trailing items.
            bool visibleAreaEntered = false, visibleAreaLeft = false;
            int invisibleItemDisplayed = 0, firstVisibleIndex = 0, lastVisibleIndex = 0;

            // Queued at ApplicationIdle so the scan runs after pending work of higher priority on
            // the dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach(var item in PreviewListBox.Items)
                {
                    var itemViewModel = (MediaItemViewModel)item;

                    // Items already visible with both thumbnails are skipped entirely, so they do
                    // not move the first or last index computed below.
                    if(itemViewModel.IsVisible 
                        && itemViewModel.IsLowQualityThumbnailLoaded 
                        && itemViewModel.IsHighQualityThumbnailLoaded)
                    {
                        continue;
                    }

                    // A virtualized item that has no realized container yields null here, which
                    // IsFullyOrPartiallyVisible treats as not visible.
                    var container = this.PreviewListBox.ItemContainerGenerator.ContainerFromItem(item) 
                                                                                                as FrameworkElement;

                    if (!IsFullyOrPartiallyVisible(container, scrollViewer))
                    {
                        itemViewModel.IsVisible = false;
                    }

                    // Calculate the first visible item 
                    if (!visibleAreaLeft && IsFullyOrPartiallyVisible(container, scrollViewer))
                    {
                        if (!visibleAreaEntered)
                            firstVisibleIndex = this.PreviewListBox.Items.IndexOf(item);
                        visibleAreaEntered = true;
                    }
                    else if (visibleAreaEntered)
                    {
                        // The first non-visible item after the visible run marks the end of the
                        // visible area.
                        visibleAreaLeft = true;
                        lastVisibleIndex = this.PreviewListBox.Items.IndexOf(item);
                    }

                    if (visibleAreaEntered)
                    {
                        // Keeps extending the range past the visible run. Example: if items 3 to 7
                        // are visible, items 8 to 18 are added and the loop breaks at 18, giving
                        // the range 3 to 18.
                        lastVisibleIndex = this.PreviewListBox.Items.IndexOf(item);
                        if (visibleAreaLeft)
                        {
                            // display another 10 items after the visible area left incase            
                            if (++invisibleItemDisplayed > 10)
                            {
                                break;
                            }
                        }
                    }
                }

                // If no item is visible, both indices stay 0, so the view model is still called
                // with the range 0 to 0.
                if (ViewModel != null && lastVisibleIndex >= firstVisibleIndex)
                ViewModel.GenerateThumbnailsForVisibleItemsForGmapBar(firstVisibleIndex, lastVisibleIndex);

            }), DispatcherPriority.ApplicationIdle);
        }

        public void RefreshVisibleItems()
        {
            ShowVisibleItems(null);
        }

        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            if (child == null || scrollViewer == null)
                return false;

            try
            {
                // TransformToAncestor throws when the child is not under the scroll viewer, and
                // the catch below turns that into false.
                GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                Rect childRect = childTransform.TransformBounds(new Rect(new Point(0.0, 0.0), child.RenderSize));
                Rect viewportRect = new Rect(new Point(0.0, 0.0), scrollViewer.RenderSize);

                // Intersection rather than containment, so a partially scrolled-in item counts as
                // visible.
                return viewportRect.IntersectsWith(childRect);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The height is truncated to an integer, so a bar at zero height plays ShowBar and any
            // other height plays HideBar.
            if ((int)PreviewBar.Height == 0)
            {
                var sb = (Storyboard)FindResource("ShowBar");
                sb.Begin(this);
            }
            else
            {
                var sb = (Storyboard)FindResource("HideBar");
                sb.Begin(this);
            }
        }

        private void PreviewListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            PreviewListBox.Focus();
        }

        private void ScrollerForImages_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;

            if (scrollViewer == null) return;

            // Each wheel notch moves five lines horizontally: a positive delta, from scrolling up,
            // goes left, and a negative one goes right.
            if (e.Delta > 0)
            {
                for (int i = 0; i < 5; i++)
                {
                    scrollViewer.LineLeft();
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    scrollViewer.LineRight();
                }
            }
            // Marks the event handled so the wheel does not also scroll vertically.
            e.Handled = true;
        }

        private void MainMap_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The map control is handed to the view model only after it has loaded.
            if(ViewModel != null) ViewModel.Map = this.MainMap;
        }
    }

    public class Stuff
    {
        /// <summary>
        /// Sends one synchronous ping with a 32-byte payload and a 4444 ms timeout. It returns true
        /// only on a Success reply, and any exception, such as a failed name lookup, gives false.
        /// </summary>
        public static bool PingNetwork(string hostNameOrAddress)
        {
            var pingable = false;

            using (var pinger = new Ping()) 
            {
                var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
                var timeout = 4444;

                try
                {
                    PingReply reply = pinger.Send(hostNameOrAddress, timeout, buffer);                   
                    
                    pingable = (reply.Status == IPStatus.Success);                    
                }
                catch (Exception) { pingable = false; }                
            }

            return pingable;
        }
    }
}
