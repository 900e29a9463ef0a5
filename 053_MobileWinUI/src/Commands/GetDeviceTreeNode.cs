/*
 * Tree node for device-discovery runs, labelled from the TreeNode_GetDevices string. After
 * Initialize supplies the services object, GetChildNodes asks the web service for the run records
 * and wraps each one in a GetDevicesListNode. GetColumns borrows that class's default columns, so
 * the list shows the runs' fields. The node has no context menu, cannot be deleted, and keeps its
 * children out of the tree branches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Commands
{
    /// <summary>
    /// node listing the device discovery runs
    /// </summary>
    class GetDeviceTreeNode : IMobileTreeListNode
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
            // Must run before Name or GetChildNodes, since both dereference _services.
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
                return _services.GetLocalizedString("TreeNode_GetDevices");
            }
        }

        /// <summary>
        /// The non-expanded image
        /// </summary>
        public int ImageIndex
        {
            get
            {
                // Shares its fixed index with the wiped-devices node, and the selected image is
                // the same.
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
            // The records are fetched at call time. Each enumeration of the returned sequence
            // builds fresh GetDevicesListNode wrappers, so enumerating one result twice yields
            // different objects.
            var result = from info in _services.GetMobileWSInstance().Get_GetDevices_Info()
                         select new GetDevicesListNode(info) as IMobileTreeListNode;
            return result;
        }

        /// <summary>
        /// not implemented
        /// </summary>
        /// <param name="addColumnDataDelegate"></param>
        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        /// <summary>
        /// returns the columns for the child objects
        /// </summary>
        /// <param name="addColumnDelegate"></param>
        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            // These are the columns of GetDevicesListNode, matching the children produced above.
            GetDevicesListNode.AddDefaultColumns(addColumnDelegate);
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
            // Unconditional throw, consistent with DeleteSupported returning false.
            throw new Exception("Unexpectedly in HandleDelete");
        }

        /// <summary>
        /// Called when TreeViewMessage.ShowListItems is received
        /// </summary>
        /// <param name="List">The list of items in the right hand pane</param>
        /// <param name="newList">The list you return, if you want to modify the right hand pane</param>
        /// <returns>true if newList contains a new list; false otherwise</returns>
        public bool OnShowListItems(System.Collections.ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            // No replacement list is offered, so false is returned.
            newList = new List<IMobileTreeListNode>();
            return false;
        }
        #endregion
    }
}
