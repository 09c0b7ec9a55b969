/*
 * Copies the shipped Soups category and Tomato Soup recipe into the common application data
 * folder, checks that both read back through RecipeUpdateList and Recipe, and deletes the copies
 * afterwards.
 */
using System;
using System.IO;
using CookingCenter.RecipeDataMgmt;
using Xunit;

namespace CookingCenter.Tests
{
    public class SeedDataTests
    {
        [Fact]
        public void ShippedSeedReadsAsACategoryWithItsRecipe()
        {
            // The seed folder is found from the test output folder, so the climb depends on that
            // folder's depth.
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..",
                "CookingCenter", "seed", "TouchSmartData", "Recipes");
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TouchSmartData", "Recipes");
            string category = Path.Combine(data, "Categories", "Soups.xml");
            string recipe = Path.Combine(data, "Recipes", "Tomato Soup.rcp");
            // The culture is set before GetFilePath because the data folders are chosen by it.
            ProbePlatform.LangCountry = "en-us";
            Recipe.GetFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(category));
            File.Copy(Path.Combine(seed, "Categories", "Soups.xml"), category, true);
            File.Copy(Path.Combine(seed, "Recipes", "Tomato Soup.rcp"), recipe, true);
            try
            {
                RecipeUpdateList.UpdateSerializer();
                string image = RecipeUpdateList.Deserialize("Soups").CategoryImage;
                // The image that the category names must ship in the seed's Images folder.
                Assert.True(File.Exists(Path.Combine(seed, "Images", image)));

                RecipeData soup = Recipe.DeserializeRecipeData("Tomato Soup");
                Assert.Equal("Soups", soup.Category);
                // More than one ingredient, stored joined by "\n".
                Assert.Contains("\n", soup.Ingredients);
            }
            finally
            {
                File.Delete(category);
                File.Delete(recipe);
            }
        }
    }
}
