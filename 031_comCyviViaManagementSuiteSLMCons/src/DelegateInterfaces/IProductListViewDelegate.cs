/*
 * Declares the product list view a controller works with. It offers the selected product slice,
 * lookups by list index and by name fragment for autocomplete in the product group view, deletion
 * of a custom product, a switch for listing automatic products, and filling the grid from slices.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    /// <summary>
    /// Products cross this interface only as IProductSlice values, so callers get slice data rather
    /// than full product models.
    /// </summary>
    public interface IProductListViewDelegate {

        //************************************************************
        //  Properties
        //************************************************************
        global::Slices.IProductSlice SelectedProduct { get; set; }
        
        //************************************************************
        //  Help methods
        //************************************************************

        /**
         * Gets the product model based on the grid's selected index
         * This method is called by autocomplete function for handling product group definition user input within the product group view.
         * @param inIndex: Index of the list view item to get the product for
         * @returnsL product
         * */
        global::Slices.IProductSlice GetProductSliceBySelectedIndex(int inIndex);


        /**
         * Adds a product to a product group based on user input
         * This method gets a product from the database based on the name prefix
         * @param inPrefix: Name prefix to search products for
         * @returns: A product
         * */
        global::Slices.IProductSlice GetProductSliceByNameFragment(string inPrefix);


        /**
         * Deletes the Custom Product configured by the user
         * */
        void DeleteProduct();


        /**
         * Property indicating whether to show the Auto groups.
         * */
        bool ShowAutoProducts { get; set; }


        /**
         * Sets the product list based on the provided slices
         * @param slices: List of product slices to show in the list
         * */
        void SetProductList(global::Slices.IProductSlice[] slices);
    }
}
