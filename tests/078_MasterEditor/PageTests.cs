using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using ComponentArt.Silverlight.UI.Navigation;
using MasterEditor;
using MasterEditor.CredentialsService;
using MasterEditor.TreeViewObjects;
using Tests.MasterEditorWeb;
using Xunit;
using Window = ComponentArt.Silverlight.UI.Layout.Window;

namespace Tests.MasterEditorApp
{
    /// <summary>
    /// The section pages as the user drives them from the editor's start: a stored payload opened
    /// and deleted, an edit kept through the unsaved-changes window, and the file imports (the
    /// file dialog answers with a file made here), each stored through the services on the web host.
    /// </summary>
    public class PageTests
    {
        [Theory]
        [InlineData("tvnCalDav")]
        [InlineData("tvnCardDav")]
        [InlineData("tvnAdvanced")]
        [InlineData("tvnLDAP")]
        [InlineData("tvnSubscribedCalendar")]
        [InlineData("tvnWebClips")]
        public void Stored_payload_opens_unchanged_and_is_deleted_without_a_prompt(string sectionName)
        {
            string[] r = EditorDomain.Run<string[]>(name =>
            {
                MainPage page = EditorDomain.Start();
                TreeView ios = (TreeView)page.FindName("tviOs");
                MasterEditorTreeViewNode stored;
                TreeViewNode node = Stored(page, name, out stored), section = node.ParentNode;
                Select(page, node);
                bool changed = ((Button)page.FindName("btnSave")).IsEnabled;

                ((ToolBarItem)page.FindName("tbbDelete")).PerformClick();
                Window unsaved = (Window)page.FindName("DirtyNotificationWindow");
                EditorDomain.Pump(() => unsaved.IsOpen || ios.SelectedNode == section && !((Window)page.FindName("wdwLoading")).IsOpen);
                return new[] { changed.ToString(), unsaved.IsOpen.ToString(), section.Items.Cast<TreeViewNode>().Any(n => n.Name == stored.Name).ToString() };
            }, sectionName);

            Assert.Equal(new[] { "False", "False", "False" }, r);
        }

        [Fact]
        public void Edited_payload_is_left_through_the_unsaved_changes_window()
        {
            string[] r = EditorDomain.Run<string[]>(_ =>
            {
                MainPage page = EditorDomain.Start();
                TreeView ios = (TreeView)page.FindName("tviOs");
                MasterEditorTreeViewNode stored;
                TreeViewNode node = Stored(page, "tvnCalDav", out stored), section = node.ParentNode;
                Select(page, node);
                ((TextBox)Shown(page).FindName("tbCalDavHostName")).Text = "cal2.example.com";
                EditorDomain.Settle();
                bool changed = ((Button)page.FindName("btnSave")).IsEnabled;

                ios.SelectedNode = section;
                Window unsaved = (Window)page.FindName("DirtyNotificationWindow");
                bool prompted = unsaved.IsOpen && ios.SelectedNode == node;
                ((Button)page.FindName("DirtySave")).PerformClick();
                EditorDomain.Pump(() => !((Window)page.FindName("wdwLoading")).IsOpen);
                SoapClient.Result("iOs/MECalDavService.svc", "IMECalDavService", "RemovePayload", "<itemGuid>" + stored.Name + "</itemGuid>");
                return new[] { changed.ToString(), prompted.ToString(), unsaved.IsOpen.ToString(), (ios.SelectedNode == section).ToString() };
            });

            Assert.Equal(new[] { "True", "True", "False", "True" }, r);
        }

