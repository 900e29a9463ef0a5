/*
 * The editor application. The host starts it with the address of its package (the .xap in the
 * ClientBin folder of the site); its start-up shows the main page, which asks the configuration
 * service for the enabled platforms and features.
 */
using System.Windows;

namespace MasterEditor
{
    public class App : Application
    {
        public App()
        {
            Startup += Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            RootVisual = new MainPage();
        }
    }
}
