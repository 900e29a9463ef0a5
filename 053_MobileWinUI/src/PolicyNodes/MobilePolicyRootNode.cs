/*
 * Supplies the fixed top node of the mobile policy tree, which lists three child nodes (policy
 * assignment, all policies and configurations) and offers no search, sorting, context menu, delete
 * or list columns. Initialize must run before Name or GetChildNodes, since both read the services
 * object it stores.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.PolicyNodes
{
    internal class MobilePolicyRootNode : IMobileTreeListNode
    {
        /// <summary>
        /// Set only by Initialize and null until then, so Name and GetChildNodes would throw a
        /// NullReferenceException if called first.
        /// </summary>
        private IMobileServices _services;

        #region IMobileTreeListNode Members

        public bool SortChildren
        {
            get { return false; }
        }

        public MobilePolicyRootNode()
        {
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        public string Name
        {
            get { return _services.GetLocalizedString("TreeNode_MobilePoliciesTopNode"); }
        }

        public int ImageIndex
        {
            get { return (int)Icons.IconsIndex.MobilePoliciesTopNode; }
        }

        public int SelectedImageIndex
        {
            get { return this.ImageIndex; }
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
        /// The localized default policy name and description are read once per call and captured by
        /// the lambda. The all-policies node runs that lambda later, against whatever services
        /// object it is handed, to fetch the policy IDs. Children always come back in this fixed
        /// order, and SortChildren being false keeps that order.
        /// </summary>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            var prettyDefaultpolicyName = _services.GetLocalizedString("Value_PrettyDefaultPolicyName");
            var prettyDefaultpolicyDescription = _services.GetLocalizedString("Value_PrettyDefaultPolicyDescription");
            return new List<IMobileTreeListNode>()
                {
                    new PolicyAssignmentTopNode("TreeNode_PolicyAssignmentTopNode"),
                    new AllPoliciesTopNode("TreeNode_Policies", 
                        services => services.GetMobileWSInstance().GetDevicePolicyIdentities(prettyDefaultpolicyName, prettyDefaultpolicyDescription)),
                    new ConfigurationsTopNode("TreeNode_Configurations")
                };
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            // No context menu available
        }

        public bool DeleteSupported()
        {
            return false;
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            // DeleteSupported returns false, so reaching this always throws.
            throw new Exception("Unexpectedly in HandleDelete");
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            // Not an IColumnData implementation
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            // no columns for this view: currently not used.
        }

        /// <summary>
        /// Always hands back an empty list and false, so this node adds no list view items.
        /// </summary>
        public bool OnShowListItems(System.Collections.ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false; // No list view columns
        }

        #endregion
    }
}
