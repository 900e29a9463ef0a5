using System;
using System.Diagnostics;
using System.IdentityModel.Tokens;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Commands.Public;
using Commands.WSProxy;
using Xunit;

namespace Tests.CommandsWSProxyPart
{
    [Collection("Commands registry")]
    public class CommandsWSProxyTests
    {
        static void OpenSsl(string args, string dir)
        {
            var psi = new ProcessStartInfo("openssl", args) { WorkingDirectory = dir, UseShellExecute = false };
            using (Process p = Process.Start(psi)) { p.WaitForExit(); }
        }

        // The proxy looks its client certificate up by subject name in the machine's personal store.
        static void EnsureClientCertificate()
        {
            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadWrite);
            if (store.Certificates.Find(X509FindType.FindBySubjectName, Constants.WebServiceCertName, false).Count == 0)
            {
                string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=" + Constants.WebServiceCertName + " -keyout k.pem -out c.pem", dir);
                OpenSsl("pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey k.pem -in c.pem -passout pass:p -out c.pfx", dir);
                store.Add(new X509Certificate2(Path.Combine(dir, "c.pfx"), "p", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet));
                Directory.Delete(dir, true);
            }
            store.Close();
        }

        [Fact]
        public void OpensCommandsChannelWithClientCertificate()
        {
            EnsureClientCertificate();
            ICommandsWS client = null;
            try
            {
                client = CommandsWSProxy.GetCommandsWebClient();
            }
            catch (InvalidOperationException ex) when (ex.Message.Contains("IRequestSessionChannel"))
            {
                // Mono's WCF has no secure-session channel for message security: the factory is built, no channel.
            }
            CommandsWSProxy.CloseClient(client);

            var factory = (ChannelFactory<ICommandsWS>)typeof(CommandsWSProxy)
                .GetField("_channelFactory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal("CN=" + Constants.WebServiceCertName, factory.Credentials.ClientCertificate.Certificate.Subject);
            Assert.Equal(new Uri(Settings.Get().ServerURL), factory.Endpoint.Address.Uri);
            Assert.Equal(Constants.WebServiceCertName, factory.Endpoint.Address.Identity.IdentityClaim.Resource);
            var binding = Assert.IsType<WSHttpBinding>(factory.Endpoint.Binding);
            Assert.Equal(SecurityMode.Message, binding.Security.Mode);
            Assert.Equal(MessageCredentialType.Certificate, binding.Security.Message.ClientCredentialType);
            Assert.Equal(TimeSpan.FromMinutes(Settings.Get().TimeoutMinutes), binding.SendTimeout);
        }

        [Fact]
        public void TrustsAsTheCommandServerOnlyTheCertificateThisMachineHolds()
        {
            EnsureClientCertificate();
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(CommandsWSProxy).TypeHandle);
            var factory = (ChannelFactory<ICommandsWS>)typeof(CommandsWSProxy)
                .GetField("_channelFactory", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var validator = factory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator;

            // The server's certificate is the one both ends hold in the machine's personal store.
            validator.Validate(factory.Credentials.ClientCertificate.Certificate);
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                OpenSsl("req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=" + Constants.WebServiceCertName + " -keyout k.pem -out c.pem", dir);
                var other = new X509Certificate2(Path.Combine(dir, "c.pem"));
                Assert.Throws<SecurityTokenValidationException>(() => validator.Validate(other));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
