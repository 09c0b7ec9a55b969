/*
 * Lays children end to end along one axis and scrolls them all together by a single offset, driven
 * by mouse drags and a per-frame animation. A press records its start point and subscribes to the
 * static per-frame rendering event. While the button is held, each frame moves LocationOffset by
 * the pointer's movement, and on release a snapped TargetOffset is chosen. When no drag is active,
 * the same frame callback eases LocationOffset toward TargetOffset, springs it back inside the
 * scroll range, and then unsubscribes itself. Measure sums child sizes into _totalItemExtent, and
 * arrange caches each child's unscrolled position, adds the offset and refreshes the edge
 * fractions, while a SelectedIndex change moves TargetOffset and restarts the frame callback.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// The normal scroll range is zero or below: 0 puts the first child at the leading edge, and
    /// the floor is the panel's measured size minus _totalItemExtent. With 1000 units of content in
    /// a 400-wide panel, the range runs from -600 to 0.
    /// </summary>
    public class DirectManipulationStackPanel : Panel, IDirectManipulationPanel
    {
        /// <summary>
        /// Holds a child's unscrolled position along the stack. ArrangeOverride writes it only when
        /// locations are flagged as invalid, so arrange passes caused only by offset changes skip
        /// the running-sum pass.
        /// </summary>
        private static readonly DependencyProperty ChildLocationProperty =
            DependencyProperty.RegisterAttached("ChildLocation", typeof(Point), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(new Point()));

        /// <summary>
        /// The scroll shift added to every child's stacking coordinate. AffectsArrange makes each
        /// per-frame change re-run ArrangeOverride, which also refreshes the edge fractions.
        /// </summary>
        public static readonly DependencyProperty LocationOffsetProperty =
            DependencyProperty.Register("LocationOffset", typeof(double), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The resting offset the frame callback eases toward once no drag is active. It carries no
        /// layout flag because no layout reads it directly.
        /// </summary>
        public static readonly DependencyProperty TargetOffsetProperty =
            DependencyProperty.Register("TargetOffset", typeof(double), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(0d));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The fraction of the remaining gap closed per frame: half of it when easing toward
        /// TargetOffset and all of it when springing back from past an edge. With 0.2, that is 10%
        /// and 20% of the gap.
        /// </summary>
        public static readonly DependencyProperty InertiaProperty =
            DependencyProperty.Register("Inertia", typeof(double), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(0.2d, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// When true and the offered cross-axis size is finite, every child gets the full offered
        /// cross size instead of the largest child's size.
        /// </summary>
        public static readonly DependencyProperty StretchContentProperty =
            DependencyProperty.Register("StretchContent", typeof(bool), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The distance on either axis that the pointer must move from the press point before the
        /// content starts to follow it and the mouse is captured.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty =
            DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(2d));

        /// <summary>
        /// Lets a press start a drag even when all children fit. Otherwise, only content longer
        /// than the panel can be dragged.
        /// </summary>
        public static readonly DependencyProperty DragContentWhenFullyVisibleProperty =
        DependencyProperty.Register("DragContentWhenFullyVisible", typeof(bool), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The cross-axis size used for every child's arrange rectangle: the largest cross size
        /// seen during the latest measure, or the offered size when StretchContent applies.
        /// </summary>
        private double _dimensionExtent;

        /// <summary>
        /// The sum of the children's desired sizes along the stacking axis. Both the scroll floor
        /// and the average item size used for snapping derive from it.
        /// </summary>
        private double _totalItemExtent;

        /// <summary>
        /// The press point, compared against MovementThreshold to decide when a press becomes a
        /// drag.
        /// </summary>
        private Point _startPosition;
        /// <summary>
        /// The pointer position at the previous frame. The difference from it is both the drag step
        /// and the release velocity.
        /// </summary>
        private Point _lastPosition;
        /// <summary>
        /// The last frame's movement along the axis. It is positive when the pointer moves left or
        /// up, which lowers the offset.
        /// </summary>
        private double _speed;
        /// <summary>
        /// Latches once the pointer has passed MovementThreshold during the current press.
        /// </summary>
        private bool _moved;
        private bool _isDragging;

        /// <summary>
        /// Guards the static rendering subscription so it is attached at most once. Every attach
        /// and detach site keeps this flag in step with the event.
        /// </summary>
        private bool _handlerAssigned;

        /// <summary>
        /// Set when the child count or the measured size changes. It tells ArrangeOverride to
        /// recompute the cached child locations.
        /// </summary>
        private bool _childLocationInvalidated;
        /// <summary>
        /// The child count seen by the last measure pass.
        /// </summary>
        private int _numKids;
        /// <summary>
        /// The size returned by the last measure pass.
        /// </summary>
        private Size _oldSize;
        /// <summary>
        /// One delegate instance is kept so the same handler is added to and removed from the
        /// static event.
        /// </summary>
        private EventHandler CompositionTarget_RenderingHandler;

        public DirectManipulationStackPanel()
        {
            // Preview events reach the panel before its children, so a press on a child still
            // starts tracking. These handlers never mark the event handled.
            PreviewMouseLeftButtonDown += DirectManipulationStackPanel_MouseLeftButtonDown;
            PreviewMouseLeftButtonUp += DirectManipulationStackPanel_MouseLeftButtonUp;

            CompositionTarget_RenderingHandler = CompositionTarget_Rendering;
            ClipToBounds = false;
            // A transparent brush, unlike a null background, makes the gaps between children
            // hit-testable, so drags can start there too.
            Background = new SolidColorBrush(Colors.Transparent);
        }

        private void DirectManipulationStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only when the content is longer than the panel's measured size along
            // the stacking axis, or when DragContentWhenFullyVisible is set.
            if (DragContentWhenFullyVisible ||
                (Orientation == Orientation.Horizontal && _totalItemExtent > DesiredSize.Width ||
                Orientation == Orientation.Vertical && _totalItemExtent > DesiredSize.Height))
            {
                // A second press during a drag leaves the original start point in place.
                if (!_isDragging)
                {
                    _isDragging = true;
                    // Both points are set to the press point, so the first frame sees zero
                    // movement.
                    _startPosition = _lastPosition = Mouse.GetPosition(this);
                    _moved = false;

                    // The frame callback may still be running from an earlier fling. The flag
                    // keeps it from being added twice, which would run two updates per frame.
                    if (!_handlerAssigned)
                    {
                        _handlerAssigned = true;
                        CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
                    }
                }
            }
        }

        private void DirectManipulationStackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release outside a drag does nothing, so plain clicks on non-scrolling content
            // leave TargetOffset unchanged.
            if (_isDragging)
            {
                _isDragging = false;

                // Capture is taken only after movement passes the threshold, so it is released
                // only if it is held.
                if (IsMouseCaptured)
                {
                    Mouse.Capture(null);
                }

                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        // Movement since the last frame means a fling that is projected and
                        // snapped. No movement means the pointer was held still before release.
                        if (_lastPosition.X != Mouse.GetPosition(this).X)
                        {
                            // Snapping uses the average item size, so it lands on whole items only
                            // when all children share one size.
                            double IndividualChildExtent = _totalItemExtent / InternalChildren.Count;
                            // The last frame's movement is multiplied by 10 to project the fling.
                            // Example: 10 children over 1000 gives 100 each, and an offset of -230
                            // with a 5-unit move left projects -280, which rounds to -3 items, or
                            // -300.
                            double SnappedOffset = IndividualChildExtent * Math.Round((LocationOffset - 
                                (_lastPosition.X - Mouse.GetPosition(this).X) * 10) / IndividualChildExtent);

                            // The projection is clamped to the range from DesiredSize.Width minus
                            // the total up to 0, so a fling never rests past an edge. With a width
                            // of 400 and a total of 1000, a projected -700 becomes -600.
                            if (SnappedOffset > 0)
                            {
                                TargetOffset = 0;
                            }
                            else
                            {
                                if (SnappedOffset < DesiredSize.Width - _totalItemExtent)
                                    TargetOffset = DesiredSize.Width - _totalItemExtent;
                                else
                                    TargetOffset = SnappedOffset;
                            }
                        }
                        else
                        {
                            // Without a snap, the content rests where it is. If it is past an
                            // edge, the frame callback's spring-back branch returns it.
                            TargetOffset = LocationOffset;
                        }
                        break;
                    case Orientation.Vertical:
                        // Same projection, snap and clamp as the horizontal case, along Y.
                        if (_lastPosition.Y != Mouse.GetPosition(this).Y)
                        {
                            double IndividualChildExtent = _totalItemExtent / InternalChildren.Count;
                            double SnappedOffset = IndividualChildExtent * Math.Round((LocationOffset -
                                (_lastPosition.Y - Mouse.GetPosition(this).Y) * 10) / IndividualChildExtent);
                            if (SnappedOffset > 0)
                            {
                                TargetOffset = 0;
                            }
                            else
                            {
                                if (SnappedOffset < DesiredSize.Height - _totalItemExtent)
                                    TargetOffset = DesiredSize.Height - _totalItemExtent;
                                else
                                    TargetOffset = SnappedOffset;
                            }
                        }
                        else
                        {
                            TargetOffset = LocationOffset;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs once per rendered frame while subscribed. One branch makes the content follow the
        /// pointer during a drag, and the other animates after release and finally unsubscribes.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_isDragging)
            {
                double Mousepos;
                if (!_moved)
                {
                    // The threshold is checked on both axes from the press point, so even a mostly
                    // crosswise move counts as a drag.
                    Vector Vector = _startPosition - Mouse.GetPosition(this);
                    if (Math.Abs(Vector.X) > MovementThreshold || Math.Abs(Vector.Y) > MovementThreshold)
                    {
                        _moved = true;
                    }
                }

                // Once latched, _moved stays true for the rest of this press.
                if (_moved)
                {
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            Mousepos = Mouse.GetPosition(this).X;
                            // The step equals the pointer's movement since the previous frame, so
                            // the content follows the pointer one to one.
                            _speed = _lastPosition.X - Mousepos;
                            // Rubber band: a step that would carry the offset above 0 or below the
                            // floor, in the direction of that edge, is applied at 10%. For
                            // example, dragging right by 20 at offset 0 moves the content only 2.
                            if ((LocationOffset - _speed) > 0 && _speed < 0 || 
                                (LocationOffset - _speed) < DesiredSize.Width - _totalItemExtent && _speed > 0)
                                LocationOffset -= (_speed * 0.1);
                            else
                                LocationOffset -= _speed;
                            break;
                        case Orientation.Vertical:
                            Mousepos = Mouse.GetPosition(this).Y;
                            _speed = _lastPosition.Y - Mousepos;
                            if ((LocationOffset - _speed) > 0 && _speed < 0 ||
                                (LocationOffset - _speed) < DesiredSize.Height - _totalItemExtent && _speed > 0)
                                LocationOffset -= (_speed * 0.1);
                            else
                                LocationOffset -= _speed;
                            break;
                        default:
                            break;
                    }
                    // Capture starts only after the threshold is passed, so moves outside the
                    // panel keep feeding positions while a simple click is never captured.
                    if (!IsMouseCaptured)
                    {
                        Mouse.Capture(this);
                    }
                }

                // Updated every frame, even before the threshold, so the first drag step covers
                // only one frame's movement rather than the distance from the press.
                _lastPosition = Mouse.GetPosition(this);
            }
            else
            {
                // After release, each frame closes a fixed fraction of the remaining distance,
                // which gives a decelerating glide.
                if (LocationOffset != TargetOffset)
                {
                    // Example: with Inertia 0.2, offset -200 and target -300, each frame closes
                    // 10% of the gap, giving -210, then -219, and so on.
                    LocationOffset -= (LocationOffset - TargetOffset) * (Inertia * 0.5);
                    // The geometric approach never arrives exactly, so the offset jumps to the
                    // target within 1 unit, which lets the rest branch run next frame.
                    if (Math.Abs(LocationOffset - TargetOffset) < 1)
                        LocationOffset = TargetOffset;
                }
                else
                {
                    // At rest: spring back if past an edge, otherwise stop the frame callback.
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            // The 0.05 tolerance ends the exponential return. With Inertia 0.2, an
                            // offset of 50 becomes 40, then 32, and so on toward 0.
                            if (LocationOffset > 0.05)
                            {
                                LocationOffset -= LocationOffset * Inertia;
                            }
                            else if (LocationOffset < DesiredSize.Width - _totalItemExtent - 0.05)
                            {
                                // The same decay, aimed at the floor, for content dragged past the
                                // trailing edge.
                                LocationOffset = LocationOffset - (LocationOffset - (DesiredSize.Width - _totalItemExtent)) * Inertia;
                            }
                            else
                            {
                                // Inside the range the animation is finished, and unsubscribing
                                // stops the per-frame work until the next press or selection
                                // change.
                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                            break;
                        case Orientation.Vertical:
                            if (LocationOffset > 0.05)
                            {
                                LocationOffset -= LocationOffset * Inertia;
                            }
                            else if (LocationOffset < DesiredSize.Height - _totalItemExtent - 0.05)
                            {
                                LocationOffset = LocationOffset -
                                    (LocationOffset - (DesiredSize.Height - _totalItemExtent)) * Inertia;
                            }
                            else
                            {
                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                            break;
                    }

                    // Keeping TargetOffset equal to LocationOffset keeps the next frame in this
                    // branch, so the spring-back continues instead of easing toward an old target.
                    TargetOffset = LocationOffset;
                }
            }
        }

        /// <summary>
        /// Measures every child, sums their lengths along the stacking axis and tracks the
        /// cross-axis maximum. It returns the full content length, not a length limited to the
        /// offered size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // A change in child count invalidates the cached locations.
            if (_numKids != InternalChildren.Count)
            {
                _childLocationInvalidated = true;
                _numKids = InternalChildren.Count;
            }
            _totalItemExtent = 0;
            _dimensionExtent = 0;

            if (InternalChildren.Count == 0)
            {
                // With no children, both offsets are zeroed, so content added later starts at the
                // leading edge.
                LocationOffset = TargetOffset = 0;
            }

            foreach (FrameworkElement element in InternalChildren)
            {
                // Each child is offered the whole available size, including along the stacking
                // axis, so a child can ask for more length than the panel has.
                element.Measure(availableSize);

                // A child with a cached location counts toward the cross size only when that
                // location lies inside the offered length. Every child still adds to the total
                // length.
                if (element.ReadLocalValue(ChildLocationProperty) != DependencyProperty.UnsetValue)
                {
                    Point alignmentPosition = (Point)element.ReadLocalValue(ChildLocationProperty);
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            _totalItemExtent += element.DesiredSize.Width;
                            if (((alignmentPosition.X + element.DesiredSize.Width > 0) &&
                                (alignmentPosition.X < availableSize.Width)) && 
                                (element.DesiredSize.Height > _dimensionExtent))
                            {
                                _dimensionExtent = element.DesiredSize.Height;
                            }
                            break;
                        case Orientation.Vertical:
                            _totalItemExtent += element.DesiredSize.Height;
                            if (((alignmentPosition.Y + element.DesiredSize.Height > 0) &&
                                (alignmentPosition.Y < availableSize.Height)) &&
                                element.DesiredSize.Width > _dimensionExtent)
                            {
                                _dimensionExtent = element.DesiredSize.Width;
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // A child without a cached location, as on the first measure after it is
                    // added, always counts toward the cross size.
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            _totalItemExtent += element.DesiredSize.Width;
                            if (element.DesiredSize.Height > _dimensionExtent)
                            {
                                _dimensionExtent = element.DesiredSize.Height;
                            }
                            break;
                        case Orientation.Vertical:
                            _totalItemExtent += element.DesiredSize.Height;
                            if (element.DesiredSize.Width > _dimensionExtent)
                            {
                                _dimensionExtent = element.DesiredSize.Width;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    // StretchContent overrides the child maximum only for a finite offer. An
                    // infinite offer keeps the largest child's cross size.
                    if (StretchContent && !double.IsInfinity(availableSize.Height))
                        _dimensionExtent = availableSize.Height;
                    var measure = new Size(_totalItemExtent, _dimensionExtent);
                    // A changed result re-flags the cached locations, since the child sizes behind
                    // it may have changed.
                    if (_oldSize != measure)
                    {
                        _childLocationInvalidated = true;
                        _oldSize = measure;
                    }
                    return measure;
                default:
                    if (StretchContent && !double.IsInfinity(availableSize.Width))
                        _dimensionExtent = availableSize.Width;
                    var measure2 = new Size(_dimensionExtent, _totalItemExtent);
                    if (_oldSize != measure2)
                    {
                        _childLocationInvalidated = true;
                        _oldSize = measure2;
                    }
                    return measure2;
            }
        }

        /// <summary>
        /// Refreshes the cached locations when flagged, then places each child at its cached
        /// position shifted by LocationOffset, using _dimensionExtent as the cross size. It returns
        /// finalSize unchanged.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double MajorOffset = 0;
            Point Position = new Point(0, 0);
            // Locations are running sums of desired sizes. Widths 120, 80 and 100 give starts of
            // 0, 120 and 200.
            if (_childLocationInvalidated)
            {
                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        for (int i = 0; i < InternalChildren.Count; i++)
                        {
                            UIElement kid = InternalChildren[i];
                            if (kid != null)
                            {
                                kid.SetValue(ChildLocationProperty, new Point(MajorOffset, 0));
                                MajorOffset += kid.DesiredSize.Width;
                            }
                        }
                        break;
                    case Orientation.Vertical:
                        for (int i = 0; i < InternalChildren.Count; i++)
                        {
                            UIElement kid = InternalChildren[i];
                            if (kid != null)
                            {
                                kid.SetValue(ChildLocationProperty, new Point(0, MajorOffset));
                                MajorOffset += kid.DesiredSize.Height;
                            }
                        }
                        break;
                    default:
                        break;
                }
                MajorOffset = 0;
                _childLocationInvalidated = false;
            }

            foreach (FrameworkElement element in InternalChildren)
            {
                // A child whose cached position lies outside the final size is not arranged in
                // this pass.
                if (element.ReadLocalValue(ChildLocationProperty) != DependencyProperty.UnsetValue)
                {
                    Position = (Point)element.ReadLocalValue(ChildLocationProperty);
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            if ((Position.X + element.DesiredSize.Width > 0) && (Position.X < finalSize.Width))
                            {
                                // Only the stacking-axis coordinate is shifted by LocationOffset.
                                // The cross coordinate stays at the cached 0.
                                element.Arrange(new Rect(LocationOffset + Position.X, Position.Y,
                                    element.DesiredSize.Width, _dimensionExtent));
                            }
                            break;
                        case Orientation.Vertical:
                            if ((Position.Y + element.DesiredSize.Height > 0) && (Position.Y < finalSize.Height))
                            {
                                element.Arrange(new Rect(Position.X, LocationOffset + Position.Y, _dimensionExtent,
                                    element.DesiredSize.Height));
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            element.Arrange(new Rect(LocationOffset + Position.X, Position.Y,
                                    element.DesiredSize.Width, _dimensionExtent));
                            break;
                        case Orientation.Vertical:
                            element.Arrange(new Rect(Position.X, LocationOffset + Position.Y, _dimensionExtent,
                                element.DesiredSize.Height));
                            break;
                        default:
                            break;
                    }
                }
            }
            // The edge fractions are recomputed after every arrange, so they follow each offset
            // change during drags and animation.
            CheckEdgeBoundaries();
            return finalSize;
        }

        /// <summary>
        /// Sets ShowingListBegin and ShowingListEnd to values from 0 to 1 that grow with how far
        /// the content extends past each edge. Both are 0 when all content fits.
        /// </summary>
        private void CheckEdgeBoundaries()
        {
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    if (_totalItemExtent <= DesiredSize.Width)
                    {
                        ShowingListBegin = ShowingListEnd = 0;
                    }
                    else
                    {
                        // Horizontal example: 10 items over 1000 average 100, so with
                        // EdgeItemFadeNumber 0.1 the fraction reaches 1 after 10 units of scroll,
                        // and an offset of -5 gives 0.5.
                        double _IndividualChildExtent = _totalItemExtent / InternalChildren.Count;

                        if (LocationOffset >= 0)
                        {
                            ShowingListBegin = 0;
                        }
                        else
                        {
                            ShowingListBegin = Math.Min(1, (Math.Abs(LocationOffset) / (EdgeItemFadeNumber * _IndividualChildExtent)));
                        }

                        // The end fraction measures the distance above the floor the same way.
                        // With a width of 400 and a floor of -600, an offset of -595 gives 0.5.
                        if (LocationOffset <= DesiredSize.Width - _totalItemExtent)
                        {
                            ShowingListEnd = 0;
                        }
                        else
                        {
                            ShowingListEnd = Math.Min(1, ((LocationOffset - (DesiredSize.Width - _totalItemExtent)) / (EdgeItemFadeNumber * _IndividualChildExtent)));
                        }
                    }
                    break;
                case Orientation.Vertical:
                    if (_totalItemExtent <= DesiredSize.Height)
                    {
                        ShowingListBegin = ShowingListEnd = 0;
                    }
                    else
                    {
                        if (LocationOffset >= 0)
                        {
                            ShowingListBegin = 0;
                        }
                        else
                        {
                            ShowingListBegin = Math.Min(1, (Math.Abs(LocationOffset) / (EdgeItemFadeNumber * _totalItemExtent)));
                        }

                        if (LocationOffset <= DesiredSize.Height - _totalItemExtent)
                        {
                            ShowingListEnd = 0;
                        }
                        else
                        {
                            ShowingListEnd = Math.Min(1, ((LocationOffset - (DesiredSize.Height - _totalItemExtent)) / (EdgeItemFadeNumber * _totalItemExtent)));
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the length from the leading edge to the far edge of the child at the given
        /// index, inclusive. An index of -1 returns 0 because the loop never runs, and the index
        /// must stay below the child count.
        /// </summary>
        private double SumDimension(int ItemIndexToSumThrough)
        {
            double total = 0;

            for (int i = 0; i <= ItemIndexToSumThrough; i++)
            {
                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        total += ((FrameworkElement)InternalChildren[i]).DesiredSize.Width;
                        break;
                    case Orientation.Vertical:
                        total += ((FrameworkElement)InternalChildren[i]).DesiredSize.Height;
                        break;
                    default:
                        break;
                }
            }
            return total;
        }

        public static void SetChildLocation(UIElement element, Point point)
        {
            element.SetValue(ChildLocationProperty, point);
        }

        /// <summary>
        /// An unset location returns the metadata default, the origin point.
        /// </summary>
        public static Point GetChildLocation(UIElement element)
        {
            return (Point)element.GetValue(ChildLocationProperty);
        }

        public double LocationOffset
        {
            get { return (double)GetValue(LocationOffsetProperty); }
            set { SetValue(LocationOffsetProperty, value); }
        }

        public double TargetOffset
        {
            get { return (double)GetValue(TargetOffsetProperty); }
            set { SetValue(TargetOffsetProperty, value); }
        }

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Inertia
        {
            get { return (double)GetValue(InertiaProperty); }
            set { SetValue(InertiaProperty, value); }
        }

        public bool StretchContent
        {
            get { return (bool)GetValue(StretchContentProperty); }
            set { SetValue(StretchContentProperty, value); }
        }

        public double MovementThreshold
        {
            get { return (double)GetValue(MovementThresholdProperty); }
            set { SetValue(MovementThresholdProperty, value); }
        }

        public bool DragContentWhenFullyVisible
        {
            get { return (bool)GetValue(DragContentWhenFullyVisibleProperty); }
            set { SetValue(DragContentWhenFullyVisibleProperty, value); }
        }

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));

        /// <summary>
        /// The default of -1 means no selection. A change scrolls the panel to show that child but
        /// selects nothing itself.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Adjusts TargetOffset by the smallest amount that brings the selected child fully inside
        /// the parent's size, then starts the frame callback to glide there. The panel's Parent
        /// must be a FrameworkElement.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            double MinSumDimension = 0;
            DirectManipulationStackPanel p = d as DirectManipulationStackPanel;
            // Nothing happens with no children or a negative index.
            if (p.InternalChildren.Count > 0 && p.SelectedIndex > -1)
            {
                FrameworkElement LastChild = p.InternalChildren[p.InternalChildren.Count - 1] as FrameworkElement;

                // A last child with zero desired size has not been measured yet. Measuring it
                // against the parent's size estimates its length, so the check below also counts
                // newly added content.
                if (LastChild.DesiredSize.Width == 0 && LastChild.DesiredSize.Height == 0)
                {
                    switch (p.Orientation)
                    {
                        case Orientation.Horizontal:
                            LastChild.Measure(new Size(((FrameworkElement)p.Parent).ActualWidth,
                                p._dimensionExtent));
                            MinSumDimension = LastChild.DesiredSize.Width;
                            break;
                        case Orientation.Vertical:
                            LastChild.Measure(new Size(p._dimensionExtent,
                                ((FrameworkElement)p.Parent).ActualHeight));
                            MinSumDimension = LastChild.DesiredSize.Height;
                            break;
                        default:
                            break;
                    }
                }

                // The far edge of the selected child, measured from the leading edge with no
                // scroll.
                double DimensionToSelectedIndex = p.SumDimension(p.SelectedIndex);

                // The near edge of the selected child, which is 0 for index 0.
                double ChildrenToSelectedIndexDimension = p.SumDimension(p.SelectedIndex - 1);

                // A child that starts before the leading edge is brought forward so that it starts
                // exactly at the edge. A TargetOffset of -500 with a start of 300 gives -200, so
                // 200 is added, giving -300.
                if (p.TargetOffset + ChildrenToSelectedIndexDimension < 0)
                {
                    p.TargetOffset += Math.Abs(p.TargetOffset + ChildrenToSelectedIndexDimension);
                }
                else
                {
                    switch (p.Orientation)
                    {
                        case Orientation.Horizontal:
                            // A child whose far edge reaches or passes the parent's width is moved
                            // back by the overrun. With a parent width of 400, TargetOffset 0 and
                            // a far edge of 550, the result is -150.
                            if (DimensionToSelectedIndex + p.TargetOffset >=
                                ((FrameworkElement)p.Parent).ActualWidth)
                            {
                                p.TargetOffset -= DimensionToSelectedIndex + p.TargetOffset -
                                    ((FrameworkElement)p.Parent).ActualWidth;
                            }
                            break;
                        case Orientation.Vertical:
                            if (DimensionToSelectedIndex + p.TargetOffset >=
                                ((FrameworkElement)p.Parent).ActualHeight)
                            {
                                p.TargetOffset -= DimensionToSelectedIndex + p.TargetOffset -
                                    ((FrameworkElement)p.Parent).ActualHeight;
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Attach the rendering handler
                if ((p.Orientation == Orientation.Horizontal && 
                    p._totalItemExtent + MinSumDimension > ((FrameworkElement)p.Parent).ActualWidth) ||
                    (p.Orientation == Orientation.Vertical && 
                    p._totalItemExtent + MinSumDimension > ((FrameworkElement)p.Parent).ActualHeight))
                {
                    // The callback then eases LocationOffset to the new TargetOffset. It is
                    // attached only when the content, plus the estimated last child, is longer
                    // than the parent.
                    if (!p._handlerAssigned)
                    {
                        p._handlerAssigned = true;
                        CompositionTarget.Rendering += p.CompositionTarget_RenderingHandler;
                    }
                }
            }
        }

        /// <summary>
        /// A value from 0 to 1 giving how far the content lies beyond the leading edge. It is
        /// written on every arrange.
        /// </summary>
        public double ShowingListBegin
        {
            get { return (double)GetValue(ShowingListBeginProperty); }
            set { SetValue(ShowingListBeginProperty, value); }
        }

        /// <summary>
        /// A value from 0 to 1 giving how far the content lies beyond the trailing edge. It is
        /// written on every arrange.
        /// </summary>
        public double ShowingListEnd
        {
            get { return (double)GetValue(ShowingListEndProperty); }
            set { SetValue(ShowingListEndProperty, value); }
        }

        public static readonly DependencyProperty ShowingListBeginProperty =
            DependencyProperty.Register("ShowingListBegin", typeof(double), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ShowingListEndProperty =
            DependencyProperty.Register("ShowingListEnd", typeof(double), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty EdgeItemFadeNumberProperty =
            DependencyProperty.Register("EdgeItemFadeNumber", typeof(double), typeof(DirectManipulationStackPanel),
            new FrameworkPropertyMetadata(0.1d, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The span over which the edge values ramp from 0 to 1. Horizontally it is measured in
        /// average items, so 0.1 means a tenth of one item.
        /// </summary>
        public double EdgeItemFadeNumber
        {
            get { return (double)GetValue(EdgeItemFadeNumberProperty); }
            set { SetValue(EdgeItemFadeNumberProperty, value); }
        }

        public static readonly DependencyProperty DebugInfoProperty =
            DependencyProperty.Register("DebugInfo", typeof(string), typeof(DirectManipulationStackPanel));

        public string DebugInfo
        {
            get { return (string)GetValue(DebugInfoProperty); }
            set { SetValue(DebugInfoProperty, value); }
        }

        /// <summary>
        /// Jumps without animation and leaves TargetOffset as it is.
        /// </summary>
        public void ScrollToTop()
        {
            LocationOffset = 0;
        }

        /// <summary>
        /// Jumps to the floor, the parent's size minus the content's length, so the last item
        /// ends at the trailing edge.
        /// </summary>
        public void ScrollToBottom()
        {
            switch(Orientation)
            {
                case Orientation.Horizontal:
                    LocationOffset = ((FrameworkElement)Parent).ActualWidth - _totalItemExtent;
                    break;
                case Orientation.Vertical:
                    LocationOffset = ((FrameworkElement)Parent).ActualHeight - _totalItemExtent;
                    break;
                default:
                    break;
            }
        }

        public void ScrollToPosition(double Height)
        {
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    LocationOffset = Height - ((FrameworkElement)Parent).ActualWidth;
                    break;
                case Orientation.Vertical:
                    LocationOffset = Height - ((FrameworkElement)Parent).ActualHeight;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Detaches the frame callback and clears the guard flag, and calling it when nothing is
        /// attached has no effect. Because the static event holds the delegate and, through it, the
        /// panel, detaching also lets the panel be collected.
        /// </summary>
        public void ReleaseTargetRendering()
        {
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            _handlerAssigned = false;
        }
    }
}
