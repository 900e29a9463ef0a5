/*
 * Dialog for choosing a manufacturer from a list box, with Close, Save and Help routed commands
 * bound at window level. Save goes through SaveAndClose, which checks IsValid before setting
 * DialogResult and closing. Help opens the ManufacturerMerge topic through HelpApi and is also
 * reachable from the help button beside the title. SetButtonState runs once the controls exist and
 * again on each input change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.Windows.Input;
using System.Windows.Forms;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using System.Windows.Threading;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	public partial class ManufacturerChoose : Window
	{

		public int ID { get; set; }

		public ManufacturerChoose()
		{
			InitializeComponent();

			this.CommandBindings.Add(new CommandBinding(
				ApplicationCommands.Close,
				delegate
				{
					Close();
				}));

			// Any Save command raised inside the window goes through SaveAndClose, so validation
			// cannot be skipped by raising Save from elsewhere.
			CommandBindings.Add
			(
				new CommandBinding(ApplicationCommands.Save,
				delegate
				{
					SaveAndClose();
				}
				)
			);

			CommandBindings.Add
			(
				new CommandBinding(ApplicationCommands.Help,
				delegate
				{
					Help();
				}
				)
			);

			// Runs after InitializeComponent, so saveButton is already assigned when it is
			// touched.
			SetButtonState();
		}

        void SaveAndClose()
        {
            // A failed check returns early, which leaves the dialog open with DialogResult still
            // unset.
            if (IsValid() == false)
            {
                return;
            }
            // The caller of ShowDialog reads this true value as confirmation of the choice.
            DialogResult = true;
            this.Close();
        }

		void Help()
		{
			// The topic is picked by a HelpIDs value, not by a file or page name.
			HelpApi.Show(HelpIDs.ManufacturerMerge);
		}

		public void HelpButton_Click(object sender, RoutedEventArgs args)
		{
			Help();
		}

		bool IsValid()
		{
			bool isValid = true;

			return isValid;
		}

		public void DragWindow(object sender, MouseButtonEventArgs args)
		{
			DragMove();
		}

		/// <summary>
		/// TextChanged handler; it re-evaluates the save button after every edit.
		/// </summary>
		private void InputChanged(object sender, TextChangedEventArgs e)
		{
			SetButtonState();
		}

		private void SetButtonState()
		{
			saveButton.IsEnabled = true;
		}
	}
}
