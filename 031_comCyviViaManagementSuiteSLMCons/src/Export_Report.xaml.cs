/*
 * Hosts an empty, borderless, fixed-size report export dialog. The user can drag it by its border
 * and close it through the Close command; it holds no data and shows no controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Export_Report : Window
    {
        /**
        * Constructor for setting the Export_Report window ui settings
        */
        public Export_Report()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
                delegate(object sender, ExecutedRoutedEventArgs args) { Close(); }));
        }

        /**
        * Method for handling drag movement
        */
        public void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            // DragMove needs the left mouse button held down, which the border's
            // MouseLeftButtonDown handler guarantees.
            DragMove();
        }
    }
}
