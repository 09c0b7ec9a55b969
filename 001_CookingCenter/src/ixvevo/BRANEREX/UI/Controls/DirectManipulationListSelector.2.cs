/*
 * Extends ListBox with timer-driven inertial scrolling. Each timer tick applies friction to the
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
using System.Timers;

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
    public partial class DirectManipulationListSelector : ListBox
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

        #region Constructors

        /// <summary>
        /// The timer ticks every INERTIAINTERVALMS milliseconds. OnInertiaTimerTick uses the same
        /// constant, converted to seconds, for its motion step.
        /// </summary>
        public DirectManipulationListSelector() : base()
        {
            ResetVisual();

            _inertiaTimer.Interval = new TimeSpan(0, 0, 0, 0, INERTIAINTERVALMS);
            _inertiaTimer.Tick += new EventHandler(OnInertiaTimerTick);

            AddRoutedHandlers();
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Builds all the routed handlers used for processing input events
        /// </summary>
        private void AddRoutedHandlers()
        {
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

            // The vertical branch takes Math.Abs of the remainder, so a negative key maps to a
            // valid index; the horizontal branch applies the raw remainder.
            if(Type == Orientation.Horizontal)
            {
                for (int i = LowerBound; i < UpperBound; i++)
                {
                    tempSet.Add(i, Items[i % Items.Count]);
                }
            }
            else
            {
                for (int i = LowerBound; i < UpperBound; i++)
                {
                    tempSet.Add(i, Items[Math.Abs(i % Items.Count)]);
                }
            }

            return tempSet;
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
