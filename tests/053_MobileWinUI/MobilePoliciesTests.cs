using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Aga.Controls.Tree;
using CyviVia.DirectoryService.Business;
using CyviVia.ManagementSuite.Database;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;
using Mobile.WinUI.Policies;
using Mobile.WinUI.Policies.Athena;
using Mobile.WinUI.Settings;
using Tests.MobileWcfServicePart;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Perm = Mobile.Public.MobileRBAConstants.Permissions;

namespace Tests.MobileWinUIPart
{
    /// <summary>The settings dialog, the policy and configuration editors and the directory browser of the plug-in.</summary>
    public class MobilePoliciesTests
    {
        static IMobileServices Services
        {
            get { return MobileServices.GetInstance(); }
        }

        static string Text(string id)
        {
            return Services.GetLocalizedString(id);
        }

        static Control Named(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single();
        }

        static MobileDevicePolicy Policy(int id)
        {
            return Services.GetMobileWSInstance().GetDevicePolicy(id, Text("Value_PrettyDefaultPolicyName"), Text("Value_PrettyDefaultPolicyDescription"), DeviceConfigInfo.PayloadSource.TargetDevice.All);
        }

        static int PolicyNamed(string name)
        {
            return Services.GetMobileWSInstance().GetDevicePolicyIdentities(Text("Value_PrettyDefaultPolicyName"), Text("Value_PrettyDefaultPolicyDescription")).Single(id => Policy(id).Name == name);
        }

        [Fact]
        public void SettingsDialogSavesTheDiscoveryPage()
        {
            using (new WebHostRights(Perm.Mobility))
            {
                MobileToolsTests.SignIn();
                IMobileWebService ws = Services.GetMobileWSInstance();
                RecentlyDiscoveredInterval before = ws.GetRecentlyDiscoveredInterval();
                using (Configure_Dialog dialog = new Configure_Dialog())
                {
                    dialog.Show();
                    ConfigureSettings page = dialog.Pages.OfType<ConfigureSettings>().Single();
                    dialog.ShowPage(page);
                    ComboBox intervals = (ComboBox)Named(page, "_recentlyDiscoveredComboBox");
                    intervals.SelectedIndex = (intervals.SelectedIndex + 1) % intervals.Items.Count;
                    Assert.True(dialog.IsDirty);
                    dialog.Save();
                    Assert.NotEqual(before, ws.GetRecentlyDiscoveredInterval());
                    Assert.False(dialog.IsDirty);
                }
                ws.SetRecentlyDiscoveredInterval(before);
            }
        }

        [Fact]
        public void PoliciesFormCreatesRanksAndAssignsPoliciesAndTheDeletionRemovesThem()
        {
            using (new WebHostRights(Perm.Mobility))
            {
                MobileToolsTests.SignIn();
                string config = UmData.Unique("config053");
                int configId = Services.GetMobileWSInstance().AddDeviceConfig(config, new PasswordConfig { MinLength = 6 });
                string first = UmData.Unique("policy053"), second = UmData.Unique("policy053");
                // The editor offers its payload editors by licence: asked just behind the gate.
                using (PoliciesForm form = new PoliciesForm(LicensedServices.Create()))
                {
                    form.Show();
                    foreach (string name in new[] { first, second })
                    {
                        ConsoleSession.WhenShown("PolicyNameForm", f =>
                        {
                            Named(f, "policyNameTB").Text = name;
                            ((Button)Named(f, "okBtn")).PerformClick();
                        });
                        ((Button)Named(form, "addPolicyBtn")).PerformClick();
                    }
                    int firstId = PolicyNamed(first), secondId = PolicyNamed(second);
                    int firstRank = Policy(firstId).Rank, secondRank = Policy(secondId).Rank;

                    // A new policy ranks first and stays selected: moving it down swaps it with the one before.
                    ((Button)Named(form, "moveDownBtn")).PerformClick();
                    Assert.Equal(firstRank, Policy(secondId).Rank);
                    Assert.Equal(secondRank, Policy(firstId).Rank);

                    ListView configs = (ListView)Named(form, "configLV");
                    configs.Items.Cast<ListViewItem>().Single(i => configId.Equals(i.Tag)).Checked = true;
                    Assert.Contains(configId, Policy(secondId).ConfigurationIDs.Select(Convert.ToInt32));

                    Assert.True(new PolicyDeletion(Services).DeletePolicies(new[] { firstId, secondId }));
                    Assert.DoesNotContain(secondId, Services.GetMobileWSInstance().GetDevicePolicyIdentities(Text("Value_PrettyDefaultPolicyName"), Text("Value_PrettyDefaultPolicyDescription")));
                }
                Services.GetMobileWSInstance().DeleteDeviceConfig(configId);
            }
        }

