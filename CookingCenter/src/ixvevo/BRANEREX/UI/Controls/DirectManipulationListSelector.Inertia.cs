/*
 * Adds timer-driven inertial scrolling to the list. Each timer tick applies friction to the
 * velocity and moves the scroll offsets. When inertia ends or the list is empty, it snaps to an
 * item, prunes the removed-item list, raises a selection change and ends the drag. For endless
 * scrolling, a window of integer keys is mapped onto Items with modulo arithmetic, so keys past
 * the end wrap around to the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace ixvevo.BRANEREX.UI.Controls 
{
    /// <summary>
    /// Represents a list that supports direct manipulation including Mouse, Touch 
    /// </summary>
    /// <remarks>
    /// A highly-optimized direct manipulatable list that uses VisualBrushes to avoid
    /// overhead from virtualized containers. This list is by no means fully functional and 
    /// will need alot of work and support for scenarios where this might get reused by other customers
    /// 
    /// </remarks>
    public partial class DirectManipulationListSelector
    {
        #region fields

        private DependencyObject _container;
        public ContentPresenter l_TempContent = new ContentPresenter();

        //flags        
        private bool _isDragTransition = false;

        /// <summary>
        /// Returns the control to its idle state by clearing both flags and cancelling any running
        /// inertia. The constructor calls it before the timer is set up.
        /// </summary>
        private void ResetVisual()
        {
            _isDragTransition = false;
            _isInertialScroll = false;
            _inertiaProperties.CancelInertia();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Builds all the routed handlers used for processing input events
        /// </summary>
        private void AddRoutedHandlers()
        {
            // Preview handlers see the press before the ItemHolder panel does; the panel makes the
            // content follow the pointer and springs it back past an edge, and the timer glides it
            // on after the release.
            this.PreviewMouseLeftButtonDown += delegate(object sender, MouseButtonEventArgs e)
            {
                StopVelocityTimer();
                _isDragTransition = true;
                StartingHorizOffset = ScrollHorizOffsetPos;
                StartingVertOffset = ScrollVertOffsetPos;
                _lastDragPoint = e.GetPosition(this);
                _lastDragTime = e.Timestamp;
            };
            this.PreviewMouseMove += delegate(object sender, MouseEventArgs e)
            {
                if (_isDragTransition && e.LeftButton == MouseButtonState.Pressed && e.Timestamp > _lastDragTime)
                {
                    Point point = e.GetPosition(this);
                    _inertiaProperties.LastVelocity = _inertiaProperties.Velocity;
                    _inertiaProperties.Velocity = (point - _lastDragPoint) * (1000.0 / (e.Timestamp - _lastDragTime));
                    _lastDragPoint = point;
                    _lastDragTime = e.Timestamp;
                }
            };
            this.PreviewMouseLeftButtonUp += delegate(object sender, MouseButtonEventArgs e)
            {
                // A release that follows a recent, fast enough move starts the glide.
                if (_isDragTransition && e.Timestamp - _lastDragTime < 100 &&
                    _inertiaProperties.Velocity.Length > MINIMUMVELOCITY)
                {
                    _isInertialScroll = true;
                    _inertiaTimer.Start();
                }
                else
                {
                    DragEnded();
                }
            };
        }

        #endregion

        #region Timer management functions

        /// <summary>
        /// Stops the timer if it exists, then cancels inertia and clears the flag, so the next tick
        /// finds no inertial scroll.
        /// </summary>
        private void StopVelocityTimer()
        {
            if (null != _inertiaTimer)
            {
                _inertiaTimer.Stop();
            }

            _inertiaProperties.CancelInertia();
            _isInertialScroll = false;
        }

        /// <summary>
        /// Determines whether the current frame is eligible to animate with inertia
        /// </summary>
        private void OnInertiaTimerTick(object sender, EventArgs e)
        {
            //determine the next position
            //calculate the updated velocity

            // complete our current animation if we have animations
            if (_isAnimationPlaying)
            {
                // SkipToFill moves the running storyboard straight to its final values; the tick
                // then returns so that motion is not combined with an animation.
                _sb.SkipToFill(this);
                return;
            }

            // Inertia has ended, or there are no items to scroll, so the scroll is finished here.
            if (!_isInertialScroll || Items.Count == 0)
            {
                // stop timer & return
                StopVelocityTimer();
                // Direction.None settles on the nearest item rather than stepping further in
                // either direction.
                SnapToNextIndexInDirection(Direction.None);

                // Non-null entries are copied first because removing from a collection while a
                // foreach walks it throws; the second loop then removes them.
                List<object> itemsToRemove = new List<object>();

                foreach (object removed in _RemovedItems)
                {
                    if (removed != null)
                    {
                        itemsToRemove.Add(removed);
                    }
                }
                foreach (var item in itemsToRemove)
                {
                    _RemovedItems.Remove(item);
                }

                _isInertialScroll = false;

                // The selection change is raised only after scrolling has stopped, with
                // InertiaLowFriction as its input type.
                RaiseSelectionChangedEvent(UserInputType.InertiaLowFriction);

                DragEnded();
                return;
            }

            //calculate the delta based on frictional forces (F = -k*v)
            _inertiaProperties.FrictionalForceDeceleration(INERTIAINTERVALMS * .001);

            //if there is a big increase, cancel out
            if (Math.Abs(_inertiaProperties.Velocity.Y) > Math.Abs(_inertiaProperties.LastVelocity.Y) + 1)
            {
                // Entered when the vertical speed grows by more than 1 after friction. If the
                // offsets moved since the drag began, they snap back to where it started;
                // otherwise they snap to the selected item's vertical offset.
                if (StartingHorizOffset != Position.X || StartingVertOffset != Position.Y)
                {
                    SnapToPosition(StartingHorizOffset, StartingVertOffset);
                }
                else
                {
                    SnapToPosition(StartingHorizOffset, GetSelectedItemVerticalOffsetPos(false));
                }

                return;
            }

            //Perform the motion based on the previous velocity over the interval
            ScrollVertOffsetPos -= (_inertiaProperties.Velocity.Y * INERTIAINTERVALMS * .001);
            // Each offset decreases by velocity times the tick in seconds; for instance, a
            // velocity of 500 per second over a 20 ms tick moves it by 10.
            ScrollHorizOffsetPos -= (_inertiaProperties.Velocity.X * INERTIAINTERVALMS * .001);            

            // Friction has slowed the glide to a stop; the next tick settles it.
            if (_inertiaProperties.Velocity.Length < MINIMUMVELOCITY)
            {
                _isInertialScroll = false;
            }
        }

        #endregion

        #region Setup Infinite Scrolling

        /// <summary>
        /// Duplicates "item container" items
        /// </summary>
        private void SetupAdditionalVirtualizedContainers(double delta)
        {   
            // The cast truncates toward zero. For example, a delta of 250 with an item size of 100
            // gives index 2, and -250 gives -2.
            int index = (int)(delta / _itemSize);
            _virtualizationItems = GetVirtualizedSet(index);
        }

        /// <summary>
        /// Redefines the VirtualizedListInformation whenever called (when delta significantly changes)
        /// </summary>
        private Dictionary<int, object> GetVirtualizedSet(int index)
        {
            // Returns keys LowerBound up to UpperBound-1, each mapped to Items[key modulo Count].
            // Items must not be empty, because a modulo by zero throws DivideByZeroException.
            int LowerBound;
            int UpperBound;

            if (index >= 0)
            {
                // For example, with Count 5, index 2 and container plus buffer 4, the keys run 2
                // to 6 and map to items 2, 3, 4, 0, 1.
                LowerBound = Items.Count - index - 1;
                UpperBound = (Items.Count - index) + (_containerCount + _bufferCount);
            }
            else
            {
                // For example, index -3 with container plus buffer 4 gives keys 3 to 6, which map
                // to items 3, 4, 0, 1.
                LowerBound = -index;
                UpperBound = ((_containerCount + _bufferCount) - index);
            }

            Dictionary<int, object> tempSet = new Dictionary<int,object>();

            // A delta of a whole list length or more gives negative keys; both branches wrap them
            // round the ring, so with Count 5 the key -3 maps to item 2, as the key 2 does.
            if(Type == Orientation.Horizontal)
            {
                for (int i = LowerBound; i < UpperBound; i++)
                {
                    tempSet.Add(i, Items[((i % Items.Count) + Items.Count) % Items.Count]);
                }
            }
            else
            {
                for (int i = LowerBound; i < UpperBound; i++)
                {
                    tempSet.Add(i, Items[((i % Items.Count) + Items.Count) % Items.Count]);
                }
            }

            return tempSet;
        }

        #endregion

        #region Inertia and scroll position

        /// <summary>
        /// Timer interval in milliseconds, and the speed in units per second under which a glide
        /// ends.
        /// </summary>
        private const int INERTIAINTERVALMS = 20;
        private const double MINIMUMVELOCITY = 10;

        private bool _isInertialScroll;
        private InertiaProperties _inertiaProperties = new InertiaProperties();
        private DispatcherTimer _inertiaTimer = new DispatcherTimer();

        /// <summary>
        /// The snap animation; _isAnimationPlaying is set while it runs.
        /// </summary>
        private Storyboard _sb;
        private bool _isAnimationPlaying;

        /// <summary>
        /// Items removed from the list while it scrolled.
        /// </summary>
        private List<object> _RemovedItems = new List<object>();

        /// <summary>
        /// Pointer position and time of the last move during a press, from which the release
        /// velocity is taken.
        /// </summary>
        private Point _lastDragPoint;
        private int _lastDragTime;

        /// <summary>
        /// Length of one item along the scroll axis, the number of items that fit in view and the
        /// spare ones kept beside them, and the window of keys that endless scrolling maps onto
        /// Items.
        /// </summary>
        private double _itemSize;
        private int _containerCount;
        private int _bufferCount = 2;
        private Dictionary<int, object> _virtualizationItems;

        private enum Direction
        {
            None,
            Previous,
            Next
        }

        /// <summary>
        /// Velocity of the content in units per second, slowed by a friction proportional to it
        /// (F = -k*v).
        /// </summary>
        private class InertiaProperties
        {
            private const double FRICTION = 3;

            public Vector Velocity;
            public Vector LastVelocity;

            public void CancelInertia()
            {
                Velocity = LastVelocity = new Vector();
            }

            public void FrictionalForceDeceleration(double seconds)
            {
                LastVelocity = Velocity;
                Velocity -= Velocity * Math.Min(1, FRICTION * seconds);
            }
        }

        private DirectManipulationStackPanel ItemHolder
        {
            get { return GetTemplateChild("ItemHolder") as DirectManipulationStackPanel; }
        }

        /// <summary>
        /// The axis along which the items scroll: that of the ItemHolder panel.
        /// </summary>
        private Orientation Type
        {
            get
            {
                DirectManipulationStackPanel panel = ItemHolder;
                return (panel == null) ? Orientation.Vertical : panel.Orientation;
            }
        }

        /// <summary>
        /// How far the content is scrolled from its start, on each axis; 0 shows the first item.
        /// Only the panel's own axis moves.
        /// </summary>
        private double ScrollVertOffsetPos
        {
            get { return GetScrollOffset(Orientation.Vertical); }
            set { SetScrollOffset(Orientation.Vertical, value); }
        }

        private double ScrollHorizOffsetPos
        {
            get { return GetScrollOffset(Orientation.Horizontal); }
            set { SetScrollOffset(Orientation.Horizontal, value); }
        }

        private Point Position
        {
            get { return new Point(ScrollHorizOffsetPos, ScrollVertOffsetPos); }
        }

        private double StartingHorizOffset { get; set; }

        private double StartingVertOffset { get; set; }

        private double GetScrollOffset(Orientation axis)
        {
            DirectManipulationStackPanel panel = ItemHolder;
            return (panel == null || panel.Orientation != axis) ? 0 : -panel.LocationOffset;
        }

        /// <summary>
        /// Moves the panel's offset and its resting target together, kept between the start of the
        /// content and its end, so the panel's own easing has nothing left to do. Items differ in
        /// length, so the content's length is that of every generated container added up.
        /// </summary>
        private void SetScrollOffset(Orientation axis, double value)
        {
            DirectManipulationStackPanel panel = ItemHolder;
            if (panel == null || panel.Orientation != axis)
            {
                return;
            }
            double view = UpdateItemSize(panel);
            double content = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                UIElement item = ItemContainerGenerator.ContainerFromIndex(i) as UIElement;
                if (item != null)
                {
                    content += (axis == Orientation.Vertical) ? item.DesiredSize.Height : item.DesiredSize.Width;
                }
            }
            double max = Math.Max(0, content - view);
            panel.LocationOffset = panel.TargetOffset = -Normalize(Math.Min(max, value));
        }

        /// <summary>
        /// Measures one item and how many fit in view; returns the view's length along the axis.
        /// </summary>
        private double UpdateItemSize(DirectManipulationStackPanel panel)
        {
            FrameworkElement first = ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
            if (first != null)
            {
                _itemSize = (panel.Orientation == Orientation.Vertical) ? first.ActualHeight : first.ActualWidth;
            }
            double view = (panel.Orientation == Orientation.Vertical) ? ActualHeight : ActualWidth;
            _containerCount = (_itemSize > 0) ? (int)Math.Ceiling(view / _itemSize) : 0;
            return view;
        }

        /// <summary>
        /// The scroll offset that puts the selected item at the leading edge, or in the middle of
        /// the view when centered.
        /// </summary>
        private double GetSelectedItemVerticalOffsetPos(bool centered)
        {
            double offset = Math.Max(0, SelectedIndex) * _itemSize;
            if (centered)
            {
                offset -= (ActualHeight - _itemSize) / 2;
            }
            return Math.Max(0, offset);
        }

        /// <summary>
        /// Lines the content up with an item boundary: the nearest one, or the next one in the
        /// given direction.
        /// </summary>
        private void SnapToNextIndexInDirection(Direction direction)
        {
            if (_itemSize <= 0)
            {
                return;
            }
            double offset = (Type == Orientation.Vertical) ? ScrollVertOffsetPos : ScrollHorizOffsetPos;
            double index = offset / _itemSize;
            index = (direction == Direction.Next) ? Math.Ceiling(index) :
                    (direction == Direction.Previous) ? Math.Floor(index) : Math.Round(index);

            if (Type == Orientation.Vertical)
            {
                SnapToPosition(ScrollHorizOffsetPos, index * _itemSize);
            }
            else
            {
                SnapToPosition(index * _itemSize, ScrollVertOffsetPos);
            }
        }

        /// <summary>
        /// Glides the content to the given scroll offsets with a short animation of the panel's
        /// offset, then leaves the panel resting there.
        /// </summary>
        private void SnapToPosition(double horizOffset, double vertOffset)
        {
            DirectManipulationStackPanel panel = ItemHolder;
            if (panel == null)
            {
                return;
            }
            double from = panel.LocationOffset;
            SetScrollOffset(Orientation.Horizontal, horizOffset);
            SetScrollOffset(Orientation.Vertical, vertOffset);
            double to = panel.LocationOffset;
            if (from == to)
            {
                return;
            }

            DoubleAnimation animation = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(200)), FillBehavior.Stop);
            Storyboard.SetTarget(animation, panel);
            Storyboard.SetTargetProperty(animation, new PropertyPath(DirectManipulationStackPanel.LocationOffsetProperty));
            _sb = new Storyboard();
            _sb.Children.Add(animation);
            _sb.Completed += delegate { _isAnimationPlaying = false; };
            _isAnimationPlaying = true;
            _sb.Begin(this, true);
        }

        private void DragEnded()
        {
            _isDragTransition = false;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.OldItems != null && _isInertialScroll)
            {
                foreach (object removed in e.OldItems)
                {
                    _RemovedItems.Add(removed);
                }
            }
        }

        #endregion

        #region Optimization

        /// <summary>
        /// Ideal precision due to floating point errors
        /// </summary>
        private double Normalize(double value)
        {
            // Every value at or below Double.Epsilon, including all negatives, becomes 0; others
            // round to the nearest whole number, with halves going to even. For example, 3.6 gives
            // 4, 2.5 gives 2 and -2 gives 0.
            if (value <= Double.Epsilon)
            {
                return 0.0;
            }
            return Math.Round(value);
        }

        #endregion

    }
}
