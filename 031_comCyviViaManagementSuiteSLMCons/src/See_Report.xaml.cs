/*
 * Dialog that collects a report title and description and returns DialogResult true when OK is
 * pressed. Every title edit runs SetButtonState, so OK is enabled only while the title holds
 * non-whitespace text. Focusing either text box selects its whole contents.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Input;
using System.Windows.Forms;
using System.Windows.Threading;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class See_Report : Window
	{
		public See_Report()
		{
			InitializeComponent();
		
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
				delegate
					{
						Close();
					}));
				
        	// The tooltip states that a title is required, which is the same rule SetButtonState
        	// applies to the OK button.
        	TitleTextBox.ToolTip = Properties.Resources.ValueIsRequired; 
		}
		
	   
		public void DragWindow(object sender, MouseButtonEventArgs args)
		{
			DragMove();
		}
        /// <summary>
        /// Shared by both text boxes; selecting everything on focus lets typing replace existing
        /// text at once.
        /// </summary>
        public void TextBox_GotFocus(object sender, RoutedEventArgs args)
        {
            ((System.Windows.Controls.TextBox)sender).SelectAll();
        }		
		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// On a window shown with ShowDialog, setting DialogResult closes it and makes
			// ShowDialog return true.
			DialogResult = true;
		}

		private void TitleChanged(object sender, TextChangedEventArgs e)
		{
			SetButtonState();
		}	

		private void SetButtonState()
		{
			// TitleTextBox comes before OKButton in the markup, so a TextChanged raised while the
			// tree loads can arrive before the OKButton field is assigned.
			if (OKButton != null)
			{
				// Trim makes a title of only spaces, such as "   ", count as length 0, so OK stays
				// disabled.
				if (TitleTextBox.Text.Trim().Length > 0)
				{
					OKButton.IsEnabled = true;
				}
				else
				{
					OKButton.IsEnabled = false;
				}
			}
		}
	}
}
