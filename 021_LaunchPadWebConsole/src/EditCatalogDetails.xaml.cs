/*
 * Code-behind for a child window that is closed by its OK and Cancel buttons, each setting a
 * dialog result that the code which opened the window can read once it closes.
 */
namespace LaunchPad.WebConsole
{
    using System.Json;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using Telerik.Windows.Controls.Navigation;
    using Telerik.Windows.Data;
    using LaunchPad.WebConsole.Resources;
    using LaunchPad.Common.DataContracts;
    using LaunchPad.WebConsole.Commands;


    public partial class EditCatalogDetails : ChildWindow
    {
        public EditCatalogDetails()
        {
            // Builds the named controls and wires the handlers declared in the markup, so it must
            // run before any of those fields are used.
            InitializeComponent();
        }

        
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a ChildWindow also closes it, so no separate Close call is
            // needed.
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
        }

        private void treeView1_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
        }

        private void TreeViewItem_Selected(object sender, RoutedEventArgs e)
        {
        }
    }
}
