/*
 * The application's settings: the last category record the category manager worked on.
 */
using System.Configuration;
using CookingCenter.RecipeDataMgmt;

namespace CookingCenter.Properties
{
    /// <summary>
    /// Keeps one user-scoped RecipeSettings record, reached through the shared Default instance,
    /// which Synchronized wraps so that threads share it under a lock.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        public RecipeSettings RecipeSettings
        {
            // Reads and writes use the key "RecipeSettings", which has to match the property's
            // name.
            get { return (RecipeSettings)this["RecipeSettings"]; }
            set { this["RecipeSettings"] = value; }
        }
    }
}
