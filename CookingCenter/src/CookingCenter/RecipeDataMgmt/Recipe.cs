using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Generic;

namespace CookingCenter.RecipeDataMgmt
{
    /// <summary>
    /// Recipe class. Has all the recipe data, deserialize,  serialize
    /// methods.
    /// </summary>
    class Recipe
    {
        private static string CurrentRecipePath;

        #region Event Deligate for RecipeList

        public delegate void UpdateRcpListDelegate(string szCategoryName);
        public static event UpdateRcpListDelegate OnUpdateRcpListDelegate;

        #endregion Event Deligate for RecipeList
        #region Recipe List Management
        /// <summary>
        /// This method is used to delete the recipe from the list.
        /// This will delete the recipe from TouchSmartData
        /// </summary>
        /// <param name="RecipeName"></param>
        /// <param name="category"></param>
        public static void DeleteRecipe(string RecipeName, string category)
        {
            //Combine with the directory path.
            string szFilePath = System.IO.Path.Combine(GetFilePath().ToString(), RecipeName + ".rcp");

            try
            {
                //Delete the file only if it exists.
                if (File.Exists(szFilePath))
                {
                    //delete hand made rcp file
                    File.Delete(szFilePath);

                    //NOtifying the event OnUpdateRcpListDelegate to bing triggered from UserControl-> fire OnRecipeDelete Event from UserContolRecipe
                    if (OnUpdateRcpListDelegate != null)
                    {
                        OnUpdateRcpListDelegate(category);
                    }

                }

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// This method is used to serialize the recipe object and save the file in the Recipe.
        /// directory.
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="data"></param>
        public static void SerializeRecipeData(string FileName, RecipeData data)
        {
            string szFilePath = GetFilePath().ToString();
            //create a string builder. The max is set to 
            //provide some buffer space.
            StringBuilder sbFileNme = new StringBuilder(
                szFilePath + FileName + ".rcp",
                szFilePath.Length + FileName.Length + 100);

            try
            {
                using (Stream objStream = File.Create(sbFileNme.ToString()))
                {
                    BinaryFormatter objBinFor = new BinaryFormatter();
                    objBinFor.Serialize(objStream, data);
                }
            }
            catch (Exception)
            {
                // A failed write is the caller's to report: nothing was saved.
                throw;
            }
        }

        #endregion Recipe List Management

        #region Recipe Serialize Deserialize

        /// <summary>
        /// This method is used to deserialize the file name and
        /// to provide the recipe object.
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static RecipeData DeserializeRecipeData(string FileName)
        {
            RecipeData data = new RecipeData();

            string szPath = GetFilePath().ToString();

            //create a string builder. The max is set to provide some buffer space.
            StringBuilder sbFileNme = new StringBuilder(
                szPath + FileName + ".rcp",
                szPath.Length + FileName.Length + 100);

            using (Stream objStream = File.OpenRead(sbFileNme.ToString()))
            {
                try
                {
                    BinaryFormatter objBinFor = new BinaryFormatter();
                    objBinFor.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                    objBinFor.Binder = new RecipeDataBinder();
                    data = (RecipeData)(objBinFor.Deserialize(objStream));
                }
                catch (Exception)
                { }
            }
            return data;
        }

        public static List<RecipeData> DeserializeRecipeData()
        {
            RecipeData objNewData = new RecipeData();

            List<RecipeData> lstRecData = new List<RecipeData>();

            string[] szFileList = Directory.GetFiles(GetFilePath().ToString(), "*.rcp");
            foreach (string szFile in szFileList)
            {
                string szPath = System.IO.Path.Combine(GetFilePath().ToString(), szFile);

                Stream objStream = File.OpenRead(szPath);

                try
                {
                    if (File.Exists(szPath))
                    {
                        try
                        {
                            BinaryFormatter objBinFor = new BinaryFormatter();
                            objBinFor.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                            objBinFor.Binder = new RecipeDataBinder();
                            objNewData = (RecipeData)(objBinFor.Deserialize(objStream));
                            if (objNewData != null)
                                lstRecData.Add(objNewData);
                        }
                        catch (Exception)
                        { }
                    }
                }
                catch (Exception)
                { }
                finally
                {
                    objStream.Dispose();
                }
            } //for each file

            return lstRecData;
        }

        /// <summary>
        /// A recipe file holds one RecipeData, whose fields are strings, bytes and a flag; any other
        /// type named in a file is refused, so reading a file builds no other object.
        /// </summary>
        private sealed class RecipeDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(RecipeData).FullName)
                {
                    return typeof(RecipeData);
                }
                throw new SerializationException("Unexpected type in recipe file: " + typeName);
            }
        }

        #endregion Recipe Serialize Deserialize

        #region File Path

        /// <summary>
        /// This method is used to get the file path and also insures the directory path
        /// to be existing.
        /// </summary>
        /// <returns>The recipe directory under the common application data folder</returns>
        /// 
        public static StringBuilder GetFilePath()
        {
            //check to see if the file path has been set. as this is a static method and has to alwyas return the sane
            //strinf we wil have a satf=tic stoing which will have the first value.
            if (string.IsNullOrEmpty(CurrentRecipePath))
            {
                string szPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                string szFile = "";

                if (ProbePlatform.LangCountry.Equals("en-us"))
                {
                    szFile = System.IO.Path.Combine(szPath, @"TouchSmartData\Recipes\Recipes\");

                }
                else if (ProbePlatform.LangCountry.Equals("en-us") || ProbePlatform.LangCountry.Equals("pt-br") || ProbePlatform.LangCountry.Equals("zh-cn") || ProbePlatform.LangCountry.Equals("zh-hk") || ProbePlatform.LangCountry.Equals("zh-tw") || ProbePlatform.LangCountry.Equals("nb-no"))
                {
                    string szFolder = ProbePlatform.LangCountry.Replace('-', '_');
                    szFile = System.IO.Path.Combine(szPath, @"TouchSmartData\Recipes_" + szFolder + "\\Recipes\\");
                }
                else
                {
                    string[] szLangCountry = ProbePlatform.LangCountry.Split('-');
                    szFile = System.IO.Path.Combine(szPath, @"TouchSmartData\Recipes_" + szLangCountry[0] + "\\Recipes\\");
                }

                //Create the directory if it does not exist
                if (Directory.Exists(szFile).Equals(false))
                {
                    Directory.CreateDirectory(szFile);
                }

                CurrentRecipePath = szFile;
            }

            return new StringBuilder(CurrentRecipePath);
        }

        #endregion File Path
        
        #region Recipe Manipulation
        #region AddRecipe
        /// <summary>
        /// To add a new recipe to the given category.
        /// </summary>
        public void AddRecipe(RecipeData data)
        {
            string[] szChars = { "\\", "/", "\"", ":", "*", "?", "<", ">", "|" };

            //For making sure that there are no invalid charecters in the file name
            foreach (string sz in szChars)
            {
                data.RecipeTitle = data.RecipeTitle .Replace(sz, " ");
            }
            SerializeRecipeData(data.RecipeTitle, data);
        }

        #endregion
        #region EditRecipe
        public void EditRecipe(string title)
        {
            DeserializeRecipeData(title);
        }
        #endregion
        #endregion Recipe Manipulation
    }
}
