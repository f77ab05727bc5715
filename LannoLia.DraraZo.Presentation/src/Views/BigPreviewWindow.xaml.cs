/*
 * Code-behind for the large preview window. It toggles playback of the big video with buttons or
 * the space key, shows and fades the play and pause controls with storyboards and a three-second
 * timer, and works out which list items are on screen so the view model can generate thumbnails
 * for that range. _isRunning links the button, key, mouse-move and timer handlers, and it must
 * change together with every Play or Pause call.
 */
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Res = LannoLia.DraraZo.Applications.Properties.Resources;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace LannoLia.DraraZo.Presentation.Views
{
    [Export(typeof(IBigPreviewView))]
    public partial class BigPreviewWindow : Window, IBigPreviewView
    {
        /// <summary>
        /// Counts three seconds after a show animation ends, then hides the play or pause control.
        /// It is stopped on each tick, so it fires once per start.
        /// </summary>
        readonly System.Windows.Threading.DispatcherTimer newtimer;
        private bool _isRunning;
        public BigPreviewWindow()
        {
            InitializeComponent();
            newtimer = new DispatcherTimer();
            newtimer.Interval = new TimeSpan(0, 0, 3);
            newtimer.Tick += new EventHandler(newtimer_tick);
            // Rechecks visible items whenever the list's container generation changes, since an
            // item has no container to measure until then.
            PreviewListBox.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            ShowVisibleItems(sender);
        }
        void ScrollIntoView(object sender, SelectionChangedEventArgs e)
        {
            this.PreviewListBox.ScrollIntoView(this.PreviewListBox.SelectedItem);
        }
        
        LannoLia.DraraZo.Applications.ViewModels.BigPreviewViewModel ViewModel
        {
            get { return DataContext as BigPreviewViewModel; }
        }
        void Play_Click(object sender, RoutedEventArgs e)
        {
            _isRunning = true;
            BigVideoElement.Play();
            Play.Visibility = Visibility.Hidden;
            Pause.Visibility = Visibility.Visible;
            BigVideoElement.Focus();
        }

        void Pause_Click(object sender, RoutedEventArgs e)
        {
            _isRunning = false;
            BigVideoElement.Pause();
            Pause.Visibility = Visibility.Hidden;
            Play.Visibility = Visibility.Visible;
            BigVideoElement.Focus();
        }
        /// <summary>
        /// Primes the big video by enabling scrubbing, seeking to 100 ms, then calling Play and
        /// Stop. It ends stopped with _isRunning still false, and it takes focus.
        /// </summary>
        void BigVideoElement_Loaded(object sender, RoutedEventArgs e)
        {
            BigVideoElement.ScrubbingEnabled = true;
            BigVideoElement.Position = System.TimeSpan.FromMilliseconds(100);
            BigVideoElement.Play();
            BigVideoElement.Stop();
            BigVideoElement.Focus();
        }
        /// <summary>
        /// Gives each small video the same priming without taking focus. The sender is expected to
        /// be a MediaElement.
        /// </summary>
        void SmallVideo_Loaded(object sender, RoutedEventArgs e)
        {
            var mediaElement = sender as System.Windows.Controls.MediaElement;
            mediaElement.ScrubbingEnabled = true;
            mediaElement.Position = TimeSpan.FromMilliseconds(100);
            mediaElement.Play();
            mediaElement.Stop();
        }

        #region Play/Pause

        /// <summary>
        /// Space toggles between playing and paused and keeps _isRunning and the Play and Pause
        /// visibilities in step like the click handlers, but it does not move focus.
        /// </summary>
        void Play_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Space)
            {
                if (_isRunning == false)
                {
                    BigVideoElement.Play();
                    Play.Visibility = Visibility.Hidden;
                    Pause.Visibility = Visibility.Visible;
                    _isRunning = true;
                }
                else
                {
                    _isRunning = false;
                    BigVideoElement.Pause();
                    Pause.Visibility = Visibility.Hidden;
                    Play.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Each mouse move restarts the show storyboard for the control that matches the current
        /// state: Pause while playing, Play while paused.
        /// </summary>
        void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isRunning)
            {
                var sb = (Storyboard)this.FindResource("ShowPause");
                sb.Begin(this);
            }
            else
            {
                var sb = (Storyboard)this.FindResource("ShowPlay");
                sb.Begin(this);
            }
        }
        /// <summary>
        /// Stopping first makes each tick a one-shot. The hide storyboard is chosen by the state at
        /// tick time, not by the state when the timer started.
        /// </summary>
        void newtimer_tick(object sender, EventArgs e)
        {
            newtimer.Stop();
            if (_isRunning)
            {
                var sb = (Storyboard)this.FindResource("HidePause");
                sb.Begin(this);
            }
            else
            {
                var sb = (Storyboard)this.FindResource("HidePlay");
                sb.Begin(this);
            }
        }
        /// <summary>
        /// Stop then Start resets the countdown, so each completion pushes the hide three seconds
        /// past the latest one.
        /// </summary>
        void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            newtimer.Stop();
            newtimer.Start();
        }

        #endregion

        #region Scroll into view
        private void HandleMediaScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ShowVisibleItems(sender);
        }
        
        /// <summary>
        /// Scans items in order for the first on-screen one, extends the range through the visible
        /// run, then takes up to six more items, and passes the start and end indexes to
        /// GenerateThumbnailsForVisibleItems. Example: with items 2–4 visible and 5 onward
        /// off-screen, item 5 sets the after-first flag with count 1, items 6–9 raise the count to
        /// 5, and item 10 makes it 6 and breaks, so the range passed is 2 to 10.
        /// </summary>
        public void ShowVisibleItems(Object sender)
        {
            ScrollViewer mediaScrollViewer;
            if (sender is ScrollViewer)
                mediaScrollViewer = (ScrollViewer)sender;
            else
            {
                // With a generator or null as sender, the scroll viewer comes from the list
                // template's PART_ScrollViewer, and without it nothing is measured.
                mediaScrollViewer = (ScrollViewer)this.PreviewListBox.Template.FindName("PART_ScrollViewer", this.PreviewListBox);
                if (mediaScrollViewer == null) return;
            }

            var isFirstVisibleItemFound = false;
            var isAnyVisibleItemAfterFirst = false;
            var additionalItemsCount = 0; // Number of additional items to be loaded after the last visible item

            var startVisibleIndex = -1;
            var endVisibleIndex = -1;
            var activeItemIndex = -1;
            bool IsActiveItem = false;
            
            foreach (MediaItemViewModel item in this.PreviewListBox.Items)
            {
                activeItemIndex++;

                // Items already visible with both thumbnails loaded are only marked big-visible
                // and skipped, so they neither start nor extend the range.
                if ((item.IsVisible || item.IsVisibleBig) && item.IsLowQualityThumbnailLoaded && item.IsHighQualityThumbnailLoaded)
                {
                    item.IsVisibleBig = true;
                    continue; 
                }
                FrameworkElement childContainer = null;
                childContainer = this.PreviewListBox.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                // Falls back to the container at the loop index when lookup by item returns none.
                if (childContainer == null)
                {
                    childContainer = this.PreviewListBox.ItemContainerGenerator.ContainerFromIndex(activeItemIndex) as FrameworkElement;
                }
                if (!IsFullyOrPartiallyVisible(childContainer, mediaScrollViewer))
                {
                    item.IsVisibleBig = false;
                }
                // Once an off-screen item follows the visible run, this branch is never taken
                // again, even for items that are visible further down.
                if (!isAnyVisibleItemAfterFirst && this.IsFullyOrPartiallyVisible(childContainer, mediaScrollViewer))
                {
                    if (!isFirstVisibleItemFound)
                    {
                        IsActiveItem = true;
                        startVisibleIndex = this.PreviewListBox.Items.IndexOf(item);
                    }
                    isFirstVisibleItemFound = true;                        
                }
                else if (isFirstVisibleItemFound)
                {
                    isAnyVisibleItemAfterFirst = true;
                    endVisibleIndex = this.PreviewListBox.Items.IndexOf(item);
                }
                if (isFirstVisibleItemFound)
                {
                    endVisibleIndex = this.PreviewListBox.Items.IndexOf(item);
                    if (isAnyVisibleItemAfterFirst && ++additionalItemsCount > 5)
                    {
                        break;
                    }
                }
            }
            // Generation is requested only when a visible item was found and the data context is a
            // BigPreviewViewModel.
            if (ViewModel != null && endVisibleIndex >= startVisibleIndex && endVisibleIndex != -1 && startVisibleIndex != -1)
            {
                ViewModel.GenerateThumbnailsForVisibleItems(startVisibleIndex, endVisibleIndex);
            }
        }
        protected bool IsFullyOrPartiallyVisible(System.Windows.FrameworkElement child, FrameworkElement scrollViewer)
        {
            if (child == null || scrollViewer == null)
                return false;
            try
            {
                var childTransform = child.TransformToAncestor(scrollViewer);
                // Maps the child's own bounds into the scroll viewer's coordinates and tests them
                // against the viewer's rectangle from the origin to its render size, so any
                // overlap counts.
                var childPosition = childTransform.TransformBounds(new System.Windows.Rect(new System.Windows.Point(0, 0), child.RenderSize));
                var scrollArea = new System.Windows.Rect(new System.Windows.Point(0, 0), scrollViewer.RenderSize);
                var intersects = scrollArea.IntersectsWith(childPosition);
                
                // If any part of this item is visible I generate thumbnail for it.
                return intersects;
            }
            catch (Exception)
            {
                // Seem to be a bug in WPF. Probably happens when scroll is performed while switching collection.
                // When this exception caught, there's never > 1 visible item.
                return false;
            }
        }
        void MediaListBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Recomputes visible items when the list becomes visible, and does nothing when it is
            // hidden.
            if ((Boolean)e.NewValue)
                ShowVisibleItems(null);
        }
        private void PreviewListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            PreviewListBox.Focus();
        }
        #endregion
    }
}
