using System;
using System.Net;
using System.Security;
using System.Security.Authentication;
using CyviVia.ManagementSuite.Authentication;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;
using CyviVia.ManagementSuite.WinConsole;
using Tests.DiscDllPart;
using Tests.SelmelinCommandWS;
using Tests.UserManagementBusiness;
using Xunit;

namespace Tests.Authentication
{
    /// <summary>
    /// The console signed in through the default plug-in, at 037 on the web host behind its HTTPS front
    /// (https://&lt;core name&gt;/mbsdkservice/msgsdk.asmx), as a directory user of its own (slapd).
    /// Needs db/, ldap/, mobility/ and web/ started, and an X display.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class DefaultSignInTests : IDisposable
    {
        private const string Password = "Passw0rd";
        private readonly string account = "c016" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly ConsoleUser user;

        public DefaultSignInTests()
        {
            MdmWeb.EnsureHost("/mbsdkservice/ready.html");
            Assert.Equal(0, Ldap("ldapadd", "", string.Format("dn: cn={0},ou=People,dc=suite,dc=test\nobjectClass: user\ncn: {0}\nsn: {0}\nsAMAccountName: {0}\nuserPassword: {1}\n", account, Password)));
            user = LDConsoleUser.Add(new ConsoleUser { Username = @"SUITE\" + account, Objectsid = UmData.NewSid(), Usertype = (int)ConsoleUserType.LocalUser });
            LDRole.AddMember(UmData.NewRole("Default sign-in", UmData.Definition(CannedPermissions.CustomDataForms, CannedRights.View)), user.Idn);
        }

        public void Dispose()
        {
            Ldap("ldapdelete", "cn=" + account + ",ou=People,dc=suite,dc=test", null);
        }

        private static int Ldap(string tool, string arguments, string input)
        {
            return Discovery.Run(tool, "-x -H ldap://127.0.0.1:389 -D cn=admin,dc=suite,dc=test -w DirAdmin1 " + arguments, input, null);
        }

        private static SecureString Secure(string text)
        {
            return new NetworkCredential("", text).SecurePassword;
        }

        [Fact]
        public void TheConsoleSignsADirectoryUserInThroughTheCoresWebService()
        {
            FormMain main = FormMain.CreateFormMain();

            Assert.True(main.Login(@"SUITE\" + account, Secure(Password)));

            Assert.IsType<DefaultAuthPlugin>(main.NTUser.AuthPlugin);
            Assert.Equal(@"SUITE\" + account, main.NTUser.UserName);
            Assert.Equal(user.Idn, main.User.ID);
            Assert.True(main.NTUser.CheckRights(DALSALORRights.CustomDataFormsView));
            Assert.False(main.NTUser.CheckRights(DALSALORRights.CustomDataFormsEdit));
        }

        [Fact]
        public void TwoSignedInPluginsEachCheckTheRightsOfTheirOwnUser()
        {
            string other = "c016" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.Equal(0, Ldap("ldapadd", "", string.Format("dn: cn={0},ou=People,dc=suite,dc=test\nobjectClass: user\ncn: {0}\nsn: {0}\nsAMAccountName: {0}\nuserPassword: {1}\n", other, Password)));
            try
            {
                ConsoleUser reader = LDConsoleUser.Add(new ConsoleUser { Username = @"SUITE\" + other, Objectsid = UmData.NewSid(), Usertype = (int)ConsoleUserType.LocalUser });
                LDRole.AddMember(UmData.NewRole("Report readers", UmData.Definition(CannedPermissions.Reports, CannedRights.View)), reader.Idn);

                IAuthPlugin first = AuthFactory.GetAuthPlugin(FormMain.DefaultAuthenticationName, new DefaultCredential { UserName = @"SUITE\" + account, Password = Secure(Password) });
                IAuthPlugin second = AuthFactory.GetAuthPlugin(FormMain.DefaultAuthenticationName, new DefaultCredential { UserName = @"SUITE\" + other, Password = Secure(Password) });

                Assert.True(first.CheckRights(new DALSALORPermission(DALSALORRights.CustomDataFormsView)));
                Assert.False(second.CheckRights(new DALSALORPermission(DALSALORRights.CustomDataFormsView)));
            }
            finally
            {
                Ldap("ldapdelete", "cn=" + other + ",ou=People,dc=suite,dc=test", null);
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedByTheDirectory()
        {
            Assert.False(FormMain.CreateFormMain().Login(@"SUITE\" + account, Secure("wrong")));

            AuthenticationException refused = Assert.Throws<AuthenticationException>(() => AuthFactory.GetAuthPlugin(FormMain.DefaultAuthenticationName,
                new DefaultCredential { UserName = @"SUITE\" + account, Password = Secure("wrong") }));
            Assert.Equal("Failed to authenticate", refused.Message);
        }
    }
}
