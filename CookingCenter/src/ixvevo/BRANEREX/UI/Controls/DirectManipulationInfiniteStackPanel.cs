/*
 * Lays out children as an endless carousel: the selected child sits centered and the others follow
 * it in ring order, with those past the halfway point of the ring placed before it, so a drag
 * never reaches an end. Press and release handlers feed per-frame work in a
 * CompositionTarget.Rendering handler that stays attached only while something moves. During a
 * drag, each frame's pointer movement shifts LocationOffset; after release, a snapped TargetOffset
 * is fed into LocationOffset a fraction per frame. ComputeSelectedIndex steps SelectedIndex
 * whenever LocationOffset passes half a slot and rebases the offset by one slot. Because
 * LocationOffset affects arrange, every change re-runs the layout methods. When all children fit,
 * they form a plain centered row and drags are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ixvevo.BRANEREX.UI.Controls
{
    public class DirectManipulationInfiniteStackPanel: Panel , IDirectManipulationPanel
    {
        /// <summary>
        /// Pixel shift applied to every child during a wrapping arrange; it stays within about half
        /// a slot of zero, because crossing that bound moves the selection and rebases the offset
        /// by one slot width or height.
        /// </summary>
        public static readonly DependencyProperty LocationOffsetProperty = DependencyProperty.Register("LocationOffset"
                                , typeof(Point), typeof(DirectManipulationInfiniteStackPanel)
                                , new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.AffectsArrange));

        public Point LocationOffset
        {
            get { return (Point)GetValue(LocationOffsetProperty); }
            set { SetValue(LocationOffsetProperty, value); }
        }

        /// <summary>
        /// Amount still to be subtracted from LocationOffset before the panel rests; each frame the
        /// rendering handler subtracts a fraction of it from both, so the total moved approaches
        /// its starting value.
        /// </summary>
        public static readonly DependencyProperty TargetOffsetProperty = DependencyProperty.Register("TargetOffset"
                                , typeof(Point), typeof(DirectManipulationInfiniteStackPanel)
                                , new FrameworkPropertyMetadata(new Point(0,0)));

        public Point TargetOffset
        {
            get { return (Point)GetValue(TargetOffsetProperty); }
            set { SetValue(TargetOffsetProperty, value); }
        }

        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation"
                                , typeof(Orientation), typeof(DirectManipulationInfiniteStackPanel)
                                , new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Fraction of TargetOffset consumed per rendered frame; with the default 0.12 a target of
        /// 100 becomes 88, then 77.44, and the motion stops once it is under 0.1.
        /// </summary>
        public static readonly DependencyProperty InertiaProperty = DependencyProperty.Register("Inertia"
                                , typeof(double), typeof(DirectManipulationInfiniteStackPanel)
                                , new FrameworkPropertyMetadata(0.12, FrameworkPropertyMetadataOptions.AffectsArrange));

        public double Inertia
        {
            get { return (double)GetValue(InertiaProperty); }
            set { SetValue(InertiaProperty, value); }
        }

        /// <summary>
        /// Pixels the pointer must move from the press point on either axis before a press counts
        /// as a drag; below it the panel neither scrolls nor captures the mouse, so a short tap
        /// does not scroll.
        /// </summary>
        public static readonly DependencyProperty MovementThresholdProperty = DependencyProperty.Register("MovementThreshold"
                                , typeof(double), typeof(DirectManipulationInfiniteStackPanel)
                                , new FrameworkPropertyMetadata(2.0));

        public double MovementThreshold
        {
            get { return (double)GetValue(MovementThresholdProperty); }
            set { SetValue(MovementThresholdProperty, value); }
        }

        /// <summary>
        /// Index of the centered child; -1 until the first measure pass sets it to 0.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex"
                                , typeof(int), typeof(DirectManipulationInfiniteStackPanel)
                                , new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// An outside change of SelectedIndex is animated rather than applied at once. The forward
        /// ring steps from the new index to the old one decide the direction, the index is put back
        /// to its old value, and the rendering handler then walks it to the target one slot at a
        /// time. Changes made by ComputeSelectedIndex set _internal first and are skipped here.
        /// Example with 10 children (_wrapIndex 5), old 2 and new 5: ComputeVirtualIndex gives 7,
        /// which is more than 5, so TargetOffset gains 3 slots, a positive target that produces
        /// three forward steps.
        /// </summary>
        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DirectManipulationInfiniteStackPanel panel = d as DirectManipulationInfiniteStackPanel;
            int oldIndex = (int)e.OldValue;
            int newIndex = (int)e.NewValue;

            if (panel._wrapIndex > -1 && oldIndex != -1 && oldIndex != newIndex && panel._internal == false)
            {
                int virtualIndex = panel.ComputeVirtualIndex(oldIndex, newIndex);

                switch (panel.Orientation)
                {
                    case Orientation.Horizontal:
                        if (panel._wrapIndex == -1)
                            panel.TargetOffset = new Point(panel.TargetOffset.X, panel.TargetOffset.Y);
                        else if (virtualIndex > panel._wrapIndex)
                            panel.TargetOffset = new Point((panel.InternalChildren.Count - virtualIndex) * panel._w + panel.TargetOffset.X, panel.TargetOffset.Y);
                        else
                            panel.TargetOffset = new Point(-virtualIndex * panel._w + panel.TargetOffset.X, panel.TargetOffset.Y);
                        break;
                    case Orientation.Vertical:
                        if (panel._wrapIndex == -1)
                            panel.TargetOffset = new Point(panel.TargetOffset.X, panel.TargetOffset.Y);
                        else if (virtualIndex > panel._wrapIndex)
                            panel.TargetOffset = new Point(panel.TargetOffset.X, (panel.InternalChildren.Count - virtualIndex) * panel._h + panel.TargetOffset.Y);
                        else
                            panel.TargetOffset = new Point(panel.TargetOffset.X, -virtualIndex * panel._h + panel.TargetOffset.Y);
                        break;
                }

                panel._internal = true;
                // Restoring the old index with _internal set makes this callback ignore the
                // restore, so the animated steps start from the old index and end at the requested
                // one.
                panel.SelectedIndex = oldIndex;

                // The handler is attached only if it is not attached already, so no frame is
                // processed twice.
                if (panel._handlerAssigned==false)
                {
                    panel._handlerAssigned = true;
                    CompositionTarget.Rendering += panel.CompositionTarget_RenderingHandler;
                }
            }
        }

        public void ScrollToTop()
        {
        }

        public void ScrollToBottom()
        {
        }


        /// <summary>
        /// Size of one slot: the largest child size plus margins from any measure pass, since these
        /// fields are never reset.
        /// </summary>
        double _w;
        double _h;
        double _panelWidth;
        double _panelHeight;
        /// <summary>
        /// _centerPoint is the middle of the panel along the orientation axis, and
        /// _offsetCenterPoint is where a slot must start to be centered; for example, 800 pixels
        /// wide with 200-wide slots gives 400 and 300.
        /// </summary>
        double _centerPoint;
        double _offsetCenterPoint;

        /// <summary>
        /// Ring position from which children are placed before the selected one, Count/2 rounded
        /// up; -1 means all children fit, which selects the non-wrapping layout and disables
        /// dragging.
        /// </summary>
        int _wrapIndex = -1;

        /// <summary>
        /// _startPosition is the press point used for the threshold test, and _lastPosition is the
        /// pointer on the previous frame, so the difference gives per-frame movement.
        /// </summary>
        Point _startPosition;
        Point _lastPosition;
        Vector _speed;
        Boolean _moved;
        Boolean _isDragging;
        /// <summary>
        /// _internal marks SelectedIndex changes made by the panel itself so OnSelectedIndexChanged
        /// does not animate them; _handlerAssigned records whether the rendering handler is
        /// attached.
        /// </summary>
        Boolean _internal;
        Boolean _handlerAssigned;
        /// <summary>
        /// One stored delegate is used both to attach and to detach the rendering handler.
        /// </summary>
        EventHandler CompositionTarget_RenderingHandler;


        public DirectManipulationInfiniteStackPanel() {

            // Preview events reach the panel before its children, so the panel sees every press
            // and release even when a child handles the bubbling event.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DirectManipulationInfiniteStackPanel_MouseLeftButtonDown);
            this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DirectManipulationInfiniteStackPanel_MouseLeftButtonUp);
            CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);

            // Clipping hides children arranged outside the panel. A transparent background, unlike
            // a null one, makes empty areas hit-testable, so a press between children still starts
            // a drag.
            ClipToBounds = true;
            Background = new SolidColorBrush(Colors.Transparent);

        }

        private void DirectManipulationInfiniteStackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag can start only when the children overflow the panel. The press only records
            // positions; the rendering handler reads the movement each frame.
            if (_wrapIndex > -1 && _isDragging == false)
            {
                _isDragging = true;
                _startPosition = _lastPosition = Mouse.GetPosition(this);
                _moved = false;

                if (_handlerAssigned == false)
                {
                    _handlerAssigned = true;
                    CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
                }
            }
        }
      
        /// <summary>
        /// On release a drag becomes a flick: the last frame's movement is multiplied by 10 as a
        /// projected throw, and TargetOffset is chosen so that LocationOffset ends on a whole
        /// multiple of the slot size. Example with _w 100, LocationOffset.X 30 and a last step of
        /// 25 pixels to the right: left is -250 and Round(280/100) is 3, so TargetOffset.X becomes
        /// -270. LocationOffset then travels from 30 toward 300, and three slot crossings rebase it
        /// down to 0.
        /// </summary>
        private void DirectManipulationInfiniteStackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;

                if (this.IsMouseCaptured)
                {
                    // Releases the capture taken once the movement passed the threshold.
                    Mouse.Capture(null);
                }

                if (_moved)
                {
                    if (_lastPosition.X != Mouse.GetPosition(this).X)
                    {
                        double left = (_lastPosition.X - Mouse.GetPosition(this).X) * 10;
                        double offset = _w * Math.Round((LocationOffset.X - left) / _w);
                        TargetOffset = new Point(-offset + LocationOffset.X, TargetOffset.Y);
                    }
                    else
                    {
                        // With no movement on the final frame, the target equals the current
                        // offset, so the panel slides back onto the nearest slot.
                        TargetOffset = LocationOffset;
                    }

                    // Both axes are set the same way, but the rendering handler only consumes the
                    // axis of the current orientation.
                    if (_lastPosition.Y != Mouse.GetPosition(this).Y)
                    {
                        double top = (_lastPosition.Y - Mouse.GetPosition(this).Y) * 10;
                        double offset = _h * Math.Round((LocationOffset.Y - top) / _h);
                        TargetOffset = new Point(TargetOffset.X, -offset + LocationOffset.Y);
                    }
                    else
                    {
                        TargetOffset = new Point(TargetOffset.X, LocationOffset.Y);
                    }
                }

                // With nothing to play out along the scroll axis, the rendering handler would
                // never meet its own detach, so it is detached here.
                if ((Orientation == Orientation.Horizontal ? TargetOffset.X : TargetOffset.Y) == 0)
                {
                    _handlerAssigned = false;
                    CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                }
            }
        }

        /// <summary>
        /// Runs once per rendered frame while attached. During a drag it moves the content with the
        /// pointer; otherwise it plays out TargetOffset and detaches once the target is spent.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_isDragging)
            {
                // compute movement threshold
                Point mousePos = Mouse.GetPosition(this);

                // The threshold is measured from the press point, not from the previous frame, so
                // a slow drag still crosses it.
                if (_moved==false)
                {
                    Vector v = _startPosition - mousePos;
                    if (Math.Abs(v.X) > MovementThreshold || Math.Abs(v.Y) > MovementThreshold)
                    {
                        _moved = true;
                    }
                }

                if (_moved)
                {
                    // The frame's movement, previous minus current, is passed straight through, so
                    // the content follows the pointer exactly: a move of 5 pixels to the right
                    // gives -5, which ComputeSelectedIndex subtracts to add 5.
                    _speed = _lastPosition - mousePos;
                    switch (Orientation)
                    {
                        case Orientation.Horizontal:
                            ComputeSelectedIndex(_speed.X);
                            break;
                        case Orientation.Vertical:
                            ComputeSelectedIndex(_speed.Y);
                            break;
                    }

                    if (!IsMouseCaptured)
                    {
                        // Capture keeps move and release events coming to the panel if the pointer
                        // leaves it mid-drag.
                        Mouse.Capture(this);
                    }
                }

                _lastPosition = mousePos;                
            }
            else
            {
                switch (Orientation)
                {
                    case Orientation.Horizontal:
                        if (TargetOffset.X != 0)
                        {
                            // Each frame moves LocationOffset by Inertia times the remaining
                            // target and removes the same amount from the target, which gives an
                            // exponential ease-out.
                            ComputeSelectedIndex(TargetOffset.X * Inertia);
                            TargetOffset = new Point(TargetOffset.X - TargetOffset.X * Inertia, TargetOffset.Y);

                            // Below 0.1 the remainder is dropped. Both offsets are zeroed, which
                            // leaves the selected child exactly centered, and the handler is
                            // detached until the next press or selection change.
                            if (Math.Abs(TargetOffset.X) < 0.1)
                            {
                                LocationOffset = TargetOffset = new Point(0, 0);

                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                        }
                        break;
                    case Orientation.Vertical:
                        if (TargetOffset.Y != 0)
                        {
                            ComputeSelectedIndex(TargetOffset.Y * Inertia);
                            TargetOffset = new Point(TargetOffset.X, TargetOffset.Y - TargetOffset.Y * Inertia);

                            if (Math.Abs(TargetOffset.Y) < 0.1)
                            {
                                LocationOffset = TargetOffset = new Point(0, 0);

                                _handlerAssigned = false;
                                CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Measures every child to find the largest slot, then decides whether the ring must wrap.
        /// An unbounded axis is replaced by one slot size so the panel reports a finite size.
        /// Example: 7 children 100 wide need 700 of 500 available pixels, so _wrapIndex becomes 4.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            _panelWidth = availableSize.Width;
            _panelHeight = availableSize.Height;

            // An unset selection becomes the first child, so the layout always has a center.
            if (SelectedIndex == -1)
                SelectedIndex = 0;

            foreach (FrameworkElement child in this.InternalChildren)
            {
                child.Measure(availableSize);

                if (_w < child.DesiredSize.Width + child.Margin.Left + child.Margin.Right)
                    _w = child.DesiredSize.Width + child.Margin.Left + child.Margin.Right;

                if (_h < child.DesiredSize.Height + child.Margin.Top + child.Margin.Bottom)
                    _h = child.DesiredSize.Height + child.Margin.Top + child.Margin.Bottom;
            }

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    _centerPoint = availableSize.Width * 0.5;
                    _offsetCenterPoint = _centerPoint - _w * 0.5;

                    if (InternalChildren.Count * _w > availableSize.Width)
                        _wrapIndex = (int)Math.Ceiling(InternalChildren.Count * 0.5);
                    else
                        _wrapIndex = -1;

                    break;
                case Orientation.Vertical:
                    _centerPoint = availableSize.Height * 0.5;
                    _offsetCenterPoint = _centerPoint - _h * 0.5;

                    if (InternalChildren.Count * _h > availableSize.Height)
                        _wrapIndex = (int)Math.Ceiling(InternalChildren.Count * 0.5);
                    else
                        _wrapIndex = -1;
                    break;
            }

            foreach (UIElement child in this.InternalChildren)
            {
                child.Measure(availableSize);
            }

            if (Double.IsInfinity(availableSize.Width))
                availableSize.Width = _panelWidth = _w;

            if (Double.IsInfinity(availableSize.Height))
                availableSize.Height = _panelHeight = _h;

            return availableSize;
        }

        /// <summary>
        /// Arrange reads the slot sizes and _wrapIndex from the last measure pass, so it depends on
        /// measure having run first.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            switch (Orientation)
            {
                case Orientation.Horizontal:
                    if (_wrapIndex > -1)
                        DoWrappingHorizontalLayout();
                    else DoNonWrappingHorizontalLayout();
                    break;
                case Orientation.Vertical:
                    if (_wrapIndex > -1)
                        DoWrappingVerticalLayout();
                    else DoNonWrappingVerticalLayout();
                    break;
            }

            return finalSize;
        }

        /// <summary>
        /// Counts forward steps around the ring from SelectedIndex to TrueIndex, wrapping from the
        /// last child to 0. The selected child gets 0 and the child just before it gets Count-1.
        /// A selected index left past the last child, once children are removed, wraps to 0
        /// first; TrueIndex must be a valid child index for the loop to reach it.
        /// </summary>
        private int ComputeVirtualIndex(int TrueIndex)
        {
            int SelectedInd = SelectedIndex;
            int index = 0;

            while (SelectedInd != TrueIndex)
            {
                index++;
                if (SelectedInd >= InternalChildren.Count - 1)
                    SelectedInd = 0;
                else
                    SelectedInd++;
            }
            return index;
        }

        /// <summary>
        /// Same ring count, but it starts from the given selectedIndex instead of the property; for
        /// example, going from 5 to 2 among 10 children takes 7 steps.
        /// </summary>
        private int ComputeVirtualIndex(int trueIndex, int selectedIndex)
        {
            int SelectedInd = selectedIndex;
            int index = 0;

            while (SelectedInd != trueIndex)
            {
                index++;
                if (SelectedInd >= InternalChildren.Count - 1)
                    SelectedInd = 0;
                else
                    SelectedInd++;
            }
            return index;
        }

        private void ComputeSelectedIndex(double value)
        {
            // A step longer than half a slot, from a fast flick or a far selection, is applied in
            // half-slot pieces, so each slot it crosses moves the selection and none is dropped.
            double slot = (Orientation == Orientation.Horizontal) ? _w : _h;
            while (slot > 0 && Math.Abs(value) > slot * 0.5)
            {
                double piece = Math.Sign(value) * slot * 0.5;
                if (Orientation == Orientation.Horizontal)
                    ComputeSelectedIndexForHorizontalLayout(piece);
                else
                    ComputeSelectedIndexForVerticalLayout(piece);
                value -= piece;
            }

            switch (Orientation)
            {
                case Orientation.Horizontal:
                    ComputeSelectedIndexForHorizontalLayout(value);
                    break;
                case Orientation.Vertical:
                    ComputeSelectedIndexForVerticalLayout(value);
                    break;
            }
        }

        /// <summary>
        /// Applies one step to LocationOffset.X and moves the selection when the result passes half
        /// a slot. The % keeps the step under one slot and keeps its sign. Example with _w 100:
        /// LocationOffset.X 45 and value -10 give 55, past 50, so the previous child is selected
        /// and the offset becomes -45, which leaves the picture where it was.
        /// </summary>
        private void ComputeSelectedIndexForHorizontalLayout(double value)
        {
            double offset = value % _w;

            if (LocationOffset.X - offset > _w * 0.5)
            {
                // _internal is set before SelectedIndex changes so that OnSelectedIndexChanged
                // leaves the change alone.
                _internal = true;

                if (SelectedIndex == 0)
                    SelectedIndex = InternalChildren.Count - 1;
                else
                    SelectedIndex -= 1;

                LocationOffset = new Point(LocationOffset.X - offset - _w, LocationOffset.Y);

            }
            else if (LocationOffset.X - offset < -_w * 0.5)
            {
                _internal = true;

                if (SelectedIndex == InternalChildren.Count - 1)
                    SelectedIndex = 0;
                else
                    SelectedIndex += 1;

                LocationOffset = new Point(LocationOffset.X - offset + _w, LocationOffset.Y);
            }
            else
            {
                _internal = false;
                LocationOffset = new Point(LocationOffset.X - offset, LocationOffset.Y);
            }
        }

        /// <summary>
        /// Vertical counterpart of the horizontal method, working on LocationOffset.Y and _h.
        /// </summary>
        private void ComputeSelectedIndexForVerticalLayout(double value)
        {
            double offset = value % _h;

            if (LocationOffset.Y - offset > _h * 0.5)
            {
                _internal = true;

                if (SelectedIndex == 0)
                    SelectedIndex = InternalChildren.Count - 1;
                else
                    SelectedIndex -= 1;

                LocationOffset = new Point(LocationOffset.X, LocationOffset.Y - offset - _h);

            }
            else if (LocationOffset.Y - offset < -_h * 0.5)
            {
                _internal = true;

                if (SelectedIndex == InternalChildren.Count - 1)
                    SelectedIndex = 0;
                else
                    SelectedIndex += 1;

                LocationOffset = new Point(LocationOffset.X, LocationOffset.Y - offset + _h);
            }
            else
            {
                _internal = false;
                LocationOffset = new Point(LocationOffset.X, LocationOffset.Y - offset);
            }
        }

        /// <summary>
        /// Centers the selected child and places ring positions below _wrapIndex to its right; the
        /// others go to its left at d slots, where d is the number of backward steps from
        /// SelectedIndex. Example with 6 children, SelectedIndex 1 and _wrapIndex 3: child 4 has
        /// ring position 3, so d = 1 + 6 - 4 = 3 and it sits three slots to the left, while child 0
        /// gets d 1.
        /// </summary>
        private void DoWrappingHorizontalLayout()
        {
            for (int index = 0; index < InternalChildren.Count; index++)
            {
                UIElement currentChild = InternalChildren[index];
                if (currentChild != null)
                {
                    int virtualIndex = this.ComputeVirtualIndex(index);
                    if (virtualIndex >= _wrapIndex)
                    {
                        int d = 0;

                        if (index < this.SelectedIndex)
                            d = this.SelectedIndex - index;
                        else
                            d = this.SelectedIndex + (this.InternalChildren.Count - index);

                        currentChild.Arrange(new Rect(LocationOffset.X + _offsetCenterPoint - d * _w, LocationOffset.Y, _w, _panelHeight));
                    }
                    else currentChild.Arrange(new Rect(LocationOffset.X + virtualIndex * _w + _offsetCenterPoint, LocationOffset.Y, _w, _panelHeight));
                }
            }
        }

        /// <summary>
        /// All children fit, so they form one centered row that ignores LocationOffset; three
        /// 200-wide slots in 800 pixels start at 400 - 300 = 100.
        /// </summary>
        private void DoNonWrappingHorizontalLayout()
        {
            double left = _centerPoint - this.InternalChildren.Count * _w * 0.5;

            for (int index = 0; index < InternalChildren.Count; index++)
            {
                UIElement currentChild = InternalChildren[index];
                if (currentChild != null)
                {
                    currentChild.Arrange(new Rect(left + index * _w, 0, _w, _panelHeight));
                }
            }
        }

        /// <summary>
        /// Same ring placement, but vertical. Here a child moves above the center when its slot
        /// below would start past _panelHeight, rather than by comparing with _wrapIndex. Example:
        /// with height 600, _h 100 and _offsetCenterPoint 250, ring position 4 would start at 650,
        /// so it is placed above.
        /// </summary>
        private void DoWrappingVerticalLayout()
        {
            for (int index = 0; index < InternalChildren.Count; index++)
            {
                UIElement currentChild = InternalChildren[index];
                if (currentChild != null)
                {
                    int virtualIndex = this.ComputeVirtualIndex(index);
                    if (virtualIndex * _h + _offsetCenterPoint > _panelHeight)
                    {
                        int d;

                        if (index < this.SelectedIndex)
                            d = this.SelectedIndex - index;
                        else
                            d = this.SelectedIndex + (this.InternalChildren.Count - index);

                        currentChild.Arrange(new Rect(LocationOffset.X, LocationOffset.Y + _offsetCenterPoint - d * _h, _panelWidth, _h));
                    }
                    else currentChild.Arrange(new Rect(LocationOffset.X, LocationOffset.Y + virtualIndex * _h + _offsetCenterPoint, _panelWidth, _h));
                }
            }
        }

        /// <summary>
        /// A centered column that ignores LocationOffset, used when all children fit vertically.
        /// </summary>
        private void DoNonWrappingVerticalLayout()
        {
            double top = _centerPoint - this.InternalChildren.Count * _h * 0.5;

            for (int index = 0; index < InternalChildren.Count; index++)
            {
                UIElement currentChild = InternalChildren[index];
                if (currentChild != null)
                {
                    currentChild.Arrange(new Rect(0, top + index * _h, _panelWidth, _h));
                }
            }
        }
    }
}
