/*
 * Hosts the license import window. The constructor loads its XAML layout and binds the standard
 * Close command to closing the window, and the border's left mouse button handler lets the window
 * be dragged from any point on it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CyviVia.ManagementSuite.Diagnostics;
using SLM.Console.Component;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Import_License : Window
    {
        #region constructors/destructors
        public Import_License()
        {
            this.InitializeComponent();

            // When someone clicks on the Close button, we catch it here and close our window
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
                delegate(Object sender, ExecutedRoutedEventArgs args)
                {
                    this.Close();
                }));
        }
        #endregion;
        /// <summary>
        /// DragMove needs the left mouse button to be down, which holds because this handler is
        /// attached to the border's MouseLeftButtonDown.
        /// </summary>
        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }

       
    }
}