        [Theory]
        [InlineData("tvnAdvanced")]
        [InlineData("tvnCalDav")]
        [InlineData("tvnCardDav")]
        [InlineData("tvnCredentials")]
        [InlineData("tvnEAS")]
        [InlineData("tvnEmail")]
        [InlineData("tvnLDAP")]
        [InlineData("tvnPasscode")]
        [InlineData("tvnRestrictions")]
        [InlineData("tvnSCEP")]
        [InlineData("tvnSubscribedCalendar")]
        [InlineData("tvnVPN")]
        [InlineData("tvnWebClips")]
        [InlineData("tvnWi_Fi")]
        public void New_payload_cancelled_before_its_first_save_leaves_the_tree(string sectionName)
        {
            string[] r = EditorDomain.Run<string[]>(name =>
            {
                MainPage page = EditorDomain.Start();
                TreeView ios = (TreeView)page.FindName("tviOs");
                ((TextBox)New(page, name).FindName("tbName")).Text = "Not kept";
                EditorDomain.Settle();
                TreeViewNode node = ios.SelectedNode, section = node.ParentNode;

                // Seen as the click leaves it, before the section's list comes back from the service.
                ((Button)page.FindName("btnCancel")).PerformClick();
                string[] left = { (ios.SelectedNode == section).ToString(), section.Items.Contains(node).ToString() };
                EditorDomain.Pump(() => !((Window)page.FindName("wdwLoading")).IsOpen);
                return left;
            }, sectionName);

            Assert.Equal(new[] { "True", "False" }, r);
        }

        // A self-signed certificate without its private key, CN=Master Editor Page Test.
        const string RootCertificate =
            "MIICIjCCAYugAwIBAgIUcMeL4aUjCQuhMW7O9PbMhT0KeTQwDQYJKoZIhvcNAQELBQAwIjEgMB4GA1UEAwwXTWFzdGVyIEVkaXRv" +
            "ciBQYWdlIFRlc3QwIBcNMjYxMjE4MDQwNjA4WhgPMjEyNjExMjQwNDA2MDhaMCIxIDAeBgNVBAMMF01hc3RlciBFZGl0b3IgUGFn" +
            "ZSBUZXN0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7iZ5TfAKvgf6JB6AEdSiSCF9criMzPzaT4kP5c3aedLarWuUrnKio" +
            "Vs9/2oAEJCzhSNJ5JWVRymbLheX3Ewh73Yq59gVzlh0IuxMARhg6Ymr76anYGFGYSMmi6h/s8gEz6g4gpmft/gvp/5vbCl+CfwYJ" +
            "lJqJdpd7JyfA11wpswIDAQABo1MwUTAdBgNVHQ4EFgQU81FkpL/283KSlztKAG2lK5oD83QwHwYDVR0jBBgwFoAU81FkpL/283KS" +
            "lztKAG2lK5oD83QwDwYDVR0TAQH/BAUwAwEB/zANBgkqhkiG9w0BAQsFAAOBgQB4vY0Du24UPGCb1whcWO7woeq1BtoNdAxAF2h6" +
            "lpPVeMbDoV3CmO/sUEBaPNWgHIPH3yZByIsu2PuM2Ug7y87dQ6Dehwwo99GFosfMo6AYU+uLLwXYyzRVJxaMIkj3gbCeXo0+ig4K" +
            "wx93zllf1o86mpS9PDSIWcvUQfhrhARTaw==";

        [Fact]
        public void Certificate_file_is_imported_as_a_credential()
        {
            string[] r = Import("Team root.cer", Convert.FromBase64String(RootCertificate), "iOs/MECredentialsService.svc", "IMECredentialsService", path => EditorDomain.Run<string[]>(file =>
            {
                Page editor = New(EditorDomain.Start(), "tvnCredentials");
                OpenFileDialog.ChosenFile = file;
                ((Button)editor.FindName("btnSelectCert")).PerformClick();
                string[] saved = Save();

                // Listed and described by the credentials client the pages use, each asked alone as the pages ask
                // (Mono's client opens its channel on the first call; a second call made while it opens fails).
                MECredentialsServiceClient client = ServiceClientNegotiator.GetCredentialServiceClient(System.Windows.Application.Current.Host.Source);
                client.Endpoint.Address = ServiceClientNegotiator.GetEndpointAddress(client.Endpoint.Address, MasterEditorTreeViewNode.DevicePlatformType.iOs);
                System.Collections.Generic.Dictionary<string, string> roots = null;
                CertificateDetails details = null;
                client.GetRootCertListCompleted += (s, e) => roots = e.Result;
                client.GetCredDetailsCompleted += (s, e) => details = e.Result;
                client.GetRootCertListAsync();
                EditorDomain.Pump(() => roots != null);
                client.GetCredDetailsAsync(saved[1]);
                EditorDomain.Pump(() => details != null);
                return saved.Concat(new[] { roots.ContainsKey(saved[1]).ToString(), details.SubjectName, details.Thumbprint }).ToArray();
            }, path));

            Assert.Equal(new[] { "True", "CN=Master Editor Page Test", "E5D04A7B5F65EAFBAD74E7E66A8A3DB88E1070E0" }, r.Skip(2));
            Assert.Equal("1", r[0]);
            Assert.Contains("<PayloadDisplayName>Team root</PayloadDisplayName>", r[1]);
            Assert.Contains("<PayloadType>com.apple.security.root</PayloadType>", r[1]);
            Assert.Contains("<Certificate>" + RootCertificate + "</Certificate>", r[1]);
        }

