using System;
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
        private static ChannelFactory<ICommandsWS> _channelFactory;

        static CommandsWSProxy()
        {
            string endPointName = "CyviVia_CommandsWS";
            WSHttpBinding binding = new WSHttpBinding();
            binding.SendTimeout = new TimeSpan(0, Settings.Get().TimeoutMinutes, 0);
            binding.Security.Mode = SecurityMode.Message;
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            Uri uri = new Uri(Settings.Get().ServerURL);
            DnsEndpointIdentity epi = new DnsEndpointIdentity(endPointName);
            var endPointAdress = new EndpointAddress(uri, epi);

            _channelFactory = new ChannelFactory<ICommandsWS>(binding, endPointAdress);
            _channelFactory.Credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.None;
            _channelFactory.Credentials.ClientCertificate.SetCertificate(StoreLocation.LocalMachine, StoreName.My, X509FindType.FindBySubjectName, endPointName);
        }

        public static ICommandsWS GetCommandsWebClient()
        {
            return _channelFactory.CreateChannel();
        }

        public static void CloseClient(ICommandsWS commandsWS)
        {
            if (commandsWS == null)
                return;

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
    }
}
