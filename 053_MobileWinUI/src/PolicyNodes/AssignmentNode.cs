/*
 * Shows one user-to-policy assignment as a row in the policy list, with user name, e-mail and
 * policy name columns, and offers deletion of assignments from its context menu. Initialize must
 * supply the services before the menu or the delete paths run. The menu entry calls the
 * event-based HandleDelete, which gathers the selected nodes from the console event and passes
 * them to the array overload. That overload asks the user to confirm, deletes each assignment
 * through the web service and refreshes the policies window. AssignmentGroupNode reuses all of
 * this and only adds IFolderItem.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public;
using Mobile.WinUI.Framework;
using System.Linq;

namespace Mobile.WinUI.PolicyNodes
{

    #region AssignmentNode
    public class AssignmentNode : IMobileTreeListNode
    {
        private IMobileServices _services;
        private AssignedPolicy _assignedPolicy;
        private bool _displayAD;
        private int _imageIndex;

        public bool SortChildren { get { return true; } }

        /// <summary>
        /// The values are only stored here; _displayAD later decides whether PrettyADName appends
        /// the domain server.
        /// </summary>
        public AssignmentNode( AssignedPolicy AssignedPolicy, bool DisplayAD, int ImageIndex )
        {
            _assignedPolicy = AssignedPolicy;
            _displayAD = DisplayAD;
            _imageIndex = ImageIndex;
        }

        public void Initialize( IMobileServices mobileServices )
        {
            _services = mobileServices;
        }

        /// <summary>
        /// Name returns the user's domain server, not the user name; the displayed user name comes
        /// from PrettyADName.
        /// </summary>
        public string Name { get { return _assignedPolicy.ADUserInfo.DomainServer; } }

        public int ImageIndex { get { return _imageIndex; } }
        public int SelectedImageIndex { get { return ImageIndex; } }
        public bool ShowChildrenInTree { get { return false; } }
        public bool CanSearch { get { return true; } }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            return null;
        }

        /// <summary>
        /// Drops everything up to and including the first '=' of the directory name and, when
        /// _displayAD is set, appends the domain server in upper case and in parentheses. Example:
        /// "CN=Admin" with domain "corp" gives "Admin (CORP)". A name without '=' is returned
        /// unchanged and never gets the domain suffix.
        /// </summary>
        private string PrettyADName
        {
            get
            {
                int n = _assignedPolicy.ADUserInfo.Name.IndexOf('=') + 1;
                if (n == 0)  // "-1+1" = 0
                {
                    return _assignedPolicy.ADUserInfo.Name;
                }
                else
                {
                    return _assignedPolicy.ADUserInfo.Name.Substring( n ) + ( _displayAD ? " (" + _assignedPolicy.ADUserInfo.DomainServer.ToUpper( ) + ")" : "");
                }
            }
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
            addColumnDataDelegate("Column_UserName", PrettyADName);
            addColumnDataDelegate("Column_UserEmail", _assignedPolicy.ADUserInfo.EmailAddress);
            addColumnDataDelegate("Column_PolicyName", _assignedPolicy.PolicyInfo.PolicyName);
        }

        /// <summary>
        /// Registers the same three column keys that GetColumnData fills, passing 200 as the size
        /// for each.
        /// </summary>
        public static void AddDefaultColumns(AddColumnDelegate addColumnDelegate, bool showOwner)
        {
            List<string> columns = new List<string>();
            columns.Add("Column_UserName");
            columns.Add("Column_UserEmail");
            columns.Add("Column_PolicyName");
            DefaultColumnSizes.AddColumns(addColumnDelegate, 200, columns.ToArray());
        }

        /// <summary>
        /// Entry point for the context menu. When the event arguments are valid console arguments,
        /// it fetches the nodes they refer to and runs the array overload; an empty selection does
        /// nothing.
        /// </summary>
        public void HandleDelete( object sender, System.EventArgs eventArgs)
        {
            WinconsoleEventArgs wceArgs;

            if ((wceArgs = MobileTreeListNodeWrapper.IsValidWinConsoleEventArgs(eventArgs)) != null)
            {
                IMobileTreeListNode[] nodes = _services.GetTreeNodes(wceArgs).ToArray();
                if (nodes.Length > 0)
                {
                    HandleDelete(nodes);
                }
            }
        }

        /// <summary>
        /// A single node gets a message naming that user, and several nodes get a message with
        /// their count. Only on Yes is each assignment deleted by its MobilityADEntryDataID, one
        /// call per node, and the policies window is then refreshed once. Every node must be an
        /// AssignmentNode, since each one is cast to that type.
        /// </summary>
        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            string deleteText;
            if (nodes.Length == 1)
            {
                AssignmentNode node = nodes[0] as AssignmentNode;
                string text = _services.GetLocalizedString("Message_DeletePolicyAssociation");
                deleteText = string.Format(text, node.PrettyADName);
            }
            else
            {
                string text = _services.GetLocalizedString("Message_DeleteNPolicyAssociations");
                deleteText = string.Format(text, nodes.Length);
            }

            if (DialogResult.Yes == _services.MessageBox(deleteText, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                IMobileWebService ws = _services.GetMobileWSInstance();
                foreach (IMobileTreeListNode iMobileNode in nodes)
                {
                    AssignmentNode node = (AssignmentNode)iMobileNode;
                    ws.DeleteADEntryPolicy(node._assignedPolicy.MobilityADEntryDataID );
                }
                _services.RefreshMobilePoliciesWindow();
            }
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
        }

        public bool DeleteSupported()
        {
            return false;
        }

        /// <summary>
        /// The delete entry is added only when RightCheckEditSettings returns true.
        /// </summary>
        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            if (_services.RightCheckEditSettings())
            {
                menu.Add("@" + _services.GetLocalizedString("ContextMenu_Delete"), new System.EventHandler(HandleDelete), true, true, false);
            }
        }

        /// <summary>
        /// Leaves the list as it is by returning false with an empty replacement list.
        /// </summary>
        public bool OnShowListItems(System.Collections.ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }
    }

    public class AssignmentGroupNode : AssignmentNode, IFolderItem
    {
        public AssignmentGroupNode( AssignedPolicy AssignedPolicy, bool DisplayAD, int ImageIndex )
            : base( AssignedPolicy, DisplayAD, ImageIndex )
        {

        }
    }
    #endregion
}
