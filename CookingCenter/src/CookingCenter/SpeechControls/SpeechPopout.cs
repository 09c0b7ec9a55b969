/*
 * Shows a speech pop-up that reports closing to its owner through an instance event. When the
 * training link is released, it raises a static event and then starts the training program in a
 * new process. The click and mouse-up handlers are attached on Loaded and removed on Unloaded.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CookingCenter.SpeechControls
{
    public partial class SpeechPopout : UserControl
    {
        public delegate void UncheckSpeechDelegate();
        /// <summary>
        /// The event is static, so every subscriber hears it no matter which pop-up raised it; it
        /// fires just before training starts.
        /// </summary>
        public static event UncheckSpeechDelegate OnUncheckSpeechDelegate;
        public delegate void cancel(UIElement Source);
        /// <summary>
        /// Raised with this control as the source when the close button is clicked, leaving its
        /// removal to the owner.
        /// </summary>
        public event cancel onCancel;

        public SpeechPopout()
        {
            this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(SpeechPopout_Loaded);
            this.Unloaded+=new RoutedEventHandler(SpeechPopout_Unloaded);
        }

        void SpeechPopout_Unloaded(object sender, RoutedEventArgs e)
        {
            btnCloseWelcomeScreen.Click -= new RoutedEventHandler(btnCloseWelcomeScreen_Click);
            TrainLink.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(TrainLink_PreviewMouseLeftButtonUp);
        }

        void SpeechPopout_Loaded(object sender, RoutedEventArgs e)
        {
            btnCloseWelcomeScreen.Click += new RoutedEventHandler(btnCloseWelcomeScreen_Click);
            TrainLink.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(TrainLink_PreviewMouseLeftButtonUp);
        }

        private void TrainLink_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SpeechTraining();
        }

        private void SpeechTraining()
        {
            Process myProcess;
            myProcess = new Process();
            // With shell execution off, the file name must name an executable, which Start runs
            // directly.
            myProcess.StartInfo.UseShellExecute = false;
            myProcess.StartInfo.FileName = @"C:\Program Files (x86)\MellaDor\TouchSmart\RecipeBox\SpeechTraining.exe";
            // The static event is raised before the process starts, so subscribers act even if
            // Start then fails. Without the training program in that folder nothing starts; the
            // process object is released either way.
            if (OnUncheckSpeechDelegate != null)
            {
                OnUncheckSpeechDelegate();
            }
            try
            {
                myProcess.Start();
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
            finally
            {
                myProcess.Dispose();
            }
        }   
       
        private void btnCloseWelcomeScreen_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no owner has subscribed.
            if (onCancel != null)
                onCancel(this);           
        }
    }
}
