/*
 * Draggable dialog for a managed product that closes on the routed Close command. It sends its two
 * buttons to ButtonClicked5 and ButtonClicked4.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class managed_product : Window
	{
		public managed_product()
		{
			InitializeComponent();

			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
				delegate
					{
						Close();
							}));
		}
		
		/// <summary>
		/// Wired to the top border's MouseLeftButtonDown, because DragMove needs the left button
		/// held.
		/// </summary>
		public void DragWindow(object sender, MouseButtonEventArgs args)
		{
			DragMove();
		}

		public void ButtonClicked4(object sender, RoutedEventArgs args)
		{
		}

		public void ButtonClicked5(object sender, RoutedEventArgs args)
		{
		}
	}
}
