/*
 * Hosts four layout views in one grid and makes exactly one of them visible at a time. The
 * constructor decides from a registry key whether the TouchSmart shell is present
 * (ProbePlatform.IsSCExists). Without the shell, the window sizes itself as an ordinary resizable
 * window and swaps between the interactive and large views when those views raise their events.
 * With the shell, LayoutChanged events choose the view. Whenever the large view is shown, the
 * static OnShowRecipeDelegate carries the interactive view's selected title and category to
 * listeners, and speech is turned off on system suspend.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using HP.TouchSmart.Library;
using HP.TouchSmart.Library.SCHelpers;
using CookingCenter.MainLayoutControls;
using CookingCenter.RecipeDataMgmt;

namespace CookingCenter
{
    /// <summary>
    /// Interaction logic for WindowMain.xaml
    /// </summary>
    public partial class WindowMain : InfoviewWindow
    {
        private class NativeMethods
        {
            private const string User32 = "user32.dll";
            /// <summary>
            /// Standard Win32 values: the extended-style index for GetWindowLong and SetWindowLong,
            /// and the tool-window style bit.
            /// </summary>
            public static readonly int GWL_EXSTYLE = -20;
            public static readonly int WS_EX_TOOLWINDOW = 0x80;

            [DllImport(User32)]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport(User32)]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }

        /// <summary>
        /// Fractions of the virtual screen used in SetWindowAttributes: full width and 95% height,
        /// so a 1080 px tall desktop gives a 1026 px tall window.
        /// </summary>
        private double AppWidth = 1.0;
        private double AppHeight = 0.95;

        public WindowMain()
        {
            InitializeComponent();

            // The key is opened read-only under LocalMachine. Its presence alone marks the shell
            // as installed; none of its values are read.
            Microsoft.Win32.RegistryKey smartCenterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\SmartCenter.exe", false);
            ProbePlatform.IsSCExists = true;

            if (smartCenterKey == null)
            {
                ProbePlatform.IsSCExists = false;
                // The window is sized here before it is shown, and WindowMain_Loaded applies the
                // same attributes again.
                SetWindowAttributes();
            }
            else
            {
                smartCenterKey.Close();
            }

            this.Loaded += new RoutedEventHandler(WindowMain_Loaded);
            this.Unloaded += new RoutedEventHandler(WindowMain_Unloaded);
        }

        private void SetWindowAttributes()
        {
            // The virtual screen spans all monitors, so the window starts at the top-left corner
            // of the whole desktop.
            this.Top = SystemParameters.VirtualScreenTop;
            this.Left = SystemParameters.VirtualScreenLeft;
            this.Height = AppHeight * SystemParameters.VirtualScreenHeight;
            this.Width = AppWidth * SystemParameters.VirtualScreenWidth;

            this.WindowStyle = WindowStyle.SingleBorderWindow;
            this.ResizeMode = ResizeMode.CanResize;
            this.ShowInTaskbar = true;
        }

        private void WindowMain_Unloaded(object sender, RoutedEventArgs e)
        {
            SmartCenterSupport.LayoutChanged -= SmartCenterSupport_LayoutChanged;
            Microsoft.Win32.SystemEvents.PowerModeChanged -= new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
            // Removing a new delegate instance still detaches the handler, because delegates with
            // the same target and method compare equal.
            this.Loaded -= new RoutedEventHandler(WindowMain_Loaded);//Garbage collect issue.
            // These two handlers are attached only in the no-shell branch of WindowMain_Loaded, so
            // they are removed under the same condition.
            if (!ProbePlatform.IsSCExists)
            {
                InteractiveLayout.OnGoToLargeViewDelegate -= InteractiveLayout_OnGoToLargeViewDelegate;
                LargeLayout.OnGoToInteractiveViewDelegate -= LargeLayout_OnGoToInteractiveViewDelegate;
            }
        }

        private void WindowMain_Loaded(object sender, RoutedEventArgs e)
        {
            // Done in Loaded because the window handle exists only after the window has been
            // created. The existing extended style is OR-ed so that its other bits are kept.
            System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(this);
            int exStyle = NativeMethods.GetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE);
            NativeMethods.SetWindowLong(helper.Handle, NativeMethods.GWL_EXSTYLE, exStyle | NativeMethods.WS_EX_TOOLWINDOW);

            // The interactive view is the starting view when there is no shell.
            if (!ProbePlatform.IsSCExists)
            {//Is normal Windows instance, so setting layout attributes which will be basically set from smartcenter.
                SetWindowAttributes();
                InteractiveLayout.Visibility = Visibility.Visible;
                SmallLayout.Visibility = Visibility.Collapsed;
                MediumLayout.Visibility = Visibility.Collapsed;
                LargeLayout.Visibility = Visibility.Collapsed;

                InteractiveLayout.OnGoToLargeViewDelegate += InteractiveLayout_OnGoToLargeViewDelegate;
                LargeLayout.OnGoToInteractiveViewDelegate += LargeLayout_OnGoToInteractiveViewDelegate;
            }

            SmartCenterSupport.LayoutChanged += SmartCenterSupport_LayoutChanged;
            Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
        }

        void SystemEvents_PowerModeChanged(object sender, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            // Only a suspend on a machine with speech enabled turns speech off; resume and other
            // power modes are ignored.
            if (ProbePlatform.IsSpeech && e.Mode == Microsoft.Win32.PowerModes.Suspend)
            {
                LargeLayout.RaiseTurnOffSpeech();
            }
        }

        void LargeLayout_OnGoToInteractiveViewDelegate()
        {
            SmallLayout.Visibility = Visibility.Collapsed;
            MediumLayout.Visibility = Visibility.Collapsed;
            LargeLayout.Visibility = Visibility.Collapsed;
            InteractiveLayout.Visibility = Visibility.Visible;            
        }

        void InteractiveLayout_OnGoToLargeViewDelegate()
        {
            SmallLayout.Visibility = Visibility.Collapsed;
            MediumLayout.Visibility = Visibility.Collapsed;
            LargeLayout.Visibility = Visibility.Visible;
            InteractiveLayout.Visibility = Visibility.Collapsed;

            if (OnShowRecipeDelegate != null)
            {
                OnShowRecipeDelegate(InteractiveLayout.SelTitle, InteractiveLayout.SelCategory);
            }
        }

        /// <summary>
        /// Maps shell states to views: Layout_Complete shows medium, LayoutLarge shows interactive,
        /// LayoutTransientLarge shows large and raises OnShowRecipeDelegate, and
        /// LayoutTransientSmall shows small. Every state except LayoutTransientLarge, the one that
        /// shows LargeLayout, turns speech off first. Any other state leaves visibility unchanged,
        /// and the whole handler does nothing when the shell is absent.
        /// </summary>
        void SmartCenterSupport_LayoutChanged(object sender, LayoutChangedArgs e)
        {
            if (ProbePlatform.IsSCExists)
            {

                if (e.Layout.State == LayoutState.Layout_Complete)
                {
                    LargeLayout.RaiseTurnOffSpeech();
                    SmallLayout.Visibility = Visibility.Collapsed;
                    MediumLayout.Visibility = Visibility.Visible;
                    LargeLayout.Visibility = Visibility.Collapsed;
                    InteractiveLayout.Visibility = Visibility.Collapsed;
                }
                else if (e.Layout.State == LayoutState.LayoutLarge)
                {
                    LargeLayout.RaiseTurnOffSpeech();
                    SmallLayout.Visibility = Visibility.Collapsed;
                    MediumLayout.Visibility = Visibility.Collapsed;
                    LargeLayout.Visibility = Visibility.Collapsed;
                    InteractiveLayout.Visibility = Visibility.Visible;
                }
                else if (e.Layout.State == LayoutState.LayoutTransientLarge)
                {
                    SmallLayout.Visibility = Visibility.Collapsed;
                    MediumLayout.Visibility = Visibility.Collapsed;
                    LargeLayout.Visibility = Visibility.Visible;
                    InteractiveLayout.Visibility = Visibility.Collapsed;

                    if (OnShowRecipeDelegate != null)
                    {
                        OnShowRecipeDelegate(InteractiveLayout.SelTitle, InteractiveLayout.SelCategory);
                    }
                }
                else if (e.Layout.State == LayoutState.LayoutTransientSmall)
                {
                    LargeLayout.RaiseTurnOffSpeech();
                    SmallLayout.Visibility = Visibility.Visible;
                    MediumLayout.Visibility = Visibility.Collapsed;
                    LargeLayout.Visibility = Visibility.Collapsed;
                    InteractiveLayout.Visibility = Visibility.Collapsed;
                }
            }

        }

        /// <summary>
        /// Static, so listeners can subscribe without holding a reference to the window. It is
        /// raised from both the no-shell path and the shell path.
        /// </summary>
        public static event ShowRecipeDelegate OnShowRecipeDelegate;

        public delegate void ShowRecipeDelegate(string RecipeTitle, string SelectedCategory);        
    }
}
