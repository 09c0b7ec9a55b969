/*
 * Lays its children out as a grid of equal cells and scrolls that grid along one axis by dragging.
 * After release it glides to a snapped row or column, and it springs back when pulled past either
 * edge. MeasureOverride records the largest child size as the cell size. ArrangeOverride fills the
 * grid and places each cell shifted by LocationOffset, and CheckEdgeBoundaries turns that offset
 * into the ShowingListBegin and ShowingListEnd fractions. The mouse handlers only set flags and
 * positions; the per-frame CompositionTarget.Rendering handler moves LocationOffset. It subscribes
 * on a press or a selection change and unsubscribes itself once the offset has settled inside the
 * bounds. Horizontal fills rows and scrolls vertically; Vertical fills columns and scrolls
 * horizontally.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ixvevo.BRANEREX.UI.Controls
{
    /// <summary>
    /// Use this panel to lay out elements in a list that can be scrolled around using Direct Manipulation.
    /// </summary>
    public class DirectManipulationWrapPanel : Panel, IDirectManipulationPanel
    {
        /// <summary>
        /// Describes the child location dependency property.
        /// </summary>
        private static readonly DependencyProperty ChildLocationProperty =
            DependencyProperty.RegisterAttached("ChildLocation", typeof(Point), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(default(Point)));

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectManipulationWrapPanel" /> class.
        /// </summary>
        public DirectManipulationWrapPanel()
        {
            // Create event delegates and assign event handlers.
            PreviewMouseLeftButtonDown += DirectManipulationWrapPanel_MouseLeftButtonDown;
            // Preview events reach the panel before its children and neither handler marks them
            // handled, so a press on a child starts tracking while the child still gets its own
            // mouse events.
            PreviewMouseLeftButtonUp += DirectManipulationWrapPanel_MouseLeftButtonUp;
            // The delegate is created once and kept, so the identical instance can later be
            // removed from the static CompositionTarget.Rendering event.
            CompositionTarget_RenderingHandler = CompositionTarget_Rendering;

            // Set essential properties to make hit testing work.
            ClipToBounds = true;
            // A transparent brush, unlike a null background, makes the empty space between cells
            // hit-testable, so a drag can start there too.
            Background = new SolidColorBrush(Colors.Transparent);

        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event of the DirectManipulationScrollViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">instance containing the event data.</param>
        private void DirectManipulationWrapPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Check if DirectManipulation is active.
            if (DragContentWhenFullyVisible || ((Orientation == Orientation.Horizontal && _h * _numRows > ActualHeight) || (Orientation == Orientation.Vertical && _w * _numColumns > ActualWidth)))
            {
                // Dragging starts only when the content overflows the scroll axis, for example 5
                // rows of 100 in a 400-high Horizontal panel, unless DragContentWhenFullyVisible
                // is set; a press while already dragging is ignored.
                if (!_isDragging)
                {
                    // Save values for use in mouse move event.
                    _isDragging = true;
                    // Both positions start at the press point: _startPosition is checked against
                    // the movement threshold, and _lastPosition gives the per-frame delta.
                    _startPosition = _lastPosition = Mouse.GetPosition(this);
                    // Reset so that scrolling waits until this press has moved past
                    // MovementThreshold.
                    _moved = false;

                    // The flag keeps the handler subscribed at most once; a second subscription
                    // would run the step twice per frame.
                    if (!_handlerAssigned)
                    {
                        _handlerAssigned = true;
                        CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the DirectManipulationScrollViewer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">instance containing the event data.</param>
        private void DirectManipulationWrapPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Check if we are currently dragging on screen.
            if (_isDragging)
            {
                // Kill drag operation.
                _isDragging = false;

                // Check if our UIElement is still capturing the mouse and release capture if so.
                if (IsMouseCaptured)
                {
                    // The render loop took capture once movement passed the threshold; releasing
                    // it here returns mouse input to normal routing.
                    Mouse.Capture(null);
                }

                // Decides where the list glides after release; the render loop then eases
                // LocationOffset toward TargetOffset.
                switch (Orientation)
                {
                    // The pointer delta since the last frame acts as the release speed: ten times
                    // that delta is applied to the offset, and the result is rounded to whole
                    // rows. Example: _h 100, LocationOffset -230, pointer moved up 10 px in the
                    // final frame gives -230 - 100 = -330, which snaps to -300. Math.Round rounds
                    // halves to even, so -2.5 rows snaps to -2. A release with no movement in the
                    // final frame keeps the current offset, so there is no glide.
                    case Orientation.Horizontal:
                        // Check if the mouse moved while pressed.
                        if (_lastPosition.Y != Mouse.GetPosition(this).Y)
                        {
                            // Snap LocationOffset to the height of last child element.
                            TargetOffset = _h * Math.Round((LocationOffset - (_lastPosition.Y - Mouse.GetPosition(this).Y) * 10) / _h);

                            // Check if value is larger than 0.
                            if (TargetOffset > 0)
                            {
                                // A fling past the start lands exactly on 0, with the first row at
                                // the top edge.
                                TargetOffset = 0;
                                break;
                            }

                            // The lowest allowed offset puts the last row against the bottom edge;
                            // a height of 400 with 6 rows of 100 gives -200.
                            if (TargetOffset < ActualHeight - _numRows * _h)
                            {
                                // Set LocationOffset away from edge boundary.
                                TargetOffset = ActualHeight - _numRows * _h;
                                break;
                            }

                            if (TargetOffset == 0)
                            {
                                // Set LocationOffset away from top edge boundary.
                                TargetOffset = -_h;
                            }
                        }
                        else
                        {
                            // Mouse didn't move during mouse down, preserve current value.
                            TargetOffset = LocationOffset;
                        }
                        break;
                    // Same projection, snapping and clamping along X, using the column width _w.
                    case Orientation.Vertical:
                        // Check if the mouse moved while pressed.
                        if (_lastPosition.X != Mouse.GetPosition(this).X)
                        {
                            // Snap LocationOffset to the height of last child element.
                            TargetOffset = _w * Math.Round((LocationOffset - (_lastPosition.X - Mouse.GetPosition(this).X) * 10) / _w);

                            // Check if value is larger than 0.
                            if (TargetOffset > 0)
                            {
                                TargetOffset = 0;
                                break;
                            }

                            // The lowest allowed offset puts the last column against the right
                            // edge.
                            if (TargetOffset < ActualWidth - _numColumns * _w)
                            {
                                // Set LocationOffset away from edge boundary.
                                TargetOffset = ActualWidth - _numColumns * _w;
                                break;
                            }
                        }
                        else
                        {
                            // Mouse didn't move during mouse down, preserve current value.
                            TargetOffset = LocationOffset;
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Handles the Rendering event of the CompositionTarget control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">instance containing the event data.</param>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Check if we are currently using Direct Manipulation.
            if (_isDragging)
            {
                double mousePos;
                // _moved latches once the pointer has strayed more than MovementThreshold from the
                // press point on either axis, for example 3 px with the default of 2, and it stays
                // set until the next press.
                if (!_moved)
                {
                    Vector moveVector = _startPosition - Mouse.GetPosition(this);
                    if (Math.Abs(moveVector.X) > MovementThreshold || Math.Abs(moveVector.Y) > MovementThreshold)
                    {
                        _moved = true;
                    }
                }

                // We are currently using Direct Manipulation, so move the ListView accordingly.
                switch (this.Orientation)
                {
                    // Speed is the pointer delta since the previous frame and is positive when the
                    // pointer moves up; subtracting it makes the content follow the pointer.
                    case Orientation.Horizontal:
                        if (_moved)
                        {
                            mousePos = Mouse.GetPosition(this).Y;

                            _speed = _lastPosition.Y - mousePos;
                            // Movement that pushes further past either edge is scaled to a tenth,
                            // which gives the rubber-band feel. At offset 0, pulling down 20 px
                            // moves the offset by only 2. Movement back toward the allowed range
                            // is applied in full.
                            if ((LocationOffset - _speed > 0 && _speed < 0) || (LocationOffset - _speed < ActualHeight - _numRows * _h && _speed > 0))
                            {
                                // Slow boundary movement to provoke spring effect.
                                LocationOffset -= _speed * 0.1;
                            }
                            else
                            {
                                LocationOffset -= _speed;
                            }

                            if (!IsMouseCaptured)
                            {
                                // Capture is taken only after the threshold, so a press that
                                // barely moves takes no capture; once capture is taken, the
                                // release reaches the panel even outside its bounds.
                                Mouse.Capture(this);
                            }
                        }
                        break;
                    case Orientation.Vertical:
                        if (_moved)
                        {
                            // Same per-frame follow and edge damping along X, using the column
                            // width _w.
                            mousePos = Mouse.GetPosition(this).X;
                            _speed = _lastPosition.X - mousePos;
                            if ((LocationOffset - _speed > 0 && _speed < 0) || (LocationOffset - _speed < ActualWidth - _numColumns * _w && _speed > 0))
                            {
                                // Slow boundary movement to provoke spring effect.
                                LocationOffset -= _speed * 0.1;
                            }
                            else
                            {
                                LocationOffset -= _speed;
                            }

                            if (!IsMouseCaptured)
                            {
                                Mouse.Capture(this);
                            }
                        }
                        break;
                }

                // Updated every frame, even before the threshold is passed, so _speed is always
                // the last frame's delta and the release handler sees only the final frame's
                // motion.
                _lastPosition = Mouse.GetPosition(this);

            }
            else
            {
                // Animate scroll position to fit children sizes.
                if (LocationOffset != TargetOffset)
                {
                    // Closes a fixed share of the gap each frame, half of Inertia; with the
                    // default of 0.3, offset -230 heading for -300 moves 10.5 to -240.5.
                    LocationOffset -= (LocationOffset - TargetOffset) * (Inertia * 0.5);
                    // Snaps once within a pixel, because the geometric approach never reaches the
                    // target exactly; on the next frame the equal values hand over to the bounce
                    // branch.
                    if (Math.Abs(LocationOffset - TargetOffset) < 1)
                    {
                        LocationOffset = TargetOffset;
                    }
                }
                else
                {
                    // Animate bounce back.
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            // Past the start edge, the offset decays toward 0 by Inertia each
                            // frame, so 50 becomes 35 with 0.3; the 0.05 margins stop the loop
                            // from chasing ever-smaller remainders.
                            if (LocationOffset > 0.05)
                            {
                                LocationOffset -= LocationOffset * Inertia;
                            }
                            else
                                if (LocationOffset < ActualHeight - _numRows * _h - 0.05)
                            {
                                // Past the end edge, the offset decays toward the lowest allowed
                                // offset in the same way.
                                LocationOffset -= (LocationOffset - (ActualHeight - _numRows * _h)) * Inertia;
                            }
                            else
                            {
                                // Inside the range with nothing left to animate, the loop
                                // unsubscribes itself, so no per-frame work runs while the list is
                                // at rest.
                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                            break;
                        case Orientation.Vertical:
                            // Same bounce-back along X, using the column width _w.
                            if (LocationOffset > 0.05)
                            {
                                LocationOffset -= LocationOffset * Inertia;
                            }
                            else
                                if (LocationOffset < ActualWidth - _numColumns * _w - 0.05)
                            {
                                LocationOffset -= (LocationOffset - (ActualWidth - _numColumns * _w)) * Inertia;
                            }
                            else
                            {
                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                            break;

                    }
                    // Keeps the target equal to the moving offset, so later frames stay in this
                    // bounce branch instead of gliding back to an old target.
                    TargetOffset = LocationOffset;
                }
            }
        }

        /// <summary>
        /// Measures the child elements of a <see cref="T:System.Windows.Controls.VirtualizingStackPanel" /> to prepare for arranging them during the <see cref="M:System.Windows.Controls.VirtualizingStackPanel.ArrangeOverride(System.Windows.Size)" /> pass.
        /// </summary>
        /// <param name="availableSize">The size that the <see cref="T:System.Windows.Controls.VirtualizingStackPanel" /> can give to the child elements. Can be infinite (a value of <see cref="F:System.Double.PositiveInfinity" />) in either dimension. This occurs if the container that holds the layout is sized to fit content.</param>
        /// <returns>The size that the <see cref="T:System.Windows.Controls.VirtualizingStackPanel" /> determines it needs during layout, based on its calculations of child object allotted sizes.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Every measure pass makes the next ArrangeOverride rebuild the grid, while arranges
            // caused only by LocationOffset changes reuse the stored locations.
            _childLocationInvalidated = true;

            // Loop over all internal child elements.
            foreach (FrameworkElement item in InternalChildren)
            {
                // A child has a local ChildLocation only after ArrangeOverride has placed it. A
                // placed child is measured only if its stored position, without the offset, lies
                // within the available space along the scroll axis; a child never placed is always
                // measured.
                if (item.ReadLocalValue(ChildLocationProperty) != DependencyProperty.UnsetValue)
                {
                    Point location = (Point)item.ReadLocalValue(ChildLocationProperty);

                    // Check which orientation is set and pre-measue child.
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            if (location.Y + _h > 0 && location.Y < availableSize.Height)
                            {
                                // Only continue when children are inside of the visible boundaries.
                                item.Measure(availableSize);
                                // _w and _h only ever grow: each cell takes the largest desired
                                // size seen so far, and a child that later shrinks or is removed
                                // does not reduce it.
                                if (item.DesiredSize.Width > _w)
                                {
                                    _w = item.DesiredSize.Width;
                                }
                                if (item.DesiredSize.Height > _h)
                                {
                                    _h = item.DesiredSize.Height;
                                }
                            }
                            break;
                        case Orientation.Vertical:
                            if (location.X + _w > 0 && location.X < availableSize.Width)
                            {
                                // Only continue when children are inside of the visible boundaries.
                                item.Measure(availableSize);
                                if (item.DesiredSize.Width > _w)
                                {
                                    _w = item.DesiredSize.Width;
                                }
                                if (item.DesiredSize.Height > _h)
                                {
                                    _h = item.DesiredSize.Height;
                                }
                            }
                            break;
                    }
                }
                else
                {
                    // Pre-measure all children to get a more accurate content size.
                    item.Measure(availableSize);
                    if (item.DesiredSize.Width > _w)
                    {
                        _w = item.DesiredSize.Width;
                    }
                    if (item.DesiredSize.Height > _h)
                    {
                        _h = item.DesiredSize.Height;
                    }

                }
            }

            // If our child controls have a desired size of double.MaxValue then an infinite loop will be created between ArrangeOverride and
            // OnContentSizeChanged.  Because their desired size is double.MaxValue they will ask for all available size and trigger a change in content size.
            // To prevent this we return the size the panel received instead of what the child desires.
            if (double.IsInfinity(availableSize.Width))
            {
                availableSize.Width = _w;
            }

            if (double.IsInfinity(availableSize.Height))
            {
                availableSize.Height = _h;
            }

            // The panel claims all the space it is offered, not the size of its content.
            return availableSize;
        }

        /// <summary>
        /// Positions child elements of a <see cref="T:System.Windows.Controls.VirtualizingStackPanel" /> and determines a display size of the visible area in which to clip child content during the <see cref="M:System.Windows.Controls.VirtualizingStackPanel.ArrangeOverride(System.Windows.Size)" /> pass.
        /// </summary>
        /// <param name="finalSize">The final area within the panel in which it should arrange its child elements. <see cref="M:System.Windows.Controls.VirtualizingStackPanel.ArrangeOverride(System.Windows.Size)" /> must arrange its child elements so that they appear within this boundary.</param>
        /// <returns>The actual size that the panel occupies. If the size is larger than <paramref name="finalSize" />, the panel crops its content and displays scroll bars.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_childLocationInvalidated)
            {
                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        // Horizontal fits as many whole columns as the width allows, then adds
                        // enough rows for every child; for example, width 500 and _w 120 give 4
                        // columns, and 10 children give Math.Ceiling(2.5) = 3 rows.
                        _numColumns = (int)(finalSize.Width / _w);
                        _numRows = (int)(Math.Ceiling((double)InternalChildren.Count / _numColumns));
                        break;
                    case Orientation.Vertical:
                        // Vertical fits as many whole rows as the height allows, then adds enough
                        // columns for every child.
                        _numRows = (int)(finalSize.Height / _h);
                        _numColumns = (int)(Math.Ceiling((double)InternalChildren.Count / _numRows));
                        break;
                }

                int count = 0;

		        // Rearrange the relative locations of the children.
                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        // Row-major fill: child n sits at column n % _numColumns and row n /
                        // _numColumns, so child 5 of 4 columns is at (_w, _h). Locations are
                        // relative to the content origin and do not include LocationOffset.
                        for (int y = 0; y < _numRows; y++)
                        {
                            for (int x = 0; x < _numColumns; x++)
                            {
                                if (count < InternalChildren.Count)
                                {
                                    UIElement child = InternalChildren[count];
                                    if (child != null)
                                    {
                                        child.SetValue(ChildLocationProperty, new Point(x * _w, y * _h));
                                    }
                                }
                                // count advances even past the last child, so the trailing cells
                                // of the final row stay empty.
                                count++;
                            }
                        }
                        break;
                    case Orientation.Vertical:
                         // Column-major fill: child n sits at column n / _numRows and row n %
                         // _numRows.
                         for (int x = 0; x < _numColumns; x++)
                         {
                              for (int y = 0; y < _numRows; y++)
                              {
                                  if (count < InternalChildren.Count)
                                  {
                                      UIElement child = InternalChildren[count];
                                      if (child != null)
                                      {
                                          child.SetValue(ChildLocationProperty, new Point(x * _w, y * _h));
                                      }
                                  }
                                  count++;
                              }
                         }
                        break;
                }

                _childLocationInvalidated = false;
            }

            foreach (FrameworkElement item in InternalChildren)
            {
                Point location = (Point)item.ReadLocalValue(ChildLocationProperty);

                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        // LocationOffset shifts only Y, and every cell is arranged at the common
                        // _w by _h size whatever the child's own desired size.
                        if (location.X + _w > 0 && location.X < finalSize.Width)
                        {
                            item.Arrange(new Rect(location.X, LocationOffset + location.Y, _w, _h));                         
                        }
                        break;
                    case Orientation.Vertical:
                        // Vertical shifts only X by LocationOffset.
                        if (location.Y + _h > 0 && location.Y < finalSize.Height)
                        {
                             item.Arrange(new Rect(LocationOffset + location.X, location.Y, _w, _h));                           

                        }
                        break;
                }
            }

            // Check if edge boundaries have been reached on screen.
            CheckEdgeBoundaries();

            // Reports exactly the size it was given; ClipToBounds hides any cell shifted outside
            // it.
            return finalSize;
        }

        /// <summary>
        /// Checks the edge boundaries for use in opacity properties.
        /// </summary>
        private void CheckEdgeBoundaries()
        {
            // Sets fractions that grow with how far content extends past each edge, reaching 1 at
            // EdgeItemFadeNumber cells.
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    // Content fits along the scroll axis, so nothing is hidden at either end.
                    if (_numRows * _h <= ActualHeight)
                    {
                        ShowingListBegin = ShowingListEnd = 0;
                        break;
                    }

                    if (LocationOffset >= 0)
                    {
                        ShowingListBegin = 0;
                    }
                    else
                    {
                        ShowingListBegin = Math.Min(1, Math.Abs(LocationOffset) / (EdgeItemFadeNumber * _h));
                    }

                    // End fraction: the distance above the lowest allowed offset, divided by
                    // EdgeItemFadeNumber rows. Height 400, 6 rows of 100 and offset -100 give
                    // (-100 + 200) / 200 = 0.5.
                    if (LocationOffset <= ActualHeight - (_numRows * _h))
                    {
                        ShowingListEnd = 0;
                    }
                    else
                    {
                        ShowingListEnd = Math.Min(1, (LocationOffset - (ActualHeight - (_numRows * _h))) / (EdgeItemFadeNumber * _h));
                    }
                    break;
                case Orientation.Vertical:
                    if (_numColumns * _w <= ActualWidth)
                    {
                        ShowingListBegin = ShowingListEnd = 0;
                        break;
                    }

                    if (LocationOffset >= 0)
                    {
                        ShowingListBegin = 0;
                    }
                    else
                    {
                        // Along X, the start fraction uses the magnitude of the offset: offset
                        // -150 with two fade cells of 100 gives 0.75.
                        ShowingListBegin = Math.Min(1, Math.Abs(LocationOffset) / (EdgeItemFadeNumber * _w));
                    }

                    // At or past the last column's end position, nothing remains hidden at the
                    // end.
                    if (LocationOffset <= ActualWidth - (_numColumns * _w))
                    {
                        ShowingListEnd = 0;
                    }
                    else
                    {
                        ShowingListEnd = Math.Min(1, (LocationOffset - (ActualWidth - (_numColumns * _w))) / (EdgeItemFadeNumber * _w));
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets the location of a child element for use in the <code>DirectManipulationWrapPanel</code> control.
        /// </summary>
        /// <param name="element">The desired element.</param>
        /// <param name="point">The desired location.</param>
        public static void SetChildLocation(UIElement element, Point point)
        {
            // A location set here is overwritten the next time ArrangeOverride rebuilds the grid,
            // which it does after any measure pass.
            element.SetValue(ChildLocationProperty, point);
        }

        /// <summary>
        /// Retrieves the location of a child element for use in the <code>DirectManipulationWrapPanel</code> control.
        /// </summary>
        /// <param name="element">The desired element.</param>
        /// <returns>The location of a child element.</returns>
        public static Point GetChildLocation(UIElement element)
        {
            // Returns (0,0) for a child that was never placed, because GetValue falls back to the
            // default; the panel itself uses ReadLocalValue to tell that case apart.
            return (Point)element.GetValue(ChildLocationProperty);
        }

        /// <summary>
        /// LocationOffset determines where the first element is placed in our list.
        /// </summary>
        public double LocationOffset
        {
            // Scroll position along the scroll axis: 0 shows the first row or column at the start
            // edge, and more negative values scroll forward. AffectsArrange makes every change
            // re-run ArrangeOverride, which is how the render loop moves the cells.
            get { return (double)GetValue(LocationOffsetProperty); }
            set { SetValue(LocationOffsetProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationOffsetProperty =
            DependencyProperty.Register("LocationOffset", typeof(double), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// This target offset can be set to give the user extra feedback when we are beyond our boundaries.
        /// When dragging is no longer in action we animate to this target offset.
        /// </summary>
        public double TargetOffset
        {
            // Has no layout effect of its own; it moves nothing unless the Rendering handler is
            // subscribed to ease LocationOffset toward it.
            get { return (double)GetValue(TargetOffsetProperty); }
            set { SetValue(TargetOffsetProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetOffsetProperty =
            DependencyProperty.Register("TargetOffset", typeof(double), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Orientation of our list panel.
        /// </summary>
        public Orientation Orientation
        {
            // Horizontal fills rows left to right and scrolls along Y; Vertical fills columns top
            // to bottom and scrolls along X.
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// The inertia from which the list will decline to 0.
        /// </summary>
        public double Inertia
        {
            // Per-frame fraction used in full by the bounce-back and halved by the glide after
            // release; default 0.3.
            get { return (double)GetValue(InertiaProperty); }
            set { SetValue(InertiaProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty InertiaProperty =
            DependencyProperty.Register("Inertia", typeof(double), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(0.3, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Threshold before Direct Manipulation kicks in.
        /// </summary>
        public double MovementThreshold
        {
            // Distance in device-independent pixels, on either axis, from the press point before
            // dragging begins; default 2.
            get { return (double)GetValue(MovementThresholdProperty); }
            set { SetValue(MovementThresholdProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty =
            DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(2.0));

        /// <summary>
        /// Determines if the content should dragged when fully visible.
        /// </summary>
        public bool DragContentWhenFullyVisible
        {
            // When false, a press does not start dragging if the content already fits along the
            // scroll axis.
            get { return (bool)GetValue(DragContentWhenFullyVisibleProperty); }
            set { SetValue(DragContentWhenFullyVisibleProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty DragContentWhenFullyVisibleProperty =
            DependencyProperty.Register("DragContentWhenFullyVisible", typeof(bool), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Index of currently selected element.
        /// </summary>
        public int SelectedIndex
        {
            // Setting a non-negative index scrolls that child's row or column into view; -1, the
            // default, does nothing.
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
          DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectManipulationWrapPanel owner = d as DirectManipulationWrapPanel;
            // Needs at least one child and a non-negative index; the grid dimensions from the last
            // arrange locate the child.
            if (owner.InternalChildren.Count > 0 && owner.SelectedIndex > -1)
            {
                FrameworkElement child = owner.InternalChildren[owner.SelectedIndex] as FrameworkElement;
                switch (owner.Orientation)
                {
                    case Orientation.Horizontal:
                        // The row top is SelectedIndex / _numColumns, using integer division,
                        // times the child's actual height. If that top lies above the visible
                        // area, the target becomes minus the row top: index 9 with 4 columns and
                        // height 100 gives row 2 and top 200, so a target of -350 becomes -200.
                        if (owner.SelectedIndex / owner._numColumns * child.ActualHeight < Math.Abs(owner.TargetOffset))
                        {
                            owner.TargetOffset = owner.TargetOffset + child.ActualHeight -                            
                                (child.ActualHeight - (Math.Abs(owner.TargetOffset) - owner.SelectedIndex / owner._numColumns * child.ActualHeight));
                            if (!owner._handlerAssigned)
                            {
                                owner._handlerAssigned = true;
                                // Starts the render loop if it is not already running, so the
                                // offset eases to the new target.
                                CompositionTarget.Rendering += owner.CompositionTarget_RenderingHandler;
                            }
                        }
                        else if ((owner.SelectedIndex / owner._numColumns * child.ActualHeight) + child.ActualHeight - Math.Abs(owner.TargetOffset) > owner.ActualHeight)
                        {
                            // When the row's bottom lies below the visible area, the target aligns
                            // it with the bottom edge: height 400 and index 17 with 4 columns give
                            // row 4 with bottom 500, so the target is -100.
                            owner.TargetOffset = owner.ActualHeight - ((owner.SelectedIndex / owner._numColumns * child.ActualHeight) + child.ActualHeight);
                            if (!owner._handlerAssigned)
                            {
                                owner._handlerAssigned = true;
                                CompositionTarget.Rendering += owner.CompositionTarget_RenderingHandler;
                            }
                        }
                        break;
                    case Orientation.Vertical:
                        // Same rule along X, using the column index SelectedIndex / _numRows and
                        // the child's actual width.
                        if (owner.SelectedIndex / owner._numRows * child.ActualWidth < Math.Abs(owner.TargetOffset))
                        {
                            owner.TargetOffset = owner.TargetOffset + child.ActualWidth -
                                (child.ActualWidth - (Math.Abs(owner.TargetOffset) - owner.SelectedIndex / owner._numRows * child.ActualWidth));
                            if (!owner._handlerAssigned)
                            {
                                owner._handlerAssigned = true;
                                CompositionTarget.Rendering += owner.CompositionTarget_RenderingHandler;
                            }
                        }
                        else if ((owner.SelectedIndex / owner._numRows * child.ActualWidth) + child.ActualWidth - Math.Abs(owner.TargetOffset) > owner.ActualWidth)
                        {
                            // Aligns the column's right edge with the panel's right edge.
                            owner.TargetOffset = owner.ActualWidth - ((owner.SelectedIndex / owner._numRows * child.ActualWidth) + child.ActualWidth);
                            if (!owner._handlerAssigned)
                            {
                                owner._handlerAssigned = true;
                                CompositionTarget.Rendering += owner.CompositionTarget_RenderingHandler;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Internal value used by the framework to handle the fade of the elements on the left.
        /// </summary>
        public double ShowingListBegin
        {
            // Start-edge fraction written by CheckEdgeBoundaries on every arrange.
            get { return (double)GetValue(ShowingListBeginProperty); }
            set { SetValue(ShowingListBeginProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowingListBeginProperty =
            DependencyProperty.Register("ShowingListBegin", typeof(double), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Internal value used by the framework to handle the fade of the elements on the right.
        /// </summary>
        public double ShowingListEnd
        {
            // End-edge fraction written by CheckEdgeBoundaries on every arrange; 0 means nothing
            // lies hidden past the end.
            get { return (double)GetValue(ShowingListEndProperty); }
            set { SetValue(ShowingListEndProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowingListEndProperty =
            DependencyProperty.Register("ShowingListEnd", typeof(double), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));       

        /// <summary>
        /// Number of elements to fade on the edge of the panel.
        /// </summary>
        public int EdgeItemFadeNumber
        {
            // Number of cells over which the edge fractions ramp from 0 to 1; default 2.
            get { return (int)GetValue(EdgeItemFadeNumberProperty); }
            set { SetValue(EdgeItemFadeNumberProperty, value); }
        }

        /// <summary>
        /// Description of dependency property.
        /// </summary>
        public static readonly DependencyProperty EdgeItemFadeNumberProperty =
            DependencyProperty.Register("EdgeItemFadeNumber", typeof(int), typeof(DirectManipulationWrapPanel),
                new FrameworkPropertyMetadata(2, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Scrolls to the top of the list.
        /// </summary>
        public void ScrollToTop()
        {
            // Sets only LocationOffset; while the render loop is subscribed and no drag is active,
            // it eases LocationOffset back toward TargetOffset.
            LocationOffset = 0;
        }

        /// <summary>
        /// Scrolls to the bottom of the list.
        /// </summary>
        public void ScrollToBottom()
        {
            // Leaves the offset unchanged when there are no children or the first child is not a
            // FrameworkElement, since the calculation uses that child's actual size.
            if (InternalChildren.Count < 1)
            {
                return;
            }

            FrameworkElement child = InternalChildren[0] as FrameworkElement;

            if (child == null)
            {
                return;
            }

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    LocationOffset =(SelectedIndex)/_numColumns * child.ActualHeight + child.ActualHeight - Math.Abs(TargetOffset) - ((FrameworkElement)this.Parent).ActualHeight;
                    break;
                case Orientation.Vertical:
                    LocationOffset = (SelectedIndex) / _numRows * child.ActualWidth + child.ActualWidth - Math.Abs(TargetOffset) - ((FrameworkElement)this.Parent).ActualWidth;
                    break;
            }
        }

        /// <summary>
        /// Stop watching render event and animation.
        /// </summary>
        public void ReleaseTargetRendering()
        {
            // CompositionTarget.Rendering is a static event, so while subscribed it keeps this
            // panel referenced and stepped every frame; removing a delegate that is not subscribed
            // does nothing.
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            _handlerAssigned = false;
        }

        /// <summary>
        /// Cell width and height: the largest desired child size that MeasureOverride has seen.
        /// </summary>
        private double _w;
        private double _h;
        /// <summary>
        /// Grid dimensions from the last rebuild in ArrangeOverride; the drag bounds, edge
        /// fractions and SelectedIndex scrolling all read them.
        /// </summary>
        private int _numColumns;
        private int _numRows;

        /// <summary>
        /// The starting position of the page.
        /// </summary>
        private Point _startPosition;

        /// <summary>
        /// The last measured position of the page.
        /// </summary>
        private Point _lastPosition;

        /// <summary>
        /// The scrolling speed.
        /// </summary>
        private double _speed;

        /// <summary>
        /// Flags if scrolling has taken place.
        /// </summary>
        private bool _moved;

        /// <summary>
        /// Flags our app is using Direct Manipulation.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Keeps register of event handler assigned to <code>CompositionTarget_Rendering</code>.
        /// </summary>
        private bool _handlerAssigned;

        /// <summary>
        /// Keeps register of values that need calculating.
        /// </summary>
        private bool _childLocationInvalidated;

        /// <summary>
        /// Event handler for <code>CompositionTarget_Rendering</code> with client-defined callback.
        /// </summary>
        private System.EventHandler CompositionTarget_RenderingHandler;
    }
}
