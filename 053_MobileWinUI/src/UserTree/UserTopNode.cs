/*
 * Tree node that gathers every user's devices into one flat list of DeviceListNode children, shown
 * in the list pane rather than expanded in the tree. The list uses the default device columns plus
 * a user column. Initialize must run before Name or GetChildNodes, since both read the services it
 * stores. Deletion, context menu entries and per-node column data are not offered.
 */
using System;
using System.Collections.Generic;
using Mobile.Public;
using System.Collections;
using Mobile.WinUI.Framework;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.WinUI.Policies;
using System.Windows;
using System.Resources;
using System.Linq;

namespace Mobile.WinUI.UserTree
{
    class UserTopNode : IMobileTreeListNode
    {
        IMobileServices _services = null;

        public bool SortChildren
        {
            get
            {
                return false;
            }
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        public string Name
        {
            get
            {
                return _services.GetLocalizedString("TreeNode_UserTopNode");
            }
        }

        public int ImageIndex
        {
            get
            {
                return (int)Icons.IconsIndex.UsersFolder;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }

        public bool ShowChildrenInTree
        {
            get
            {
                return false;
            }
        }

        public bool CanSearch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Makes one service call for the user names and one more per user, so N users cost N+1
        /// calls; users with no devices add nothing, and devices appear grouped by user in the
        /// order the names came back.
        /// </summary>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            List<IMobileTreeListNode> childNodes = new List<IMobileTreeListNode>();

            string[] users = _services.GetMobileWSInstance().GetUsersNames();
            foreach (string user in users)
            {
                childNodes.AddRange(_services.GetMobileWSInstance().GetDevicesForUserName(user).Select((DeviceUIData deviceUIData) =>
                {
                    return (IMobileTreeListNode)new DeviceListNode(deviceUIData);
                }));
            }

            return childNodes;
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            DeviceListNode.AddDefaultColumns(addColumnDelegate, showOwner: true);
        }

        public bool DeleteSupported()
        {
            return false;
        }

        /// <summary>
        /// DeleteSupported returns false, so reaching this method is treated as an error and
        /// throws.
        /// </summary>
        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            throw new Exception("Unexpectedly in HandleDelete");
        }

        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = null;

            return false;
        }
    }
}
