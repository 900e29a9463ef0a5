/*
 * Top node of the mobility tree; it has no list columns, menu items or delete support of its own.
 * Initialize must be called with the services object before Name is read, because the name is
 * looked up through it from localized strings. GetChildNodes builds a new set of children on every
 * call. That set holds five device lists, each with a resource key for its title and a query
 * against the mobile web service, followed by the command history node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyviVia.ManagementSuite.WinConsole;

using Mobile.WinUI.Commands;
using Mobile.WinUI.Framework;
using Mobile.WinUI.StateNodes;

namespace Mobile.WinUI
{
    class RootNode : IMobileTreeListNode
    {
        private IMobileServices _services;

        public bool SortChildren
        {
            get
            {
                return true;
            }
        }

        public RootNode()
        {
        }

        /// <summary>
        /// Until this is called, _services is null and reading Name throws a
        /// NullReferenceException.
        /// </summary>
        public void Initialize( IMobileServices mobileServices )
        {
            _services = mobileServices;
        }

        public string Name
        {
            get
            {
                return _services.GetLocalizedString("TreeNode_MobilityTopNode");
            }
        }

        public int ImageIndex
        {
            get
            {
                // Fixed index into the tree's image list; SelectedImageIndex returns the same
                // value, so the icon does not change on selection.
                return 2;
            }
        }

        public int SelectedImageIndex
        {
            get
            {
                return this.ImageIndex;
            }
        }

        public bool ShowChildrenInTree
        {
            get { return true; }
        }

        public bool CanSearch
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // Each lambda takes a services object and chooses the web-service query that fills
            // that list. Adding another device view therefore takes one more entry here.
            return new List<IMobileTreeListNode>
            {
                new DeviceListTreeNode( "TreeNode_UserTopNode", s => s.GetMobileWSInstance().GetOwnedDevices() ),
                new DeviceListTreeNode( "TreeNode_RecentlyDiscovered", s => s.GetMobileWSInstance().GetRecentlyDiscoveredDevices() ),
                new DeviceListTreeNode( "TreeNode_NotOwnedDevices", s => s.GetMobileWSInstance().GetDevicesNotOwned() ),
                new DeviceListTreeNode( "TreeNode_WipePendingDevices", s => s.GetMobileWSInstance().GetDevicesAboutToBeWiped() ),
                new DeviceListTreeNode( "TreeNode_WipedDevices", s => s.GetMobileWSInstance().GetDevicesThatHaveBeenWiped() ),
                new CommandsHistoryTopNode(),
            };
        }

        public void GetContextMenuItems( WinConsoleContextMenu menu )
        {
        }

        public bool DeleteSupported()
        {
            return false;
        }

        /// <summary>
        /// DeleteSupported returns false, so callers are expected to check it first; this method
        /// always throws.
        /// </summary>
        public void HandleDelete( IMobileTreeListNode[] nodes )
        {
            throw new Exception( "Unexpectedly in HandleDelete" );
        }

        public void GetColumnData( AddColumnDataDelegate addColumnDataDelegate )
        {
        }

        public void GetColumns( AddColumnDelegate addColumnDelegate )
        {
        }

        public bool OnShowListItems( ArrayList List, out IEnumerable<IMobileTreeListNode> newList )
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }
    }
}
