/*
 * Hosts the REST service for MobileCommandService.svc: Mono's stock ServiceHostFactory cannot
 * create hosts, so this one makes the WebServiceHost itself, with a webHttp endpoint per base
 * address for the service class, its own contract (Mono adds endpoints for interfaces only, and
 * takes only public methods as its operations).
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;

namespace MobileCommandService
{
    public class RestHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            Type serviceType = typeof(RestHostFactory).Assembly.GetType(constructorString, true);
            WebServiceHost host = new WebServiceHost(serviceType, baseAddresses);
            foreach (Uri address in baseAddresses)
                host.AddServiceEndpoint(serviceType, new WebHttpBinding(), address);
            return host;
        }
    }
}
