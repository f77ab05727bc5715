/*
 * A horizontally sliding strip of items that keeps the selected item snapped to a computed
 * position. SelectedIndex and SelectedItem mirror each other through their change callbacks, and a
 * selection change recomputes HorizontalOffset from the widths of the realized item containers.
 * ArrangeOverride applies that offset by shifting the whole template root sideways, and
 * MeasureOverride records the viewport and full strip widths the computation depends on. Wheel
 * steps and clicks on an item change the selection, and a click that is not a drag also toggles
 * IsActive, which is reported through IsActiveChanged.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace LannoLia.DraraZo.Presentation.Controls
{
    public class DateTimeItemSelector : ItemsControl
    {
        #region Global Fields

        const int SLIDE_TIME = 250; // Milliseconds
        const double DECELERATION = 0.001;
        /// <summary>
        /// Item count captured in MeasureOverride; NormalizeIndex wraps against it, so it only
        /// reflects Items as of the last measure.
        /// </summary>
        int numberItems;

        /// <summary>
        /// ViewportWidth is the width offered in the last measure, and ExtentWidth is the strip's
        /// natural width measured without a width limit; both are written in MeasureOverride.
        /// </summary>
        double ViewportWidth;
        double ExtentWidth;
        #endregion

        public event DependencyPropertyChangedEventHandler IsActiveChanged;

        #region Main Function
        public DateTimeItemSelector()
        {
            // Opts the control into touch manipulation events.
            IsManipulationEnabled = true;
        }
        DispatcherTimer animationTimer = new DispatcherTimer(DispatcherPriority.DataBind);
        Random rand = new Random(DateTime.Now.Millisecond);

        #region #IsActive DependencyProperty
        /// <summary>
        /// Flipped by a click that is not a drag; the change callback re-raises the change as
        /// IsActiveChanged.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(DateTimeItemSelector), new PropertyMetadata(false, OnIsActiveChanged));

        public bool IsActive
        {
            set { SetValue(IsActiveProperty, value); }
            get { return (bool)GetValue(IsActiveProperty); }
        }
        #endregion

        #region #SelectedIndex DependencyProperty
        /// <summary>
        /// Reuses Selector's SelectedIndex property through AddOwner, with -1 (nothing selected) as
        /// the default; its callback keeps SelectedItem and the offset in step.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            Selector.SelectedIndexProperty.AddOwner(typeof(DateTimeItemSelector),
                new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));
        public int SelectedIndex
        {
            set { SetValue(SelectedIndexProperty, value); }
            get { return (int)GetValue(SelectedIndexProperty); }
        }
        #endregion

        #region #SelectedItem DependencyProperty
        /// <summary>
        /// Kept in sync with SelectedIndex because each callback sets the other; the chain stops
        /// because WPF only calls a change callback when the value actually differs.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            Selector.SelectedItemProperty.AddOwner(typeof(DateTimeItemSelector),
                new FrameworkPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            set { SetValue(SelectedItemProperty, value); }
            get { return GetValue(SelectedItemProperty); }
        }
        #endregion

        #region #HorizontalOffset Dependency Property
        /// <summary>
        /// Read-only dependency property: only holders of the key, meaning this class or a subclass
        /// through the protected setter, can change it, and each change invalidates arrange.
        /// </summary>
        static readonly DependencyPropertyKey HorizontalOffsetPropertyKey =
            DependencyProperty.RegisterReadOnly("HorizontalOffset", typeof(double), typeof(DateTimeItemSelector),
                new PropertyMetadata(OnHorizontalOffsetChanged));

        public static readonly DependencyProperty HorizontalOffsetProperty = HorizontalOffsetPropertyKey.DependencyProperty;

       

        public double HorizontalOffset
        {
            protected set { SetValue(HorizontalOffsetPropertyKey, value); }
            get { return (double)GetValue(HorizontalOffsetProperty); }
        }
        #endregion

        /// <summary>
        /// Registered as an inheriting attached property with default 0, so a value set here flows
        /// down to descendant elements.
        /// </summary>
        public static readonly
    DependencyProperty StartIndexProperty = DependencyProperty.RegisterAttached(
        "StartIndex",
        typeof(double),
        typeof(DateTimeItemSelector),
        new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.Inherits));
        #region Attached Property Helpers

      // AttachedProperty  
    public double StartIndex
    {         
        set { SetValue(StartIndexProperty, value); }
        get { return (double)GetValue(StartIndexProperty); }
    }

        #endregion
        
        #region IsActive Handler
        static void OnIsActiveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as DateTimeItemSelector).OnIsActiveChanged(args);
        }

        void OnIsActiveChanged(DependencyPropertyChangedEventArgs args)
        {
            if (IsActiveChanged != null)
                IsActiveChanged(this, args);
        }
        #endregion

        #region SelectedIndex Handler
        static void OnSelectedIndexChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as DateTimeItemSelector).OnSelectedIndexChanged(args);
        }

        void OnSelectedIndexChanged(DependencyPropertyChangedEventArgs args)
        {
            // Any index outside 0..Count-1, including -1, clears SelectedItem.
            if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                SelectedItem = Items[SelectedIndex];
            else
                SelectedItem = null;

            SetHorizontalOffsetFromSelectedIndex();
        }
        #endregion
        
        #region SelectedItem Handler
        static void OnSelectedItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as DateTimeItemSelector).OnSelectedItemChanged(args);
        }

        void OnSelectedItemChanged(DependencyPropertyChangedEventArgs args)
        {
            // IndexOf gives -1 for an object not in Items, which clears SelectedItem; the offset
            // step then reselects index 0. Example: with three items, assigning an outside object
            // ends with Items[0] selected.
            if (SelectedItem == null)
                SelectedIndex = -1;
            else
                SelectedIndex = Items.IndexOf(SelectedItem);
        }
        #endregion

        #region HorizontalOffset Handler
        static void OnHorizontalOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as DateTimeItemSelector).OnHorizontalOffsetChanged(args);
        }

        void OnHorizontalOffsetChanged(DependencyPropertyChangedEventArgs args)
        {
            // Only arrange is invalidated, because shifting the strip changes position, not size.
            InvalidateArrange();
        }
        #endregion

        #region Position to SelectedIndex conversions
        
        /// <summary>
        /// Re-derives SelectedIndex from SelectedItem, falling back to 0 when nothing is selected,
        /// then positions the strip for that index unless manipulationInProgress is set.
        /// </summary>
        void SetHorizontalOffsetFromSelectedIndex()
        {
            if (SelectedItem != null)
            {
                SelectedIndex = Items.IndexOf(SelectedItem);
            }
            else
            {
                SelectedIndex = 0;
            }
            if (SelectedIndex != -1 && !manipulationInProgress)
            {
                HorizontalOffset = HorizontalOffsetFromCenteredIndex(SelectedIndex);
            }
        }

        /// <summary>
        /// Sums the DesiredSize widths of realized containers up to and including the target and
        /// subtracts the sum from half the viewport, which puts the target's right edge at the
        /// viewport centre. Example: with viewport 400, containers 100 wide and index 1, the sum is
        /// 200 and the offset is 0. Items without a container add nothing.
        /// </summary>
        double HorizontalOffsetFromCenteredIndex(int index)
        {
            double ret = 0;

            foreach (Object obj in Items)
            {
                FrameworkElement element = ItemContainerGenerator.ContainerFromItem(obj) as FrameworkElement;
                if (element != null)
                {
                    ret += element.DesiredSize.Width;
                    if (Items.IndexOf(obj) == index)
                    {
                        break;
                    }
                }
            }
            return ViewportWidth/2 - ret;
        }

        void SetSelectedIndexFromMousePosition(Point mousePosition)
        {
            // Hit-tests in this control's coordinates; a miss leaves the selection unchanged.
            HitTestResult hitResult = VisualTreeHelper.HitTest(this, mousePosition);
            if (hitResult == null)
                return;

            DependencyObject obj = hitResult.VisualHit;

            // Walks up the visual tree from the hit element until it reaches a ContentPresenter or
            // the root of the tree.
            while (VisualTreeHelper.GetParent(obj) != null && !(obj is ContentPresenter))
                obj = VisualTreeHelper.GetParent(obj);

            if (obj == null)
                return;
            // IndexFromContainer gives -1 when the element reached is not one of this control's
            // item containers, and the range check below ignores that case.
            int index = ItemContainerGenerator.IndexFromContainer(obj);

            if (index > -1 && index < Items.Count && index != SelectedIndex)
                SelectedIndex = index;
        }


        /// <summary>
        /// Wraps an index into 0..numberItems-1 by repeatedly adding or subtracting the count; with
        /// 5 items, -1 becomes 4 and 7 becomes 2. With no items it returns 0.
        /// </summary>
        int NormalizeIndex(int index)
        {
            if (numberItems == 0)
                return 0;
            while (index < 0)
                index += numberItems;

            while (index >= numberItems)
                index -= numberItems;
            return index;
        }

        /// <summary>
        /// Same wrapping for fractional positions; with 5 items, -0.5 becomes 4.5.
        /// </summary>
        double NormalizeIndex(double index)
        {
            if (numberItems == 0)
                return 0;
            while (index < 0)
                index += numberItems;

            while (index >= numberItems)
                index -= numberItems;
            return index;
        }
        #endregion

        #endregion
        #region Navigation & Communication

        // Prevent Scrollviewer from eating our mouse events.
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs args)
        {
            // A handled preview makes the paired bubbling MouseLeftButtonDown arrive already
            // handled.
            args.Handled = true;
            base.OnPreviewMouseLeftButtonDown(args);
        }
        private bool _mouseDownFlag = false;
        private Cursor _savedCursor = null;
        protected override void OnPreviewMouseMove(MouseEventArgs args)
        {

            // While a drag is flagged, the strip follows the horizontal distance from
            // scrollStartPoint relative to horizontalOffsetStartPoint. Capturing the mouse keeps
            // move events arriving after the pointer leaves the control.
            if (_mouseDownFlag)
            {
                Point mousePos = args.GetPosition(this);

                Point distanceTraveledVector = new Point(scrollStartPoint.X - mousePos.X,
                                                                  scrollStartPoint.Y - mousePos.Y);

                if (!IsMouseCaptured)
                {
                    CaptureMouse();
                }

                // Marks the gesture as a drag so the release does not toggle IsActive.
                manipulationDeltaInProgress = true;

                HorizontalOffset = horizontalOffsetStartPoint - distanceTraveledVector.X;
            }

            base.OnPreviewMouseMove(args);
        }

        /// <summary>
        /// State shared by the mouse handlers: whether a gesture is underway, whether it moved, and
        /// the offset and point where it started.
        /// </summary>
        bool manipulationInProgress;
        bool manipulationDeltaInProgress;
        double horizontalOffsetStartPoint;
        Point scrollStartPoint;

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs args)
        {
            if (!manipulationDeltaInProgress)
                IsActive = !IsActive;

            _mouseDownFlag = false;
            
            
            // Restores the saved cursor and releases capture only if this control holds it.
            if (IsMouseCaptured)
            {
                Cursor = _savedCursor;
                ReleaseMouseCapture();
            }
            _savedCursor = null;
            manipulationInProgress = false;
            // Snaps the strip back to the current selection first, then selects the item under the
            // release point; a new selection snaps again through OnSelectedIndexChanged.
            SetHorizontalOffsetFromSelectedIndex();
            SetSelectedIndexFromMousePosition(args.GetPosition(this));
            args.Handled = true;
            base.OnPreviewMouseLeftButtonUp(args);
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Vertical scroll mouse wheel movements will give e.Delta values that are greater than 0 when scrolling up and less
            // than 0 when scrolling down. Horizontal scroll mouse wheel movements will give e.Delta values that less than 0 when
            // scrolling left and greater than 0 when scrolling right.
            if (e.Delta < 0)
            {
                // Each notch moves one item, clamped at both ends; with 5 items, index 4 stays at
                // 4 when scrolling down. The event is not marked handled.
                if (SelectedIndex < this.Items.Count - 1)
                    SelectedIndex += 1;
            }
            else
            {
                if (SelectedIndex > 0)
                    SelectedIndex -= 1;
            }
            base.OnPreviewMouseWheel(e);
        }

        #endregion
        #region Layout and Rendering

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs args)
        {
            // Item changes alter widths and positions, so the layout is remeasured and the offset
            // recomputed.
            InvalidateMeasure();
            SetHorizontalOffsetFromSelectedIndex();
            base.OnItemsChanged(args);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            numberItems = Items.Count;
            ViewportWidth = constraint.Width;

            // Measuring with unlimited width yields the full strip width, which is later used as
            // the arranged width so items are not squeezed into the viewport.
            ExtentWidth = base.MeasureOverride(new Size(Double.PositiveInfinity, constraint.Height)).Width;
           
            // Containers have fresh DesiredSize values here, which the offset calculation reads.
            SetHorizontalOffsetFromSelectedIndex();

            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (VisualChildrenCount > 0)
            {
                // Only the first visual child, the template root, is arranged, placed
                // HorizontalOffset pixels from the left edge; an offset of -150 starts the strip
                // 150 pixels left of the control.
                UIElement element = GetVisualChild(0) as UIElement;

                if (element != null)
                    element.Arrange(new Rect(HorizontalOffset, 0,
                                             ExtentWidth, arrangeBounds.Height));
            }
            // Claims all offered space regardless of how wide the strip is.
            return arrangeBounds;
        }
        #endregion
    }
}
