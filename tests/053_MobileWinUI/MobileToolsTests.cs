using System.Linq;
using System.Windows.Forms;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.WinConsole;
using Mobile.WinUI;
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
    }
}
