/*
 * Data object for one favorite link, holding a name and a URL, serialized by XmlSerializer under
 * the root element FavoritesRoot. XmlSerializer needs the parameterless constructor and the public
 * read-write properties to rebuild it.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CookingCenter.RecipeDataMgmt
{
    [Serializable()]
    [XmlRoot(ElementName = "FavoritesRoot", IsNullable = false)]
    public class FavoritesSettings : INotifyPropertyChanged
    {
        private string m_FavoriteUrl;
        private string m_FavoriteName;

        public FavoritesSettings()
        {
        }

        /// <summary>
        /// Copy constructor; copies both fields from setting, which must not be null.
        /// </summary>
        public FavoritesSettings(FavoritesSettings setting)
        {
            m_FavoriteUrl = setting.m_FavoriteUrl;
            m_FavoriteName = setting.m_FavoriteName;
        }

        public string FavoriteUrl
        {
            get { return m_FavoriteUrl; }
            set { m_FavoriteUrl = value; }
        }

        public string FavoriteName
        {
            get { return m_FavoriteName; }
            set { m_FavoriteName = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
