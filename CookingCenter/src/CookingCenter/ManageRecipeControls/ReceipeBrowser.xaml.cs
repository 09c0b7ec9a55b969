/*
 * Drives a recipe browser panel with two browsers: a hosted Windows Forms WebBrowser for favourite
 * sites, and a WPF WebBrowser for a partner search by total cooking time. Storyboards switch
 * between the favourites list and the partner list by animating their heights, and
 * IsPartnerVisible decides which browser the back, forward and refresh buttons act on. Favourites
 * are read and written through FavoriteUpdateList and rebuilt as CustomizedListBoxItem entries;
 * clicking one fills the address box and calls goNavigateButton_Click. Text selected on a page
 * while the clipboard toggle is checked, or text found by the extraction heuristics, goes to
 * OnExtractReceipeData subscribers. Most handlers are attached in Loaded and detached in Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using System.Windows.Media.Effects;
using System.Windows.Forms.Integration;
using CookingCenter.RecipeDataMgmt;
using CookingCenter.SharedControls;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;
using UserControl = System.Windows.Controls.UserControl;

namespace CookingCenter.ManageRecipeControls
{
  /// <summary>
  /// Interaction logic for ReceipeBrowser.xaml
  /// </summary>
  public partial class ReceipeBrowser : UserControl
  {
     #region ReceipeBrowser Delegate and Events
    /// <summary>
    /// Raised with this control as Source, by the close button and after a successful extraction,
    /// so the host can take the browser away.
    /// </summary>
    public delegate void cancel(UIElement Source);
    public event cancel onCancel;
    /// <summary>
    /// Subscribers get ingredients, directions and title in that order, from
    /// btnCreateNewRecipe_Click, btnExtractRecipe_Checked or PartnerWebExtract.
    /// </summary>
    public delegate void ExtractReceipeData(string Ingredients, string Directions, string Title);
    public event ExtractReceipeData OnExtractReceipeData;
    #endregion ReceipeBrowser Delegate and Events
    /// <summary>
    /// Last time string from the slider event. It stays empty until the slider fires, and
    /// MyRcpSearchBtn_Click shows an error instead of searching while it is empty.
    /// </summary>
    private string szMyRcpTimeVal = string.Empty;
    /// <summary>
    /// Created once in PopulateFavContents and reused by btnSaveRecipe_Click, which overwrites its
    /// name and url on every save before serializing it.
    /// </summary>
    private FavoritesSettings FavSettings;

    #region private member fields
    /// <summary>
    /// Holds the favourites address while the partner view has cleared the address box.
    /// rdbRecipeSite_Click puts it back.
    /// </summary>
    private string szAddrTxt = string.Empty;
    /// <summary>
    /// Name of the favourite waiting for delete confirmation. btnDeleteFav_click sets it, and
    /// btnOk_Click consumes it and then empties it.
    /// </summary>
    private string szDelFavSite;
    /// <summary>
    /// Set on mouse down of an item's delete button, so the item's following PreviewMouseUp returns
    /// without navigating. That mouse up clears it again.
    /// </summary>
    private bool IsDelFavSite = false;
    private ObservableCollection<CustomizedListBoxItem> favSites;
    /// <summary>
    /// True while the partner search view is shown. It routes back, forward and refresh to
    /// wbsMyRecipes, and it blocks the add-to-favourites dialog.
    /// </summary>
    private bool IsPartnerVisible = false;
    /// <summary>
    /// Records whether webGrid was visible when the add-favourite dialog opened, so save and cancel
    /// restore the same view.
    /// </summary>
    private bool IsWebGrdVis = false;
    /// <summary>
    /// Ingr, Prep and title hold the text found by an extraction run. Each run resets all three
    /// before it starts.
    /// </summary>
    private string Ingr;
    private string Prep;
    private string title;
    #endregion private member fields

    /// <summary>
    /// Wiring is left to Loaded so it runs each time the control enters the tree and pairs with the
    /// removal in Unloaded.
    /// </summary>
    public ReceipeBrowser()
    {
      InitializeComponent();
      this.Loaded += new RoutedEventHandler(ReceipeBrowser_Loaded);
      this.Unloaded += new System.Windows.RoutedEventHandler(ReceipeBrowser_Unloaded);
    }

    #region Public properties

    /// <summary>
    /// PopulateFavorites binds this collection as the ItemsSource of lbxRcpSites. It clears an
    /// assigned collection in place rather than replacing it.
    /// </summary>
    public ObservableCollection<CustomizedListBoxItem> FavoriteSites
    {
      get { return favSites; }
      set { favSites = value; }
    }
    #endregion Public properties

    private string szAddressTxt
    {
      get { return szAddrTxt; }
      set { szAddrTxt = value; }
    }

    #region UI events 

    /// <summary>
    /// Mirrors the Loaded conditions, so handlers that are only added on speech platforms or in
    /// en-us are only removed there. The static FavoriteUpdateList and Slider events keep this
    /// control reachable until their handlers are removed.
    /// </summary>
    private void ReceipeBrowser_Unloaded(object sender, RoutedEventArgs e)
    {
      btnRecipeSite.Click -= new RoutedEventHandler(btnRecipeSite_Click);
      btnCloseBrowse.Click -= new RoutedEventHandler(btnCloseBrowse_Click);
      btnSaveRecipe.Click -= new RoutedEventHandler(btnSaveRecipe_Click);
      btnCancelRecipe.Click -= new RoutedEventHandler(btnCancelRecipe_Click);
      FavoriteUpdateList.OnUpdateFavListDelegate -= new FavoriteUpdateList.UpdateFavListDelegate(FavoriteUpdateList_OnUpdateFavListDelegate);
      addressTextBox.PreviewKeyUp -= new System.Windows.Input.KeyEventHandler(addressTextBox_PreviewKeyUp);
      addressTextBox.PreviewMouseDown -= new MouseButtonEventHandler(addressTextBox_PreviewMouseDown);
      tgbtnClipboard.Checked -= new RoutedEventHandler(tgbtnClipboard_Checked);
      tgbtnClipboard.Unchecked -= new RoutedEventHandler(tgbtnClipboard_Unchecked);
      btnCloseClipboard.Click -= new RoutedEventHandler(btnCloseClipboard_Click);
      btnCancelNewRecipe.Click -= new RoutedEventHandler(btnCancelNewRecipe_Click);
      btnCreateNewRecipe.Click -= new RoutedEventHandler(btnCreateNewRecipe_Click);
      ExpanderIngredients.Expanded -= new RoutedEventHandler(ExpanderIngredients_Expanded);
      ExpanderMethod.Expanded -= new RoutedEventHandler(ExpanderMethod_Expanded);
      if (ProbePlatform.IsSpeech)
      {
        btnExtractRecipe.Click -= new RoutedEventHandler(btnExtractRecipe_Checked);
      }
      if (ProbePlatform.LangCountry.Equals("en-us"))
      {
        rdbRecipeSite.Click -= new RoutedEventHandler(rdbRecipeSite_Click);
        grdPartnerRecipe.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(grdPartnerRecipe_PreviewMouseLeftButtonDown);
        MyRcpSearchBtn.Click -= new RoutedEventHandler(MyRcpSearchBtn_Click);
        MyRcpSrchAgainBtn.Click -= new RoutedEventHandler(MyRcpSrchAgainBtn_Click);
        CookingCenter.SharedControls.Slider.OnMyRcpTimeValue -=new SharedControls.Slider.MyRcpTimeValue(Slider_OnMyRcpTimeValue);
      }
    }
    private void ReceipeBrowser_Loaded(object sender, RoutedEventArgs e)
    {
      btnRecipeSite.Click += new RoutedEventHandler(btnRecipeSite_Click);
      btnCloseBrowse.Click += new RoutedEventHandler(btnCloseBrowse_Click);
      btnSaveRecipe.Click += new RoutedEventHandler(btnSaveRecipe_Click);
      btnCancelRecipe.Click += new RoutedEventHandler(btnCancelRecipe_Click);
      // Static event; whenever it is raised the favourites list is rebuilt from storage.
      FavoriteUpdateList.OnUpdateFavListDelegate += new FavoriteUpdateList.UpdateFavListDelegate(FavoriteUpdateList_OnUpdateFavListDelegate);
      addressTextBox.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(addressTextBox_PreviewKeyUp);
      addressTextBox.PreviewMouseDown += new MouseButtonEventHandler(addressTextBox_PreviewMouseDown);
      tgbtnClipboard.Checked += new RoutedEventHandler(tgbtnClipboard_Checked);
      tgbtnClipboard.Unchecked += new RoutedEventHandler(tgbtnClipboard_Unchecked);
      btnCloseClipboard.Click += new RoutedEventHandler(btnCloseClipboard_Click);
      btnCancelNewRecipe.Click += new RoutedEventHandler(btnCancelNewRecipe_Click);
      btnCreateNewRecipe.Click += new RoutedEventHandler(btnCreateNewRecipe_Click);
      ExpanderIngredients.Expanded += new RoutedEventHandler(ExpanderIngredients_Expanded);
      ExpanderMethod.Expanded += new RoutedEventHandler(ExpanderMethod_Expanded);
      // The extract button exists in the XAML but is only wired and shown on speech platforms.
      if (ProbePlatform.IsSpeech)
      {
        btnExtractRecipe.Click += new RoutedEventHandler(btnExtractRecipe_Checked);
        btnExtractRecipe.Visibility = Visibility.Visible;
      }
      // Runs before the en-us branch below. PopulateFavContents may fill the address box and
      // navigate, and that branch then stashes the address in szAddressTxt and clears the box. The
      // partner view therefore opens with an empty address while the favourites address is kept.
      PopulateFavContents();
      if (ProbePlatform.LangCountry.Equals("en-us"))
      {
        // In en-us the panel opens in partner mode. grdRecipeList keeps its XAML height 0 and
        // grdPartnerRecipe its height 400, which is the state the two mouse handlers test for.
        LoadPartnerRecipeList();
        tgbtnClipboard.Visibility = Visibility.Hidden;
        IsPartnerVisible = true;
        // set the adress text  
        szAddressTxt = addressTextBox.Text;
        addressTextBox.Text = string.Empty;
        rdbRecipeSite.Click += new RoutedEventHandler(rdbRecipeSite_Click);
        grdPartnerRecipe.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(grdPartnerRecipe_PreviewMouseLeftButtonDown);
        MyRcpSearchBtn.Click += new RoutedEventHandler(MyRcpSearchBtn_Click);
        MyRcpSrchAgainBtn.Click += new RoutedEventHandler(MyRcpSrchAgainBtn_Click);
        CookingCenter.SharedControls.Slider.OnMyRcpTimeValue += new SharedControls.Slider.MyRcpTimeValue(Slider_OnMyRcpTimeValue);
      }
      else
      {
        // Other cultures have no partner search. The favourites list is expanded to 400, the
        // partner views are hidden, and the radio button is relabelled.
        Storyboard mystoryboard = this.FindResource("ShowRecipeControl") as Storyboard;
        if (mystoryboard != null)
        {
          mystoryboard.Begin(grdRecipeList, true);
        }
        PartnerGrd.Visibility = Visibility.Hidden;
        grdPartnerRecipe.Visibility = Visibility.Hidden;
        rdbRecipeSite.Content = Application.Current.Resources["str_AddToFavorites"].ToString();
      }
      // Starts both clipboard sections empty, so the expander instructions appear and
      // btnCreateNewRecipe_Click sees no captured text. Its ToString calls also need non-null
      // content.
      CpIngr.Content = string.Empty;
      CpDirections.Content = string.Empty;
    }

    /// <summary>
    /// Loads the favourites, then picks the start site: the entry named by the ShowMeHow resource,
    /// or else the first entry. Any exception is swallowed and leaves whatever was loaded up to
    /// that point.
    /// </summary>
    private void PopulateFavContents()
    {
      try
      {
        if (FavSettings == null)
        {
          FavSettings = new FavoritesSettings();
        }
        PopulateFavorites();

        bool bFound = false;
        // get the default site selection
        for (int i = 0; i < lbxRcpSites.Items.Count; i++)
        {
          // The item's string form is its type name, a colon, a space and its content, so this
          // string matches the entry whose content equals the ShowMeHow resource.
          string strFav = "CookingCenter.SharedControls.CustomizedListBoxItem: " + Application.Current.Resources["ShowMeHow"].ToString();
          // The loop does not stop at a match, so if several entries match, the last one stays
          // selected.
          if ((lbxRcpSites.Items.GetItemAt(i)).ToString().Equals(strFav))
          {
            bFound = true;
            lbxRcpSites.SelectedIndex = i;
            // On speech platforms the matching entry navigates at once. Otherwise the browser is
            // hidden and the clipboard info grid is shown in its place.
            if (ProbePlatform.IsSpeech)
            {
              // Splitting on the type-name prefix gives an empty first part and " Name" as the
              // second, so parts[1] trimmed is the favourite name.
              string[] parts = Regex.Split((lbxRcpSites.Items.GetItemAt(i)).ToString(), @"CookingCenter.SharedControls.CustomizedListBoxItem:");
              if (!string.IsNullOrEmpty(parts[1].TrimStart()))
              {
                FavoriteUpdateList.UpdateSerializer();
                // Looks up the stored entry by name. Its url goes into the address box, and
                // goNavigateButton_Click ignores its null sender and args.
                FavoritesSettings fs = FavoriteUpdateList.DeserializeFavoritesData(parts[1].TrimStart());
                addressTextBox.Text = fs.FavoriteUrl;
                goNavigateButton_Click(null, null);
              }
            }
            else
            {
              webGrid.Visibility = Visibility.Hidden;
              ClipboardInfoGrid.Visibility = Visibility.Visible;              
            }
          }
        }
        // Fallback when no ShowMeHow entry exists: the first favourite is selected and opened.
        // With an empty list nothing is selected and no navigation happens.
        if (!bFound)
        {
          if (lbxRcpSites != null && lbxRcpSites.Items.Count > 0)
          {
            lbxRcpSites.SelectedIndex = 0;
            string[] parts = Regex.Split((lbxRcpSites.Items.GetItemAt(0)).ToString(), @"CookingCenter.SharedControls.CustomizedListBoxItem:");
            if (!string.IsNullOrEmpty(parts[1].TrimStart()))
            {
              FavoriteUpdateList.UpdateSerializer();
              FavoritesSettings fs = FavoriteUpdateList.DeserializeFavoritesData(parts[1].TrimStart());
              addressTextBox.Text = fs.FavoriteUrl;
              goNavigateButton_Click(null, null);
            }
          }
        }
      }
      catch (System.Exception) { }
    }

    // recipe search site 
    private void grdPartnerRecipe_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // A height of exactly 50 is the collapsed size that HideSearchControl holds after
      // rdbRecipeSite_Click. Clicks while the list is expanded, or while its animation is still
      // running, only clear the address box.
      informationStatusBarItem.Text = string.Empty;
      // make visible if invisible 
      if (grdPartnerRecipe.Height == 50)
      {
        IsPartnerVisible = true;
        // set the adress text  
        szAddressTxt = addressTextBox.Text;
        addressTextBox.Text = string.Empty;
        // make it visible 
        PartnerGrd.Visibility = Visibility.Visible;
        // The favourites browser and clipboard toggle are hidden because they only belong to
        // favourites mode.
        webGrid.Visibility = Visibility.Hidden;
        tgbtnClipboard.Visibility = Visibility.Hidden;

        // hide all the sites view
        Storyboard listRecipeGrid = this.FindResource("HideRecipeControl") as Storyboard;
        if (listRecipeGrid != null)
        {
          // Collapses the favourites list to 0 and expands the partner list to 400, the reverse of
          // rdbRecipeSite_Click.
          listRecipeGrid.Begin(grdRecipeList, true);
        }

        // make the search view visible 
        Storyboard showSearchGrid = this.FindResource("ShowSearchControl") as Storyboard;
        if (showSearchGrid != null)
        {
          showSearchGrid.Begin(grdPartnerRecipe, true);
        }
      }
      else
      {
        // clear the address field 
        addressTextBox.Text = string.Empty;
      }
    }

    /// <summary>
    /// Only acts when the favourites list is collapsed to 0, so repeated clicks in favourites mode
    /// do nothing. It is also called with null arguments from goNavigateButton_Click to leave
    /// partner mode.
    /// </summary>
    private void rdbRecipeSite_Click(object sender, RoutedEventArgs e)
    {
      // make visible if invisible
      if (grdRecipeList.Height == 0)
      {
        IsPartnerVisible = false;
        addressTextBox.Text = szAddressTxt;
        // make the search view invisible
        PartnerGrd.Visibility = Visibility.Hidden;
        // make the old web view visible 
        webGrid.Visibility = Visibility.Visible;
        tgbtnClipboard.Visibility = Visibility.Visible;
        informationStatusBarItem.Text = string.Empty;
        // show all the sites view
        Storyboard showRecipeGrid = this.FindResource("ShowRecipeControl") as Storyboard;
        if (showRecipeGrid != null)
        {
          showRecipeGrid.Begin(grdRecipeList, true);
        }

        // hide the search view 
        Storyboard hideSearchGrid = this.FindResource("HideSearchControl") as Storyboard;
        if (hideSearchGrid != null)
        {
          // Shrinks the partner list to 50 instead of 0 so part of it stays visible and can be
          // clicked to re-enter partner mode.
          hideSearchGrid.Begin(grdPartnerRecipe, true);
        }
      }
    }

    private void MyRcpSearchBtn_Click(object sender, RoutedEventArgs e)
    {
      // set error message if no timer is set
      if (szMyRcpTimeVal.Equals(string.Empty))
      {
        // Both browser grids are hidden while the error control is open, because hosted browsers
        // draw over WPF content and would cover it. btnSelClock_Click shows them again on OK.
        PartnerGrd.Visibility = Visibility.Hidden;
        webGrid.Visibility = Visibility.Hidden;
        uc_ErrorControl.Visibility = Visibility.Visible;
        uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
        uc_ErrorControl.btnNo.Visibility = Visibility.Hidden;
        uc_ErrorControl.Open(Application.Current.Resources["str_ErrSelClock"].ToString());  
        uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnSelClock_Click);
        return;
      }

      // show the web browser
      MyRcpTimerGrd.Visibility = Visibility.Hidden;
      wbsMyRecipes.Visibility = Visibility.Visible;
      MyRcpSrchAgainGrd.Visibility = Visibility.Visible;
      // Load the web page 
      int time = 0;
      // Non-numeric text leaves time at 0. In that case no navigation happens, even though the
      // browser and search-again bar are already shown.
      int.TryParse(szMyRcpTimeVal, out time);
      if (!(time.Equals(0)))
      {
        // Lower bound of the time window. For time 30 it is 26, giving the range 26 to 30. For 5
        // or less it stays 0.1, so 5 gives 0.1 to 5.
        double past_time = .1;
        if (time > 5)
        {
          past_time = (time - 4);
        }
        // The query URL stays in the address box. goNavigateButton_Click recognises this prefix
        // and does nothing while in partner mode.
        addressTextBox.Text = "http://search.myrecipes.com/serveHp.html?tId=serveHp&Nf=p_total_time|BTWN+" + past_time + "+" + time;
        Uri uri = new Uri(addressTextBox.Text, UriKind.RelativeOrAbsolute);
        wbsMyRecipes.Navigate(uri);
      }
    }

    /// <summary>
    /// Undoes the hiding done before the missing-time error in MyRcpSearchBtn_Click.
    /// </summary>
    private void btnSelClock_Click(object sender, RoutedEventArgs e)
    {
      uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnSelClock_Click);
      // hide the error message
      uc_ErrorControl.Visibility = Visibility.Hidden;
      // we are visible
      PartnerGrd.Visibility = Visibility.Visible;
      webGrid.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Hides the error control and shows the partner browser again.
    /// </summary>
    private void btnOkMyRcpSrch_Click(object sender, RoutedEventArgs e)
    {
      // hide the error message
      uc_ErrorControl.Visibility = Visibility.Hidden;
      wbsMyRecipes.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Returns to the time selector and loads a blank page, so the earlier results are not left in
    /// the hidden browser.
    /// </summary>
    private void MyRcpSrchAgainBtn_Click(object sender, RoutedEventArgs e)
    {
      MyRcpTimerGrd.Visibility = Visibility.Visible;
      wbsMyRecipes.Visibility = Visibility.Hidden;
      MyRcpSrchAgainGrd.Visibility = Visibility.Hidden;
      wbsMyRecipes.Source = new Uri("about:blank");
      informationStatusBarItem.Text = string.Empty;
    }
    #endregion UI events

    #region Partner website Recipe Search methods
    /// <summary>
    /// Load the Partner websites list for users to choose from 
    /// </summary>
    private void LoadPartnerRecipeList()
    {
      // Builds the single partner entry, labelled from resources, in place of the one an earlier
      // load built. Clicking it shows the time selector instead of the partner browser.
      lbxPartnerList.Items.Clear();
      CustomizedListBoxItem cusitem = new CustomizedListBoxItem();
      cusitem.Content = Application.Current.Resources["str_DinnerCountdown"].ToString();
      cusitem.PreviewMouseUp += new MouseButtonEventHandler(MyRcpPartnerSite_PreviewMouseUp);
      // Detaches the mouse-up handler when the item leaves the tree, so it no longer holds this
      // control.
      cusitem.Unloaded += (s, re) => 
      {
        cusitem.PreviewMouseUp -= new MouseButtonEventHandler(MyRcpPartnerSite_PreviewMouseUp);
      };
      // As the only entry, it is also the last one and gets the IsLastItem flag.
      lbxPartnerList.Items.Add(cusitem);
      (lbxPartnerList.Items[lbxPartnerList.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
    }

    /// <summary>
    /// mouse up event for the partner site (myrecipes )
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void MyRcpPartnerSite_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      // show the timer grid / MyRecipe WebBrowser
      MyRcpTimerGrd.Visibility = Visibility.Visible;
      // The browser stays hidden until a time has been chosen and Search is pressed.
      wbsMyRecipes.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// My Recipes Time event to capture the selected time
    /// </summary>
    /// <param name="time"></param>
    private void Slider_OnMyRcpTimeValue(string time)
    {
      // The raw string is stored as given. It is shown in both labels and parsed as an integer
      // only when Search is pressed.
      szMyRcpTimeVal = time;
      // hide the browser until Search is pressed
      wbsMyRecipes.Visibility = Visibility.Hidden;
      // show the search grid 
      MyRcpTimerGrd.Visibility = Visibility.Visible;
      // Reveals the chosen time and the Search button, which start out hidden in the XAML.
      MyRcpSrchValTxt.Text = time + " " + Application.Current.Resources["str_TimeValue"].ToString();
      // make visible
      MyRcpSrchValTxt.Visibility = Visibility.Visible;
      MyRcpSearchBtn.Visibility = Visibility.Visible;
      // recipes ready in
      MyRcpTimeTxt.Text = time + " " + Application.Current.Resources["str_MinuteRecipes"].ToString();
    }
    #endregion Partner website

    #region ShowMeHow data extraction from google webbrowser

    private void Document_MouseUp(object sender, HtmlElementEventArgs e)
    {

      try
      {
        // Goes through the MSHTML DOM to reach the page's text selection. On each mouse up the
        // selected text is copied into every section whose expander is open, and if both are open
        // both get it. Exceptions, such as a selection without a text range, are ignored.
        mshtml.IHTMLDocument2 doc = webBrowser.Document.DomDocument as mshtml.IHTMLDocument2;
        mshtml.IHTMLSelectionObject selection = doc.selection;
        string PreSelinnerText = string.Empty;
        string title = doc.title;
        if (selection != null)
        {
          mshtml.IHTMLTxtRange textrange = selection.createRange() as mshtml.IHTMLTxtRange;
          if (textrange != null)
          {
            PreSelinnerText = textrange.text.ToString();
            if (ExpanderIngredients.IsExpanded)
            {
              CpIngr.Content = PreSelinnerText;
              // Once text has been captured, the instruction overlay for that section is no longer
              // shown.
              InstrIngr.Visibility = Visibility.Hidden;
            }
            if (ExpanderMethod.IsExpanded)
            {
              CpDirections.Content = PreSelinnerText;
              InstrDirections.Visibility = Visibility.Hidden;
            }
          }
        }

      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Shows the directions instruction only while nothing has been captured for that section yet.
    /// </summary>
    private void ExpanderMethod_Expanded(object sender, RoutedEventArgs e)
    {
      if ((CpDirections.Content == null) || string.IsNullOrEmpty((CpDirections.Content).ToString()))
      {
        InstrDirections.Visibility = Visibility.Visible;
      }
    }

    /// <summary>
    /// Same rule for the ingredients section.
    /// </summary>
    private void ExpanderIngredients_Expanded(object sender, RoutedEventArgs e)
    {
      if ((CpIngr.Content == null) || string.IsNullOrEmpty((CpIngr.Content).ToString()))
      {
        InstrIngr.Visibility = Visibility.Visible;
      }
    }

    /// <summary>
    /// Called after every completed page load, so the clipboard title follows the page currently
    /// shown.
    /// </summary>
    private void PopulateClipboardTitle()
    {
      if (webBrowser.Document != null)
      {
        CpTitle.Content = (webBrowser.Document.Title).ToString();
      }
    }

    /// <summary>
    /// Clears only the section that is open, with ingredients taking precedence if both are open,
    /// or both sections if neither is open. All three expanders are then collapsed, and the title
    /// is kept.
    /// </summary>
    private void btnCancelNewRecipe_Click(object sender, RoutedEventArgs e)
    {
      ExpanderTitle.IsExpanded = false;
      if (ExpanderIngredients.IsExpanded)
      {
        CpIngr.Content = string.Empty;
      }
      else if (ExpanderMethod.IsExpanded)
      {
        CpDirections.Content = string.Empty;
      }
      else
      {
        CpIngr.Content = string.Empty;
        CpDirections.Content = string.Empty;
      }
      ExpanderIngredients.IsExpanded = false;
      ExpanderMethod.IsExpanded = false;
    }

    /// <summary>
    /// Requires at least one of the two sections to hold text; the other may be empty. After
    /// raising the event, ingredients and directions are cleared and the title is kept for the next
    /// recipe from the same page.
    /// </summary>
    private void btnCreateNewRecipe_Click(object sender, RoutedEventArgs e)
    {
      // make sure the clipboard contents are present
      if (string.IsNullOrEmpty(CpDirections.Content.ToString()) && string.IsNullOrEmpty(CpIngr.Content.ToString()))
      {
        // The hosted browser is hidden so the error control is not covered. btnNoClipboard_Click
        // shows it again.
        webGrid.Visibility = Visibility.Hidden;
        uc_ErrorControl.Visibility = Visibility.Visible;
        uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
        uc_ErrorControl.btnNo.Visibility = Visibility.Hidden;
        uc_ErrorControl.Open(Application.Current.Resources["str_ErrClipboard"].ToString());
        uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnNoClipboard_Click);
        return;
      }

      // Without subscribers the captured text is still cleared below.
      if (OnExtractReceipeData != null)
      {
        OnExtractReceipeData((CpIngr.Content).ToString(), (CpDirections.Content).ToString(), (CpTitle.Content).ToString());
      }
      CpIngr.Content = string.Empty;
      CpDirections.Content = string.Empty;
    }

    /// <summary>
    /// Closes the empty-clipboard error and brings the browser back.
    /// </summary>
    private void btnNoClipboard_Click(object sender, RoutedEventArgs e)
    {
      uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnNoClipboard_Click);
      // hide the error message
      uc_ErrorControl.Visibility = Visibility.Hidden;
      webGrid.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Swaps the favourites list for the clipboard panel and starts capturing selections from the
    /// current page. With no document loaded yet, no handler is attached until the toggle is
    /// checked again.
    /// </summary>
    private void tgbtnClipboard_Checked(object sender, RoutedEventArgs e)
    {
      Storyboard mystoryboard = this.FindResource("clipshow") as Storyboard;
      if (mystoryboard != null)
      {
        mystoryboard.Begin(grdClipBoard, true);
      }
      Storyboard hidefavmystoryboard = this.FindResource("favhide") as Storyboard;
      if (hidefavmystoryboard != null)
      {
        hidefavmystoryboard.Begin(grdListRecipeSites, true);
      }
      if (webBrowser.Document != null)
      {
        webBrowser.Document.MouseUp += new HtmlElementEventHandler(Document_MouseUp);
      }
    }

    /// <summary>
    /// Reverses the Checked handler. It also clears the captured text through
    /// btnCancelNewRecipe_Click, which ignores its null arguments.
    /// </summary>
    private void tgbtnClipboard_Unchecked(object sender, RoutedEventArgs e)
    {
      Storyboard mystoryboard = this.FindResource("cliphide") as Storyboard;
      if (mystoryboard != null)
      {
        mystoryboard.Begin(grdClipBoard, true);
      }
      Storyboard showfavmystoryboard = this.FindResource("favshow") as Storyboard;
      if (showfavmystoryboard != null)
      {
        showfavmystoryboard.Begin(grdListRecipeSites, true);
      }
      btnCancelNewRecipe_Click(null, null);
      if (webBrowser.Document != null)
      {
        webBrowser.Document.MouseUp -= new HtmlElementEventHandler(Document_MouseUp);
      }
    }

    /// <summary>
    /// Event For UI Button BtnCloseClipboard
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCloseClipboard_Click(object sender, RoutedEventArgs e)
    {
      // Unchecking raises tgbtnClipboard_Unchecked, which clears captured text and detaches the
      // page handler in addition to the panel swap below.
      tgbtnClipboard.IsChecked = false;
      Storyboard mystoryboard = this.FindResource("cliphide") as Storyboard;
      if (mystoryboard != null)
      {
        mystoryboard.Begin(grdClipBoard, true);
      }
      Storyboard showfavmystoryboard = this.FindResource("favshow") as Storyboard;
      if (showfavmystoryboard != null)
      {
        showfavmystoryboard.Begin(grdListRecipeSites, true);
      }
    }
    #endregion ShowMeHow data Clipboard

    /// <summary>
    /// Keeps this list in step when favourites change elsewhere in the application.
    /// </summary>
    private void FavoriteUpdateList_OnUpdateFavListDelegate()
    {
      PopulateFavorites();
    }

    /// <summary>
    /// Close the recipe browser
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnCloseBrowse_Click(object sender, RoutedEventArgs e)
    {
      // The host decides what closing means; without subscribers the button does nothing.
      if (onCancel != null)
      {
        onCancel(this);
      }
    }

    #region  Pop Up window events
    /// <summary>
    /// Cancels a pending deletion. Both confirmation handlers are removed so the shared error
    /// control's buttons do not call them the next time it is used for something else.
    /// </summary>
    private void btnNo_Click(object sender, RoutedEventArgs e)
    {
      // Set the members to null
      uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
      uc_ErrorControl.btnNo.Click -= new RoutedEventHandler(btnNo_Click);

      webGrid.Visibility = Visibility.Visible;
      uc_ErrorControl.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Confirms the deletion. If DeleteList reports false, Fav_ConvertToCulture makes a second
    /// attempt, and the list is rebuilt from storage either way.
    /// </summary>
    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      // Set the members to null
      uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
      uc_ErrorControl.btnNo.Click -= new RoutedEventHandler(btnNo_Click);

      uc_ErrorControl.Visibility = Visibility.Hidden;
      webGrid.Visibility = Visibility.Visible;
      if (FavoriteUpdateList.DeleteList(szDelFavSite).Equals(false))
      {
        Fav_ConvertToCulture();
      }
      szDelFavSite = string.Empty;     
      PopulateFavorites();
    }
    #endregion
    /// <summary>
    /// When a stored entry's name equals the localized ShowMeHow resource, it deletes by the
    /// literal key "ShowMeHow" instead of by that name.
    /// </summary>
    private void Fav_ConvertToCulture()
    {
      List<FavoritesSettings> myFavorites = FavoriteUpdateList.Deserialize();

      foreach (FavoritesSettings fav in myFavorites)
      {
        if (Application.Current.Resources["ShowMeHow"].Equals(fav.FavoriteName))
        {
          FavoriteUpdateList.DeleteList("ShowMeHow");
        }
      }
    }
    #region RecipeBrowser EventHandlers
    /// <summary>
    /// Populates the favorites in a stackpanel 
    /// </summary>
    public void PopulateFavorites()
    {
      // Rebuilds the list from storage. The existing collection is cleared in place and bound as
      // the ItemsSource again, and each stored entry becomes an item through SetEventOnItem. An
      // exception leaves the list partly filled.
      try
      { 
        // Check for existing favorite list
        if (FavoriteSites == null)
        {
          FavoriteSites = new ObservableCollection<CustomizedListBoxItem>();
        }
        else
        {
          FavoriteSites.Clear();
        }
        lbxRcpSites.ItemsSource = FavoriteSites;
        // Every read or write of favourites in this control calls UpdateSerializer first.
        FavoriteUpdateList.UpdateSerializer();
        List<FavoritesSettings> myFavorites = FavoriteUpdateList.Deserialize();
        if (myFavorites.Count > 0)
        {
          foreach (FavoritesSettings fav in myFavorites)
          {
            // Create a new item
            SetEventOnItem(fav);
          }
          // Marks only the final item, which the item template may use for layout.
          if (lbxRcpSites != null && (lbxRcpSites.Items.Count > 0))
          {
            (lbxRcpSites.Items[lbxRcpSites.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
          }
        }
      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Selects and opens a clicked favourite. It returns early when the press began on the item's
    /// delete button.
    /// </summary>
    private void FavSite_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      try
      {
        if (IsDelFavSite)
        {
          IsDelFavSite = false;
          return;
        }
        CustomizedListBoxItem clbItem = ((CustomizedListBoxItem)(sender));
        string strSelected = clbItem.Content.ToString();
        for (int i = 0; i < FavoriteSites.Count; i++)
        {
          // Items are matched by the content part of their string form, the same way
          // PopulateFavContents matches them.
          string strSite = FavoriteSites.ElementAt(i).ToString();
          string[] parts = Regex.Split(strSite, @"CookingCenter.SharedControls.CustomizedListBoxItem:");
          if (parts[1].TrimStart().Equals(strSelected))
          {
            lbxRcpSites.SelectedIndex = i;
            break;
          }
        }
        // An empty name still selects a matching item but does not navigate.
        if (!(string.IsNullOrEmpty(strSelected)))
        {
          FavoriteUpdateList.UpdateSerializer();
          FavoritesSettings fav = FavoriteUpdateList.DeserializeFavoritesData(strSelected);
          addressTextBox.Text = fav.FavoriteUrl;
          goNavigateButton_Click(null, null);
        }
      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Preview mouse down on the delete button comes before the item's PreviewMouseUp, so the flag
    /// is set in time for that handler to skip navigation.
    /// </summary>
    private void btn_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      IsDelFavSite = true;
    }
    /// <summary>
    /// This method is used to delete a selected favorite from the stackpanel
    /// </summary>
    /// <param name="sender">ipSender</param>
    /// <param name="e">eventargs</param>

    private void btnDeleteFav_click(object sender, RoutedEventArgs e)
    {
      // The hosted browser is hidden so it does not cover the confirmation dialog; btnOk_Click and
      // btnNo_Click show it again.
      webGrid.Visibility = Visibility.Hidden;
      Button btnToDelete = e.Source as Button;
      // The delete button's content was set to the favourite's name in SetEventOnItem, which is
      // how the entry to delete is identified.
      szDelFavSite = btnToDelete.Content.ToString();
      if (!(string.IsNullOrEmpty(btnToDelete.Content.ToString())))
      {
        uc_ErrorControl.Visibility = Visibility.Visible;
        uc_ErrorControl.Open(Application.Current.Resources["str_DelFavSite"].ToString() + " " + btnToDelete.Content.ToString() + " ?");
        uc_ErrorControl.tblExample.Visibility = Visibility.Visible;
        uc_ErrorControl.tblExample.Text = "";
        uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
        uc_ErrorControl.btnNo.Visibility = Visibility.Visible;
        // These handlers stay attached until btnOk_Click or btnNo_Click removes them.
        uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);
        uc_ErrorControl.btnNo.Click += new RoutedEventHandler(btnNo_Click);
      }
    }

    /// <summary>
    /// Set event on the new CustomListItem
    /// </summary>
    /// <param name="fav">favorites</param>
    private void SetEventOnItem(FavoritesSettings fav)
    {
      // Builds one favourite item: content is the name and Tag is the url. It is added to the
      // collection before ApplyTemplate so its template can be applied and searched.
      CustomizedListBoxItem cNew = new CustomizedListBoxItem();
      cNew.Content = fav.FavoriteName;
      cNew.Tag = fav.FavoriteUrl;
      cNew.PreviewMouseUp += new MouseButtonEventHandler(FavSite_PreviewMouseUp);
      //  make the subscription go away when the control is unloaded (to avoid memleaks)
      cNew.Unloaded += (s, re) =>
      {
        cNew.PreviewMouseUp -= new MouseButtonEventHandler(FavSite_PreviewMouseUp);
      };
      FavoriteSites.Add(cNew);
      Action wireDelete = delegate
      {
        // Looks up the button named btnDeleteFav in the item template. If the template has none,
        // the item simply has no delete action.
        Button btn = cNew.Template.FindName("btnDeleteFav", cNew) as Button;       
        if (btn!=null)
        {
        btn.Content = fav.FavoriteName;
        btn.Click += new RoutedEventHandler(btnDeleteFav_click);
        btn.PreviewMouseDown += new MouseButtonEventHandler(btn_PreviewMouseDown);
        cNew.Unloaded += delegate(object s, RoutedEventArgs re)
        {
          btn.Click -= new RoutedEventHandler(btnDeleteFav_click);
        };
        }
      };
      bool bret = cNew.ApplyTemplate();
      if (bret)
      {
        wireDelete();
      }
      else
      {
        // A list never laid out yet (the browser loads collapsed) gives the item no template
        // until it is shown; the item is wired once, when it is loaded with its template.
        RoutedEventHandler onLoaded = null;
        onLoaded = delegate(object s, RoutedEventArgs re)
        {
          cNew.Loaded -= onLoaded;
          wireDelete();
        };
        cNew.Loaded += onLoaded;
      }
    }

    /// <summary>
    /// This method is used to detect duplicate favorite name being added
    /// </summary>
    /// <param name="FavName">New name of the favorite</param>
    /// <returns>True or False</returns>
    private bool CheckDuplicate(string FavName)
    {
      // Compares against every stored name, ignoring case under the current culture, so "Soups"
      // and "soups" count as duplicates.
      FavoriteUpdateList.UpdateSerializer();
      List<FavoritesSettings> myFavorites = FavoriteUpdateList.Deserialize();
      if (myFavorites.Count > 0)
      {
        foreach (FavoritesSettings fav in myFavorites)
        {
          bool val = fav.FavoriteName.Equals(FavName, StringComparison.CurrentCultureIgnoreCase);
          if (val)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Save the favorite
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">RoutedEventArgs</param>
    private void btnSaveRecipe_Click(object sender, RoutedEventArgs e)
    {
      // With a blank name or url both fields are cleared and nothing is saved, without a message.
      FavErrTxt.Visibility = Visibility.Hidden;
      if (string.IsNullOrEmpty(FavUrlTxt.Text) || string.IsNullOrEmpty(FavNameTxt.Text))
      {
        FavNameTxt.Text = string.Empty;
        FavUrlTxt.Text = string.Empty;
        return;
      }
      // Each reserved character in the name becomes a space, so "a/b:c" is saved as "a b c". The
      // duplicate check runs on this cleaned name.
      string[] sSymbols = new string[] { "\\", "/", "\"", ":", "*", "?", "<", ">", "|" };
      foreach (string strTemp in sSymbols)
      {
        if (FavNameTxt.Text.Contains(strTemp))
        {
          FavNameTxt.Text = FavNameTxt.Text.Replace(strTemp, " ");
        }
      }
      if (CheckDuplicate(FavNameTxt.Text))
      {
        FavErrTxt.Visibility = Visibility.Visible;
        return;
      }
      // Restores the view that btnRecipeSite_Click hid when it opened the dialog.
      if (IsWebGrdVis)
      {
        webGrid.Visibility = Visibility.Visible;
      }
      if (!ProbePlatform.LangCountry.Equals("en-us"))
      {
        if (IsWebGrdVis.Equals(false))
        {
          ClipboardInfoGrid.Visibility = Visibility.Visible;
        }
      }
      grdAddToFavorite.Visibility = Visibility.Hidden;
      CustomizedListBoxItem cusitem = new CustomizedListBoxItem();
      cusitem.Content = FavNameTxt.Text;
      if (FavoriteSites == null)
      {
        FavoriteSites = new ObservableCollection<CustomizedListBoxItem>();
      }
      // The shared FavSettings object gets the new values. The item is appended to the list, then
      // the entry is written to storage.
      FavSettings.FavoriteName = FavNameTxt.Text;
      FavSettings.FavoriteUrl = FavUrlTxt.Text;
      SetEventOnItem(FavSettings);
      FavoriteUpdateList.UpdateSerializer();
      FavoriteUpdateList.Serialize(FavSettings);
      (lbxRcpSites.Items[lbxRcpSites.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
      FavNameTxt.Text = string.Empty;
      FavUrlTxt.Text = string.Empty;
    }

    /// <summary>
    /// On Cancellation from Favorites
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">RoutedEventArgs</param>
    private void btnCancelRecipe_Click(object sender, RoutedEventArgs e)
    {
      // Discards the dialog input and restores the same view as a successful save.
      FavUrlTxt.Text = string.Empty;
      FavNameTxt.Text = string.Empty;
      if (IsWebGrdVis)
      {
        webGrid.Visibility = Visibility.Visible;
      }
      if (!ProbePlatform.LangCountry.Equals("en-us"))
      {
        if (IsWebGrdVis.Equals(false))
        {
          ClipboardInfoGrid.Visibility = Visibility.Visible;
        }
      }
      grdAddToFavorite.Visibility = Visibility.Hidden;
      FavErrTxt.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Event Handler for the RadioBox for the add to favorite
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">RoutedEventArgs</param>
    private void btnRecipeSite_Click(object sender, RoutedEventArgs e)
    {
      // Opens the add-favourite dialog, prefilled from the page in the hosted browser. In partner
      // mode it does nothing.
      try
      {
        if (IsPartnerVisible)
        {
          return;
        }
        IsWebGrdVis = false;
        // Remembers whether the browser was showing and hides it, so it does not cover the dialog.
        if ((webGrid.Visibility) == Visibility.Visible)
        {
          IsWebGrdVis = true;
          webGrid.Visibility = Visibility.Hidden;
        }
        // Outside en-us, a hidden browser means the clipboard info grid was showing. It is hidden
        // too and comes back on save or cancel.
        if (!ProbePlatform.LangCountry.Equals("en-us"))
        {
          if (IsWebGrdVis.Equals(false))
          { ClipboardInfoGrid.Visibility = Visibility.Hidden; }
        }
        grdAddToFavorite.Visibility = Visibility.Visible;
        // The fields are filled after the dialog is shown. An exception here is swallowed and
        // leaves the fields as they were.
        FavUrlTxt.Text = (webBrowser.Url).ToString();
        FavNameTxt.Text = (webBrowser.DocumentTitle).ToString();
      }
      catch (System.Exception) { }
    }
    #endregion
    #region UI event handling
    /// <summary>
    /// Key up event for the address text box
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void addressTextBox_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Enter in the address box navigates exactly like the go button.
      if (e.Key == System.Windows.Input.Key.Return)
      {
        // Goto Navigate click
        goNavigateButton_Click(null, null);
      }
    }

    private void addressTextBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      // Marks the press handled and selects all the text, so typing replaces the whole address.
      if (e.ButtonState == MouseButtonState.Pressed)
      {
        // Marking it as handled, External TextBox will not get the focus
        e.Handled = true;
        addressTextBox.SelectAll();
        addressTextBox.Focus();
      }
    }

    #endregion UI event handling

    #region UI button clicks

    /// <summary>
    /// public  address text 
    /// </summary>
    public string UrlAddress
    {
      // Setting the address does not navigate; goNavigateButton_Click reads it when called.
      get { return addressTextBox.Text; }
      set { addressTextBox.Text = value; }
    }

    /// <summary>
    /// Button Event for goBack
    /// </summary>
    /// <param name="sender">object </param>
    /// <param name="e">RoutedEventArgs</param>
    private void backButton_Click(object sender, RoutedEventArgs e)
    {
      // In partner mode with results showing, the partner browser goes back; an exception when it
      // has no history is swallowed. Otherwise the hosted browser goes back only if it has
      // history.
      try
      {
        if (IsPartnerVisible && (wbsMyRecipes.Visibility) == Visibility.Visible)
        {
          // Navigated to the previous page
          wbsMyRecipes.GoBack();
        }
        else if (webBrowser.CanGoBack)
        {
          // Navigated to the previous page
          webBrowser.GoBack();
        }
      }
      catch (System.Exception) { }
    }
    /// <summary>
    /// Button Event for Refresh button
    /// </summary>
    /// <param name="sender">object </param>
    /// <param name="e">RoutedEventArgs</param>
    private void refreshButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // The partner browser is reloaded without any check of the address box.
        if (IsPartnerVisible && (wbsMyRecipes.Visibility) == Visibility.Visible)
        {
          // Reload the current page
          wbsMyRecipes.Refresh();
          return;
        }
        // check for the empty address
        if (string.IsNullOrEmpty(addressTextBox.Text) || addressTextBox.Text.Contains(Application.Current.Resources["str_EasySteps"].ToString()))
        {
          return;
        }
        else if (!(addressTextBox.Text.StartsWith("http://")) && !(addressTextBox.Text.StartsWith("https://")))
        {
          addressTextBox.Text = "http://" + addressTextBox.Text;
        }
        Uri address = new Uri(addressTextBox.Text, UriKind.RelativeOrAbsolute);
        if ((address.IsAbsoluteUri).Equals(false))
        {
          System.Windows.MessageBox.Show("The Address URI must be absolute eg \'http://www.microsoft.com\'");
          return;
        }
        webBrowser.Refresh();

      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Button Event for goForward
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">RoutedEventArgs</param>
    private void forwardButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // As with back: in partner mode with results showing only the partner browser moves
        // forward, and otherwise the hosted browser does if it has forward history.
        if (IsPartnerVisible && (wbsMyRecipes.Visibility) == Visibility.Visible)
        {
          wbsMyRecipes.GoForward();
        }
        else if (webBrowser.CanGoForward)
        {
          webBrowser.GoForward();
        }
      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// Button Event for goButton
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void goNavigateButton_Click(object sender, RoutedEventArgs e)
    {
      // Central navigation for the go button, Enter, favourites and start-up. It leaves partner
      // mode when needed, shows either the clipboard info grid, the splash image or the hosted
      // browser, and navigates only to an absolute address. Exceptions, including one from an
      // empty selection index, are swallowed.
      try
      {
        // check for the empty address
        if (string.IsNullOrEmpty(addressTextBox.Text) && !lbxRcpSites.Items[lbxRcpSites.SelectedIndex].ToString().Equals("CookingCenter.SharedControls.CustomizedListBoxItem: " + Application.Current.Resources["ShowMeHow"].ToString()))
        {
          return;
        }

        //  if we are in the recipe search mode...
        if (IsPartnerVisible)
        {
          // The partner query URL in the address box is ignored, so pressing go on search results
          // does not load them in the hosted browser.
          if (addressTextBox.Text.Contains("http://search.myrecipes.com/serveHp.html?tId=serveHp&Nf=p_total_time|BTWN"))
          {
            return;
          }
          // Other addresses typed in partner mode are saved, the partner view is hidden, and
          // rdbRecipeSite_Click switches to favourites mode before navigating.
          szAddressTxt = addressTextBox.Text;
          PartnerGrd.Visibility = Visibility.Hidden;
          webBrowser.Visible = true;
          rdbRecipeSite_Click(null, null);
        }
        //  if ShowMeHow is selected and it is invisible
        if (object.Equals(lbxRcpSites.SelectedItem, Application.Current.Resources["ShowMeHow"].ToString()) && string.IsNullOrEmpty(addressTextBox.Text))
        {
          // show the clip board            
          ClipboardInfoGrid.Visibility = Visibility.Visible;
          webGrid.Visibility = Visibility.Hidden;
        }
        else
        {
          ClipboardInfoGrid.Visibility = Visibility.Hidden;
          webGrid.Visibility = Visibility.Visible;          // hide the splash screen            
          SplashImage.Visibility = Visibility.Hidden;
          BrowserHost.Visibility = Visibility.Visible;

          // The EasySteps resource text stands for the splash page, so the splash image is shown
          // instead of loading anything.
          if (addressTextBox.Text.Equals(Application.Current.Resources["str_EasySteps"].ToString()))
          {
            SplashImage.Visibility = Visibility.Visible;
            BrowserHost.Visibility = Visibility.Hidden;
            informationStatusBarItem.Text = string.Empty;
            return;
          }
          else if (!(addressTextBox.Text.StartsWith("http://")) && !(addressTextBox.Text.StartsWith("https://")))
          {
            // Bare addresses get a scheme before parsing, the same rule as refreshButton_Click.
            addressTextBox.Text = "http://" + addressTextBox.Text;
          }
          Uri address = new Uri(addressTextBox.Text, UriKind.RelativeOrAbsolute);
          if ((address.IsAbsoluteUri).Equals(false))
          {
            System.Windows.MessageBox.Show("The Address URI must be absolute eg \'http://www.microsoft.com\'");
            return;
          }
          webBrowser.Navigate(address);
        }
      }
      catch (System.Exception) { }
    }
    #endregion

    #region UI dependent partner site methods
    /// <summary>
    /// webBrowser status call backs
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void webBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
    {
      try
      {
        // Leading space so the status reads as a label followed by the url, and only the label
        // when the url is null.
        string sUri = (e.Url != null) ? " " + e.Url : "";
        // Status is updated only while the page is still loading.
        if (webBrowser.ReadyState.Equals(WebBrowserReadyState.Loading))
        {
          informationStatusBarItem.Text = Application.Current.Resources["str_NavigatedTo"].ToString() + sUri;
        }
      }
      catch (System.Exception) { }
    }


    private void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
    {
      try
      {
        // DocumentCompleted can fire more than once per page, once for each frame. Checking for
        // Complete updates the status, address and title only when the whole page has finished.
        if (webBrowser.ReadyState.Equals(WebBrowserReadyState.Complete))
        {
          informationStatusBarItem.Text = Application.Current.Resources["str_Done"].ToString();
          // The address box shows the final url, which may differ from the one typed after
          // redirects.
          addressTextBox.Text = (e.Url).ToString();
          // get the title of the web page as recipe title 
          PopulateClipboardTitle();
        }
      }
      catch (System.Exception) { }
    }

    /// <summary>
    /// My recipes completed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void wbsMyRecipes_Navigated(object sender, NavigationEventArgs e)
    {
      try
      {
        if (e.Uri.Equals("about:blank"))
        {
          informationStatusBarItem.Text = string.Empty;
        }
        else
        {
          // The status shows the label followed by the url.
          string sUri = (e.Uri != null) ? " " + e.Uri : "";
          informationStatusBarItem.Text = Application.Current.Resources["str_NavigatedTo"].ToString() + sUri;
        }
      }
      catch (System.Exception) { }
    }

    private void wbsMyRecipes_Navigating(object sender, NavigatingCancelEventArgs e)
    {
      // Shows the navigating label with the target url while the partner page is requested.
      if (e.Uri.Equals("about:blank"))
      {
        informationStatusBarItem.Text = string.Empty;
      }
      string sUri = (e.Uri != null) ? " " + e.Uri : "";
      informationStatusBarItem.Text = Application.Current.Resources["str_NavigatingTo"].ToString() + sUri;

    }

    private void wbsMyRecipes_LoadCompleted(object sender, NavigationEventArgs e)
    {
      informationStatusBarItem.Text = Application.Current.Resources["str_Done"].ToString();
      // The address box follows the partner browser, which is also what goNavigateButton_Click
      // checks for the query prefix.
      addressTextBox.Text = (e.Uri).ToString();
    }

    #endregion

    /// <summary>
    /// Extract the ingretients and directions from the loaded html
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">RoutedEventArgs</param>
    private void btnExtractRecipe_Checked(object sender, RoutedEventArgs e)
    {
      // Finds a recipe's title, ingredients and directions on the current page through outer-HTML
      // pattern matches. Success requires both ingredients and directions; otherwise an enlarged
      // error dialog explains possible reasons.
      HtmlElement element=null;
      HtmlElement elementIngredients=null;
      HtmlElement elementMethod=null;
      HtmlElement elemtitle;
      Ingr = string.Empty;
      Prep = string.Empty;
      title =string.Empty ;
      try
      {
        // While the partner view is shown, extraction reads the partner page by element ids
        // instead.
        if (PartnerGrd.Visibility == Visibility.Visible)
        {
          PartnerWebExtract();
          return;
        }
        if (webBrowser.Document == null)
        {
          return;
        }
        // Parse for the title
        foreach (HtmlElement link in webBrowser.Document.GetElementsByTagName("title"))
        {
          // Uses the last title element whose markup contains "<title>".
          if (null != (elemtitle = MatchPattern(link, "<title>")))
          {
            title = (elemtitle.InnerHtml).ToString();
          }
        }

        // Parse for the Ingredients.
        bool flag = false;

        // Each div is tested with "<h2>ingredients" first, ignoring case. A match sets flag, which
        // stops the weaker patterns for all later divs, while later h2 matches still replace
        // earlier ones. Until then, "<h4>ingredients", ">ingredients" and "=ingredients" are tried
        // in order. The last matching div in document order is kept.
        foreach (HtmlElement link in webBrowser.Document.GetElementsByTagName("div")) // <div>,<h4>,<p>
        {
          if (null != (element = MatchPattern(link, "<h2>ingredients")))
          {
            elementIngredients = element;
            flag = true; // To avoid unwanted referancing to the first node, if we already have web site template of technique one
          }
          if (flag == false && element == null)
          {
            if (null != (element = MatchPattern(link, "<h4>ingredients")))
            {
              elementIngredients = element;
            }
            if (element == null)
            {
              if (null != (element = MatchPattern(link, ">ingredients")))
              {
                elementIngredients = element;
              }
              if (element == null)
              {
                if (null != (element = MatchPattern(link, "=ingredients")))
                {
                  elementIngredients = element;
                }
              }
            }
          }
        }
        // Extract the required Retention Text
        if (elementIngredients != null)
        {
        // Prefers the text of all ul lists inside the found element. It falls back to all li
        // items, and then to the element's whole text.
        HtmlElementCollection htm_div = elementIngredients.GetElementsByTagName("ul");
        foreach (HtmlElement link in htm_div)
        {
          Ingr = Ingr + link.InnerText;
        }
        if (string.IsNullOrEmpty(Ingr))
        {
          htm_div = elementIngredients.GetElementsByTagName("li");
          foreach (HtmlElement link in htm_div)
          {
            Ingr = Ingr + link.InnerText;
          }
        }
        if (string.IsNullOrEmpty(Ingr))
        {
          Ingr = Ingr + elementIngredients.InnerText.ToString();
        }
        }

        // Parse for the Method.
        foreach (HtmlElement link in webBrowser.Document.GetElementsByTagName("div"))
        {
          // Same idea for directions: ">directions", then ">preparation", then ">instructions",
          // then "=instructions". Each div's first matching pattern counts, and the last matching
          // div is kept.
          if (null == (element = MatchPattern(link, ">directions")))
          {
            if (null == (element = MatchPattern(link, ">preparation")))
            {
              element = MatchPattern(link, ">instructions");
            }
            if (null == element)
            {
              element = MatchPattern(link, "=instructions");
            }
          }
          if (element != null)
          {
            elementMethod = element;
          }
        }
        // Extract the directions
        if (elementMethod != null)
        {
          // Directions are sought only when a directions element was found, and ordered lists
          // inside the ingredients element come first.
          if (string.IsNullOrEmpty(Prep) && elementIngredients != null)
          {
            HtmlElementCollection htm_ol = elementIngredients.GetElementsByTagName("ol");
            foreach (HtmlElement link in htm_ol)
            {
              Prep = Prep + link.InnerText;
            }
          }
          // Next come p elements inside the ingredients element, unless the address contains the
          // excluded substring. As a regular expression "<h*" matches "<" followed by any number
          // of h characters, so any p whose markup contains "<" qualifies.
          if (string.IsNullOrEmpty(Prep) && elementIngredients != null && !addressTextBox.Text.Contains("martha"))
          {
            HtmlElementCollection htm_p = elementIngredients.GetElementsByTagName("p");
            foreach (HtmlElement link in htm_p)
            {
              if (null != (element = MatchPattern(link, "<h*")))
              {
                Prep = Prep + element.InnerText;
              }
            }
          }
          // Last resort is the whole text of the directions element.
          if (string.IsNullOrEmpty(Prep))
          {
            Prep = Prep + elementMethod.InnerText.ToString();
          }
        }
      }


      catch (Exception exExtract)
      {
        // An exception during parsing is only traced, and no error dialog is shown.
        Trace.WriteLine("Recipe Browser Exception: " + exExtract.ToString());
        return;
      }

      // onCancel is raised first so the host can close the browser, then the data is passed with a
      // trailing newline added to the directions.
      if (false == string.IsNullOrEmpty(Ingr) && false == string.IsNullOrEmpty(Prep))
      {
        if (onCancel != null)
        {
          onCancel(this);
        }
        if (OnExtractReceipeData != null)
        {
          Prep = Prep + "\n";
          OnExtractReceipeData(Ingr, Prep, title);
        }
      }
      else
      {
        webGrid.Visibility = Visibility.Hidden;
        uc_ErrorControl.Visibility = Visibility.Visible;
        uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
        uc_ErrorControl.btnNo.Visibility = Visibility.Hidden;
        // The dialog is enlarged to fit the list of reasons. btnNoExtract_Click sets it back to
        // 200 by 594.
        uc_ErrorControl.ErrorGrd.Height = 450;
        uc_ErrorControl.ErrorGrd.Width = 650;
        uc_ErrorControl.Open(Application.Current.Resources["str_ErrExtract"].ToString() + "\n\n" + Application.Current.Resources["str_ErrReasons"].ToString() +
        "\n\n" + Application.Current.Resources["str_ErrReason1"].ToString() + "\n\n" + Application.Current.Resources["str_ErrReason2"].ToString() + "\n\n" + Application.Current.Resources["str_ErrReason3"].ToString());
        uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnNoExtract_Click);
      }
    }

    /// <summary>
    /// Extracting web link from my recipes partner site
    /// </summary>
    private void PartnerWebExtract()
    {
      // Reads the partner page's elements with ids "ingr" and "prep" through the MSHTML document.
      // A missing element or short text throws, the exception is swallowed, the fields stay empty
      // and the error is shown.
      Ingr = string.Empty;
      Prep = string.Empty;
      title = string.Empty;
      try
      {
        if (wbsMyRecipes.Document == null)
        {
          PartnerExtractErrMessage();
          return;
        }
        string strIngrCap = "IngredientsPreparation";
        mshtml.HTMLDocument htmlDoc = (wbsMyRecipes.Document as mshtml.HTMLDocument);
        title = htmlDoc.title;
        mshtml.IHTMLElement myPageIngredients = htmlDoc.getElementById("ingr"); ;
        // Drops as many leading characters as strIngrCap has, 22, then trims. A 30-character text
        // keeps its last 8 before trimming.
        Ingr = myPageIngredients.innerText.Remove(0, strIngrCap.Length).Trim();
        mshtml.IHTMLElement myPageDirections = htmlDoc.getElementById("prep");
        Prep = myPageDirections.innerText.Remove(0, strIngrCap.Length).Trim();

      }
      catch (System.Exception)
      {
      }
      if ((Ingr != string.Empty && Prep != string.Empty))
      {
        // Here onCancel is raised only when there is also a data subscriber.
        if (OnExtractReceipeData != null)
        {
          if (onCancel != null)
          {
            onCancel(this);
          }
          Prep = Prep + "\n";
          OnExtractReceipeData(Ingr, Prep, title);
        }
      }
      else
      {
        PartnerExtractErrMessage();

      }
    }
    private void PartnerExtractErrMessage()
    {
      // The partner browser is collapsed so it does not cover the error control;
      // btnPartnerNoExtract_Click makes it visible again.
      PartnerGrd.Visibility = Visibility.Collapsed;
      uc_ErrorControl.Visibility = Visibility.Visible;
      uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
      uc_ErrorControl.btnNo.Visibility = Visibility.Hidden;
      uc_ErrorControl.ErrorGrd.Height = 450;
      uc_ErrorControl.ErrorGrd.Width = 650;
      uc_ErrorControl.Open(Application.Current.Resources["str_ErrExtract"].ToString() + "\n\n" + Application.Current.Resources["str_ErrReasons"].ToString() +
      "\n\n" + Application.Current.Resources["str_ErrReason1"].ToString() + "\n\n" + Application.Current.Resources["str_ErrReason2"].ToString() + "\n\n" + Application.Current.Resources["str_ErrReason3"].ToString());
      uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnPartnerNoExtract_Click);
    }
    /// <summary>
    /// Closes the partner extraction error, restores the dialog's normal size and detaches this
    /// one-off handler.
    /// </summary>
    private void btnPartnerNoExtract_Click(object sender, RoutedEventArgs e)
    {
      // hide the error message
      uc_ErrorControl.Visibility = Visibility.Hidden;
      PartnerGrd.Visibility = Visibility.Visible;
      uc_ErrorControl.ErrorGrd.Height = 200;
      uc_ErrorControl.ErrorGrd.Width = 594;
      uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnPartnerNoExtract_Click);
    }
    /// <summary>
    /// To Check whether a pattern is present as part of html element
    /// </summary>
    /// <param name="element"> Element from htmldom </param>
    /// <param name="pattern"> Pattern that a site uses normaly, caution Technique one sites will work for technique two also, vise versa will not</param>
    /// <returns></returns>
    private mshtml.HTMLDTElement MatchPattern(mshtml.HTMLDTElement element, string pattern)
    {
      // The pattern is a regular expression, matched case-insensitively anywhere in the element's
      // outer HTML. The element itself is returned on a match, and null otherwise.
      MatchCollection matches = Regex.Matches((element.outerHTML).ToString(), pattern, RegexOptions.IgnoreCase);
      if (0 < matches.Count)
      {
        return element;
      }
      return null;
    }
    /// <summary>
    /// This event will signal a no to an extraction
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnNoExtract_Click(object sender, RoutedEventArgs e)
    {
      // hide the error message
      uc_ErrorControl.Visibility = Visibility.Hidden;
      // Shows the hosted browser again, restores the dialog size and removes this handler so later
      // uses of the OK button do not call it.
      webGrid.Visibility = Visibility.Visible;
      uc_ErrorControl.ErrorGrd.Height = 200;
      uc_ErrorControl.ErrorGrd.Width = 594;
      uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnNoExtract_Click);
    }
    /// <summary>
    /// To Check whether a pattern is present as part of html element
    /// </summary>
    /// <param name="element"></param>
    /// <param name="pattern"></param>
    /// <returns></returns>
    private HtmlElement MatchPattern(HtmlElement element,string pattern)
    {
      // Same test for Windows Forms HtmlElement. Because outer HTML includes nested elements, an
      // ancestor div matches whenever a descendant does.
      MatchCollection matches = Regex.Matches(element.OuterHtml.ToString(), pattern, RegexOptions.IgnoreCase);
      if (0 < matches.Count)
      {
        return element;
      }
      return null;
    }
  }
}
