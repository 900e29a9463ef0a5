using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.Public.Configurations.VPN;
using Mobile.Public.Profiles;
using Mobile.WinUI;
using Mobile.WinUI.Commands;
using Mobile.WinUI.Framework;
using Mobile.WinUI.Policies;
using Mobile.WinUI.Settings;
using Tests.UserManagementBusiness;
using Tests.WinConsoleHost;
using Xunit;
using Perm = Mobile.Public.MobileRBAConstants.Permissions;

namespace Tests.MobileWinUIPart
{
    /// <summary>The console's mobility tools stop at their licence gate, which refuses here.</summary>
    [Collection("SuiteDatabase")]
    public class MobileToolsTests
    {
        [Fact]
        public void TheConsoleKeepsTheUnlicensedMobilityToolsAndTheirDialogsClosedByEveryRoute()
        {
            FormMain main = ConsoleSession.SignIn(
                UmData.Definition((int)Perm.Mobility, CannedRights.View, CannedRights.Edit),
                UmData.Definition((int)Perm.Wipe, CannedRights.Edit));
            main.Show();
            // A dialog opened modally would wait for its user: the guard closes it and tells.
            bool opened = false;
            Timer guard = new Timer { Interval = 200 };
            guard.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Assembly == typeof(MobilityPluginForm).Assembly).ToArray())
                {
                    opened = true;
                    form.Close();
                }
            };
            guard.Start();
            try
            {
                Assert.True(MobilityPluginForm.VerifyRights(main.NTUser.AuthPlugin));
                Assert.False(MobilityPluginForm.IsLicenseAuthorized());
                Assert.False(MobilePolicyPluginForm.IsLicenseAuthorized());
                Assert.DoesNotContain(main.ToolList.Items.Cast<ListViewItem>(), i => ((string)i.Tag).StartsWith("Mobile.WinUI."));

                foreach (string name in new[] { typeof(MobilityPluginForm).FullName, "MobilePolicyPluginForm",
                    typeof(Configure_Dialog).FullName, "Configure_Dialog", typeof(DeviceTypeForm).FullName })
                {
                    Assert.Null(main.OpenTool(name));
                    Assert.Null(FormMain.GetTool(name));
                }
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.GetType().Assembly == typeof(MobilityPluginForm).Assembly);
                Assert.False(opened);
            }
            finally
            {
                guard.Dispose();
                main.Close();
            }
        }

        /// <summary>An interface whose calls go to answer (method name, arguments); a null answer gives the return type's empty value.</summary>
        class Stand<T> : RealProxy
        {
            readonly Func<string, object[], object> answer;

            Stand(Func<string, object[], object> answer) : base(typeof(T)) { this.answer = answer; }

            public static T Of(Func<string, object[], object> answer) { return (T)new Stand<T>(answer).GetTransparentProxy(); }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                object result = answer(call.MethodName, call.Args);
                if (type == typeof(void))
                    result = null;
                else if (result == null && type != typeof(string) && (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null))
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }

        /// <summary>Console services over the given web service, with each string id as its own text; message boxes are answered Yes.</summary>
        static IMobileServices Services(Func<string, object[], object> webService, out Timer yes)
        {
            IMobileWebService ws = Stand<IMobileWebService>.Of(webService);
            yes = new Timer { Interval = 100 };
            yes.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToArray())
                    box.DialogResult = DialogResult.Yes;
            };
            yes.Start();
            return Stand<IMobileServices>.Of((name, args) => name == "GetMobileWSInstance" ? ws : name == "GetLocalizedString" ? args[0] : null);
        }

        [Fact]
        public void DeletingTwoCertificatesOfOneVpnClearsBothAndKeepsThePolicysPayload()
        {
            var policy = new MobileDevicePolicy { Name = "Sales" };
            policy.ConfigurationIDs.Add(10);
            policy.ConfigurationIDs.Add("mail");
            var savedVpn = new List<L2TP_IPSecCRTConfig>();
            Timer yes;
            IMobileServices services = Services((name, args) =>
            {
                switch (name)
                {
                    case "GetDeviceConfigInformation":
                        var info = new DeviceConfigInfo();
                        info.EvritraConfigList.Add(new EvritraDeviceConfigInfo { Identity = 20, ConfigType = L2TP_IPSecCRTConfig.ConfigName });
                        return info;
                    case "GetDeviceConfig": return new L2TP_IPSecCRTConfig { CACertificate = new RootCertSelection(10), UserCertificate = new UserCertSelection(11) };
                    case "OverwriteDeviceConfig": savedVpn.Add((L2TP_IPSecCRTConfig)args[1]); return null;
                    case "GetDevicePolicyIdentities": return new[] { 1 };
                    case "GetDevicePolicy": return policy;
                    default: return null;
                }
            }, out yes);
            using (yes)
            {
                Assert.True(new ConfigDeletion(services).DeleteConfigs(new List<object> { 10, 11 }, null));
            }
            Assert.NotEmpty(savedVpn);
            Assert.Null(savedVpn.Last().CACertificate);
            Assert.Null(savedVpn.Last().UserCertificate);
            Assert.Equal(new object[] { "mail" }, policy.ConfigurationIDs);
        }

        [Fact]
        public void DeletingTwoInUsePoliciesOfOneNameDeletesEachOnce()
        {
            var deleted = new List<int>();
            int lookups = 0;
            Timer yes;
            IMobileServices services = Services((name, args) =>
            {
                switch (name)
                {
                    case "GetActiveDirectoryEntryIDsWithPolicy":
                        if (++lookups > 10) throw new InvalidOperationException("the deletion goes round in circles");
                        return new[] { 100, 101 };
                    case "GetActiveDirectoryPolicyID": return (int)args[0] == 100 ? 3 : 4;
                    case "GetDevicePolicyIdentities": return new[] { 3, 4 };
                    case "GetDevicePolicyName": return "Old";
                    case "DeleteDevicePolicy": deleted.Add((int)args[0]); return null;
                    default: return null;
                }
            }, out yes);
            using (yes)
            {
                Assert.True(new PolicyDeletion(services).DeletePolicies(new[] { 3, 4 }));
            }
            Assert.Equal(new[] { 3, 4 }, deleted.OrderBy(i => i));
        }

        [Fact]
        public void ADiscoveryCommandsRowShowsWhenItFinishedInAColumnOfTheList()
        {
            var columns = new List<string>();
            GetDevicesListNode.AddDefaultColumns((key, width) => columns.Add(key));
            DateTime finished = new DateTime(2024, 5, 6, 7, 8, 9);
            var node = new GetDevicesListNode(new GetDevicesUIData { CommonData = new CommandUIData { DateCommandCreated = finished.AddMinutes(-5), DateCommandFinished = finished, CommandOwner = "admin" }, NumberDevicesDiscovered = 3 });
            node.Initialize(Stand<IMobileServices>.Of((name, args) => name == "GetLocalizedDateTime" ? ((DateTime)args[0]).ToString("s") : name == "GetLocalizedString" ? args[0] : null));
            var shown = new List<string>();
            node.GetColumnData((key, data) => { if (columns.Contains(key)) shown.Add(data); });
            Assert.Contains("2024-05-06T07:08:09", shown);
        }

        [Fact]
        public void AFirstEnrollmentProfileIsSavedWithoutThePushCertificatePrompt()
        {
            iOSEnrollmentSettings saved = null;
            Timer yes;
            IMobileServices services = Services((name, args) => name == "UpdateIOSEnrollmentSettings" ? saved = (iOSEnrollmentSettings)args[0] : null, out yes);
            using (yes)
            using (var page = new ConfigureiOSEnrollmentSettings())
            {
                page.Initialize(services);
                page.SetupData(null);
                page.OnSave();
            }
            Assert.Equal("IOS_Enrollment_Default_Name", saved.Name);
            Assert.Equal(string.Empty, saved.PushCertSubject);
        }
    }
}
