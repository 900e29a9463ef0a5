/*
 * Names the two kinds of list row: product and license.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding
{
    public enum RowType { PRODUCT_ROW, LICENSE_ROW };
}
