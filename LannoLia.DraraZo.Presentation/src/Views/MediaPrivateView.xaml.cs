/*
 * A WPF list view that works out which media items are on screen and asks its view model for
 * thumbnails for that index range. Scroll events and item container status changes only set
 * NeedToRefresh. A one-second timer queues a task on CustomThreadPool. If that task sees the flag
 * set, it clears it and runs ShowVisibleItems on the UI thread. ShowVisibleItems estimates a start
 * index from the scroll offset and walks the items, testing each container against the viewport.
 * It reports the first and last visible indexes only when they differ from the last reported pair.
 * The shared counter _indexCancel lets a newer pass make an older one stop early.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Waf.Applications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LannoLia.DraraZo.Applications.Common;
using LannoLia.DraraZo.Applications.ViewModels;
using LannoLia.DraraZo.Applications.Views;
using LannoLia.DraraZo.Presentation.Properties;
using Settings = LannoLia.DraraZo.Applications.Properties.Settings;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Threading;
using LannoLia.DraraZo.Domain;


namespace LannoLia.DraraZo.Presentation.Views
{
    [Export(typeof(IMediaPrivateView))]
    public partial class MediaPrivateView : UserControl, IMediaPrivateView
    {
        /// <summary>
        /// Yields null when DataContext is not a MediaPrivateViewModel, so callers must check it.
        /// </summary>
        private MediaPrivateViewModel ViewModel
        {
            get { return DataContext as MediaPrivateViewModel; }
        }

        /// <summary>
        /// Kept in a field so the timer stays referenced for as long as the view exists.
        /// </summary>
        private Timer _SyncTimer = null;
        /// <summary>
        /// Set while a queued refresh task runs, so a tick that arrives during it does nothing.
        /// </summary>
        private volatile bool _check = false;
        private bool NeedToRefresh;
        /// <summary>
        /// Generation number: each ShowVisibleItems call increments it, and any pass holding an
        /// older value stops.
        /// </summary>
        private volatile int _indexCancel = 0;
        private CustomThreadPool CreatePreviewPool;
        private static object locker = new object();

        public MediaPrivateView()
        {
            InitializeComponent();
            Scale = 1.0F;
            CreatePreviewPool = new CustomThreadPool();
            // Containers that are created or regenerated after a change to the items also trigger
            // a refresh.
            MediaListBox.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;

            // Starts one second after construction and fires every second on a thread-pool thread.
            _SyncTimer = new Timer(RefreshThrumbnails, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        private void RefreshThrumbnails(object state)
        {
            CreatePreviewPool.QueueUserTask(() =>
            {
                if (!_check)
                {
                    try
                    {
                       _check = true;
                        // The flag is cleared before the UI call, so a scroll during the refresh
                        // still schedules the next one.
                        if(NeedToRefresh)
                        {
                            NeedToRefresh = false;
                            Dispatcher.Invoke(new Action(() => ShowVisibleItems(null)));
                        }

                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Exceptions are discarded, but this reset lets later ticks run again.
                        _check = false;
                    }
                }
            }, x =>
            {
            });
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            NeedToRefresh = true;
        }

        public float Scale { get; set; }

        private void MediaListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void HandleMediaScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            NeedToRefresh = true;
        }

        public void ShowVisibleItems(object sender)
        {
            // Claims a new generation. The loop below compares it with _indexCancel and returns
            // once a later call has taken a newer one.
            int count = _indexCancel = _indexCancel + 1;
            int startInsex = 0;
            ScrollViewer scrollViewer = null;
            var are = new AutoResetEvent(true);
            // Layout values can only be read on the UI thread, so the reads are marshalled with a
            // synchronous Invoke, which runs at once when called there.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                try
                {
                    if (!(sender is ScrollViewer))
                    {
                        // With no ScrollViewer given, it uses the one named in the list box
                        // template. With none there, the pass ends here.
                        scrollViewer =
                            (ScrollViewer)MediaListBox.Template.FindName("PART_ScrollViewer", MediaListBox);
                        if (scrollViewer == null)
                            return;
                    }
                    else
                    {
                        scrollViewer = (ScrollViewer)sender;
                    }

                    double scrollViewerOffsetY = scrollViewer.VerticalOffset;
                    double scrollViewerHeight = scrollViewer.ExtentHeight;
                    double scrollViewerWidth = scrollViewer.ExtentWidth;
                    var totalSquare = scrollViewerHeight * scrollViewerWidth;
                    // Treats every item as taking an equal share of the scrolled area. Example:
                    // extent 10000 by 800 with 200 items gives 40000 per item. An offset of 5000
                    // then gives 5000*800/40000 = 100.
                    var sqareForItem = totalSquare / MediaListBox.Items.Count;
                    int startIndex = Convert.ToInt32(scrollViewerOffsetY * scrollViewerWidth / sqareForItem);
                    // Backs up 50 items to allow for error in that estimate. The 100 above becomes
                    // 50, and any estimate of 50 or less becomes 0.
                    startInsex = startIndex <= 50 ? 0 : startIndex - 50;
                }
                finally
                {
                    are.Set();
                }
            }));
            // The event is created signalled, so this wait returns even if the action above ends
            // early.
            are.WaitOne();
            are.Dispose();


            bool IsVisibleElementsStarted = false;
            bool IsEndStarted = false;

            int itemsAfterRun = 0;
            int firstVisibleIndex = -1;
            int lastVisibleIndex = -1;

            int index = startInsex;
            while (MediaListBox.Items.Count > index)
            {
                // Another pass has started, so this one stops without reporting anything.
                if (_indexCancel != count) return;

                ((MediaItemViewModel)MediaListBox.Items[index]).IsVisible = true;
                FrameworkElement presenter = null;

                // This looks up the container by item first. If none is found, it falls back to the
                // item's index.
                presenter = MediaListBox.ItemContainerGenerator.ContainerFromItem(MediaListBox.Items[index] as MediaItemViewModel) as FrameworkElement;
                // Either lookup can return null for an item with no generated container. The
                // visibility test then returns false.
                if (presenter == null)
                    presenter = MediaListBox.ItemContainerGenerator.ContainerFromIndex(index) as FrameworkElement;

                // Once the visible run has ended, no further visibility tests are made.
                if (IsEndStarted == false && IsFullyOrPartiallyVisible(presenter, scrollViewer))
                {
                    if (IsVisibleElementsStarted == false)
                    {
                        firstVisibleIndex = MediaListBox.Items.IndexOf(MediaListBox.Items[index] as MediaItemViewModel);
                    }
                    IsVisibleElementsStarted = true;
                }
                else if (IsVisibleElementsStarted == true)
                {
                    // The first hidden item after the visible run marks the end. From here on,
                    // lastVisibleIndex moves forward with each item.
                    IsEndStarted = true;
                    lastVisibleIndex = MediaListBox.Items.IndexOf(MediaListBox.Items[index] as MediaItemViewModel);
                }

                if (IsVisibleElementsStarted == true)
                {
                    lastVisibleIndex = MediaListBox.Items.IndexOf(MediaListBox.Items[index] as MediaItemViewModel);

                    if (IsEndStarted == true)
                    {
                        // The pass stops at the sixth item after the end of the run. Example: if
                        // items 10 to 14 are visible, 15 ends the run and 20 breaks the loop,
                        // giving a range of 10 to 20. If the run reaches the end of the list, the
                        // last index is the final item.
                        if ((itemsAfterRun = itemsAfterRun + 1) > 5)
                        {
                            break;
                        }
                    }
                }

                index++;
            }

            Dispatcher.Invoke(new Action(() =>
            {
                // Nothing is sent when no item was visible or when the range has not changed since
                // the last call.
                if(ViewModel != null && lastVisibleIndex >= firstVisibleIndex && lastVisibleIndex != -1 && firstVisibleIndex != -1 
                    && (ViewModel._oldFirstVisibleIndex != firstVisibleIndex || ViewModel._oldLastVisibleIndex != lastVisibleIndex))
                {
                    ViewModel.GenerateThumbnailsForVisibleItems(firstVisibleIndex, lastVisibleIndex);
                    ViewModel._oldFirstVisibleIndex = firstVisibleIndex;
                    ViewModel._oldLastVisibleIndex = lastVisibleIndex;
                }

            }), DispatcherPriority.Send);

            // The counter is wrapped back to zero so it stays small. A pass in progress at that
            // moment sees a changed value and stops.
            if (_indexCancel > 1000)
            {
                _indexCancel = 0;
            }
        }

        public void ScrollIntoView(int index)
        {
            // Queued asynchronously, so it returns before scrolling. Indexes outside the current
            // item range are ignored.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                if (MediaListBox.Items.Count > 0)
                    if (index >= 0 && index < MediaListBox.Items.Count)
                        MediaListBox.ScrollIntoView(MediaListBox.Items[index]);
            }));
        }

        private void UIElement_OnLayoutUpdated(object sender, EventArgs e)
        {
        }

        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            // If a newer pass starts before the dispatcher runs this check, the result stays
            // false.
            var indexCancel = _indexCancel;
            var are = new AutoResetEvent(true);
            bool result = false;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                if (_indexCancel != indexCancel)
                {
                    are.Set();
                    return;
                }

                // The event starts signalled, so returning here without Set still lets the wait
                // below finish, with a false result.
                if (child == null || scrollViewer == null)
                {
                    return;
                }
                try
                {
                    GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                    // Maps the child's own bounds into the scroll viewer's coordinates so they can
                    // be compared with its visible area.
                    Rect rectangle = childTransform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));

                    Rect viewport = new Rect(new Point(0, 0), scrollViewer.RenderSize);

                    // True when any part of the child overlaps the viewport, including a
                    // part-visible item at either edge.
                    result = viewport.IntersectsWith(rectangle);
                }
                catch (Exception)
                {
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

        protected bool IsFullyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            var indexCancel = _indexCancel;
            var are = new AutoResetEvent(true);
            bool result = false;
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
            {
                if (_indexCancel != indexCancel)
                {
                    are.Set();
                    return;
                }

                if (child == null || scrollViewer == null)
                {
                    return;
                }

                try
                {
                    GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);
                    Rect rectangle = childTransform.TransformBounds(new Rect(new Point(0, 0), child.RenderSize));

                    Rect viewport = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                    // Unlike the partial test, this needs the child's whole bounds inside the
                    // viewport.
                    result = viewport.Contains(rectangle);
                }
                catch (Exception)
                {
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

        private void MediaListBox_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public string GetResourceStringByName(string resourceName, params Object[] args)
        {
            var value = string.Empty;
            // Changes the UI culture of the calling thread to the configured language, and the
            // change stays in effect after this call.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(Settings.Default.Language.Name);
            // The resource text is used as a composite format string, so its placeholders must
            // match the number of args.
            value = string.Format(LannoLia.DraraZo.Presentation.Properties.Resources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture), args);

            return value;
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // One handler is shared by text and password boxes: a double-click selects all of
            // their contents.
            var textBox = sender as TextBox;
            if (textBox != null) textBox.SelectAll();

            var passWordBox = sender as PasswordBox;
            if (passWordBox != null) passWordBox.SelectAll();
        }
    }
}
