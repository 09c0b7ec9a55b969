/*
 * Stores each recipe category as its own XML file, named after the category, inside one folder
 * under common application data. UpdateSerializer must run first: it picks the folder from
 * ProbePlatform.LangCountry and stores it in the static FolderPath that every other method reads.
 * Serialize writes one RecipeSettings, the two Deserialize overloads read either every file or one
 * file by name, and DeleteList removes one. All four methods swallow every exception, so a failure
 * shows only as a missing file, an empty list or a default object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;

namespace CookingCenter.RecipeDataMgmt
{
    /// <summary>
    /// XML shape of one category file: the root element is CategoryRoot, holding Category and
    /// CategoryImage through their public read/write properties.
    /// </summary>
    [Serializable()]
    [XmlRoot(ElementName = "CategoryRoot", IsNullable = false)]
    public class RecipeSettings : INotifyPropertyChanged 
    {
        /// <summary>
        /// recipe category
        /// </summary>
        private string m_Category;
        
        /// <summary>
        /// recipe category image
        /// </summary>
        private string m_CategoryImage;
                
        /// <summary>
        /// set and get recipe category name.
        /// </summary>
        public string Category
        {
            set
            {
                this.m_Category = value;
            }
            get
            {
                return this.m_Category;
            }
        }
        
        
        /// <summary>
        /// set and get recipe category image.
        /// </summary>
        public string CategoryImage
        {
            set
            {
                this.m_CategoryImage = value;
            }
            get
            {
                return this.m_CategoryImage;
            }
        }
        

        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public RecipeSettings()
        {
        }
		
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="setting">RecipeSettings</param>
        public RecipeSettings(RecipeSettings setting)
        {
            // Copies both values from the given instance; a null argument throws
            // NullReferenceException.
            this.Category = setting.m_Category;
            this.CategoryImage = setting.m_CategoryImage;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String property)
        {
            // Checking for subscribers first means that raising the event with none attached does
            // not throw NullReferenceException.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }

    public class RecipeUpdateList
    {
        /// <summary>
        /// Updates the serializer.
        /// </summary>
        public static void UpdateSerializer()
        {
            string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The culture match is exact and case-sensitive; en-us alone uses the unsuffixed
            // folder TouchSmartData\Recipes\Categories.
            if (ProbePlatform.LangCountry.Equals("en-us"))
            {
                FolderPath = Path.Combine(appDataPath, @"TouchSmartData\Recipes\Categories");
            }
            else if (ProbePlatform.LangCountry.Equals("pt-br") ||
                     ProbePlatform.LangCountry.Equals("zh-cn") ||
                     ProbePlatform.LangCountry.Equals("zh-hk") ||
                     ProbePlatform.LangCountry.Equals("zh-tw") ||
                     ProbePlatform.LangCountry.Equals("nb-no"))
            {
                // These five locales keep the region, with the dash turned into an underscore:
                // pt-br gives TouchSmartData\Recipes_pt_br\Categories.
                string locale = ProbePlatform.LangCountry.Replace('-', '_');
                FolderPath = Path.Combine(appDataPath, @"TouchSmartData\Recipes_" + locale + @"\Categories");
            }
            else
            {
                // Any other locale keeps only the part before the first dash, so de-de gives
                // Recipes_de; a value with no dash is used whole.
                string[] localeArray = ProbePlatform.LangCountry.Split('-');
                FolderPath = Path.Combine(appDataPath, @"TouchSmartData\Recipes_" + localeArray[0] + @"\Categories");
            }
        }

        /// <summary>
        /// folder path
        /// </summary>
        private static string FolderPath;

        /// <summary>
        /// file path
        /// </summary>
        private static string FilePath;

        /// <summary>
        /// xml serializer instance
        /// </summary>
        private static XmlSerializer Serializer;

        /// <summary>
        /// Serializes the specified list.
        /// </summary>
        /// <param name="settings">The Recipe settings</param>
        public static void Serialize(RecipeSettings settings)
        {
            try
            {
                // Category names the file, so saving a second setting with the same Category
                // overwrites the first; FolderPath must already have been set by UpdateSerializer.
                FilePath = Path.Combine(FolderPath, settings.Category + ".xml");
                // The folder is created on the first save, together with any missing parent
                // folders.
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }
                SeralizeUtility.SerializeObjectToXmlFile<RecipeSettings>(FilePath, settings);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deserializes this instance.
        /// </summary>
        public static List<RecipeSettings> Deserialize()
        {
            List<RecipeSettings> recipeList = new List<RecipeSettings>();
            try
            {
                // Lists only .xml files directly in the folder; a missing folder or an unset
                // FolderPath throws here and the empty list is returned.
                string[] files = Directory.GetFiles(FolderPath, @"*.xml");
                foreach (string file in files)
                {
                    // Directory.GetFiles already returns full paths, so Path.Combine returns file
                    // unchanged.
                    FilePath = Path.Combine(FolderPath, file);
                    RecipeSettings recipe = SeralizeUtility.CreateObjectFromXmlFile<RecipeSettings>(FilePath);
                    // A null result is skipped and reading continues, but an exception ends the
                    // loop and the files read so far are returned.
                    if (null != recipe)
                    {
                        recipeList.Add(recipe);
                    }
                }
            }
            catch
            {
            }
            return recipeList;
        }

        public static RecipeSettings Deserialize(string CategoryName)
        {
            // Starts with an empty instance, so callers always get a non-null object even when the
            // file is missing or unreadable.
            RecipeSettings recipeSettings = new RecipeSettings();
            try
            {
                FilePath = Path.Combine(FolderPath, CategoryName + ".xml");
                RecipeSettings recipe = SeralizeUtility.CreateObjectFromXmlFile<RecipeSettings>(FilePath);
                if (null != recipe)
                {
                    recipeSettings = recipe;
                }
            }
            catch
            {
            }
            return (recipeSettings);
        }

        /// <summary>
        /// Deletes the list.
        /// </summary>
        public static void DeleteList(string file)
        {
            try
            {
                // Takes a category name without its extension; if the file does not exist, nothing
                // happens.
                FilePath = Path.Combine(FolderPath, file + ".xml");
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
            catch
            {
            }
        }
    }
}
