/*
 * Lets a user attach typed text and ink strokes to a recipe whose title arrives through a static
 * layout event, then view, hide, edit, save or clear them. The title event must come before the
 * view event, because the later handlers deserialize recipe data by the stored title. The view
 * event loads the strokes into the canvas and the text into the templated text box, then slides
 * the notes grid in or out according to the recipe's viewable flag. The mode radio buttons decide
 * whether the canvas or the list sits on top. Save serializes both parts back through a new
 * Recipe, and clear asks for confirmation and then saves empty content.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using CookingCenter.RecipeDataMgmt;
using MainLayoutControls=CookingCenter.MainLayoutControls;

namespace CookingCenter.ManageRecipeControls
{
    public partial class RecipeNote : UserControl
    {
        /// <summary>
        /// Title of the recipe whose note is shown; it stays empty until the layout raises its
        /// title event, and save returns early while it is empty.
        /// </summary>
        private string NoteRecipeTitle = string.Empty;
        public RecipeNote()
        {
            InitializeComponent();
            // Subscriptions are made on Loaded and dropped on Unloaded, so the static layout
            // events, which hold a reference to this instance, stop reaching it once it leaves the
            // tree.
            this.Loaded += RecipeNote_Loaded;
            this.Unloaded += RecipeNote_Unloaded;
        }

        private void RecipeNote_Loaded(object sender, RoutedEventArgs e)
        {
            chbNotes.Checked += new RoutedEventHandler(chbNotes_Checked);
            chbNotes.Unchecked += new RoutedEventHandler(chbNotes_Unchecked);
            // The mode, save and clear handlers are attached only when a press inside the panel
            // reveals the save and clear buttons.
            this.PreviewMouseDown += RecipeNote_PreviewMouseDown;
            MainLayoutControls.LargeLayout.OnRcpTitleForNotesDelegate += LargeLayout_OnRcpTitleForNotesDelegate;
            MainLayoutControls.LargeLayout.OnViewNoteDelegate += LargeLayout_OnViewNoteDelegate;
        }

        private void RecipeNote_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SaveCancelBtns.Visibility = System.Windows.Visibility.Visible;
            // Every press attaches them, so each is first taken off and then runs once.
            rbtnText.Checked -= new RoutedEventHandler(rbtnText_Checked);
            rdbHpMarkerPen.Checked -= new RoutedEventHandler(rdbHpMarkerPen_Checked);
            rbtnEraser.Checked -= new RoutedEventHandler(rbtnEraser_Checked);
            btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            btnClear.Click -= new RoutedEventHandler(btnClear_Click);
            rbtnText.Checked += new RoutedEventHandler(rbtnText_Checked);
            rdbHpMarkerPen.Checked += new RoutedEventHandler(rdbHpMarkerPen_Checked);
            rbtnEraser.Checked += new RoutedEventHandler(rbtnEraser_Checked);
            btnSave.Click += new RoutedEventHandler(btnSave_Click);
            btnClear.Click += new RoutedEventHandler(btnClear_Click);
        }

        private void RecipeNote_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing a freshly created delegate works because delegates compare equal when their
            // target and method match.
            chbNotes.Checked -= new RoutedEventHandler(chbNotes_Checked);
            chbNotes.Unchecked -= new RoutedEventHandler(chbNotes_Unchecked);
            this.PreviewMouseDown -= RecipeNote_PreviewMouseDown;
            MainLayoutControls.LargeLayout.OnRcpTitleForNotesDelegate -= LargeLayout_OnRcpTitleForNotesDelegate;
            MainLayoutControls.LargeLayout.OnViewNoteDelegate -= LargeLayout_OnViewNoteDelegate;
            rbtnText.Checked -= new RoutedEventHandler(rbtnText_Checked);
            rdbHpMarkerPen.Checked -= new RoutedEventHandler(rdbHpMarkerPen_Checked);
            rbtnEraser.Checked -= new RoutedEventHandler(rbtnEraser_Checked);
            btnSave.Click -= new RoutedEventHandler(btnSave_Click);
            btnClear.Click -= new RoutedEventHandler(btnClear_Click);
        }

        //================================================================================================
        //================================== HIDE AND SHOW NOTES AREA STARTS HERE ========================
        private void chbNotes_Unchecked(object sender, RoutedEventArgs e)
        {
            // A clone of the resource is begun rather than the resource itself; SlideOut animates
            // the grid's translate X to 400 over 0.3 seconds, moving it to the right.
            var board = ((Storyboard)FindResource("SlideOut")).Clone();
            board.Begin(grdNotesHolder, true);
            StoreNoteViewable(false);
        }
        private void chbNotes_Checked(object sender, RoutedEventArgs e)
        {
            // SlideIn runs only when the notes grid exists and is visible, and it returns the
            // translate X to 0.
            if ((grdNotesHolder != null) && (grdNotesHolder.Visibility == System.Windows.Visibility.Visible))
            {
                var board = ((Storyboard)FindResource("SlideIn")).Clone();
                board.Begin(grdNotesHolder, true);
                StoreNoteViewable(true);
            }
        }

        /// <summary>
        /// Remembers whether the recipe's note shows, stored the way save stores the note.
        /// </summary>
        private void StoreNoteViewable(bool isViewable)
        {
            if (NoteRecipeTitle.Equals(string.Empty))
            {
                return;
            }
            try
            {
                RecipeData rcpData = Recipe.DeserializeRecipeData(NoteRecipeTitle);
                rcpData.IsNoteViewable = isViewable;
                new Recipe().AddRecipe(rcpData);
            }
            catch (Exception)
            {
            }
        }
        //================================== HIDE AND SHOW NOTES AREA ENDS HERE ==========================
        //================================================================================================

        //================================================================================================
        //============================= NOTES MORPHING BETWEEN TEXT AND PEN STARTS HERE ==================
        private void rbtnEraser_Checked(object sender, RoutedEventArgs e)
        {
            // Z 100 for the canvas and 0 for the list put the ink above the text box, so touches
            // reach the canvas; EraseByStroke removes a whole stroke on contact.
            Panel.SetZIndex(inkCanvas, 100);
            Panel.SetZIndex(lbxNotes, 0);
            inkCanvas.EditingMode = InkCanvasEditingMode.EraseByStroke;
            grdNotesHolder.UpdateLayout();
        }
        private void rdbHpMarkerPen_Checked(object sender, RoutedEventArgs e)
        {
            Panel.SetZIndex(inkCanvas, 100);
            Panel.SetZIndex(lbxNotes, 0);
            // Same stacking as the eraser, but touches now add strokes.
            inkCanvas.EditingMode = InkCanvasEditingMode.Ink;
            grdNotesHolder.UpdateLayout();
        }
        private void rbtnText_Checked(object sender, RoutedEventArgs e)
        {
            // Text mode lifts the list above the canvas; the text box lives inside the list item's
            // template, so it is looked up by name in that template before it is focused.
            Panel.SetZIndex(lbxNotes, 100);
            TextBox txtCtrNoteText = (TextBox)lstItemNotes.Template.FindName("CtrNoteText", lstItemNotes);
            txtCtrNoteText.Focus();
            Panel.SetZIndex(inkCanvas, 0);
            grdNotesHolder.UpdateLayout();
        }
        //================================== NOTES MORPHING BETWEEN TEXT AND PEN ENDS HERE ==========================
        //================================================================================================

        //================================================================================================
        //============================= VIEWING NOTE STARTS HERE =========================================

        private void LargeLayout_OnRcpTitleForNotesDelegate(string RecipeTitle)
        {
            // This must arrive before a view event, because the view, hide and save paths all
            // deserialize recipe data by this title.
            NoteRecipeTitle = RecipeTitle;       
        }
  
        private void LargeLayout_OnViewNoteDelegate(byte[] ink, string text)
        {
            // Text and strokes are reset first, so a note without ink does not keep the strokes of
            // the note shown before it.
            TextBox txtCtrNoteText = (TextBox)lstItemNotes.Template.FindName("CtrNoteText", lstItemNotes);
            txtCtrNoteText.Text = string.Empty;
            inkCanvas.Strokes = new StrokeCollection();
            if (ink != null)
            {
                // The bytes are read in the stroke format that save writes; a null array leaves
                // the empty collection in place.
                var ms = new System.IO.MemoryStream(ink);
                inkCanvas.Strokes = new StrokeCollection(ms);
            }
            txtCtrNoteText.Text = text;
            RecipeData rcpData = Recipe.DeserializeRecipeData(NoteRecipeTitle);
            // The handler is called directly as well as setting IsChecked, because assigning the
            // value the box already has raises no Checked or Unchecked event; for example, when
            // the box is already checked, only the direct call starts SlideIn.
            if(rcpData.IsNoteViewable)
            {
                chbNotes_Checked(null, null);
                chbNotes.IsChecked = true;

            }
            else
            {
                chbNotes_Unchecked(null, null);
                chbNotes.IsChecked = false;
            }

        }
       //================================================================================================
        //=============================NOTES SAVE AND CLEAR ======================

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // With no title there is no recipe to write to, so nothing is saved and the buttons
            // stay visible.
            if(NoteRecipeTitle.Equals(string.Empty))
            {
                return;
            }
            // The buttons are hidden before the attempt and shown again when saving throws, so
            // they stay hidden only once the note is saved.
            SaveCancelBtns.Visibility = System.Windows.Visibility.Hidden;
            try
            {
                RecipeData rcpData = Recipe.DeserializeRecipeData(NoteRecipeTitle);
                TextBox txtCtrNoteText = (TextBox)lstItemNotes.Template.FindName("CtrNoteText", lstItemNotes);
                rcpData.NoteText = txtCtrNoteText.Text;

                // The strokes are written to memory in the stroke format, and the bytes written
                // become the stored note ink that the view event later reads back.
                var ms = new System.IO.MemoryStream();
                inkCanvas.Strokes.Save(ms);
                rcpData.NoteInk = ms.ToArray();

                new Recipe().AddRecipe(rcpData);
            }
            catch (Exception)
            {
                SaveCancelBtns.Visibility = System.Windows.Visibility.Visible;
            }
        }
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // The editor is hidden and the confirmation is shown with both Ok and No; the answer
            // comes back through the two click handlers attached below.
            grdMainHolder.Visibility = System.Windows.Visibility.Hidden;
            uc_ErrorControl.Visibility = System.Windows.Visibility.Visible;
            uc_ErrorControl.btnOk.Visibility = System.Windows.Visibility.Visible;
            uc_ErrorControl.btnNo.Visibility = System.Windows.Visibility.Visible;
            uc_ErrorControl.Open(Application.Current.Resources["str_ConfirmNoteDel"].ToString());
            uc_ErrorControl.btnOk.Click -= new RoutedEventHandler(btnOkDelNote_Click);
            uc_ErrorControl.btnNo.Click -= new RoutedEventHandler(btnNoDelNote_Click);
            uc_ErrorControl.btnOk.Click += new RoutedEventHandler(btnOkDelNote_Click);
            uc_ErrorControl.btnNo.Click += new RoutedEventHandler(btnNoDelNote_Click);
        }
        private void btnOkDelNote_Click(object sender, RoutedEventArgs e)
        {
            uc_ErrorControl.Visibility = System.Windows.Visibility.Hidden;
            grdMainHolder.Visibility = System.Windows.Visibility.Visible;
            TextBox txtCtrNoteText = (TextBox)lstItemNotes.Template.FindName("CtrNoteText", lstItemNotes);
            // Clearing both parts and then calling save writes an empty note, so the recipe stores
            // empty text and an empty stroke set instead of the old content; save still returns
            // early if no title was set.
            txtCtrNoteText.Text = string.Empty;
            inkCanvas.Strokes.Clear();
            btnSave_Click(null, null);            
        }
        private void btnNoDelNote_Click(object sender, RoutedEventArgs e)
        {
            // Declining only swaps the views back and leaves the note unchanged.
            uc_ErrorControl.Visibility = System.Windows.Visibility.Hidden;
            grdMainHolder.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