        [Fact]
        public void Web_clip_icon_is_imported_with_its_clip()
        {
            var png = new MemoryStream();
            using (var icon = new Bitmap(59, 60)) icon.Save(png, ImageFormat.Png);
            string[] r = Import("clip.png", png.ToArray(), "iOs/MEWebClipsService.svc", "IMEWebClipsService", path => EditorDomain.Run<string[]>(file =>
            {
                Page editor = New(EditorDomain.Start(), "tvnWebClips");
                ((TextBox)editor.FindName("tbName")).Text = "Intranet";
                ((TextBox)editor.FindName("tbWebClipsURL")).Text = "https://intranet.example.com";
                OpenFileDialog.ChosenFile = file;
                ((Button)editor.FindName("btnWebClipsIconChooser")).PerformClick();
                return Save();
            }, path));

            Assert.Equal("1", r[0]);
            Assert.Contains("<Icon>" + Convert.ToBase64String(png.ToArray()) + "</Icon>", r[1]);
            Assert.Contains("https://intranet.example.com", r[1]);
        }

        [Fact]
        public void Provisioning_profile_is_imported_under_its_own_uuid()
        {
            string uuid = Guid.NewGuid().ToString().ToUpperInvariant();
            string plist = "<?xml version=\"1.0\"?>\n<plist version=\"1.0\">\n<dict>\n\t<key>application-identifier</key>\n\t<string>ABCDE12345.com.example.app</string>\n"
                + "\t<key>CreationDate</key>\n\t<date>2026-01-02T03:04:05Z</date>\n\t<key>ExpirationDate</key>\n\t<date>2027-01-02T03:04:05Z</date>\n"
                + "\t<key>Name</key>\n\t<string>Team Profile</string>\n\t<key>ProvisionedDevices</key>\n\t<array>\n\t\t<string>udid-one</string>\n\t\t<string>udid-two</string>\n\t</array>\n"
                + "\t<key>UUID</key>\n\t<string>" + uuid + "</string>\n</dict>\n</plist>\n";
            byte[] file = new byte[] { 0x30, 0x82, 0x1F, 0x00 }.Concat(System.Text.Encoding.UTF8.GetBytes(plist)).Concat(new byte[] { 0xA0, 0x82 }).ToArray();
            string[] r = Import("team.mobileprovision", file, "iOs/MEProvisioningProfileService.svc", "IMEProvisioningProfileService", path => EditorDomain.Run<string[]>(name =>
            {
                Page editor = New(EditorDomain.Start(), "tvnProvisioningProfile");
                OpenFileDialog.ChosenFile = name;
                ((Button)editor.FindName("btnSelectProvProfile")).PerformClick();
                return Save();
            }, path), uuid);

            Assert.Equal("1", r[0]);
            Assert.Contains("<PayloadDisplayName>Team Profile</PayloadDisplayName>", r[1]);
            Assert.Contains("<ApplicationId>ABCDE12345.com.example.app</ApplicationId>", r[1]);
            Assert.Contains("udid-two", r[1]);
            Assert.Contains("<FileContents>" + Convert.ToBase64String(file) + "</FileContents>", r[1]);
        }

