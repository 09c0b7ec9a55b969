/*
 * Application class for the App.xaml markup; once the base startup has run, it opens the trace
 * log and loads the string dictionaries through StringResourceLoader, and it closes the log at exit.
 */
using System.Windows;
using System.Xml.Serialization;

using ixvevo.SmartCenter.Lib;
using CookingCenter.ManageRecipeControls;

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
            
            TRACE.InitializeLogFile("CookingCenter");
            StringResourceLoader.LoadStringDictionaries(false, true);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            TRACE.CloseLogFile();
            base.OnExit(e);
        }
    }        
}
