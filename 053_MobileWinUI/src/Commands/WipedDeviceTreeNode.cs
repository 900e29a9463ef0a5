/*
 * Tree node for wiped devices, with a localized label, a fixed icon, hidden children, no context
 * menu and no delete. Initialize must be called with the services object before Name or
 * GetChildNodes, because both read _services and throw NullReferenceException while it is null.
 * Its children are WipedDeviceListNode objects built from the web service's wiped-device records.
 * The columns it reports also come from WipedDeviceListNode, so they describe those children
 * rather than this node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.WinUI.Commands;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Commands
{
    class WipedDeviceTreeNode : IMobileTreeListNode
    {
        private Framework.IMobileServices _services;

        #region Public Properties
        public bool SortChildren
        {
            get
            {
                return true;
            }
        }

        public void Initialize(Framework.IMobileServices mobileServices)
        { 
            _services = mobileServices;
        }
        #endregion

        #region IMobileTreeListNode implementation

        /// <summary>
        /// The name of the node in the tree
        /// </summary>
        public string Name
        {
            get
            {
                return _services.GetLocalizedString("TreeNode_WipeDevice");
            }
        }

        /// <summary>
        /// The non-expanded image
        /// </summary>
        public int ImageIndex
        {
            get
            {
                // The same fixed index as the discovery-runs node; SelectedImageIndex returns it
                // too, so the icon does not change on selection.
                return 7;
            }
        }

        /// <summary>
        /// The expanded image
        /// </summary>
        public int SelectedImageIndex
        {
            get
            {
                return ImageIndex;
            }
        }

        /// <summary>
        /// show the children in the TreeView
        /// </summary>
        public bool ShowChildrenInTree
        {
            get
            {
                // Children are not added as branches in the tree; they come from GetChildNodes and
                // are described by the columns below.
                return false;
            }
        }

        /// <summary>
        /// handles search
        /// </summary>
        public bool CanSearch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// returns the child objects
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // The web-service call runs when GetChildNodes is called, but the select is deferred,
            // so new WipedDeviceListNode objects are created every time the returned sequence is
            // enumerated.
            var result = from wipedDeviceInfo in _services.GetMobileWSInstance().GetWipedDevicesInfo()
                         select new WipedDeviceListNode(wipedDeviceInfo) as IMobileTreeListNode;
            return result;
        }

        /// <summary>
        /// returns the column data for this object
        /// </summary>
        /// <param name="addColumnDataDelegate"></param>
        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            WipedDeviceListNode.AddDefaultColumns(addColumnDelegate);
        }

        /// <summary>
        /// returns the popup menu used when the user right-clicks on the node
        /// </summary>
        /// <param name="menu"></param>
        public void GetContextMenuItems(CyviVia.ManagementSuite.WinConsole.WinConsoleContextMenu menu)
        {
        }

        public bool DeleteSupported()
        {
            return false;
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            // Always throws; DeleteSupported returns false, so this node reports that it has no
            // delete action.
            throw new Exception("Unexpectedly in HandleDelete");
        }

        /// <summary>
        /// not implemented
        /// </summary>
        /// <param name="addColumnDataDelegate"></param>
        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }


        /// <summary>
        /// Called when TreeViewMessage.ShowListItems is received
        /// </summary>
        /// <param name="List">The list of items in the right hand pane</param>
        /// <param name="newList">The list you return, if you want to modify the right hand pane</param>
        /// <returns>true if newList contains a new list; false otherwise</returns>
        /// <remarks>
        /// This is different than having separate nodes for each device because of performance.
        /// </remarks>
        public bool OnShowListItems(System.Collections.ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            // An empty out list together with false leaves the existing items as they are.
            newList = new List<IMobileTreeListNode>();
            return false;
        }
        #endregion
    }
}
