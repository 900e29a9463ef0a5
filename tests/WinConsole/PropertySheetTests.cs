using System.Collections;
using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.PanelObjectInterface;
using Xunit;

namespace Tests.WinConsoleHost
{
    using PanelManager = CyviVia.ManagementSuite.PanelObjectInterface.PanelManager;

    public class GeneralPage : PanelObject
    {
        public int Loaded;
        public bool Valid = true;

        public override string TreeNodeName { get { return "General"; } }

        public override bool OnLoad()
        {
            Loaded++;
            return true;
        }

        public override bool OnOk()
        {
            return Valid;
        }
    }

    public class DetailsPage : PanelObject
    {
        public override string TreeNodeName { get { return "Details"; } }
    }

    public class HiddenPage : PanelObject
    {
        public HiddenPage()
        {
            UsePanel = false;
        }
    }

    /// <summary>Saves when every page accepts, and then closes the dialog, as the tools' managers do.</summary>
    public class SampleManager : PanelManager
    {
        public ldPropertySheetDialog Dialog;
        public Hashtable LoadedPages;
        public int Saved;

        public bool OnLoad(Hashtable hashTable)
        {
            LoadedPages = hashTable;
            return true;
        }

        public bool OnOk(Hashtable hashTable)
        {
            foreach (PanelObject page in hashTable.Values)
            {
                if (!page.OnOk())
                    return false;
            }
            Saved++;
            Dialog.Close();
            return true;
        }

        public bool OnApply(Hashtable hashTable)
        {
            return false;
        }

        public bool OnCancel(Hashtable hashTable)
        {
            Dialog.Close();
            return true;
        }
    }

    /// <summary>Needs an X display.</summary>
    [Collection("SuiteDatabase")]
    public class PropertySheetTests
    {
        private const string Pages =
            "<ldPropertySheet>" +
            "<Collection class=\"Tests.WinConsoleHost.GeneralPage\" assemblyName=\"x\" assemblyPath=\"x.dll\">" +
            "<Collection class=\"Tests.WinConsoleHost.DetailsPage\"></Collection></Collection>" +
            "<Collection class=\"Tests.WinConsoleHost.HiddenPage\"></Collection>" +
            "<Collection class=\"Tests.WinConsoleHost.NoSuchPage\" assemblyPath=\"NoSuch.dll\"></Collection>" +
            "</ldPropertySheet>";

        [Fact]
        public void TheSheetBuildsItsPagesFromTheXmlAndSavesThroughTheManager()
        {
            SampleManager manager = new SampleManager();
            using (ldPropertySheetDialog dialog = new ldPropertySheetDialog())
            {
                manager.Dialog = dialog;
                dialog.panelManager = manager;
                dialog.LoadXML(Pages);
                ConsoleSession.WhenShown(dialog.Name, form => ConsoleSession.Find<Button>(form.Controls[2]).PerformClick());
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());

                Assert.Equal(new[] { "Tests.WinConsoleHost.DetailsPage", "Tests.WinConsoleHost.GeneralPage" }, new SortedList(manager.LoadedPages).Keys.Cast<string>().ToArray());
                GeneralPage general = (GeneralPage)manager.LoadedPages["Tests.WinConsoleHost.GeneralPage"];
                Assert.Equal(1, general.Loaded);
                Assert.Same(manager, general.PanelManager);
                Assert.Equal(1, manager.Saved);
            }
        }

        [Fact]
        public void APageThatRefusesKeepsTheSheetOpen()
        {
            SampleManager manager = new SampleManager();
            using (ldPropertySheetDialog dialog = new ldPropertySheetDialog())
            {
                manager.Dialog = dialog;
                dialog.panelManager = manager;
                dialog.LoadXML(Pages);
                dialog.Show();
                ((GeneralPage)dialog.Panels["Tests.WinConsoleHost.GeneralPage"]).Valid = false;
                ConsoleSession.Find<Button>(dialog.Controls[2]).PerformClick();

                Assert.True(dialog.Visible);
                Assert.Equal(DialogResult.None, dialog.DialogResult);
                Assert.Equal(0, manager.Saved);
            }
        }
    }
}
