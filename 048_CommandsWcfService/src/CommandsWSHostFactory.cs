/*
 * Builds the host of the commands web service named in Commands.svc (Mono's stock factory leaves
 * CreateServiceHost(string, Uri[]) unimplemented) with its endpoint at the base address: WS-HTTP
 * with message security and certificate client credentials, the binding 009's client builds
 * (Mono does not apply wsHttpBinding settings from web.config). The service's behaviors come from
 * web.config.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;
using Commands.Public;

namespace Commands.WcfService
{
    public class CommandsWSHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            var host = new ServiceHost(BuildManager.GetType(constructorString, true), baseAddresses);
            var binding = new WSHttpBinding(SecurityMode.Message);
            binding.Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            foreach (Uri address in baseAddresses)
                host.AddServiceEndpoint(typeof(ICommandsWS), binding, address);
            return host;
        }
    }
}
