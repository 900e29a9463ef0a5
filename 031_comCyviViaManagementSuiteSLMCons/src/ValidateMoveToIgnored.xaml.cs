/*
 * A confirmation dialog that lists the products about to be moved to the ignored list. The
 * constructor binds the Close command to plain closing and the Save command to SaveAndClose. The
 * OK button raises Save, so only OK or the Save keystroke gives a true DialogResult; Escape and
 * Cancel close without one. The product list starts hidden and the More/Less button toggles it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	/// <summary>
	/// Interaction logic for ValidateMoveToIgnored.xaml
	/// </summary>
	public partial class ValidateMoveToIgnored : Window
	{
		#region "Constructors"

		public ValidateMoveToIgnored(List<global::Slices.IProductSlice> productList)
		{
			this.InitializeComponent();

            //Define keystrokes that cause the window to close (Escape, Windows close button)
            CommandBindings.Add(new CommandBinding(
                                    //Cancel by Escape or Close window x button
                                    ApplicationCommands.Close,
                                    //An anonymous method to close the form on Escape
                                    (sender, args) => { this.Close(); }
                                    )
                                );

            //Define keystrokes that cause OK button to be pressed (Ctrl+S and Alt+S)
            CommandBindings.Add(new CommandBinding(
                                    //Save
                                    ApplicationCommands.Save,
                                    //Close the form and return save=true to the caller
                                    (sender, args) => { this.SaveAndClose(); }
                                    )
                                );

            // With a null list, the view stays empty and the count keeps the default text from the
            // markup.
            if (productList != null)
            {
                lstProductView.ItemsSource = productList;
                txtBlkNumProducts.Text = productList.Count.ToString();
            }
		}

        private void SaveAndClose()
        {
            // The caller of ShowDialog reads this true result as confirmation.
            this.DialogResult = true;
            this.Close();
        }
		#endregion
		#region "Event Handlers"

		public void DragWindow(object sender, MouseButtonEventArgs args)
		{
			//Allows the form to follow the mouse
			DragMove();
		}

		#endregion

		private void moreButton_Click(object sender, RoutedEventArgs e)
		{
			// Shows or hides the product list and swaps the More and Less labels, so the button
			// always names the opposite action.
			if (this.lstProductView.Visibility == Visibility.Collapsed)
			{
				lstProductView.Visibility = Visibility.Visible;
				lblMore.Visibility = Visibility.Collapsed;
				lblLess.Visibility = Visibility.Visible;
			}
			else
			{
				lstProductView.Visibility = Visibility.Collapsed;
				lblMore.Visibility = Visibility.Visible;
				lblLess.Visibility = Visibility.Collapsed;
			}
		}
	}
}
