/*
 * Stores favorite links as one XML file each, in a language-specific folder under the common
 * application data folder. UpdateSerializer must run first, because it sets the static FolderPath
 * that every other method joins file names to; before that, FolderPath is null. Serialize writes a
 * favorite as its name plus .xml, and Deserialize reads all files back. DeserializeFavoritesData
 * reads one file by name, and DeleteList removes one and raises OnUpdateFavListDelegate so
 * listeners can refresh. FilePath is shared scratch state that each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;

namespace CookingCenter.RecipeDataMgmt
{
    /// <summary>
    /// Class contains the functionalities to 
    /// serialize and deserialize the favorite xml files
    /// </summary>
    public class FavoriteUpdateList
    {
        public delegate void UpdateFavListDelegate();

        private static string FolderPath;
        private static string FilePath;
        private static XmlSerializer Serializer = null;

        private static UpdateFavListDelegate updateFavouriteList;

        public static event UpdateFavListDelegate OnUpdateFavListDelegate
        {
            // Lock-free add and remove: each retries CompareExchange until no other thread has
            // changed the delegate between the read and the swap.
            add
            {
                UpdateFavListDelegate handler = updateFavouriteList;

                UpdateFavListDelegate oldHandler;
                do
                {
                    oldHandler = handler;
                    UpdateFavListDelegate newHandler = (UpdateFavListDelegate)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref updateFavouriteList, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }

            remove
            {
                UpdateFavListDelegate handler = updateFavouriteList;

                UpdateFavListDelegate oldHandler;
                do
                {
                    oldHandler = handler;
                    UpdateFavListDelegate newHandler = (UpdateFavListDelegate)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref updateFavouriteList, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
        }

        /// <summary>
        /// Update the serializer path based on user folder path.
        /// </summary>
        public static void UpdateSerializer()
        {
            string userFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // The folder name depends on ProbePlatform.LangCountry, compared exactly and
            // case-sensitively. en-us uses Recipes, and the five listed codes keep the full code
            // with an underscore (zh-tw gives Recipes_zh_tw). Any other code keeps only its
            // language part (fr-fr gives Recipes_fr).
            if (ProbePlatform.LangCountry.Equals("en-us"))
            {
                FolderPath = Path.Combine(userFolder, "TouchSmartData\\Recipes\\Favorites");
            }
            else if (ProbePlatform.LangCountry.Equals("pt-br") || //Brazilian Portuguese
                     ProbePlatform.LangCountry.Equals("zh-cn") || //China Chinese - zh-CN mapped to zh_cn
                     ProbePlatform.LangCountry.Equals("zh-hk") || //Hong Kong Chinese - zh-HK mapped to zh_hk
                     ProbePlatform.LangCountry.Equals("zh-tw") || //Taiwan Chinese - zh-TW mapped to zh_tw
                     ProbePlatform.LangCountry.Equals("nb-no"))   //Norweigen - nb-NO mapped to nb_no
            {
                string locale = ProbePlatform.LangCountry.Replace('-', '_');
                FolderPath = Path.Combine(userFolder, "TouchSmartData\\Recipes_" + locale + "\\Favorites");
            }
            else
            {
                string[] localeArray = ProbePlatform.LangCountry.Split('-');
                FolderPath = Path.Combine(userFolder, "TouchSmartData\\Recipes_" + localeArray[0] + "\\Favorites");
            }
        }

        /// <summary>
        /// serialize the favorites settings to xml file
        /// </summary>
        public static void Serialize(FavoritesSettings settings)
        {
            try
            {
                // The favorite's name becomes the file name, so a second favorite with the same
                // name overwrites the first.
                FilePath = Path.Combine(FolderPath, settings.FavoriteName + ".xml");

                // The folder is created on first save. Errors are traced and swallowed, and the
                // caller is not told.
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }

                SeralizeUtility.SerializeObjectToXmlFile<FavoritesSettings>(FilePath, settings);
            }
            catch (Exception we)
            {
                Trace.WriteLine("Fav Serialize Exception: " + we.ToString());
                Trace.WriteLine("***SER Stack trace: " + we.StackTrace);
            }
        }

        /// <summary>
        /// DeSerialize the xml files in the specified path.
        /// </summary>
        public static List<FavoritesSettings> Deserialize()
        {
            List<FavoritesSettings> Settings = new List<FavoritesSettings>();
            try
            {
                // A missing folder makes GetFiles throw, which is caught, so the result is an
                // empty list.
                string[] xmlFiles = Directory.GetFiles(FolderPath, "*.xml");

                foreach (string file in xmlFiles)
                {
                    // GetFiles returns full paths, and Path.Combine returns its second argument
                    // unchanged when that argument is rooted, so FilePath equals file.
                    FilePath = Path.Combine(FolderPath, file);
                    FavoritesSettings setting = SeralizeUtility.CreateObjectFromXmlFile<FavoritesSettings>(FilePath);

                    // Files that are empty or fail to parse come back null and are skipped.
                    if (setting != null)
                    {
                        Settings.Add(setting);
                    }
                }
            }

            catch (Exception we)
            {
                Trace.WriteLine("Fav DeSerialize Exception: " + we.ToString());
                Trace.WriteLine("***DES Stack trace: " + we.StackTrace);
            }
            return Settings;
        }

        /// <summary>
        /// DeSerialize the favorite xml file with the given name.
        /// </summary>
        public static FavoritesSettings DeserializeFavoritesData(string FileName)
        {
            // Never returns null: a missing or unreadable file yields a new, empty
            // FavoritesSettings.
            FavoritesSettings setting = new FavoritesSettings();

            FilePath = Path.Combine(FolderPath, FileName + ".xml");
            FavoritesSettings settings = SeralizeUtility.CreateObjectFromXmlFile<FavoritesSettings>(FilePath);

            if (settings != null)
            {
                return settings;
            }

            return setting;
        }

        /// <summary>
        /// Delete the xml file
        /// </summary>
        public static bool DeleteList(string file)
        {
            try
            {
                FilePath = Path.Combine(FolderPath, file + ".xml");

                // Returns true only when the file existed and was deleted. A missing file or any
                // exception, including one thrown by a listener, gives false.
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                    if (updateFavouriteList != null)
                    {
                        // Listeners are told only after the file is gone, so a refresh reads the
                        // list without it.
                        updateFavouriteList();
                    }
                    return true;
                }
            }
            catch { }
            return false;
        }
    }
}
