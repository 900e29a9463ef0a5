/*
 * Draggable dialog for importing licences that closes on the routed Close command. Its top border
 * strip starts a window drag through DragWindow, and its single button sends clicks to
 * ButtonClicked4.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Input;
using System.Windows.Forms;
using com.CyviVia.ManagementSuite.SLM.Console.Model;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class import_licenses : Window 
	{
		public import_licenses ()
		{
			InitializeComponent();

			// A window-level binding means any control inside the dialog that raises Close shuts
			// it without a handler of its own.
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
				delegate	{
						Close();
							}));
		}
		
		/// <summary>
		/// Called from the top Border's MouseLeftButtonDown, the only state in which DragMove is
		/// allowed.
		/// </summary>
		public void DragWindow (object sender, MouseButtonEventArgs args){
			DragMove();
		}

		public void ButtonClicked4(object sender, RoutedEventArgs args)
		{		}
		public void ButtonClicked5(object sender, RoutedEventArgs args)
		{		}
		}
	}
