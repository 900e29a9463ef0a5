using System.Collections.Generic;
using System.Windows;
using CyviVia.ManagementSuite.Controls;
using Telerik.Windows.Controls;
using Xunit;
using Controls = System.Windows.Controls;

namespace Tests.ManagementSuiteControls
{
    /// <summary>
    /// The suite's property sheet, loaded from its XAML: its pages unloaded and loaded again, as a
    /// host that reuses one sheet for another item does.
    /// </summary>
    public class PropertySheetTests
    {
        static PanelObject Page(string id)
        {
            return new PanelObject { ID = id, TreeViewItemName = id };
        }

        [Fact]
        public void Pages_loaded_again_after_an_unload_are_held_once()
        {
            var sheet = new LDPropertySheet();
            var pages = new List<PanelObject> { Page("general"), Page("schedule") };
            sheet.LoadPanels(null, pages);

            sheet.UnloadPanels();
            sheet.LoadPanels(null, pages);

            Assert.Equal(2, ((Controls.Panel)sheet.FindName("_panelPresenter")).Children.Count);
        }

        [Fact]
        public void A_page_of_another_set_loaded_after_an_unload_is_shown_when_its_node_is_picked()
        {
            var sheet = new LDPropertySheet();
            var tree = (RadTreeView)sheet.FindName("_treeview");
            sheet.LoadPanels(null, new List<PanelObject> { Page("general"), Page("schedule") });
            ((RadTreeViewItem)tree.Items[1]).IsSelected = true;

            sheet.UnloadPanels();
            sheet.onHelp();
            PanelObject targets = Page("targets");
            sheet.LoadPanels(null, new List<PanelObject> { targets, Page("summary") });
            ((RadTreeViewItem)tree.Items[0]).IsSelected = true;

            Assert.Equal(Visibility.Visible, targets.Visibility);
        }
    }
}
