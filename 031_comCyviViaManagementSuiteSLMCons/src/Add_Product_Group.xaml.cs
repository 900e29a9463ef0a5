/*
 * Edits a product group in a borderless dialog with a name box, a product list and add, remove,
 * save, cancel and help buttons. Save is enabled only while the trimmed name is non-empty. Saving
 * asks parentForm to validate the name against GroupId before setting DialogResult. Add and remove
 * clicks go straight to parentForm, which owns the product list contents. The caller must set
 * parentForm, and GroupId when editing, before the user saves or adds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    using com.CyviVia.ManagementSuite.SLM.Console.Model;
    using com.CyviVia.ManagementSuite.SLM.Console.Slices;
    using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;

    public partial class Add_Product_Group : Window
    {
        /// <summary>
        /// Set to CUSTOM by the constructor; callers may overwrite it before showing the window.
        /// </summary>
        public Model.GroupTypeEnum GroupType { get; set; }
        /// <summary>
        /// Passed with the name to parentForm.IsProductGroupNameValid; it stays 0 unless set.
        /// </summary>
        public int GroupId { get; set; }
        /// <summary>
        /// Owning form that validates names and handles product add and remove. It must be set
        /// before Save or those buttons are used.
        /// </summary>
        public SLM_form parentForm { get; set; }

        /**
        * Constructor for setting the Add_Product_Group window ui settings
        */
        public Add_Product_Group()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, delegate(object sender, ExecutedRoutedEventArgs args) { Close(); }));
            // The Save binding routes both the Save button's Command and any Save gesture through
            // SaveAndClose. The Help binding likewise opens the product group help topic.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, delegate(object sender, ExecutedRoutedEventArgs args) { SaveAndClose(); }));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, delegate(object sender, ExecutedRoutedEventArgs args) { Help(); }));
            // Preview key events tunnel from the window down, so Escape closes the dialog even
            // while the text box has focus.
            PreviewKeyDown += My_PreviewKeyDown;

            GroupType = Model.GroupTypeEnum.CUSTOM;

            txtName.ToolTip = Properties.Resources.ValueIsRequired;
            ((GridView)lstProductView.View).Columns[0].Header = Properties.Resources.Product;
            ((GridView)lstProductView.View).Columns[1].Header = Properties.Resources.Version;
            ((GridView)lstProductView.View).Columns[2].Header = Properties.Resources.Manufacturer;
            // Runs once while the text box is empty, so Save starts disabled.
            SetButtonState();
            txtName.Focus();
        }

        /**
        * Method that sets the save button to enabled or disabled according to the input
        */
        private void SetButtonState()
        {
            // Trimming makes a name of only spaces count as empty; for example "   " trims to
            // length 0 and disables Save.
            if (txtName.Text.Trim().Length > 0)
            {
                saveButton.IsEnabled = true;
            }
            else
            {
                saveButton.IsEnabled = false;
            }
        }

        /**
        * Method that sets the save button to enabled or disabled according to the input
        * @param sender: sender object
        * @param e: change event
        */
        private void InputChanged(object sender, TextChangedEventArgs e)
        {
            SetButtonState();
        }

        /**
        * Method that closes the window on Esc key press
        * @param sender: sender object
        * @param e: press event
        */
        private void My_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /**
        * Method that transfers to the help website
        */
        private void Help()
        {
            HelpApi.Show(HelpIDs.ProductGroupProperties);
        }

        /**
        * Method that tranfers to the help website
        * @param sender: sender object
        * @param args: click event
        */
        public void HelpButton_Click(object sender, RoutedEventArgs args)
        {
            Help();
        }

        /**
        * Method that saves the changes and closes the window
        */
        private void SaveAndClose()
        {
            if (!IsValid())
            {
                // For an invalid name the dialog stays open with the name selected for correction.
                return;
            }
            // A DialogResult of true makes ShowDialog return true.
            DialogResult = true;
            Close();
        }

        /**
        * Method that checks if the name of the product group to be saved is valid
        */
        private bool IsValid()
        {
            // Validates the trimmed name, so " Office " and "Office" are checked the same way.
            // Focusing and selecting all the text lets the user type straight over a rejected
            // name.
            if (!parentForm.IsProductGroupNameValid(GroupId, txtName.Text.Trim()))
            {
                txtName.Focus();
                txtName.SelectAll();
                return false;
            }
            return true;
        }

        /**
        * Method that handles drag movement
        * @param sender: sender object
        * @param args: mouse button event
        */
        public void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            DragMove();
        }

        /**
        * Method that informs the delegate to add the products into the product group list
        * @param sender: sender object
        * @param args: click event
        */
        public void AddProductToGroupButton_Click(object sender, RoutedEventArgs args)
        {
            // Forwards sender and args unchanged, so parentForm handles the click as if it came to
            // its own handler.
            parentForm.AddProductToGroupButton_Click(sender, args);
        }

        /**
        * Method that informs the delegate to remove the product from the product group list
        * @param sender: sender object
        * @param args: click event
        */
        public void RemoveProductFromGroupButton_Click(object sender, RoutedEventArgs args)
        {
            parentForm.RemoveProductFromGroupButton_Click(sender, args);
        }
    }
}
