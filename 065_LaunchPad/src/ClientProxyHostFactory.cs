/*
 * Hosts ClientProxy.svc: Mono's stock ServiceHostFactory cannot create hosts, so this one makes the
 * WebServiceHost with a webHttp endpoint for the proxy's contract at each base address.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace LaunchPad
{
    public class ClientProxyHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            WebServiceHost host = new WebServiceHost(typeof(ClientProxyHostFactory).Assembly.GetType(constructorString, true), baseAddresses);
            foreach (Uri address in baseAddresses)
                host.AddServiceEndpoint(typeof(IClientProxy), new WebHttpBinding(), address);
            return host;
        }
    }
}
