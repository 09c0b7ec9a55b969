/*
 * A welcome control whose close button raises onCancel and passes the control itself, so the
 * subscriber knows which element to dismiss. The button's click handler is attached on Loaded and
 * detached on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace CookingCenter.ManageRecipeControls
{
    /// <summary>
    /// Interaction logic for WelcomeScreen.xaml
    /// </summary>
    public partial class WelcomeScreen : UserControl
    {
        // Delegate signature to specify the Action for btnCloseWelcomeScreen
        public delegate void cancel(UIElement Source);

        // Define the cancel event
        public event cancel onCancel;


        public WelcomeScreen()
        {
            InitializeComponent();
            // Subscribing on Loaded and removing on Unloaded keeps exactly one click handler, even
            // if the control is added to and taken out of the visual tree several times.
            this.Loaded += new RoutedEventHandler(WelcomeScreen_Loaded);
            this.Unloaded += new RoutedEventHandler(WelcomeScreen_Unloaded);
        }

        /// <summary>
        /// Un-register for the btnCloseWelcomeScreen_Click event
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="e">RoutedEventArgs</param>

        void WelcomeScreen_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a newly created delegate works because delegates for the same method and
            // target compare equal.
            this.btnCloseWelcomeScreen.Click -= new RoutedEventHandler(btnCloseWelcomeScreen_Click);
        }

        /// <summary>
        /// Register the btnCloseWelcomeScreen_Click with the allocated event 
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="e">RoutedEventArgs</param>
        void WelcomeScreen_Loaded(object sender, RoutedEventArgs e)
        {
            btnCloseWelcomeScreen.Click += new RoutedEventHandler(btnCloseWelcomeScreen_Click);
        }

        /// <summary>
        /// Handler for the btnCloseWelcomeScreen_Click, invokes the private delegate
        /// </summary>
        /// <param name="sender">calling object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnCloseWelcomeScreen_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers, a click does nothing.
            if (onCancel != null)
            {
                onCancel(this);
            }
        }
    }
}
