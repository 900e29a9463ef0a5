/*
 * Declares what a product group details view asks of its controller: add, edit and delete a group,
 * add or remove its products, and fill the view's product list. Edit and add-product take the full
 * group by ref, and add returns a new group through out, so the controller can hand back a changed
 * or created model. Each of these calls reports success as a bool. RemoveProductFromGroup takes no
 * argument and acts on the current selection.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    /// <summary>
    /// SetProductGroupProductList replaces the list contents with the given product slices.
    /// </summary>
    public interface IProductGroupDetailsViewDelegate
    {
        //************************************************************
        //  Behavior
        //************************************************************

        /**
         * Edits the product group based on the user input
         * @param productGroup: Product group model
         * @returns: trus or false based on result on success or failure of editing the product group
         * */
        bool EditProductGroup(ref Console.Model.FullProductGroup productGroup);


        /**
         * Adds the product group based on user input
         * @param Model.ProductGroup productGroup: Product Group model
         * @returns: true on success
         * */
        bool AddProductGroup(out Console.Model.FullProductGroup productGroup);


        /**
         * Deletes the product group
         * @param productGroup: Product group model
         * @returns: true on success
         * */
        bool DeleteProductGroup(Console.Model.ProductGroup productGroup);


        /**
         * Adds the selected product to the product group. Selected product is the product that user
         * has selected in "Add product" List in the window
         * @param productGroup: Product group model
         * @returns: true on success
         * */
        bool AddProductToGroup(ref Console.Model.FullProductGroup productGroup);


        /**
         * Removes the selected product from the selected product group
         * */
        void RemoveProductFromGroup();


        /**
         * Sets the product slice list on list view
         * This method sets the datagrid item as product slices and then sets data grid to contain these
         * slices.
         * @param slices: slices of the product that will be shown in the data grid
         * */
        void SetProductGroupProductList(Console.Slices.ProductSlice[] slices);
    }
}
