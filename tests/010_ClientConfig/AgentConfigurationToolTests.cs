using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ClientConfig;
using CyviVia.ManagementSuite.ClientConfigUI;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.AlertBiz;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Alerts;
using CyviVia.ManagementSuite.UserManagement.Common;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;

namespace Tests.ClientConfig
{
    /// <summary>The console's agent configuration tool and its sheet. Needs the database of db/start-database.sh and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class AgentConfigurationToolTests
    {
        public AgentConfigurationToolTests()
        {
            if (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") == null)
                Environment.SetEnvironmentVariable("PROCESSOR_ARCHITECTURE", "AMD64");
        }

        private static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control inner in All(child))
                    yield return inner;
            }
        }

        /// <summary>
        /// OK on the sheet, closing the messages shown meanwhile: this process maps no Windows paths (MONO_IOMAP),
        /// so the Standard configuration page finds no core certificate in \\<core>\LDLOGON and says so.
        /// </summary>
        private static void ClickOk(ldPropertySheetDialog sheet)
        {
            using (Timer closer = new Timer())
            {
                closer.Interval = 300;
                closer.Tick += delegate
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != sheet && f.Modal).ToArray())
                        open.Close();
                };
                closer.Start();
                ((Button)sheet.Controls.Find("okButton", true)[0]).PerformClick();
            }
        }

        [Fact]
        public void AConfigurationIsNamedSavedListedOpenedAgainRenamedMadeDefaultAndDeleted()
        {
            string name = "i38 cfg " + Guid.NewGuid().ToString("N").Substring(0, 8), renamed = name + " b";
            string ldlogon = DB.LDLogonPath;
            try
            {
                using (ClientConfigForm tool = new ClientConfigForm())
                {
                    using (ldPropertySheetDialog sheet = tool.CreateSheet(null))
                    {
                        sheet.Show();
                        sheet.Controls.Find("configurationName", true)[0].Text = name;
                        ((CheckBox)sheet.Controls.Find("checkBoxRemoteControl", true)[0]).Checked = false;
                        ClickOk(sheet);
                    }
                    Assert.True(File.Exists(Path.Combine(ldlogon, name + ".ini")));
                    Assert.True(File.Exists(Path.Combine(ldlogon, name + ".msi")));

                    tool.ListConfigurations(null);
                    Assert.Contains(name, tool.Items.Cast<ListViewItem>().Select(i => i.Text));
                    int idn = ClientCfgPanelManager.GetConfigurationIdnFromName(name);
                    using (ldPropertySheetDialog sheet = tool.CreateSheet(name))
                    {
                        sheet.Show();
                        Assert.Equal(name, sheet.Controls.Find("configurationName", true)[0].Text);
                        Assert.Equal(idn, ((ClientCfgPanelManager)sheet.panelManager).Idn);
                        // The page shows what was saved, and OK keeps it.
                        Assert.False(((CheckBox)sheet.Controls.Find("checkBoxRemoteControl", true)[0]).Checked);
                        ClickOk(sheet);
                    }
                    Assert.Contains("RC=NO, Remote Control", File.ReadAllLines(Path.Combine(ldlogon, name + ".ini")));

                    Assert.True(tool.Rename(name, renamed));
                    Assert.Equal(renamed, ClientCfgPanelManager.GetConfigurationName(idn));
                    Assert.False(File.Exists(Path.Combine(ldlogon, name + ".ini")));
                    Assert.True(File.Exists(Path.Combine(ldlogon, renamed + ".ini")));

                    Assert.True(tool.MakeDefault(renamed));
                    Assert.Equal("Yes", tool.Items.Cast<ListViewItem>().Single(i => i.Text == renamed).SubItems[1].Text);
                    Assert.Equal(File.ReadAllText(Path.Combine(ldlogon, renamed + ".ini")), File.ReadAllText(Path.Combine(ldlogon, "DefaultClient.ini")));

                    Assert.True(tool.Delete(renamed));
                    Assert.Equal(-1, ClientCfgPanelManager.GetConfigurationIdnFromName(renamed));
                    Assert.False(File.Exists(Path.Combine(ldlogon, renamed + ".msi")));
                    Assert.DoesNotContain(renamed, tool.Items.Cast<ListViewItem>().Select(i => i.Text));
                }
            }
            finally
            {
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM ClientConfig WHERE Name = ? OR Name = ?", name, renamed);
            }
        }

        [Fact]
        public void EachPageFitsTheSheetAndItsControlsReadAsWhatTheyLabel()
        {
            Regex controlName = new Regex(@"^(Label|Button|Group box|Check box|Radio button|Panel)\s?\d*$");
            using (ClientConfigForm tool = new ClientConfigForm())
            using (ldPropertySheetDialog sheet = tool.CreateSheet(null))
            {
                sheet.Show();
                Assert.True(sheet.Panels.Count > 20);
                Rectangle screen = Screen.PrimaryScreen.WorkingArea;
                Assert.True(sheet.Width <= 1024 && sheet.Height <= 768 && sheet.Width <= screen.Width && sheet.Height <= screen.Height);
                foreach (PanelObject page in sheet.Panels.Values)
                {
                    sheet.SelectPanel(page);
                    Application.DoEvents();
                    foreach (Control control in All(page).Where(c => c.Visible))
                    {
                        Rectangle bounds = page.RectangleToClient(control.RectangleToScreen(control.ClientRectangle));
                        Assert.True(bounds.Right <= page.ClientSize.Width && bounds.Bottom <= page.ClientSize.Height,
                            page.TreeNodeName + ": " + control.Name + " lies outside the page at " + bounds);
                        Assert.False(controlName.IsMatch(control.Text), page.TreeNodeName + ": " + control.Name + " reads " + control.Text);
                        // Mono's drop-down leaves rows lower than a line of the font blank.
                        Assert.False(control is ComboBox box && box.ItemHeight < TextRenderer.MeasureText("Ag", box.Font).Height, page.TreeNodeName + ": " + control.Name + " rows");
                    }
                    Assert.False(controlName.IsMatch(page.TreeNodeName));
                }
            }
        }

        [Fact]
        public void ARulesetAddedThroughAlertingsAddIsSavedAndShownWhenTheConfigurationIsReopened()
        {
            string name = "i61 cfg " + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A ruleset of the core, as the console's Import saves one.
            AlertRuleset ruleset = new AlertRuleset { Name = name + " rules", RulesetInternalName = name.Replace(' ', '.'), RulesetDate = DateTime.Now.ToString() };
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.AgentConfiguration, CannedRights.View, CannedRights.Edit));
            ClientConfigForm tool = (ClientConfigForm)FormMain.GetTool("ClientConfigForm", false, true);
            try
            {
                ruleset.SaveToDB();
                using (ldPropertySheetDialog sheet = tool.CreateSheet(null))
                {
                    sheet.Show();
                    sheet.Controls.Find("configurationName", true)[0].Text = name;
                    PanelObject alerting = (PanelObject)sheet.Panels["ClientConfig.Eventing"];
                    sheet.SelectPanel(alerting);
                    List<string> offered = null;
                    ConsoleSession.WhenShown("AddEventConfig", dialog =>
                    {
                        TreeView tree = (TreeView)dialog.Controls.Find("treeViewEventConfigs", true)[0];
                        offered = tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToList();
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == ruleset.RulesetName);
                        ((Button)dialog.Controls.Find("buttonAdd", true)[0]).PerformClick();
                        ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
                    });
                    ((Button)alerting.Controls.Find("buttonAdd", true)[0]).PerformClick();
                    Assert.Contains("DALSALOR Default Rule Set", offered);
                    ClickOk(sheet);
                }
                Assert.IsType<AlertForm>(FormMain.GetTool("AlertForm", false, false));

                using (ldPropertySheetDialog sheet = tool.CreateSheet(name))
                {
                    sheet.Show();
                    ListBox chosen = (ListBox)((Control)sheet.Panels["ClientConfig.Eventing"]).Controls.Find("listBoxEventConfigs", true)[0];
                    Assert.Equal(new[] { "DALSALOR Default Rule Set", ruleset.RulesetName }, chosen.Items.Cast<EventConfigItem>().Select(i => i.ConfigName).OrderBy(n => n));
                }
            }
            finally
            {
                ClientCfgPanelManager.DeleteConfiguration(name);
                CyviViaDatabase.Get().ExecuteNonQueryP("DELETE FROM AlertRulesets WHERE Guid = ?", ruleset.Guid);
                FormMain.GetTool("AlertForm", false, false)?.Dispose();
                tool.Dispose();
                main.Dispose();
            }
        }

        [Fact]
        public void AUserWithoutFirewallRightsCannotConfigureBehaviorsAfterSwitchingTheFirewallOn()
        {
            FormMain main = ConsoleSession.SignIn(UmData.Definition(CannedPermissions.AgentConfiguration, CannedRights.View, CannedRights.Edit));
            ClientConfigForm tool = (ClientConfigForm)FormMain.GetTool("ClientConfigForm", false, true);
            try
            {
                using (ldPropertySheetDialog sheet = tool.CreateSheet(null))
                {
                    sheet.Show();
                    PanelObject firewall = (PanelObject)sheet.Panels["ClientConfig.Firewall"];
                    CheckBox on = (CheckBox)firewall.Controls.Find("checkBoxFirewall", true)[0];
                    Assert.False(on.Checked);
                    sheet.SelectPanel(firewall);
                    on.Checked = true;
                    Assert.False(firewall.Controls.Find("buttonConfigure", true)[0].Enabled);
                }
            }
            finally
            {
                tool.Dispose();
                main.Dispose();
            }
        }

        [Fact]
        public void ADoubleClickOnAnEmptyPartOfTheListOpensNoSheet()
        {
            using (ClientConfigForm tool = new ClientConfigForm())
            using (Timer closer = new Timer { Interval = 300 })
            {
                tool.Show();
                bool opened = false;
                closer.Tick += delegate
                {
                    foreach (Form sheet in Application.OpenForms.OfType<ldPropertySheetDialog>().ToArray())
                    {
                        opened = true;
                        sheet.Close();
                    }
                };
                closer.Start();
                // Mono's list raises ItemActivate on a double click of its item area, a row under it or not.
                ListView list = ConsoleSession.Find<ListView>(tool);
                object items = typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(items, new object[] { EventArgs.Empty });
                Assert.False(opened);
            }
        }

        private const string CustomVariables = "02a6bb4d-56b9-407b-aafa-934039c5238f";
        private const string WindowsFirewall = "1db40ba4-72d1-466a-8924-171616e231f1";

        private static ComboBox Settings(ldPropertySheetDialog sheet, string page)
        {
            return (ComboBox)((Control)sheet.Panels["ClientConfig." + page]).Controls.Find("comboBoxSettings", true)[0];
        }

        [Fact]
        public void BehaviorsPickedOnCustomVariablesAndFirewallAreSavedWithTheConfigurationAndShownAgain()
        {
            string name = "i61 behaviors " + Guid.NewGuid().ToString("N").Substring(0, 8);
            try
            {
                using (ClientConfigForm tool = new ClientConfigForm())
                {
                    using (ldPropertySheetDialog sheet = tool.CreateSheet(null))
                    {
                        sheet.Show();
                        sheet.Controls.Find("configurationName", true)[0].Text = name;
                        Control page = (Control)sheet.Panels["ClientConfig.CustomVariables"];
                        sheet.SelectPanel((PanelObject)page);
                        Assert.Contains(CustomVariables, Settings(sheet, "CustomVariables").Items.Cast<AgentBehaviorItem>().Select(i => i.BehaviorValue));
                        Settings(sheet, "CustomVariables").SelectedIndex = -1;

                        // Configure... opens the tool on custom variables; the behavior picked there is selected on the page.
                        ConsoleSession.WhenShown("PatchForm", picker =>
                        {
                            ListView behaviors = ConsoleSession.Find<ListView>(picker);
                            Assert.DoesNotContain(WindowsFirewall, behaviors.Items.Cast<ListViewItem>().Select(i => (string)i.Tag));
                            behaviors.Items.Cast<ListViewItem>().Single(i => (string)i.Tag == CustomVariables).Selected = true;
                            ((Button)picker.AcceptButton).PerformClick();
                        });
                        ((Button)page.Controls.Find("buttonConfigure", true)[0]).PerformClick();
                        Assert.Equal(CustomVariables, Settings(sheet, "CustomVariables").SelectedValue);

                        Settings(sheet, "Firewall").SelectedValue = WindowsFirewall;
                        ClickOk(sheet);
                    }

                    using (ldPropertySheetDialog sheet = tool.CreateSheet(name))
                    {
                        sheet.Show();
                        Assert.Equal(CustomVariables, Settings(sheet, "CustomVariables").SelectedValue);
                        Assert.Equal(WindowsFirewall, Settings(sheet, "Firewall").SelectedValue);
                    }
                }
            }
            finally
            {
                ClientCfgPanelManager.DeleteConfiguration(name);
            }
        }
    }
}
