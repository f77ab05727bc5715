/*
 * Code-behind for a media list view that turns scrolling into thumbnail requests on its view
 * model, exported through MEF as the media list view. Scroll and container-generator events only
 * raise a flag. A one-second timer hands work to a custom thread pool, which runs ShowVisibleItems
 * on the UI thread when the flag is set. ShowVisibleItems finds the run of visible items and asks
 * the view model for thumbnails only when that index range differs from the last one stored on the
 * view model. A shared generation counter, _indexCancel, lets a newer scan stop an older one. A
 * horizontal media bar has its own wheel handling and range logic, and a face bar has buttons that
 * delete or page past its visible items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.Controllers;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;

namespace LannoLia.DraraZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for MediaListView.xaml
    /// </summary>
    [Export(typeof(IMediaListView))]
    public partial class MediaListView : IMediaListView
    {
        /// <summary>
        /// Null whenever the DataContext is not a MediaListViewModel, so callers that may run
        /// before binding check it first.
        /// </summary>
        private MediaListViewModel ViewModel => DataContext as MediaListViewModel;

        /// <summary>
        /// Held in a field so the timer object stays referenced for as long as the view lives.
        /// </summary>
        private Timer _SyncTimer;
        /// <summary>
        /// Set while a queued tick is inside its work block, so a later tick that finds it true
        /// does nothing.
        /// </summary>
        private volatile bool _check = false;
        /// <summary>
        /// Scan generation number. Each ShowVisibleItems call increments it and keeps its own copy,
        /// and any loop or dispatcher callback that sees a different value stops. It is reset to 0
        /// after passing 1000.
        /// </summary>
        private volatile int _indexCancel = 0;

        /// <summary>
        /// Raised by the scroll and generator handlers and cleared by the timer work just before a
        /// scan.
        /// </summary>
        bool NeedToRefresh;
        private CustomThreadPool CreatePreviewPool;

        public MediaListView()
        {
            InitializeComponent();
            CreatePreviewPool = new CustomThreadPool();
            MediaController.NeedToRefreshScrollView += RefreshView;
            CountHypFace = 0;

            MediaListBox.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            // The first tick comes one second after construction, and then one comes each second.
            _SyncTimer = new Timer(RefreshThrumbnails, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Runs every second on a timer thread. Scroll and generator events only set NeedToRefresh,
        /// and the preview pool hands the actual scan to the UI thread, which owns the list and its
        /// containers, so bursts of scroll events fold into at most one scan per tick.
        /// </summary>
        private void RefreshThrumbnails(object state)
        {
            CreatePreviewPool.QueueUserTask(new UserTask(() =>
            {

                if (!_check) //добле не пускать
                {
                    try
                    {
                        _check = true;
                        if (NeedToRefresh)
                        {
                            // Cleared before the scan, so an event that arrives during the scan
                            // sets it again and causes another scan on a later tick.
                            NeedToRefresh = false;
                            // Dispatcher.Invoke blocks the pool thread until the scan on the UI
                            // thread has returned.
                            Dispatcher.Invoke(new Action(() => ShowVisibleItems(null)));
                        }
                    }
                    catch (Exception e)
                    {


                    }
                    finally
                    {
                        _check = false;
                    }
                }
            }), x =>
            {


            });
        }

        /// <summary>
        /// Raised when the list realizes or discards item containers, which can change which items
        /// are on screen.
        /// </summary>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            NeedToRefresh = true;
        }

        public int CountHypFace { get; set; }

        private void RefreshView()
        {

        }

        public float Scale { get; set; }

        /// <summary>
        /// Forwards every selection change to the view model when one is bound.
        /// </summary>
        private void MediaListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.NotifySelectionChanged();
            }
        }

        /// <summary>
        /// Any scroll only marks the view. The next timer tick does the scan.
        /// </summary>
        private void HandleMediaScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            NeedToRefresh = true;
        }

        private static object locker = new object();
        /// <summary>
        /// Called from the timer work with a null sender, so the list's own template scroll viewer
        /// is used. It estimates the item at the scroll offset, starts 50 items earlier, and marks
        /// each walked item IsVisible. It then finds the first run of visible containers and
        /// reports that range, widened past its end, to the view model.
        /// </summary>
        public void ShowVisibleItems(object sender)
        {
            // Takes a new generation. A later call raises _indexCancel again, and this loop then
            // returns without reporting anything.
            int count = _indexCancel = _indexCancel + 1;



            int startInsex = 0;
            ScrollViewer scrollViewer = null;
            AutoResetEvent are = new AutoResetEvent(true);
            // Scroll metrics and the template lookup must be read on the UI thread; called there,
            // the Invoke runs at once.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                try
                {

                    if (sender is ScrollViewer)
                        scrollViewer = (ScrollViewer)sender;
                    else
                    {
                        scrollViewer = (ScrollViewer)MediaListBox.Template.FindName("PART_ScrollViewer", MediaListBox);
                        if (scrollViewer == null)
                            return;
                    }

                    double s = scrollViewer.VerticalOffset;
                    double ed = scrollViewer.ExtentHeight;
                    double ew = scrollViewer.ExtentWidth;
                    // Estimates the item at the offset from average area per item. For an extent
                    // of 1000 by 10000 with 200 items, each item gets 50000. An offset of 3000
                    // gives 3000*1000/50000 = 60, so the scan starts at item 10.
                    double immscale = ed * ew;
                    double imageScale = immscale / MediaListBox.Items.Count;
                    int row = Convert.ToInt32((s * ew) / imageScale);
                    // Starting 50 items early keeps the estimate from overshooting the first
                    // visible item. Any estimate of 50 or less starts at 0.
                    if (row > 50)
                    {
                        startInsex = row - 50;
                    }
                }
                finally
                {
                    are.Set();
                }
            }));
            are.WaitOne();
            are.Dispose();

            bool firstItemFound = false;
            bool lastItemFound = false;
            int numberOfItemsPastLastVisibleItem = 0;
            int firstVisibleIndex = -1;
            int lastVisibleIndex = -1;

            for (int index = startInsex; MediaListBox.Items.Count > index; index++)
            {
                // Returns if a newer scan has begun, so only the latest scan reaches the view
                // model.
                if (_indexCancel != count)
                    return;
                ((MediaItemViewModel)MediaListBox.Items[index]).IsVisible = true;
                FrameworkElement child = null;
                // This is a null reference when the item's container is not realized, and a null
                // child is never counted as visible.
                child = MediaListBox.ItemContainerGenerator.ContainerFromItem(MediaListBox.Items[index]) as FrameworkElement;
                if (child == null)
                {
                    // Falls back to the generator index of the item. This is used when the
                    // item-to-container lookup finds no realized container.
                    child = MediaListBox.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;
                }


                // Each test makes a blocking round trip to the dispatcher. After the end of the
                // visible run the test is skipped, so later visible items do not start a second
                // run.
                if (!lastItemFound && IsFullyOrPartiallyVisible(child, scrollViewer))
                {
                    if (!firstItemFound)
                    {
                        firstVisibleIndex = MediaListBox.Items.IndexOf(MediaListBox.Items[index]);
                    }

                    firstItemFound = true;

                }
                else if (firstItemFound)
                {
                    // This is the first item that is not visible after the run, and it closes the
                    // range.
                    lastItemFound = true;
                    lastVisibleIndex = MediaListBox.Items.IndexOf(MediaListBox.Items[index]);
                }


                if (firstItemFound)
                {
                    // Every item from the first visible one on moves the end of the range,
                    // including items after the run. If the run ends at item 19, items 20 through
                    // 25 are walked, the counter reaches 6 at 25 and the loop stops, so the
                    // reported end is 25. If the list ends first, the end is its last item.
                    lastVisibleIndex = MediaListBox.Items.IndexOf(MediaListBox.Items[index]);


                    if (lastItemFound)
                        if (++numberOfItemsPastLastVisibleItem > 5)
                            break;
                }

            }


            this.Dispatcher.Invoke(new Action(() =>
            {

                // Requires that a visible item was found. Otherwise nothing is reported.
                if (this.ViewModel != null && lastVisibleIndex >= firstVisibleIndex && lastVisibleIndex != -1 && firstVisibleIndex != -1)
                {

                    // The previous range lives on the view model, so thumbnails are requested only
                    // when either bound moves.
                    if (this.ViewModel._oldFirstVisibleIndex != firstVisibleIndex
                        || this.ViewModel._oldLastVisibleIndex != lastVisibleIndex)
                    {
                        this.ViewModel.GenerateThumbnailsForVisibleItems(firstVisibleIndex, lastVisibleIndex);
                        this.ViewModel._oldFirstVisibleIndex = firstVisibleIndex;
                        this.ViewModel._oldLastVisibleIndex = lastVisibleIndex;
                    }

                }
            }), DispatcherPriority.Send);
            // Resetting also changes the value that any scan still running compares against, which
            // makes that scan stop.
            if (_indexCancel > 1000)
                _indexCancel = 0;
        }

        /// <summary>
        /// It blocks the calling thread until the UI thread has measured the element, and
        /// it returns false when the element or viewer is null or when a newer scan has started.
        /// </summary>
        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            // The generation is captured here and checked inside the dispatcher callback, so a
            // scan started in between makes the result false.
            int indexCancel = _indexCancel;
            AutoResetEvent are = new AutoResetEvent(true);
            bool result = false;
            // Invoke runs the delegate synchronously. The event starts signaled, so WaitOne below
            // returns at once in every path, including the early null return that skips Set.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                if (_indexCancel != indexCancel)
                {
                    are.Set();
                    return;
                }
                if (child == null || scrollViewer == null)
                    return;
                try
                {
                    // TransformToAncestor throws InvalidOperationException when the child is not a
                    // descendant of the viewer, for example a container just discarded. That
                    // exception is caught and the result stays false.
                    GeneralTransform transform = child.TransformToAncestor(scrollViewer);
                    Rect toRect = transform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                    Rect mainControlRect = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                    // Any overlap with the viewer's rendered area counts, so an item partly
                    // scrolled out is still visible.
                    result = mainControlRect.IntersectsWith(toRect);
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
            }));
            are.WaitOne();
            are.Dispose();
            return result;
        }
        /// <summary>
        /// Works like IsFullyOrPartiallyVisible, but the item's whole transformed rectangle must
        /// lie inside the viewer, so items clipped at an edge return false.
        /// </summary>
        protected bool IsFullyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            int indexCancel = _indexCancel;
            AutoResetEvent are = new AutoResetEvent(true);
            bool result = false;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                if (_indexCancel != indexCancel)
                {
                    are.Set();
                    return;
                }
                if (child == null || scrollViewer == null)
                    return;
                try
                {

                    GeneralTransform transform = child.TransformToAncestor(scrollViewer);
                    Rect toRect = transform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));
                    Rect mainControlRect = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                    result = mainControlRect.Contains(toRect);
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
            }));
            are.WaitOne();
            are.Dispose();
            return result;
        }


        /// <summary>
        /// Walks the list in order and returns the container of the first duplicate item that is
        /// fully on screen, or null. Unrealized items have no container and fail the visibility
        /// test.
        /// </summary>
        public FrameworkElement GetFirstVisibleDuplicatedItem()
        {
            ScrollViewer scrollViewer = (ScrollViewer)MediaListBox.Template.FindName("PART_ScrollViewer", MediaListBox);

            foreach (MediaItemViewModel child in MediaListBox.Items)
            {
                FrameworkElement container = (FrameworkElement)this.MediaListBox.ItemContainerGenerator.ContainerFromItem(child);
                if (IsFullyVisible(container, scrollViewer))
                {
                    if (child.IsDuplicate)
                        return container;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns the first bar container that lies wholly inside the bar's scroll viewer, or null
        /// if there is none.
        /// </summary>
        public FrameworkElement GetFirstVisibleOneSerieItem()
        {
            ScrollViewer scrollViewer = (ScrollViewer)MediaBarListBox.Template.FindName("PART_ScrollViewer", MediaBarListBox);

            foreach (MediaItemViewModel child in MediaBarListBox.Items)
            {
                FrameworkElement container = (FrameworkElement)this.MediaBarListBox.ItemContainerGenerator.ContainerFromItem(child);
                if (IsFullyVisible(container, scrollViewer))
                {
                    return container;
                }
            }

            return null;
        }

        /// <summary>
        /// In magic mode a press captures the mouse on the list. It then maps the element under the
        /// pointer up to its ListBoxItem and makes that item's media the magic selection.
        /// </summary>
        private void MagicByPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.IsMagicChecked)
            {
                MediaListBox.CaptureMouse();

                ObservableCollection<int> selectedItems = new ObservableCollection<int>();
                ListBox lb = sender as ListBox;
                if (lb == null)
                    return;

                // This is null when the press lands outside any item, and then the magic selection
                // is left as it was.
                ListBoxItem lbi = ItemsControl.ContainerFromElement(MediaListBox, e.OriginalSource as DependencyObject) as ListBoxItem;

                if (lbi != null)
                {
                    MediaItemViewModel media = (MediaItemViewModel)lbi.Content;
                    ViewModel.SelectedMagicMedia = media;
                }
            }
        }
        /// <summary>
        /// In magic mode, sets SelectedValue to the last entry of SelectedItems, provided anything
        /// is selected.
        /// </summary>
        public void IsMagic()
        {
            if (ViewModel.IsMagicChecked)
            {
                if(MediaListBox.SelectedItems.Count!=0)
                MediaListBox.SetValue(Selector.SelectedValueProperty, MediaListBox.SelectedItems.Cast<object>().Last());
            }
        }
        /// <summary>
        /// Does nothing while the template has not produced its scroll viewer.
        /// </summary>
        public void ScrollOnTop()
        {
            ScrollViewer scrollViewer = (ScrollViewer)MediaListBox.Template.FindName("PART_ScrollViewer", MediaListBox);

            if (scrollViewer == null)
                return;
            
            scrollViewer.ScrollToTop();
        }

        public void ScrollIntoView(int index)
        {
            // Queued rather than run at once, so the bounds check happens inside the delegate
            // against the item count at the time it runs.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {

                if (MediaListBox.Items.Count > 0 && index >= 0 && index < MediaListBox.Items.Count)
                    MediaListBox.ScrollIntoView(MediaListBox.Items[index]);
            }));
        }
        

        /// <summary>
        /// Turns the vertical wheel into horizontal scrolling for the bar: wheel up moves left and
        /// wheel down moves right. Marking the event handled stops the viewer's normal vertical
        /// scroll.
        /// </summary>
        private void ScrollerForImages_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scr = sender as ScrollViewer;
            if (scr == null)
                return;

            if (e.Delta > 0)
            {
                scr.LineLeft();
            }
            else
            {
                scr.LineRight();
            }
            e.Handled = true;
        }
        /// <summary>
        /// Scans the media bar at Render priority after its scroll changes. Items that are visible
        /// and have both thumbnails loaded are skipped entirely, so the range is found only among
        /// items that still need work. Items not on screen get IsVisible cleared, and none is set
        /// here.
        /// </summary>
        private void ScrollerForImages_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {

            ScrollViewer scrollViewer;

            if (sender is ScrollViewer)
                scrollViewer = (ScrollViewer)sender;
            else
            {
                scrollViewer = (ScrollViewer)MediaBarListBox.Template.FindName("PART_ScrollViewer", MediaBarListBox);
                if (scrollViewer == null)
                    return;
            }

            bool visibleAreaEntered = false;
            bool visibleAreaLeft = false;
            int invisibleItemDisplayed = 0;
            int firstVisibleIndex = 0;
            // Both bounds default to 0, so a found run that starts at 0 and never advances still
            // passes the range check.
            int lastVisibleIndex = 0;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                bool isloaded = false;
                foreach (MediaItemViewModel child in MediaBarListBox.Items)
                {
                    if (child.IsVisible &&
                        child.IsLowQualityThumbnailLoaded &&
                        child.IsHighQualityThumbnailLoaded)
                    {
                        continue;
                    }

                    // Records that at least one item still needs a thumbnail. Without one no
                    // request is made.
                    isloaded = true;
                    FrameworkElement container = (FrameworkElement)this.MediaBarListBox.ItemContainerGenerator.ContainerFromItem(child);

                    if (!IsFullyOrPartiallyVisible(container, scrollViewer))
                    {
                        child.IsVisible = false;
                    }


                    if (!visibleAreaLeft && IsFullyOrPartiallyVisible(container, scrollViewer))
                    {
                        if (!visibleAreaEntered)
                            firstVisibleIndex = MediaBarListBox.Items.IndexOf(child);

                        visibleAreaEntered = true;
                    }
                    else if (visibleAreaEntered)
                    {
                        visibleAreaLeft = true;
                        // The range grows past the visible run until the counter passes 10. If the
                        // run ends at 29, items 30 through 40 are included and the reported end is
                        // 40.
                        lastVisibleIndex = MediaBarListBox.Items.IndexOf(child);
                    }


                    if (visibleAreaEntered)
                    {
                        lastVisibleIndex = MediaBarListBox.Items.IndexOf(child);

                        if (visibleAreaLeft)
                            if (++invisibleItemDisplayed > 10)
                                break;
                    }
                }

                // Requests bar thumbnails only when some item needed work and a visible one was
                // found.
                if (this.ViewModel != null && lastVisibleIndex >= firstVisibleIndex && isloaded && visibleAreaEntered)
                    this.ViewModel.GenerateThumbnailsForVisibleItemsForBar(firstVisibleIndex, lastVisibleIndex);
            }), DispatcherPriority.Render);

        }
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Storyboard sb;
            // The cast truncates, so any height below 1 counts as hidden and plays the show
            // storyboard. Any other height plays the hide storyboard.
            if ((int)MediaGridBar.Height == 0)
            {
                sb = (Storyboard)FindResource("ShowMediaBar");
                sb.Begin(this);
            }
            else
            {
                sb = (Storyboard)FindResource("HideMediaBar");
                sb.Begin(this);
            }
        }
        /// <summary>
        /// Same toggle as the media bar button, applied to the face bar and its own pair of
        /// storyboards.
        /// </summary>
        private void ButtonBase_OnClickFace(object sender, RoutedEventArgs e)
        {
            Storyboard sb;
            if ((int)MediaGridBarFace.Height == 0)
            {
                sb = (Storyboard)FindResource("ShowMediaBarFace");
                sb.Begin(this);
            }
            else
            {
                sb = (Storyboard)FindResource("HideMediaBarFace");
                sb.Begin(this);
            }
        }

        
        /// <summary>
        /// Lazily yields every descendant of type T in depth-first pre-order, and keeps descending
        /// below matches, so nested matches also appear. A null root yields nothing.
        /// </summary>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj)where T : DependencyObject
        {
            
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {

                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    T c = child as T;
                    if (c != null)
                    {
                        yield return c;
                    }
                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }

            }
        }
        /// <summary>
        /// Runs after each layout pass and clears the view model's panel-building flag.
        /// </summary>
        private void UIElement_OnLayoutUpdated(object sender, EventArgs e)
        {
            ViewModel.IsPanelBuilding = false;
        }

        /// <summary>
        /// Returns the first T found depth first, checking a child before searching below it, or
        /// null when the subtree has none.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    return (T)child;
                }

                child = (DependencyObject) FindVisualChild<T>(child);
                if (child != null)
                {
                    return (T) child;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds any realized container in the face bar and takes its parent panel as the visible
        /// frame. It then passes the face items shown in that panel to the view model's DeleteFAce.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                var uiContainer = MediaBarListBoxFace.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (uiContainer == null)
                {
                    // With virtualization, index 0 may have no container after scrolling, so
                    // indexes up to 999 are tried until one is realized.
                    for (int i = 0; i < 1000; i++)
                    {
                        uiContainer = MediaBarListBoxFace.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        if (uiContainer != null)
                        {
                            break;
                        }
                    }

                }

                if (uiContainer != null)
                {
                    // The frame for visibility is the items panel holding the container. If that
                    // parent is not a VirtualizingStackPanel, nothing is deleted.
                    VirtualizingStackPanel virtualizingPanel = VisualTreeHelper.GetParent(uiContainer) as VirtualizingStackPanel;

                    if (virtualizingPanel != null)
                    {
                        List<object> visibleItems = this.GetVisibleItemsFromListbox(MediaBarListBoxFace, virtualizingPanel);
                        ViewModel.DeleteFAce(visibleItems);
                    }
                }
            }
            catch (Exception f)
            {


            }
            
       
           
        }
        /// <summary>
        /// For a VerticalOffset of 12.4 and a ViewportHeight of 7.8, the visible span is items 12
        /// through 19, both inclusive.
        /// </summary>
        public bool IsItemVisible(ListBox lb, int Index)
        {
            if (lb.Items.Count == 0)
                return false;

            // Visibility is judged from the panel's offset and viewport in item units, taken from
            // the item's container. An item the virtualizing panel has not realized has none and
            // is not on screen.
            var uiContainer = lb.ItemContainerGenerator.ContainerFromIndex(Index) as ListBoxItem;
            if (uiContainer == null)
                return false;

            VirtualizingStackPanel virtualizingPanel = VisualTreeHelper.GetParent(uiContainer) as VirtualizingStackPanel;
            if (virtualizingPanel == null)
                return false;
            int firstVisibleIndex = (int)virtualizingPanel.VerticalOffset;
            int lastVisibleIndex = firstVisibleIndex + (int)virtualizingPanel.ViewportHeight;

            if (Index >= firstVisibleIndex && Index <= lastVisibleIndex)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Walks the face bar's items in order and keeps those whose container, looked up in
        /// listBox, passes IsUserVisible. It stops at the first failing item after a kept one, so
        /// only the first visible run is returned.
        /// </summary>
        private List<object> GetVisibleItemsFromListbox(ListBox listBox,  FrameworkElement parentToTestVisibility)
        {
            List<object> result = new List<object>();
            foreach (object item in MediaBarListBoxFace.Items)
            {
                if (IsUserVisible((ListBoxItem)listBox.ItemContainerGenerator.ContainerFromItem(item), parentToTestVisibility))
                {
                    result.Add(item);
                }
                else if (result.Any())
                {
                    // If you're here you already added elements and found a non visible element directly after,
                    // then you cane return the result directly if you assume they are sorted by visibility
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// An element is visible when it exists, is IsVisible, does not start left of or above the
        /// container, and has its top-left or bottom-right corner inside the container. In a
        /// 300-wide container, an item at x=280 of width 50 counts, and one at x=-10 does not.
        /// </summary>
        private static bool IsUserVisible(FrameworkElement element, FrameworkElement container)
        {
            if (element == null)
            {
                return false;
            }
            if (!element.IsVisible)
                return false;
            Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
            if (bounds.Location.X < 0 || bounds.Location.Y < 0)
            {
                return false;
            }

            return rect.Contains(bounds.TopLeft) ||
                   rect.Contains(bounds.BottomRight);
        }

        /// <summary>
        /// Pages the face bar forward. The target index is the last visible item's index plus the
        /// number of visible items, clamped to the last item, and that item is then scrolled into
        /// view.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                var uiContainer = MediaBarListBoxFace.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                var firstVisibleIndex = 0;
                if (uiContainer == null)
                {
                    for (int i = 0; i < 1000; i++)
                    {
                        uiContainer = MediaBarListBoxFace.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        if (uiContainer != null)
                        {
                            break;
                        }
                    }

                }
                if (uiContainer != null)
                {
                    VirtualizingStackPanel virtualizingPanel = VisualTreeHelper.GetParent(uiContainer) as VirtualizingStackPanel;

                    if (virtualizingPanel != null)
                    {
                        List<object> visibleItems = this.GetVisibleItemsFromListbox(MediaBarListBoxFace, virtualizingPanel);
                        var CountVisible = visibleItems.Count;
                        var _lastVisibleIndex = MediaBarListBoxFace.Items.IndexOf(visibleItems.Last());
                        // With items 5 through 9 visible, the target is 9 + 5 = 14. In a list of
                        // 12 items it is clamped to 11 below.
                        _lastVisibleIndex = _lastVisibleIndex + CountVisible;
                        for (int i = _lastVisibleIndex; i < MediaBarListBoxFace.Items.Count; i--)
                        {
                            if (i < MediaBarListBoxFace.Items.Count)
                            {
                                break;
                            }
                        }
                        if (!(_lastVisibleIndex < MediaBarListBoxFace.Items.Count))
                        {
                            _lastVisibleIndex = MediaBarListBoxFace.Items.Count;
                            if (_lastVisibleIndex != 0)
                                _lastVisibleIndex--;
                        }
                        // ScrollIntoView scrolls only as far as needed to show the target, so the
                        // view moves forward by up to one visible page.
                        object newFirstItemInView = MediaBarListBoxFace.Items.GetItemAt(_lastVisibleIndex);
                        if (newFirstItemInView != null)
                            if (visibleItems != null)
                                MediaBarListBoxFace.ScrollIntoView(newFirstItemInView);
                    }
                }

            }
            catch (Exception f)
            {


            }

           
        }

        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }
    }
}
