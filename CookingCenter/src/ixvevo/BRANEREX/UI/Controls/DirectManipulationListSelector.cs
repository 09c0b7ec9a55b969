/*
 * Turns an items control into a list where a tap selects an item and a drag does not. A
 * left-button press records which data item is under the pointer and starts a per-frame check of
 * pointer movement. The release selects that item only if the pointer never moved past
 * MovementThreshold. The mouse wheel steps the selection up or down, optionally wrapping at the
 * ends. Every path ends by setting SelectedIndex, whose change callback marks the matching
 * ListBoxItem container, updates SelectedItem and raises SelectionChanged with the input kind
 * stored just before.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ixvevo.BRANEREX.UI.Controls
{
   public partial class DirectManipulationListSelector : ItemsControl
   {
      public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
      public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);
      public delegate void ItemReSelectedEventHandler(object sender, ItemReSelectedEventArgs e);

      /// <summary>
      /// When true, stepping past either end with the wheel jumps to the other end; when false the
      /// selection stays at that end.
      /// </summary>
      public static readonly DependencyProperty SelectedIndexChangeWrapsProperty = DependencyProperty.Register("SelectedIndexChangeWraps", typeof(bool), typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata(false));
      /// <summary>
      /// Distance the pointer may travel on each axis between press and release and still count as
      /// a tap, in Mouse.GetPosition units; the default is 2.
      /// </summary>
      public static readonly DependencyProperty MovementThresholdProperty = DependencyProperty.Register("MovementThreshold", typeof(double), typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata(2d));
      public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(DirectManipulationListSelector));
      /// <summary>
      /// -1 means nothing is selected; every change runs OnSelectedIndexChanged, which syncs the
      /// containers and raises SelectionChanged.
      /// </summary>
      public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DirectManipulationListSelector), new FrameworkPropertyMetadata(-1, OnSelectedIndexChanged));
      public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(DirectManipulationListSelector));
      public static readonly RoutedEvent ItemSelectedEvent = EventManager.RegisterRoutedEvent("ItemSelected", RoutingStrategy.Bubble, typeof(ItemSelectedEventHandler), typeof(DirectManipulationListSelector));
      public static readonly RoutedEvent ItemReSelectedEvent = EventManager.RegisterRoutedEvent("ItemReSelected", RoutingStrategy.Bubble, typeof(ItemReSelectedEventHandler), typeof(DirectManipulationListSelector));

      public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(System.Windows.Controls.SelectionMode), typeof(DirectManipulationListSelector));

      /// <summary>
      /// Pointer position at press, relative to this control, which each rendered frame compares
      /// against.
      /// </summary>
      private Point _startPosition;
      /// <summary>
      /// Set once the pointer passes the threshold during a press; it stays set until the next
      /// press or ReleaseTargetRendering.
      /// </summary>
      private bool _moved;
      /// <summary>
      /// Data item resolved under the pointer at press, or null when none could be found, in which
      /// case the release selects nothing.
      /// </summary>
      private object _potentialSelectedItem;
      /// <summary>
      /// Input kind recorded just before SelectedIndex changes so the change callback can report
      /// it; it is reset to Undefined once reported.
      /// </summary>
      private UserInputType _userInputType;
      /// <summary>
      /// One delegate instance, so the handler attached on press is the same one detached on
      /// release.
      /// </summary>
      private EventHandler CompositionTarget_RenderingHandler = null;
      private bool isContentRenderBound;

      public DirectManipulationListSelector()
      {
         this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DirectManipulationListSelector_MouseLeftButtonDown);
         this.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DirectManipulationListSelector_MouseLeftButtonUp);
         this.MouseWheel += new MouseWheelEventHandler(DirectManipulationListSelector_MouseWheel);

         CompositionTarget_RenderingHandler = new EventHandler(this.CompositionTarget_Rendering);

         // Reapplies the current index once loaded, because SetSelectedIndex() skips containers
         // that have not been generated yet.
         this.Loaded += new RoutedEventHandler(DirectManipulationListSelector_Loaded);

         // The timer ticks every INERTIAINTERVALMS milliseconds. OnInertiaTimerTick uses the same
         // constant, converted to seconds, for its motion step.
         ResetVisual();

         _inertiaTimer.Interval = new TimeSpan(0, 0, 0, 0, INERTIAINTERVALMS);
         _inertiaTimer.Tick += new EventHandler(OnInertiaTimerTick);

         AddRoutedHandlers();
      }

      void DirectManipulationListSelector_Loaded(object sender, RoutedEventArgs e)
      {
         this.SetSelectedIndex();
      }

      /// <summary>
      /// A positive Delta moves toward index 0 and a negative one toward the last item; a zero
      /// Delta does nothing. At an end, or with nothing selected on wheel up, the end branch
      /// applies. Example with 5 items: at index 0 wheel up gives 4 when wrapping and 0 otherwise;
      /// at index 4 wheel down gives 0 or 4.
      /// </summary>
      void DirectManipulationListSelector_MouseWheel(object sender, MouseWheelEventArgs e)
      {
         if ((e.Delta > 0) && (this.SelectedIndex > 0))
         {
            SelectedIndexAdd(-1, UserInputType.MouseWheel);
         }
         else if (e.Delta > 0)
         {
            if (SelectedIndexChangeWraps)
            {
               SetSelectedIndex(Items.Count - 1, UserInputType.MouseWheel);
            }
            else
            {
               SetSelectedIndex(0, UserInputType.MouseWheel);
            }
         }
         else if ((e.Delta < 0) && (this.SelectedIndex < this.Items.Count - 1))
         {
            SelectedIndexAdd(1, UserInputType.MouseWheel);
         }
         else if (e.Delta < 0)
         {
            if (SelectedIndexChangeWraps)
            {
               SetSelectedIndex(0, UserInputType.MouseWheel);
            }
            else
            {
               SetSelectedIndex(Items.Count - 1, UserInputType.MouseWheel);
            }
         }
      }

      /// <summary>
      /// The input kind is stored before the index changes because the property callback reads it
      /// synchronously while the new value is applied.
      /// </summary>
      private void SelectedIndexAdd(int delta, UserInputType userInputType)
      {
         _userInputType = userInputType;
         this.SelectedIndex += delta;
      }

      /// <summary>
      /// If value equals the current index no change callback runs, so no SelectionChanged is
      /// raised and the stored kind waits for the next real change.
      /// </summary>
      private void SetSelectedIndex(int value, UserInputType userInputType)
      {
         _userInputType = userInputType;
         this.SelectedIndex = value;
      }

      /// <summary>
      /// Finds the data item under the pointer in this order: the source itself when it is a
      /// ListBoxItem, then the container generated for the source, then the templated parent of the
      /// original source as a ContentPresenter or ListBoxItem, taking its Content.
      /// </summary>
      void DirectManipulationListSelector_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         if (this.IsItemItsOwnContainerOverride(e.Source))
         {
            // A container generated for a plain data item maps back to that item; a ListBoxItem
            // that the item list holds directly is its own item.
            object item = ItemContainerGenerator.ItemFromContainer((DependencyObject)e.Source);
            _potentialSelectedItem = (item == DependencyProperty.UnsetValue) ? e.Source : item;
         }
         else
         {
            object tempObj = ItemContainerGenerator.ContainerFromItem(e.Source);
            // Exact type test, so a subclass of ListBoxItem falls through to the next lookup.
            if (tempObj != null && tempObj.GetType() == typeof(ListBoxItem))
            {
               _potentialSelectedItem = ((ListBoxItem)tempObj).Content;
            }
            else
            {
               tempObj = ((FrameworkElement)e.OriginalSource).TemplatedParent;
               if (tempObj != null && tempObj.GetType() == typeof(ContentPresenter))
               {
                  _potentialSelectedItem = ((ContentPresenter)tempObj).Content;
               }
               else if (tempObj != null && tempObj.GetType() == typeof(ListBoxItem))
               {
                  _potentialSelectedItem = ((ListBoxItem)tempObj).Content;
               }
               else
               {
                  _potentialSelectedItem = null;
               }
            }
         }

         // Starts drag detection; movement is then sampled once per rendered frame until release.
         // Taken off first, so a press whose release was never heard doesn't add a second one.
         _startPosition = Mouse.GetPosition(this);
         _moved = false;

         CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
         CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
      }

      /// <summary>
      /// A release counts as a tap only if no frame saw movement beyond the threshold. Events go
      /// out in this order: ItemReSelected when the tapped index is already selected, then
      /// ItemSelected, then SelectionChanged if the index actually changed.
      /// </summary>
      void DirectManipulationListSelector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         if (!_moved && _potentialSelectedItem != null)
         {
            // -1 means the item is no longer in the list, and then nothing is raised.
            int newIndex = Items.IndexOf(_potentialSelectedItem);
            if (newIndex >= 0)
            {
               if (SelectedIndex == newIndex)
               {
                  //RE-SELECTED
                  ItemReSelectedEventArgs reselectChanged = new ItemReSelectedEventArgs(ItemReSelectedEvent, _potentialSelectedItem);
                  reselectChanged.Source = this;
                  RaiseEvent(reselectChanged);
               }

               ItemSelectedEventArgs changedItem = new ItemSelectedEventArgs(ItemSelectedEvent, _potentialSelectedItem);
               changedItem.Source = this;
               RaiseEvent(changedItem);

               SetSelectedIndex(newIndex, UserInputType.MouseLeftButtonUp);
            }
         }

         // Detaches on every release, tap or drag, so the per-frame check stops.
         CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
         isContentRenderBound = false;
      }

      /// <summary>
      /// Every generated container is a ListBoxItem, which SetSelectedIndex() relies on for its
      /// cast and for IsSelected.
      /// </summary>
      protected override DependencyObject GetContainerForItemOverride()
      {
         return new ListBoxItem();
      }

      protected override bool IsItemItsOwnContainerOverride(object item)
      {
         return item is ListBoxItem;
      }

      /// <summary>
      /// Compares each axis separately against MovementThreshold. Example: start (10,10) and now
      /// (13,11) give a vector of (-3,-1); 3 &gt; 2, so the press becomes a drag.
      /// </summary>
      private void CompositionTarget_Rendering(object sender, EventArgs e)
      {
         // A release outside the list never reaches it, so the handler takes itself off once the
         // button is up.
         if (Mouse.LeftButton == MouseButtonState.Released)
         {
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
            return;
         }

         Point currentPosition = Mouse.GetPosition(this);
         Vector moveVector = _startPosition - currentPosition;

         if (Math.Abs(moveVector.X) > MovementThreshold || Math.Abs(moveVector.Y) > MovementThreshold)
         {
            _moved = true;
         }
      }

      /// <summary>
      /// Linear scan using the object == operator, that is reference equality, returning the first
      /// match or -1.
      /// </summary>
      public int IndexOf(object Item)
      {
         int i = 0;
         bool found = false;

         while (!found && i < this.Items.Count)
         {
            if (this.Items[i] == Item)
            {
               return i;
            }
            i++;
         }

         return -1;
      }

      /// <summary>
      /// Walks the generated containers. The one at SelectedIndex becomes selected, sets
      /// SelectedItem and raises SelectionChanged with the recorded input kind, and any other
      /// selected container is cleared. Indexes without a generated container are skipped, so an
      /// index that is out of range or not yet generated updates nothing and raises nothing.
      /// </summary>
      private void SetSelectedIndex()
      {
         for (int i = 0; i < Items.Count; i++)
         {
            ListBoxItem lbi = ((ListBoxItem)ItemContainerGenerator.ContainerFromIndex(i));
            if (lbi != null)
            {
               if (i == SelectedIndex)
               {
                  SelectedItem = lbi.Content;
                  lbi.IsSelected = true;

                  UserInputType inputType = _userInputType;
                  // Cleared before raising, so if a handler sets SelectedIndex directly that
                  // change is reported as Undefined.
                  _userInputType = UserInputType.Undefined;
                  RaiseSelectionChangedEvent(inputType);
               }
               else if (lbi.IsSelected)
               {
                  lbi.IsSelected = false;
               }
            }
         }
      }

      public bool SelectedIndexChangeWraps
      {
         get { return (bool)GetValue(SelectedIndexChangeWrapsProperty); }
         set { SetValue(SelectedIndexChangeWrapsProperty, value); }
      }

      public double MovementThreshold
      {
         get { return (double)GetValue(MovementThresholdProperty); }
         set { SetValue(MovementThresholdProperty, value); }
      }

      public object SelectedItem
      {
         get { return GetValue(SelectedItemProperty); }
         set { SetValue(SelectedItemProperty, value); }
      }

      public int SelectedIndex
      {
         get { return (int)GetValue(SelectedIndexProperty); }
         set { SetValue(SelectedIndexProperty, value); }
      }

      /// <summary>
      /// Runs synchronously inside the SelectedIndex setter, so SelectionChanged is raised before
      /// the setter returns.
      /// </summary>
      private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         DirectManipulationListSelector ctl = d as DirectManipulationListSelector;
         ctl.SetSelectedIndex();
      }

      public event SelectionChangedEventHandler SelectionChanged
      {
         add { AddHandler(SelectionChangedEvent, value); }
         remove { RemoveHandler(SelectionChangedEvent, value); }
      }

      public event ItemSelectedEventHandler ItemSelected
      {
         add { AddHandler(ItemSelectedEvent, value); }
         remove { RemoveHandler(ItemSelectedEvent, value); }
      }

      public event ItemReSelectedEventHandler ItemReSelected
      {
         add { AddHandler(ItemReSelectedEvent, value); }
         remove { RemoveHandler(ItemReSelectedEvent, value); }
      }

      private void RaiseSelectionChangedEvent(UserInputType inputType)
      {
         SelectionChangedEventArgs eventArgs = new SelectionChangedEventArgs(SelectionChangedEvent, SelectedItem, inputType);
         eventArgs.Source = this;
         RaiseEvent(eventArgs);
      }

      /// <summary>
      /// Forwards to the template part named ItemHolder; does nothing when the template lacks it or
      /// it is not an IDirectManipulationPanel.
      /// </summary>
      public void ScrollToTop()
      {
         IDirectManipulationPanel dmp = GetTemplateChild("ItemHolder") as IDirectManipulationPanel;
         if (dmp == null) return;
         dmp.ScrollToTop();
      }

      public void ScrollToBottom()
      {
         IDirectManipulationPanel dmp = GetTemplateChild("ItemHolder") as IDirectManipulationPanel;
         if (dmp == null) return;
         dmp.ScrollToBottom();
      }

      /// <summary>
      /// Needs ItemHolder to be a DirectManipulationStackPanel itself, not just the interface;
      /// otherwise it does nothing.
      /// </summary>
      public void ScrollToPosition(double Height)
      {
         DirectManipulationStackPanel dmp = GetTemplateChild("ItemHolder") as DirectManipulationStackPanel;
         if (dmp == null) return;
         dmp.ScrollToPosition(Height);
      }

      public System.Windows.Controls.SelectionMode SelectionMode
      {
         get
         {
            return (System.Windows.Controls.SelectionMode)GetValue(SelectionModeProperty);
         }
         set
         {
            SetValue(SelectionModeProperty, value);
         }
      }
      /// <summary>
      /// Stops per-frame tracking and clears the drag flag, so if this is called during a press the
      /// following release is treated as a tap.
      /// </summary>
      public void ReleaseTargetRendering()
      {
         CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
         isContentRenderBound = false;
         _moved = false;
      }
   }
}
