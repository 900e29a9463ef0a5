/*
 * When a context menu opens over a grid row that is not yet selected, replaces the grid's
 * selection with that row and makes it the current row. Clicks outside a row, and clicks on a row
 * that is already selected, leave the selection as it is.
 */
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace CyviVia.ManagementSuite.Controls.Extensions
{
    public static class RadContextMenuExtensions
    {
        public static void HandleOpenedEvent(this RadContextMenu menu, GridViewDataControl radGridView)
        {
            // Ensure that only a row of the RadGridView was clicked to open the RadContextMenu
            GridViewRow row = menu.GetClickedElement<GridViewRow>();

            if (row == null)
            {
                return;
            }

            // If the clicked element (i.e. row) was already selected, i.e.- do nothing
            if (row.IsSelected)
            {
                // Returning here keeps a multi-row selection intact when the menu opens over one
                // of its rows.
                return;
            }

            // Otherwise, deselect all other rows and select the clicked on row
            radGridView.SelectedItems.Clear();
            row.IsCurrent = true;
            row.IsSelected = true;
        }
    }
}
