/*
 * Builds WCF client channels to the server's web service over HTTPS with Windows authentication.
 * Both public entry points go through GetMobileWebClientWithUrl, and the console variant passes a
 * delegate that sets credentials. Each call replaces the shared static _channelFactory; callers
 * pass the returned channel to CloseClient when done.
 */
using System;
using System.DirectoryServices;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Net.Security;
using System.Net;

namespace Mobile.Public
{
    public class MobileWSProxy
    {
        /// <summary>
        /// Holds only the factory from the most recent call, since it is overwritten each time a
        /// client is built.
        /// </summary>
        private static ChannelFactory<IMobileWebService> _channelFactory;

        public static IMobileWebService GetMobileWebClientFromLocalRegistry()
        {
            return GetMobileWebClientWithUrl(Settings.Get().ServerURL, null);
        }

        public static IMobileWebService GetMobileWebClientForConsole(string coreName, string domain, string userName, SecureString password)
        {
            string endPointUrl = string.Format("https://{0}/CyviVia/Mobility/MobileWebService.svc", coreName);

            // The lambda runs after the binding and serializer limits are set but before
            // CreateChannel, so the credentials are in place when the channel is made.
            return GetMobileWebClientWithUrl(endPointUrl, (channelFactory) =>
            {
                channelFactory.Credentials.Windows.ClientCredential.Domain = domain;
                channelFactory.Credentials.Windows.ClientCredential.UserName = userName;
                channelFactory.Credentials.Windows.ClientCredential.Password = password.ToUnsecureString();
            });
        }

        /// <summary>
        /// Accepts the server certificate only when SSL reported no policy errors.
        /// </summary>
        private static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policyErrors)
        {
            return policyErrors == SslPolicyErrors.None;
        }

        private static IMobileWebService GetMobileWebClientWithUrl(string endPointUrl, Action<ChannelFactory> postConfigDelegate)
        {
            // The handler joins the process-wide ServicePointManager callback, so it affects every
            // HTTPS request made through that manager, not just this client.
            ServicePointManager.ServerCertificateValidationCallback -= ValidateCertificate;
            ServicePointManager.ServerCertificateValidationCallback += ValidateCertificate;

            WebHttpBinding wsHttpBinding = new WebHttpBinding();
            wsHttpBinding.MaxReceivedMessageSize = Int32.MaxValue;
            wsHttpBinding.ReaderQuotas.MaxNameTableCharCount = Int32.MaxValue;
            wsHttpBinding.ReaderQuotas.MaxBytesPerRead = Int32.MaxValue;
            wsHttpBinding.ReaderQuotas.MaxDepth = Int32.MaxValue;
            wsHttpBinding.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
            // The setting is in minutes; for example, 5 gives new TimeSpan(0, 5, 0), a five-minute
            // send timeout.
            wsHttpBinding.SendTimeout = new TimeSpan(0,Settings.Get().MobilityCallTimeoutMinutes,0);
            EndpointAddress endpointAddress = new EndpointAddress(endPointUrl);
            wsHttpBinding.Security.Mode = WebHttpSecurityMode.Transport;
            wsHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            ChannelFactory<IMobileWebService> channelFactory = new ChannelFactory<IMobileWebService>(wsHttpBinding, endpointAddress);
            channelFactory.Endpoint.Behaviors.Add(new WebHttpBehavior());

            DataContractSerializerOperationBehavior opBehavior;
            // Raises the object-graph item limit on every operation's serializer so large replies
            // are not rejected by the default cap.
            foreach (OperationDescription op in channelFactory.Endpoint.Contract.Operations)
            {
                opBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>() as DataContractSerializerOperationBehavior;
                if (opBehavior != null)
                {
                    opBehavior.MaxItemsInObjectGraph = Int32.MaxValue;
                }
            }

            if (postConfigDelegate != null)
                postConfigDelegate(channelFactory);

            _channelFactory = channelFactory;
            return channelFactory.CreateChannel(); ;
        }

        /// <summary>
        /// Close is tried first; if it throws, Abort tears the channel down. Any exception from
        /// Abort is swallowed, so this method does not throw.
        /// </summary>
        public static void CloseClient(IMobileWebService mobileWS)
        {
            if (mobileWS == null)
                return;

            try
            {
                ((IClientChannel)mobileWS).Close();
            }
            catch (Exception)
            {
                try
                {
                    ((IClientChannel)mobileWS).Abort();
                }
                catch (Exception)
                { }
            }
        }
    }
}
