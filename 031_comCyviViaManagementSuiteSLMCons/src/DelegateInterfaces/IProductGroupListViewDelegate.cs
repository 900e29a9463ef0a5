/*
 * Declares the product group list view that a controller drives. It holds the current super group
 * and refreshes the list either plainly or for a given super group, name filter and group
 * provider. It exposes the selected group and whether that group is automatic. Lookups by list
 * index, by id and by name fragment each return a single group, the last for autocomplete.
 * ShowAutoGroups controls whether automatic groups are listed, SetProductGroupList fills the grid
 * from an array, and the selection can be set, handled directly or deleted.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    /// <summary>
    /// Members pair reading with changing the same state. SelectedProductGroup and
    /// SetSelectionToProductGroup cover the selection, while superGroup and the two
    /// RefreshProductGroupListView overloads cover what the list shows.
    /// </summary>
    public interface IProductGroupListViewDelegate
    {
        //************************************************************
        //  Properties
        //************************************************************
        /**
         * superGroup: A property for accessing the StatisticsContainer (Super Group) information
         * */
        Console.Model.SuperProductGroup superGroup { get; set; }


        //************************************************************
        //  Behavior
        //************************************************************

        /**
         * Update list of products shown in the list based on the super group.
         * */
        void RefreshProductGroupListView();


        /**
         * Update list of products shown in the list based on the super group.
         * @param inProductSuperGroup: Used to identify which super group the Product Groups list should show.
         * @param inProductGroupName: used to filter the shown lists.
         */
        void RefreshProductGroupListView(Console.Model.SuperProductGroup inProductSuperGroup, string inProductGroupName, global::SLM.Console.Component.IProductGroupProvider inProvider);


        //************************************************************
        //  Help methods
        //************************************************************

        /**
        * Property to determine which group is currently selected. Returns whether it's an Automatic or Manual Group.
        */
        bool IsAutomaticGroupSelected { get; }

        /**
        * Property for the currently selected Product Group
        */
        Console.Model.ProductGroup SelectedProductGroup { get; set; }

        /**
        * Sets the active sleection of the window to the Product Group
        */
        void SetSelectionToProductGroup(Console.Model.ProductGroup inProductGroup);

        /**
         * Deletes the product gorup
         * */
        void DeleteProductGroup();


        /**
         * Gets the product group by the index
         * @param inIndex: index of the selected item
         * @returns: product group
         * */
        Console.Model.ProductGroup GetProductGroupBySelectedIndex(int inIndex);


        /**
         * Gets the product group with the specified ID
         * @param inID: ID of the Group
         * @returns: Product Group
         * */
        Console.Model.ProductGroup GetProductGroupByID(int inID);


        /**
         * Gets the product group containing the name fragment
         * This method is used by autocomplete.
         * @param inPrefix: prefix of the word to search product groups with
         * @returns: The product group with name containing the prefix
         * */
        Console.Model.ProductGroup GetProductGroupByNameFragment(string inPrefix);

        //************************************************************
        //  Show Automatic groups check
        //************************************************************

        /**
         * Property indicating whether to show the Auto groups.
         * */
        bool ShowAutoGroups { get; set; }

        /**
         * Sets the Product group list for data grid
         * @param pGroups: List of product groups
         * */
        void SetProductGroupList(Console.Model.ProductGroup[] pGroups);

        /**
         * Handles a change of the selected product group directly
         * */
        void DirectlyHandleSelectionChanged_Exp();
        //************************************************************
        // End Help methods
        //************************************************************
    }
}
