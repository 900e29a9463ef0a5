using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;

namespace Tests.CertPermsPart
{
    public class CertPermsTests
    {
        private static void Main(params string[] args)
        {
            MethodInfo main = Assembly.Load("CertPerms").GetType("CertPerms.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            try { main.Invoke(null, new object[] { args }); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        // Mono finds the certificate and its RSA key, then stops at the Windows machine-key folder,
        // which does not exist here (and Mono's file ACL calls would throw PlatformNotSupportedException).
        [Fact]
        public void GrantOnCertificateWithKeyGoesOnToTheKeyFileLookup()
        {
            using (TestCertificate cert = new TestCertificate(withKey: true))
            {
                DirectoryNotFoundException e = Assert.Throws<DirectoryNotFoundException>(() => Main(cert.Subject, "Network Service", "Read"));
                Assert.Contains(@"Microsoft\Crypto\RSA\MachineKeys", e.Message);
            }
        }

        [Fact]
        public void CertificateWithoutKeyOrNoMatchChangesNothing()
        {
            using (TestCertificate cert = new TestCertificate(withKey: false))
                Main(cert.Subject, "Network Service", "Read");
            Main("certperms-none-" + Guid.NewGuid().ToString("N"), "Network Service", "FullControl");
        }

        [Fact]
        public void FewerThanThreeArgumentsThrowBeforeAnyLookup()
        {
            Assert.Throws<IndexOutOfRangeException>(() => Main("subject", "Network Service"));
        }
    }
}
