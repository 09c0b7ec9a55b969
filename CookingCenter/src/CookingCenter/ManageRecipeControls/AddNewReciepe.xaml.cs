/*
 * The form that adds a recipe or edits the shown one. The large layout opens it through its
 * static add-or-edit event, or hands it a recipe imported from a web page. Save writes the recipe
 * through Recipe, removes the old file when an edit renamed it, tells the layout which category
 * lists changed and asks it to show the saved recipe. Ingredients and directions are stored one
 * entry a line, separated by "\n"; times are whole numbers with a unit of minutes, hours or
 * seconds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CookingCenter.MainLayoutControls;
using CookingCenter.RecipeDataMgmt;

namespace CookingCenter.ManageRecipeControls
{
    /// <summary>
    /// Interaction logic for AddNewReciepe.xaml
    /// </summary>
    public partial class AddNewReciepe : UserControl
    {
        public delegate void cancel(UIElement Source);
        public event cancel onCancel;

        public delegate void BrowseToShowRcpDelegate(string RecipeTitle);
        public static event BrowseToShowRcpDelegate OnBrowseToShowRcpDelegate;

        public delegate void UpdateRcpListAfterAddNewRcpDelegate(string CategoryName);
        public static event UpdateRcpListAfterAddNewRcpDelegate OnUpdateRcpListAfterAddNewRcpDelegate;

        public delegate void ShowBrowserDelegate();
        public static event ShowBrowserDelegate OnShowBrowserDelegate;

        /// <summary>
        /// The record being edited, kept so that fields the form doesn't show (the note) survive
        /// a save; null while adding. Its title and category as loaded tell a rename apart.
        /// </summary>
        private RecipeData _editedRecipe;
        private string _oldTitle = string.Empty;
        private string _oldCategory = string.Empty;

        public AddNewReciepe()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(AddNewReciepe_Loaded);
            this.Unloaded += new RoutedEventHandler(AddNewReciepe_Unloaded);
        }

        private void AddNewReciepe_Loaded(object sender, RoutedEventArgs e)
        {
            LargeLayout.OnAddOrEditDelegate += new LargeLayout.AddOrEditDelegate(LargeLayout_OnAddOrEditDelegate);
            btnSave.Click += new RoutedEventHandler(btnSave_Click);
            btnCancel.Click += new RoutedEventHandler(btnCancel_Click);
            btnFromWeb.Click += new RoutedEventHandler(btnFromWeb_Click);
            txtServes.PreviewTextInput += new TextCompositionEventHandler(WholeNumber_PreviewTextInput);
            txtPrepTime.PreviewTextInput += new TextCompositionEventHandler(WholeNumber_PreviewTextInput);
            txtCookTime.PreviewTextInput += new TextCompositionEventHandler(WholeNumber_PreviewTextInput);
        }

        private void AddNewReciepe_Unloaded(object sender, RoutedEventArgs e)
        {
            LargeLayout.OnAddOrEditDelegate -= new LargeLayout.AddOrEditDelegate(LargeLayout_OnAddOrEditDelegate);
            btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            btnCancel.Click -= new RoutedEventHandler(btnCancel_Click);
            btnFromWeb.Click -= new RoutedEventHandler(btnFromWeb_Click);
            txtServes.PreviewTextInput -= new TextCompositionEventHandler(WholeNumber_PreviewTextInput);
            txtPrepTime.PreviewTextInput -= new TextCompositionEventHandler(WholeNumber_PreviewTextInput);
            txtCookTime.PreviewTextInput -= new TextCompositionEventHandler(WholeNumber_PreviewTextInput);
        }

        /// <summary>
        /// Edit fills the form from the stored recipe; add empties it.
        /// </summary>
        private void LargeLayout_OnAddOrEditDelegate(bool IsEdit, string recipeTitle)
        {
            ClearForm();
            if (!IsEdit)
            {
                return;
            }

            _editedRecipe = Recipe.DeserializeRecipeData(recipeTitle);
            _oldTitle = _editedRecipe.RecipeTitle ?? recipeTitle;
            _oldCategory = _editedRecipe.Category ?? string.Empty;

            txtTitle.Text = _oldTitle;
            cmbCategory.SelectedItem = _editedRecipe.Category;
            txtServes.Text = _editedRecipe.Serves;
            txtPrepTime.Text = _editedRecipe.PrepTime;
            SelectUnit(cmbPrepTimeUnit, _editedRecipe.PrepTimeUnit);
            txtCookTime.Text = _editedRecipe.CookTime;
            SelectUnit(cmbCookTimeUnit, _editedRecipe.CookTimeUnit);
            txtIngredients.Text = ToLines(_editedRecipe.Ingredients);
            txtDirections.Text = ToLines(_editedRecipe.Directions);
        }

        /// <summary>
        /// Opens the form in add mode with what the browser took from a web page.
        /// </summary>
        public void PopulateExtractedRecipe(string Ingredients, string Directions, string Title)
        {
            ClearForm();
            txtTitle.Text = Title;
            txtIngredients.Text = Ingredients;
            txtDirections.Text = Directions;
        }

        /// <summary>
        /// Empties every field, reloads the stored categories and the time units, and leaves edit
        /// mode.
        /// </summary>
        private void ClearForm()
        {
            _editedRecipe = null;
            _oldTitle = string.Empty;
            _oldCategory = string.Empty;

            RecipeUpdateList.UpdateSerializer();
            cmbCategory.ItemsSource = RecipeUpdateList.Deserialize().Select(s => s.Category).ToList();
            cmbCategory.SelectedIndex = -1;

            string[] units = new string[] { Resource("str_Minutes"), Resource("str_Hours"), Resource("str_Seconds") };
            cmbPrepTimeUnit.ItemsSource = units;
            cmbCookTimeUnit.ItemsSource = units;
            cmbPrepTimeUnit.SelectedIndex = 0;
            cmbCookTimeUnit.SelectedIndex = 0;

            txtTitle.Text = string.Empty;
            txtServes.Text = string.Empty;
            txtPrepTime.Text = string.Empty;
            txtCookTime.Text = string.Empty;
            txtIngredients.Text = string.Empty;
            txtDirections.Text = string.Empty;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtTitle.Text.Trim()))
            {
                ShowMessage("str_EnterTitle");
                return;
            }
            if (cmbCategory.SelectedItem == null)
            {
                ShowMessage("str_SelectCategory");
                return;
            }

            string category = cmbCategory.SelectedItem.ToString();
            RecipeData data = _editedRecipe ?? new RecipeData();
            data.RecipeTitle = txtTitle.Text.Trim();
            data.Category = category;
            data.CategoryPicture = RecipeUpdateList.Deserialize(category).CategoryImage;
            data.Serves = txtServes.Text.Trim();
            data.PrepTime = txtPrepTime.Text.Trim();
            data.PrepTimeUnit = cmbPrepTimeUnit.SelectedItem as string;
            data.CookTime = txtCookTime.Text.Trim();
            data.CookTimeUnit = cmbCookTimeUnit.SelectedItem as string;
            data.Ingredients = FromLines(txtIngredients.Text);
            data.Directions = FromLines(txtDirections.Text);

            // AddRecipe cleans the title in place, so the stored name is read back from data. A
            // recipe that could not be written is reported, and a renamed one keeps its old file.
            try
            {
                new Recipe().AddRecipe(data);
            }
            catch (Exception)
            {
                ShowMessage("str_ErrSaveRecipe");
                return;
            }

            // A renamed recipe leaves its old file behind; a change of case alone names the same
            // file on Windows, which must not be deleted. DeleteRecipe reports the category whose
            // list it changed; that one is not reported again below.
            string reported = null;
            if (_editedRecipe != null && !string.Equals(_oldTitle, data.RecipeTitle, StringComparison.OrdinalIgnoreCase))
            {
                Recipe.UpdateRcpListDelegate noteReported = name => reported = name;
                Recipe.OnUpdateRcpListDelegate += noteReported;
                Recipe.DeleteRecipe(_oldTitle, _oldCategory);
                Recipe.OnUpdateRcpListDelegate -= noteReported;
            }

            if (OnUpdateRcpListAfterAddNewRcpDelegate != null)
            {
                if (!category.Equals(reported))
                    OnUpdateRcpListAfterAddNewRcpDelegate(category);
                if (_editedRecipe != null && !_oldCategory.Equals(category) && !_oldCategory.Equals(reported))
                {
                    OnUpdateRcpListAfterAddNewRcpDelegate(_oldCategory);
                }
            }

            string savedTitle = data.RecipeTitle;
            ClearForm();
            if (OnBrowseToShowRcpDelegate != null)
            {
                OnBrowseToShowRcpDelegate(savedTitle);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (onCancel != null)
            {
                onCancel(this);
            }
        }

        private void btnFromWeb_Click(object sender, RoutedEventArgs e)
        {
            if (OnShowBrowserDelegate != null)
            {
                OnShowBrowserDelegate();
            }
        }

        /// <summary>
        /// Times and servings take digits only.
        /// </summary>
        private void WholeNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(char.IsDigit);
        }

        private void ShowMessage(string resourceKey)
        {
            uc_ErrorControl.Visibility = Visibility.Visible;
            uc_ErrorControl.Open(Resource(resourceKey));
            uc_ErrorControl.tblExample.Visibility = Visibility.Collapsed;
            uc_ErrorControl.btnOk.Visibility = Visibility.Visible;
            uc_ErrorControl.btnNo.Visibility = Visibility.Collapsed;
            uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
            uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOk_Click);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            uc_ErrorControl.Visibility = Visibility.Collapsed;
            uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOk_Click);
        }

        private static string Resource(string key)
        {
            return Application.Current.Resources[key].ToString();
        }

        private static void SelectUnit(ComboBox unitBox, string unit)
        {
            if (!string.IsNullOrEmpty(unit))
            {
                unitBox.SelectedItem = unit;
            }
        }

        /// <summary>
        /// Stored entries, one a line, as the text box shows them.
        /// </summary>
        private static string ToLines(string stored)
        {
            return (stored ?? string.Empty).Replace("\n", Environment.NewLine);
        }

        /// <summary>
        /// The text box's lines, without empty ones, joined by "\n" as they are stored.
        /// </summary>
        private static string FromLines(string text)
        {
            return string.Join("\n", text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Trim()).Where(line => line.Length > 0));
        }
    }
}
