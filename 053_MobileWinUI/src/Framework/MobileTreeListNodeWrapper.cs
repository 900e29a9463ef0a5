/*
 * Adapts an IMobileTreeListNode to the console's TreeListNode, so that the tree, the list view,
 * the context menu and drag and drop all defer to the wrapped node. The constructor hands the node
 * the shared services instance before copying its name and image indexes, so the node is set up
 * before any of its properties are read. Children are wrapped lazily in this same type, with the
 * same drag-drop handler. They go into the tree when the node asks for that, and into the list
 * otherwise. Column headers and row data are joined by the same key strings, with a name column as
 * the fallback when the node supplies none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;

namespace Mobile.WinUI.Framework
{
    public class MobileTreeListNodeWrapper : TreeListNode
    {
        private const string DefaultNameKey = "Framework.DefaultName";
        private IMobileTreeListNode _node;
        /// <summary>
        /// May be null, in which case drag and drop fall back to the base class behaviour.
        /// </summary>
        private IDragDropHandler _dragDropHandler;
        private IMobileServices _services;

        public MobileTreeListNodeWrapper(IMobileTreeListNode node, IDragDropHandler dragDropHandler)
        {
            _node = node;
            _dragDropHandler = dragDropHandler;
            _services = MobileServices.GetInstance();
            // Must run before Name and the image indexes are read below, since those values come
            // from the node.
            _node.Initialize(_services);
            Text = _node.Name;
            ImageIndex = _node.ImageIndex;
            SelectedImageIndex = _node.SelectedImageIndex;
        }

        public IMobileTreeListNode GetNode()
        {
            return _node;
        }

        protected override void OnShowTreeNodes()
        {
            // The Count check stops the children from being added a second time when the tree asks
            // again, for example on a later expansion.
            if (_node.ShowChildrenInTree && Nodes.Count == 0)
            {
                foreach (IMobileTreeListNode childNode in _node.GetChildNodes())
                {
                    Nodes.Add(new MobileTreeListNodeWrapper(childNode, _dragDropHandler));
                }
            }
        }

        public override bool CanSearch
        {
            get
            {
                return _node.CanSearch;
            }
        }

        public bool DeleteSupported
        {
            get
            {
                return _node.DeleteSupported();
            }
        }

        /// <summary>
        /// Collects the wrapped node of every selected wrapper and forwards them all in one call to
        /// the first node's HandleDelete; an empty array calls nothing.
        /// </summary>
        public void HandleDelete(MobileTreeListNodeWrapper[] nodes)
        {
            var nodesToDelete = new List<IMobileTreeListNode>();

            foreach (MobileTreeListNodeWrapper node in nodes)
            {
                nodesToDelete.Add(node._node);
            }

            if (nodesToDelete.Count > 0)
            {
                //Note: there is flaw in UX that all selected nodes do not need to be
                //      of same type. However the current API doesn't allow me to find
                //      the type of individual node in multi selected nodes.
                nodesToDelete[0].HandleDelete(nodesToDelete.ToArray());
            }
        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            // Runs once per column the node reports. The key names the column and is also passed
            // to GetLocalizedString for the header text, so it must match the keys the node later
            // reports in GetColumnData.
            _node.GetColumns(delegate(string keyInDataMapAndResourceIdForDisplayName, int requestedWidthInPixels)
            {
                string displayName = _services.GetLocalizedString(keyInDataMapAndResourceIdForDisplayName);

                listView.Columns.Add(new string[1] { keyInDataMapAndResourceIdForDisplayName }, displayName, requestedWidthInPixels);
            });

            // A node that reports no columns gets one column under DefaultNameKey that spans the
            // list width, matching the fallback in ListViewData.
            if (listView.Columns.Count == 0)
            {
                listView.Columns.Add(new string[1] { DefaultNameKey }, _services.GetLocalizedString("Column_Name"), listView.Width);
            }
        }

        protected override void OnShowListItems(ArrayList items)
        {
            IEnumerable<IMobileTreeListNode> modListItems;

            // The node object tells us what to put in the ListView, so it may override this implementation.
            if (_node.OnShowListItems(items, out modListItems))
            {
                // The node's own list replaces whatever the base class put in items.
                items.Clear();

                foreach (IMobileTreeListNode subNode in modListItems)
                {
                    items.Add(new MobileTreeListNodeWrapper(subNode, _dragDropHandler));
                }
            }
            else if (!_node.ShowChildrenInTree)
            {
                // Replace default implementation.
                items.Clear();

                // When the node keeps its children out of the tree, the list shows them instead of
                // the default items.
                foreach (IMobileTreeListNode subNode in _node.GetChildNodes())
                {
                    items.Add(new MobileTreeListNodeWrapper(subNode, _dragDropHandler));
                }
            }
        }

        public override object ListViewData
        {
            get
            {
                // Maps each column key to its cell text, using the same keys that named the
                // columns in OnInitializeColumns.
                var columnData = new Hashtable();

                _node.GetColumnData(delegate(string keyInDataMap, string data)
                {
                    // Hashtable.Add throws ArgumentException if the node reports the same key
                    // twice.
                    columnData.Add(keyInDataMap, data);
                });

                // With no column data, the node's Name fills the fallback column, so a node that
                // reports nothing still shows its name.
                if (columnData.Keys.Count == 0)
                {
                    columnData.Add(DefaultNameKey, _node.Name);
                }

                return columnData;
            }
        }

        public override object ListViewSortData
        {
            get
            {
                var editableNode = _node as IMobileSortedTreeListNode;

                if (editableNode != null)
                {
                    // ListViewData builds a new Hashtable on every read, so EditColumnSortData
                    // changes only this sort copy and not the displayed data.
                    Hashtable data = (Hashtable)ListViewData;
                    editableNode.EditColumnSortData(data);
                    return data;
                }

                return base.ListViewSortData;
            }
        }

        public override bool SortChildren
        {
            get
            {
                return _node.SortChildren;
            }
        }

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            _node.GetContextMenuItems(menu);
        }

        private delegate void NoArgReturnNothingDelegate();

        /// <summary>
        /// Returns the args only when they are WinconsoleEventArgs with bFirstHandler set and a
        /// non-null Nodes; any other input, including null, gives null.
        /// </summary>
        public static WinconsoleEventArgs IsValidWinConsoleEventArgs(EventArgs eventArgs)
        {
            if (eventArgs is WinconsoleEventArgs)
            {
                var winconsoleEventArgs = eventArgs as WinconsoleEventArgs;

                if (winconsoleEventArgs == null || !winconsoleEventArgs.bFirstHandler || winconsoleEventArgs.Nodes == null)
                {
                    return null;
                }
                else
                {
                    return winconsoleEventArgs;
                }
            }
            else
            {
                return null;
            }
            
        }

        protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
        {
            if (_dragDropHandler == null)
            {
                base.DragDrop(e, nodes);
            }
            else
            {
                _dragDropHandler.DragDrop(e, nodes, this, _node, _services);
            }
        }

        protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
        {
            if (_dragDropHandler == null)
            {
                return base.GetDragDropEffects(e, nodes);
            }
            else
            {
                return _dragDropHandler.GetDragDropEffects(e, nodes, this, _node, _services);
            }
        }
    } 
}
