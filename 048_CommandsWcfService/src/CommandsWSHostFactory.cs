/*
 * Builds the host of the commands web service named in Commands.svc (Mono's stock factory leaves
 * CreateServiceHost(string, Uri[]) unimplemented); its endpoint, binding and security come from
 * web.config.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web.Compilation;

namespace Commands.WcfService
{
    public class CommandsWSHostFactory : ServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            return new ServiceHost(BuildManager.GetType(constructorString, true), baseAddresses);
        }
    }
}
