/*
 * Shows the items of a TreeView as a horizontally scrolling strip that keeps a current item near
 * the centre of its ScrollViewer and reports which item indices are on screen. Setting
 * CurrentItem, or resetting the Items collection, runs ScrollToCurrentItem. That method asks the
 * ZZVirtualizingStackPanel in the template to realize the item, then offsets PART_ScrollViewer so
 * the item's left edge lands on the viewport's centre line. Every ScrollChanged of that viewer
 * runs UpdateScrolling, which walks the realized containers to set FirstVisibleIndex and
 * LastVisibleIndex. CurrentIndex is rewritten there only when the panel's isManualScrollInProgress
 * flag, raised by a mouse-wheel turn, was set, and the walk then clears both copies of that flag.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Diagnostics;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// The template must supply a ScrollViewer named PART_ScrollViewer; OnApplyTemplate fetches it
    /// into sv, and all scrolling and visibility measurements are made against it.
    /// </summary>
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    public class TimelinePanorama : TreeView
    {
        // These are the elements on our Panorama
        private ScrollViewer sv;

        /// <summary>
        /// Horizontal offset to scroll to; ScrollToCurrentItem sets X, and DoStandardScrolling
        /// reapplies it on timer ticks while the mouse is not captured.
        /// </summary>
        private Point scrollTarget;
        private Point scrollStartPoint;
        private Point scrollStartOffset;
        /// <summary>
        /// Mouse position at the previous timer tick; HandleWorldTimerTick subtracts the current
        /// position from it to get velocity, so a 10 pixel move to the right gives a velocity X of
        /// -10.
        /// </summary>
        private Point previousPoint;
        private Vector velocity;
        /// <summary>
        /// Stored as one minus the public Friction value and kept between 0 and 1; the
        /// constructor's 0.85 makes Friction read 0.15.
        /// </summary>
        private double friction;
        private static int PixelsToMoveToBeConsideredScroll = 5;
        private static int PixelsToMoveToBeConsideredClick = 2;

        private DispatcherTimer animationTimer = new DispatcherTimer(DispatcherPriority.DataBind);

        private Random rand = new Random(DateTime.Now.Millisecond);

        /// <summary>
        /// Copied from the panel's flag at the start of UpdateScrolling; CurrentIndex is rewritten
        /// by the walk only while it is true.
        /// </summary>
        private bool isManualScrollInProgress = false;
        private bool isInternalChildrenRearranging = false;

        private bool _mouseDownFlag;
        private Cursor _savedCursor;

        private double tempHorizontalOffset;
        private double tempExtentWidth;

        #region Friction, etc...

        /// <summary>
        /// Hooks Items.CollectionChanged so that a Reset re-centres CurrentItem; the handler
        /// ignores every other change action.
        /// </summary>
        public TimelinePanorama()
        {
            this.friction = 0.85;

            #region listen to collection changed event to add/remove childs

            ((INotifyCollectionChanged)this.Items).CollectionChanged += TimelinePanorama_CollectionChanged;

            #endregion
        }

        private void TimelinePanorama_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only a Reset triggers re-scrolling; ScrollToCurrentItem does nothing when
            // CurrentItem is null.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                ScrollToCurrentItem(CurrentItem);
                return;
            }
        }

        static TimelinePanorama()
        {
            // CurrentItem (default null) and CurrentIndex (default -1) get change callbacks, while
            // FirstVisibleIndex and LastVisibleIndex (default 0) are plain output properties with
            // none.
            CurrentItemProperty = DependencyProperty.Register("CurrentItem",
                typeof(object), typeof(TimelinePanorama),
                new FrameworkPropertyMetadata(null,
                    new PropertyChangedCallback(OnCurrentItemChanged)));

            FirstVisibleIndexProperty = DependencyProperty.Register("FirstVisibleIndex",
                typeof(int), typeof(TimelinePanorama),
                new FrameworkPropertyMetadata(0,
                    null));

            LastVisibleIndexProperty = DependencyProperty.Register("LastVisibleIndex",
                typeof(int), typeof(TimelinePanorama),
                new FrameworkPropertyMetadata(0,
                    null));

            CurrentIndexProperty = DependencyProperty.Register("CurrentIndex",
                typeof(int), typeof(TimelinePanorama),
                new FrameworkPropertyMetadata(-1,
                    new PropertyChangedCallback(OnCurrentIndexChanged)));

            // Overriding the default style key makes WPF look up a theme style keyed to
            // TimelinePanorama, which is where the template holding PART_ScrollViewer comes from.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelinePanorama),
                new FrameworkPropertyMetadata(typeof(TimelinePanorama)));
        }

        /// <summary>
        /// This is a friction component that should control
        /// the velocity at which our items move
        /// </summary>
        public double Friction
        {
            get
            {
                return ((1.0 - this.friction));
            }

            set
            {
                // The value is inverted and then clamped: setting 0.3 stores 0.7 and reads back
                // 0.3, setting 1.5 stores 0 and reads back 1, and setting -1 stores 1 and reads
                // back 0.
                this.friction = Math.Min(Math.Max((1.0 - value),
                    0.0), 1.0);
            }
        }

        #endregion

        #region Current Item REGION - Properties, OnChanged Call Back Events


        /// <summary>
        /// CurrentItem is the Dependency Property used to retrieve the selected Item.
        /// When a change is made to the CurrentItem, we will call the OnCurrentItemChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty;
        public static readonly DependencyProperty FirstVisibleIndexProperty;
        public static readonly DependencyProperty LastVisibleIndexProperty;
        public static readonly DependencyProperty CurrentIndexProperty;

        /// <summary>
        /// A public property that returns the selected item within this item tree view.
        /// </summary>
        public object CurrentItem
        {
            get { return (object)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }
        public int FirstVisibleIndex
        {
            get { return (int)GetValue(FirstVisibleIndexProperty); }
            set { SetValue(FirstVisibleIndexProperty, value); }
        }
        public int LastVisibleIndex
        {
            get { return (int)GetValue(LastVisibleIndexProperty); }
            set { SetValue(LastVisibleIndexProperty, value); }
        }

        /// <summary>
        /// Written by UpdateScrolling during a mouse-wheel scroll; its instance change callback is
        /// empty, so setting it does not scroll anything.
        /// </summary>
        public int CurrentIndex
        {
            get { return (int)GetValue(CurrentIndexProperty); }
            set { SetValue(CurrentIndexProperty, value); }
        }

        /// <summary>
        /// Realizes the container at index through the ZZVirtualizingStackPanel found by
        /// FindVisualChild. An index outside 0 to Items.Count-1, or no such panel, does nothing.
        /// ScrollToCurrentItem calls this first because a virtualized item has no container to
        /// measure.
        /// </summary>
        public void BringIndexIntoView(int index)
        {
            var panel = this.FindVisualChild<ZZVirtualizingStackPanel>(this);
            if (panel != null && (index >= 0 && index < this.Items.Count))
            {
                panel.BringIntoView(index);
            }
        }


        [DebuggerNonUserCode()]
        private void DoStandardScrolling()
        {
            if (this.sv != null)
            {
                // The vertical offset is forced to 0, so the strip only moves horizontally.
                this.sv.ScrollToHorizontalOffset(this.scrollTarget.X);
                this.sv.ScrollToVerticalOffset(0.0);
            }
        }

        #endregion

        [DebuggerNonUserCode()]
        private void HandleWorldTimerTick(object sender, EventArgs e)
        {
            // Design mode is read from the default value of the IsInDesignMode metadata as
            // registered for FrameworkElement, not from this instance.
            var prop = DesignerProperties.IsInDesignModeProperty;
            bool isInDesignMode
                = (bool)DependencyPropertyDescriptor.FromProperty(prop, typeof(FrameworkElement)).Metadata.DefaultValue;

            if (isInDesignMode) // if in design mode, ignore this
                return;

            // While the mouse is captured, a tick only records the movement since the last tick
            // into velocity; otherwise it reapplies scrollTarget.
            if (IsMouseCaptured)
            {
                Point currentPoint = Mouse.GetPosition(this);
                this.velocity = this.previousPoint - currentPoint;
                this.previousPoint = currentPoint;

            }
            else
            {
                DoStandardScrolling(); // handles scrolling after mouse up
            }
        }

        /// <summary>
        /// When the CurrentIndex of this TimelinePanorama changes, fire off this event.
        /// </summary>
        private static void OnCurrentIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is TimelinePanorama)
                (obj as TimelinePanorama).OnCurrentIndexChanged(args);
        }
        private void OnCurrentIndexChanged(DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// When the CurrentItem of this TimelinePanorama changes, fire off this event.
        /// </summary>
        private static void OnCurrentItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (obj is TimelinePanorama)
                (obj as TimelinePanorama).OnCurrentItemChanged(args);
        }
        private void OnCurrentItemChanged(DependencyPropertyChangedEventArgs args)
        {
            // When our CurrentItem changes, we need to 
            // make sure that the ScrollViewer scrolls to the correct item
                ScrollToCurrentItem(CurrentItem);
        }
        
        public override void OnApplyTemplate()
        {
            // FindName returns null when the template has no PART_ScrollViewer; sv is then null
            // and no ScrollChanged handler is attached.
            sv = (ScrollViewer)this.Template.FindName("PART_ScrollViewer", this);
            if (sv != null)
            {
                // Every scroll change, including those made by ScrollToCurrentItem, reruns
                // UpdateScrolling to refresh the visible-index properties.
                sv.ScrollChanged += sv_ScrollChanged;
            }
            base.OnApplyTemplate();
        }

        private void sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateScrolling();
        }
        
        public void UpdateScrolling()
        {
            var vsp = this.FindVisualChild<ZZVirtualizingStackPanel>(this);
            // The panel raises its flag on each mouse-wheel turn. The flag is copied here and
            // cleared on both objects after the walk, so one wheel turn allows one pass that can
            // update CurrentIndex.
            if (vsp != null) isManualScrollInProgress = vsp.isManualScrollInProgress;
            //This method updates the first and last visible properties.
            FrameworkElement item;

            bool firstFound = false;
            bool lastFound = false;
            bool currentFound = false;
            int first = 0;
            int last = 0;
            
            // With no items this block is skipped, so neither flag is cleared and both index
            // properties keep their values.
            if (this.Items.Count > 0)
            {
                // Items without a container are virtualized away and skipped. Until an on-screen
                // item is found, first follows the latest realized index, so it ends at the first
                // index whose container intersects the viewport.
                foreach (var i in this.Items)
                {
                    item = this.ItemContainerGenerator.ContainerFromItem(i) as FrameworkElement;
                    if (item == null)
                        continue;

                    if (!firstFound)
                        first = this.Items.IndexOf(i);

                    // This test covers only the viewport's right half (see
                    // IsFullyOrPartiallyVisible), so the first realized item reaching past the
                    // centre line becomes CurrentIndex, but only during a manual scroll.
                    if (IsFullyOrPartiallyVisible(item, this.sv))
                    {
                        if (!currentFound)
                        {
                            if (isManualScrollInProgress)
                                CurrentIndex = this.Items.IndexOf(i);

                            currentFound = true;
                        }
                    }

                    // LastVisibleIndex is the last item of the visible run. With items 3 to 7 on
                    // screen and item 8 realized off screen, the result is First 3 and Last 7.
                    if (IsFullyOrPartiallyVisibleOnTheFullScreen(item, this.sv))
                    {
                        if (!firstFound)
                            firstFound = true;

                        last = this.Items.IndexOf(i);
                        lastFound = true;
                        continue;
                    }
                    else if (firstFound)
                    {
                        // Once the visible run has started, the first realized item that is off
                        // screen ends the walk.
                        break;
                    }
                }

                isManualScrollInProgress = false;
                if (vsp != null) vsp.isManualScrollInProgress = false;
                //Setting these properties will allow binding sources to update.
                if (firstFound) this.FirstVisibleIndex = first;
                if (lastFound) this.LastVisibleIndex = last;
                }
        }
        private void ScrollToCurrentItem(object currentItem)
        {
            if (currentItem != null)
            {
                // IndexOf gives -1 for an item that is not in Items, which BringIndexIntoView
                // ignores; the container lookup then yields null and the method returns.
                int index = this.Items.IndexOf(currentItem);

                BringIndexIntoView(index);

                UIElement ui = this.ItemContainerGenerator.ContainerFromItem(currentItem) as UIElement;
                // Early Exit
                if (ui == null) return;

                // Get the location of our item
                GeneralTransform transform = ui.TransformToAncestor(sv);
                // bounds is the container's rectangle in the viewer's coordinates, so bounds.X is
                // its left edge measured from the viewport's left edge.
                Rect bounds = transform.TransformBounds(new Rect(new Point(0, 0), ui.RenderSize));

                // Move it to the center
                this.scrollTarget.X = sv.HorizontalOffset + bounds.X - sv.RenderSize.Width / 2;

                // The target puts the item's left edge on the centre line. With HorizontalOffset
                // 100, bounds.X 500 and a width of 800, the target is 100 + 500 - 400 = 200, which
                // moves the item left by 100 to x 400.
                sv.ScrollToHorizontalOffset(this.scrollTarget.X);
                // Called directly so the visible indices refresh at once; the ScrollChanged raised
                // by the offset change runs it again.
                UpdateScrolling();
            }
           
        }
        // Get a specific type of child from a given parent
        private static T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        // Get the very first child
        private static DependencyObject FirstVisualChild(Visual visual)
        {
            if (visual == null)
            {
                return null;
            }

            if (VisualTreeHelper.GetChildrenCount(visual) == 0)
                return null;

            // This assumes that ther's only one child of our viewport class.
            return VisualTreeHelper.GetChild(visual, 0);
        }

        // Check for Visual Position
        protected bool IsFullyOrPartiallyVisible(FrameworkElement child, FrameworkElement scrollViewer)
        {
            if (child == null || scrollViewer == null)
                return false;

            try
            {
                GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);

                Rect rectangle = childTransform.TransformBounds(new Rect(new Point(0.0, 0.0), child.RenderSize));
                // The region starts at the viewport's horizontal centre and is as wide as the
                // viewport, so it covers the right half of the screen and the area beyond it. An
                // 800 by 200 viewer gives x 400 to 1200, and a container spanning x 350 to 450
                // intersects it.
                Rect result = new Rect(new Point((scrollViewer.RenderSize.Width / 2), 0), scrollViewer.RenderSize);
                return result.IntersectsWith(rectangle);
            }
            catch (Exception ex)
            {
                if (ex is System.InvalidOperationException)
                    return false;
            }

            return false;
        }

        protected bool IsFullyOrPartiallyVisibleOnTheFullScreen(FrameworkElement child, FrameworkElement scrollViewer)
        {
            if (child == null || scrollViewer == null)
                return false;

            try
            {
                GeneralTransform childTransform = child.TransformToAncestor(scrollViewer);

                Rect rectangle = childTransform.TransformBounds(new Rect(new Point(0.0, 0.0), child.RenderSize));
                // Unlike IsFullyOrPartiallyVisible, this region is the whole viewport, starting at
                // its top-left corner.
                Rect result = new Rect(new Point(0, 0), scrollViewer.RenderSize);
                return result.IntersectsWith(rectangle);
            }
            catch (Exception ex)
            {
                if (ex is System.InvalidOperationException)
                    return false;
            }

            return false;
        }

        // Locate a specific child in the UI Tree
        private T FindVisualChild<T>(Visual visual) where T : Visual
        {
            // Depth-first search that tests each child before its descendants and returns the
            // first element of type T, or null when there is none; BringIndexIntoView and
            // UpdateScrolling use it to reach the ZZVirtualizingStackPanel.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                Visual child = (Visual)VisualTreeHelper.GetChild(visual, i);
                if (child != null)
                {
                    T correctlyTyped = child as T;
                    if (correctlyTyped != null)
                    {
                        return correctlyTyped;
                    }

                    T descendent = FindVisualChild<T>(child);
                    if (descendent != null)
                    {
                        return descendent;
                    }
                }
            }
            return null;
        }
    }
}
