/*
 * Runs a wizard of overlapping page grids (welcome, searching, devices found, none found, help,
 * connected) by starting the FadeIn and FadeOut storyboards on pairs of them. The user's choices
 * go to a BluetoothSupport instance that is created on the first search. Its callbacks report
 * device names, the end of the search and pair or connect results, and each callback moves onto
 * the dispatcher thread to fill lbxDevices and switch pages. A successful pair is followed at once
 * by a connect to the same selected name, and only a successful connect shows the connected page
 * and rewrites the stored device lists. CancelSearchFlag, shared by all handlers, makes callbacks
 * that arrive after a cancel be ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CookingCenter.BluetoothControls
{
    public partial class BluetoothScreens : UserControl
    {
        /// <summary>
        /// Raised on the dispatcher thread with the result of every connect attempt, whether it
        /// worked or failed. The event is static, so listeners subscribe without holding an
        /// instance, and one subscription hears every instance.
        /// </summary>
        public delegate void UpdateBTConnectDelegate(bool status);
        public static event UpdateBTConnectDelegate OnUpdateBTConnectDelegate;
        /// <summary>
        /// Raised only from the Done button, just before onCancel, so listeners can reload the
        /// paired headsets after the user confirms a connection.
        /// </summary>
        public delegate void UpdatePairedHeadsetsDelegate();
        public static event UpdatePairedHeadsetsDelegate OnUpdatePairedHeadsetsDelegate;
        public delegate void cancel(UIElement Source);
        /// <summary>
        /// Instance event raised with this control as Source when the user leaves the wizard
        /// through Cancel on the welcome page or through Done.
        /// </summary>
        public event cancel onCancel;

        /// <summary>
        /// Created lazily by the first Next or Search click and never set back to null, so its
        /// three callbacks are subscribed once and stay subscribed for the life of this control.
        /// </summary>
        private BluetoothSupport m_BluetoothSupport = null;

        /// <summary>
        /// True after any cancel button. While it is set, device-name and pair or connect callbacks
        /// are dropped. It is cleared by Next, by Search, or by the next inquiry-completed
        /// callback, which itself is then ignored.
        /// </summary>
        private bool CancelSearchFlag = false;

        public BluetoothScreens()
        {
            this.InitializeComponent();
            // Button handlers are attached on Loaded and detached on Unloaded, so loading the
            // control again does not add duplicate handlers.
            this.Loaded += new RoutedEventHandler(BluetoothScreens_Loaded); 
            this.Unloaded += new RoutedEventHandler(BluetoothScreens_Unloaded);
        }

        void BluetoothScreens_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a new delegate works because delegates with the same target and method
            // compare equal.
            btnNext.Click -= new RoutedEventHandler(btnNext_Click);
            btnCancelPage.Click -= new RoutedEventHandler(btnCancelPage_Click);
            btnCancelSearching.Click -= new RoutedEventHandler(btnCancelSearching_Click);
            btnCancelDevicesNotFound.Click -= new RoutedEventHandler(btnCancelDevicesNotFound_Click);
            btnRefresh.Click -= new RoutedEventHandler(btnRefresh_Click);
            btnPairDevices.Click -= new RoutedEventHandler(btnPairDevices_Click);
            btnCancelCongratulations.Click -= new RoutedEventHandler(btnCancelCongratulations_Click);
            btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
            brdGetHelp.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(brdGetHelp_PreviewMouseLeftButtonUp);
            brdRefresh.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(brdRefresh_PreviewMouseLeftButtonUp);
        }

        void BluetoothScreens_Loaded(object sender, RoutedEventArgs e)
        {
            btnNext.Click += new RoutedEventHandler(btnNext_Click);
            btnCancelPage.Click += new RoutedEventHandler(btnCancelPage_Click);
            btnCancelSearching.Click += new RoutedEventHandler(btnCancelSearching_Click);
            btnCancelDevicesNotFound.Click += new RoutedEventHandler(btnCancelDevicesNotFound_Click);
            btnRefresh.Click += new RoutedEventHandler(btnRefresh_Click);
            btnPairDevices.Click += new RoutedEventHandler(btnPairDevices_Click);
            btnCancelCongratulations.Click += new RoutedEventHandler(btnCancelCongratulations_Click);
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            brdGetHelp.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(brdGetHelp_PreviewMouseLeftButtonUp);
            brdRefresh.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(brdRefresh_PreviewMouseLeftButtonUp);
        }

        /// <summary>
        /// Shows the help page ("My headset is not listed") and hides both result pages, whichever
        /// one was showing.
        /// </summary>
        void brdGetHelp_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;
            if (Fadein != null) Fadein.Begin(this.grdFailureToFind, true);

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdDevicesFound, true);
                Fadeout.Begin(this.grdDevicesNotFound, true);
            }
        }

        // Raises onCancel with this control as the Source UIElement.
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (onCancel != null) onCancel(this);
        }

        /// <summary>
        /// Wired from XAML. Unlike the Cancel button on the connected page, this raises the
        /// paired-headsets event and then onCancel, so the host both refreshes and closes.
        /// </summary>
        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;
            if (Fadein != null)
                Fadein.Begin(this.grdWelcomeScreen, true);

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdNowConnected, true);
            }

            if (OnUpdatePairedHeadsetsDelegate != null)
            {
                OnUpdatePairedHeadsetsDelegate();
            }


            if (onCancel != null) onCancel(this);
        }

        /// <summary>
        /// Handles results from BluetoothSupport. A successful PAIR starts a CONNECT to the same
        /// selected name, and a CONNECT result shows either the connected page or the error box.
        /// All UI work goes through Dispatcher.Invoke, which runs synchronously on the control's
        /// thread whatever thread raised the callback. Any exception inside is caught and
        /// discarded.
        /// </summary>
        private void m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions action, bool status)
        {
            if (CancelSearchFlag) return;
            Storyboard FBTin = this.FindResource("FadeIn") as Storyboard;
            Storyboard FBTout = this.FindResource("FadeOut") as Storyboard;
            Trace.WriteLine("m_BluetoothSupport_OnBTResult: action: " + action + "  status: " + status);
            try
            {
                if (action == BluetoothSupport.BTActions.CONNECT)
                {
                    if (status == true)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Action(delegate
                        {
                            // A cancel can clear the selection before this runs; with
                            // SelectedIndex -1 the connected page is not shown and nothing is
                            // stored.
                            if (lbxDevices.SelectedIndex >= 0)
                            {
                                if (FBTout != null)
                                    FBTout.Begin(this.grdSearchingDevices, true);
                                if (FBTin != null)
                                    FBTin.Begin(this.grdNowConnected, true);

                                // If the connection to the Headset was successful, then add the newly paired BT headsets to the list
                                List<string> newPairedDevices = new List<string>();
                                newPairedDevices.Add(this.lbxDevices.SelectedItem.ToString());
                                
                                // Replaces the list stored under true with just this one name.
                                // Then it reads the list stored under false, removes one earlier
                                // copy of the name and appends it again. For example, [A, B] with
                                // B connected becomes [A, B], and [B, A] becomes [A, B], so the
                                // newest connection is always last.
                                settings.DeleteFile(true);
                                settings.Serialize(newPairedDevices, true);
                                List<String> pairedDevices = settings.Deserialize(false);
                                pairedDevices.Remove(lbxDevices.SelectedItem.ToString());
                                pairedDevices.Add(lbxDevices.SelectedItem.ToString());
                                settings.DeleteFile(false);
                                settings.Serialize(pairedDevices, false);
                            }
                        }
                        ));

                    }
                    else
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Action(delegate
                        {
                            uc_ErrorControl.Visibility = Visibility.Visible;
                            uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                            uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;


                            // The same connection-failure text is shown whether pairing or
                            // connecting failed. Its OK button leads back to the welcome page
                            // through btnOk_Click.
                            uc_ErrorControl.Open(Application.Current.Resources["str_ConnFail"].ToString());
                            uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
                            uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);

                        }
                                    ));

                    }

                    // Runs after either branch, so listeners hear both success and failure. It
                    // does not run for PAIR results.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                         new System.Action(delegate
                         {

                             // Notify the listeners of the connection result
                             if (OnUpdateBTConnectDelegate != null)
                             {
                                 OnUpdateBTConnectDelegate(status);
                             }
                         }
                                    ));
                }
                else if (action == BluetoothSupport.BTActions.PAIR)
                {
                    if (status == true)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Action(delegate
                        {
                            if (lbxDevices.SelectedIndex >= 0)
                            {
                                // Chains the second step: the CONNECT result later re-enters this
                                // method. A failed pair instead hides the searching page before
                                // showing the error.
                                m_BluetoothSupport.ConnectBluetoothHeadset(this.lbxDevices.SelectedItem.ToString());
                            }
                        }
                        ));

                    }
                    else
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Action(delegate
                        {
                            if (FBTout != null)
                                FBTout.Begin(this.grdSearchingDevices, true);

                            uc_ErrorControl.Visibility = Visibility.Visible;
                            uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                            uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;


                            uc_ErrorControl.Open(Application.Current.Resources["str_ConnFail"].ToString());
                            uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
                            uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);

                        }
                                    ));
                    }
                }
            }
            catch (Exception )
            { 
            
            }

        }

        /// <summary>
        /// Puts back the searching texts that btnPairDevices_Click replaced with connection-attempt
        /// texts, hides the error box and fades the welcome page in.
        /// </summary>
        void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ActionTxt.Text = Application.Current.Resources["str_SearchingFor"] as String;
            tblDetectingMsg.Text = Application.Current.Resources["str_YourPersonalHeadsets"] as String;
            uc_ErrorControl.Visibility = Visibility.Collapsed;
            Storyboard FBTin = this.FindResource("FadeIn") as Storyboard;
            if (FBTin != null)
                FBTin.Begin(this.grdWelcomeScreen, true);
        }

        /// <summary>
        /// Called once when a search finishes. If a cancel happened during the search, it only
        /// clears the flag, so the next search starts clean. When status is false, nothing changes
        /// on screen.
        /// </summary>
        private void m_BluetoothSupport_OnInquiryCompleted(bool status)
        {
            Trace.WriteLine("m_BluetoothSupport_OnInquiryCompleted  status: " + status);

            if (!CancelSearchFlag)
            {
                if (status == true)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new System.Action(delegate
                    {

                        // No names arrived during the search, so the searching page is swapped for
                        // the no-devices page. When names did arrive, the list page is already
                        // visible, and Connect plus the search-again links are enabled only now
                        // that the search is over.
                        if (lbxDevices.Items.Count == 0)
                        {
                            this.brdDevicesNotFound_PreviewMouseLeftButtonUp(null, null);
                        }
                        else
                        {
                            btnPairDevices.IsEnabled = true;
                            RefreshStPnl.Visibility = Visibility.Visible;

                        }
                    }));
                }
            }
            else
            {
                CancelSearchFlag = false;
            }

            
        }

        /// <summary>
        /// Called once per device found. It reads len bytes at name as an ANSI string and then
        /// frees that buffer with FreeHGlobal. Because Invoke is synchronous, the string has been
        /// copied and used before the free.
        /// </summary>
        private void m_BluetoothSupport_OnDeviceNameInquiry(IntPtr name, int len)
        {
            
            if (CancelSearchFlag == true)
            {
                Marshal.FreeHGlobal(name);
                return;
            }

            String DeviceName;

            DeviceName = Marshal.PtrToStringAnsi(name, len);

            Trace.WriteLine(" Device Found: " + DeviceName);

            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
            {
                // Every found name restarts the swap from the searching page to the list page, so
                // the list appears with the first device.
                this.brSearchDevices_PreviewMouseLeftButtonUp(null, null);
                this.lbxDevices.Items.Add(DeviceName);
            }
             ));

            Marshal.FreeHGlobal(name);

        }

        /// <summary>
        /// Leaves the connected page for the welcome page without raising either event, in contrast
        /// to Done.
        /// </summary>
        private void btnCancelCongratulations_Click(object sender, RoutedEventArgs e)
        {
            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;
            if (Fadein != null)
                Fadein.Begin(this.grdWelcomeScreen, true);

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdNowConnected, true);
            }

        }
        /// <summary>
        /// Swaps the devices-found page for the no-devices page.
        /// </summary>
        private void brdRefresh_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;
            if (Fadeout != null)
                Fadeout.Begin(this.grdDevicesFound, true);

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdDevicesNotFound, true);
            }
        }

        /// <summary>
        /// Starts pairing with the selected device name and the fixed string "0000". Success and
        /// failure come back later through m_BluetoothSupport_OnBTResult. With no selection it does
        /// nothing.
        /// </summary>
        private void btnPairDevices_Click(object sender, RoutedEventArgs e)
        {
            if (lbxDevices.SelectedIndex < 0)
                return;
            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;
            if (Fadeout != null)
                Fadeout.Begin(this.grdDevicesFound, true);

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                // Reuses the searching page as a progress page by replacing its two texts.
                // btnOk_Click, btnCancelSearching_Click and btnNext_Click restore them.
                ActionTxt.Text = Application.Current.Resources["str_ConnAttempt"].ToString();
                tblDetectingMsg.Text = Application.Current.Resources["str_ConnBTHeadset"].ToString();
                Fadein.Begin(this.grdSearchingDevices, true);
            }

            if (lbxDevices != null && m_BluetoothSupport != null && lbxDevices.SelectedIndex >= 0)
            {
                    m_BluetoothSupport.PairBluetoothHeadset(lbxDevices.Items[lbxDevices.SelectedIndex].ToString(), "0000");
            }
        }

        /// <summary>
        /// Also called with null arguments from the inquiry-completed callback when no devices were
        /// found.
        /// </summary>
        private void brdDevicesNotFound_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdDevicesNotFound, true);
            }

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdSearchingDevices, true);
            }
        }

        /// <summary>
        /// Search button on the no-devices page and also the end of both "Search again" links. It
        /// clears the cancel flag, shows the searching page, empties the list, disables Connect,
        /// and creates BluetoothSupport with the same three callbacks as btnNext_Click if it does
        /// not exist yet.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // DEV: The Search button should restart the search
            CancelSearchFlag = false;

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;
            if (Fadeout != null)
                Fadeout.Begin(this.grdDevicesNotFound, true);

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdSearchingDevices, true);
            }
            if (lbxDevices != null)
                lbxDevices.Items.Clear();
            lbxDevices.SelectedIndex = -1;
            btnPairDevices.IsEnabled = false;

            if (m_BluetoothSupport == null)
            {
                m_BluetoothSupport = new BluetoothSupport();
                m_BluetoothSupport.OnDeviceNameInquiry += m_BluetoothSupport_OnDeviceNameInquiry;
                m_BluetoothSupport.OnInquiryCompleted += m_BluetoothSupport_OnInquiryCompleted;
                m_BluetoothSupport.OnBTResult += m_BluetoothSupport_OnBTResult;
            }

            m_BluetoothSupport.SearchBluetoothHeadsets();
        }

        /// <summary>
        /// Sets the cancel flag so that a search still running shows nothing, then returns to the
        /// welcome page.
        /// </summary>
        private void btnCancelDevicesNotFound_Click(object sender, RoutedEventArgs e)
        {
            CancelSearchFlag = true;

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdWelcomeScreen, true);
            }

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;
            if (Fadeout != null)
                Fadeout.Begin(this.grdDevicesNotFound, true);

        }

        /// <summary>
        /// Cancels from the searching page, which also serves as the progress page for pairing and
        /// connecting. The flag makes late device names and pair or connect results be ignored.
        /// </summary>
        private void btnCancelSearching_Click(object sender, RoutedEventArgs e)
        {
            CancelSearchFlag = true; 
            if (lbxDevices != null)
            lbxDevices.Items.Clear();
            lbxDevices.SelectedIndex = -1;
            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdWelcomeScreen, true);
            }

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                ActionTxt.Text = Application.Current.Resources["str_SearchingFor"].ToString();
                tblDetectingMsg.Text = Application.Current.Resources["str_YourPersonalHeadsets"].ToString();
                Fadeout.Begin(this.grdSearchingDevices, true);
            }
        }

        /// <summary>
        /// Cancels from the list page. The search has usually finished here, so the flag stays set
        /// until Next or Search clears it. Meanwhile any pending pair or connect result is dropped.
        /// </summary>
        private void btnCancelPage_Click(object sender, RoutedEventArgs e)
        {
            CancelSearchFlag = true;
            if (lbxDevices != null)
            lbxDevices.Items.Clear();
            lbxDevices.SelectedIndex = -1;
            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdDevicesFound, true);
            }

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdWelcomeScreen, true);
            }
        }

        /// <summary>
        /// Starts a search from the welcome page: it clears the flag and the list, restores the
        /// searching texts, and creates and subscribes BluetoothSupport only once. The search is
        /// started before the page swap, so Connect stays disabled until the inquiry-completed
        /// callback enables it.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // DEV: The Search button should restart the search
            CancelSearchFlag = false;
            if (lbxDevices != null)
            lbxDevices.Items.Clear();
            lbxDevices.SelectedIndex = -1;
            ActionTxt.Text = Application.Current.Resources["str_SearchingFor"].ToString();
            tblDetectingMsg.Text = Application.Current.Resources["str_YourPersonalHeadsets"].ToString();

            if (m_BluetoothSupport == null)
            {
                m_BluetoothSupport = new BluetoothSupport();
                m_BluetoothSupport.OnDeviceNameInquiry += new BluetoothSupport.ProcessDeviceNameInquiry(m_BluetoothSupport_OnDeviceNameInquiry);
                m_BluetoothSupport.OnInquiryCompleted += new BluetoothSupport.ProcessInquiryCompleted(m_BluetoothSupport_OnInquiryCompleted);
                m_BluetoothSupport.OnBTResult += new BluetoothSupport.ProcessBTResult(m_BluetoothSupport_OnBTResult);
            }

            m_BluetoothSupport.SearchBluetoothHeadsets();

            btnPairDevices.IsEnabled = false;

            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdWelcomeScreen, true);
            }

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdSearchingDevices, true);
            }
        }

        /// <summary>
        /// Also called with null arguments for every device name found.
        /// </summary>
        private void brSearchDevices_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                    Fadeout.Begin(this.grdSearchingDevices, true);
            }

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                    Fadein.Begin(this.grdDevicesFound, true);
            }
        }

        /// <summary>
        /// "Search again" link on both the found and the not-found pages. It hides the list page,
        /// and btnRefresh_Click then hides the not-found page, so whichever page was showing is
        /// replaced by the searching page.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;

            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdDevicesFound, true);
            }

            btnRefresh_Click(null, null);
        }

        /// <summary>
        /// Back button on the help page, wired from XAML. It returns to the welcome page.
        /// </summary>
        private void btnGetCancel_Click(object sender, RoutedEventArgs e)
        {
            Storyboard Fadeout = this.FindResource("FadeOut") as Storyboard;
            if (Fadeout != null)
            {
                Fadeout.Begin(this.grdFailureToFind, true);
            }

            Storyboard Fadein = this.FindResource("FadeIn") as Storyboard;

            if (Fadein != null)
            {
                Fadein.Begin(this.grdWelcomeScreen, true);
            }
        }
    }
}
