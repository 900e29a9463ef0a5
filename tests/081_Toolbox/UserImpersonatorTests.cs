using System;
using System.Diagnostics;
using System.Security;
using System.Security.Principal;
using Toolbox;
using Xunit;

namespace Tests.ToolboxPart
{
    /// <summary>A local account made for these tests (needs root); removed afterwards.</summary>
    public sealed class LocalAccount : IDisposable
    {
        public const string Name = "tests081";
        public readonly string Password = Guid.NewGuid().ToString("N");

        public LocalAccount()
        {
            Run("useradd", "-M -s /usr/sbin/nologin " + Name, null);
            Run("chpasswd", "", Name + ":" + Password);
        }

        public void Dispose() { Run("userdel", Name, null); }

        static void Run(string file, string args, string input)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true };
            using (Process p = Process.Start(start))
            {
                if (input != null) p.StandardInput.WriteLine(input);
                p.StandardInput.Close();
                p.WaitForExit();
            }
        }
    }

    /// <summary>Impersonation changes the whole process's effective user: run alone.</summary>
    [CollectionDefinition("Toolbox impersonation", DisableParallelization = true)]
    public class ImpersonationCollection : ICollectionFixture<LocalAccount> { }

    [Collection("Toolbox impersonation")]
    public class UserImpersonatorTests
    {
        readonly LocalAccount _account;
        public UserImpersonatorTests(LocalAccount account) { _account = account; }

        static SecureString Secure(string text)
        {
            SecureString s = new SecureString();
            foreach (char c in text) s.AppendChar(c);
            return s;
        }

        [Fact]
        public void ActsAsTheAccountUntilDisposed()
        {
            string self = WindowsIdentity.GetCurrent().Name;
            using (new UserImpersonator(LocalAccount.Name, Secure(_account.Password)))
                Assert.Equal(LocalAccount.Name, WindowsIdentity.GetCurrent().Name);
            Assert.Equal(self, WindowsIdentity.GetCurrent().Name);
        }

        [Fact]
        public void WrongPasswordOrNoUserNameLeavesTheIdentityAlone()
        {
            string self = WindowsIdentity.GetCurrent().Name;
            Exception e = Assert.Throws<Exception>(() => new UserImpersonator(null, LocalAccount.Name, Secure("wrong")));
            Assert.Equal("Logon user failed with Win32 error code 1326. Domain: null; User: " + LocalAccount.Name, e.Message);

            using (new UserImpersonator("", Secure("")))
                Assert.Equal(self, WindowsIdentity.GetCurrent().Name);
        }
    }
}
