/*
 * Names the three product panel levels: super-groups, groups, products.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public enum ProductPanelEnum
    {
        ProductSuperGroups,
        ProductGroups,
        Products
    }
}
