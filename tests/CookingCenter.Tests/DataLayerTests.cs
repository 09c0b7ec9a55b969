/*
 * Exercises the recipe data layer against the machine-wide data folder: category records, recipe
 * files, favourites, the XML helper, culture-chosen folders and culture reading. The tests share
 * static state and real files, so they run one at a time. Each test removes what it wrote in a
 * finally block. Each test starts with the culture reset to en-us and both serializers rebuilt.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CookingCenter;
using CookingCenter.RecipeDataMgmt;
using ixvevo.SmartCenter.Lib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CookingCenter.Tests
{
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// The tests expect a TouchSmartData folder to appear under this path.
        /// </summary>
        private static readonly string DataRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        /// <summary>
        /// A theory below switches the culture. Rebuilding both serializers here points them back
        /// at the en-us folders before every test.
        /// </summary>
        public DataLayerTests()
        {
            ProbePlatform.LangCountry = "en-us";
            RecipeUpdateList.UpdateSerializer();
            FavoriteUpdateList.UpdateSerializer();
        }

        public void Dispose()
        {
            ProbePlatform.LangCountry = "en-us";
        }

        [Fact]
        public void CategoryIsSavedReadBackAndDeleted()
        {
            // Names "TestSoups" and others start with Test, so they are unlikely to clash with
            // real user data.
            RecipeUpdateList.Serialize(new RecipeSettings { Category = "TestSoups", CategoryImage = "soup.jpg" });
            try
            {
                Assert.Equal("soup.jpg", RecipeUpdateList.Deserialize("TestSoups").CategoryImage);
                Assert.Contains(RecipeUpdateList.Deserialize(), s => s.Category == "TestSoups");
            }
            finally
            {
                RecipeUpdateList.DeleteList("TestSoups");
            }
            Assert.DoesNotContain(RecipeUpdateList.Deserialize(), s => s.Category == "TestSoups");
            // An unknown category gives a record with null fields rather than null.
            RecipeSettings missing = RecipeUpdateList.Deserialize("TestSoups");
            Assert.Null(missing.Category);
            Assert.Null(missing.CategoryImage);
        }

        [Fact]
        public void RecipeIsAddedWithACleanTitleReadAndDeleted()
        {
            // Each of '/', ':', '*' and '?' becomes a space. "Test a/b:c*d?" turns into "Test a b
            // c d ", trailing space included, and AddRecipe writes this back into
            // data.RecipeTitle.
            RecipeData data = new RecipeData { RecipeTitle = "Test a/b:c*d?", Category = "TestSoups", Ingredients = "salt\nwater", Serves = "2" };
            new Recipe().AddRecipe(data);
            Assert.Equal("Test a b c d ", data.RecipeTitle);

            RecipeData read = Recipe.DeserializeRecipeData("Test a b c d ");
            // Ingredients stored one per line with "\n" come back unchanged.
            Assert.Equal("salt\nwater", read.Ingredients);
            Assert.Contains(Recipe.DeserializeRecipeData(), r => r.RecipeTitle == "Test a b c d ");

            string told = null;
            Recipe.UpdateRcpListDelegate handler = c => told = c;
            Recipe.OnUpdateRcpListDelegate += handler;
            try
            {
                // Deleting reports the recipe's category through OnUpdateRcpListDelegate. Deleting
                // a recipe already gone reports nothing.
                Recipe.DeleteRecipe("Test a b c d ", "TestSoups");
                Assert.Equal("TestSoups", told);
                told = null;
                Recipe.DeleteRecipe("Test a b c d ", "TestSoups");
                Assert.Null(told);
            }
            finally
            {
                Recipe.OnUpdateRcpListDelegate -= handler;
            }
            Assert.DoesNotContain(Recipe.DeserializeRecipeData(), r => r.RecipeTitle == "Test a b c d ");
        }

        /// <summary>
        /// Setting a static flag on deserialization lets the test tell whether reading the file
        /// ever built this object.
        /// </summary>
        [Serializable]
        public class NotARecipe
        {
            public static bool Built;
            [System.Runtime.Serialization.OnDeserialized]
            private void OnDeserialized(System.Runtime.Serialization.StreamingContext context) { Built = true; }
        }

        [Fact]
        public void RecipeFileOfAnotherTypeIsNotBuilt()
        {
            // A .rcp file in the recipe folder that holds another serialized type.
            string path = Path.Combine(Recipe.GetFilePath().ToString(), "TestOther.rcp");
            using (Stream stream = File.Create(path))
            {
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new NotARecipe());
            }
            try
            {
                NotARecipe.Built = false;
                // Reading it by name gives an empty RecipeData, the full listing contains no null
                // entry, and the flag staying false shows the object was never built.
                Assert.Null(Recipe.DeserializeRecipeData("TestOther").RecipeTitle);
                Assert.DoesNotContain(Recipe.DeserializeRecipeData(), r => r == null);
                Assert.False(NotARecipe.Built);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FavoriteIsSavedReadAndDeletedOnce()
        {
            FavoriteUpdateList.Serialize(new FavoritesSettings { FavoriteName = "TestFav", FavoriteUrl = "http://localhost/" });
            Assert.Equal("http://localhost/", FavoriteUpdateList.DeserializeFavoritesData("TestFav").FavoriteUrl);
            Assert.Contains(FavoriteUpdateList.Deserialize(), f => f.FavoriteName == "TestFav");

            int told = 0;
            FavoriteUpdateList.UpdateFavListDelegate handler = () => told++;
            FavoriteUpdateList.OnUpdateFavListDelegate += handler;
            try
            {
                // Deleting returns true only when the favourite existed. The change event fires
                // once, for the first delete only.
                Assert.True(FavoriteUpdateList.DeleteList("TestFav"));
                Assert.False(FavoriteUpdateList.DeleteList("TestFav"));
                Assert.Equal(1, told);
            }
            finally
            {
                FavoriteUpdateList.OnUpdateFavListDelegate -= handler;
            }
            Assert.Null(FavoriteUpdateList.DeserializeFavoritesData("TestFav").FavoriteName);
        }

        [Fact]
        public void EmptyOrMalformedFileGivesNull()
        {
            string path = Path.GetTempFileName();
            try
            {
                // GetTempFileName leaves an empty file, which reads as null, as does the truncated
                // XML written next.
                Assert.Null(SeralizeUtility.CreateObjectFromXmlFile<RecipeSettings>(path));
                File.WriteAllText(path, "<CategoryRoot><Category>");
                Assert.Null(SeralizeUtility.CreateObjectFromXmlFile<RecipeSettings>(path));
            }
            finally
            {
                File.Delete(path);
            }
            // The folder in this path does not exist, so writing reports false instead of
            // throwing.
            Assert.False(SeralizeUtility.SerializeObjectToXmlFile(Path.Combine(path, "no", "x.xml"), new RecipeSettings()));
        }

        /// <summary>
        /// en-us uses the plain folder, zh-tw keeps its country, and fr-fr keeps only its language.
        /// Categories and Favorites share the folder.
        /// </summary>
        [Theory]
        [InlineData("en-us", "Recipes")]
        [InlineData("zh-tw", "Recipes_zh_tw")]
        [InlineData("fr-fr", "Recipes_fr")]
        public void DataFolderFollowsTheCulture(string langCountry, string folder)
        {
            ProbePlatform.LangCountry = langCountry;
            // The serializers must be rebuilt after the culture changes, or they keep writing to
            // the old folder.
            RecipeUpdateList.UpdateSerializer();
            FavoriteUpdateList.UpdateSerializer();
            RecipeUpdateList.Serialize(new RecipeSettings { Category = "TestCulture" });
            FavoriteUpdateList.Serialize(new FavoritesSettings { FavoriteName = "TestCulture" });
            try
            {
                Assert.True(File.Exists(Path.Combine(DataRoot, "TouchSmartData", folder, "Categories", "TestCulture.xml")));
                Assert.True(File.Exists(Path.Combine(DataRoot, "TouchSmartData", folder, "Favorites", "TestCulture.xml")));
            }
            finally
            {
                RecipeUpdateList.DeleteList("TestCulture");
                FavoriteUpdateList.DeleteList("TestCulture");
            }
        }

        [Theory]
        [InlineData("en-US", "en", false)]
        [InlineData("zh-TW", "zh", true)]
        [InlineData("ja-JP", "ja", true)]
        public void CultureIsReadAndDoubleByteFlagged(string culture, string language, bool doubleByte)
        {
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                string lang;
                // The culture name comes back as CurrentUICulture gives it, with its language part
                // in lang. zh and ja are flagged double-byte, en is not.
                Assert.Equal(culture, StringResourceLoader.GetLangCountryInfo(out lang, true));
                Assert.Equal(language, lang);
                Assert.Equal(doubleByte, StringResourceLoader.IsDoubleByte(true));
            }
            finally
            {
                // Restores the thread's UI culture so later tests aren't read in zh or ja.
                Thread.CurrentThread.CurrentUICulture = saved;
            }
        }
    }
}
