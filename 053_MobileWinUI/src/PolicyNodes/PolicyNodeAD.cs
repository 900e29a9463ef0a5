/*
 * Shows one directory source as a leaf node whose list view holds that source's policy
 * assignments. The console calls Initialize first to hand over the services object. GetChildNodes
 * then cuts the prefix off the node's name, asks the mobile web service for that source's
 * assignments, and wraps each one as a user node or a group node. The node is never expanded in
 * the tree and cannot be deleted. It offers one context menu entry, which opens the user policies
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Mobile.WinUI.Framework;
using Mobile.WinUI.Policies;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public;
namespace Mobile.WinUI.PolicyNodes
{
    public class PolicyNodeAD : IMobileTreeListNode
    {
        IMobileServices _services { get; set; }
        string _name { get; set; }
        /// <summary>
        /// GetChildNodes cuts the first seven characters off this string without checking them;
        /// seven is the length of the literal it uses.
        /// </summary>
        public PolicyNodeAD(string AuthenticationSource) 
        {
            _name = AuthenticationSource;
        }
        #region IMobileTreeListNode Members

        public bool SortChildren
        {
            get { return true; }
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        /// <summary>
        /// Name of the Node
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// ImageIndex to display, returns the index into the ImageList returned
        /// by the Services.GetTreeNodeImageList
        /// </summary>
        public int ImageIndex
        {
            get { return 22; }
        }

        /// <summary>
        /// SelectedImageIndex to display, returns the index into the ImageList returned
        /// by the Services.GetTreeNodeImageList
        /// </summary>
        public int SelectedImageIndex
        {
            get { return ImageIndex; }
        }

        /// <summary>
        /// Does this node have child nodes that should be displayed in the
        /// tree?
        /// </summary>
        public bool ShowChildrenInTree
        {
            get { return false; }
        }

        public bool CanSearch
        {
            get { return true; }
        }

        public bool DeleteSupported()
        {
            return false;
        }

        /// <summary>
        /// DeleteSupported returns false for this node, and reaching this method throws.
        /// </summary>
        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            throw new Exception("Unexpectedly in HandleDelete");
        }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            List<IMobileTreeListNode> nodes = new List<IMobileTreeListNode>();
            // Substring drops the first seven characters whether or not they match the literal,
            // and a name shorter than seven characters throws ArgumentOutOfRangeException.
            // _services must already be set by Initialize.
            List<AssignedPolicy> assignments = _services.GetMobileWSInstance().GetPoliciesAssignment(_name.Substring("ldap://".Length));
            foreach (AssignedPolicy assignment in assignments)
            {
                // EntryType is upper-cased before the comparison, so "user" or "User" give an
                // AssignmentNode with image 20. Any other entry type, such as a group, gives an
                // AssignmentGroupNode with image 21.
                nodes.Add(assignment.ADUserInfo.EntryType.ToUpper().Equals("USER")
                    ? (IMobileTreeListNode)new AssignmentNode(assignment, false, 20)
                    : new AssignmentGroupNode(assignment, false, 21));
            }
            return nodes;
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        /// <summary>
        /// Returns false with an empty list, whereas PolicyAssignmentTopNode returns true with the
        /// assignments of all listed sources.
        /// </summary>
        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }

        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate, bool showOwner)
        {
            List<string> columns = new List<string>();
            columns.Add("Column_UserName");
            columns.Add("Column_PolicyName");
            DefaultColumnSizes.AddColumns(addColumnDelegate, 100, columns.ToArray());
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            AssignmentNode.AddDefaultColumns(addColumnDelegate, true);
        }

        private void HandleViewAssignments(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs args = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs);
            if (args != null)
            {
                // Only whether the console reports at least one node matters here. The nodes are
                // not passed to the form, which gets just the services object.
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(args);
                if (nodes.Length > 0)
                {
                    UserPoliciesForm form = new UserPoliciesForm(_services);
                    form.ShowDialog();
                }
            }
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            menu.Add("@" + _services.GetLocalizedString("ContextMenu_ViewAssignments"), new EventHandler(HandleViewAssignments), false, true, false);
        }

        #endregion
    }
}
