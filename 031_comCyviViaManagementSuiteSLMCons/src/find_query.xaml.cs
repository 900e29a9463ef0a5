/*
 * Code-behind for a dialog that picks either an inventory query or a device group from the
 * tvwQuery tree, depending on the ComputerGroupType set by the caller. A selection counts only if
 * it is a query item with a non-zero ID, or a custom device group branch that has a non-zero ID, a
 * parent with a non-zero ID and no child branches. The OK button is enabled and fully opaque only
 * while that holds, checked again on each tree selection change, and Save closes with DialogResult
 * true only then. ID and Name then read the chosen item, giving 0 and an empty string otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Model.TreeViewList;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Interaction logic for find_query.xaml
    /// </summary>

    public partial class Find_Query : Window
    {

        public ComputerGroupDetailsViewDelegate ownerDelegate { get; set; }

        public Find_Query()
        {
            InitializeComponent();

            // Insert code required on object creation below this point.
            //Adds a command binding between the ApplicationCommands.Close command and a routed event handler.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
                              (sender, args) => this.Close()));

            //Adds a command binding between the ApplicationCommands.Save command and a routed event handler.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save,
                              (sender, args) => this.SaveAndClose()));

            this.PreviewKeyDown += new KeyEventHandler(MyPreviewKeyDown);

            this.EnableButtons();
        }

        void MyPreviewKeyDown(object sender, KeyEventArgs e)
        {
        }


        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }

        void SaveAndClose()
        {
            // Checked again here because the Save command can also be raised by its keyboard
            // gesture while the OK button is disabled.
            if (IsValidNode())
            {
                this.DialogResult = true;
                Close();
            }
        }


        private bool IsValidNode()
        {
            // Return true only if the current selected item in the tree is a leaf node (that means it's not a grouping node)
            if (IsValidQueryLeaf())
                return true;

            // return true only if it is a device group we're dealing with and the selected node is a valid
            //  branch node (that is, it has a branchID and a parent branch id, and it has no child branches)
            if (IsValidDeviceGroupNode())
                return true;

            return false;
        }



        private bool IsValidDeviceGroupNode()
        {
            if (this.ComputerGroupType == ComputerGroupTypeEnum.Custom)
            {
                // In the device group tree each item is a Control whose Tag holds the branchNode,
                // whereas in the query tree the selected item itself is a listItemObject.
                if (((Control)tvwQuery.SelectedItem).Tag is branchNode)
                {
                    branchNode node = ((Control)tvwQuery.SelectedItem).Tag as branchNode;

                    // Only branches whose own ID and parent ID are non-zero and that have no child
                    // branches are accepted, so grouping levels cannot be chosen; branchParent
                    // must therefore be set on every node that can be selected.
                    if (node.branchID != 0 && node.branchParent.branchID != 0 && node.BranchNodes.Length == 0)
                        return true;
                }
            }
            return false;
        }

        private bool IsValidQueryLeaf()
        {
            if (this.ComputerGroupType == ComputerGroupTypeEnum.Queries)
            {
                if (tvwQuery.SelectedItem is listItemObject)
                {
                    if (((listItemObject)tvwQuery.SelectedItem).ID != 0)
                        return true;
                }
            }

            return false;
        }


        public int ID
        {
            get
            {
                if (IsValidQueryLeaf())
                {
                    return ((listItemObject)tvwQuery.SelectedItem).ID;
                }

                if (IsValidDeviceGroupNode())
                {
                    branchNode node = ((Control)tvwQuery.SelectedItem).Tag as branchNode;

                    return node.branchID;
                }

                return 0;
            }
        }

        public string Name
        {
            get
            {
                // Going through ID runs both validity checks again, so an invalid selection yields
                // an empty string.
                if (ID <= 0)
                    return string.Empty;

                if (IsValidQueryLeaf())
                {
                    return ((listItemObject)tvwQuery.SelectedItem).Name;
                }

                if (IsValidDeviceGroupNode())
                {
                    return ((branchNode)((Control)tvwQuery.SelectedItem).Tag).branchName;
                }
                return string.Empty;
            }
        }

        public ComputerGroupTypeEnum ComputerGroupType { get; set; }

        private void EnableButtons()
        {
            // Opacity 0.5 dims the disabled button; both are recomputed on every tree selection
            // change.
            btnOK.IsEnabled = this.IsValidNode();
            if (btnOK.IsEnabled)
                btnOK.Opacity = 1;
            else
                btnOK.Opacity = 0.5;

        }

        private void tvwQuery_SelectedItemChanged(object sender, RoutedEventArgs e)
        {
            this.EnableButtons();
        }
    }
}
