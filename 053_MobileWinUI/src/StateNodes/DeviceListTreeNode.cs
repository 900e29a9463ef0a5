using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

using CyviVia.ManagementSuite.WinConsole;

using Mobile.Public;
using Mobile.WinUI.Framework;
using Mobile.WinUI.Settings;
using Mobile.WinUI.UserTree;

namespace Mobile.WinUI.StateNodes
{
    /// <summary>
    /// Acts as a console tree entry whose list view shows devices. Its label is a localized
    /// resource string, and its list items come from the device-fetching delegate given at
    /// construction. Initialize must be called before Name or GetChildNodes, since both read the
    /// services it stores. The node has no context menu and does not support delete. Its children
    /// are shown only in the list, not in the tree.
    /// </summary>
    public class DeviceListTreeNode : IMobileTreeListNode
    {
        private IMobileServices _services = null;
        private Func<IMobileServices, DeviceUIData[]> _getDevices = null;
        private string _resourceKeyForName = null;

        public bool SortChildren
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The delegate is kept and run on every GetChildNodes call, so each listing fetches
        /// current data instead of reusing a cached array.
        /// </summary>
        public DeviceListTreeNode(string resourceKeyForName, Func<IMobileServices, DeviceUIData[]> getDevices)
        {
            _getDevices = getDevices;
            _resourceKeyForName = resourceKeyForName;
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        #region IMobileTreeListNode Members

        public string Name
        {
            get
            {
                return _services.GetLocalizedString(_resourceKeyForName);
            }
        }

        public int ImageIndex
        {
            get
            {
                return 3;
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

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // The delegate runs now, but wrapping each device in a DeviceListNode is deferred
            // until the result is enumerated. Each enumeration builds new node objects.
            return _getDevices(_services).Select(node => (IMobileTreeListNode)new DeviceListNode(node));
        }

        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
            // Column headers are defined by DeviceListNode.AddDefaultColumns, called with true.
            // This node adds no column data of its own.
            DeviceListNode.AddDefaultColumns(addColumnDelegate, true);
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
            // There are no context menu items for the DeviceListTreeNode class.
        }

        public bool DeleteSupported()
        {
            // DeleteSupported() needs to return false since HandleDelete(IMobileTreeListNode[] nodes) is not expected to be called.
            return false;
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            // HandleDelete(IMobileTreeListNode[]) should not be called since the parent node does not expect its child to ever be deleted.
            throw new Exception("Unexpectedly in HandleDelete");
        }

        /// <summary>
        /// Always returns false with an empty replacement list; the list passed in is not read.
        /// </summary>
        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }

        #endregion
    }
}