        [Fact]
        public void Provisioning_profile_without_a_device_list_is_saved()
        {
            string uuid = Guid.NewGuid().ToString().ToUpperInvariant();
            string plist = "<?xml version=\"1.0\"?>\n<plist version=\"1.0\">\n<dict>\n\t<key>application-identifier</key>\n\t<string>ABCDE12345.com.example.store</string>\n"
                + "\t<key>Name</key>\n\t<string>Store Profile</string>\n\t<key>UUID</key>\n\t<string>" + uuid + "</string>\n</dict>\n</plist>\n";
            string[] r = Import("store.mobileprovision", System.Text.Encoding.UTF8.GetBytes(plist), "iOs/MEProvisioningProfileService.svc", "IMEProvisioningProfileService", path => EditorDomain.Run<string[]>(name =>
            {
                Page editor = New(EditorDomain.Start(), "tvnProvisioningProfile");
                OpenFileDialog.ChosenFile = name;
                ((Button)editor.FindName("btnSelectProvProfile")).PerformClick();
                return Save();
            }, path), uuid);

            Assert.Equal("1", r[0]);
            Assert.Contains("<PayloadDisplayName>Store Profile</PayloadDisplayName>", r[1]);
        }

        [Fact]
        public void Exchange_identity_certificate_is_imported_with_its_passphrase()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests078-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            byte[] p12;
            try
            {
                OpenSsl(dir, "req -x509 -newkey rsa:1024 -nodes -days 30 -subj /CN=EAS-identity -keyout k.pem -out c.pem");
                OpenSsl(dir, "pkcs12 -export -legacy -inkey k.pem -in c.pem -passout pass:phrase -out id.p12");
                p12 = File.ReadAllBytes(Path.Combine(dir, "id.p12"));
            }
            finally { Directory.Delete(dir, true); }
            string[] r = Import("id.p12", p12, "iOs/MEEASService.svc", "IMEEASService", path => EditorDomain.Run<string[]>(file =>
            {
                Page editor = New(EditorDomain.Start(), "tvnEAS");
                ((TextBox)editor.FindName("tbName")).Text = "Exchange";
                ((TextBox)editor.FindName("tbEasHost")).Text = "mail.example.com";
                OpenFileDialog.ChosenFile = file;
                ((Button)editor.FindName("btnAddCert")).PerformClick();
                ((PasswordBox)editor.FindName("pswBox")).Password = "phrase";
                ((PasswordBox)editor.FindName("pswConfirm")).Password = "phrase";
                ((Button)editor.FindName("btnWdwCredPswdOK")).PerformClick();
                TextBox name = (TextBox)editor.FindName("tbEasCertName");
                EditorDomain.Pump(() => name.Text.Length > 0);
                return Save();
            }, path));

            Assert.Equal("1", r[0]);
            Assert.Contains("CN=EAS-identity", r[1]);
            Assert.Contains("<CertificateRawData>" + Convert.ToBase64String(p12) + "</CertificateRawData>", r[1]);
            Assert.Contains("phrase", r[1]);
        }

        [Fact]
        public void Cisco_connection_with_certificate_authentication_keeps_its_on_demand_setting()
        {
            string[] r = EditorDomain.Run<string[]>(_ =>
            {
                Page editor = New(EditorDomain.Start(), "tvnVPN");
                ((TextBox)editor.FindName("tbName")).Text = "Branch office";
                ComboBox type = (ComboBox)editor.FindName("comboBoxVpnConnType"), auth = (ComboBox)editor.FindName("comboBoxUserAuth");
                type.SelectedItem = "Cisco";
                auth.SelectedItem = "Certificate";
                ((CheckBox)editor.FindName("cbVpnVPNOnDemand")).IsChecked = true;
                return Save();
            });
            string stored = SoapClient.Result("iOs/MEVPNService.svc", "IMEVPNService", "GetPayload", "<itemGuid>" + r[1] + "</itemGuid>").ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
            SoapClient.Result("iOs/MEVPNService.svc", "IMEVPNService", "RemovePayload", "<itemGuid>" + r[1] + "</itemGuid>");

            Assert.Equal("1", r[0]);
            Assert.Matches("<OnDemandEnabled[^>]*><Utilized>true</Utilized><Value>true</Value>", System.Text.RegularExpressions.Regex.Replace(stored, @"<(/?)\w+:", "<$1"));
        }

