/*
 * A WPF user control, exported through MEF as the search media list view, works out which items of
 * its main media list box are on screen and asks the view model to make thumbnails for that index
 * range. Scroll changes and item container generation only raise a flag. A one-second timer queues
 * a task on a custom thread pool, and that task clears the flag and runs ShowVisibleItems on the
 * dispatcher. ShowVisibleItems estimates a start index from the scroll offset, tests each
 * container against the viewport, and passes the first and last index to the view model only when
 * the pair has changed. A second list box, the media bar, runs its own scan after each scroll. The
 * remaining handlers cover scrolling, a magic selection mode and showing or hiding the bar.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using Microsoft.Win32;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Controllers;
using LannoLia.DraraZo.Applications.Properties;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Domain;

namespace LannoLia.DraraZo.Presentation.Views
{
  /// <summary>
  /// Interaction logic for SearchMediaListView.xaml
  /// </summary>
  [Export(typeof(ISearchMediaListView))]
  public partial class SearchMediaListView : UserControl, ISearchMediaListView
  {
        #region fields

        /// <summary>
        /// Calls RefreshThrumbnails on a timer thread every second, starting one second after
        /// construction.
        /// </summary>
        private System.Threading.Timer _SyncTimer;
        /// <summary>
        /// Set by the container-generation and scroll handlers and cleared by the timer task, so a
        /// burst of events between ticks leads to at most one scan on the next tick.
        /// </summary>
        private bool NeedToRefresh;
        private CustomThreadPool CreatePreviewPool;///< Thread pool for creating preview images
        /// <summary>
        /// Null whenever DataContext is not a SearchMediaListViewModel, which is why the dispatcher
        /// callbacks check it before use.
        /// </summary>
        private SearchMediaListViewModel ViewModel => DataContext as SearchMediaListViewModel;
        private static object locker = new object();
        /// <summary>
        /// While set, a queued refresh task skips its work.
        /// </summary>
        private volatile bool _check = false;
        /// <summary>
        /// Generation counter: each ShowVisibleItems call increments it and keeps its own value,
        /// and the loop and visibility checks give up once the counter no longer matches that
        /// value.
        /// </summary>
        private volatile int _indexCancel = 0;
        private float _scale;
        private static Action<TaskStatus> _emptyAction;


        #endregion

        /// <summary>
        /// Wires the refresh triggers: the static MediaController event (whose handler has an empty
        /// body), container status changes and the polling timer.
        /// </summary>
        public SearchMediaListView()
        {
            InitializeComponent();

            CreatePreviewPool = new CustomThreadPool();
            MediaController.NeedToRefreshScrollView += this.RefreshView;

            MediaListBox.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            
            _SyncTimer = new Timer(this.RefreshThrumbnails, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Fires as containers are generated, for example after scrolling brings new items into
        /// view; only the flag is set and the timer does the scan.
        /// </summary>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            NeedToRefresh = true;
        }

        private void RefreshView()
        {
        }

        /// <summary>
        /// Runs on a timer thread and only queues the work, so the timer callback returns at once;
        /// the second lambda passed to QueueUserTask has an empty body.
        /// </summary>
        private void RefreshThrumbnails(object state)
        {
            CreatePreviewPool.QueueUserTask(() =>
            {
                if (!_check)
                {
                    try
                    {
                        _check = true;

                        // The flag is cleared before the scan, so events that arrive during the
                        // scan set it again and cause another scan on the next tick.
                        if (NeedToRefresh)
                        {
                            NeedToRefresh = false;
                            // Blocks the pool thread until ShowVisibleItems finishes on the UI
                            // thread, so _check stays set for the whole scan; the nested
                            // Dispatcher.Invoke calls inside run directly because they are already
                            // on that thread.
                            Dispatcher.Invoke(new Action(() => ShowVisibleItems(null)));
                        }
                    }
                    catch (Exception)
                    {}
                    finally
                    {
                        // Reset even if the scan threw, so later ticks can still run.
                        _check = false;
                    }
                }

            }, x => { });
        }

        public float Scale
        {
            get => _scale;
            set => _scale = value;
        }

        private void MediaListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {}
        /// <summary>
        /// Like container generation, scrolling only marks the view for the next timer tick.
        /// </summary>
        private void HandleMediaScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            NeedToRefresh = true;
        }


        /// <summary>
        /// A ScrollViewer passed as sender is used directly; any other sender, including null,
        /// makes it look up PART_ScrollViewer in the list box template.
        /// </summary>
        public void ShowVisibleItems(object sender)
        {
            var current = ++_indexCancel;
            int startInsex = 0;
            ScrollViewer scrollViewer = null;
            // Created signaled, and Dispatcher.Invoke itself waits for the delegate, so the wait
            // below returns without blocking.
            AutoResetEvent are = new AutoResetEvent(true);

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                try
                {
                    if (sender is ScrollViewer) scrollViewer = sender as ScrollViewer;
                    else
                    {
                        scrollViewer = 
                            (ScrollViewer) MediaListBox.Template.FindName("PART_ScrollViewer",
                                MediaListBox);
                        // Leaves only the lambda: the start index stays 0 and scrollViewer stays
                        // null, so every visibility test returns false and no range reaches the
                        // view model.
                        if (scrollViewer == null) return;
                    }

                    double vertprecents = scrollViewer.VerticalOffset;
                    double extH = scrollViewer.ExtentHeight;
                    double extW = scrollViewer.ExtentWidth;
                    // The extent area is shared evenly among the items, and offset times width is
                    // the area scrolled past, so their ratio estimates how many items lie above
                    // the viewport. Example: extent 2000 by 800 with 100 items gives 16000 per
                    // item, and offset 1600 gives 1600*800/16000 = 80.
                    double fullArea =  extH * extW;
                    double itemArea = fullArea / MediaListBox.Items.Count;

                    var st = Convert.ToInt32((vertprecents * extW) / itemArea);

                    // The scan starts 50 items before the estimate, so an estimate that is too
                    // high still reaches the first visible item. With 80 it starts at 30; with any
                    // estimate up to 50 it starts at 0.
                    if (st > 50)
                    {
                        startInsex = st - 50;
                    }
                    else
                    {
                        startInsex = 0;
                    }
                }
                finally
                {
                    are.Set();
                }

            }));
            are.WaitOne();
            are.Dispose();

            var visibleIttemVisible = false;
            var visibleAreaLeft = false;
            var firstVisibleIndex = -1;
            var lastVisibleIndex = -1;
            int countInvisibleItem = 0;
            

            // Every scanned item is flagged IsVisible, including the margin before the viewport
            // and the trailing items after it.
            for (int i = startInsex; MediaListBox.Items.Count > i; i++)
            {
                // A newer call has started, so this one stops without reporting a range.
                if (!(_indexCancel == current))
                {
                    return;
                }
                
                  
                ((MediaItemViewModel)MediaListBox.Items[i]).IsVisible = true;
               
                FrameworkElement child = null;
                child =
                    MediaListBox.ItemContainerGenerator.ContainerFromItem((MediaItemViewModel) MediaListBox.Items[i]) as
                        FrameworkElement;
                if (child == null)
                {
                    // This fallback looks the container up by the item's index. It is used only
                    // when the item has no container of its own.
                    child = MediaListBox.ItemContainerGenerator.ContainerFromIndex(i) as FrameworkElement;
                }
                

                // First item that intersects the viewport fixes firstVisibleIndex. The first
                // non-intersecting item after it sets visibleAreaLeft, and from then on each item
                // extends lastVisibleIndex and is counted, with the loop stopping on the sixth.
                // Example: items 40 to 47 visible gives counts at 48 to 53 and the range 40 to 53.
                // If the list ends sooner, the range ends at the last item.
                if ((!visibleAreaLeft) && (IsFullyOrPartiallyVisible(child, scrollViewer)))
                {
                    if(!visibleIttemVisible) firstVisibleIndex = MediaListBox.Items.IndexOf((MediaItemViewModel) MediaListBox.Items[i]);
                    visibleIttemVisible = true;
                }
                else if (visibleIttemVisible)
                {
                    visibleAreaLeft = true;
                    lastVisibleIndex = MediaListBox.Items.IndexOf((MediaItemViewModel) MediaListBox.Items[i]);
                }
                if (visibleIttemVisible)
                {
                    lastVisibleIndex = MediaListBox.Items.IndexOf((MediaItemViewModel) MediaListBox.Items[i]);
                    if (visibleAreaLeft)
                    {
                        if ((++countInvisibleItem) > 5)
                        {
                            break;
                        }
                    }
                }
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                // Nothing is sent when no item was visible (either index still -1) or when the
                // range equals the one stored on the previous request, so an unchanged viewport
                // does not regenerate thumbnails.
                if ((ViewModel != null) && (lastVisibleIndex >= firstVisibleIndex) && (lastVisibleIndex != -1) && (firstVisibleIndex != -1)) if ((ViewModel._oldFirstVisibleIndex != firstVisibleIndex) || (ViewModel._oldLastVisibleIndex != lastVisibleIndex))
                    {
                        ViewModel.GenerateThumbnailsForVisibleItems(firstVisibleIndex, lastVisibleIndex);
                        ViewModel._oldFirstVisibleIndex = firstVisibleIndex;
                        ViewModel._oldLastVisibleIndex = lastVisibleIndex;
                    }
            }), DispatcherPriority.Send);

            // Keeps the counter small; calls compare it only for equality with their own captured
            // value.
            if (_indexCancel > 1000) _indexCancel = 0;
        }

        /// <summary>
        /// Maps the child's render bounds into the scroll viewer's coordinates and tests overlap
        /// with a rectangle from the origin to the viewer's RenderSize. Returns false for a null
        /// child or viewer, when a newer scan has started, or when the transform throws, as
        /// TransformToAncestor does for an element that is not a descendant.
        /// </summary>
        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            var indexCancel = _indexCancel;
            AutoResetEvent are = new AutoResetEvent(true);
            bool result = false;

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                if (_indexCancel == indexCancel)
                {
                    if (child == null || scrollViewer == null)
                    {
                    }
                    else
                    {
                        try
                        {
                            GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                            Rect rectangle = childTransform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                            Rect viewport = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                            result = viewport.IntersectsWith(rectangle);
                        }
                        catch (Exception e)
                        {
                            if (e is InvalidOperationException)
                            {
                            }
                        }
                        finally
                        {
                            are.Set();
                        }
                    }
                }
                else
                {
                    are.Set();
                }

            }));
            are.WaitOne();
            are.Dispose();
            return result;
        }

        /// <summary>
        /// Same mapping as IsFullyOrPartiallyVisible, but true only when the whole child lies
        /// inside the viewport. A 100-high item at y = -10 overlaps the viewport but is not
        /// contained.
        /// </summary>
        protected bool IsFullyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            var indexCancel = _indexCancel;
            AutoResetEvent are = new AutoResetEvent(true);
            bool result = false;

            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                if (_indexCancel == indexCancel)
                {
                    if (child == null || scrollViewer == null)
                    {
                    }
                    else
                    {
                        try
                        {
                            GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                            Rect rectangle = childTransform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                            Rect viewport = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                            result = viewport.Contains(rectangle);
                        }
                        catch (Exception e)
                        {
                            if (e is InvalidOperationException)
                            {
                            }
                        }
                        finally
                        {
                            are.Set();
                        }
                    }
                }
                else
                {
                    are.Set();
                }

            }));
            are.WaitOne();
            are.Dispose();
            return result;
        }

        /// <summary>
        /// Does nothing if the template has no PART_ScrollViewer.
        /// </summary>
        public void ScrollOnTop()
        {
            ScrollViewer sv = (ScrollViewer)MediaListBox.Template.FindName("PART_ScrollViewer", MediaListBox);
            if (sv == null) return;
            sv.ScrollToTop();            
        }

        /// <summary>
        /// Indexes outside 0 to Count - 1, and any index on an empty list, are ignored.
        /// </summary>
        public void ScrollIntoView(int index)
        {
            if (MediaListBox.Items.Count > 0 && index >= 0 && index < MediaListBox.Items.Count)
                MediaListBox.ScrollIntoView(MediaListBox.Items[index]);
        }

        /// <summary>
        /// In magic mode the list box captures the mouse and the item under the pointer becomes
        /// SelectedMagicMedia. The item is found through ContainerFromElement on the original
        /// source, so a press outside any item leaves the selection unchanged. The capture happens
        /// before the sender check.
        /// </summary>
        private void MagicByPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as SearchMediaListViewModel;
            if (viewModel.IsMagicChecked)
            {
                MediaListBox.CaptureMouse();
                ObservableCollection<int> values = new ObservableCollection<int>();
                var listBox = sender as ListBox;
                if (listBox == null)
                {
                    return;
                }

                var item = MediaListBox.ContainerFromElement(e.OriginalSource as DependencyObject) as ListBoxItem;

                if (item != null)
                {
                    var media = (MediaItemViewModel)item.Content;
                    var viewMmodel = DataContext as SearchMediaListViewModel;
                    viewMmodel.SelectedMagicMedia = media;
                }
            }
        }

        /// <summary>
        /// In magic mode, sets SelectedValue to the last entry of SelectedItems in that
        /// collection's order; an empty selection is left alone.
        /// </summary>
        public void IsMagic()
        {
            var viewModel = DataContext as SearchMediaListViewModel;
            if (viewModel.IsMagicChecked)
            {
                if (MediaListBox.SelectedItems.Count!=0)
                MediaListBox.SetValue(Selector.SelectedValueProperty, MediaListBox.SelectedItems.Cast<object>().Last());
            }
        }

        /// <summary>
        /// Turns the wheel into horizontal scrolling for the bar: wheel up (positive delta) moves
        /// five lines left and wheel down five lines right. Handled stops the default vertical
        /// scroll.
        /// </summary>
        private void ScrollerForImages_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) return;
            if (e.Delta > 0)
            {
                for (int i = 0; i < 5; i++)
                    scrollViewer.LineLeft();
            }
            else
            {
                for (int i = 0; i < 5; i++)
                    scrollViewer.LineRight();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Media bar scan, deferred to ApplicationIdle so it sees the finished layout. Items
        /// already visible with both thumbnail qualities loaded are skipped and take no part in the
        /// range. Any other item outside the viewport gets IsVisible false. The range logic matches
        /// ShowVisibleItems but stops on the eleventh item after the viewport. With nothing
        /// visible, both indexes stay 0 and the request is for index 0 alone.
        /// </summary>
        private void ScrollerForImages_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer;
            if (sender is ScrollViewer) scrollViewer = sender as ScrollViewer;
            else
            {
                scrollViewer = (ScrollViewer) MediaBarListBox.Template.FindName("PART_ScrollViewer",
                    MediaBarListBox);
                if (scrollViewer == null) return;
            }
            var visibleAreaEntered = false;
            var visibleAreaLeft = false;
            int invisibleItemDisplayed = 0;
            int firstVisibleIndex = 0;
            int lastVisibleIndex = 0;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var model in MediaBarListBox.Items)
                {
                    if (((MediaItemViewModel)model).IsVisible && ((MediaItemViewModel)model).IsLowQualityThumbnailLoaded && ((MediaItemViewModel)model).IsHighQualityThumbnailLoaded)
                    {
                        continue;
                    }

                    var child = (FrameworkElement) MediaBarListBox.ItemContainerGenerator.ContainerFromItem(model);
                    if (!(IsFullyOrPartiallyVisible(child, scrollViewer)))
                    {
                        ((MediaItemViewModel) model).IsVisible = false;
                    }

                    if ((!visibleAreaLeft) && (IsFullyOrPartiallyVisible(child, scrollViewer)))
                    {
                        if(!visibleAreaEntered) firstVisibleIndex = MediaBarListBox.Items.IndexOf(model);
                        visibleAreaEntered = true;
                    }
                    else if (visibleAreaEntered)
                    {
                        visibleAreaLeft = true;
                        lastVisibleIndex = MediaBarListBox.Items.IndexOf(model);
                    }
                    if (visibleAreaEntered)
                    {
                            lastVisibleIndex = MediaBarListBox.Items.IndexOf(model);
                        if (visibleAreaLeft)
                        {
                                if ((++invisibleItemDisplayed) > 10)
                                {
                                    break;
                                }
                        }
                    }
                }

                if ((ViewModel != null) && (lastVisibleIndex >= firstVisibleIndex))
                    ViewModel.GenerateThumbnailsForVisibleItemsForBar(firstVisibleIndex, lastVisibleIndex);

            }), DispatcherPriority.ApplicationIdle);
        }


        /// <summary>
        /// Toggles the bar: a height that truncates to 0 starts ShowMediaBar, and any other height
        /// starts HideMediaBar.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            
            if ((int)MediaGridBar.Height == 0)
            {
                var sb = (Storyboard)FindResource("ShowMediaBar");
                sb.Begin(this);
            }
            else
            {
                var sb = (Storyboard)FindResource("HideMediaBar");
                sb.Begin(this);
            }
        }


        /// <summary>
        /// Depth-first: yields each matching child before its descendants and searches inside every
        /// child, matched or not. A null root yields nothing.
        /// </summary>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }



    }

}
