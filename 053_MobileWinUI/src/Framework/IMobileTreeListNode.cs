/*
 * The contract each console tree or list node implements, along with the delegates it uses to
 * declare and fill columns. A node receives its services through Initialize before anything else.
 * It then supplies its name, images, children, column data and context-menu items. Delete support
 * is reported by DeleteSupported and carried out by HandleDelete.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CyviVia.ManagementSuite.WinConsole;

namespace Mobile.WinUI.Framework
{
    public interface IMobileTreeListNode
    {
        /// <summary>
        /// Must run before any member that localizes text or checks rights, because nodes store the
        /// services here.
        /// </summary>
        void Initialize(IMobileServices mobileServices);

        String Name { get; }

        Int32 ImageIndex { get; }
        Int32 SelectedImageIndex { get; }

        Boolean ShowChildrenInTree { get; }
        Boolean CanSearch { get; }

        /// <summary>
        /// Indicates if the list items shown in the UI should be sortable.
        /// </summary>
        Boolean SortChildren { get; }

        IEnumerable<IMobileTreeListNode> GetChildNodes();

        /// <summary>
        /// Called with a delegate that takes a column key and its display text. Every key should
        /// match one declared through AddColumnDelegate.
        /// </summary>
        void GetColumnData(AddColumnDataDelegate addColumnDataDelegate);
        void GetColumns(AddColumnDelegate addColumnDelegate);

        void GetContextMenuItems(WinConsoleContextMenu menu);

        bool DeleteSupported();
        void HandleDelete(IMobileTreeListNode[] nodes);

        bool OnShowListItems(ArrayList List, out IEnumerable<IMobileTreeListNode> listItems);
    }

    public delegate void AddColumnDataDelegate(String keyInDataMap, String data);
    /// <summary>
    /// The column key is also the resource id for its header text.
    /// </summary>
    public delegate void AddColumnDelegate(String keyInDataMapAndResourceIdForDisplayName, Int32 widthInPixelsRelative);
    /// <summary>
    /// Describes one context-menu action, which receives the selected nodes when chosen.
    /// </summary>
    public delegate void AddContextMenuItemDelegate(String resourceKey, Boolean supportsMultiSelect, 
        Boolean enabled, Boolean isDefault, Action<IMobileTreeListNode[]> contextMenuAction);
}
