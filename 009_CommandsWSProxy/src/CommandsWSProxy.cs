/*
 * Creates client channels to the command web service from one channel factory that the static
 * constructor builds on first use of the class. The factory uses message-level security with
 * certificates on both sides, with the server address and timeout taken from Settings. Callers get
 * a channel from GetCommandsWebClient and hand it back to CloseClient. The nested validator
 * accepts the server's certificate only when its thumbprint matches a certificate of the same
 * subject name in this machine's personal store.
 */
using System;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Security.Cryptography.X509Certificates;
using Commands.Public;
using System.ServiceModel.Description;

namespace Commands.WSProxy
{
    public class CommandsWSProxy
    {
        /// <summary>
        /// Every channel shares this factory's binding, address and credentials.
        /// </summary>
        private static ChannelFactory<ICommandsWS> _channelFactory;

        static CommandsWSProxy()
        {
            string endPointName = "CyviVia_CommandsWS";
            WSHttpBinding binding = new WSHttpBinding();
            // TimeoutMinutes is read as whole minutes, so a value of 5 gives a five-minute send
            // timeout.
            binding.SendTimeout = new TimeSpan(0, Settings.Get().TimeoutMinutes, 0);
            binding.Security.Mode = SecurityMode.Message;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            // These limits are raised to int.MaxValue so that large replies are not rejected by
            // the binding's default quotas.
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            Uri uri = new Uri(Settings.Get().ServerURL);
            // The expected server identity is the same name used to find the client certificate
            // and to check the server certificate.
            DnsEndpointIdentity epi = new DnsEndpointIdentity(endPointName);
            var endPointAdress = new EndpointAddress(uri, epi);

            _channelFactory = new ChannelFactory<ICommandsWS>(binding, endPointAdress);
            _channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.Custom;
            _channelFactory.Credentials.ServiceCertificate.Authentication.CustomCertificateValidator = new ServiceCertificateValidator(endPointName);
            // The client certificate is looked up by subject name in the LocalMachine\My store.
            _channelFactory.Credentials.ClientCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindBySubjectName, endPointName);
        }

        public static ICommandsWS GetCommandsWebClient()
        {
            // Each call returns a new channel, which the caller should pass to CloseClient.
            return _channelFactory.CreateChannel();
        }

        public static void CloseClient(ICommandsWS commandsWS)
        {
            if (commandsWS == null)
                return;

            // Close can throw on a faulted channel, so Abort is tried next, and any error from
            // either is swallowed.
            try
            {
                ((IClientChannel)commandsWS).Close();
            }
            catch (Exception)
            {
                try
                {
                    ((IClientChannel)commandsWS).Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Trusts the command server's certificate as the server trusts this client's: only when it
        /// is a certificate of that name in the local machine's personal store.
        /// </summary>
        class ServiceCertificateValidator : X509CertificateValidator
        {
            private readonly string _name;

            public ServiceCertificateValidator(string name)
            {
                _name = name;
            }

            public override void Validate(X509Certificate2 certificate)
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly);
                try
                {
                    // Because validOnly is false, expired certificates still match; only
                    // thumbprints are compared.
                    foreach (X509Certificate2 own in store.Certificates.Find(X509FindType.FindBySubjectName, _name, false))
                    {
                        if (own.Thumbprint == certificate.Thumbprint)
                            return;
                    }
                }
                finally
                {
                    store.Close();
                }
                // This is reached when no certificate of that name in the store has the same
                // thumbprint.
                throw new SecurityTokenValidationException("Service certificate is not trusted");
            }
        }
    }
}
