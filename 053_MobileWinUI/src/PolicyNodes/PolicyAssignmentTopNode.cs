/*
 * Acts as the top tree node for policy assignments. It lists every directory authentication source
 * as a PolicyNodeAD child. When the console shows its list, it gathers the assignments of every
 * listed source into one flat list. Initialize must run before Name or any data method, because
 * both the localized name and the web service come from the services object it stores. The columns
 * and the view-assignments menu entry match those of the child nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using Mobile.WinUI.Framework;
using Mobile.WinUI.Policies;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public;
namespace Mobile.WinUI.PolicyNodes
{
    public class PolicyAssignmentTopNode : IMobileTreeListNode
    {
        private IMobileServices _services;
        private string _resourceKeyForName;

        public bool SortChildren
        {
            get { return true; }
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        public PolicyAssignmentTopNode(string resourceKeyForName)
        {
            _resourceKeyForName = resourceKeyForName;
        }

        /// <summary>
        /// The name is looked up on every read instead of being cached, so a missing Initialize
        /// call fails here with a null reference.
        /// </summary>
        public string Name
        {
            get { return _services.GetLocalizedString(_resourceKeyForName); }
        }

        public int ImageIndex
        {
            get { return 19; }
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
            get { return true; }
        }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // The wait cursor covers the directory query and is put back only after the loop
            // finishes.
            Cursor.Current = Cursors.WaitCursor;
            List<IMobileTreeListNode> nodes = new List<IMobileTreeListNode>();
            List<string> authentications = CyviVia.ManagementSuite.WinConsole.Users.ConGroups.ListAuthentications();
            // A null result from ListAuthentications leaves the node with no children instead of
            // failing.
            if (authentications != null)
            {
                foreach (string authentication in authentications)
                {
                    nodes.Add(new PolicyNodeAD(authentication));
                }
            }
            Cursor.Current = Cursors.Default;
            return nodes;
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            AssignmentNode.AddDefaultColumns(addColumnDelegate, false);
        }

        private void HandleViewAssignments(object sender, EventArgs eventArgs)
        {
            WinconsoleEventArgs args = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs);
            if (args != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(args);
                if (nodes.Length > 0)
                {
                    using (UserPoliciesForm form = new UserPoliciesForm(_services))
                    {
                        form.ShowDialog();
                    }
                }
            }
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            menu.Add("@" + _services.GetLocalizedString("ContextMenu_ViewAssignments"), new EventHandler(HandleViewAssignments), false, true, false);
        }

        public bool DeleteSupported()
        {
            return false;
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            throw new Exception("Unexpectedly in HandleDelete");
        }

        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            List<IMobileTreeListNode> nodes = new List<IMobileTreeListNode>();
            // The foreach casts each entry to TreeListNode. Its displayed text is cut the same way
            // PolicyNodeAD cuts its name: the first seven characters are dropped before the query.
            foreach (TreeListNode listNode in List)
            {
                // One web service call is made per listed source, so three listed sources cost
                // three calls, and their results are appended in list order.
                List<AssignedPolicy> assignments = _services.GetMobileWSInstance().GetPoliciesAssignment(listNode.Text.Substring("ldap://".Length));
                foreach (AssignedPolicy assignment in assignments)
                {
                    // This uses the same user/group split as PolicyNodeAD, but builds the nodes
                    // with true instead of false.
                    nodes.Add(assignment.ADUserInfo.EntryType.ToUpper().Equals("USER")
                        ? (IMobileTreeListNode)new AssignmentNode(assignment, true, 20)
                        : new AssignmentGroupNode(assignment, true, 21));
                }
            }
            // Returns true with the combined list; an empty List gives an empty list and still
            // returns true.
            newList = nodes;
            return true;
        }
    }
}
