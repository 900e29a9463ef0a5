using System;
using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using Tests.SoftwareDistributionBusiness;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Package = CyviVia.ManagementSuite.SoftwareDistribution.Business.Package;
using Shortcut = CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages.Shortcut;
using static Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests;

namespace Tests.SoftwareDistributionTools
{
    /// <summary>The package sheet's pages (036): values set on a page, saved with OK and shown when the package is opened again.</summary>
    [Collection("SuiteDatabase")]
    public class PackagePagesTests
    {
        /// <summary>The stored package's sheet opened again (as the tool's Properties does), read by onPages and closed with OK.</summary>
        private static void Reopen(PackagePanelManager saved, System.Collections.Generic.List<string> seen, Action<ldPropertySheetDialog> onPages)
        {
            SavePackage(new PackagePanelManager(DB.ConnectionString, saved.Id), saved.Name, seen, onPages);
        }

        [Fact]
        public void AnMsiPackagesInstallOptionsAndADependencyAreSavedAndShownWhenItIsOpenedAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            var seen = new System.Collections.Generic.List<string>();
            // The package depended on, in the owner's My packages folder that the package tool makes.
            FormMain.GetTool("PackageManagerForm", false, true).Dispose();
            PackagePanelManager other = SaveMsiPackage(main.User.ID, Tools.BuildMsi(Tools.NewFolder(), Guid.NewGuid().ToString().ToUpper()), Tools.Unique("msi"), seen, sheet => { });
            other.AddToGroup(CyviVia.ManagementSuite.SoftwareDistribution.Business.CustomGroup.GetMyPackagesGroupId(DB.ConnectionString, main.User.ID));
            string msi = Tools.BuildMsi(Tools.NewFolder(), Guid.NewGuid().ToString().ToUpper());
            PackagePanelManager manager = SaveMsiPackage(main.User.ID, msi, Tools.Unique("msi"), seen, sheet =>
            {
                InstallOptions options = Page<InstallOptions>(sheet);
                Find<RadioButton>(options, "uninstallRadioButton").PerformClick();
                Find<RadioButton>(options, "interfaceLevelRBtn").PerformClick();
                Find<RadioButton>(options, "basicUIRBtn").PerformClick();
                Find<TextBox>(options, "logFilenameTextBox").Text = @"C:\Logs\app.log";
                // Clicked as a user does: the box checks itself, then its handler adds the switch.
                typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(Find<CheckBox>(options, "logFileCheckBox"), new object[] { EventArgs.Empty });
                Dependencies dependencies = Page<Dependencies>(sheet);
                Find<TreeView>(dependencies, "availablePackagesView").SelectedNode = Flatten(Find<TreeView>(dependencies, "availablePackagesView").Nodes).Single(n => n.Text == other.Name);
                Find<Button>(dependencies, "addButton").PerformClick();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Package stored = new Package(DB.ConnectionString, manager.Id);
            Assert.Equal("/norestart /x /qb /log \"C:\\Logs\\app.log\"", stored.CommandLine);
            Assert.False(stored.Install);

            string[] shown = null, dependedOn = null, outside = null;
            string log = null;
            Reopen(manager, seen, sheet =>
            {
                InstallOptions options = Page<InstallOptions>(sheet);
                shown = new[] { "uninstallRadioButton", "interfaceLevelRBtn", "basicUIRBtn", "noRestartRBtn", "logFileCheckBox", "runMSIDirectlyCheckBox" }
                    .Where(name => Find<ButtonBase>(options, name) is RadioButton ? Find<RadioButton>(options, name).Checked : Find<CheckBox>(options, name).Checked).ToArray();
                log = Find<TextBox>(options, "logFilenameTextBox").Text;
                string[] misplaced = Misplaced(options).ToArray();
                Dependencies dependencies = Page<Dependencies>(sheet);
                outside = misplaced.Concat(Misplaced(dependencies)).ToArray();
                TreeView tree = Find<TreeView>(dependencies, "dependencyTreeView");
                dependedOn = tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(new[] { "uninstallRadioButton", "interfaceLevelRBtn", "basicUIRBtn", "noRestartRBtn", "logFileCheckBox", "runMSIDirectlyCheckBox" }, shown);
            Assert.Equal(@"C:\Logs\app.log", log);
            Assert.Empty(outside);
            Assert.Equal(new[] { other.Name }, dependedOn);
        }

        [Fact]
        public void AnMsiPackageSetToUninstallBeforeItsDirectRunIsCheckedIsSavedWithTheUninstallSwitch()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            var seen = new System.Collections.Generic.List<string>();
            FormMain.GetTool("PackageManagerForm", false, true).Dispose();
            PackagePanelManager manager = SaveMsiPackage(main.User.ID, Tools.BuildMsi(Tools.NewFolder(), Guid.NewGuid().ToString().ToUpper()), Tools.Unique("msi"), seen, sheet =>
            {
                InstallOptions options = Page<InstallOptions>(sheet);
                CheckBox direct = Find<CheckBox>(options, "runMSIDirectlyCheckBox");
                // Clicked as a user does: the box unchecks itself, uninstall is chosen, then the box is checked again.
                System.Reflection.MethodInfo click = typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                click.Invoke(direct, new object[] { EventArgs.Empty });
                Find<RadioButton>(options, "uninstallRadioButton").PerformClick();
                click.Invoke(direct, new object[] { EventArgs.Empty });
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Package stored = new Package(DB.ConnectionString, manager.Id);
            Assert.Equal("/x /passive /norestart", stored.CommandLine);
            Assert.False(stored.Install);
        }

        /// <summary>
        /// The files the primary-file browser of the sheet's information page lists in that folder (as Go lists the typed
        /// folder); the primary file's path is then typed back.
        /// </summary>
        private static string[] Browse(ldPropertySheetDialog sheet, string folder)
        {
            PackageInformation page = Page<PackageInformation>(sheet);
            ComboBox path = Find<ComboBox>(page, "primaryFileComboBox");
            string file = path.Text;
            path.Text = folder;
            typeof(PackageInformation).GetMethod("DoGoButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, null);
            path.Text = file;
            return Find<ListView>(page, "browseForPrimaryFileListView").Items.Cast<ListViewItem>().Where(i => i.ImageIndex == 1).Select(i => i.Text).ToArray();
        }

        /// <summary>A new batch file package of that file, its sheet worked by onPages and saved with OK.</summary>
        private static PackagePanelManager SaveBatch(int owner, string file, System.Collections.Generic.List<string> seen, Action<ldPropertySheetDialog> onPages)
        {
            PackagePanelManager manager = new PackagePanelManager(DB.ConnectionString);
            manager.Type = TYPES.BATCH_FILE;
            manager.Name = manager.DefaultName;
            manager.Description = "Probe batch";
            manager.ConsoleUserIdn = owner;
            manager.PrimaryFile = file;
            return SavePackage(manager, Tools.Unique("batch"), seen, onPages);
        }

        /// <summary>The sheet's client queue page (a class of 036's own), shown.</summary>
        private static PanelObject ClientQueue(ldPropertySheetDialog sheet)
        {
            PanelObject page = (PanelObject)sheet.Panels[typeof(Detection).Namespace + ".ClientQueueOption"];
            sheet.SelectPanel(page);
            return page;
        }

        [Fact]
        public void APackageAddedAsADependencyIsNoLongerAvailableWhenItsPageIsShownAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            FormMain.GetTool("PackageManagerForm", false, true).Dispose();
            string file = System.IO.Path.Combine(Tools.NewFolder(), "setup.bat");
            System.IO.File.WriteAllText(file, "echo probe");
            var seen = new System.Collections.Generic.List<string>();
            PackagePanelManager other = SaveBatch(main.User.ID, file, seen, sheet => { });
            other.AddToGroup(CyviVia.ManagementSuite.SoftwareDistribution.Business.CustomGroup.GetMyPackagesGroupId(DB.ConnectionString, main.User.ID));
            string[] available = null;
            SaveBatch(main.User.ID, file, seen, sheet =>
            {
                TreeView tree = Find<TreeView>(Page<Dependencies>(sheet), "availablePackagesView");
                tree.SelectedNode = Flatten(tree.Nodes).Single(n => n.Text == other.Name);
                Find<Button>(Page<Dependencies>(sheet), "addButton").PerformClick();
                Page<PackageInformation>(sheet);
                available = Flatten(Find<TreeView>(Page<Dependencies>(sheet), "availablePackagesView").Nodes).Select(n => n.Text).ToArray();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.DoesNotContain(other.Name, available);
        }

        [Fact]
        public void ABatchPackagesBrowserListsItsFilesAndItsDetectionUninstallPackageAndClientQueueAreSavedAndShownWhenItIsOpenedAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            FormMain.GetTool("PackageManagerForm", false, true).Dispose();
            string folder = Tools.NewFolder();
            foreach (string file in new[] { "setup.bat", "clean.cmd", "notes.txt" })
                System.IO.File.WriteAllText(System.IO.Path.Combine(folder, file), "echo probe");
            var seen = new System.Collections.Generic.List<string>();
            string[] listed = null;
            // The package that uninstalls the other, in the owner's My packages folder.
            PackagePanelManager remover = SaveBatch(main.User.ID, System.IO.Path.Combine(folder, "clean.cmd"), seen, sheet => listed = Browse(sheet, folder));
            remover.AddToGroup(CyviVia.ManagementSuite.SoftwareDistribution.Business.CustomGroup.GetMyPackagesGroupId(DB.ConnectionString, main.User.ID));
            PackagePanelManager manager = SaveBatch(main.User.ID, System.IO.Path.Combine(folder, "setup.bat"), seen, sheet =>
            {
                Detection detection = Page<Detection>(sheet);
                Find<TextBox>(detection, "_pathTextBox").Text = @"C:\Probe\probe.exe";
                Find<Button>(detection, "_addButton").PerformClick();
                UninstallAssociation uninstall = Page<UninstallAssociation>(sheet);
                TreeView tree = Find<TreeView>(uninstall, "_availablePackages");
                tree.SelectedNode = Flatten(tree.Nodes).Single(n => n.Text == remover.Name);
                Find<Button>(uninstall, "_buttonSet").PerformClick();
                Find<CheckBox>(ClientQueue(sheet), "_clientQueueCheckBox").Checked = true;
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(new[] { "clean.cmd", "setup.bat" }, listed);
            Package stored = new Package(DB.ConnectionString, manager.Id);
            Assert.Equal(new object[] { remover.Id, true, @"C:\Probe\probe.exe" }, new object[] { stored.UninstallPackageID, stored.DisableClientQueue, stored.DetectableItems.Single()[PackageDetection.Keys.FilePath] });

            string[] shown = null, outside = null, types = null;
            Reopen(manager, seen, sheet =>
            {
                Detection detection = Page<Detection>(sheet);
                UninstallAssociation uninstall = Page<UninstallAssociation>(sheet);
                PanelObject queue = ClientQueue(sheet);
                shown = new[] { Find<ListBox>(detection, "_detectableItemsListBox").Items.Count.ToString(), Find<TextBox>(uninstall, "_currentUninstPackage").Text, Find<CheckBox>(queue, "_clientQueueCheckBox").Checked.ToString() };
                outside = new Control[] { detection, uninstall, queue }.SelectMany(page => { sheet.SelectPanel((PanelObject)page); return Misplaced(page); }).ToArray();
                // Shown a second time, the uninstall page lists each type once.
                types = Find<ComboBox>(uninstall, "_packageTypes").Items.Cast<object>().Select(t => t.ToString()).ToArray();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(new[] { "1", remover.Name, "True" }, shown);
            Assert.Empty(outside);
            Assert.Equal(types.Distinct(), types);
        }

        [Fact]
        public void APrerequisiteQueryMadeOnItsPageIsSavedShownKeptLimitsATasksDevicesAndIsClearedByNone()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit, CannedRights.Deploy),
                UmData.Definition(CannedPermissions.PublicQueries, CannedRights.EditPublic));
            string device = Tools.Unique("PCQ"), deviceId, query = Tools.Unique("query");
            int computer = TaskTests.NewComputer(device, out deviceId);
            string file = System.IO.Path.Combine(Tools.NewFolder(), "setup.bat");
            System.IO.File.WriteAllText(file, "echo probe");
            var seen = new System.Collections.Generic.List<string>();
            PackagePanelManager manager = SaveBatch(main.User.ID, file, seen, sheet =>
            {
                Prerequisites page = Page<Prerequisites>(sheet);
                // Create query's editor: the query's name, then its filter.
                ConsoleSession.WhenShown("Form", editor =>
                {
                    TextBox[] boxes = editor.Controls.OfType<TextBox>().OrderBy(b => b.Top).ToArray();
                    boxes[0].Text = query;
                    boxes[1].Text = "\"Computer\".\"Device Name\" = \"" + device + "\"";
                    ((Button)editor.AcceptButton).PerformClick();
                });
                Find<Button>(page, "_createQueryButton").PerformClick();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            int queryId = DB.db.ExecuteScalarP("SELECT Query_Idn FROM Query WHERE Name = ?", query);
            Assert.Equal(queryId, new Package(DB.ConnectionString, manager.Id).PrereqQueryId);
            int task = NewTask(main.User.ID, new Package(DB.ConnectionString, manager.Id));
            Assert.Equal(new[] { computer }, TaskAllowedMachines.GetAllowedMachinesList(DB.ConnectionString, task));

            // Saved again, first with the page left closed, then with it shown; then None is picked.
            string shown = null;
            Reopen(manager, seen, sheet => { });
            Reopen(manager, seen, sheet => shown = Find<ComboBox>(Page<Prerequisites>(sheet), "chooseQueryComboBox").Text);
            Assert.Equal(queryId, new Package(DB.ConnectionString, manager.Id).PrereqQueryId);
            Reopen(manager, seen, sheet => Find<ComboBox>(Page<Prerequisites>(sheet), "chooseQueryComboBox").SelectedIndex = 0);
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(query, shown);
            Assert.Equal(0, new Package(DB.ConnectionString, manager.Id).PrereqQueryId);
        }

        [Fact]
        public void AScriptPackagesExecutionEnvironmentIsSavedAndShownWhenItIsOpenedAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            string folder = Tools.NewFolder(), script = System.IO.Path.Combine(folder, "inventory.vbs");
            foreach (string file in new[] { script, System.IO.Path.Combine(folder, "report.js"), System.IO.Path.Combine(folder, "notes.txt") })
                System.IO.File.WriteAllText(file, "WScript.Echo \"probe\"");
            PackagePanelManager manager = new PackagePanelManager(DB.ConnectionString);
            manager.Type = TYPES.WINDOWS_SCRIPT;
            manager.Name = manager.DefaultName;
            manager.Description = "Inventory script";
            manager.ConsoleUserIdn = main.User.ID;
            manager.PrimaryFile = script;
            var seen = new System.Collections.Generic.List<string>();
            string[] listed = null;
            SavePackage(manager, Tools.Unique("script"), seen, sheet =>
            {
                listed = Browse(sheet, folder);
                Find<CheckBox>(Page<ScriptOptions>(sheet), "checkBoxRunAs64BitApp").Checked = true;
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(new[] { "inventory.vbs", "report.js" }, listed);
            Assert.True(new Package(DB.ConnectionString, manager.Id).DisableWow64Redirect);

            bool shown = false;
            string[] outside = null;
            Reopen(manager, seen, sheet =>
            {
                ScriptOptions page = Page<ScriptOptions>(sheet);
                shown = Find<CheckBox>(page, "checkBoxRunAs64BitApp").Checked;
                outside = Misplaced(page).ToArray();
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.True(shown);
            Assert.Empty(outside);
        }

        [Fact]
        public void AVirtualApplicationPackagesShortcutIsSavedFromItsSheetAndShownWhenItIsOpenedAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DistributionPackages, CannedRights.View, CannedRights.Edit));
            PackagePanelManager manager = new PackagePanelManager(DB.ConnectionString);
            manager.Type = TYPES.THINSTALL;
            manager.Name = manager.DefaultName;
            manager.Description = "Probe app";
            manager.ConsoleUserIdn = main.User.ID;
            manager.PrimaryFile = System.IO.Path.Combine(Tools.NewFolder(), "ProbeApp.exe");
            System.IO.File.WriteAllText(manager.PrimaryFile, "probe");
            var seen = new System.Collections.Generic.List<string>();
            SavePackage(manager, Tools.Unique("virtual"), seen, sheet =>
            {
                Shortcut page = Page<Shortcut>(sheet);
                Find<TextBox>(page, "shortcutNameTextBox").Text = "Probe App";
                Find<CheckBox>(page, "shortcutLocationDesktopCheckBox").Checked = true;
                Find<CheckBox>(page, "shortcutLocationStartMenuCheckBox").Checked = true;
                Find<TextBox>(page, "shortcutLocationPathTextBox").Text = @"Tools\Probe";
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Package stored = new Package(DB.ConnectionString, manager.Id);
            Assert.Equal(new object[] { "Probe App", true, @"Tools\Probe" }, new object[] { stored.ShortcutName, stored.HasDesktopShortcut, stored.ShortcutStartMenuPath });

            string[] shown = null, outside = null;
            Reopen(manager, seen, sheet =>
            {
                Shortcut page = Page<Shortcut>(sheet);
                outside = Misplaced(page).ToArray();
                shown = new[] { Find<TextBox>(page, "shortcutNameTextBox").Text, Find<CheckBox>(page, "shortcutLocationDesktopCheckBox").Checked.ToString(), Find<TextBox>(page, "shortcutLocationPathTextBox").Text };
            });
            Assert.True(seen.Count == 0, string.Join("|", seen));
            Assert.Equal(new[] { "Probe App", "True", @"Tools\Probe" }, shown);
            Assert.Empty(outside);
        }

        /// <summary>The texts of the list's first row.</summary>
        private static string[] FirstRow(ListView list)
        {
            return list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
        }

        /// <summary>Fills the next shortcut dialog shown with that name and path and closes it with OK.</summary>
        private static void WhenShortcutAsked(string name, string path)
        {
            ConsoleSession.WhenShown("LaunchPadShortcutForm", form =>
            {
                LaunchPadShortcutForm shortcut = (LaunchPadShortcutForm)form;
                shortcut.DisplayName = name;
                shortcut.ApplicationPath = path;
                ((Button)form.AcceptButton).PerformClick();
            });
        }

        [Fact]
        public void TheShortcutsPanelsEditButtonPutsTheDialogsShortcutInTheSelectedRow()
        {
            using (Form host = new Form())
            {
                LaunchPadShortcutsPanel panel = new LaunchPadShortcutsPanel { Dock = DockStyle.Fill };
                host.Controls.Add(panel);
                host.Show();
                ListView list = Find<ListView>(panel, "_shortcutsListView");
                WhenShortcutAsked("Probe", @"C:\Tools\probe.exe");
                Find<Button>(panel, "_addButton").PerformClick();
                list.Items[0].Selected = true;
                Application.DoEvents();
                WhenShortcutAsked("Probe tool", @"C:\Tools\probe2.exe");
                Find<Button>(panel, "_editButton").PerformClick();
                Assert.Equal(new[] { "Probe tool", @"C:\Tools\probe2.exe" }, FirstRow(list));
            }
        }
    }
}
