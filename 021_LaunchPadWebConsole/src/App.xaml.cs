/*
 * Sets the Telerik theme, creates the main page as the root visual at startup, and shows unhandled
 * exceptions as an error message so the application keeps running. It also holds a list of
 * contents being dragged, reachable by other code through the application object.
 */
namespace LaunchPad.WebConsole
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using System.Json;
    using Telerik.Windows.Controls;
    using LaunchPad.WebConsole.Resources;
    using LaunchPad.Common.DataContracts;


    public partial class App : Application
    {
        private List<Content> draggingContents;

        public List<Content> DraggingContents{
            get{
                return draggingContents;
            }
            set{
                draggingContents = value;
            }
        }


        public App()
        {
            this.Startup += this.ApplicationStartup;
            this.Exit += ApplicationExit;
            this.UnhandledException += ApplicationUnhandledException;

            // Set before InitializeComponent so that controls created afterwards use this theme.
            StyleManager.ApplicationTheme = new Windows7Theme();
            InitializeComponent();
        }

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            this.RootVisual = new MainPage();
        }

        private static void ApplicationExit(object sender, EventArgs e)
        {
        }

        private static void ApplicationUnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops the Silverlight plug-in from ending the
            // application.
            e.Handled = true;

            // The exception can arrive off the UI thread, so the error dialog is shown through the
            // UI thread.
            Utils.InvokeOnUiThread(() => Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnhandledExceptionOccurred, e.ExceptionObject));
        }
    }
}
