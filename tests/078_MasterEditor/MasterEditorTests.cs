using System;
using System.Linq;
using System.Windows.Controls;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor;
using MasterEditor.TreeViewObjects;
using Tests.MasterEditorWeb;
using Xunit;

namespace Tests.MasterEditorApp
{
    /// <summary>
    /// The editor as its user meets it: the section trees from the configuration service, a payload
    /// added, checked, saved and deleted through its page, and the page that hosts the editor.
    /// </summary>
    public class MasterEditorTests
    {
        [Fact]
        public void Editor_builds_the_iOS_and_Android_trees_from_the_configuration_service()
        {
            string[] trees = EditorDomain.Run<string[]>(_ =>
            {
                MainPage page = EditorDomain.Start();
                Func<string, string> names = tree => string.Join(",", ((TreeView)page.FindName(tree)).Items.Cast<TreeViewNode>().Select(n => n.Name));
                return new[] { names("tviOs"), names("tvAndroid"), (string)((NavBarItem)page.FindName("navbariOs")).Header };
            });

            Assert.Equal("tvnAdvanced,tvnCalDav,tvnCardDav,tvnCredentials,tvnEAS,tvnEmail,tvnLDAP,tvnPasscode,tvnRestrictions,tvnSCEP,tvnSubscribedCalendar,tvnVPN,tvnWebClips,tvnWi_Fi,tvnProvisioningProfile", trees[0]);
            Assert.Equal("tvnAndroidPasscode,tvnAndroidDeviceOptions", trees[1]);
            Assert.Equal("iOS Configuration", trees[2]);
        }

        [Fact]
        public void Editor_adds_validates_saves_and_deletes_a_payload_through_its_page()
        {
            string[] r = EditorDomain.Run<string[]>(_ =>
            {
                MainPage page = EditorDomain.Start();
                TreeView ios = (TreeView)page.FindName("tviOs");
                TreeViewNode section = ios.Items.Cast<TreeViewNode>().Single(n => n.Name == "tvnCalDav");
                ios.SelectedNode = section;
                EditorDomain.Pump(() => section.IsExpanded);

                ((ToolBarItem)page.FindName("tbbNew")).PerformClick();
                Frame frame = (Frame)page.FindName("fMainFrame");
                EditorDomain.Pump(() => frame.Content is MasterPolicyEditor.CalDAV);
                MasterEditorTreeViewNode node = (MasterEditorTreeViewNode)ios.SelectedNode;
                Page editor = (Page)frame.Content;
                Button save = (Button)page.FindName("btnSave");

                EditorDomain.Settle();
                ((TextBox)editor.FindName("tbName")).Text = " ";
                EditorDomain.Settle();
                save.PerformClick();
                string refused = string.Join("|", StatusPanel(page));

                bool saved = false;
                node.NodeUpdated += (s, e) => saved = e.Error == null;
                ((TextBox)editor.FindName("tbName")).Text = "Team calendar";
                ((TextBox)editor.FindName("tbCalDavHostName")).Text = "cal.example.com";
                EditorDomain.Settle();
                save.PerformClick();
                EditorDomain.Pump(() => saved);
                string stored = SoapClient.Result("iOs/MECalDavService.svc", "IMECalDavService", "GetPayload", "<itemGuid>" + node.Name + "</itemGuid>").ToString();

                ((ToolBarItem)page.FindName("tbbDelete")).PerformClick();
                EditorDomain.Pump(() => ios.SelectedNode == section && section.IsExpanded && section.Items.Cast<TreeViewNode>().All(n => n.Name != node.Name));
                bool gone = !SoapClient.Result("iOs/MECalDavService.svc", "IMECalDavService", "GetPayloadList").ToString().Contains(node.Name);
                return new[] { refused, node.Text, stored, gone.ToString() };
            });

            Assert.Equal("Name cannot be left blank|Account Host Name cannot be left blank", r[0]);
            Assert.Equal("Team calendar", r[1]);
            Assert.Contains("Team calendar", r[2]);
            Assert.Contains("cal.example.com", r[2]);
            Assert.Equal("True", r[3]);
        }

        [Fact]
        public void Host_page_embeds_the_editor_package()
        {
            SoapClient.Result("MEConfigService.svc", "IMEConfigService", "GetMEConfigItems");
            string html = new System.Net.WebClient().DownloadString(SoapClient.BaseUrl.Replace("Services/", "MasterEditor.aspx"));
            Assert.Contains("application/x-silverlight-2", html);
            Assert.Contains("<param name=\"source\" value=\"ClientBin/MasterEditor.xap\" />", html);
        }

        static string[] StatusPanel(MainPage page)
        {
            return ((StackPanel)page.FindName("pnlStatus")).Children.Cast<Border>()
                .Select(b => ((TextBlock)((StackPanel)b.Child).Children[1]).Text).ToArray();
        }
    }
}
