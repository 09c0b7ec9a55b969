/*
 * Starts and stops the looping "OnLoaded" storyboard from mainGrid's resources, which turns the
 * canvas of dots one full circle per second forever. _wasStarted ensures that Stop acts only after
 * a successful Begin.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CookingCenter.SharedControls
{
    /// <summary>
    /// Interaction logic for TripleSpinner.xaml
    /// </summary>
    public partial class TripleSpinner : UserControl
    {
        private bool _wasStarted;

        public TripleSpinner()
        {
            _wasStarted = false;
            InitializeComponent();
        }

        #region "animation"

        public void StartAnimation()
        {
            Storyboard boardOnLoaded = this.mainGrid.Resources["OnLoaded"] as Storyboard;
            if (boardOnLoaded != null)
            {
                // The second argument makes the storyboard controllable, which StopAnimation's
                // Stop call on the same grid requires.
                boardOnLoaded.Begin(this.mainGrid, true);
                _wasStarted = true;
            }
        }

        public void StopAnimation()
        {
            Storyboard boardOnLoaded = this.mainGrid.Resources["OnLoaded"] as Storyboard;
            // Calling this before StartAnimation, or calling it twice, does nothing.
            if (boardOnLoaded != null && _wasStarted)
            {
                boardOnLoaded.Stop(this.mainGrid);
                _wasStarted = false;
            }
        }
        #endregion
    }
}
