/*
 * Lets a touch user add a category or rename a selected one, give it a picture, and keeps the
 * stored category settings, the visible category list and the recipes under a renamed category in
 * step. On load it wires its handlers, fills the picture list on a background worker and builds
 * the category list from the stored settings. The Edit and Add buttons fade their entry panels in,
 * and Save, Add or Cancel fade them out again. Rename needs two calls in order: Edit stores the
 * old name in a static field, and Save reads it to replace the stored entry and the list item,
 * then starts a second worker that rewrites matching recipes.
 */
using ixvevo.BRANEREX.UI.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CookingCenter.RecipeDataMgmt;
using System.ComponentModel;
using System.Collections.ObjectModel;
using CookingCenter.SharedControls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using CookingCenter.Properties;
using ixvevo.BRANEREX.UI;


namespace CookingCenter.ManageRecipeControls
{
    /// <summary>
    /// Interaction logic for ManageCategories.xaml
    /// </summary>
    public partial class ManageCategories : UserControl
    { 
        

        #region Category Section
        /// <summary>
        /// Signature for onCancel, which the cancel and done handlers raise with this control as
        /// the source so the host can close it.
        /// </summary>
        public delegate void cancel(UIElement Source);
        public event cancel onCancel;
         /// <summary>
         /// Static, so subscribers hear about every add (IsEdit false) and rename (IsEdit true)
         /// from any instance of this control, with the trimmed new name.
         /// </summary>
         static public event UpdateCategoryDelegate OnUpdateCategoryDelegate;
        public delegate void UpdateCategoryDelegate(string CategoryName, bool IsEdit);

        /// <summary>
        /// Shared by all instances; holds the trimmed name captured by Edit until Save or Cancel
        /// clears it, and while it is set Populate leaves that category out.
        /// </summary>
        static private string szOldCategoryName = string.Empty;
        static private string szOldImgName = string.Empty;
        /// <summary>
        /// Built in Loaded and bound to lbxFoodCategories; CheckDuplicate searches it and Add and
        /// Save change it, so the list updates without a reload.
        /// </summary>
        private ObservableCollection<string> categoryList;
        public ObservableCollection<string> CategoryList
        {
            get { return categoryList; }
            set { categoryList = value; }
        }
        #endregion


        // Private String Variables
        #region Private String Variables
        private string szRcpOldImgName = string.Empty;
        #endregion

        /// <summary>
        /// Only the visual tree is built here; handlers, lists and settings are set up in Loaded,
        /// so named elements are not touched before the control is in the tree.
        /// </summary>
        public ManageCategories()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(ManageCategories_Loaded);
            this.Unloaded += new RoutedEventHandler(ManageCategories_Unloaded);
        }

        // ------------------------------------------------------------------------
        // Method : ManageCategories_Loaded
        // Description : The Loaded event is raised when the UserControl has been constructed and added to an object tree.
        // ------------------------------------------------------------------------ 
        private void ManageCategories_Loaded(object sender, RoutedEventArgs e)
        {
            // Handlers attached here are removed in Unloaded, so a control that is loaded again
            // does not collect duplicate subscriptions.
            brdEditCategory.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(brdEditCategory_PreviewMouseLeftButtonUp);
            brdCancel.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(brdCancel_PreviewMouseLeftButtonUp);
            brdAddCategory.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(brdAddCategory_PreviewMouseLeftButtonUp);
            btnCancelCategory.Click += new RoutedEventHandler(btnCancelCategory_Click);
            btnDoneCategory.Click += new RoutedEventHandler(btnDoneCategory_Click);
            lbxFoodCategories.ItemSelected += new DirectManipulationListSelector.ItemSelectedEventHandler(lbxFoodCategories_ItemSelected);
            // Returns at once; pictures arrive in lbxCategoryPics one by one from the worker, so
            // the list may still be partly filled while the user works.
            LoadGenericImages();
            // Copies the names into an ObservableCollection, so later Add and replace calls show
            // in the bound list.
            CategoryList = new ObservableCollection<string>(this.Populate());
            lbxFoodCategories.ItemsSource = CategoryList;
            // _settings must be set before Add or Save runs, since both write Category and
            // CategoryImage into this same object before storing it.
            _settings = CookingCenter.Properties.Settings.Default.RecipeSettings;
            if (_settings == null)
            {
                _settings = new RecipeSettings();
            }
        }

