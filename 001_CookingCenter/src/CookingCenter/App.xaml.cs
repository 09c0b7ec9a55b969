/*
 * Application class for the App.xaml markup; once the base startup has run, it loads the string
 * dictionaries through StringResourceLoader.
 */
using System.Windows;
using System.Xml.Serialization;

using ixvevo.SmartCenter.Lib;

namespace CookingCenter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            
            StringResourceLoader.LoadStringDictionaries(false, true);
        }
    }        
}
