/*
 * Collects a new computer group's name and query definition in a modal window and confirms it only
 * when the name passes the parent form's uniqueness check. OK stays disabled until both text boxes
 * hold non-blank text, and every text change re-evaluates that rule. Changing the group type
 * clears the query, which disables OK again. The caller must set parentForm and ID before saving
 * or browsing, because both actions call into parentForm.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Modal window to add computer group to SLM.
    /// </summary>
    public partial class Add_Computer_Group : Window
    {
        /// <summary>
        /// Both the name check and the definition browse dereference this property, so it must be
        /// set before the dialog is shown.
        /// </summary>
        public SLM_form parentForm { get; set; }
        /// <summary>
        /// Passed with the name to the parent's uniqueness check.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Default constructor, opens window and binds to the close, save and help operations.
        /// </summary>
        public Add_Computer_Group()
        {
            InitializeComponent();
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, delegate(object sender, ExecutedRoutedEventArgs args) { this.Close(); }));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, delegate(object sender, ExecutedRoutedEventArgs args) { this.SaveAndClose(); }));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, delegate(object sender, ExecutedRoutedEventArgs args) { this.Help(); }));
            this.PreviewKeyDown += new KeyEventHandler(Add_Product_PreviewKeyDown);
            // Only the query box is cleared on a type change; the name is kept.
            cboGroupType.SelectionChanged += new SelectionChangedEventHandler(cboGroupType_SelectionChanged);
            // Tooltip tells the user that the name is required
            txtName.ToolTip = Properties.Resources.ValueIsRequired;
            // The text boxes start empty and set no TextChanged event, so this call is needed to
            // start with OK disabled.
            SetButtonState();
            txtName.Focus();
        }

        /// <summary>
        /// When the combo box changes clear the value in the query text box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void cboGroupType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the text raises TextChanged, so InputChanged runs SetButtonState. OK is
            // then disabled until a new query is entered.
            txtQuery.Text = String.Empty;
        }

        /// <summary>
        /// Preview key handler of the window; no keys are handled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Add_Product_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Final close/Save out the window.
        /// </summary>
        private void SaveAndClose()
        {
            // Both the non-empty rule and name uniqueness are checked here, since the save
            // shortcut bypasses the OK button's enabled state. On failure the window stays open.
            if (txtName.Text.Trim().Length == 0 || txtQuery.Text.Trim().Length == 0 || !IsValid())
            {
                return;
            }
            DialogResult = true;
            Close();
        }

     	/// <summary>
		/// Show the computer group help.
		/// </summary>
		private void Help() 
		{
            HelpApi.Show(HelpIDs.ComputerGroup);
		}

        /// <summary>
        /// Call help.
        /// </summary>
        public void HelpButton_Click(Object sender, RoutedEventArgs args)
        {
            Help();
        }

        private bool IsValid() 
		{
            // Check for unique value
			if (!parentForm.IsComputerGroupNameValid(ID, txtName.Text.Trim()))
			{
				// Focusing and selecting the whole name lets the user retype it straight away.
				txtName.Focus();
                txtName.SelectAll();
				return false;
			}

			return true;
		}
		
        /// <summary>
        /// Drag the window around.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void DragWindow(Object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }


        /// <summary>
        /// Redirect path browse to the parent form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void DefinitionButton_Click(Object sender, RoutedEventArgs args)
        {
            // The parent form receives this dialog's sender and args unchanged.
            parentForm.ComputerGroupDefinitionButton_Click(sender, args);
        }

        private void InputChanged(object sender, TextChangedEventArgs e)
        {
            SetButtonState();
        }

        private void SetButtonState()
        {
            // Whitespace counts as empty. For example, a name of "Lab" with a query of "   " trims
            // the query to length 0, so OK stays disabled.
            if (txtName.Text.Trim().Length > 0 &&
                txtQuery.Text.Trim().Length > 0)
            {
                saveButton.IsEnabled = true;
            }
            else
            {
                saveButton.IsEnabled = false;
            }
        }

    }
}
