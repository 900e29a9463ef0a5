/*
 * Declares the product add and edit calls a product details view makes. Both take the product by
 * ref so the controller can return a changed instance, and both report success as a bool.
 * AddProduct also takes a cloningDynamic flag.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
	public interface IProductDetailsViewDelegate {
        //************************************************************
        //  Behavior
        //************************************************************

        /**
         * Edits the product based on user input.
         * @param product: Product model
         * @returns: true on success and false on failure
         * */
        bool EditProduct(ref Console.Model.Product product);


        /**
         * Adds the product based on the user input
         * @param product: Product model
         * @returns: true on success
         * */
        bool AddProduct(ref Console.Model.Product product, bool cloningDynamic);
	}
}
