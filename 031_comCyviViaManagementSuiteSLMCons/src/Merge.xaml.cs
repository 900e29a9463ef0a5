/*
 * Window that closes when the standard Close command reaches it and can be dragged by pressing the
 * left mouse button anywhere on its border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Merge : Window
    {
        public Merge()
        {
			this.InitializeComponent();

	        this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
			(sender, args) => this.Close()));
        }

	    public void DragWindow(Object sender, MouseButtonEventArgs args)
	    {
		    this.DragMove();
	    }
    }
}
