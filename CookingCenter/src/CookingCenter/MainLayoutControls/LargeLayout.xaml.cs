/*
 * Drives the large-screen recipe view: a category bar, a recipe list loaded on a background
 * worker, a detail pane with times, ingredients and directions, and overlays for adding, editing,
 * importing and deleting. Static events link it to the add/edit form, category manager, importer,
 * main window and Bluetooth settings. Loaded subscribes to them and Unloaded removes the same
 * handlers. When speech is present, checking the voice box starts a recognizer and synthesizer on
 * a worker, and spoken commands step through sentence fragments taken from the shown ingredients
 * and directions. Most UI changes that leave this view first raise TurnOffSpeech, which tears that
 * speech state down on another worker.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Windows.Input;
using System.Xml.XPath;
using System.IO;
using ixvevo.BRANEREX.UI.Controls;
using CookingCenter.ManageRecipeControls;
using CookingCenter.RecipeDataMgmt;
using CookingCenter.SharedControls;
using CookingCenter.SpeechControls;
using System.Collections.Generic;
using CookingCenter.BluetoothControls;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CookingCenter.MainLayoutControls
{
    /// <summary>
    /// Interaction logic for LargeLayout.xaml
    /// </summary>
    public partial class LargeLayout : UserControl
    {
        /// <summary>
        /// Static, so shared by every instance; when non-empty, worker_RunWorkerCompleted reselects
        /// this title after the recipe list is rebuilt.
        /// </summary>
        static string SelectedTitle = string.Empty;

        /// <summary>
        /// Raised with IsEdit true and the displayed title when editing, or false and an empty
        /// string when adding; the event is static, so a handler is attached to the class rather
        /// than to one layout.
        /// </summary>
        public delegate void AddOrEditDelegate(bool IsEdit, string recipeTitle);
        public static event AddOrEditDelegate OnAddOrEditDelegate;

        public delegate void UpdateInteractiveDelegate();
        /// <summary>
        /// Raised after the recipe list of the selected category is rebuilt because a recipe was
        /// added or changed.
        /// </summary>
        public static event UpdateInteractiveDelegate OnUpdateInteractiveDelegate;

        public delegate void GoToInteractiveViewDelegate();
        /// <summary>
        /// Raised from BackButton_Click only when the ProbePlatform.IsSCExists check fails, after
        /// the recipe list grid is hidden.
        /// </summary>
        public static event GoToInteractiveViewDelegate OnGoToInteractiveViewDelegate;

        public delegate void RcpTitleForNotesDelegate(string RecipeTitle);
        /// <summary>
        /// Raised from ShowRecipeDetails with the loaded recipe's title once the detail pane has
        /// been filled.
        /// </summary>
        public static event RcpTitleForNotesDelegate OnRcpTitleForNotesDelegate;

        public delegate void ViewNoteDelegate(byte[] ink, string text);
        /// <summary>
        /// Raised at the end of every ShowRecipeDetails call with the recipe's stored note ink
        /// bytes and text, even when filling the detail pane threw partway.
        /// </summary>
        public static event ViewNoteDelegate OnViewNoteDelegate;

        /// <summary>
        /// Signature for the parameterless lambdas passed to Dispatcher.Invoke, which needs a
        /// concrete delegate type rather than a bare lambda.
        /// </summary>
        public delegate void NoArgumentDelegate();

        /// <summary>
        /// Bubbling routed event used as the single path for switching speech off;
        /// LargeLayout_TurnOffSpeech handles it on this same control and is attached only when both
        /// ProbePlatform checks pass, so otherwise raising it does nothing here.
        /// </summary>
        public static readonly RoutedEvent TurnOffSpeechEvent = EventManager.RegisterRoutedEvent("TurnOffSpeech", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(LargeLayout));
        public event RoutedEventHandler TurnOffSpeech
        {
            add { AddHandler(TurnOffSpeechEvent, value); }
            remove { RemoveHandler(TurnOffSpeechEvent, value); }
        }
        /// <summary>
        /// Raised on Unloaded, by the Back button, by every overlay-opening button and when the
        /// voice box is unchecked; each call starts its own background teardown.
        /// </summary>
        public void RaiseTurnOffSpeech()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(LargeLayout.TurnOffSpeechEvent);
            newEventArgs.RoutedEvent = LargeLayout.TurnOffSpeechEvent;
            RaiseEvent(newEventArgs);
        }

        #region Dependency properties to change control image height for readtimecopy

        /// <summary>
        /// Gets or sets the Ingredient Image Row number
        /// </summary>
        public string IngrImgRow
        {
            get { return (string)GetValue(IngrImgRowProperty); }
            set { SetValue(IngrImgRowProperty, value); }
        }
        /// <summary>
        /// Stored as strings; LargeLayout_Loaded replaces the defaults "1", "1" and "532" with "0",
        /// "2" and "645" when speech is unavailable, which is also when the larger time control is
        /// shown.
        /// </summary>
        public static DependencyProperty IngrImgRowProperty = DependencyProperty.Register("IngrImgRow", typeof(string), typeof(LargeLayout),
                new PropertyMetadata("1"));

        /// <summary>
        /// Gets or sets the Ingredient Image Row Span number
        /// </summary>
        public string IngrImgRowSpan
        {
            get { return (string)GetValue(IngrImgRowSpanProperty); }
            set { SetValue(IngrImgRowSpanProperty, value); }
        }

        public static DependencyProperty IngrImgRowSpanProperty = DependencyProperty.Register("IngrImgRowSpan", typeof(string), typeof(LargeLayout),
                new PropertyMetadata("1"));

        /// <summary>
        /// Gets or sets the Ingredient Image Row height
        /// </summary>
        public string IngrImgHeight
        {
            get { return (string)GetValue(IngrImgHeightProperty); }
            set { SetValue(IngrImgHeightProperty, value); }
        }

        public static DependencyProperty IngrImgHeightProperty = DependencyProperty.Register("IngrImgHeight", typeof(string), typeof(LargeLayout),
                new PropertyMetadata("532"));

        #endregion

        /// <summary>
        /// Category whose recipes are currently listed; PopulateRecipes sets it and hands it to the
        /// background loader, and btnOk_Click deletes from it.
        /// </summary>
        string CategoryName = string.Empty;
        /// <summary>
        /// First entry of the stored headset list, read on Connect or Disconnect;
        /// m_BluetoothSupport_OnBTResult clears it on every result.
        /// </summary>
        string HeadsetName = string.Empty;
        /// <summary>
        /// Title of the recipe waiting for delete confirmation, taken from the delete button's
        /// content.
        /// </summary>
        string RecipeTitle = string.Empty;
        
        public LargeLayout()
        {
            // Event wiring is left to Loaded and Unloaded so that the static subscriptions exist
            // only while the control is loaded; a control that is loaded again subscribes again.
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(LargeLayout_Loaded);
            this.Unloaded += new RoutedEventHandler(LargeLayout_Unloaded);
            
        }

        /// <summary>
        /// Wires all handlers, then configures the view for the platform: ProbePlatform.IsSCExists
        /// decides whether the category bar is filled or the recipe list hidden, and
        /// ProbePlatform.IsSpeech decides between the speech layout and an enlarged layout without
        /// speech or Bluetooth controls.
        /// </summary>
        void LargeLayout_Loaded(object sender, RoutedEventArgs e)
        {
            // The Back button appears only once a recipe is open in ShowRecipeDetails.
            BackBtn.Visibility = Visibility.Collapsed;
            
            // Speech and Bluetooth handlers, including TurnOffSpeech, are attached only when both
            // checks pass; LargeLayout_Unloaded detaches the button and delegate handlers under
            // the same condition.
            if (ProbePlatform.IsSCExists && ProbePlatform.IsSpeech)
            {
                rdbtnSettings.Click += new RoutedEventHandler(rdbtnSettings_Click);
                btnConnect.Click += new RoutedEventHandler(btnConnect_Click);
                btnDisconnect.Click += new RoutedEventHandler(btnDisconnect_Click);
                chbVoiceCommands.Checked += new RoutedEventHandler(chbVoiceCommands_Checked);
                chbVoiceCommands.Unchecked += new RoutedEventHandler(chbVoiceCommands_Unchecked);
                BluetoothScreens.OnUpdateBTConnectDelegate += new BluetoothScreens.UpdateBTConnectDelegate(BluetoothScreens_OnUpdateBTConnectDelegate);
                BluetoothControls.settings.OnUpdateLLConnectDelegate += new BluetoothControls.settings.UpdateLLConnectDelegate(settings_OnUpdateLLConnectDelegate);
                BluetoothControls.settings.OnHideLL_BTGridDelegate += new BluetoothControls.settings.HideLL_BTGridDelegate(settings_OnHideLL_BTGridDelegate);
                BluetoothControls.settings.OnDisconnectHdstDelegate += new BluetoothControls.settings.DisconnectHdstDelegate(settings_OnDisconnectHdstDelegate);
                SpeechPopout.OnUncheckSpeechDelegate += new SpeechPopout.UncheckSpeechDelegate(SpeechPopout_OnUncheckSpeechDelegate);

                TurnOffSpeech += new RoutedEventHandler(LargeLayout_TurnOffSpeech);
            }

            btnEditRecipe.Click += new RoutedEventHandler(btnEditRecipe_Click);
            btnAddNewRecipe.Click += new RoutedEventHandler(btnAddNewRecipe_Click);
            btnBrowse.Click += new RoutedEventHandler(btnBrowse_Click);
            btnManageCategories.Click += new RoutedEventHandler(btnManageCategories_Click);
            // These static events keep a reference to this instance until Unloaded removes them;
            // removing with a new delegate works because delegates to the same method on the same
            // target compare equal.
            ManageCategories.OnUpdateCategoryDelegate += new ManageCategories.UpdateCategoryDelegate(ManageCategories_OnUpdateCategoryDelegate);
            uc_ReceipeBrowser.OnExtractReceipeData += new ReceipeBrowser.ExtractReceipeData(RecipeBrowser_OnExtractReceipeData);
            AddNewReciepe.OnBrowseToShowRcpDelegate += new AddNewReciepe.BrowseToShowRcpDelegate(AddNewReciepe_OnBrowseToShowRcpDelegate);
            Recipe.OnUpdateRcpListDelegate += new Recipe.UpdateRcpListDelegate(Recipe_OnUpdateRcpListDelegate);
            AddNewReciepe.OnUpdateRcpListAfterAddNewRcpDelegate += new AddNewReciepe.UpdateRcpListAfterAddNewRcpDelegate(AddNewReciepe_OnUpdateRcpListAfterAddNewRcpDelegate);
            WindowMain.OnShowRecipeDelegate += new WindowMain.ShowRecipeDelegate(WindowMain_OnShowRecipeDelegate);
            AddNewReciepe.OnShowBrowserDelegate += new AddNewReciepe.ShowBrowserDelegate(AddNewReciepe_OnShowBrowserDelegate);

            // Any failure here is swallowed, leaving whatever part of the layout was already
            // configured.
            try
            {
                if (ProbePlatform.IsSCExists)
                    PopulateCategoriesOnNavBar();
                else
                    RcpListGrid.Visibility = Visibility.Collapsed;

                if (ProbePlatform.IsSpeech)
                {
                    // Flags the final command entry so it can style itself as the last one; an
                    // empty list is skipped so nothing is indexed at -1.
                    if (lbxCommandList.Items.Count > 0)
                        (lbxCommandList.Items[lbxCommandList.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;

                    // Passing true writes the connect caption with the stored headset name onto
                    // btnConnect.
                    UpdateConnectedHeadsetName(true);

                    // Control size changes

                    TimeSizeCtrl.Visibility = Visibility.Visible;
                    IntlTimeSizeCtrl.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Hide bluetooth and speech related incase of no Speech support
                    SpeechGrd.Visibility = Visibility.Collapsed;
                    grdBluetoothImage.Visibility = Visibility.Collapsed;
                    rdbtnSettings.Visibility = Visibility.Collapsed;
                    SpeechBckgrd.Visibility = Visibility.Collapsed;

                    // Ingredient and Directions control sizes increase in case of speech not supported
                    TimeSizeCtrl.Visibility = Visibility.Collapsed;
                    IntlTimeSizeCtrl.Visibility = Visibility.Visible;
                    IngrImgRow = "0";
                    IngrImgRowSpan = "2";
                    IngrImgHeight = "645";
                }
            }
            catch (Exception)
            {
            }
        }

        void LargeLayout_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSCExists && ProbePlatform.IsSpeech)
            {
                // Starts the speech teardown worker before the control's handlers go away; the
                // teardown itself runs asynchronously.
                RaiseTurnOffSpeech();

                rdbtnSettings.Click -= new RoutedEventHandler(rdbtnSettings_Click);
                btnConnect.Click -= new RoutedEventHandler(btnConnect_Click);
                btnDisconnect.Click -= new RoutedEventHandler(btnDisconnect_Click);
                chbVoiceCommands.Checked -= new RoutedEventHandler(chbVoiceCommands_Checked);
                chbVoiceCommands.Unchecked -= new RoutedEventHandler(chbVoiceCommands_Unchecked);
                BluetoothScreens.OnUpdateBTConnectDelegate -= new BluetoothScreens.UpdateBTConnectDelegate(BluetoothScreens_OnUpdateBTConnectDelegate);
                BluetoothControls.settings.OnUpdateLLConnectDelegate -= new BluetoothControls.settings.UpdateLLConnectDelegate(settings_OnUpdateLLConnectDelegate);
                BluetoothControls.settings.OnHideLL_BTGridDelegate -= new BluetoothControls.settings.HideLL_BTGridDelegate(settings_OnHideLL_BTGridDelegate);
                BluetoothControls.settings.OnDisconnectHdstDelegate -= new BluetoothControls.settings.DisconnectHdstDelegate(settings_OnDisconnectHdstDelegate);
                SpeechPopout.OnUncheckSpeechDelegate -= new SpeechPopout.UncheckSpeechDelegate(SpeechPopout_OnUncheckSpeechDelegate);
            }            

            // Non-speech handlers are removed on every platform, mirroring the unconditional
            // subscriptions in Loaded.
            btnAddNewRecipe.Click -= new RoutedEventHandler(btnAddNewRecipe_Click);
            btnEditRecipe.Click -= new RoutedEventHandler(btnEditRecipe_Click);
            btnBrowse.Click -= new RoutedEventHandler(btnBrowse_Click);
            btnManageCategories.Click -= new RoutedEventHandler(btnManageCategories_Click);
            ManageCategories.OnUpdateCategoryDelegate -= new ManageCategories.UpdateCategoryDelegate(ManageCategories_OnUpdateCategoryDelegate);
            uc_ReceipeBrowser.OnExtractReceipeData -= new ReceipeBrowser.ExtractReceipeData(RecipeBrowser_OnExtractReceipeData);
            AddNewReciepe.OnBrowseToShowRcpDelegate -= new AddNewReciepe.BrowseToShowRcpDelegate(AddNewReciepe_OnBrowseToShowRcpDelegate);
            Recipe.OnUpdateRcpListDelegate -= new Recipe.UpdateRcpListDelegate(Recipe_OnUpdateRcpListDelegate);
            AddNewReciepe.OnUpdateRcpListAfterAddNewRcpDelegate -= new AddNewReciepe.UpdateRcpListAfterAddNewRcpDelegate(AddNewReciepe_OnUpdateRcpListAfterAddNewRcpDelegate);
            WindowMain.OnShowRecipeDelegate -= new WindowMain.ShowRecipeDelegate(WindowMain_OnShowRecipeDelegate);
            AddNewReciepe.OnShowBrowserDelegate -= new AddNewReciepe.ShowBrowserDelegate(AddNewReciepe_OnShowBrowserDelegate);
        }

        /// <summary>
        /// Returns from the recipe detail pane to the list: shows the recipe grid and re-enables
        /// the category bar when ProbePlatform.IsSCExists holds, otherwise hides the grid and
        /// raises OnGoToInteractiveViewDelegate. WindowMain_OnShowRecipeDelegate calls it with null
        /// arguments, which it never reads.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSCExists)
            {
                RcpListGrid.Visibility = Visibility.Visible;
                lbxRdioButtonsNavigation.IsEnabled = true;

                if (ProbePlatform.IsSpeech)
                {
                    grdBluetoothImage.Visibility = Visibility.Collapsed;
                    uc_BluetoothScreens.Visibility = Visibility.Collapsed;
                    // Leaving a recipe ends any reading of it, and the indicator text goes back to
                    // the enable-voice prompt.
                    RaiseTurnOffSpeech();

                    tblEnableVoice.Visibility = Visibility.Visible;
                    if (tblReadRecipe.Visibility == Visibility.Visible)
                    {
                        tblReadRecipe.Visibility = Visibility.Collapsed;
                        // Detached together with hiding the read prompt so the popout no longer
                        // opens from the collapsed hint; chbVoiceCommands_Checked attaches it
                        // again.
                        brdInner.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(brdInner_PreviewMouseLeftButtonUp);
                    }
                }
            }
            else
            {
                RcpListGrid.Visibility = Visibility.Collapsed;

                if (OnGoToInteractiveViewDelegate != null)
                    OnGoToInteractiveViewDelegate();
            }

            uc_AddNewReciepe.Visibility = Visibility.Collapsed;
            grdBodyContainer.Visibility = Visibility.Collapsed;
            BtmNavCntCtrl.Visibility = Visibility.Visible;
            // Edit stays disabled until ShowRecipeDetails opens a recipe again.
            btnEditRecipe.IsEnabled = false;
            BackBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Recovers the selected category from the item's ToString, which for a content control is
        /// the type name, a colon and the content. Example:
        /// "CookingCenter.SharedControls.CustomizedListBoxItem: Desserts" splits into an empty
        /// first part and " Desserts", trimmed to "Desserts". Returns an empty string when nothing
        /// is selected or the split fails.
        /// </summary>
        private string GetSelectedCategory()
        {
            string strCatName = string.Empty;

            try
            {
                if (lbxRdioButtonsNavigation.SelectedIndex > -1)
                {
                    string[] strArray = Regex.Split(lbxRdioButtonsNavigation.Items[lbxRdioButtonsNavigation.SelectedIndex].ToString(), "CookingCenter.SharedControls.CustomizedListBoxItem:");
                    strCatName = strArray[1].TrimStart();
                }
            }
            catch (Exception)
            {
            }

            return strCatName;
        }

        /// <summary>
        /// Appends one selectable item per stored category without clearing the list first, so the
        /// edit path in ManageCategories_OnUpdateCategoryDelegate empties it before calling.
        /// UpdateSerializer runs before Deserialize on every call.
        /// </summary>
        private void PopulateCategoriesOnNavBar()
        {
            RecipeUpdateList.UpdateSerializer();
            List<RecipeSettings> rcpData = RecipeUpdateList.Deserialize();

            if (rcpData.Count > 0)
            {
                CustomizedListBoxItem listboxitem;
                foreach (RecipeSettings rcp in rcpData)
                {
                    listboxitem = new CustomizedListBoxItem();
                    listboxitem.Content = rcp.Category;
                    listboxitem.IsTabStop = false;
                    listboxitem.IsSelected = false;
                    // Selecting an item, by touch or by setting SelectedIndex in code, loads that
                    // category's recipes through RadioButton_Checked.
                    listboxitem.Selected += new RoutedEventHandler(RadioButton_Checked);
                    lbxRdioButtonsNavigation.Items.Add(listboxitem);
                }
            }
        }

        /// <summary>
        /// Handler for each category item's Selected event; the item's content is the category name
        /// passed to PopulateRecipes.
        /// </summary>
        private void RadioButton_Checked(Object sender, RoutedEventArgs e)
        {
            try
            {
                CustomizedListBoxItem lbi = sender as CustomizedListBoxItem;

                if (lbi != null)
                {
                    lbi.IsSelected = true;

                    if (lbi.Content != null)
                        PopulateRecipes(lbi.Content.ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        private void btnNoSelectOk_Click(object sender, RoutedEventArgs e)
        {
            uc_ErrorControl.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Raised by the Bluetooth settings to drop the headset: unchecking the voice box first
        /// switches speech off through chbVoiceCommands_Unchecked, and the outcome of the
        /// disconnect request arrives later as a DISCONNECT result.
        /// </summary>
        void settings_OnDisconnectHdstDelegate()
        {
            try
            {
                chbVoiceCommands.IsChecked = false;

                // Created lazily and reused; every creation path attaches all three handlers, so
                // a later Connect's search and the outcome reach the UI.
                if (m_BluetoothSupport == null)
                {
                    m_BluetoothSupport = new BluetoothSupport();
                    m_BluetoothSupport.OnDeviceNameInquiry += new BluetoothSupport.ProcessDeviceNameInquiry(m_BluetoothSupport_OnDeviceNameInquiry);
                    m_BluetoothSupport.OnInquiryCompleted += new BluetoothSupport.ProcessInquiryCompleted(m_BluetoothSupport_OnInquiryCompleted);
                    m_BluetoothSupport.OnBTResult += new BluetoothSupport.ProcessBTResult(m_BluetoothSupport_OnBTResult);
                }

                m_BluetoothSupport.DisconnectBluetoothHeadset();  // call BT DLL to disconnect
            }
            catch (Exception)
            {
            }
        }

        void settings_OnHideLL_BTGridDelegate()
        {
            grdBluetoothImage.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Feeds a connection status from the settings screen into the path a live result takes:
        /// it goes through m_BluetoothSupport_OnBTResult as a CONNECT result, which shows the
        /// connected state for true and the disconnected state for false.
        /// </summary>
        void settings_OnUpdateLLConnectDelegate(bool status)
        {
            try
            {
                UpdateConnectedHeadsetName(status);             //Update Headset name
                grdBluetoothImage.Visibility = Visibility.Visible;
                m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions.CONNECT, status);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same handling as settings_OnUpdateLLConnectDelegate, for status reported by the
        /// Bluetooth screens, but without a surrounding try.
        /// </summary>
        void BluetoothScreens_OnUpdateBTConnectDelegate(bool status)
        {
            UpdateConnectedHeadsetName(status);             //Update Headset name
            grdBluetoothImage.Visibility = Visibility.Visible;
            m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions.CONNECT, status);
        }

        /// <summary>
        /// Writes the stored headset's name into a button caption: true sets btnConnect to the
        /// connect text plus the name, false sets btnDisconnect to the disconnect text plus the
        /// name. The name is the part of the first stored entry before '[', e.g. "Headset[x]" gives
        /// "Headset", and an entry starting with '[' gets the no-name resource. With no stored
        /// entry ElementAt throws and both captions stay unchanged.
        /// </summary>
        private void UpdateConnectedHeadsetName(bool status)
        {
            try
            {
                List<string> connectedHeadsets = BluetoothControls.settings.Deserialize(true);
                string headsetinfo = connectedHeadsets.ElementAt(0);
                string[] result = headsetinfo.Split('[');

                if (string.IsNullOrEmpty(result[0]))
                    result[0] = Application.Current.Resources["str_NoName"].ToString();

                if (status)
                {
                    TextBlock txtBlk = new TextBlock();
                    txtBlk.Text = Application.Current.Resources["str_Connect"].ToString() + " " + result[0];
                    txtBlk.TextWrapping = TextWrapping.Wrap;
                    btnConnect.Content = txtBlk;
                }
                else
                {
                    TextBlock txtBlk = new TextBlock();
                    txtBlk.Text = Application.Current.Resources["str_btnDisconnect"].ToString() + " " + result[0];
                    txtBlk.TextWrapping = TextWrapping.Wrap;
                    btnDisconnect.Content = txtBlk;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Central handler for Bluetooth outcomes, called by BluetoothSupport and by the forwarding
        /// methods above. Every branch stops the busy indicator and toggles two mutually exclusive
        /// sets: Connect button, inactive image and cross versus Disconnect button, tick and active
        /// image. Updates go through Dispatcher.Invoke so they run on the control's thread
        /// whichever thread reports the result.
        /// </summary>
        void m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions action, bool status)
        {
            HeadsetName = string.Empty;

            // A successful PAIR asks m_BluetoothSupport to connect the headset found during
            // inquiry, whose CONNECT result then updates the buttons below; a failed PAIR shows
            // the disconnected state.
            if (action == BluetoothSupport.BTActions.PAIR)       // Connecting to already paired headset
            {
                if (status)
                {
                    m_BluetoothSupport.ConnectBluetoothHeadset(szPairedHeadset);
                }
                else if (!status)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.Cursor = Cursors.Arrow;    // Reset Busy Indicator
                        BusyWaitIndicator.StopAnimation();
                        BusyWaitIndicator.Visibility = Visibility.Collapsed;

                        btnConnect.Visibility = Visibility.Visible;             // Make Connect button visible
                        imgInactive.Visibility = Visibility.Visible;     //Regular Bluetooth image should appear
                        imgCross.Visibility = Visibility.Visible;		//Cross gif should appear			
                        UpdateConnectedHeadsetName(false);              // Update Connect status

                        btnDisconnect.Visibility = Visibility.Collapsed;     // Make Disconnect button hidden
                        imgTick.Visibility = Visibility.Collapsed;		//Tick image should not appear
                        imgActive.Visibility = Visibility.Collapsed;		//Bluetooth green image should not appear
                    }));
                }
            }

            // Update the connect state
            if (action == BluetoothSupport.BTActions.CONNECT)
            {
                if (status)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.Cursor = Cursors.Arrow;    // Reset Busy Indicator
                        BusyWaitIndicator.StopAnimation();
                        BusyWaitIndicator.Visibility = Visibility.Collapsed;

                        btnConnect.Visibility = Visibility.Collapsed;      // Make Connect button hidden
                        imgInactive.Visibility = Visibility.Collapsed;
                        imgCross.Visibility = Visibility.Collapsed;
                        // Refreshes the Disconnect button's caption, the one shown in the
                        // connected state.
                        UpdateConnectedHeadsetName(false);              // Update Disconnect status

                        btnDisconnect.Visibility = Visibility.Visible;     // Make Disconnect button visible
                        imgTick.Visibility = Visibility.Visible;		//Tick image should appear
                        imgActive.Visibility = Visibility.Visible;		//Bluetooth green image should appear
                    }));
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.Cursor = Cursors.Arrow;    // Reset Busy Indicator
                        BusyWaitIndicator.StopAnimation();
                        BusyWaitIndicator.Visibility = Visibility.Collapsed;

                        btnConnect.Visibility = Visibility.Visible;     // Make Connect button visible
                        imgInactive.Visibility = Visibility.Visible;
                        imgCross.Visibility = Visibility.Visible;		//Cross gif should appear
                        UpdateConnectedHeadsetName(false);              // Update Connect status

                        btnDisconnect.Visibility = Visibility.Collapsed;     // Make Disconnect button hidden
                        imgTick.Visibility = Visibility.Collapsed;	//Tick image should not appear
                        imgActive.Visibility = Visibility.Collapsed;		//Bluetooth green image should not appear
                    }));
                }
            }

            // Disconnect already connected headset
            if (action == BluetoothSupport.BTActions.DISCONNECT)
            {
                if (status)
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.Cursor = Cursors.Arrow;    // Reset Busy Indicator
                        BusyWaitIndicator.StopAnimation();
                        BusyWaitIndicator.Visibility = Visibility.Collapsed;

                        btnDisconnect.Visibility = Visibility.Collapsed;     // Make Disconnect button hidden
                        imgTick.Visibility = Visibility.Collapsed;	//Tick image should not appear
                        imgActive.Visibility = Visibility.Collapsed;		//Bluetooth green image should not appear
                        UpdateConnectedHeadsetName(true);               // Update Connect status

                        btnConnect.Visibility = Visibility.Visible;     // Make Connect button visible
                        imgInactive.Visibility = Visibility.Visible;		//Regular Bluetooth image should appear
                        imgCross.Visibility = Visibility.Visible;			//Cross gif should appear
                    }));
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
                    {
                        this.Cursor = Cursors.Arrow;    // Reset Busy Indicator
                        BusyWaitIndicator.StopAnimation();
                        BusyWaitIndicator.Visibility = Visibility.Collapsed;

                        btnDisconnect.Visibility = Visibility.Visible;     // Make Disconnect button visible
                        imgTick.Visibility = Visibility.Visible;		//Tick image should appear			
                        imgActive.Visibility = Visibility.Visible;		//Bluetooth green image should appear
                        UpdateConnectedHeadsetName(true);               // Update Connect status

                        btnConnect.Visibility = Visibility.Collapsed;      // Make Connect button hidden
                        imgInactive.Visibility = Visibility.Collapsed;     //Regular Bluetooth image should not appear
                        imgCross.Visibility = Visibility.Collapsed;		//Cross gif should not appear
                    }));
                }
            }
        }

        /// <summary>
        /// Starts the busy indicator, then disconnects only if a headset is stored; the indicator
        /// is stopped when the DISCONNECT result arrives through m_BluetoothSupport_OnBTResult,
        /// or at once when none is stored.
        /// </summary>
        private void btnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;             // Set Busy Indicator
            BusyWaitIndicator.StartAnimation();
            BusyWaitIndicator.Visibility = Visibility.Visible;

            List<string> connectedHeadsets = BluetoothControls.settings.Deserialize(true);
            if (connectedHeadsets.Count > 0)
                HeadsetName = connectedHeadsets.ElementAt(0);

            if (!string.IsNullOrEmpty(HeadsetName))                // Disconnect Bluetooth only if device is connected 
            {
                try
                {
                    // Unchecking raises chbVoiceCommands_Unchecked, so speech is switched off
                    // before the headset drops.
                    chbVoiceCommands.IsChecked = false;

                    if (m_BluetoothSupport == null)
                    {
                        m_BluetoothSupport = new BluetoothSupport();
                        m_BluetoothSupport.OnDeviceNameInquiry += new BluetoothSupport.ProcessDeviceNameInquiry(m_BluetoothSupport_OnDeviceNameInquiry);
                        m_BluetoothSupport.OnInquiryCompleted += new BluetoothSupport.ProcessInquiryCompleted(m_BluetoothSupport_OnInquiryCompleted);
                        m_BluetoothSupport.OnBTResult += new BluetoothSupport.ProcessBTResult(m_BluetoothSupport_OnBTResult);
                    }

                    m_BluetoothSupport.DisconnectBluetoothHeadset();  // call BT DLL to disconnect
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // With no stored headset nothing is connected: the busy indicator stops and the
                // disconnected controls are shown.
                this.Cursor = Cursors.Arrow;    // Reset Busy Indicator
                BusyWaitIndicator.StopAnimation();
                BusyWaitIndicator.Visibility = Visibility.Collapsed;

                btnDisconnect.Visibility = Visibility.Collapsed;     // Make Disconnect button hidden
                imgTick.Visibility = Visibility.Collapsed;		//Tick image should not appear
                imgActive.Visibility = Visibility.Collapsed;		//Bluetooth green image should not appear

                btnConnect.Visibility = Visibility.Visible;     // Make Connect button visible
                imgInactive.Visibility = Visibility.Visible;		//Regular Bluetooth image should appear
                imgCross.Visibility = Visibility.Visible;		//Cross gif should appear
            }
        }

        /// <summary>
        /// Called once per device found by SearchBluetoothHeadsets; the name arrives as an
        /// unmanaged ANSI buffer of len bytes, which this handler releases with FreeHGlobal. A
        /// device whose name equals HeadsetName is remembered in szPairedHeadset for pairing.
        /// </summary>
        void m_BluetoothSupport_OnDeviceNameInquiry(IntPtr name, int len)
        {
            string szDeviceName = Marshal.PtrToStringAnsi(name, len);

            if (!string.IsNullOrEmpty(HeadsetName) && HeadsetName.Equals(szDeviceName))
            {
                if (m_BluetoothSupport != null)
                {
                    // Paired BT headset name
                    szPairedHeadset = HeadsetName;
                }
            }

            Marshal.FreeHGlobal(name);
        }

        /// <summary>
        /// Name of the stored headset once the current inquiry has seen it; btnConnect_Click clears
        /// it before each search.
        /// </summary>
        string szPairedHeadset = string.Empty;

        /// <summary>
        /// After a successful inquiry, pairs with the remembered headset, or reports a failed
        /// CONNECT when it was not seen or the inquiry itself failed.
        /// </summary>
        void m_BluetoothSupport_OnInquiryCompleted(bool status)
        {
            if (status)
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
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
                m_BluetoothSupport_OnBTResult(BluetoothSupport.BTActions.CONNECT, false);
            }
        }

        /// <summary>
        /// Starts a connect: reads the stored headset name, resets szPairedHeadset and starts a
        /// device search. Control then passes through OnDeviceNameInquiry for each device,
        /// OnInquiryCompleted to pair, and OnBTResult, which connects and updates the buttons.
        /// </summary>
        void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            this.Cursor = Cursors.Wait;             // Set Busy Indicator
            BusyWaitIndicator.StartAnimation();
            BusyWaitIndicator.Visibility = Visibility.Visible;

            List<string> connectedHeadsets = BluetoothControls.settings.Deserialize(true);
            if (connectedHeadsets.Count > 0)
                HeadsetName = connectedHeadsets.ElementAt(0);

            if (!string.IsNullOrEmpty(HeadsetName))             // Connect Bluetooth only if device is selected 
            {
                szPairedHeadset = string.Empty;

                // Whichever call creates the BluetoothSupport object attaches these handlers;
                // later calls reuse the existing object.
                if (m_BluetoothSupport == null)
                {
                    m_BluetoothSupport = new BluetoothSupport();
                    m_BluetoothSupport.OnDeviceNameInquiry += new BluetoothSupport.ProcessDeviceNameInquiry(m_BluetoothSupport_OnDeviceNameInquiry);
                    m_BluetoothSupport.OnInquiryCompleted += new BluetoothSupport.ProcessInquiryCompleted(m_BluetoothSupport_OnInquiryCompleted);
                    m_BluetoothSupport.OnBTResult += new BluetoothSupport.ProcessBTResult(m_BluetoothSupport_OnBTResult);
                }

                // Search BT headset
                m_BluetoothSupport.SearchBluetoothHeadsets();
            }
            else
            {
                // Incase headset not selected and pressed Connect then change bluetooth button states
                this.Cursor = Cursors.Arrow;    // Reset Busy Indicator
                BusyWaitIndicator.StopAnimation();
                BusyWaitIndicator.Visibility = Visibility.Collapsed;
                btnConnect.Visibility = Visibility.Visible;     // Make Connect button visible
                imgInactive.Visibility = Visibility.Visible;    //Regular Blutooth image should appear
                imgCross.Visibility = Visibility.Visible;		//Cross gif should appear

                btnDisconnect.Visibility = Visibility.Collapsed;     // Make Disconnect button hidden
                imgTick.Visibility = Visibility.Collapsed;			//Tick image should not appear			
                imgActive.Visibility = Visibility.Collapsed;		//Bluetooth green image should not appear
            }
        }

        /// <summary>
        /// Lazily created by whichever Bluetooth action runs first, then reused by all of them.
        /// </summary>
        private BluetoothSupport m_BluetoothSupport = null;

        //Bluetooth BackButton presssed
        private void uc_BluetoothScreens_onCancel(UIElement Source)
        {
            uc_BluetoothScreens.Visibility = Visibility.Collapsed;

        }
        //Uncheck the voice commands
        void SpeechPopout_OnUncheckSpeechDelegate()
        {
            // Unchecking the box raises chbVoiceCommands_Unchecked, which switches speech off; the
            // check avoids raising it when the box is already clear.
            if (chbVoiceCommands.IsChecked.GetValueOrDefault() == true && chbVoiceCommands.IsChecked != null)
                chbVoiceCommands.IsChecked = false;
        }

        /// <summary>
        /// Rebuilds the list only when the added recipe's category is the one selected in the bar,
        /// then tells interactive views the list changed.
        /// </summary>
        void AddNewReciepe_OnUpdateRcpListAfterAddNewRcpDelegate(string CategoryName)
        {
            if (GetSelectedCategory().Equals(CategoryName))
            {
                PopulateRecipes(CategoryName);
                if (OnUpdateInteractiveDelegate != null)
                    OnUpdateInteractiveDelegate();
            }
        }

        /// <summary>
        /// Same refresh rule as above, for recipe changes reported by Recipe.
        /// </summary>
        void Recipe_OnUpdateRcpListDelegate(string szCategoryName)
        {
            if (GetSelectedCategory().Equals(szCategoryName))
            {
                PopulateRecipes(szCategoryName);
                if (OnUpdateInteractiveDelegate != null)
                    OnUpdateInteractiveDelegate();
            }
        }

        void AddNewReciepe_OnBrowseToShowRcpDelegate(string RecipeTitle)
        {
            ShowRecipeDetails(RecipeTitle);
        }

        /// <summary>
        /// Main window request to show a recipe: an empty title clears the list and returns to it,
        /// otherwise the recipe opens and is highlighted if it is in the current list. Afterwards
        /// the bar is moved to SelectedCategory; setting SelectedIndex raises the item's Selected
        /// event, which reloads that category's recipes.
        /// </summary>
        void WindowMain_OnShowRecipeDelegate(string RecipeTitle, string SelectedCategory)
        {
            try
            {
                if (string.IsNullOrEmpty(RecipeTitle))
                {
                    if (RecipeListData != null && RecipeListData.Count > 0)
                        RecipeListData.Clear();

                    BackButton_Click(null, null);
                }
                else
                {
                    ShowRecipeDetails(RecipeTitle);
                    SelectTitleInRcpListView(RecipeTitle);
                }

                if (GetSelectedCategory().Equals(SelectedCategory) == false)
                {
                    // The loop does not break, so with duplicate names the last match wins.
                    for (int i = 0; i < lbxRdioButtonsNavigation.Items.Count; i++)
                    {
                        if ((((ContentControl)lbxRdioButtonsNavigation.Items[i]).Content.ToString()).Equals(SelectedCategory))
                            lbxRdioButtonsNavigation.SelectedIndex = i;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Switches to the detail pane and fills it from the recipe stored under RecipeTitle: times
        /// and servings, one list row per line of ingredients and of directions, the category image
        /// and the Bluetooth image. The category bar stays disabled until BackButton_Click
        /// re-enables it. Note listeners are notified at the end.
        /// </summary>
        private RecipeData ShowRecipeDetails(string RecipeTitle)
        {
            BackBtn.Visibility = Visibility.Visible;
            lbxRdioButtonsNavigation.IsEnabled = false;
            btnEditRecipe.IsEnabled = true;

            // Loaded before the try, so a failure to read the recipe is not caught here.
            RecipeData Rcp = Recipe.DeserializeRecipeData(RecipeTitle);
            uc_AddNewReciepe.Visibility = Visibility.Collapsed;
            grdBodyContainer.Visibility = Visibility.Visible;
            BtmNavCntCtrl.Visibility = Visibility.Visible;
            RcpListGrid.Visibility = Visibility.Collapsed;
            uc_BluetoothScreens.Visibility = Visibility.Collapsed;

            try
            {
                // Only one of the two time controls is visible, as decided in LargeLayout_Loaded.
                // ApplyTemplate makes sure the template's named text blocks exist before FindName
                // looks them up.
                if (TimeSizeCtrl.Visibility == Visibility.Visible)
                {
                    TimeSizeCtrl.ApplyTemplate();
                    TextBlock tblServes = TimeSizeCtrl.Template.FindName("ServesTxt", TimeSizeCtrl) as TextBlock;
                    if (tblServes != null)
                    {
                        tblServes.Text = Rcp.Serves;
                    }

                    TextBlock tblPrepTime = TimeSizeCtrl.Template.FindName("PrepTimeTxt", TimeSizeCtrl) as TextBlock;
                    if (tblPrepTime != null)
                    {
                        // Value and unit joined by a space, e.g. PrepTime "20" with unit "min"
                        // gives "20 min".
                        tblPrepTime.Text = (Rcp.PrepTime + " " + Rcp.PrepTimeUnit);
                    }

                    TextBlock tblCookTime = TimeSizeCtrl.Template.FindName("CookTimeTxt", TimeSizeCtrl) as TextBlock;
                    if (tblCookTime != null)
                    {
                        tblCookTime.Text = (Rcp.CookTime + " " + Rcp.CookTimeUnit);
                    }
                }
                else
                {
                    IntlTimeSizeCtrl.ApplyTemplate();
                    TextBlock tblServes = IntlTimeSizeCtrl.Template.FindName("ServesTxt", IntlTimeSizeCtrl) as TextBlock;
                    if (tblServes != null)
                    {
                        tblServes.Text = Rcp.Serves;
                    }

                    TextBlock tblPrepTime = IntlTimeSizeCtrl.Template.FindName("PrepTimeTxt", IntlTimeSizeCtrl) as TextBlock;
                    if (tblPrepTime != null)
                    {
                        tblPrepTime.Text = (Rcp.PrepTime + " " + Rcp.PrepTimeUnit);
                    }

                    TextBlock tblCookTime = IntlTimeSizeCtrl.Template.FindName("CookTimeTxt", IntlTimeSizeCtrl) as TextBlock;
                    if (tblCookTime != null)
                    {
                        tblCookTime.Text = (Rcp.CookTime + " " + Rcp.CookTimeUnit);
                    }
                }

                tblRecipeName.Text = Rcp.RecipeTitle;
                SelectedTitle = Rcp.RecipeTitle;

                if (lbxIngredients != null)
                    lbxIngredients.Items.Clear();

                lbxIngredients.SelectedIndex = -1;
                lbxIngredients.ScrollToTop();
                lbxIngredients.UpdateLayout();

                if (lbxDirectionsMain != null)
                    lbxDirectionsMain.Items.Clear();

                lbxDirectionsMain.SelectedIndex = -1;
                lbxDirectionsMain.ScrollToTop();
                lbxDirectionsMain.UpdateLayout();

                string szIngredients = Rcp.Ingredients;
                // Each newline starts a new row, so a trailing newline yields an empty last row;
                // GetIngredients later reads these rows back for speech.
                string[] IngredientLines = szIngredients.Split('\n');
                ListBoxItem lbiIngred;
                foreach (string sIngredient in IngredientLines)
                {
                    lbiIngred = new ListBoxItem();
                    lbiIngred.Content = sIngredient;
                    lbxIngredients.Items.Add(lbiIngred);
                }
                string szDirections = Rcp.Directions;
                {
                    string[] DirectionsLines = szDirections.Split('\n');
                    ListBoxItem lbiDirect;
                    foreach (string sDirection in DirectionsLines)
                    {
                        lbiDirect = new ListBoxItem();
                        lbiDirect.Content = sDirection;
                        lbxDirectionsMain.Items.Add(lbiDirect);
                    }
                    {
                        // The image is looked up by the recipe's own category, not by the category
                        // selected in the bar.
                        var imgsource = GetCategoryPicture(Rcp.Category);
                        if (imgsource != null)
                            ViewRcpImg.Source = imgsource;

                        {
                            if (ProbePlatform.IsSCExists && ProbePlatform.IsSpeech)
                            {
                                // The Bluetooth image appears only if a headset is stored in
                                // settings.
                                List<string> connectedHeadsets = BluetoothControls.settings.Deserialize(true);
                                if (connectedHeadsets.Count > 0)
                                    grdBluetoothImage.Visibility = Visibility.Visible;
                            }

                            if (OnRcpTitleForNotesDelegate != null)
                                OnRcpTitleForNotesDelegate(Rcp.RecipeTitle);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Raised outside the try, so note viewers are updated even if filling the pane failed.
            if (OnViewNoteDelegate != null)
                OnViewNoteDelegate(Rcp.NoteInk, Rcp.NoteText);

            return Rcp;
        }

        /// <summary>
        /// The add form's web button opens the browser as Browse does, so its close is heard.
        /// </summary>
        void AddNewReciepe_OnShowBrowserDelegate()
        {
            btnBrowse_Click(null, null);
        }

        /// <summary>
        /// The importer hands over the extracted text, and the add form is shown pre-filled with it
        /// for the user to finish.
        /// </summary>
        void RecipeBrowser_OnExtractReceipeData(String Ingredients, String Directions, String Title)
        {
            uc_ReceipeBrowser.Visibility = Visibility.Collapsed;
            uc_AddNewReciepe.onCancel -= new AddNewReciepe.cancel(uc_AddNewReciepe_onCancel);
            uc_AddNewReciepe.onCancel += new AddNewReciepe.cancel(uc_AddNewReciepe_onCancel);
            uc_AddNewReciepe.Visibility = Visibility.Visible;
            uc_AddNewReciepe.PopulateExtractedRecipe(Ingredients, Directions, Title);
        }

        /// <summary>
        /// Category manager callback: a new category is appended to the bar, and an edited one
        /// triggers a full rebuild. The rebuild restores the selection by position, then refreshes
        /// both images if the item at that position now carries the edited name.
        /// </summary>
        private void ManageCategories_OnUpdateCategoryDelegate(string CategoryName, bool IsEdit)
        {
            if (!IsEdit)
            {
                CustomizedListBoxItem listboxitem = new CustomizedListBoxItem();
                listboxitem.Content = CategoryName;
                listboxitem.IsTabStop = false;
                listboxitem.IsSelected = false;
                listboxitem.Selected += new RoutedEventHandler(RadioButton_Checked);
                lbxRdioButtonsNavigation.Items.Add(listboxitem);
            }
            else
            {
                int SelectedIndex = lbxRdioButtonsNavigation.SelectedIndex;
                if (lbxRdioButtonsNavigation != null)
                    lbxRdioButtonsNavigation.Items.Clear();

                // SelectedIndex is reset before the items are replaced and set back afterwards;
                // setting it raises Selected on the item at that position, which reloads its
                // recipes.
                lbxRdioButtonsNavigation.SelectedIndex = -1;
                lbxRdioButtonsNavigation.ScrollToTop();
                lbxRdioButtonsNavigation.UpdateLayout();

                PopulateCategoriesOnNavBar();
                lbxRdioButtonsNavigation.SelectedIndex = SelectedIndex;

                //Category name edited to change the image source
                BitmapImage imgsource = null;
                if (lbxRdioButtonsNavigation.SelectedIndex > -1 &&
                    (((ContentControl)lbxRdioButtonsNavigation.Items[lbxRdioButtonsNavigation.SelectedIndex]).Content.ToString()).Equals(CategoryName))
                {
                    imgsource = GetCategoryPicture(CategoryName);
                    if (imgsource != null)
                        RcpListViewImg.Source = imgsource;
                    imgsource = GetCategoryPicture(CategoryName);
                    if (imgsource != null)
                        ViewRcpImg.Source = imgsource;
                }
            }
        }

        #region Speech Support

        /// <summary>
        /// Handles the routed TurnOffSpeech event by running UninitializeSynthesizer on a worker so
        /// that stopping the engines does not block the UI; the completion handler re-enables the
        /// voice box.
        /// </summary>
        void LargeLayout_TurnOffSpeech(object sender, RoutedEventArgs e)
        {
            try
            {
                BackgroundWorker SpeechOffWorker = new BackgroundWorker();
                SpeechOffWorker.DoWork += new DoWorkEventHandler(SpeechOffWorker_DoWork);
                SpeechOffWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(SpeechOffWorker_RunWorkerCompleted);
                SpeechOffWorker.RunWorkerAsync();
            }
            catch (Exception)
            {
            }
        }

        void SpeechOffWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            UninitializeSynthesizer();
        }

        void SpeechOffWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Send priority puts the re-enable ahead of other queued UI work.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, ((NoArgumentDelegate)(() =>
            {
                chbVoiceCommands.IsEnabled = true;
            })));
        }

        #region Read Time

        /// <summary>
        /// Set when a press starts on a recipe's delete button, so the list item's mouse-up that
        /// follows does not open the recipe.
        /// </summary>
        private bool IsDeleteRecipe = false;
        private void chbVoiceCommands_Unchecked(object sender, RoutedEventArgs e)
        {
            // Marks the switch-off as user-initiated so UninitializeSynthesizer resets the
            // indicators even though the box is already unchecked.
            IsUserSpeechOff = true;
            RaiseTurnOffSpeech();
        }

        /// <summary>
        /// Disables the box until the worker finishes, fades in the speech indicator, swaps the
        /// hint to the read prompt, makes the inner border open the speech popout, then starts the
        /// recognizer and synthesizer on a worker.
        /// </summary>
        private void chbVoiceCommands_Checked(object sender, RoutedEventArgs e)
        {
            chbVoiceCommands.IsEnabled = false;

            Storyboard sb;
            sb = this.FindResource("MessageFadeIn") as Storyboard;
            if (sb != null)
                sb.Begin(brdOuter, true);
            brdOuter.Style = this.FindResource("OuterBorderStyle") as Style;

            sb = this.FindResource("MessageFadeIn") as Storyboard;
            if (sb != null)
                sb.Begin(brdInner, true);
            brdInner.Style = this.FindResource("InnerBorderStyle") as Style;

            pthBack.Visibility = Visibility.Visible;
            sb = this.FindResource("MessageFadeIn") as Storyboard;
            if (sb != null)
                sb.Begin(pthBack, true);
            pthBack.Style = this.FindResource("BackPathTipStyle") as Style;

            sb = this.FindResource("MessageFadeIn") as Storyboard;
            if (sb != null)
                sb.Begin(pthFront, true);
            pthFront.Style = this.FindResource("FrontPathTipStyle") as Style;
            // UninitializeSynthesizer restores this margin to 22 when speech ends.
            pthFront.Margin = new Thickness(18, 0, 0, 0);
            tblEnableVoice.Visibility = Visibility.Collapsed;
            tblReadRecipe.Visibility = Visibility.Visible;

            // Removed again in BackButton_Click and UninitializeSynthesizer when the read prompt
            // is hidden.
            brdInner.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(brdInner_PreviewMouseLeftButtonUp);

            BackgroundWorker VoiceWorker = new BackgroundWorker();
            VoiceWorker.DoWork += new DoWorkEventHandler(VoiceWorker_DoWork);
            VoiceWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(VoiceWorker_RunWorkerCompleted);
            VoiceWorker.RunWorkerAsync();
        }

        void VoiceWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, ((NoArgumentDelegate)(() =>
            {
                chbVoiceCommands.IsEnabled = true;
            })));
        }

        private void brdInner_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            uc_SpeechPopout.onCancel -= new SpeechPopout.cancel(uc_SpeechPopout_onCancel);
            uc_SpeechPopout.onCancel += new SpeechPopout.cancel(uc_SpeechPopout_onCancel);
            uc_SpeechPopout.Visibility = Visibility.Visible;
        }

        private void uc_SpeechPopout_onCancel(UIElement Source)
        {
            uc_SpeechPopout.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Reads the checkbox on the UI thread through a synchronous Invoke, then initializes
        /// speech on this worker thread only if the box is still checked, so unchecking it before
        /// the worker runs skips setup.
        /// </summary>
        void VoiceWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool IsChecked = false;
            try
            {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send,
                        ((NoArgumentDelegate)(() =>
                        {
                            if (chbVoiceCommands.IsChecked.GetValueOrDefault() == true && chbVoiceCommands.IsChecked != null)
                                IsChecked = true;
                            else
                                IsChecked = false;
                        })));

                    // Setup and teardown take turns, so neither meets the engines half built.
                    lock (speechLock)
                    if (IsChecked)
                    {
                        InitializeSynthesizer();
                    }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds each ingredient row's text to spTextForSpeech as sentence fragments. A row's
        /// ToString is "System.Windows.Controls.ListBoxItem: " plus its text; splitting on the type
        /// prefix leaves the text, which is trimmed and split at every '.'. Example: "Chop onion.
        /// Fry." yields "Chop onion", " Fry" and an empty fragment, which SpeakText later skips.
        /// </summary>
        private void GetIngredients()
        {
            try
            {
                for (int i = 0; i < lbxIngredients.Items.Count; i++)
                {
                    // split to get ingredient only
                    string[] strArray = Regex.Split(lbxIngredients.Items.GetItemAt(i).ToString(), "System.Windows.Controls.ListBoxItem:");

                    if (strArray.Length > 1)
                    {
                        string[] sIngredArray = strArray[1].Trim().Split('.');
                        spTextForSpeech.AddRange(sIngredArray);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same extraction as GetIngredients for the directions list; it runs after GetIngredients,
        /// so reading covers ingredients first.
        /// </summary>
        private void GetPreparation()
        {
            try
            {
                for (int i = 0; i < lbxDirectionsMain.Items.Count; i++)
                {
                    // split to get direction only
                    string[] strArray = Regex.Split(lbxDirectionsMain.Items.GetItemAt(i).ToString(), "System.Windows.Controls.ListBoxItem:");

                    if (strArray.Length > 1)
                    {
                        string[] sDirectArray = strArray[1].Trim().Split('.');
                        spTextForSpeech.AddRange(sDirectArray);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Speaks one fragment asynchronously, or, if CancelSpokenText paused speech, resumes it
        /// and ignores TextToSpeak. Empty fragments are skipped by advancing iSpeechIndex and
        /// recursing until a non-empty fragment or the end of the list is reached.
        /// </summary>
        private void SpeakText(string TextToSpeak)
        {
            try
            {
                if (SpeechSynth != null)
                {
                    if (IsDiscontinue)
                    {
                        SpeechSynth.Resume();
                        IsDiscontinue = false;
                    }
                    else
                    {
                        if (!TextToSpeak.Equals(string.Empty))
                            SpeechSynth.SpeakAsync(TextToSpeak);
                        else
                        {
                            iSpeechIndex++;

                            if (CheckSpeechEnd() == false)
                                SpeakText(spTextForSpeech.ElementAt(iSpeechIndex));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pauses rather than cancels, and IsDiscontinue tells the next SpeakText call to resume
        /// where speech stopped.
        /// </summary>
        private void CancelSpokenText()
        {
            try
            {
                if (SpeechSynth != null)
                {
                    IsDiscontinue = true;
                    SpeechSynth.Pause();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when an asynchronous utterance ends. IsIncSpeechIndex advances past the fragment
        /// just spoken (it is false after Repeat, so the position stays). In read-all mode the
        /// handler chains to the next fragment, and at the end it rewinds to 0 and pauses.
        /// </summary>
        void SpeechSynth_SpeakCompleted(object sender, System.Speech.Synthesis.SpeakCompletedEventArgs e)
        {
            try
            {
                if (IsIncSpeechIndex)
                {
                    // increment SpeechIndexCount
                    iSpeechIndex++;
                }

                if (IsReadAll)
                {
                    if (CheckSpeechEnd() == false)
                    {
                        SpeakText(spTextForSpeech.ElementAt(iSpeechIndex));
                    }
                    else
                    {
                        iSpeechIndex = 0;
                        CancelSpokenText();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True only when the index has reached exactly the fragment count; with no list yet the
        /// exception is swallowed and false is returned.
        /// </summary>
        private bool CheckSpeechEnd()
        {
            try
            {
                // check for end of text
                if (spTextForSpeech.Count == iSpeechIndex)
                    return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Dispatches a recognized command by comparing it with the resource strings given to the
        /// grammar in InitializeSynthesizer. Every command first restores advance-after-speaking
        /// and single-fragment mode. Example: after Start speaks fragment 0, completion moves the
        /// index to 1; Continue then speaks fragment 1, Repeat speaks fragment 0 again without
        /// advancing, Read chains from 1 to the end, and Stop pauses.
        /// </summary>
        private void m_SpeechSupport_OnProcessCommand(string Command)
        {
            try
            {
                // Ignored until InitializeSynthesizer has created the synthesizer.
                if (SpeechSynth == null)
                    return;

                IsIncSpeechIndex = true;
                IsReadAll = false;

                if (Command.Equals(Application.Current.Resources["strStart"].ToString()))
                {
                    iSpeechIndex = 0;

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, ((NoArgumentDelegate)(() =>
                    {
                        SpeakText(spTextForSpeech.ElementAt(iSpeechIndex));
                    })));
                }
                else if (Command.Equals(Application.Current.Resources["strContinue"].ToString()))
                {
                    // If there is speech action done previously and its finished
                    if (CheckSpeechEnd())
                        iSpeechIndex = 0;

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, ((NoArgumentDelegate)(() =>
                    {
                        SpeakText(spTextForSpeech.ElementAt(iSpeechIndex));
                    })));
                }
                else if (Command.Equals(Application.Current.Resources["strRepeat"].ToString()))
                {
                    // Keeps the completion handler from advancing, so repeated Repeat commands
                    // replay the same fragment.
                    IsIncSpeechIndex = false;

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, ((NoArgumentDelegate)(() =>
                    {
                        int iSpeechNext = iSpeechIndex;

                        if (iSpeechNext > 0)
                        {
                            SpeakText(spTextForSpeech.ElementAt(iSpeechNext - 1));
                        }
                    })));

                }
                else if (Command.Equals(Application.Current.Resources["strRead"].ToString()))
                {
                    IsReadAll = true;

                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, ((NoArgumentDelegate)(() =>
                    {
                        if (CheckSpeechEnd())
                        {
                            iSpeechIndex = 0;
                            CancelSpokenText();
                        }
                        else
                            SpeakText(spTextForSpeech.ElementAt(iSpeechIndex));
                    })));
                }
                else if (Command.Equals(Application.Current.Resources["strStop"].ToString()))
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, ((NoArgumentDelegate)(() =>
                    {
                        // Pauses only once the index has moved past the first fragment.
                        if (iSpeechIndex > 0)
                            CancelSpokenText();
                    })));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the recognizer with the five command phrases from resources and starts
        /// listening, then creates the synthesizer and builds the fragment list from the rows
        /// currently in the ingredients and directions lists. Each part is created only when
        /// missing, so calling again keeps the existing engines and fragment list;
        /// UninitializeSynthesizer sets them back to null.
        /// </summary>
        public void InitializeSynthesizer()
        {
            try
            {
                if (m_SpeechSupport == null)
                {
                    // The command handler matches by text against these same resources, not by
                    // position in this array.
                    string[] UpdatedSpeechCommands = new string[5];
                    UpdatedSpeechCommands[0] = Application.Current.Resources["strStart"].ToString();
                    UpdatedSpeechCommands[1] = Application.Current.Resources["strContinue"].ToString();
                    UpdatedSpeechCommands[2] = Application.Current.Resources["strRepeat"].ToString();
                    UpdatedSpeechCommands[3] = Application.Current.Resources["strRead"].ToString();
                    UpdatedSpeechCommands[4] = Application.Current.Resources["strStop"].ToString();

                    m_SpeechSupport = new SpeechSupport();
                    m_SpeechSupport.InitializeSpeech();
                    m_SpeechSupport.OnProcessCommand += new SpeechSupport.ProcessCommand(m_SpeechSupport_OnProcessCommand);
                    m_SpeechSupport.UpdateSpeechGrammar(UpdatedSpeechCommands, true);
                    m_SpeechSupport.StartSpeech();
                }

                if (SpeechSynth == null)
                {
                    SpeechSynth = new System.Speech.Synthesis.SpeechSynthesizer();
                    SpeechSynth.SetOutputToDefaultAudioDevice();
                    // A negative rate speaks slower than the default of 0, on the synthesizer's
                    // scale of -10 to 10.
                    SpeechSynth.Rate = -3;
                    // Where that voice is not installed, the default voice reads.
                    try
                    {
                        SpeechSynth.SelectVoice("Microsoft Anna");
                    }
                    catch (Exception)
                    {
                    }
                    SpeechSynth.SpeakCompleted += new EventHandler<System.Speech.Synthesis.SpeakCompletedEventArgs>(SpeechSynth_SpeakCompleted);
                    iSpeechIndex = 0;
                    // The capacity is only a hint: the fragment count can exceed the row count
                    // because rows are split at periods.
                    spTextForSpeech = new List<string>(lbxIngredients.Items.Count + lbxDirectionsMain.Items.Count);
                    GetIngredients();
                    GetPreparation();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Set by unchecking the voice box; it lets UninitializeSynthesizer clear the indicators
        /// even though the box is no longer checked, and is reset on every teardown.
        /// </summary>
        private bool IsUserSpeechOff = false;

        /// <summary>
        /// Runs on the teardown worker. On the UI thread it decides whether speech was on (box
        /// checked, or the user just unchecked it) and, if so, clears the box and restores the
        /// indicator's idle look. Then, on the worker, it resets the reading position and disposes
        /// the synthesizer and recognizer. When speech was not on, nothing is torn down.
        /// </summary>
        public void UninitializeSynthesizer()
        {
            try
            {
                bool IsVoiceOn = false;

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, ((NoArgumentDelegate)(() =>
                {
                    if ((chbVoiceCommands.IsChecked.GetValueOrDefault() == true && chbVoiceCommands.IsChecked != null) ||
                        IsUserSpeechOff)//Make sure speech indicator hides
                    {
                        IsVoiceOn = true;

                        // Uncheck voice commands first, then reset the indicators
                        chbVoiceCommands.IsChecked = false;
                        brdOuter.Style = null;
                        brdInner.Style = null;
                        pthBack.Visibility = Visibility.Collapsed;
                        pthBack.Style = null;
                        pthFront.Style = null;
                        pthFront.Margin = new Thickness(22, 0, 0, 0);
                        pthBack.Visibility = Visibility.Collapsed;
                        tblEnableVoice.Visibility = Visibility.Visible;

                        if (tblReadRecipe.Visibility == Visibility.Visible)
                        {
                            tblReadRecipe.Visibility = Visibility.Collapsed;
                            brdInner.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(brdInner_PreviewMouseLeftButtonUp);
                        }
                    }
                })));

                // Cleared on every call, so a later teardown that the user did not start depends
                // on the box state alone.
                IsUserSpeechOff = false;

                lock (speechLock)
                if (IsVoiceOn)
                {
                    //re-start speech engine
                    IsIncSpeechIndex = true;
                    IsReadAll = false;
                    IsDiscontinue = false;
                    iSpeechIndex = 0;
                    spTextForSpeech = null;

                    if (SpeechSynth != null)
                    {
                        // Unhooked, disposed and nulled so InitializeSynthesizer builds a fresh
                        // synthesizer and fragment list next time.
                        SpeechSynth.SpeakCompleted -= new EventHandler<System.Speech.Synthesis.SpeakCompletedEventArgs>(SpeechSynth_SpeakCompleted);
                        SpeechSynth.Dispose();
                        SpeechSynth = null;
                    }

                    if (m_SpeechSupport != null)
                    {
                        // Recognition is stopped before uninitializing, and the null lets
                        // InitializeSynthesizer create a new recognizer.
                        m_SpeechSupport.StopSpeech();
                        m_SpeechSupport.UninitializeSpeech();
                        m_SpeechSupport = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region ReadTimeOperations

        //Prepare SpeechSynthesizer SR and TTS

        private SpeechSupport m_SpeechSupport;
        /// <summary>
        /// Held while the speech worker builds the engines and while the teardown worker disposes
        /// them.
        /// </summary>
        private readonly object speechLock = new object();
        /// <summary>
        /// Fragments read aloud in order, ingredients then directions; null whenever speech has
        /// been torn down.
        /// </summary>
        private List<string> spTextForSpeech;
        private System.Speech.Synthesis.SpeechSynthesizer SpeechSynth;
        /// <summary>
        /// Position of the next fragment to speak; the completion handler advances it, so after
        /// fragment n is spoken it usually holds n + 1.
        /// </summary>
        private int iSpeechIndex = 0;
        /// <summary>
        /// True after Read, which makes each completion start the next fragment.
        /// </summary>
        private bool IsReadAll = false;
        /// <summary>
        /// False only during Repeat, so the position is not advanced past the replayed fragment.
        /// </summary>
        private bool IsIncSpeechIndex = false;
        /// <summary>
        /// Set while speech is paused; the next SpeakText resumes instead of starting new text.
        /// </summary>
        private bool IsDiscontinue = false;
        #endregion
        #endregion

        /// <summary>
        /// Every overlay opener first switches speech off when the platform supports it and then
        /// shows its overlay; the cancel handlers only collapse the overlay again.
        /// </summary>
        private void btnManageCategories_Click(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSpeech)
                RaiseTurnOffSpeech();

            uc_ManageCategories.onCancel -= new ManageCategories.cancel(uc_ManageCategories_onCancel);
            uc_ManageCategories.onCancel += new ManageCategories.cancel(uc_ManageCategories_onCancel);
            uc_ManageCategories.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opens the shared add/edit form in edit mode; the title comes from the detail pane's
        /// heading.
        /// </summary>
        private void btnEditRecipe_Click(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSpeech)
                RaiseTurnOffSpeech();

            uc_AddNewReciepe.onCancel -= new AddNewReciepe.cancel(uc_AddNewReciepe_onCancel);
            uc_AddNewReciepe.onCancel += new AddNewReciepe.cancel(uc_AddNewReciepe_onCancel);
            uc_AddNewReciepe.Visibility = Visibility.Visible;

            if (OnAddOrEditDelegate != null)
                OnAddOrEditDelegate(true, tblRecipeName.Text);
        }

        private void rdbtnSettings_Click(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSpeech)
                RaiseTurnOffSpeech();

                uc_Setting.Visibility = Visibility.Visible;
                uc_Setting.onCancel -= new BluetoothControls.settings.cancel(uc_Setting_onCancel);
                uc_Setting.onCancel += new BluetoothControls.settings.cancel(uc_Setting_onCancel);

        }

        void uc_Setting_onCancel(UIElement Source)
        {
            uc_Setting.Visibility = Visibility.Collapsed;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSpeech)
                RaiseTurnOffSpeech();

            uc_ReceipeBrowser.onCancel -= new ReceipeBrowser.cancel(uc_ReceipeBrowser_onCancel);
            uc_ReceipeBrowser.onCancel += new ReceipeBrowser.cancel(uc_ReceipeBrowser_onCancel);
            uc_ReceipeBrowser.Visibility = Visibility.Visible;
        }

        private void uc_ReceipeBrowser_onCancel(UIElement Source)
        {
            uc_ReceipeBrowser.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same form as editing, opened in add mode with an empty title.
        /// </summary>
        private void btnAddNewRecipe_Click(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSpeech)
                RaiseTurnOffSpeech();

            uc_AddNewReciepe.onCancel -= new AddNewReciepe.cancel(uc_AddNewReciepe_onCancel);
            uc_AddNewReciepe.onCancel += new AddNewReciepe.cancel(uc_AddNewReciepe_onCancel);
            uc_AddNewReciepe.Visibility = Visibility.Visible;

            if (OnAddOrEditDelegate != null)
                OnAddOrEditDelegate(false, string.Empty);
        }

        /// <summary>
        /// Closing the add/edit form also raises TurnOffSpeech, so the detail view beneath it comes
        /// back with speech off.
        /// </summary>
        private void uc_AddNewReciepe_onCancel(UIElement Source)
        {
            if (ProbePlatform.IsSpeech)
                RaiseTurnOffSpeech();

            uc_AddNewReciepe.Visibility = Visibility.Collapsed;
        }

        void uc_ManageCategories_onCancel(UIElement Source)
        {
            uc_ManageCategories.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Backing collection of the recipe list; PopulateRecipes reuses and clears it, so the list
        /// control stays bound to the same instance across categories.
        /// </summary>
        public ObservableCollection<CustomizedListBoxItem> RecipeListData
        {
            get
            {
                return recipeListData;
            }
            set
            {
                recipeListData = value;
            }
        }
        public ObservableCollection<CustomizedListBoxItem> recipeListData;
        /// <summary>
        /// The latest recipe list worker; one that is no longer the latest leaves the list alone.
        /// </summary>
        private BackgroundWorker recipeListWorker;

        /// <summary>
        /// Remembers the category, empties the bound collection at once, then fills it on a
        /// background worker. Rows are added one by one on the UI thread as they are built, so the
        /// list grows while it loads.
        /// </summary>
        private void PopulateRecipes(string category)
        {
            CategoryName = category;

            if (RecipeListData != null)
                RecipeListData.Clear();
            else
                RecipeListData = new ObservableCollection<CustomizedListBoxItem>();

            lbxRcpList.ItemsSource = RecipeListData;

            BackgroundWorker worker = new BackgroundWorker();
            recipeListWorker = worker;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync(category);
        }

        /// <summary>
        /// Runs on the UI thread after loading; flags the final row as last and reselects
        /// SelectedTitle if it is set.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (sender != recipeListWorker)
                return;

            if (lbxRcpList.Items.Count > 0)
                (lbxRcpList.Items[lbxRcpList.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;

            if (!string.IsNullOrEmpty(SelectedTitle))
                SelectTitleInRcpListView(SelectedTitle);
        }

        /// <summary>
        /// Loads every stored recipe and keeps those whose category equals the category the worker
        /// was started with; an empty one lists nothing. Each recipe becomes a small XML document whose root holds
        /// RecipeTitle, PrepTime, CookTime and Serves attributes and serves as the row's
        /// DataContext. UI work goes through synchronous Dispatcher.Invoke, so each row is added
        /// before the loop moves on.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string CategoryName = (string)e.Argument;
            try
            {
            Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() =>
            {
                    BitmapImage imgsource = GetCategoryPicture(CategoryName);
                    if (imgsource != null && sender == recipeListWorker)
                        RcpListViewImg.Source = imgsource;
            }));

                List<RecipeData> RcpDataList = Recipe.DeserializeRecipeData();

                foreach (RecipeData RcpData in RcpDataList)
                {
                // Matching is exact and case-sensitive, and recipes with no category are skipped.
                if (!string.IsNullOrEmpty(CategoryName) && RcpData.Category != null && RcpData.Category.Equals(CategoryName))
                    {
                        XmlDocument doc = new XmlDocument();
                        XmlNode xmlNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
                        doc.AppendChild(xmlNode);
                        XmlNode root = doc.CreateElement("Recipe");
                        XmlAttribute attr = doc.CreateAttribute("RecipeTitle");
                        attr.Value = RcpData.RecipeTitle;
                        root.Attributes.SetNamedItem(attr);
                        doc.AppendChild(root);

                        attr = doc.CreateAttribute("PrepTime");
                        // Times are converted to whole minutes: hours are multiplied by 60, e.g.
                        // "2" becomes "120"; seconds are divided as integers, e.g. "90" becomes
                        // "1"; text that does not parse counts as 0. Any other unit is kept as
                        // entered.
                        if (!string.IsNullOrEmpty(RcpData.PrepTimeUnit) && RcpData.PrepTimeUnit.Equals(Application.Current.Resources["str_Hours"].ToString())
                            && !string.IsNullOrEmpty(RcpData.PrepTime))
                        {
                            int Tm = 0;
                            int.TryParse(RcpData.PrepTime, out Tm);
                            int mins = Tm * 60;
                            attr.Value = mins.ToString();
                        }
                        else if (!string.IsNullOrEmpty(RcpData.PrepTimeUnit) && RcpData.PrepTimeUnit.Equals(Application.Current.Resources["str_Seconds"].ToString())
                            && !string.IsNullOrEmpty(RcpData.PrepTime))
                        {
                            int Tm = 0;
                            int.TryParse(RcpData.PrepTime, out Tm);
                            int mins = Tm / 60;
                            attr.Value = mins.ToString();
                        }
                        else
                        {
                            attr.Value = RcpData.PrepTime;
                        }

                        root.Attributes.Append(attr);
                        doc.AppendChild(root);


                        attr = doc.CreateAttribute("CookTime");

                        // Cook time follows the same conversion as prep time.
                        if (!string.IsNullOrEmpty(RcpData.CookTimeUnit) && RcpData.CookTimeUnit.Equals(Application.Current.Resources["str_Hours"].ToString()) && !string.IsNullOrEmpty(RcpData.CookTime))
                        {
                            int Tm = 0;
                            int.TryParse(RcpData.CookTime, out Tm);
                            int mins = Tm * 60;
                            attr.Value = mins.ToString();
                        }
                        else if (!string.IsNullOrEmpty(RcpData.CookTimeUnit) && RcpData.CookTimeUnit.Equals(Application.Current.Resources["str_Seconds"].ToString()) && !string.IsNullOrEmpty(RcpData.CookTime))
                        {
                            int Tm = 0;
                            int.TryParse(RcpData.CookTime, out Tm);
                            int mins = Tm / 60;
                            attr.Value = mins.ToString();
                        }
                        else
                        {
                            attr.Value = RcpData.CookTime;
                        }

                        root.Attributes.Append(attr);
                        doc.AppendChild(root);

                        attr = doc.CreateAttribute("Serves");
                        attr.Value = RcpData.Serves;
                        root.Attributes.Append(attr);
                        doc.AppendChild(root);

                        // Because Invoke is synchronous, this closure runs while RcpData and doc
                        // still belong to the current iteration.
                        lbxRcpList.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                        {
                            if (sender != recipeListWorker)
                                return;

                            foreach (XmlNode node in doc.ChildNodes)
                            {
                                // The declaration node has non-empty text, while the root carries
                                // only attributes and has empty inner text, so only the root
                                // becomes a row.
                                if (node.InnerText == string.Empty)
                                {
                                    CustomizedListBoxItem listBoxItem = new CustomizedListBoxItem(false, false);
                                    listBoxItem.DataContext = node;
                                    listBoxItem.PreviewMouseUp += new MouseButtonEventHandler(RecipelistBoxItem_PreviewMouseUp);
                                    // The mouse handler is removed when the row unloads and
                                    // attached again, once, when it comes back.
                                    listBoxItem.Unloaded += (s, re) =>
                                    {
                                        listBoxItem.PreviewMouseUp -= new MouseButtonEventHandler(RecipelistBoxItem_PreviewMouseUp);
                                    };
                                    listBoxItem.Loaded += (s, re) =>
                                    {
                                        listBoxItem.PreviewMouseUp -= new MouseButtonEventHandler(RecipelistBoxItem_PreviewMouseUp);
                                        listBoxItem.PreviewMouseUp += new MouseButtonEventHandler(RecipelistBoxItem_PreviewMouseUp);
                                    };
                                    RecipeListData.Add(listBoxItem);

                                    // The template must be applied before FindName can return the
                                    // row's delete button.
                                    Boolean bTemplateApplied = listBoxItem.ApplyTemplate();

                                    if (bTemplateApplied)
                                    {
                                        Button btn;
                                        btn = listBoxItem.Template.FindName("btnDeleteRcp", listBoxItem) as Button;

                                        if (btn != null)
                                        {
                                            // PreviewMouseDown marks the press as a delete so the
                                            // row's PreviewMouseUp, which fires before Click, does
                                            // not open the recipe; the button's content holds the
                                            // title that btnDeleteRecp_click reads.
                                            btn.PreviewMouseDown += new MouseButtonEventHandler(btn_PreviewMouseDown);
                                            btn.Content = RcpData.RecipeTitle.ToString();
                                            btn.Click += new RoutedEventHandler(btnDeleteRecp_click);
                                            listBoxItem.Unloaded += (s, re) =>
                                            {
                                                btn.Click -= new RoutedEventHandler(btnDeleteRecp_click);
                                            };
                                            listBoxItem.Loaded += (s, re) =>
                                            {
                                                btn.Click -= new RoutedEventHandler(btnDeleteRecp_click);
                                                btn.Click += new RoutedEventHandler(btnDeleteRecp_click);
                                            };
                                        }
                                    }
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception exGen)
            {
                // Unlike most handlers here, load failures are written to trace output.
                Trace.WriteLine("Populate recipes ex " + exGen.ToString());
            }

        }

        /// <summary>
        /// Builds a thumbnail decoded at 100 by 100 from the image file named in the category's
        /// settings, in the recipes image folder under the common application data folder, and
        /// freezes it so it can be shared across threads. When the category has no image name, the
        /// category list is rewritten instead and null is returned, so callers keep the picture
        /// they show.
        /// </summary>
        public static BitmapImage GetCategoryPicture(string CategoryName)
        {
            BitmapImage imgsource = new BitmapImage();
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string targetMainPath = Path.Combine(path, @"TouchSmartData\Recipes\Images");
            RecipeSettings RcpData = RecipeUpdateList.Deserialize(CategoryName);
            if (RcpData.CategoryImage != null)
            {
                imgsource.BeginInit();
                imgsource.DecodePixelWidth = 100;
                imgsource.DecodePixelHeight = 100;
                imgsource.UriSource = new Uri(Path.Combine(targetMainPath, RcpData.CategoryImage));
                imgsource.EndInit();
                imgsource.Freeze();
            }
            else
            {
                Category_ConvertToCulture();
                imgsource = null;
            }

            return imgsource;
        }

        /// <summary>
        /// Re-serializes every stored category, then deletes the lists stored under four fixed
        /// category names. Runs each time GetCategoryPicture meets a category with no image.
        /// </summary>
        private static void Category_ConvertToCulture()
        {
            List<RecipeSettings> categories = RecipeUpdateList.Deserialize();
            foreach (RecipeSettings category in categories)
            {
                RecipeUpdateList.UpdateSerializer();
                RecipeUpdateList.Serialize(category);
            }

            // Delete those saved in different culture once.
            RecipeUpdateList.DeleteList("Appetizers");
            RecipeUpdateList.DeleteList("Beverages");
            RecipeUpdateList.DeleteList("Desserts");
            RecipeUpdateList.DeleteList("Entrees");
        }

        /// <summary>
        /// Opens the tapped recipe unless the press began on its delete button, in which case the
        /// flag is consumed and nothing opens.
        /// </summary>
        private void RecipelistBoxItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (IsDeleteRecipe)
                {
                    IsDeleteRecipe = false; return;
                }

                string szRcpTitle = GetRecipeTitleFromXMLNode(sender);

                if (!string.IsNullOrEmpty(szRcpTitle))
                {
                    ShowRecipeDetails(szRcpTitle);
                }

                // Called even with an empty title, in which case no row matches.
                SelectTitleInRcpListView(szRcpTitle);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects the first row whose RecipeTitle attribute equals rcpTitle and leaves the
        /// selection alone when none matches.
        /// </summary>
        private void SelectTitleInRcpListView(string rcpTitle)
        {
            if (RecipeListData == null) return;

            for (int i = 0; i < RecipeListData.Count; i++)
            {
                string szRcpTitle = GetRecipeTitleFromXMLNode(RecipeListData.ElementAt(i));

                if (!string.IsNullOrEmpty(szRcpTitle) && szRcpTitle.Equals(rcpTitle))
                {
                    lbxRcpList.SelectedIndex = i; break;
                }
            }
        }

        /// <summary>
        /// Reads RecipeTitle from the XML node set as the row's DataContext; the cast throws if
        /// sender is not such a row. Returns an empty string when the attribute is missing.
        /// </summary>
        private static string GetRecipeTitleFromXMLNode(Object sender)
        {
            string RecipeTitle = string.Empty;
            var item = (CustomizedListBoxItem)sender;
            var node = (XmlNode)(item.DataContext);
            foreach (XmlAttribute attr in node.Attributes)
            {
                if (attr.Name.Equals("RecipeTitle"))
                {
                    RecipeTitle = attr.InnerText;
                }
            }

            return RecipeTitle;
        }


        void btn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDeleteRecipe = true;
        }
        /// <summary>
        /// Asks for confirmation and stores the title from the button's content in RecipeTitle for
        /// btnOk_Click.
        /// </summary>
        private void btnDeleteRecp_click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button SelectedBtn = e.Source as Button;
                RecipeTitle = SelectedBtn.Content.ToString();
                uc_ErrorControl.Visibility = Visibility.Visible;
                uc_ErrorControl.Open(Application.Current.Resources["str_DeleteRcp"].ToString() + " " + RecipeTitle + " ?");
                uc_ErrorControl.tblExample.Visibility = Visibility.Visible;
                uc_ErrorControl.tblExample.Text = "";
                uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                uc_ErrorControl.btnNo.Visibility = Visibility.Visible;
                uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
                uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);
                uc_ErrorControl.btnNo.Click -= new RoutedEventHandler(btnNo_Click);
                uc_ErrorControl.btnNo.Click += new RoutedEventHandler(btnNo_Click);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes from CategoryName, the category currently listed.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            uc_ErrorControl.Visibility = Visibility.Collapsed;
            Recipe.DeleteRecipe(RecipeTitle, CategoryName);
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            uc_ErrorControl.Visibility = Visibility.Collapsed;
        }        
    }
}
