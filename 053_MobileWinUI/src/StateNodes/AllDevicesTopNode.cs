/*
 * Node that groups the device views: GetChildNodes returns a device list over all devices and the
 * user tree node, and these appear as branches of the tree. It has no columns, menu, search or
 * delete of its own. Initialize supplies the services object that Name needs for its localized
 * label.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole;

using Mobile.WinUI.UserTree;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.StateNodes
{
    /// <summary>
    /// top node in the TreeView
    /// </summary>
    public class AllDevicesTopNode : IMobileTreeListNode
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

        /// <summary>
        /// initialize the data object
        /// </summary>
        /// <param name="mobileServices"></param>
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
                // Throws NullReferenceException until Initialize has been called.
                return _services.GetLocalizedString("TreeNode_AllDevicesTopNode");
            }
        }

        /// <summary>
        /// The non-expanded image
        /// </summary>
        public int ImageIndex
        {
            get
            {
                // A fixed index different from the one the wiped-devices and discovery-runs nodes
                // use; the same image is shown when selected.
                return 3;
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
        /// show the children
        /// </summary>
        public bool ShowChildrenInTree
        {
            get
            {
                // Unlike the wiped-devices and discovery-runs nodes, these children appear as
                // branches in the tree.
                return true;
            }
        }

        /// <summary>
        /// handles search
        /// </summary>
        public bool CanSearch
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// child nodes
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // Each call builds a new list with new child objects, devices first, then users. The
            // device node gets a label key and a delegate that fetches every device through
            // whatever services object it is handed, so no web-service call is made while this
            // list is built.
            return new List<IMobileTreeListNode>()
            {
                new DeviceListTreeNode("TreeNode_Devices", services => services.GetMobileWSInstance().GetAllDevices()),
                new UserTree.UserTopNode()
            };
        }

        /// <summary>
        /// unimplemented
        /// </summary>
        /// <param name="addColumnDataDelegate"></param>
        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        /// <summary>
        /// unimplemented
        /// </summary>
        /// <param name="addColumnDelegate"></param>
        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
        }

        /// <summary>
        /// not implemented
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
            // Always throws; DeleteSupported returns false.
            throw new Exception("Unexpectedly in HandleDelete");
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
            // An empty out list with false: the pane's items are not replaced.
            newList = new List<IMobileTreeListNode>();
            return false;
        }
        #endregion
    }
}