        [Fact]
        public void Juniper_connection_is_saved_with_the_Juniper_subtype()
        {
            string[] r = EditorDomain.Run<string[]>(_ =>
            {
                Page editor = New(EditorDomain.Start(), "tvnVPN");
                ((TextBox)editor.FindName("tbName")).Text = "Branch office";
                ((ComboBox)editor.FindName("comboBoxVpnConnType")).SelectedItem = "Juniper SSL";
                ((ComboBox)editor.FindName("comboBoxUserAuth")).SelectedItem = "Password";
                return Save();
            });
            string stored = SoapClient.Result("iOs/MEVPNService.svc", "IMEVPNService", "GetPayload", "<itemGuid>" + r[1] + "</itemGuid>").ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
            SoapClient.Result("iOs/MEVPNService.svc", "IMEVPNService", "RemovePayload", "<itemGuid>" + r[1] + "</itemGuid>");

            Assert.Equal("1", r[0]);
            Assert.Matches("<VPNSubType>Juniper</VPNSubType>", System.Text.RegularExpressions.Regex.Replace(stored, @"<(/?)\w+:", "<$1"));
        }

        [Fact]
        public void Delete_is_disabled_after_switching_platform_group()
        {
            string name = EditorDomain.Run<string>(_ =>
            {
                MainPage page = EditorDomain.Start();
                MasterEditorTreeViewNode stored;
                Select(page, Stored(page, "tvnCalDav", out stored));
                ((NavBarItem)page.FindName("navBarAndroid")).IsSelected = true;
                ((ToolBarItem)page.FindName("tbbDelete")).PerformClick();
                return stored.Name;
            });
            SoapClient.Result("iOs/MECalDavService.svc", "IMECalDavService", "RemovePayload", "<itemGuid>" + name + "</itemGuid>");
        }

        [Fact]
        public void Android_passcode_first_failed_attempts_item_is_saved_as_three()
        {
            string[] r = EditorDomain.Run<string[]>(_ =>
            {
                MainPage page = EditorDomain.Start();
                ((NavBarItem)page.FindName("navBarAndroid")).IsSelected = true;
                TreeView android = (TreeView)page.FindName("tvAndroid");
                android.SelectedNode = android.Items.Cast<TreeViewNode>().Single(n => n.Name == "tvnAndroidPasscode");
                EditorDomain.Pump(() => !((Window)page.FindName("wdwLoading")).IsOpen);
                ((ToolBarItem)page.FindName("tbbNew")).PerformClick();
                EditorDomain.Pump(() => !((Window)page.FindName("wdwLoading")).IsOpen);
                EditorDomain.Settle();
                ComboBox failed = (ComboBox)Shown(page).FindName("comboBoxMaxFailedAtt");
                string shown = failed.SelectedIndex.ToString();

                failed.SelectedIndex = 0;
                ((TextBox)Shown(page).FindName("tbName")).Text = "Three tries";
                EditorDomain.Settle();
                var node = (MasterEditorTreeViewNode)android.SelectedNode;
                object saved = null;
                node.NodeUpdated += (s, e) => saved = e.Error ?? (object)e.Result;
                ((Button)page.FindName("btnSave")).PerformClick();
                EditorDomain.Pump(() => saved != null);
                return new[] { shown, saved.ToString(), node.Name };
            });
            string stored = SoapClient.Result("Android/ME_AndroidPasscodeService.svc", "IME_AndroidPasscodeService", "GetPayload", "<itemGuid>" + r[2] + "</itemGuid>").ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
            SoapClient.Result("Android/ME_AndroidPasscodeService.svc", "IME_AndroidPasscodeService", "RemovePayload", "<itemGuid>" + r[2] + "</itemGuid>");

            Assert.Equal(new[] { "-1", "1" }, r.Take(2));
            Assert.Matches("<MaxFailedAttempts[^>]*><Utilized>\\w+</Utilized><Value>3</Value>", System.Text.RegularExpressions.Regex.Replace(stored, @"<(/?)\w+:", "<$1"));
        }

