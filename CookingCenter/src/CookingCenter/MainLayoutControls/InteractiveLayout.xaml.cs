/*
 * Drives a three-column recipe browser. Choosing a category in the left list shows that category's
 * picture and fills the middle list with its recipe titles. Choosing a recipe fills the right list
 * with its ingredients and directions. Both loads run on BackgroundWorker threads and send every
 * UI change back through Dispatcher.Invoke. Each worker is handed its category or title, and only
 * the latest worker of each kind may change the lists, so an earlier one that is still running
 * adds nothing. The static
 * SelCategory and SelTitle hold the current choice, the control follows two static refresh events
 * only while loaded, and a static event lets a double-tapped recipe ask for the large view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Threading;

using ixvevo.BRANEREX.UI.Controls;

using CookingCenter.SharedControls;
using CookingCenter.RecipeDataMgmt;
using CookingCenter.ManageRecipeControls;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace CookingCenter.MainLayoutControls
{
    /// <summary>
    /// Interaction logic for InteractiveLayout.xaml
    /// </summary>
    public partial class InteractiveLayout : UserControl
    {
        /// <summary>
        /// Title of the chosen recipe, shared by all instances. It is emptied when a new category
        /// is picked or a recipe list finishes loading, then set to the first or the tapped title.
        /// </summary>
        public static string SelTitle = string.Empty;
        /// <summary>
        /// Backing collection for the middle list's title items. It stays null until the first
        /// recipe load creates it on the UI thread, and later loads clear and refill it in place.
        /// </summary>
        public ObservableCollection<CustomizedListBoxItem> recipeTitle = null;
        public ObservableCollection<CustomizedListBoxItem> RcpTitle
        {
            get
            {
                return recipeTitle;
            }
            set
            {
                recipeTitle = value;
            }
        }

        /// <summary>
        /// Category last picked in the left list. It is static so a LargeLayout refresh can reload
        /// the same category.
        /// </summary>
        public static string SelCategory = string.Empty;
        /// <summary>
        /// Title of the latest recipe content load, which worker_RcpContentDoWork is handed. It is
        /// set by PopulateRecipeContent and emptied when that worker completes.
        /// </summary>
        private string RecipeTitle = string.Empty;
        /// <summary>
        /// The latest recipe list and recipe content workers; a worker that is no longer the latest
        /// leaves the lists alone.
        /// </summary>
        private BackgroundWorker recipeListWorker;
        private BackgroundWorker recipeContentWorker;

        public InteractiveLayout()
        {
            InitializeComponent();
            // Event wiring is done in Loaded and undone in Unloaded, so the static events only
            // reach this control while it is in the visual tree.
            Loaded += InteractiveLayout_Loaded;
            Unloaded += InteractiveLayout_Unloaded;
        }

        /// <summary>
        /// A static event keeps a reference to every subscriber. Without these removals an unloaded
        /// control would stay alive and keep being refreshed.
        /// </summary>
        void InteractiveLayout_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ProbePlatform.IsSpeech)
            {
                grdGoToWelcomeScreen.PreviewMouseLeftButtonUp -= grdGoToWelcomeScreen_PreviewMouseLeftButtonUp;
            }

            ManageCategories.OnUpdateCategoryDelegate -= ManageCategories_OnUpdateCategoryDelegate;
            LargeLayout.OnUpdateInteractiveDelegate -= LargeLayout_OnUpdateInteractiveDelegate;
        }

        public delegate void GoToLargeViewDelegate();

        /// <summary>
        /// Static backing delegate for OnGoToLargeViewDelegate, invoked directly by
        /// listBoxItem_PreviewMouseDoubleClick.
        /// </summary>
        private static GoToLargeViewDelegate updateGoToLargeView;

        public static event GoToLargeViewDelegate OnGoToLargeViewDelegate
        {
            add
            {
                // Lock-free add: read the current delegate, build a combined one, and swap it in
                // only if the field still holds what was read. If another thread changed it in
                // between, CompareExchange returns the newer value and the loop retries with it.
                GoToLargeViewDelegate handler = updateGoToLargeView;

                GoToLargeViewDelegate oldHandler;
                do
                {
                    oldHandler = handler;
                    GoToLargeViewDelegate newHandler = (GoToLargeViewDelegate)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref updateGoToLargeView, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }

            remove
            {
                // Same retry loop as add, using Delegate.Remove. Removing a handler that was never
                // added leaves the list unchanged.
                GoToLargeViewDelegate handler = updateGoToLargeView;

                GoToLargeViewDelegate oldHandler;
                do
                {
                    oldHandler = handler;
                    GoToLargeViewDelegate newHandler = (GoToLargeViewDelegate)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref updateGoToLargeView, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
        }

        void InteractiveLayout_Loaded(object sender, RoutedEventArgs e)
        {
            ManageCategories.OnUpdateCategoryDelegate += ManageCategories_OnUpdateCategoryDelegate;
            LargeLayout.OnUpdateInteractiveDelegate += LargeLayout_OnUpdateInteractiveDelegate;
            // A failure here, such as a missing resource, is swallowed so the category list below
            // still loads.
            try
            {
                if (!ProbePlatform.IsSpeech)
                {
                    WelcomeMsg = Application.Current.Resources["str_WelcomeToCookingCenter"].ToString();
                }
                else
                {
                    // When ProbePlatform.IsSpeech is set, tapping the picture area opens the
                    // welcome screen. The Unloaded handler removes this under the same condition.
                    grdGoToWelcomeScreen.PreviewMouseLeftButtonUp += grdGoToWelcomeScreen_PreviewMouseLeftButtonUp;
                }
            }
            catch (Exception)
            {
            }

            OnLoadRadioButtons();
        }

        /// <summary>
        /// Reloads the recipe list of the last chosen category whenever LargeLayout raises its
        /// update event.
        /// </summary>
        void LargeLayout_OnUpdateInteractiveDelegate()
        {
            PopulateRecipes(SelCategory);
        }

        /// <summary>
        /// Any category change rebuilds the whole category list; both arguments are ignored.
        /// </summary>
        void ManageCategories_OnUpdateCategoryDelegate(string CategoryName, bool IsEdit)
        {
            OnLoadRadioButtons();
        }

        private void OnLoadRadioButtons()
        {
            if (lbxRadioButtons != null)
            {
                lbxRadioButtons.Items.Clear();
            }
            lbxRadioButtons.ScrollToTop();
            lbxRadioButtons.UpdateLayout();

            RecipeUpdateList.UpdateSerializer();
            List<RecipeSettings> Settings = RecipeUpdateList.Deserialize();

            // Each settings entry becomes one unselected category item whose Selected event runs
            // RadioButton_Checked. An empty settings list leaves the left list empty.
            if (Settings.Count > 0)
            {
                CustomizedListBoxItem CustListBoxItem;
                foreach (RecipeSettings item in Settings)
                {
                    CustListBoxItem = new CustomizedListBoxItem();
                    CustListBoxItem.Content = item.Category;
                    CustListBoxItem.IsTabStop = false;
                    CustListBoxItem.IsSelected = false;
                    CustListBoxItem.Selected += new RoutedEventHandler(RadioButton_Checked);
                    lbxRadioButtons.Items.Add(CustListBoxItem);
                }
            }
        }

        /// <summary>
        /// listbox item is pressed
        /// show its recipe content and select it
        /// </summary>
        private void RecipelistBoxItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                CustomizedListBoxItem listboxItem = (CustomizedListBoxItem)sender;
                string tappedTitle = listboxItem.Content.ToString();

                if (!string.IsNullOrEmpty(tappedTitle))
                {
                    PopulateRecipeContent(tappedTitle);
                }

                // Finds the tapped title in RcpTitle and selects that index. If titles repeat, the
                // last match wins: for [Soup, Stew, Soup], tapping Soup selects index 2.
                for (int i = 0; i < RcpTitle.Count; i++)
                {
                    string title = RcpTitle.ElementAt(i).Content.ToString();

                    if (!string.IsNullOrEmpty(title) && title.Equals(listboxItem.Content.ToString()))
                    {
                        lbxFoodVarities.SelectedIndex = i;
                    }
                }
                SelTitle = listboxItem.Content.ToString();
            }
            catch (Exception)
            {

            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                CustomizedListBoxItem radioButton = sender as CustomizedListBoxItem;

                if (radioButton != null)
                {
                    radioButton.IsSelected = true;

                    if (!string.IsNullOrEmpty(radioButton.Content.ToString()))
                    {
                        // SelTitle is cleared first, so no recipe counts as chosen until the new
                        // list has loaded and picked its first title.
                        SelTitle = string.Empty;
                        SelCategory = radioButton.Content.ToString();
                        PopulateRecipes(radioButton.Content.ToString());
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// populate the recipe list for the corresponding category
        /// </summary>
        private void PopulateRecipes(string category)
        {
            // The category is handed to worker_DoWork. This clears the recipe name and the
            // ingredient list and deselects the middle list, so no stale content shows while the
            // worker runs.
            tblRecipeName.Text = string.Empty;
            lbxFoodVarities.SelectedIndex = -1;
            lbxFoodVarities.ScrollToTop();
            lbxFoodVarities.UpdateLayout();

            if (lbxIngradients != null)
            {
                lbxIngradients.Items.Clear();
            }
            lbxIngradients.SelectedIndex = -1;
            lbxIngradients.ScrollToTop();
            lbxIngradients.UpdateLayout();

            // Start the asynchronus operation to get the recipe list based on category
            BackgroundWorker worker = new BackgroundWorker();
            recipeListWorker = worker;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // DoWork runs on a thread-pool thread. RunWorkerCompleted comes back on the UI thread
            // because the worker is created there.
            worker.RunWorkerAsync(category);
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (sender != recipeListWorker)
            {
                return;
            }
            try
            {
                SelTitle = string.Empty;

                // Binding RcpTitle shows the items the worker added. Later Clear and Add calls on
                // the same collection update the list directly.
                lbxFoodVarities.ItemsSource = RcpTitle;
                // With at least one recipe, the last item is flagged IsLastItem, and the first
                // item is selected and its content loaded.
                if (lbxFoodVarities.Items.Count > 0)
                {
                    (lbxFoodVarities.Items[lbxFoodVarities.Items.Count - 1] as CustomizedListBoxItem).IsLastItem = true;
                    lbxFoodVarities.SelectedIndex = 0;
                    string str = lbxFoodVarities.Items[0].ToString();

                    if (!string.IsNullOrEmpty(str))
                    {
                        // The item's ToString text has the form type name, colon, content, so
                        // splitting on the type prefix leaves the title in the second element. For
                        // example, "CookingCenter.SharedControls.CustomizedListBoxItem: Pancakes"
                        // gives ["", " Pancakes"], and TrimStart yields "Pancakes".
                        string[]  RcpStr = System.Text.RegularExpressions.Regex.Split(str, "CookingCenter.SharedControls.CustomizedListBoxItem:");
                        PopulateRecipeContent(RcpStr[1].TrimStart());
                    }

                    lbxFoodVarities.UpdateLayout();
                }

                // SelTitle becomes the first title, matching the recipe that was selected
                // automatically.
                if (RcpTitle.Count > 0 && !string.IsNullOrEmpty(RcpTitle.ElementAt(0).Content.ToString()))
                {
                    SelTitle = RcpTitle.ElementAt(0).Content.ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// worker event handler for retrieving category picture and recipe list
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            string CategoryName = (string)e.Argument;
            try
            {
                // This runs off the UI thread, so every change to controls, or to RcpTitle which a
                // control displays, goes through Dispatcher.Invoke. Invoke blocks until the UI
                // thread has run the action.
                BitmapImage categoryPicture = LargeLayout.GetCategoryPicture(CategoryName);
                if (categoryPicture != null)
                {
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        if (sender == recipeListWorker)
                                        {
                                            imgFood.Source = categoryPicture;
                                        }
                                    }));
                }

                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                                    {
                                        if (sender != recipeListWorker)
                                        {
                                            return;
                                        }
                                        if (RcpTitle != null)
                                        {
                                            // The existing collection is reused so the list's
                                            // ItemsSource keeps pointing at it.
                                            RcpTitle.Clear();
                                        }
                                        else
                                        {
                                            RcpTitle = new ObservableCollection<CustomizedListBoxItem>();
                                        }
                                    }));

                // Every recipe is loaded and then filtered. Matching is an exact, case-sensitive
                // comparison with CategoryName, and nothing is added when CategoryName is empty.
                List<RecipeData> data = Recipe.DeserializeRecipeData();

                foreach (RecipeData RcpData in data)
                {
                    if (CategoryName != string.Empty &&
                        RcpData.Category != null &&
                        RcpData.Category.Equals(CategoryName))
                    {
                        // Items are created on the UI thread because WPF elements belong to the
                        // thread that creates them. A single tap shows the recipe, and a double
                        // tap asks for the large view.
                        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                        {
                            if (sender != recipeListWorker)
                            {
                                return;
                            }

                            CustomizedListBoxItem listBoxItem = new CustomizedListBoxItem();
                            listBoxItem.Content = RcpData.RecipeTitle;
                            listBoxItem.PreviewMouseUp += new MouseButtonEventHandler(RecipelistBoxItem_PreviewMouseUp);
                            listBoxItem.PreviewMouseDoubleClick += listBoxItem_PreviewMouseDoubleClick;
                            // Detaches the tap handler when the item leaves the visual tree, and
                            // attaches it again, once, whenever the item comes back.
                            listBoxItem.Unloaded += (s, re) =>
                            {
                                listBoxItem.PreviewMouseUp -= RecipelistBoxItem_PreviewMouseUp;
                            };
                            listBoxItem.Loaded += (s, re) =>
                            {
                                listBoxItem.PreviewMouseUp -= RecipelistBoxItem_PreviewMouseUp;
                                listBoxItem.PreviewMouseUp += RecipelistBoxItem_PreviewMouseUp;
                            };

                            RcpTitle.Add(listBoxItem);
                        }));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Raises OnGoToLargeViewDelegate only when ProbePlatform.IsSCExists is false. With no
        /// subscribers, nothing happens.
        /// </summary>
        void listBoxItem_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!ProbePlatform.IsSCExists)
            {
                if (updateGoToLargeView != null)
                {
                    updateGoToLargeView();
                }
            }
        }

        private void PopulateRecipeContent(string title)
        {
            // The title is stored for worker_RcpContentDoWork and shown at once while the content
            // loads.
            RecipeTitle = title;
            tblRecipeName.Text = RecipeTitle;

            if (lbxIngradients != null)
            {
                lbxIngradients.Items.Clear();
            }
            lbxIngradients.SelectedIndex = -1;
            lbxIngradients.ScrollToTop();
            lbxIngradients.UpdateLayout();

            // Start the asynchronus operation to get the recipe content
            BackgroundWorker worker = new BackgroundWorker();
            recipeContentWorker = worker;
            worker.DoWork += new DoWorkEventHandler(worker_RcpContentDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RcpContentRunWorkerCompleted);
            worker.RunWorkerAsync(title);
        }

        private void worker_RcpContentDoWork(object sender, DoWorkEventArgs e)
        {
            string RecipeTitle = (string)e.Argument;
            // With no title there is nothing to load. The completion handler still runs and clears
            // RecipeTitle.
            if (string.IsNullOrEmpty(RecipeTitle))
            {
                return;
            }

            try
            {
                // Loads one recipe by title, then adds four rows in this order: the localized
                // Ingredients heading, the ingredient text, the Directions heading and the
                // direction text. Headings use the (true, false) constructor and text rows use
                // (false, false).
                RecipeData RcpData = Recipe.DeserializeRecipeData(RecipeTitle);

                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    if (sender != recipeContentWorker)
                    {
                        return;
                    }
                    CustomizedListBoxItem listBoxItem = new CustomizedListBoxItem(true, false);
                    listBoxItem.Content = Application.Current.Resources["str_Ingredients"].ToString();
                    lbxIngradients.Items.Add(listBoxItem);

                    CustomizedListBoxItem listBoxItem2 = new CustomizedListBoxItem(false, false);
                    listBoxItem2.Content = RcpData.Ingredients;
                    lbxIngradients.Items.Add(listBoxItem2);

                    CustomizedListBoxItem listBoxItem3 = new CustomizedListBoxItem(true, false);
                    listBoxItem3.Content = Application.Current.Resources["str_Directions"].ToString();
                    lbxIngradients.Items.Add(listBoxItem3);

                    CustomizedListBoxItem listBoxItem4 = new CustomizedListBoxItem(false, false);
                    listBoxItem4.Content = RcpData.Directions;
                    lbxIngradients.Items.Add(listBoxItem4);
                }));
            }
            catch (Exception)
            {
            }
        }

        void worker_RcpContentRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Emptied after each load; each worker reads the title it was started with.
            RecipeTitle = string.Empty;
        }

        /// <summary>
        /// The default message is read from application resources when the type is first used.
        /// Application.Current must exist and hold str_AboutCuisines by then, or the type
        /// initializer throws.
        /// </summary>
        public static DependencyProperty WelcomeMsgProperty = DependencyProperty.Register("WelcomeMsg", typeof(string), typeof(InteractiveLayout), new PropertyMetadata(Application.Current.Resources["str_AboutCuisines"].ToString()));

        public string WelcomeMsg
        {
            get { return (string)GetValue(WelcomeMsgProperty); }
            set { SetValue(WelcomeMsgProperty, value); }
        }

        /// <summary>
        /// Shows the welcome overlay, which spans all three columns. Its onCancel event hides it
        /// again.
        /// </summary>
        private void grdGoToWelcomeScreen_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            uc_WelcomeScreen.onCancel -= uc_WelcomeScreen_onCancel;
            uc_WelcomeScreen.onCancel += uc_WelcomeScreen_onCancel;

            uc_WelcomeScreen.Visibility = System.Windows.Visibility.Visible;
        }

        void uc_WelcomeScreen_onCancel(UIElement Source)
        {
            uc_WelcomeScreen.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
