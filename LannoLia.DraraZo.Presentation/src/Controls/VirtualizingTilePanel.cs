/*
 * Each measure pass works out the viewport, the scroll extent and the range of item indexes whose
 * rows touch the viewport, realizes containers for that range through the item container
 * generator, then drops every other container. Children are kept in InternalChildren in item
 * order, matching the generator's realized positions, which ArrangeOverride relies on to map a
 * child back to its item index and grid cell. Scrolling only changes _offset and the render
 * transform and then re-measures. Every horizontal scroll call is empty, so the horizontal offset
 * stays 0.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace LannoLia.DraraZo.Presentation.Controls
{
    /// <summary>
    /// Lays the items out as tiles of TileWidth × TileHeight, row after row, and creates only the
    /// containers of the rows in view. It scrolls vertically itself (IScrollInfo).
    /// </summary>
    public class VirtualizingTilePanel : VirtualizingPanel, IScrollInfo
    {
        /// <summary>
        /// Changing TileWidth or TileHeight re-runs measure (AffectsMeasure), which recomputes the
        /// columns and the extent; the defaults are 180 by 160.
        /// </summary>
        public static readonly DependencyProperty TileWidthProperty = DependencyProperty.Register(
            "TileWidth", typeof(double), typeof(VirtualizingTilePanel), new FrameworkPropertyMetadata(180.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty TileHeightProperty = DependencyProperty.Register(
            "TileHeight", typeof(double), typeof(VirtualizingTilePanel), new FrameworkPropertyMetadata(160.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Its Y is minus the vertical offset, so children arranged at their absolute row positions
        /// appear scrolled without being arranged again.
        /// </summary>
        private readonly TranslateTransform _transform = new TranslateTransform();
        private Size _extent;
        private Size _viewport;
        private Point _offset;

        public VirtualizingTilePanel()
        {
            RenderTransform = _transform;
        }

        public double TileWidth
        {
            get { return (double)GetValue(TileWidthProperty); }
            set { SetValue(TileWidthProperty, value); }
        }

        public double TileHeight
        {
            get { return (double)GetValue(TileHeightProperty); }
            set { SetValue(TileHeightProperty, value); }
        }

        public bool CanHorizontallyScroll { get; set; }

        public bool CanVerticallyScroll { get; set; }

        public double ExtentWidth => _extent.Width;

        public double ExtentHeight => _extent.Height;

        public double ViewportWidth => _viewport.Width;

        public double ViewportHeight => _viewport.Height;

        public double HorizontalOffset => _offset.X;

        public double VerticalOffset => _offset.Y;

        public ScrollViewer ScrollOwner { get; set; }

        /// <summary>
        /// Whole tiles that fit across, at least 1: a viewport 800 wide with 180-wide tiles gives
        /// (int)4.44 = 4 columns, and a viewport narrower than one tile still gives 1.
        /// </summary>
        private int Columns => Math.Max(1, (int)(_viewport.Width / TileWidth));

        protected override Size MeasureOverride(Size availableSize)
        {
            // An infinite available size is replaced by one tile, so the viewport and the returned
            // desired size stay finite.
            _viewport = new Size(double.IsInfinity(availableSize.Width) ? TileWidth : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? TileHeight : availableSize.Height);
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            int count = owner != null ? owner.Items.Count : 0;
            // Extent height is rows times tile height: 10 items in 4 columns give Ceiling(2.5) = 3
            // rows, 3 × 160 = 480; InvalidateScrollInfo then lets the ScrollViewer re-read it.
            _extent = new Size(_viewport.Width, Math.Ceiling((double)count / Columns) * TileHeight);
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }

            // First item of the first visible row and last item of the last, capped at count - 1.
            // With offset 200, tile height 160, viewport height 500 and 4 columns: first =
            // (int)1.25 × 4 = 4 and last = Ceiling(4.375) × 4 - 1 = 19, or 9 with 10 items. With
            // no items last is -1 and nothing is generated.
            int first = (int)(_offset.Y / TileHeight) * Columns;
            int last = Math.Min(count - 1, (int)Math.Ceiling((_offset.Y + _viewport.Height) / TileHeight) * Columns - 1);
            IItemContainerGenerator generator = ItemContainerGenerator;
            if (generator != null && first <= last)
            {
                GeneratorPosition start = generator.GeneratorPositionFromIndex(first);
                // An Offset of 0 means the first item is already realized at child Index;
                // otherwise it falls just after that child. childIndex then advances with the
                // loop, so new containers are inserted in item order while already realized ones
                // come back with isNew false and keep their slot.
                int childIndex = start.Offset == 0 ? start.Index : start.Index + 1;
                using (generator.StartAt(start, GeneratorDirection.Forward, true))
                {
                    for (int i = first; i <= last; i++, childIndex++)
                    {
                        bool isNew;
                        var child = (UIElement)generator.GenerateNext(out isNew);
                        if (isNew)
                        {
                            if (childIndex >= InternalChildren.Count)
                            {
                                AddInternalChild(child);
                            }
                            else
                            {
                                InsertInternalChild(childIndex, child);
                            }
                            generator.PrepareItemContainer(child);
                        }
                        child.Measure(new Size(TileWidth, TileHeight));
                    }
                }
            }
            // Runs even when nothing was generated, so an empty list drops every container.
            CleanUp(first, last);
            return _viewport;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                // Child i is the i-th realized item, so this gives its item index; the column is
                // index % Columns and the row index / Columns. Index 9 in 4 columns goes to column
                // 1, row 2, at (180, 320).
                int index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
                InternalChildren[i].Arrange(new Rect(index % Columns * TileWidth, index / Columns * TileHeight, TileWidth, TileHeight));
            }
            return finalSize;
        }

        protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
        {
            // Drops the children of removed, replaced or moved items at their old generator
            // position, keeping InternalChildren aligned with the generator; other actions change
            // no children here.
            if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace || args.Action == NotifyCollectionChangedAction.Move)
            {
                RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
            }
        }

        /// <summary>
        /// Removes the containers of the items out of view.
        /// </summary>
        private void CleanUp(int first, int last)
        {
            IItemContainerGenerator generator = ItemContainerGenerator;
            // Walks backwards so removing child i does not shift children still to be visited; the
            // generator and InternalChildren lose the same position together.
            for (int i = InternalChildren.Count - 1; i >= 0; i--)
            {
                var position = new GeneratorPosition(i, 0);
                int index = generator.IndexFromGeneratorPosition(position);
                if (index < first || index > last)
                {
                    generator.Remove(position, 1);
                    RemoveInternalChildRange(i, 1);
                }
            }
        }

        public void SetVerticalOffset(double offset)
        {
            // Clamps to 0 through extent minus viewport; when the content is shorter than the view
            // (extent 480, viewport 500), Min gives -20 and Max makes it 0.
            offset = Math.Max(0, Math.Min(offset, _extent.Height - _viewport.Height));
            _offset.Y = offset;
            _transform.Y = -offset;
            if (ScrollOwner != null)
            {
                ScrollOwner.InvalidateScrollInfo();
            }
            InvalidateMeasure();
        }

        public void SetHorizontalOffset(double offset)
        {
        }

        /// <summary>
        /// Arrow lines move a quarter tile (40 at the default height), the wheel a whole tile and
        /// pages one viewport height, all clamped by SetVerticalOffset.
        /// </summary>
        public void LineUp() => SetVerticalOffset(VerticalOffset - TileHeight / 4);

        public void LineDown() => SetVerticalOffset(VerticalOffset + TileHeight / 4);

        public void PageUp() => SetVerticalOffset(VerticalOffset - ViewportHeight);

        public void PageDown() => SetVerticalOffset(VerticalOffset + ViewportHeight);

        public void MouseWheelUp() => SetVerticalOffset(VerticalOffset - TileHeight);

        public void MouseWheelDown() => SetVerticalOffset(VerticalOffset + TileHeight);

        public void LineLeft()
        {
        }

        public void LineRight()
        {
        }

        public void PageLeft()
        {
        }

        public void PageRight()
        {
        }

        public void MouseWheelLeft()
        {
        }

        public void MouseWheelRight()
        {
        }

        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            return rectangle;
        }
    }
}
