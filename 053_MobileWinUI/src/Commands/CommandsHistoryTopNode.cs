/*
 * The top "command history" tree node, which groups two fixed child nodes: GetDeviceTreeNode and
 * WipedDeviceTreeNode. It has no columns, column data or menu items of its own, and it reports
 * that deletion is unsupported. Initialize must run before Name is read, because Name localizes
 * through the stored services.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Mobile.WinUI.Framework;
using Mobile.Public;

using CyviVia.ManagementSuite.WinConsole;

namespace Mobile.WinUI.Commands
{
    class CommandsHistoryTopNode : IMobileTreeListNode
    {
        private IMobileServices _services;

        public bool SortChildren
        {
            get { return true; }
        }

        public void Initialize(IMobileServices mobileServices)
        {
            _services = mobileServices;
        }

        public string Name
        {
            get { return _services.GetLocalizedString("TreeNode_CommandHistory"); }
        }

        public int ImageIndex
        {
            // Fixed index 7 into the console's image list, used for both the normal and the
            // selected state.
            get { return 7; }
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

        public IEnumerable<IMobileTreeListNode> GetChildNodes()
        {
            // New child instances are built on every call, so no child state carries over between
            // calls.
            return new List<IMobileTreeListNode>()
            {
                new GetDeviceTreeNode(),
                new WipedDeviceTreeNode()
            };
        }

        public void GetColumns(AddColumnDelegate addColumnDelegate)
        {
        }


        public void GetColumnData(AddColumnDataDelegate addColumnDataDelegate)
        {
        }

        public void GetContextMenuItems(WinConsoleContextMenu menu)
        {
        }

        /// <summary>
        /// Always false. HandleDelete below throws if it is reached anyway.
        /// </summary>
        public bool DeleteSupported()
        {
            return false;
        }

        public void HandleDelete(IMobileTreeListNode[] nodes)
        {
            // Throws unconditionally. This node never deletes anything.
            throw new Exception("Unexpectedly in HandleDelete");
        }

        public bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> newList)
        {
            newList = new List<IMobileTreeListNode>();
            return false;
        }
    }
}
