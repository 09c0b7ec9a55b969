/*
 * Turns taps on twelve step areas, rdb5 to rdb60, into a cumulative choice of 5 to 60 minutes. The
 * constructor attaches one PreviewMouseLeftButtonDown handler to each step. A handler for step N
 * does three things in order: it checks chb5 through chbN and unchecks every higher box, it begins
 * Storyboard1 through Storyboard N/5 on Button, and it raises the static OnMyRcpTimeValue event
 * with N as text. The handlers share no fields. The check boxes hold the only selection state, and
 * each tap rewrites all twelve, so the result never depends on the previous choice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CookingCenter.SharedControls
{
    public partial class Slider : UserControl
    {
        /// <summary>
        /// Subscribers receive the chosen minutes as a decimal string, one of "5", "10" and so on
        /// up to "60". A subscriber that needs a number must parse it.
        /// </summary>
        public delegate void MyRcpTimeValue(string time);
        /// <summary>
        /// Because the event is static, every Slider instance raises it to the same subscriber
        /// list, and a subscriber cannot tell which instance fired. Each subscriber stays
        /// referenced by this event until it removes its handler. When there are no subscribers,
        /// the handlers skip the call, so the control still works on its own.
        /// </summary>
        public static event MyRcpTimeValue OnMyRcpTimeValue;
        /// <summary>
        /// The XAML sets no IsChecked, so until the first tap all twelve boxes are unchecked and no
        /// time has been reported. None of the handlers can bring the control back to that empty
        /// state.
        /// </summary>
        public Slider()
        {
            // This must run first. The rdb and chb fields used below are assigned by
            // InitializeComponent, and using them earlier would throw a NullReferenceException.
            InitializeComponent();
            // The handlers never set e.Handled, so after a step's handler runs, the press keeps
            // its normal routing to the enclosing Button and any other listeners.
            rdb5.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb5_PreviewMouseLeftButtonDown);
            // Each step area gets its own handler, and that handler hard-codes the step's minutes,
            // how many boxes to check and how many storyboards to begin.
            rdb10.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb10_PreviewMouseLeftButtonDown);
            rdb15.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb15_PreviewMouseLeftButtonDown);
            rdb20.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb20_PreviewMouseLeftButtonDown);
            rdb25.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb25_PreviewMouseLeftButtonDown);
            rdb30.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb30_PreviewMouseLeftButtonDown);
            rdb35.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb35_PreviewMouseLeftButtonDown);
            rdb40.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb40_PreviewMouseLeftButtonDown);
            rdb45.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb45_PreviewMouseLeftButtonDown);
            rdb50.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb50_PreviewMouseLeftButtonDown);
            rdb55.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb55_PreviewMouseLeftButtonDown);
            // Adding a step would take a new Grid, a new CheckBox, a new storyboard key, a new
            // handler and a line here. It would also mean editing every existing handler so that
            // each one clears the new box.
            rdb60.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(rdb60_PreviewMouseLeftButtonDown);
            
        }

        /// <summary>
        /// This is the top step. All twelve boxes end up checked and all twelve storyboards are
        /// begun, so a 60-minute tap is the only one that starts Storyboard12.
        /// </summary>
        void rdb60_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Check states are written before any storyboard begins and before the event is
            // raised, so a subscriber that reads the boxes sees the new choice.
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked =true;
            chb35.IsChecked = true;
            chb40.IsChecked = true;
            chb45.IsChecked = true;
            chb50.IsChecked = true;
            chb55.IsChecked = true;
            chb60.IsChecked = true;
            // FindResource searches from this control outward and throws ResourceNotFoundException
            // if the key is absent. Clone gives this tap its own copy, so the shared resource
            // instance is not begun or modified.
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            // isControllable is true, and target names inside the storyboard are resolved in the
            // name scope of Button. Beginning again on the same targets replaces animations that
            // are still running on the same properties, so tapping a step twice restarts them
            // instead of layering them.
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            // All storyboards for a tap are started within this one call. Any stagger between them
            // has to come from timing set inside the storyboards themselves.
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            Storyboard resourceStoryboard5 = ((Storyboard)(this.FindResource("Storyboard6"))).Clone();
            resourceStoryboard5.Begin(this.Button, true);
            Storyboard resourceStoryboard6 = ((Storyboard)(this.FindResource("Storyboard7"))).Clone();
            resourceStoryboard6.Begin(this.Button, true);
            Storyboard resourceStoryboard7 = ((Storyboard)(this.FindResource("Storyboard8"))).Clone();
            resourceStoryboard7.Begin(this.Button, true);
            Storyboard resourceStoryboard8 = ((Storyboard)(this.FindResource("Storyboard9"))).Clone();
            resourceStoryboard8.Begin(this.Button, true);
            Storyboard resourceStoryboard9 = ((Storyboard)(this.FindResource("Storyboard10"))).Clone();
            resourceStoryboard9.Begin(this.Button, true);
            Storyboard resourceStoryboard10 = ((Storyboard)(this.FindResource("Storyboard11"))).Clone();
            resourceStoryboard10.Begin(this.Button, true);
            Storyboard resourceStoryboard11 = ((Storyboard)(this.FindResource("Storyboard12"))).Clone();
            resourceStoryboard11.Begin(this.Button, true);
            // The event is raised last, after the boxes and the animations are set. Without the
            // null check, a tap with no subscribers would throw a NullReferenceException.
            if (OnMyRcpTimeValue != null)
            {
                // The value is the tapped step itself. It is not derived from the boxes.
                OnMyRcpTimeValue("60");
            }
        }

        /// <summary>
        /// This handler follows the same pattern one step lower: chb60 is the only box cleared, and
        /// Storyboard12 is not begun.
        /// </summary>
        void rdb55_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked = true;
            chb35.IsChecked = true;
            chb40.IsChecked = true;
            chb45.IsChecked = true;
            chb50.IsChecked = true;
            chb55.IsChecked = true;
            // Clearing the boxes above the tapped step is what lets a tap lower the choice. For
            // example, moving from 60 to 55 unchecks chb60 here while chb5 to chb55 stay checked.
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            Storyboard resourceStoryboard5 = ((Storyboard)(this.FindResource("Storyboard6"))).Clone();
            resourceStoryboard5.Begin(this.Button, true);
            Storyboard resourceStoryboard6 = ((Storyboard)(this.FindResource("Storyboard7"))).Clone();
            resourceStoryboard6.Begin(this.Button, true);
            Storyboard resourceStoryboard7 = ((Storyboard)(this.FindResource("Storyboard8"))).Clone();
            resourceStoryboard7.Begin(this.Button, true);
            Storyboard resourceStoryboard8 = ((Storyboard)(this.FindResource("Storyboard9"))).Clone();
            resourceStoryboard8.Begin(this.Button, true);
            Storyboard resourceStoryboard9 = ((Storyboard)(this.FindResource("Storyboard10"))).Clone();
            resourceStoryboard9.Begin(this.Button, true);
            // Storyboard11 is the last one begun for this step, because 55 / 5 = 11.
            Storyboard resourceStoryboard10 = ((Storyboard)(this.FindResource("Storyboard11"))).Clone();
            resourceStoryboard10.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("55");
            }
        }

        /// <summary>
        /// For 50 minutes, ten boxes are checked, chb55 and chb60 are cleared, and Storyboard1
        /// through Storyboard10 are begun.
        /// </summary>
        void rdb50_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked = true;
            chb35.IsChecked = true;
            chb40.IsChecked = true;
            chb45.IsChecked = true;
            chb50.IsChecked = true;
            // No handler stops a storyboard. A lower tap begins only the lower-numbered
            // storyboards and leaves any higher ones begun by an earlier tap as they are.
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            Storyboard resourceStoryboard5 = ((Storyboard)(this.FindResource("Storyboard6"))).Clone();
            resourceStoryboard5.Begin(this.Button, true);
            Storyboard resourceStoryboard6 = ((Storyboard)(this.FindResource("Storyboard7"))).Clone();
            resourceStoryboard6.Begin(this.Button, true);
            Storyboard resourceStoryboard7 = ((Storyboard)(this.FindResource("Storyboard8"))).Clone();
            resourceStoryboard7.Begin(this.Button, true);
            Storyboard resourceStoryboard8 = ((Storyboard)(this.FindResource("Storyboard9"))).Clone();
            resourceStoryboard8.Begin(this.Button, true);
            Storyboard resourceStoryboard9 = ((Storyboard)(this.FindResource("Storyboard10"))).Clone();
            resourceStoryboard9.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("50");
            }
        }

        /// <summary>
        /// For 45 minutes, nine boxes are checked, the three from chb50 upward are cleared, and
        /// Storyboard1 through Storyboard9 are begun.
        /// </summary>
        void rdb45_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked = true;
            chb35.IsChecked = true;
            chb40.IsChecked = true;
            chb45.IsChecked = true;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            Storyboard resourceStoryboard5 = ((Storyboard)(this.FindResource("Storyboard6"))).Clone();
            resourceStoryboard5.Begin(this.Button, true);
            Storyboard resourceStoryboard6 = ((Storyboard)(this.FindResource("Storyboard7"))).Clone();
            resourceStoryboard6.Begin(this.Button, true);
            Storyboard resourceStoryboard7 = ((Storyboard)(this.FindResource("Storyboard8"))).Clone();
            resourceStoryboard7.Begin(this.Button, true);
            Storyboard resourceStoryboard8 = ((Storyboard)(this.FindResource("Storyboard9"))).Clone();
            resourceStoryboard8.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("45");
            }
        }

        /// <summary>
        /// For 40 minutes, chb5 through chb40 are checked, chb45 through chb60 are cleared, and
        /// Storyboard1 through Storyboard8 are begun before "40" is sent.
        /// </summary>
        void rdb40_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked = true;
            chb35.IsChecked = true;
            chb40.IsChecked = true;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            Storyboard resourceStoryboard5 = ((Storyboard)(this.FindResource("Storyboard6"))).Clone();
            resourceStoryboard5.Begin(this.Button, true);
            Storyboard resourceStoryboard6 = ((Storyboard)(this.FindResource("Storyboard7"))).Clone();
            resourceStoryboard6.Begin(this.Button, true);
            Storyboard resourceStoryboard7 = ((Storyboard)(this.FindResource("Storyboard8"))).Clone();
            resourceStoryboard7.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("40");
            }
        }

        /// <summary>
        /// As a worked case, 35 / 5 = 7. So seven boxes, chb5 through chb35, are checked, the other
        /// 12 - 7 = 5 are cleared, and Storyboard1 through Storyboard7 are begun before "35" is
        /// sent.
        /// </summary>
        void rdb35_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked = true;
            chb35.IsChecked = true;
            // The first cleared box is always the one right after the tapped step, here chb40.
            // This boundary is the only thing that differs between neighbouring handlers'
            // check-box blocks.
            chb40.IsChecked = false;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            Storyboard resourceStoryboard5 = ((Storyboard)(this.FindResource("Storyboard6"))).Clone();
            resourceStoryboard5.Begin(this.Button, true);
            Storyboard resourceStoryboard6 = ((Storyboard)(this.FindResource("Storyboard7"))).Clone();
            resourceStoryboard6.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("35");
            }
        }

        /// <summary>
        /// For 30 minutes, the middle of the range, six boxes are checked, six are cleared, and
        /// Storyboard1 through Storyboard6 are begun.
        /// </summary>
        void rdb30_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked = true;
            chb35.IsChecked = false;
            chb40.IsChecked = false;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            Storyboard resourceStoryboard5 = ((Storyboard)(this.FindResource("Storyboard6"))).Clone();
            resourceStoryboard5.Begin(this.Button, true);
            // Subscribers receive "30" only after the six storyboards have been begun.
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("30");
            }
        }

        /// <summary>
        /// For 25 minutes, chb5 through chb25 are checked, the seven boxes from chb30 upward are
        /// cleared, and Storyboard1 through Storyboard5 are begun.
        /// </summary>
        void rdb25_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = true;
            chb30.IsChecked = false;
            chb35.IsChecked = false;
            chb40.IsChecked = false;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            Storyboard resourceStoryboard4 = ((Storyboard)(this.FindResource("Storyboard5"))).Clone();
            resourceStoryboard4.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("25");
            }
        }

        /// <summary>
        /// For 20 minutes, four boxes are checked, the eight from chb25 upward are cleared, and
        /// Storyboard1 through Storyboard4 are begun.
        /// </summary>
        void rdb20_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = true;
            chb25.IsChecked = false;
            chb30.IsChecked = false;
            chb35.IsChecked = false;
            chb40.IsChecked = false;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            Storyboard resourceStoryboard3 = ((Storyboard)(this.FindResource("Storyboard4"))).Clone();
            resourceStoryboard3.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("20");
            }
        }

        /// <summary>
        /// For 15 minutes, only chb5, chb10 and chb15 stay checked, and only Storyboard1 through
        /// Storyboard3 are begun.
        /// </summary>
        void rdb15_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb15.IsChecked = true;
            chb20.IsChecked = false;
            chb25.IsChecked = false;
            chb30.IsChecked = false;
            chb35.IsChecked = false;
            chb40.IsChecked = false;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            Storyboard resourceStoryboard2 = ((Storyboard)(this.FindResource("Storyboard3"))).Clone();
            resourceStoryboard2.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("15");
            }
        }

        /// <summary>
        /// For 10 minutes, chb5 and chb10 stay checked, every box from chb15 upward is cleared, and
        /// only Storyboard1 and Storyboard2 are begun.
        /// </summary>
        void rdb10_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = true;
            chb5.IsChecked = true;
            chb15.IsChecked = false;
            chb20.IsChecked = false;
            chb25.IsChecked = false;
            chb30.IsChecked = false;
            chb35.IsChecked = false;
            chb40.IsChecked = false;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            chb5.IsChecked = true;
            Storyboard resourceStoryboard1 = ((Storyboard)(this.FindResource("Storyboard2"))).Clone();
            resourceStoryboard1.Begin(this.Button, true);
            // The event is still raised when the tapped step equals the current choice, so
            // subscribers may receive the same value twice in a row.
            if (OnMyRcpTimeValue != null)
            {
                OnMyRcpTimeValue("10");
            }
        }

        /// <summary>
        /// This is the lowest step. Every handler, this one included, sets chb5 to true, so once
        /// any step has been tapped at least one box always stays checked.
        /// </summary>
        void rdb5_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chb5.IsChecked = true;
            chb10.IsChecked = false;
            chb15.IsChecked = false;
            chb20.IsChecked = false;
            chb25.IsChecked = false;
            chb30.IsChecked = false;
            chb35.IsChecked = false;
            chb40.IsChecked = false;
            chb45.IsChecked = false;
            chb50.IsChecked = false;
            chb55.IsChecked = false;
            chb60.IsChecked = false;
            // Only Storyboard1 runs for 5 minutes. It is the one storyboard that every step
            // begins.
            Storyboard resourceStoryboard = ((Storyboard)(this.FindResource("Storyboard1"))).Clone();
            resourceStoryboard.Begin(this.Button, true);
            if (OnMyRcpTimeValue != null)
            {
                // "5" is the smallest value any handler reports, and "60" is the largest.
                OnMyRcpTimeValue("5");
            }
        }
    }
}
