/*
 * Holds one recipe as plain strings in a serializable record, with an optional note kept both as
 * text and as ink bytes, plus a flag for whether the note is shown.
 */
using System;

namespace CookingCenter
{
   /// <summary>
   /// Serializable covers the private fields rather than the properties, so renaming or retyping a
   /// field changes the serialized form.
   /// </summary>
   [Serializable]
   public class RecipeData
   {
       #region Member Variables
       private string m_Ingredients;

       private string m_Directions;
       
       private string m_Serves;
       
       /// <summary>
       /// Times are free-form strings with their units in separate fields, and nothing here parses
       /// or checks them.
       /// </summary>
       private string m_PrepTime;
       
       private string m_CookTime;
       
       private string m_Category;
       
       private string m_RecipeTitle;
       
       private string m_CategoryPicture;

       private string m_CookTimeUnit;

       private string m_PrepTimeUnit;

       private string m_NoteText;
       
       /// <summary>
       /// Ink bytes in whatever format the caller wrote; the property hands out this same array,
       /// not a copy.
       /// </summary>
       private Byte[] m_NoteInk;

       /// <summary>
       /// False unless set, so a new record hides its note.
       /// </summary>
       private bool m_IsNoteViewable;

       #endregion


       #region Recipe Properties
       public string Ingredients
       {
           set { m_Ingredients = value; }
           get { return m_Ingredients; }
       }

       public string Directions
       {
           set { m_Directions = value; }
           get { return m_Directions; }
       }

       public string Serves
       {
           set { m_Serves = value; }
           get { return m_Serves; }
       }

       public string PrepTime
       {
           set { m_PrepTime = value; }
           get { return m_PrepTime; }
       }

       public string CookTime
       {
           set { m_CookTime = value; }
           get { return m_CookTime; }
       }

       public string CookTimeUnit
       {
           set { m_CookTimeUnit = value; }
           get { return m_CookTimeUnit; }
       }

       public string PrepTimeUnit
       {
           set { m_PrepTimeUnit = value; }
           get { return m_PrepTimeUnit; }
       }

       public string Category
       {
           set { m_Category = value; }
           get { return m_Category; }
       }

       public string RecipeTitle
       {
           set { m_RecipeTitle = value; }
           get { return m_RecipeTitle; }
       }

       public string CategoryPicture
       {
           set { m_CategoryPicture = value; }
           get { return m_CategoryPicture; }
       }

       public string NoteText
       {
           set { m_NoteText = value; }
           get { return m_NoteText; }
       }

       public Byte[] NoteInk
       {
           set { m_NoteInk = value; }
           get { return m_NoteInk; }
       }

       public bool IsNoteViewable
       {
           set { m_IsNoteViewable = value; }
           get { return m_IsNoteViewable; }
       }
       #endregion

   }

}
