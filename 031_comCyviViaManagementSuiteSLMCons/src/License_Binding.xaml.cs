/*
 * Dialog window that closes when the routed Close command reaches it. It can be dragged by the top
 * border strip, whose MouseLeftButtonDown event is wired to DragWindow in the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Input;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class License_Binding : Window
	{
		public License_Binding()
		{
			InitializeComponent();

			// Binding Close at window level lets any Close command raised inside the window end
			// the dialog without a handler of its own.
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
				delegate
					{
						Close();
					}));
		}
	
	   
		/// <summary>
		/// DragMove needs the left mouse button held, so this must stay attached to
		/// MouseLeftButtonDown, as the top Border does.
		/// </summary>
		public void DragWindow(object sender, MouseButtonEventArgs args)
		{
			DragMove();
		}
	}
}
