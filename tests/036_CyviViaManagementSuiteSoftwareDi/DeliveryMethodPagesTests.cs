using System;
using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using Tests.SoftwareDistributionBusiness;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using static Tests.SoftwareDistributionTools.SoftwareDistributionToolsTests;

namespace Tests.SoftwareDistributionTools
{
    /// <summary>The delivery method sheets' pages (036); needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class DeliveryMethodPagesTests
    {
        /// <summary>
        /// The method's sheet as the tool's New menu and Properties open it (DeliveryMethodForm.EditDeliveryMethod), with the
        /// page list from this folder; onPages works the shown sheet and presses OK or Cancel.
        /// </summary>
        private static void Edit(DeliveryMethod method, Action<ldPropertySheetDialog> onPages)
        {
            var seen = new System.Collections.Generic.List<string>();
            Exception failed = new InvalidOperationException("The sheet was not shown");
            DeliveryMethodManager manager = new DeliveryMethodManager(method);
            using (ldPropertySheetDialog sheet = new ldPropertySheetDialog())
            {
                manager.Dialog = sheet;
                sheet.panelManager = manager;
                sheet.LoadXMLFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "SoftwareDistribution", DeliveryMethodTypes.DeliveryMethodXMLFile(manager.Type)));
                // A failed assertion closes the sheet and is thrown from here.
                using (Answer("ldPropertySheetDialog", dialog =>
                {
                    failed = null;
                    try { onPages(sheet); }
                    catch (Exception e) { failed = e; sheet.DialogResult = DialogResult.Cancel; }
                }, seen))
                    sheet.ShowDialog();
            }
            if (failed != null)
                throw failed;
            Assert.Empty(seen);
        }

        private static int SaveNew(DELIVERY_METHODS type, int owner, Action<ldPropertySheetDialog> onPages)
        {
            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
            method.Type = type;
            method.ConsoleUserIdn = owner;
            method.SetDefaultName();
            string name = Tools.Unique("method");
            Edit(method, sheet =>
            {
                ConsoleSession.Find<SheetTitleControl>(sheet).TextBox = name;
                onPages(sheet);
                Press(sheet, "okButton");
            });
            return DB.db.ExecuteScalarP("SELECT DeliveryMethod_Idn FROM DeliveryMethod WHERE Name = ? AND ConsoleUser_Idn = ?", name, owner);
        }

        private static void Press(ldPropertySheetDialog sheet, string button)
        {
            ((Button)sheet.Controls.Find(button, true)[0]).PerformClick();
        }

        /// <summary>Each page of the sheet shows its controls inside the page and its group boxes, apart, with their texts.</summary>
        private static void AssertLaidOut(ldPropertySheetDialog sheet)
        {
            foreach (PanelObject page in sheet.Panels.Values)
            {
                sheet.SelectPanel(page);
                Assert.Empty(Misplaced(page));
                Assert.All(page.Controls.Cast<Control>().Concat(page.Controls.OfType<GroupBox>().SelectMany(box => box.Controls.Cast<Control>())),
                    c => Assert.DoesNotContain("String not found", c.Text));
            }
        }

        [Fact]
        public void APushMethodsFeedbackCustomMessageAndOfflineChoiceAreSavedAndShownAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeliveryMethods, CannedRights.View, CannedRights.Edit));
            string progressShown = L10n.GetString("ListItem.DisplayProgress");
            int id = SaveNew(DELIVERY_METHODS.PUSH, main.User.ID, sheet =>
            {
                AssertLaidOut(sheet);
                FeedbackAndTiming feedback = Page<FeedbackAndTiming>(sheet);
                ComboBox progress = Find<ComboBox>(feedback, "packageProgressDropDown");
                progress.SelectedItem = progress.Items.Cast<object>().Single(item => progress.GetItemText(item) == progressShown);
                Find<CheckBox>(feedback, "allowCancelCheckBox").Checked = false;
                Find<CheckBox>(feedback, "showStatusCheckBox").Checked = true;
                Find<RadioButton>(feedback, "allowDelayRButton").PerformClick();
                CustomMessage message = Page<CustomMessage>(sheet);
                Find<RadioButton>(message, "includeCustomMessageRadioButton").Checked = true;
                Find<TextBox>(message, "customMessageText").Text = "Save your work first.";
                Find<RadioButton>(Page<OfflineInst>(sheet), "_offlineInstBtn").Checked = true;
            });
            Edit(new DeliveryMethod(DB.ConnectionString, id), sheet =>
            {
                FeedbackAndTiming feedback = Page<FeedbackAndTiming>(sheet);
                Assert.Equal(progressShown, Find<ComboBox>(feedback, "packageProgressDropDown").Text);
                Assert.Equal(new[] { true, false, true, false, true },
                    new[] { "showFullUICheckBox", "allowCancelCheckBox", "showStatusCheckBox", "delayUntilLoginCheck", "allowPreDeployPopupCheckbox" }
                        .Select(name => Find<CheckBox>(feedback, name).Checked));
                Assert.True(Find<RadioButton>(feedback, "allowDelayRButton").Checked);
                CustomMessage message = Page<CustomMessage>(sheet);
                Assert.True(Find<RadioButton>(message, "includeCustomMessageRadioButton").Checked);
                Assert.Equal("Save your work first.", Find<TextBox>(message, "customMessageText").Text);
                Assert.True(Find<RadioButton>(Page<OfflineInst>(sheet), "_offlineInstBtn").Checked);
                Press(sheet, "cancelButton");
            });
        }

        [Fact]
        public void APolicySupportedPushMethodsDeferralLimitDowngradeAndBandwidthUsageAreSavedAndShownAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeliveryMethods, CannedRights.View, CannedRights.Edit));
            Func<ldPropertySheetDialog, CyviVia.WinForms.Control.BandwidthUsageControlLib.BandwidthUsageControl> usage = sheet =>
                (CyviVia.WinForms.Control.BandwidthUsageControlLib.BandwidthUsageControl)Find<Panel>(Page<BandwidthUsage>(sheet), "panelBandwidthControl").Controls[0];
            int id = SaveNew(DELIVERY_METHODS.PUSH_AND_PULL, main.User.ID, sheet =>
            {
                AssertLaidOut(sheet);
                Find<RadioButton>(Page<FeedbackAndTiming>(sheet), "allowDelayRButton").PerformClick();
                Deferral deferral = Page<Deferral>(sheet);
                Find<CheckBox>(deferral, "checkBoxLimitDeferrral").Checked = true;
                Find<NumericUpDown>(deferral, "numberTimesUpDown").Value = 5;
                Find<RadioButton>(Page<Downgrade>(sheet), "osFailRadioButton").Checked = true;
                usage(sheet).BandwidthLAN = 40;
                Find<RadioButton>(Page<Multicast>(sheet), "useRunFromSourceRadioButton").Checked = true;
            });
            Edit(new DeliveryMethod(DB.ConnectionString, id), sheet =>
            {
                Assert.Equal(5, Find<NumericUpDown>(Page<Deferral>(sheet), "numberTimesUpDown").Value);
                Assert.True(Find<RadioButton>(Page<Downgrade>(sheet), "osFailRadioButton").Checked);
                Assert.Equal(40, usage(sheet).BandwidthLAN);
                // Run from source, loaded on the multicast page, leaves no peer-only download to choose.
                Assert.False(usage(sheet).EnabledPeerDownloadOnly);
                Press(sheet, "cancelButton");
            });
        }

        [Fact]
        public void AMethodReopenedFromItsRowAfterAnOkShowsTheValuesOfThatOkAndASecondOkKeepsThem()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeliveryMethods, CannedRights.View, CannedRights.Edit));
            int id = SaveNew(DELIVERY_METHODS.PUSH, main.User.ID, sheet => { });
            DeliveryMethod method = new DeliveryMethod(DB.ConnectionString, id);
            Assert.True(method.HideAllFeedback);
            main.Show();
            Form tool = FormMain.GetTool("DeliveryMethodForm", true, true);
            try
            {
                TreeListControl control = ConsoleSession.Find<TreeListControl>(tool);
                TreeListNode mine = control.TreeView.Nodes[0].Nodes.OfType<TreeListNode>().Single(n => n.Text == "My delivery methods");
                mine.Expand();
                control.TreeView.SelectedNode = mine.Nodes.OfType<TreeListNode>().Single(n => n.Text == "Push");
                DeliveryMethodNode row = (DeliveryMethodNode)control.ListView.Items.Cast<WinConsoleListViewItem>().Single(i => i.Text == method.Name).TreeNode;
                // As the row's Properties opens the sheet (DeliveryMethodForm.EditDeliveryMethod with the row's path) and goes on
                // after OK: the tree read again and the method selected by that path.
                string path = row.FullyQualifiedPath;
                Edit(row.Method, sheet => { Page<FeedbackAndTiming>(sheet).FeedbackEnabled = true; Press(sheet, "okButton"); });
                DeliveryMethodsRootNode.RootNode.Refresh();
                DeliveryMethodsRootNode.RootNode.SelectDeliveryMethod(path, row.Method);
                bool shown = false;
                Edit(((DeliveryMethodNode)Assert.Single(control.ListView.SelectedNodes.Cast<TreeListNode>())).Method, sheet =>
                {
                    shown = Page<FeedbackAndTiming>(sheet).FeedbackEnabled;
                    Press(sheet, "okButton");
                });
                Assert.True(shown);
                Assert.False(new DeliveryMethod(DB.ConnectionString, id).HideAllFeedback);
            }
            finally
            {
                tool.Dispose();
                main.Close();
                method.Delete();
                // The schema's trigger copies a method into DeliveryMethod on save only; its copy goes here.
                DB.db.ExecuteNonQueryP("DELETE FROM DeliveryMethod WHERE DeliveryMethod_Idn = ?", id);
            }
        }

        [Fact]
        public void ANonAdministratorMayGiveAMethodToATeamListedAfterThemselves()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeliveryMethods, CannedRights.View, CannedRights.Edit));
            // The owner list follows the console users by name; this team's comes after the user's.
            DBConsoleUser team = DBConsoleUser.GetOrCreate(Tools.Unique(@"CORE\team"));
            DB.db.ExecuteNonQueryP("INSERT INTO ConsoleUserGroup (User_Idn, Group_Idn) VALUES (?, ?)", main.User.ID, team.ID);
            // The signed-in user, as the console's start names it, whose teams are their own.
            Exportable.CurrentUserName = main.NTUser.UserName;
            try
            {
                DeliveryMethod method = new DeliveryMethod(DB.ConnectionString);
                method.Type = DELIVERY_METHODS.PUSH;
                method.ConsoleUserIdn = main.User.ID;
                method.SetDefaultName();
                Edit(method, sheet =>
                {
                    ComboBox owners = Find<ComboBox>(Page<Description>(sheet), "ownerComboBox");
                    Assert.Contains(team.ID, owners.Items.Cast<UserInfo>().Select(user => user.ConsoleUserIdn));
                    Press(sheet, "cancelButton");
                });
            }
            finally
            {
                Exportable.CurrentUserName = null;
            }
        }

        [Fact]
        public void AMulticastMethodsLimitsAreSavedAndShownAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeliveryMethods, CannedRights.View, CannedRights.Edit));
            string[] limits = { "mcThreadLimitNumericUpDown", "mcFailedThreadLimitNumericUpDown", "daysInCacheNumericUpDown", "repDaysInCacheNumericUpDown" };
            int id = SaveNew(DELIVERY_METHODS.MULTICAST, main.User.ID, sheet =>
            {
                AssertLaidOut(sheet);
                MulticastLimits page = Page<MulticastLimits>(sheet);
                Assert.True(Find<NumericUpDown>(page, limits[0]).Enabled);
                decimal value = 8;
                foreach (string limit in limits)
                    Find<NumericUpDown>(page, limit).Value = value++;
            });
            DeliveryMethod saved = new DeliveryMethod(DB.ConnectionString, id);
            Assert.Equal(new[] { 8, 9, 10, 11 }, new[] { saved.Multicast_MaxThreads, saved.Multicast_FailedMachineLimit, saved.Multicast_DaysInCache, saved.Multicast_DaysInCacheOnRep });
            Edit(saved, sheet =>
            {
                MulticastLimits page = Page<MulticastLimits>(sheet);
                Assert.Equal(new decimal[] { 8, 9, 10, 11 }, limits.Select(limit => Find<NumericUpDown>(page, limit).Value));
                Press(sheet, "cancelButton");
            });
        }

        [Fact]
        public void AMulticastMethodsPreDownloadPopupStaysOffWhenDelayUntilLoginIsCheckedAndClearedAgain()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.DeliveryMethods, CannedRights.View, CannedRights.Edit));
            string progressShown = L10n.GetString("ListItem.DisplayProgress");
            int id = SaveNew(DELIVERY_METHODS.MULTICAST, main.User.ID, sheet =>
            {
                FeedbackAndTiming feedback = Page<FeedbackAndTiming>(sheet);
                ComboBox progress = Find<ComboBox>(feedback, "packageProgressDropDown");
                progress.SelectedItem = progress.Items.Cast<object>().Single(item => progress.GetItemText(item) == progressShown);
                Find<RadioButton>(feedback, "allowDelayRButton").PerformClick();
                // Clicked twice as a user does: the box checks itself, then clears itself, and its handler runs each time.
                CheckBox delay = Find<CheckBox>(feedback, "delayUntilLoginCheck");
                for (int click = 0; click < 2; click++)
                    typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(delay, new object[] { EventArgs.Empty });
                Assert.False(delay.Checked);
            });
            DeliveryMethod saved = new DeliveryMethod(DB.ConnectionString, id);
            Assert.Equal(new[] { true, false }, new[] { saved.AllowPreDeployPopup, saved.AllowPreDownloadPopup });
        }
    }
}