        [Fact]
        public void ConfigurationsFormWritesAPropertyGridEditBack()
        {
            using (new WebHostRights(Perm.Mobility))
            {
                MobileToolsTests.SignIn();
                IMobileWebService ws = Services.GetMobileWSInstance();
                string name = UmData.Unique("config053");
                int id = ws.AddDeviceConfig(name, new PasswordConfig { MinLength = 6 });
                using (ConfigurationsForm form = new ConfigurationsForm(Services, name))
                {
                    form.Show();
                    PropertyGrid grid = ConsoleSession.Find<PropertyGrid>(form);
                    PasswordConfig shown = Assert.IsType<PasswordConfig>(grid.SelectedObject);
                    Assert.Equal(6, shown.MinLength);
                    GridItem item = grid.SelectedGridItem;
                    shown.MinLength = 9;
                    typeof(PropertyGrid).GetMethod("OnPropertyValueChanged", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(grid, new object[] { new PropertyValueChangedEventArgs(item, 6) });
                }
                EvritraDeviceConfigInfo info;
                Assert.Equal(9, ((PasswordConfig)ws.GetDeviceConfig(id, out info)).MinLength);
                ws.DeleteDeviceConfig(id);
            }
        }

        [Fact]
        public void UserPoliciesFormBrowsesTheDirectoryAndFindsAnEntry()
        {
            const string Url = "LDAP://127.0.0.1";
            string cs = ((Database)CyviViaDatabase.Get()).ConnectionString;
            DirectoryManager directories = new DirectoryManager();
            bool added = directories.FindLDAPServer(cs, Url) == 0;
            if (added)
                directories.AddLDAPServer(cs, Url, "cn=admin,dc=suite,dc=test", "DirAdmin1");
            try
            {
                using (new WebHostRights(Perm.Mobility))
                {
                    MobileToolsTests.SignIn();
                    using (UserPoliciesForm form = new UserPoliciesForm(Services))
                    {
                        form.Show();
                        ComboBox servers = (ComboBox)Named(form, "domainServerCB");
                        servers.SelectedItem = servers.Items.Cast<object>().First(s => s.ToString() == "127.0.0.1");
                        TreeViewAdv tree = (TreeViewAdv)Named(form, "treeView");
                        Assert.Equal(new[] { "dc=suite" }, tree.AllNodes.Select(n => ((ADTreeNodeData)n.Tag).Name));

                        Named(form, "findTB").Text = "alice";
                        ((Button)Named(form, "findNextBtn")).PerformClick();
                        DateTime end = DateTime.Now.AddSeconds(30);
                        while (tree.SelectedNode == null && DateTime.Now < end)
                            Application.DoEvents();
                        Assert.Equal("cn=alice,ou=People,dc=suite,dc=test", ((ADTreeNodeData)tree.SelectedNode.Tag).DistinguishedName);
                    }
                }
            }
            finally
            {
                if (added)
                    directories.DeleteLDAPServer(cs, directories.FindLDAPServer(cs, Url));
            }
        }

        [Fact]
        public void AthenaContainerShowsTheCoresMasterEditorPage()
        {
            MobileToolsTests.SignIn();
            using (AthenaContainerForm form = new AthenaContainerForm(Services))
            {
                // Mono's WebBrowser has no engine here, so the page it would load is fetched below.
                WebBrowser browser = ConsoleSession.Find<WebBrowser>(form);
                Assert.Same(form, browser.ObjectForScripting);
                Assert.False(browser.AllowNavigation);
            }
            using (WebClient client = new WebClient())
                Assert.Contains("MasterEditor", client.DownloadString("http://127.0.0.1:18080/MasterEditor/MasterEditor.aspx"));
        }
    }
}
