/*
 * Declares the selection and lookup operations of a product super-group list view: callers can
 * load an array of groups and find or select one by list position, group type or a name fragment.
 */
using com.CyviVia.ManagementSuite.SLM.Console.Model;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    public interface IProductSuperGroupListViewDelegate
    {
        int SelectedProductSuperGroupListItemId { get; set; }
        SuperProductGroupEnum SelectedProductSuperGroupType { get; }
        void SetSelectionToProductSuperGroup(SuperProductGroup inProductSuperGroup);
        SuperProductGroup GetProductSuperGroupBySelectedIndex(int inIndex);
        SuperProductGroup GetProductSuperGroupByType(SuperProductGroupEnum inType);
        SuperProductGroup GetSuperProductGroupByNameFragment(string inPrefix);
        void SetProductSuperGroupList(SuperProductGroup[] spGroups);
    }
}
