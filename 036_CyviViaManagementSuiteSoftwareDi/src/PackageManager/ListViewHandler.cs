/*
 * Wraps a Windows Forms ListView to answer selection questions by walking its Items and reading
 * each item's Selected flag. SelectedItem, SelectedItemIndex and SelectedItemTag all build on the
 * count, so they only give an item when exactly one is selected. Instances come only from
 * GetInstance, and several handlers may wrap the same list because none keeps state besides the
 * reference.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
    /// <summary>
    /// This class is a handler class for a listview control
    /// </summary>
    public class ListViewHandler
    {
        #region Private members ======================================================
        /// <summary>
        /// Stays null when the constructor is given null, and every member then throws on first
        /// use.
        /// </summary>
        System.Windows.Forms.ListView LView { get; set; }
        #endregion


        #region Public properties ====================================================
        public System.Windows.Forms.ListViewItem SelectedItem
        {
            get
            {
                // Counting first means SelectedItem returns null for zero or for two or more
                // selections; the list is scanned twice per call.
                if (IsOneItemSelected)
                {
                    foreach (System.Windows.Forms.ListViewItem item in LView.Items)
                    {
                        if (item.Selected)
                        {
                            return item;
                        }
                    }
                }
                return null;
            }
        }
        public int SelectedItemCount
        {
            get
            {
                int count = 0;
                foreach (System.Windows.Forms.ListViewItem item in LView.Items)
                {
                    if (item.Selected)
                        count++;
                }
                return count;
            }
        }
        public bool IsOneItemSelected
        {
            get
            {
                return (SelectedItemCount == 1);
            }
        }

        public bool IsMoreThanOneItemSelected
        {
            get
            {
                return (SelectedItemCount > 1);
            }
        }
        public int SelectedItemIndex
        {
            get
            {
                // Throws NullReferenceException unless exactly one item is selected, so callers
                // check IsOneItemSelected first; the same holds for SelectedItemTag.
                return SelectedItem.Index;
            }
        }
        public object SelectedItemTag
        {
            get
            {
                return SelectedItem.Tag;
            }
        }
        #endregion


        #region Public methods =======================================================
        public static ListViewHandler GetInstance(System.Windows.Forms.ListView list)
        {
            return new ListViewHandler(list);
        }

        public void ClearAllSelections()
        {
            // Clears the SelectedItems collection and then also sets every item's Selected flag to
            // false.
            LView.SelectedItems.Clear();
            foreach (System.Windows.Forms.ListViewItem item in LView.Items)
            {
                item.Selected = false;
            }
        }
        #endregion

        
        #region Private methods ======================================================
        /// <summary>
        /// This shouldn't be called directly.  Useful if you want to create 2 handlers for 1 list view
        /// </summary>
        /// <param name="list"></param>
        private ListViewHandler(System.Windows.Forms.ListView list)
        {
            if(list != null)
                LView = list;
        }
        #endregion
    }
}
