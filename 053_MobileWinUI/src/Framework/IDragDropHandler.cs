/*
 * Handles drag-and-drop in the console tree list. GetDragDropEffects decides which effect a drag
 * over a node gets, and DragDrop performs the drop. Both get the drag event, the node collection,
 * the console wrapper, the target node and the services.
 */
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;

namespace Mobile.WinUI.Framework
{
    public interface IDragDropHandler
    {
        void DragDrop(DragEventArgs e, TreeListNodeCollection nodes, MobileTreeListNodeWrapper treeListNodeWrapper, IMobileTreeListNode node, IMobileServices services);
        DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes, MobileTreeListNodeWrapper treeListNodeWrapper, IMobileTreeListNode node, IMobileServices services);
    }
}