        // ------------------------------------------------------------------------
        // Method : ManageCategories_Unloaded
        // Description : The Unloaded event is raised when this System.Object is no longer connected to the main object tree.   
        // ------------------------------------------------------------------------ 
        private void ManageCategories_Unloaded(object sender, RoutedEventArgs e)
        {
            brdEditCategory.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(brdEditCategory_PreviewMouseLeftButtonUp);
            brdCancel.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(brdCancel_PreviewMouseLeftButtonUp);
            brdAddCategory.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(brdAddCategory_PreviewMouseLeftButtonUp);
            btnCancelCategory.Click -= new RoutedEventHandler(btnCancelCategory_Click);
            btnDoneCategory.Click -= new RoutedEventHandler(btnDoneCategory_Click);
            lbxFoodCategories.ItemSelected -= new DirectManipulationListSelector.ItemSelectedEventHandler(lbxFoodCategories_ItemSelected);
        }

       
        /// <summary>
        /// When a category is tapped, this handler selects the picture stored for it by comparing
        /// file names.
        /// </summary>
        void lbxFoodCategories_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            try
            {
                // Reads the stored settings for this category, and then checks each picture item
                // in turn against its image name.
                string categoryName = e.SelectedItem.ToString();
                RecipeSettings settings = RecipeUpdateList.Deserialize(categoryName);
                for (int i = 0; i < lbxCategoryPics.Items.Count; i++)
                {
                    // The text after the "Images/" marker is the file name; for example,
                    // ".../Images/soup.jpg" splits into two parts and spl[1] is "soup.jpg". The
                    // loop does not stop at a match, so if several items match, the last one is
                    // selected.
                    string[] spl = Regex.Split(lbxCategoryPics.Items[i].ToString(), "Images/");
                    if (spl[1].Equals(settings.CategoryImage))
                    {
                        lbxCategoryPics.SelectedIndex = i;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        // ------------------------------------------------------------------------
        // Method : Populate
        // Description : Method to populate current category list.
        // ------------------------------------------------------------------------ 
        public List<string> Populate()
        {
            // Returns each stored entry's Category in stored order, refreshing the serializer
            // first, with an empty list when nothing is stored.
            List<string> list = new List<string>();
            RecipeUpdateList.UpdateSerializer();
            List<RecipeSettings> storedCategories = RecipeUpdateList.Deserialize();
            if (storedCategories.Count > 0)
            {
                foreach (RecipeSettings setting in storedCategories)
                {
                    // While a rename is pending, the category being edited is skipped; for
                    // example, with "Soups" held, entries for "Soups" are left out and all others
                    // are kept.
                    if (szOldCategoryName != string.Empty)
                    {
                        if (!szOldCategoryName.Equals(setting.Category.ToString()))
                        {
                            list.Add(setting.Category);
                        }
                    }
                    else
                    {
                        list.Add(setting.Category);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// The event handler for the Cancel button to discard the selections made to Category 
        /// and return to Manage recipe Screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The event is null when no host has subscribed, so it is only raised when someone is
            // listening.
            if (null != onCancel)
            {
                onCancel(this);
            }
        }

        /// <summary>
        /// The event handler for the Cancel button to discard the selections made to Category 
        /// and return to Manage recipe Screen.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancelCategory_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the cancel-border handler, which ignores its arguments, so the list is
            // enabled again and all panels are reset before the host is told to close.
            brdCancel_PreviewMouseLeftButtonUp(null, null );
            if (null != onCancel)
            {
                onCancel(this);
            }
        }

        /// <summary>
        /// One settings object that Add and Save overwrite and store each time; it is filled from
        /// application settings or newly created in Loaded.
        /// </summary>
        private RecipeSettings _settings;
        // ------------------------------------------------------------------------
        // Method : CheckDuplicate
        // Description : Checks whether the category name is already in the list.
        // ------------------------------------------------------------------------
        private bool CheckDuplicate(string categoryName)
        {
            // Check whether categoryName already exists
            foreach (string category in CategoryList)
            {
                // The comparison ignores case, so "soups" counts as a duplicate of "Soups".
                if (category.ToLower().Equals(categoryName.ToLower()))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Event handler for when the user adds a new category
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddNewCategory_Click(object sender, RoutedEventArgs e)
        {
            // The text is cleaned before it is checked, so a name such as "Soup/Stew" is checked
            // and stored as "Soup Stew".
            if (!string.IsNullOrEmpty(txtNewCategory.Text))
            {
                txtNewCategory.Text = ReplaceIllegalChars(txtNewCategory.Text);
            }
            // The validator has already shown the message when it returns true, so this method
            // only has to stop.
            if (Check_NullOrDuplicateCategory(txtNewCategory.Text.Trim()))
            {
                return;
            }
            _settings.Category = txtNewCategory.Text.Trim();
            string ImagePath = string.Empty;
            // With no picture chosen, the first item in the picture list is used; with no picture
            // in the list at all, the category is stored without one.
            if (lbxCategoryPics.SelectedIndex >= 0)
            {
                ImagePath = lbxCategoryPics.Items[lbxCategoryPics.SelectedIndex].ToString();
            }
            else if (lbxCategoryPics.Items.Count > 0)
            {
                ImagePath = lbxCategoryPics.Items[0].ToString();
            }
            string[] spl = Regex.Split(ImagePath, "Images/");
            // Only the file name after "Images/" is stored, which is the same form that the
            // item-selected handler and Save compare and write.
            _settings.CategoryImage = spl.Length > 1 ? spl[1] : null;
            // The serializer is refreshed before the new entry is written, which is the same order
            // that Populate and Save follow.
            RecipeUpdateList.UpdateSerializer();
            RecipeUpdateList.Serialize(_settings);

            // Adding the name to the bound collection shows the new category at once, without
            // reading the stored data again.
            CategoryList.Add(txtNewCategory.Text.Trim());
            if (OnUpdateCategoryDelegate != null)
            {
                OnUpdateCategoryDelegate(txtNewCategory.Text.Trim(), false);
            }
            lbxFoodCategories.ItemsSource = CategoryList;
            txtNewCategory.Text = "";

            // Fades the Edit and Add buttons back in and fades out both entry panels, which share
            // the same grid row, so only one panel shows at a time.
            Storyboard fadeIn1 = FindResource("FadeIn") as Storyboard;
            if (fadeIn1 != null)
                fadeIn1.Begin(grdAddEdit, true);

            Storyboard fadeOut1 = FindResource("FadeOut") as Storyboard;
            if (fadeOut1 != null)
                fadeOut1.Begin(grdCategoryName, true);
            brdCancel.Visibility = Visibility.Collapsed;

            Storyboard fadeOut = FindResource("FadeOut") as Storyboard;
            if (fadeOut != null)
                fadeOut.Begin(grdNewcategory, true);
        }

        // ------------------------------------------------------------------------
        // Method : ReplaceIllegalChars
        // Description : Replaces characters that are not allowed in a category name with a space.
        // ------------------------------------------------------------------------
        private string ReplaceIllegalChars(string name)
        {
            // Returns null for null or empty input; both callers only pass text that is not empty.
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // Any character in a character property can be removed or replaced with a space using a loop 
            // that replaces all occurrences of the character with a space:
            string[] illegalChars = new string[] { "\\", "/", "\"", ":", "*", "?", "<", ">", "|" };
            // The nine characters are those Windows does not allow in file names, and each one
            // becomes a space, so the length of the name does not change.
            foreach (string str in illegalChars)
            {
                name = name.Replace(str, " ");
            }
            return name;
        }

        /// <summary>
        /// Returns true after showing a message when the name is empty or already listed. The empty
        /// check comes first, so an empty name never reaches the duplicate search; OK only hides
        /// the message.
        /// </summary>
        private bool Check_NullOrDuplicateCategory(string CategName)
        {
            bool bFlag = false;
            
            if (string.IsNullOrEmpty(CategName))
            {
                bFlag = true;
                uc_ErrorControl.Visibility = Visibility.Visible;
                uc_ErrorControl.Open(Application.Current.Resources["str_EmptyCategory"].ToString());
                uc_ErrorControl.tblExample.Visibility = Visibility.Visible;
                uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;
                uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
                uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);
            }
            else if (CheckDuplicate(CategName))
            {
                bFlag = true;
                uc_ErrorControl.Visibility = Visibility.Visible;
                uc_ErrorControl.Open(Application.Current.Resources["str_DuplicateCategory"].ToString());
                uc_ErrorControl.tblExample.Visibility = Visibility.Visible;
                uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;
                uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
                uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);
            }
            return bFlag;
        }

        // ------------------------------------------------------------------------
        // Method : brdAddCategory_PreviewMouseLeftButtonUp
        // Description : The event handler for the add new category button           
        // ------------------------------------------------------------------------ 
        public void brdAddCategory_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // FadeIn makes the panel visible at once and raises its opacity over 0.3 seconds;
            // FadeOut lowers the opacity and collapses the panel at 0.3 seconds, so the hidden
            // panel stops taking touches.
            Storyboard fadeIn = FindResource("FadeIn") as Storyboard;
            if (fadeIn != null)
                fadeIn.Begin(grdNewcategory, true);

            Storyboard fadeOut = FindResource("FadeOut") as Storyboard;
            if (fadeOut != null)
                fadeOut.Begin(grdAddEdit, true);

            // Shows Cancel so the user can leave the Add panel without saving.
            brdCancel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The event handler for the Cancel button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void brdCancel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Enables the category list again, since Edit disables it, drops the name an Edit
            // held, so Populate lists that category again, and then returns the screen to the
            // Edit and Add buttons.
            lbxFoodCategories.IsEnabled = true;
            szOldCategoryName = string.Empty;
            Storyboard fadeIn1 = FindResource("FadeIn") as Storyboard;
            if (fadeIn1 != null)
                fadeIn1.Begin(grdAddEdit, true);

            Storyboard fadeOut1 = FindResource("FadeOut") as Storyboard;
            if (fadeOut1 != null)
                fadeOut1.Begin(grdCategoryName, true);
            brdCancel.Visibility = Visibility.Collapsed;

            Storyboard fadeOut = FindResource("FadeOut") as Storyboard;
            if (fadeOut != null)
                fadeOut.Begin(grdNewcategory, true);
        }

        /// <summary>
        /// Used by the "select a category" message; OK only hides the message.
        /// </summary>
        private void btnOkSelectCategory_Click(object sender, RoutedEventArgs e)
        {
            uc_ErrorControl.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Event handler for when the user chooses to edit a category
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void brdEditCategory_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            // Edit needs a selected category; without one, a message is shown and nothing else
            // happens.
            if (lbxFoodCategories.SelectedIndex < 0)
            {
                uc_ErrorControl.Visibility = Visibility.Visible;
                uc_ErrorControl.Open(Application.Current.Resources["str_SelectCategory"].ToString());
                uc_ErrorControl.tblExample.Visibility = Visibility.Collapsed;
                uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
                uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;
                uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOkSelectCategory_Click);
                uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOkSelectCategory_Click);

                return;
            }

            // disable the list so the user cannot click on it
            lbxFoodCategories.IsEnabled = false;

            // Captures the selected name, which Save later needs in order to find the stored
            // entry, the list item and the recipes to rename.
            txtCategoryName.Text = lbxFoodCategories.Items[lbxFoodCategories.SelectedIndex] as string;
            szOldCategoryName = txtCategoryName.Text.Trim();
            Storyboard fadeOut = FindResource("FadeOut") as Storyboard;
            if (fadeOut != null)
                fadeOut.Begin(grdAddEdit, true);

            Storyboard fadeIn = FindResource("FadeIn") as Storyboard;
            if (fadeIn != null)
                fadeIn.Begin(grdCategoryName, true);

            brdCancel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clears the picture list and resets its selection and scroll position, then loads the
        /// images on a background worker so the screen stays responsive.
        /// </summary>
        private void LoadGenericImages()
        {
            if (lbxCategoryPics != null)
            {
                lbxCategoryPics.Items.Clear();
            }

            lbxCategoryPics.SelectedIndex = -1;
            lbxCategoryPics.ScrollToTop();
            lbxCategoryPics.UpdateLayout();
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_ImagesDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_ImagesRunWorkerCompleted);
            worker.RunWorkerAsync();
        }

        private void worker_ImagesRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on a worker thread. It reads every .jpg in the Recipes\Images folder under the
        /// common application data folder, and any failure ends the scan while keeping the images
        /// already added.
        /// </summary>
        private void worker_ImagesDoWork(object sender, DoWorkEventArgs e)
        {
            string appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            string imagesFolderPath = Path.Combine(appDataFolder, @"TouchSmartData\Recipes\Images");

            //Set the Path of the Image Folder.
            try
            {
                //Get the files on the specific path.
                string[] files = Directory.GetFiles(imagesFolderPath, @"*.jpg");
                foreach (string theImage in files)
                {
                    // Each image is decoded at 200 by 200 pixels to keep memory low, and it is
                    // frozen so the UI thread may use an object that was built on this thread.
                    var newImage = new BitmapImage();
                    newImage.BeginInit();
                    newImage.DecodePixelWidth = 200;
                    newImage.DecodePixelHeight = 200;
                    // GetFiles returns full paths, so Path.Combine gives back the file path
                    // unchanged.
                    newImage.UriSource = new Uri(Path.Combine(imagesFolderPath, theImage));
                    newImage.EndInit();
                    newImage.Freeze();
                    // Invoke blocks until the UI thread has added the image, since the list can
                    // only be changed on that thread.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                        {
                            lbxCategoryPics.Items.Add(newImage);
                        }));
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The event handler for the Done button on Manage Category control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDoneCategory_Click(object sender, RoutedEventArgs e)
        {
            // An Edit left unsaved is dropped, as Cancel drops it.
            brdCancel_PreviewMouseLeftButtonUp(null, null);
            if (null != onCancel)
            {
                onCancel(this);
            }
        }


        /// <summary>
        /// The event handler for the Save button on Edit category section.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveEditCategory_Click(object sender, RoutedEventArgs e)
        {
            // The rename is cleaned in the same way as a new name before it is checked.
            if (!string.IsNullOrEmpty(txtCategoryName.Text))
            {
                txtCategoryName.Text = ReplaceIllegalChars(txtCategoryName.Text);
            }
            // Validation is skipped when the new name matches the old one apart from case, so the
            // category is not reported as a duplicate of itself; for example, "Soups" to "soups"
            // is accepted. An empty name still differs from the old one and is refused.
            if (!szOldCategoryName.ToLower().Equals(txtCategoryName.Text.Trim().ToLower()) && Check_NullOrDuplicateCategory(txtCategoryName.Text.Trim()))
            {
                return;
            }
            lbxFoodCategories.IsEnabled = true;
            _settings.Category = txtCategoryName.Text.Trim();

            string szNewImageName = string.Empty;

            // The selected picture's path is kept for splitting. Without a selection, the stored
            // picture is copied from the old entry instead, szNewImageName stays empty, and its
            // split gives one part, so the copied picture is kept.
            if (lbxCategoryPics.SelectedIndex >= 0)
            {
                szNewImageName = lbxCategoryPics.Items[lbxCategoryPics.SelectedIndex].ToString();
            }
            else
            {
                RecipeSettings recipeSettings = RecipeUpdateList.Deserialize(szOldCategoryName);
                _settings.CategoryImage = recipeSettings.CategoryImage;
            }

            string[] spl = Regex.Split(szNewImageName, "Images/");
            if (spl.Count() > 1)
            {
                _settings.CategoryImage = spl[1];
            }

            // The old entry is deleted before the new one is written, so the stored list does not
            // hold both names.
            RecipeUpdateList.DeleteList(szOldCategoryName);
            RecipeUpdateList.UpdateSerializer();
            RecipeUpdateList.Serialize(_settings);

            // Replaces the name in place, so the renamed category keeps its position in the list.
            int index = CategoryList.IndexOf(szOldCategoryName);
            CategoryList[index] = _settings.Category;
            // The recipes are rewritten in the background with the new name and picture, and the
            // static name is cleared afterwards so Populate no longer hides that category.
            UpdateRecipeCategory(szOldCategoryName, txtCategoryName.Text.Trim (), _settings.CategoryImage);
            szOldCategoryName = string.Empty;
            if (OnUpdateCategoryDelegate != null)
            {
                OnUpdateCategoryDelegate(txtCategoryName.Text.Trim(), true);
            }            
            txtCategoryName.Text = "";
            Storyboard fadeIn1 = FindResource("FadeIn") as Storyboard;
            if (fadeIn1 != null)
                fadeIn1.Begin(grdAddEdit, true);

            Storyboard fadeOut1 = FindResource("FadeOut") as Storyboard;
            if (fadeOut1 != null)
                fadeOut1.Begin(grdCategoryName, true);
            brdCancel.Visibility = Visibility.Collapsed;

            Storyboard fadeOut = FindResource("FadeOut") as Storyboard;
            if (fadeOut != null)
                fadeOut.Begin(grdNewcategory, true);
        }

        // ------------------------------------------------------------------------
        // Method : UpdateRecipeCategory
        // Description : Update Recipes to which this category has been associated.
        // ------------------------------------------------------------------------ 
        private void UpdateRecipeCategory(string szOldCategoryName, string szNewCategoryName, string UpdateCatPic)
        {
            // The worker is handed its own copy of the names, so a second rename saved before it
            // finishes can't change them.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_UpdateRcpCategoryDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_UpdateRcpCategoryRunWorkerCompleted);
            worker.RunWorkerAsync(new string[] { szOldCategoryName, szNewCategoryName, UpdateCatPic });
        }

        // ------------------------------------------------------------------------
        // Method : worker_UpdateRcpCategoryRunWorkerCompleted
        // Description : Update Recipes category work completed.
        // ------------------------------------------------------------------------ 
        private void worker_UpdateRcpCategoryRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
        // ------------------------------------------------------------------------
        // Method : worker_UpdateRcpCategoryDoWork
        // Description : Update Recipes category in background
        // ------------------------------------------------------------------------
        private void worker_UpdateRcpCategoryDoWork(object sender, DoWorkEventArgs e)
        {
            string szRcpOldCatName = ((string[])e.Argument)[0];
            string szRcpNewCatName = ((string[])e.Argument)[1];
            string szRcpNewImgName = ((string[])e.Argument)[2];
            // With either name empty there is nothing to match or write, so the worker stops at
            // once.
            if (string.IsNullOrEmpty(szRcpOldCatName) || string.IsNullOrEmpty(szRcpNewCatName))
                return;

            try
            {
                // Loads every recipe and saves each one whose category matches the old name
                // exactly, including case, under its title. An exception ends the loop, and
                // recipes already saved stay updated.
                List<RecipeData> listOfRecipeData = Recipe.DeserializeRecipeData();
                foreach (RecipeData item in listOfRecipeData)
                {
                    if (szRcpOldCatName.Equals(item.Category) )
                    {
                        item.Category = szRcpNewCatName;
                        item.CategoryPicture = szRcpNewImgName;
                        Recipe.SerializeRecipeData(item.RecipeTitle, item);
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        // ------------------------------------------------------------------------
        // Method : btnOk_Click
        // Description : The event handler for the OK button in notification message.           
        // ------------------------------------------------------------------------
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // hide the error message
            uc_ErrorControl.Visibility = Visibility.Collapsed;
        }
    }
}
