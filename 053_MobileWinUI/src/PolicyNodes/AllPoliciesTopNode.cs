/*
 * Represents a tree node that lists policies. Its children are built from policy IDs produced by a
 * function given at construction, each wrapped in a PolicyListNode, and its list columns come from
 * PolicyListNode's defaults. Its one context menu item opens the policies form for the first
 * selected node and refreshes the policies window after that modal form closes. Initialize must be
 * called before Name, GetChildNodes or the menu handlers, since they all read the stored services
 * object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.WinUI.Framework;
using Mobile.Business;
using Mobile.Public;
using Mobile.WinUI.Policies;

namespace Mobile.WinUI.PolicyNodes
{
    public class AllPoliciesTopNode : IMobileTreeListNode
    {
        private IMobileServices _services;

        /// <summary>
        /// The IDs will be passed to the PolicyListNode constructor.
        /// </summary>
        private Func<IMobileServices, int[]> _getPolicyIDs; 

        /// <summary>
        /// Resource key looked up on every Name read, so the shown text follows the current
        /// localization.
        /// </summary>
        private string _resourceKeyForName;

        #region IMobileTreeListNode Members

        public bool SortChildren
        {
            get { return false; }
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        public AllPoliciesTopNode(string resourceKeyForName, Func<IMobileServices, int[]> getPolicyIDs)
        {
            _getPolicyIDs = getPolicyIDs;
            _resourceKeyForName = resourceKeyForName;
        }

        public string Name
        {
            get { return _services.GetLocalizedString(_resourceKeyForName); }
        }

        public int ImageIndex
        {
            get { return (int)Icons.IconsIndex.MobilePoliciesGroupNode; }
        }

        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        public bool ShowChildrenInTree
        {
            get { return true; }
        }

        public bool CanSearch
        {
            get { return false; }
        }

        /// <summary>
        /// The ID function runs each time children are requested, but the projection is lazy:
        /// PolicyListNode objects are created as the caller enumerates, so enumerating twice builds
        /// the nodes twice.
        /// </summary>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            return _getPolicyIDs(_services).Select(node => (IMobileTreeListNode)new PolicyListNode(node));
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            // PolicyListNode will add the data.
            // The add column delegate doesn't know which list key to use
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            PolicyListNode.AddDefaultColumns(addColumnDelegate, true);
        }

        public void HandleProperties(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs args = null;
            // Only proceeds when the event arguments are recognized as console arguments;
            // otherwise the click does nothing.
            if ((args = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                // lets just grab the first device and pass it's name to the policy form
                var devices = _services.GetTreeNodes(args);
                // Only the first selected node's name is passed, so any other selected nodes are
                // ignored; with none selected, no form opens.
                if (devices.Length > 0)
                {
                    var policyNode = devices[0];

                    var policies = new Mobile.WinUI.Policies.PoliciesForm(_services, policyNode.Name);

                    policies.ShowDialog();
                    // Runs after ShowDialog returns, so the refresh reflects whatever the user
                    // changed in the form.
                    _services.RefreshMobilePoliciesWindow();
                }
            }
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            menu.Add(
                "@" + _services.GetLocalizedString("ContextMenu_ViewPolicies"),
                HandleProperties,
                true,
                true,
                false);
        }

        public bool DeleteSupported()
        {
            return false;
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            // DeleteSupported returns false, so this path always throws if reached.
            throw new Exception("Unexpectedly in HandleDelete");
        }

        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false; // No list view columns
        }

        #endregion
    }
}
