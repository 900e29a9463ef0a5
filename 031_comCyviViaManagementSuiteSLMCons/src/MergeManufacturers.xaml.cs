/*
 * Dialog through which a manufacturer merge is built or a previous merge undone, with every data
 * action handed to the ManufacturerMergeDelegate passed in. The window itself only routes clicks
 * and the Close, Save and Help commands, and keeps the Save and Delete buttons in step with the
 * name box and list selection. ID must be set after construction and before the window loads,
 * because OnLoad reads it once to decide whether Unmerge is usable.
 */
#region using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;

#endregion

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Interaction logic for MergeManufacturers.xaml
    /// </summary>
    public partial class MergeManufacturers : Window
    {
        private ManufacturerMergeDelegate _manufacturerMergeDelegate;

        /// <summary>
        /// Only gets != 0 if this is being invoked for an unmerge of a previously merged manufacturer.
        /// </summary>
        public int ID { get; set; }

        public MergeManufacturers(ManufacturerMergeDelegate manufacturerMergeDelegate)
        {
            InitializeComponent();
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) => this.Close()));
            // Save goes through SaveAndClose, so the Save button and its shortcut both need
            // validation to pass before the dialog closes.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (sender, args) => this.SaveAndClose()));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (sender, args) => this.Help()));
            
            _manufacturerMergeDelegate = manufacturerMergeDelegate;

            // Set the tooltip for the Name field
            txtName.ToolTip = Properties.Resources.ValueIsRequired;

            SetButtonState();
            txtName.Focus();
        }

        private void SaveAndClose()
        {
            // Validate receives this window itself; a false result leaves the dialog open and
            // DialogResult unset.
            if(!_manufacturerMergeDelegate.Validate(this))
            {
                return;
            }

            // DialogResult may only be set on a window opened with ShowDialog, so this path needs
            // the dialog to be shown modally; the caller's ShowDialog then returns true.
            DialogResult = true;
            Close();
        }

        private void Help()
        {
            HelpApi.Show(HelpIDs.ManufacturerMerge);
        }

        public void HelpButton_Click(object sender, RoutedEventArgs args)
        {
            Help();
        }

        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }

        /// <summary>
        /// InputChanged -- fired when the value in the name field has changed.
        /// Update the button state.
        /// </summary>
        /// <remarks>private by default</remarks>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void InputChanged(object sender, TextChangedEventArgs e)
        {
            SetButtonState();
        }

        /// <summary>
        /// SetButtonState -- enable the "save" button, and enable the "delete"
        /// button only when a manufacturer is selected.
        /// </summary>
        /// <remarks>private by default</remarks>
        void SetButtonState()
        {
            // Save stays enabled whatever the name box holds; only Delete depends on state and
            // needs a selected manufacturer.
            saveButton.IsEnabled = true;
            buttonDelete.IsEnabled = listBoxManufacturers.SelectedItem != null;
        }

        // Fired when the person clicks the "Add..." button.
        public void Add_Click(object sender, RoutedEventArgs args)
        {
            _manufacturerMergeDelegate.ChooseManufacturers();
        }

        // Fired when the person clicks the "Delete" button.
        public void Delete_Click(object sender, RoutedEventArgs args)
        {
            _manufacturerMergeDelegate.DeleteWanted();
        }

        /// <summary>
        /// Delete the merge statements
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Unmerge_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _manufacturerMergeDelegate.DeleteMergedManufacturer(ID);
            // Closes without setting DialogResult, so a modal caller's ShowDialog returns false
            // even though the unmerge was requested.
            Close();
        }

        public void ManufacturerSelectionChanged(object sender, RoutedEventArgs args)
        {
            SetButtonState();
        }

        /// <summary>
        /// Set button state based on the source of the invocation.  If this
        /// is being invoked for a merge (no ID), the unmerge button is disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Runs once at load, so an ID assigned after the window is shown does not re-enable
            // Unmerge.
            if (ID == 0)
            {
                unmergeButton.IsEnabled = false;
            }
        }
    }
}
