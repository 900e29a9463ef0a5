/*
 * Declares what the product usage screen exposes to others: the WPF ListView holding current
 * usage, whether devices are selected, a filter check per product relationship, and a refresh that
 * takes a filtered flag.
 */
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    public interface IProductUsageViewDelegate
    {
        ProductGroupTypeEnum GetGroupTypeFromSelection(IChevronWidgetSelectable inSelectedItem);
        ListView CurrentUsageListView { get; }
        void updateUsageView(bool inFiltered);
        bool DevicesSelected { get; }
        bool IsProductRelationFilterActive(ProductRelationEnum productRelationship);
    }
}