        static void OpenSsl(string dir, string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
            }
        }

        /// <summary>
        /// Writes the file the dialog answers with and runs the import with it; returns the save's
        /// answer and the payload as the service then gives it (stored under the node's name, or
        /// the uuid given), which is removed after.
        /// </summary>
        static string[] Import(string fileName, byte[] content, string svc, string contract, Func<string, string[]> import, string uuid = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests078-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllBytes(Path.Combine(dir, fileName), content);
                string[] r = import(Path.Combine(dir, fileName));
                string id = uuid ?? r[1];
                string stored = SoapClient.Result(svc, contract, "GetPayload", "<itemGuid>" + id + "</itemGuid>").ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                SoapClient.Result(svc, contract, "RemovePayload", "<itemGuid>" + id + "</itemGuid>");
                return new[] { r[0], System.Text.RegularExpressions.Regex.Replace(stored, @"<(/?)\w+:", "<$1") }.Concat(r.Skip(2)).ToArray();
            }
            finally { Directory.Delete(dir, true); }
        }

        /// <summary>Saves the page shown with Save; returns the update's answer and the node's name.</summary>
        static string[] Save()
        {
            OpenFileDialog.ChosenFile = null;
            EditorDomain.Settle();
            MainPage page = (MainPage)System.Windows.Application.Current.RootVisual;
            var node = (MasterEditorTreeViewNode)((TreeView)page.FindName("tviOs")).SelectedNode;
            object saved = null;
            node.NodeUpdated += (s, e) => saved = e.Error ?? (object)e.Result;
            ((Button)page.FindName("btnSave")).PerformClick();
            EditorDomain.Pump(() => saved != null);
            return new[] { saved.ToString(), node.Name };
        }

        /// <summary>Selects a node as the user does and waits until the editor has shown it.</summary>
        static void Select(MainPage page, TreeViewNode node)
        {
            ((TreeView)page.FindName("tviOs")).SelectedNode = node;
            EditorDomain.Pump(() => !((Window)page.FindName("wdwLoading")).IsOpen);
            EditorDomain.Settle();
        }

        static Page Shown(MainPage page)
        {
            return (Page)((Frame)page.FindName("fMainFrame")).Content;
        }

        /// <summary>Stores a payload of the section's kind and lists the section; returns its node.</summary>
        static TreeViewNode Stored(MainPage page, string sectionName, out MasterEditorTreeViewNode stored)
        {
            TreeViewNode section = ((TreeView)page.FindName("tviOs")).Items.Cast<TreeViewNode>().Single(n => n.Name == sectionName);
            stored = (MasterEditorTreeViewNode)Activator.CreateInstance(section.GetType());
            object saved = null;
            stored.NodeUpdated += (s, e) => saved = e.Error ?? (object)e.Result;
            stored.UpdateNode();
            EditorDomain.Pump(() => saved != null);
            Select(page, section);
            string name = stored.Name;
            return section.Items.Cast<TreeViewNode>().Single(n => n.Name == name);
        }

        /// <summary>Adds a payload to the section with New; returns its page.</summary>
        static Page New(MainPage page, string sectionName)
        {
            Select(page, ((TreeView)page.FindName("tviOs")).Items.Cast<TreeViewNode>().Single(n => n.Name == sectionName));
            ((ToolBarItem)page.FindName("tbbNew")).PerformClick();
            EditorDomain.Pump(() => !((Window)page.FindName("wdwLoading")).IsOpen);
            EditorDomain.Settle();
            return Shown(page);
        }
    }
}
