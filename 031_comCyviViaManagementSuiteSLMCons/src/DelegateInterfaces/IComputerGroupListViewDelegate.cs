/*
 * Declares what a computer group list view exposes to its controller: the selected item's id,
 * filling the grid from an array of groups, and a lookup by name fragment.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
	/// <summary>
	/// The selected id can be both read and set, so the controller can move the selection.
	/// </summary>
	public interface IComputerGroupListViewDelegate
    {
        //************************************************************
        //  Properties
        //************************************************************

        /**
         * Members needed:
         * 1. int SelectedComputerGroupListItemId - getter setter for accessing item ID
         * */
        int SelectedComputerGroupListItemId { get; set; }

        //************************************************************
        //  Behavior
        //************************************************************

        /**
         * Sets the computer group list for data grid
         * @param slices: List of computer group
         * */
        void SetComputerGroupList(Console.Model.ComputerGroup[] slices);

        /**
         * Gets computer group by name
         * @param inPrefix: Name of the group
         * */
        Console.Model.ComputerGroup GetComputerGroupByNameFragment(string inPrefix);
    }
}
