/*
 * An optional extension of the tree node contract that lets a node override the sort key for each
 * column.
 */
using System.Collections;

namespace Mobile.WinUI.Framework
{
    /// <summary>
    /// This interface provides the ability to sort a list based on its column data.
    /// </summary>
    public interface IMobileSortedTreeListNode : IMobileTreeListNode
    {
        /// <summary>
        /// Entries are keyed by column id. A node overwrites the ones it wants sorted by typed
        /// value rather than by display text.
        /// </summary>
        void EditColumnSortData(Hashtable columnSortData);
    }
}
