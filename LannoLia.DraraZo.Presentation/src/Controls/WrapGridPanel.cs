/*
 * Lays out children in lines along the chosen orientation, wrapping to a new line when the next
 * child does not fit, and re-sizes each line's items so the line fills the available length. A
 * child that overflows a line by less than 30% of its own length stays on the line and the line's
 * items shrink to share the excess; otherwise the line's items stretch to share the leftover
 * length and the child starts the next line. Only the first MeasureOverride measures children
 * directly. Later calls record the constraint, raise a flag and return the cached size, while a
 * half-second timer queues work on a CustomThreadPool that re-measures on the application
 * dispatcher when the flag is set. ArrangeOverride repeats the same line-breaking walk against the
 * final size to place each item, and OrientedSize maps width and height to along-line and
 * across-line lengths for both orientations.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using LannoLia.DraraZo.Applications.Common;
using System.Threading;
using System.Windows.Threading;
using System.Linq;

namespace LannoLia.DraraZo.Presentation.Controls
{
    public class WrapGridPanel : Panel
    {
        /// <summary>
        /// Overflow ratio limit: when the amount a line would overflow, divided by the overflowing
        /// child's length, is below this, the child stays on the line and the items shrink instead
        /// of wrapping. For example, with a line of 70, a child of 40 and 100 available, the
        /// overflow is 10 and 10/40 = 0.25, so the child stays.
        /// </summary>
        private const double maxOverlappedDelta = 0.3;
        #region Private Fields

        /// <summary>
        /// Set just before a property callback writes back the old value, so the callback raised by
        /// that write-back clears it and returns without validating or invalidating again.
        /// </summary>
        private bool _ignorePropertyChange;
        /// <summary>
        /// Fires on a thread-pool thread, first after one second and then every half second, to
        /// drive the deferred re-measure.
        /// </summary>
        private Timer _SyncTimer;
        /// <summary>
        /// Pool that receives one RefreshLayout task per timer tick.
        /// </summary>
        private LannoLia.DraraZo.Applications.Common.CustomThreadPool CreatePreviewPool;
        /// <summary>
        /// Last constraint passed to MeasureOverride; the deferred re-measure reuses it.
        /// </summary>
        private Size _lastSize;
        /// <summary>
        /// Size computed by the last full measure pass; MeasureOverride returns it on every call
        /// after the first.
        /// </summary>
        private Size _lastSizeOut;

        #endregion Private Fields

        #region Public Dependency Properties

        /// <summary>
        /// Fixed height for every child; NaN, the default, means each child's desired height is
        /// used. Only NaN or a positive finite value is accepted.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }
        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(
                "ItemHeight",
                typeof(double),
                typeof(WrapGridPanel),
                new PropertyMetadata(
                    double.NaN,
                    new PropertyChangedCallback(
                        OnItemHeightOrWidthPropertyChanged)));

        /// <summary>
        /// Fixed width for every child; NaN, the default, means each child's desired width is used.
        /// Only NaN or a positive finite value is accepted.
        /// </summary>
        [TypeConverter(typeof(LengthConverter))]
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }
        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register(
                "ItemWidth",
                typeof(double),
                typeof(WrapGridPanel),
                new PropertyMetadata(
                    double.NaN,
                    new PropertyChangedCallback(
                        OnItemHeightOrWidthPropertyChanged)));

        /// <summary>
        /// Direction in which items follow each other within a line; lines stack across it. A valid
        /// change re-measures the panel.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register(
                "Orientation",
                typeof(Orientation),
                typeof(WrapGridPanel),
                new PropertyMetadata(
                    Orientation.Horizontal,
                    new PropertyChangedCallback(
                        OnOrientationPropertyChanged)));

        /// <summary>
        /// Rejects values other than Horizontal and Vertical by writing the old value back and
        /// throwing ArgumentException; a valid value triggers a new measure pass.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Usage",
            "CA2208:InstantiateArgumentExceptionsCorrectly",
            Justification = "Almost always set from the CLR property.")]
        private static void OnOrientationPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            WrapGridPanel p = (WrapGridPanel)d;
            Orientation value = (Orientation)e.NewValue;

            // A change caused by the write-back below arrives here; the flag is cleared and
            // nothing else is done.
            if (p._ignorePropertyChange)
            {
                p._ignorePropertyChange = false;
            }
            else
            {
                if (Orientation.Horizontal != value && Orientation.Vertical != value)
                {
                    // Set first so the SetValue on the next line, which raises this callback
                    // again, is ignored.
                    p._ignorePropertyChange = true;
                    p.SetValue(e.Property, (Orientation)e.OldValue);
                    string s = String.Format(
                        CultureInfo.InvariantCulture, "WrapGridPanel: Invalid value",
                        value);
                    throw new ArgumentException(s, "value");
                }
                p.InvalidateMeasure();
            }
        }

        #endregion Public Dependency Properties

        #region Constructors

        public WrapGridPanel()
            : base()
        {
            CreatePreviewPool = new CustomThreadPool();
            // Both timer intervals match the ones the Loaded handler restores.
            _SyncTimer = new Timer(RefreshThrumbnails, null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.5));
            // The timer stops while the panel is out of the visual tree and starts again when it
            // is back, so it does not keep a removed panel alive.
            Loaded += (sender, e) => _SyncTimer.Change(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(0.5));
            Unloaded += (sender, e) => _SyncTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
        /// <summary>
        /// Set while RefreshLayout runs so that a pass starting meanwhile does nothing.
        /// </summary>
        volatile bool _check = false;
        /// <summary>
        /// Raised by every MeasureOverride call and cleared when RefreshLayout schedules a
        /// re-measure; it starts true, so the first tick schedules one.
        /// </summary>
        volatile bool NeedToRefresh = true;
        /// <summary>
        /// Timer callback: hands RefreshLayout to the pool together with the completion handler
        /// OnRefreshCompleted.
        /// </summary>
        private void RefreshThrumbnails(Object state)
        {
            CreatePreviewPool.QueueUserTask
                    (
                        new UserTask(() => RefreshLayout()),
                        delegate(TaskStatus t) { OnRefreshCompleted(t); }
                    );
        }
        private void OnRefreshCompleted(TaskStatus t)
        {
        }
        /// <summary>
        /// Schedules at most one re-measure per pass, and only when a measure request has been
        /// recorded since the last one was scheduled.
        /// </summary>
        private void RefreshLayout()
        {
            if (!_check)
            {
                // Any exception while scheduling is swallowed, and the finally block always
                // releases the guard.
                try
                {
                    _check = true;
                    if (NeedToRefresh)
                    {
                        // Cleared before dispatching, so measure calls made after this point set
                        // it again for a later tick.
                        NeedToRefresh = false;

                        // Layout calls must run on the UI thread, so the re-measure goes through
                        // the application dispatcher. It measures with the last constraint,
                        // refreshing _lastSizeOut, then invalidates measure so WPF calls
                        // MeasureOverride, which returns that cached size.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal
                            , new System.Action(() => 
                                {
                                    MeasureOverrideTemp(_lastSize);
                                    InvalidateMeasure();
                                }));
                    }
                }
                catch (Exception)
                {
                }
                finally { _check = false; }
            }
            else { }
        }

        #region Dependency Property CLR Wrappers

        /// <summary>
        /// Accepts NaN or a positive finite value for ItemHeight or ItemWidth; zero, negatives and
        /// positive infinity are reverted to the old value and raise ArgumentException.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Usage",
            "CA2208:InstantiateArgumentExceptionsCorrectly",
            Justification = "Almost always set from the CLR property.")]
        private static void OnItemHeightOrWidthPropertyChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            WrapGridPanel p = (WrapGridPanel)d;
            double value = (double)e.NewValue;

            if (p._ignorePropertyChange)
            {
                p._ignorePropertyChange = false;
            }
            else
            {
                // NaN passes because it stands for using the child's desired size on that axis.
                if (!Double.IsNaN(value)
                    && (value <= 0 || Double.IsPositiveInfinity(value)))
                {
                    p._ignorePropertyChange = true;
                    p.SetValue(e.Property, (double)e.OldValue);
                    string s = String.Format(
                        CultureInfo.InvariantCulture, "WrapGridPanel: Invalid value",
                        value);
                    throw new ArgumentException(s, "value");
                }
                p.InvalidateMeasure();
            }
        }
        #endregion Dependency Property CLR Wrappers

        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// True until the first MeasureOverride, the only call that measures synchronously.
        /// </summary>
        bool first = true;

        /// <summary>
        /// Records the constraint and flags a refresh. The first call measures at once; later calls
        /// return the size from the previous full pass, so a new constraint takes effect only after
        /// the timer's re-measure.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
                "Microsoft.Naming",
                "CA1725:ParameterNamesShouldMatchBaseDeclaration",
                MessageId = "0#",
                Justification = "Compat with WPF.")]
        protected override Size MeasureOverride(Size constraint)
        {
            _lastSize = constraint;
            NeedToRefresh = true;
            if (first)
            {
                first = false;
                return MeasureOverrideTemp(constraint);                
            }
            else
                return _lastSizeOut;
        }

        /// <summary>
        /// Full measure pass: measures every child, breaks children into lines against the
        /// available length, and calls MeasureLine to re-measure each finished line's items at
        /// their shrunk or stretched lengths. The result is cached in _lastSizeOut.
        /// </summary>
        protected Size MeasureOverrideTemp(Size constraint)
        {
            Orientation o = this.Orientation;
            OrientedSize currentLineSize = new OrientedSize(o);
            OrientedSize panelSize = new OrientedSize(o);
            // Direct is the available length along a line; Indirect is the space across lines.
            OrientedSize inSize = new OrientedSize(o, constraint.Width, constraint.Height);

            double itemWidth = this.ItemWidth;
            double itemHeight = this.ItemHeight;
            bool itemWidthSet = !Double.IsNaN(itemWidth);
            bool itemHeightSet = !Double.IsNaN(itemHeight);

            // A set item size replaces the constraint on that axis, so every child is measured at
            // the fixed size.
            Size childConstraint = new Size(
                itemWidthSet ? itemWidth : constraint.Width,
                itemHeightSet ? itemHeight : constraint.Height);

            int lineStartIndex = 0;
            int count = 0;

            foreach (UIElement child in Children)
            {
                child.Measure(childConstraint);

                // Each child counts at the fixed item size where one is set, else at its desired
                // size.
                OrientedSize childSize = new OrientedSize(o,
                    itemWidthSet ? itemWidth : child.DesiredSize.Width,
                    itemHeightSet ? itemHeight : child.DesiredSize.Height);
                // The child does not fit on the current line.
                if (NumericExtensions.IsGreaterThan(
                    currentLineSize.Direct
                    + childSize.Direct, inSize.Direct))
                {
                    double delta = currentLineSize.Direct
                        + childSize.Direct - inSize.Direct;
                    // Small overflow: the child joins the line, since the range up to count+1
                    // includes it, and MeasureLine takes the overflow evenly from each item. For
                    // example, an overflow of 6 over three items shrinks each by 2.
                    if (delta / childSize.Direct < maxOverlappedDelta)
                    {
                        //overlap
                        MeasureLine(
                            lineStartIndex, count + 1,
                            currentLineSize.Indirect, delta, inSize.Direct,
                            currentLineSize.Direct, false);

                        // The child's size is added to the running line totals and the next line
                        // begins after it.
                        currentLineSize.Direct += childSize.Direct;
                        currentLineSize.Indirect = Math.Max(currentLineSize.Indirect, childSize.Indirect);
                        lineStartIndex = count + 1;
                    }
                    else
                    {
                        // Larger overflow: the line ends before this child, its items stretch to
                        // share the leftover length, and the finished line's thickness is added to
                        // the panel.
                        MeasureLine(lineStartIndex, count,
                            currentLineSize.Indirect, null, inSize.Direct,
                            currentLineSize.Direct, false);
                        lineStartIndex = count;
                        panelSize.Direct =
                            Math.Max(currentLineSize.Direct, panelSize.Direct);
                        panelSize.Indirect += currentLineSize.Indirect;
                        // The child starts the next line.
                        currentLineSize = childSize;

                        // A child longer than the whole available length gets a line to itself:
                        // its size is added to the panel at once and an empty line starts after
                        // it.
                        if (NumericExtensions.IsGreaterThan(childSize.Direct, inSize.Direct))
                        {
                            panelSize.Direct = Math.Max(childSize.Direct, panelSize.Direct);
                            panelSize.Indirect += childSize.Indirect;
                            currentLineSize = new OrientedSize(o);
                            lineStartIndex = count + 1;
                        }
                    }
                }
                else
                { //add to the line
                    currentLineSize.Direct += childSize.Direct;
                    currentLineSize.Indirect = Math.Max(currentLineSize.Indirect, childSize.Indirect);
                }
                count++;
            }

            //since the last line was not measured, update panelSize here
            panelSize.Direct = inSize.Direct;
            panelSize.Indirect += currentLineSize.Indirect;

            // The panel takes the full available length along lines, so an unbounded constraint
            // would make it infinite; it is reported as zero instead.
            if (Double.IsInfinity(panelSize.Direct)) panelSize.Direct = 0;
            if (Double.IsInfinity(panelSize.Indirect)) panelSize.Indirect = 0;
            _lastSizeOut = new Size(panelSize.Width, panelSize.Height);

            return _lastSizeOut;
        }

        /// <summary>
        /// Re-measures children from lineStart up to but not including lineEnd, at a new length
        /// along the line and the line's thickness across it. With decreaseDelta each item loses an
        /// equal share of it. Without it each item gains an equal share of lineWidth minus
        /// lineSizeDirect; for example, with width 100 and items of 40 and 40, each is measured at
        /// 50.
        /// </summary>
        private void MeasureLine(
            int lineStart, int lineEnd, double indirectGrowth, double? decreaseDelta,
            double lineWidth, double lineSizeDirect, bool isLastLine)
        {
            double totalIncreasedContentSize = 0;

            bool isIncrease = false;
            double itemOffset = 0;
            if (decreaseDelta.HasValue && lineStart != lineEnd)
                itemOffset = decreaseDelta.Value / (lineEnd - lineStart);
            else
            {
                // This is double division, so an empty range gives a non-finite share, but the
                // loop below then has nothing to measure.
                itemOffset = (lineWidth - lineSizeDirect) / (lineEnd - lineStart);
                isIncrease = true;
            }

            Orientation o = this.Orientation;
            bool isHorizontal = (o == Orientation.Horizontal);
            UIElementCollection children = this.Children;

            for (int i = lineStart; i < lineEnd; i++)
            {
                UIElement child = children[i];
                OrientedSize childSize = new OrientedSize(o, child.DesiredSize.Width, child.DesiredSize.Height);

                double newItemLength;
                if (!isIncrease)
                    newItemLength = childSize.Direct - itemOffset;
                else
                    newItemLength = childSize.Direct + itemOffset;
                // With isLastLine the item keeps its desired length; both calls in
                // MeasureOverrideTemp pass false.
                if (isLastLine) newItemLength = childSize.Direct;

                // A shrink larger than the item clamps to zero, since the Size constructor rejects
                // negative values.
                if (newItemLength < 0)
                {
                    newItemLength = 0;
                }

                Size itemSize = isHorizontal
                    ? new Size(newItemLength, indirectGrowth)
                    : new Size(indirectGrowth, newItemLength);

                child.Measure(itemSize);

                totalIncreasedContentSize += newItemLength;
            }
        }

        /// <summary>
        /// Repeats the line-breaking walk against the final size and places each line through
        /// ArrangeLine, moving orientedOffsetIndirect past each finished line's thickness. The line
        /// left open at the end keeps its items' desired lengths. Returns finalSize unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            Orientation o = this.Orientation;
            OrientedSize currentLineSize = new OrientedSize(o);
            OrientedSize panelSize = new OrientedSize(o, finalSize.Width, finalSize.Height);

            double itemWidth = this.ItemWidth;
            double itemHeight = this.ItemHeight;
            bool itemWidthSet = !Double.IsNaN(itemWidth);
            bool itemHeightSet = !Double.IsNaN(itemHeight);

            // Set item length along the line (ItemWidth when horizontal, ItemHeight when
            // vertical). When set, ArrangeLine gives every non-last-line item exactly this length
            // instead of shrinking or stretching it.
            double? itemLength = (o == Orientation.Horizontal) ?
            itemWidthSet ? itemWidth : (double?)null
            : itemHeightSet ? itemHeight : (double?)null;

            double orientedOffsetIndirect = 0;
            int lineStartIndex = 0;

            UIElementCollection children = this.Children;
            int count = children.Count;

            for (int i = 0; i < count; i++)
            {
                UIElement child = children[i];
                OrientedSize childSize = new OrientedSize(o,
                    itemWidthSet ? itemWidth : child.DesiredSize.Width,
                    itemHeightSet ? itemHeight : child.DesiredSize.Height);

                if (NumericExtensions.IsGreaterThan(
                    currentLineSize.Direct + childSize.Direct,
                    panelSize.Direct))
                {
                    double delta = currentLineSize.Direct + childSize.Direct - panelSize.Direct;
                    // Captured before currentLineSize is replaced, so the offset advances by the
                    // finished line's thickness.
                    double finishedLineIndirect = currentLineSize.Indirect;

                    // Same 30% overlap rule as in measuring: the child is placed on this line and
                    // the items shrink to share delta. The next line starts with zero length but
                    // keeps this child's thickness.
                    if (delta / childSize.Direct < maxOverlappedDelta)
                    {
                        ArrangeLine(lineStartIndex, i + 1, itemLength, orientedOffsetIndirect, currentLineSize.Indirect, delta, panelSize.Direct,
                            currentLineSize.Direct, false);

                        currentLineSize = childSize;
                        currentLineSize.Direct = 0;
                        lineStartIndex = i + 1;
                    }
                    else
                    {
                        // Otherwise the line ends before this child, its items stretch to fill
                        // panelSize.Direct, and the child opens the next line.
                        ArrangeLine(lineStartIndex, i, itemLength, orientedOffsetIndirect, currentLineSize.Indirect, null, panelSize.Direct,
                            currentLineSize.Direct, false);

                        currentLineSize = childSize;
                        lineStartIndex = i;
                    }

                    orientedOffsetIndirect
                        += finishedLineIndirect;

                    // A child longer than the panel is placed alone on its own line. After the
                    // wrap branch, currentLineSize.Direct equals the child's length, so with no
                    // item length set the share is negative and the child gets exactly the panel
                    // length: a child of 130 in 100 gets 130 + (100 - 130) = 100.
                    if (NumericExtensions.IsGreaterThan(childSize.Direct, panelSize.Direct))
                    {
                        ArrangeLine(i, i + 1, itemLength, orientedOffsetIndirect, childSize.Indirect, null, panelSize.Direct,
                            currentLineSize.Direct, false);

                        // currentLineSize still holds this child's thickness, so the offset moves
                        // past its line.
                        orientedOffsetIndirect += currentLineSize.Indirect;
                        lineStartIndex = i + 1;

                        currentLineSize = new OrientedSize(o);
                    }

                }
                else
                { //add to the line
                    currentLineSize.Direct += childSize.Direct;
                    currentLineSize.Indirect = Math.Max(
                        currentLineSize.Indirect, childSize.Indirect);
                }
            }

            // The line still open after the loop is arranged as the last line, whose items keep
            // their desired lengths.
            if (lineStartIndex < count)
            {

                ArrangeLine(lineStartIndex, count,
                    itemLength, orientedOffsetIndirect, currentLineSize.Indirect, null, panelSize.Direct,
                    currentLineSize.Direct, true);

            }
            return finalSize;
        }
        /// <summary>
        /// Places children from lineStart up to lineEnd one after another, starting from zero along
        /// the line, at indirectOffset across it and with the line's thickness indirectGrowth. Each
        /// length is directDelta when given; otherwise it is the desired length shrunk by an equal
        /// share of decreaseDelta or grown by an equal share of the unused lineWidth.
        /// </summary>
        private void ArrangeLine(int lineStart, int lineEnd,
            double? directDelta, double indirectOffset, double indirectGrowth,
            double? decreaseDelta,
            double lineWidth,
            double lineSizeDirect, bool isLastLine)
        {
            double totalIncreasedContentSize = 0;

            bool isIncrease = false;
            double itemOffset = 0;
            if (decreaseDelta.HasValue && lineStart != lineEnd)
                itemOffset = decreaseDelta.Value
                    / (lineEnd - lineStart);
            else
            {
                itemOffset = (
                    lineWidth
                    - lineSizeDirect) / (lineEnd - lineStart);
                isIncrease = true;
            }

            Orientation o = this.Orientation;
            bool isHorizontal = (o == Orientation.Horizontal);

            for (int i = lineStart; i < lineEnd; i++)
            {
                UIElement child = this.Children[i];
                OrientedSize childSize =
                    new OrientedSize(o, child.DesiredSize.Width,
                        child.DesiredSize.Height);

                double newItemLength;
                if (!isIncrease)
                {
                    if(directDelta.HasValue)
                        newItemLength = directDelta.Value;
                    else
                        newItemLength = childSize.Direct - itemOffset;
                }
                else
                {
                    if (directDelta.HasValue)
                        newItemLength = directDelta.Value;
                    else
                        newItemLength = childSize.Direct + itemOffset;
                }

                // Applied after directDelta, so on the last line even a set item size gives way to
                // the desired length.
                if (isLastLine)
                    newItemLength = childSize.Direct;

                // Negative lengths clamp to zero, since Rect rejects a negative width or height.
                if (newItemLength < 0)
                {
                    newItemLength = 0;
                }

                Rect finalRect = isHorizontal
            ? new Rect(totalIncreasedContentSize, indirectOffset, newItemLength, indirectGrowth)
            : new Rect(indirectOffset, totalIncreasedContentSize, indirectGrowth, newItemLength);

                child.Arrange(finalRect);

                // The next item starts where this one ends.
                totalIncreasedContentSize += newItemLength;
            }
        }

        #endregion Protected methods
    }

    /// <summary>
    /// Size expressed relative to an orientation: Direct is the length along a line and Indirect
    /// the length across lines, so the same layout code serves both orientations. For Horizontal,
    /// Width maps to Direct and Height to Indirect; for Vertical, the reverse.
    /// </summary>
    internal struct OrientedSize
    {
        #region Private Fields

        private double _direct;
        private double _indirect;
        private Orientation _orientation;

        #endregion Private Fields

        #region Properties

        public Orientation Orientation
        {
            get { return _orientation; }
        }

        public double Direct
        {
            get { return _direct; }
            set { _direct = value; }
        }

        public double Indirect
        {
            get { return _indirect; }
            set { _indirect = value; }
        }

        public double Width
        {
            get
            {
                return Orientation == Orientation.Horizontal
                    ? Direct : Indirect;
            }
            set
            {
                if (Orientation == Orientation.Horizontal)
                {
                    Direct = value;
                }
                else
                {
                    Indirect = value;
                }
            }
        }

        public double Height
        {
            get
            {
                return Orientation == Orientation.Horizontal
                    ? Indirect : Direct;
            }
            set
            {
                if (Orientation == Orientation.Horizontal)
                {
                    Indirect = value;
                }
                else
                {
                    Direct = value;
                }
            }
        }

        #endregion Properties

        #region Constructors

        public OrientedSize(Orientation orientation)
            : this(orientation, 0, 0)
        {
        }

        public OrientedSize(Orientation orientation,
            double width, double height)
        {
            _orientation = orientation;
            // Every field is assigned before the Width and Height setters run, because a struct
            // constructor must assign all fields before calling members on this. _orientation
            // comes first because the setters use it to pick the field.
            _direct = 0;
            _indirect = 0;
            this.Width = width;
            this.Height = height;
        }

        #endregion Constructors
    }
}
