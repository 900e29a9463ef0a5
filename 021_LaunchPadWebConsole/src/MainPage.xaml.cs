/*
 * Hosts the catalog list, the catalog details and the palette shelf side by side. It handles right
 * mouse presses, which suppresses Silverlight's default context menu, and the help link sends the
 * browser to the online help page.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using Telerik.Windows.Controls;

namespace LaunchPad.WebConsole
{
    public partial class MainPage
    {
        public MainPage()
        {
            InitializeComponent();
            MouseRightButtonDown += MainPageMouseRightButtonDown;
        }

        private static void MainPageMouseRightButtonDown(object sender, MouseButtonEventArgs e) { e.Handled = true; }

        private void launchHelpDoc(object sender, EventArgs e)
        {
            HtmlPage.Window.Navigate(new Uri("http://help.vendor.example/Topic/Index/ENU/MOBL/9.0/AppStore"), "");
        }

        
    }
}
