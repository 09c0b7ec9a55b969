/*
 * Manages the headset settings panel by rebuilding its three aligned columns (default marker,
 * headset names, trash) from two XML string lists kept in a shared application data folder.
 * PairedHeadsets.xml holds every paired name, and the first element of ConnectedHeadset.xml is the
 * default headset. Deleting a headset goes from trash selection to a confirm dialog, then
 * btnOk_Click rewrites the files. Connecting records the chosen name and starts an inquiry, which
 * leads to pair, then connect; each step reports back through BluetoothSupport callbacks, and UI
 * work is run through Dispatcher.Invoke. The instance fields carry the chosen names between these
 * asynchronous steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml.Serialization;
using CookingCenter.RecipeDataMgmt;
using ixvevo.BRANEREX.UI.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;
using CookingCenter.SharedControls;
using System.Runtime.InteropServices;
using System.Media;

namespace CookingCenter.BluetoothControls
{
    /// <summary>
    /// Interaction logic for settings.xaml
    /// </summary>
    public partial class settings : UserControl
    {
        /// <summary>
        /// Raised with this control as the source whenever the panel should close: on the close
        /// button, after a confirmed delete, after the connect-success OK, and when
        /// BluetoothScreens reports a change to the paired list.
        /// </summary>
        public event cancel onCancel;

        public delegate void cancel(UIElement Source);
        /// <summary>
        /// Raised on the UI thread after every Bluetooth result with its status, so pair success
        /// and connect success both report true. It is static, so subscribers need no reference to
        /// this instance.
        /// </summary>
        public static event UpdateLLConnectDelegate OnUpdateLLConnectDelegate;
        /// <summary>
        /// Created on the first Connect press and then reused, so its three callbacks are attached
        /// only once.
        /// </summary>
        private BluetoothSupport m_BluetoothSupport;
        private bool bResponse = false;
        /// <summary>
        /// Name picked in the trash column. It is read later by btnOk_Click when the delete is
        /// confirmed.
        /// </summary>
        private string DelHeadset = string.Empty;
        /// <summary>
        /// Name picked for connecting. It is compared with each device name reported during the
        /// inquiry.
        /// </summary>
        private string HeadsetName = string.Empty;
        /// <summary>
        /// Name handed to pair and connect. If it is empty when the inquiry completes, the code
        /// reports a connect failure instead.
        /// </summary>
        private string szPairedHeadset = string.Empty;
        public delegate void UpdateLLConnectDelegate(bool status);
        /// <summary>
        /// Raised, before OnDisconnectHdstDelegate, when the deleted headset is the connected one.
        /// </summary>
        public static event HideLL_BTGridDelegate OnHideLL_BTGridDelegate;
        public delegate void HideLL_BTGridDelegate();

        public static event DisconnectHdstDelegate OnDisconnectHdstDelegate;
        public delegate void DisconnectHdstDelegate();

        #region Init

        /// <summary>
        /// Input handlers are attached in Loaded and detached in Unloaded rather than here, so they
        /// are present only while the control is in the tree.
        /// </summary>
        public settings()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(settings_Loaded);
            this.Unloaded += new RoutedEventHandler(settings_Unloaded);
        }

        /// <summary>
        /// Detaching the static BluetoothScreens event matters: a static event keeps a reference to
        /// this control, and without this step it would keep the control alive and keep
        /// repopulating it after removal.
        /// </summary>
        void settings_Unloaded(object sender, RoutedEventArgs e)
        {
            this.btnCloseSettings.Click -= new RoutedEventHandler(btnCloseSettings_Click);
            this.btnAddNewHeadset.Click -= new RoutedEventHandler(btnAddNewHeadset_Click);
            this.lbxHdstTrash.ItemSelected -= new DirectManipulationListSelector.ItemSelectedEventHandler(lbxHdstTrash_ItemSelected);
            BluetoothScreens.OnUpdatePairedHeadsetsDelegate -= new BluetoothScreens.UpdatePairedHeadsetsDelegate(BluetoothScreens_OnUpdatePairedHeadsetsDelegate);
        }

        /// <summary>
        /// Loaded can fire again when the control is re-added; the matching removals in Unloaded
        /// keep these handlers from being attached twice.
        /// </summary>
        void settings_Loaded(object sender, RoutedEventArgs e)
        {
            this.btnCloseSettings.Click += new RoutedEventHandler(btnCloseSettings_Click);
            this.btnAddNewHeadset.Click += new RoutedEventHandler(btnAddNewHeadset_Click);
            this.lbxHdstTrash.ItemSelected += new DirectManipulationListSelector.ItemSelectedEventHandler(lbxHdstTrash_ItemSelected);
            BluetoothScreens.OnUpdatePairedHeadsetsDelegate += new BluetoothScreens.UpdatePairedHeadsetsDelegate(BluetoothScreens_OnUpdatePairedHeadsetsDelegate);
            PopulatePairedHeadsets();
            // After PopulatePairedHeadsets the three columns always have the same count, so
            // checking two lists also guarantees that the default column has a last item to index.
            if (lbxPairedHeadsets.Items.Count > 0 && lbxHdstTrash.Items.Count > 0)
            {
                (this.lbxPairedHeadsets.Items[this.lbxPairedHeadsets.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
                (this.lbxHdstTrash.Items[this.lbxHdstTrash.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
                (this.lbxDefaultHeadset.Items[this.lbxDefaultHeadset.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
            }
        }

        /// <summary>
        /// The paired list changed elsewhere, so close the panel and rebuild the columns from the
        /// file.
        /// </summary>
        void BluetoothScreens_OnUpdatePairedHeadsetsDelegate()
        {
            if (this.onCancel != null)
            {
                this.onCancel(this);                
            }
            PopulatePairedHeadsets();
        }

        #endregion Init

        #region Controls Event

        /// <summary>
        /// Confirms a delete. The paired file is deleted and rewritten with the remaining names. If
        /// none remain, no file is written, and Deserialize later reads that as an empty list. For
        /// example, ["A","B"] minus "A" writes ["B"], while deleting the only name "B" leaves no
        /// file.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.uc_ErrorControl.Visibility = Visibility.Collapsed;

            List<String> listOfPairedHeadsets = Deserialize(false);  // Del Headset from paired headsets
            listOfPairedHeadsets.Remove(DelHeadset);
            DeleteFile(false);
            if (listOfPairedHeadsets.Count > 0)
            {
                Serialize(listOfPairedHeadsets, false);
            }

            // The connected file's first element is the default headset. If it equals the deleted
            // name, that file is removed, and the hide event is raised before the disconnect
            // event.
            List<String> connectedHeadsets = Deserialize(true);
            if (connectedHeadsets.Count > 0 && connectedHeadsets.ElementAt(0).Equals(DelHeadset)) // Del headset is connected one
            {
                DeleteFile(true);
                if (OnHideLL_BTGridDelegate != null)
                {
                    OnHideLL_BTGridDelegate();
                }
                if (OnDisconnectHdstDelegate != null)
                {
                    OnDisconnectHdstDelegate();
                }
            }
            PopulatePairedHeadsets();

            if (this.onCancel != null)
            {
                this.onCancel(this);
            }
        }

        /// <summary>
        /// OK on the connect-success message. The connected file is replaced with the single name
        /// szPairedHeadset, so the rebuilt default column marks that row.
        /// </summary>
        private void btnOkConnect_Click(object sender, RoutedEventArgs e)
        {
            this.uc_ErrorControl.Visibility = Visibility.Collapsed;

            DeleteFile(true);
            Serialize(new List<string> { szPairedHeadset }, true);
            PopulatePairedHeadsets();
            if (this.onCancel != null)
            {
                this.onCancel(this);
            }
        }

        /// <summary>
        /// Only hides the dialog. DelHeadset keeps its value until the next trash selection.
        /// </summary>
        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.uc_ErrorControl.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each dialog takes off the handlers of the one before it and then attaches its own, so
        /// its OK runs only its own handler, once.
        /// </summary>
        private void DetachDialogHandlers()
        {
            this.uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
            this.uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOkConnect_Click);
            this.uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnNo_Click);
            this.uc_ErrorControl.btnNo.Click -= new RoutedEventHandler(btnNo_Click);
        }

        private void lbxHdstTrash_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            try
            {
                // The item text has the form "CookingCenter.SharedControls.CustomizedListBoxItem:
                // Headset A". Splitting on the type prefix gives values[1] = " Headset A", which
                // is trimmed to "Headset A". If the prefix is absent, values has one element,
                // values[1] throws, and the catch leaves the dialog hidden and DelHeadset
                // unchanged.
                String item = (e.SelectedItem).ToString();
                string[] values = Regex.Split(item, "CookingCenter.SharedControls.CustomizedListBoxItem:", RegexOptions.None);
                DelHeadset = values[1].TrimStart(null);
                this.uc_ErrorControl.Visibility = Visibility.Visible;
                // The prompt uses the untrimmed name, so the space after the colon separates it
                // from the resource text.
                this.uc_ErrorControl.Open(Application.Current.Resources["str_DelHeadset"].ToString() + " " + values[1] + " ?");
                this.uc_ErrorControl.tblExample.Visibility = Visibility.Visible;
                this.uc_ErrorControl.tblExample.Text = "";
                this.uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                this.uc_ErrorControl.btnNo.Visibility = Visibility.Visible;
                // OK runs the deletion for DelHeadset, and No only hides the dialog.
                DetachDialogHandlers();
                this.uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);
                this.uc_ErrorControl.btnNo.Click += new RoutedEventHandler(btnNo_Click);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows the pairing screens. Their cancel event hides them again.
        /// </summary>
        private void btnAddNewHeadset_Click(object sender, RoutedEventArgs e)
        {
            this.uc_BluetoothScreens.Visibility = Visibility.Visible;
            this.uc_BluetoothScreens.onCancel += new BluetoothScreens.cancel(uc_BluetoothScreens_onCancel);
        }

        private void uc_BluetoothScreens_onCancel(UIElement Source)
        {
            this.uc_BluetoothScreens.Visibility = Visibility.Collapsed;
        }

        private void btnCloseSettings_Click(object sender, RoutedEventArgs e)
        {
            if (this.onCancel != null)
            {
                this.onCancel(this);
            }
        }

        /// <summary>
        /// Rebuilds all three columns from the files so that row i shows the same headset in each
        /// column.
        /// </summary>
        private void PopulatePairedHeadsets()
        {
            // Each list is emptied, its selection cleared and scrolled to the top before the rows
            // are re-added.
            if (this.lbxPairedHeadsets != null)
            {
                this.lbxPairedHeadsets.Items.Clear();
            }
            this.lbxPairedHeadsets.SelectedIndex = -1;
            this.lbxPairedHeadsets.ScrollToTop();
            this.lbxPairedHeadsets.UpdateLayout();
            if (this.lbxHdstTrash != null)
            {
                this.lbxHdstTrash.Items.Clear();
            }
            this.lbxHdstTrash.SelectedIndex = -1;
            this.lbxHdstTrash.ScrollToTop();
            this.lbxHdstTrash.UpdateLayout();
            if (this.lbxDefaultHeadset != null)
            {
                this.lbxDefaultHeadset.Items.Clear();
            }
            this.lbxDefaultHeadset.SelectedIndex = -1;
            this.lbxDefaultHeadset.ScrollToTop();
            this.lbxDefaultHeadset.UpdateLayout();

            // An absent or unreadable connected file gives an empty list, so connectedDevice stays
            // empty and no row is marked.
            List<String> onlyConnectedDevice = Deserialize(true);
            string connectedDevice = string.Empty;
            if (onlyConnectedDevice.Count > 0)
            {
                connectedDevice = onlyConnectedDevice.ElementAt(0);
            }
            List<String> listOfPairedHeadsets = Deserialize(false);
            // With no paired headsets, the heading, guidance arrows, texts and Connect button are
            // hidden, and Connect is disabled.
            if (listOfPairedHeadsets.Count > 0)
            {
                tblPairedHeadsets.Visibility = Visibility.Visible;
                imgArrow.Visibility = Visibility.Visible;
                SelectDeviceInfo.Visibility = Visibility.Visible;
                imgArrow1.Visibility = Visibility.Visible;
                TrashInfo.Visibility = Visibility.Visible;
                btnConnect.Visibility = Visibility.Visible;
                this.btnConnect.IsEnabled = true;
            }
            else
            {
                tblPairedHeadsets.Visibility = Visibility.Collapsed;
                imgArrow.Visibility = Visibility.Collapsed;
                SelectDeviceInfo.Visibility = Visibility.Collapsed;
                imgArrow1.Visibility = Visibility.Collapsed;
                TrashInfo.Visibility = Visibility.Collapsed;
                btnConnect.Visibility = Visibility.Collapsed;
                this.btnConnect.IsEnabled = false;
            }
            // Each name adds one item per column. The default column gets a blank item on
            // unmatched rows to keep the rows aligned; for example, paired ["A","B"] with
            // connected "B" gives a blank item, then "Default".
            foreach (String headset in listOfPairedHeadsets)
            {
                CustomizedListBoxItem item = new CustomizedListBoxItem();
                item.Content = headset;
                lbxPairedHeadsets.Items.Add(item);

                CustomizedListBoxItem titem = new CustomizedListBoxItem();
                titem.Content = headset;
                lbxHdstTrash.Items.Add(titem);

                CustomizedListBoxItem ditem = new CustomizedListBoxItem();
                if (connectedDevice.Equals(headset))
                {
                    ditem.Content = "Default";
                }
                
                lbxDefaultHeadset.Items.Add(ditem);
            }
            // Flags the final row in each column as the last item.
            if (lbxPairedHeadsets.Items.Count > 0 && lbxHdstTrash.Items.Count > 0 && lbxDefaultHeadset.Items.Count > 0)
            {
                (this.lbxPairedHeadsets.Items[this.lbxPairedHeadsets.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
                (this.lbxHdstTrash.Items[this.lbxHdstTrash.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
                (this.lbxDefaultHeadset.Items[this.lbxDefaultHeadset.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
            }
        }

        /// <summary>
        /// Both files live in the same Headsets folder under CommonApplicationData, and the flag
        /// picks which one. The folder is created if needed. Any exception is swallowed, so a
        /// failed write is silent; since callers delete the file first, such a failure leaves no
        /// file.
        /// </summary>
        public static void Serialize(List<String> headset, bool IsConnectedHeadset)
        {
            try
            {
                string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string strHeadsetsPath, strHeadsetsFilePath;
                if (!IsConnectedHeadset)
                {
                    strHeadsetsPath = Path.Combine(ApplicationDataPath, @"TouchSmartData\Recipes\Headsets");
                    strHeadsetsFilePath = Path.Combine(strHeadsetsPath, "PairedHeadsets.xml");
                }
                else
                {
                    strHeadsetsPath = Path.Combine(ApplicationDataPath, @"TouchSmartData\Recipes\Headsets");
                    strHeadsetsFilePath = Path.Combine(strHeadsetsPath, "ConnectedHeadset.xml");
                }
                if (!Directory.Exists(strHeadsetsPath))
                {
                    Directory.CreateDirectory(strHeadsetsPath);
                }
                SeralizeUtility.SerializeObjectToXmlFile<List<string>>(strHeadsetsFilePath, headset);
            }
            catch { }
        }

        /// <summary>
        /// Never returns null: a missing file, a read failure or a null result all give a new empty
        /// list.
        /// </summary>
        public static List<String> Deserialize(bool IsConnectedHeadset)
        {
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strHeadsetsPath, strHeadsetsFilePath;
            if (!IsConnectedHeadset)
            {
                strHeadsetsPath = Path.Combine(ApplicationDataPath, @"TouchSmartData\Recipes\Headsets");
                strHeadsetsFilePath = Path.Combine(strHeadsetsPath, "PairedHeadsets.xml");
            }
            else
            {
                strHeadsetsPath = Path.Combine(ApplicationDataPath, @"TouchSmartData\Recipes\Headsets");
                strHeadsetsFilePath = Path.Combine(strHeadsetsPath, "ConnectedHeadset.xml");
            }
            List<string> lstHeadset = new List<string>();
            try
            {
                List<String> tempHeadset = SeralizeUtility.CreateObjectFromXmlFile<List<string>>(strHeadsetsFilePath);
                if (tempHeadset != null)
                {
                    lstHeadset = tempHeadset;
                }
                
            }
            catch
            {                
            }
            return lstHeadset;
        }

        /// <summary>
        /// Path.Combine returns its second argument when that argument is already a full path, so
        /// filePath equals strHeadsetsFilePath. A missing file is skipped, and delete errors are
        /// swallowed.
        /// </summary>
        public static void DeleteFile(bool IsConnectedHeadset)
        {
            string ApplicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string strHeadsetsPath, strHeadsetsFilePath;
            if (!IsConnectedHeadset)
            {
                strHeadsetsPath = Path.Combine(ApplicationDataPath, @"TouchSmartData\Recipes\Headsets");
                strHeadsetsFilePath = Path.Combine(strHeadsetsPath, "PairedHeadsets.xml");
            }
            else
            {
                strHeadsetsPath = Path.Combine(ApplicationDataPath, @"TouchSmartData\Recipes\Headsets");
                strHeadsetsFilePath = Path.Combine(strHeadsetsPath, "ConnectedHeadset.xml");
            }
            try
            {
                String filePath = Path.Combine(strHeadsetsPath, strHeadsetsFilePath);
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch { }
        }        

        #endregion
        #region Bluetooth Support

        /// <summary>
        /// Does nothing when no row is selected. Otherwise the trash column is disabled and the
        /// busy indicator shown until a Bluetooth result restores them.
        /// </summary>
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (this.lbxPairedHeadsets.SelectedIndex < 0)
            {
                return;
            }
            this.lbxHdstTrash.IsEnabled = false;
            this.Cursor = Cursors.Wait;
            BusyWaitIndicator.StartAnimation();
            BusyWaitIndicator.Visibility = Visibility.Visible;

            // Extracts the name from the item text the same way as the trash selection does.
            String item = (this.lbxPairedHeadsets.Items[this.lbxPairedHeadsets.SelectedIndex]).ToString();
            string[] values = Regex.Split(item, "CookingCenter.SharedControls.CustomizedListBoxItem:", RegexOptions.None);
            HeadsetName = values[1].TrimStart(null);
            szPairedHeadset = string.Empty;  // to pair and connect, once the inquiry reports HeadsetName
            // The chosen name replaces element 0 of the connected list. For example, ["A"] with
            // "B" chosen becomes ["B"] and is rewritten; choosing "A" leaves the file untouched.
            List<String> Headset = Deserialize(true); // Get from Connected headsets
            if (Headset.Count == 0 || !HeadsetName.Equals(Headset.ElementAt(0).ToString()))
            {
                if (Headset.Count > 0)
                {
                    Headset.RemoveAt(0);
                }
                Headset.Add(HeadsetName);
                DeleteFile(true);
                Serialize(Headset, true);
            }

            if (m_BluetoothSupport == null)
            {
                m_BluetoothSupport = new BluetoothSupport();
                m_BluetoothSupport.OnDeviceNameInquiry += new BluetoothSupport.ProcessDeviceNameInquiry(m_BluetoothSupport_OnDeviceNameInquiry);
                m_BluetoothSupport.OnInquiryCompleted += new BluetoothSupport.ProcessInquiryCompleted(m_BluetoothSupport_OnInquiryCompleted);
                m_BluetoothSupport.OnBTResult += new BluetoothSupport.ProcessBTResult(m_BluetoothSupport_OnBTResult);
            }
            // Starts the inquiry. Completion and device names arrive through the callbacks below,
            // which run their UI work through Dispatcher.Invoke.
            m_BluetoothSupport.SearchBluetoothHeadsets();
        }

        /// <summary>
        /// Only a successful inquiry proceeds: pairing starts on the UI thread, and an empty target
        /// name is turned into a connect failure so the error dialog appears. A failed inquiry
        /// reports a failure too, which restores the panel.
        /// </summary>
        private void m_BluetoothSupport_OnInquiryCompleted(bool status)
        {
            if (status)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                    {
                        if (!string.IsNullOrEmpty(szPairedHeadset))
                        {
                            m_BluetoothSupport.PairBluetoothHeadset(szPairedHeadset, "0000");
                        }
                        else
                        {
                            m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions.CONNECT, false);
                        }
                  }));
            }
            else
            {
                m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions.SEARCH, false);
            }
        }

        /// <summary>
        /// Reads len ANSI characters from the buffer and then frees it with FreeHGlobal. The buffer
        /// therefore has to come from AllocHGlobal and must not be used or freed again after this
        /// call.
        /// </summary>
        void m_BluetoothSupport_OnDeviceNameInquiry(IntPtr name, int len)
        {
            string strDevName = Marshal.PtrToStringAnsi(name, len);

            if (!string.IsNullOrEmpty(HeadsetName) && HeadsetName.Equals(strDevName) && m_BluetoothSupport != null)
            {
                {
                    szPairedHeadset = HeadsetName;
                }
            }

            Marshal.FreeHGlobal(name);
        }

        /// <summary>
        /// Drives the chain: pair success starts the connect, and connect success shows the success
        /// dialog. Any failure, whether from search, pair or connect, shows the failure dialog, whose
        /// OK only hides it. Every result ends by raising
        /// OnUpdateLLConnectDelegate.
        /// </summary>
        void m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions action, bool status)
        {
            bResponse = true;
            if (action == BluetoothSupport.BTActions.PAIR)
            {
                if (status)
                {
                    m_BluetoothSupport.ConnectBluetoothHeadset(szPairedHeadset);
                }
            }
            if (action == BluetoothSupport.BTActions.CONNECT)
            {
                if (status)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                    {
                        this.lbxHdstTrash.IsEnabled = true;
                        this.Cursor = Cursors.Arrow;
                        BusyWaitIndicator.StopAnimation();
                        BusyWaitIndicator.Visibility = Visibility.Collapsed;
                        this.uc_ErrorControl.Visibility = Visibility.Visible;
                        this.uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                        this.uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;
                        this.uc_ErrorControl.Open(Application.Current.Resources["str_ConnectionSuccess"].ToString());
                        DetachDialogHandlers();
                        this.uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOkConnect_Click);
                    }));                    
                }
            }
            if (!status)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                {
                    this.lbxHdstTrash.IsEnabled = true;
                    this.Cursor = Cursors.Arrow;
                    BusyWaitIndicator.StopAnimation();
                    BusyWaitIndicator.Visibility = Visibility.Collapsed;
                    this.uc_ErrorControl.Visibility = Visibility.Visible;
                    this.uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                    this.uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;
                    this.uc_ErrorControl.Open(Application.Current.Resources["str_ConnFail"].ToString());
                    DetachDialogHandlers();
                    this.uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnNo_Click);
                }));
            }
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                if (OnUpdateLLConnectDelegate != null)
                {
                    OnUpdateLLConnectDelegate(status);
                }
            }));
        }
        #endregion
    }
}
