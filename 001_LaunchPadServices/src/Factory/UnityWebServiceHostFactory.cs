/*
 * Builds the WCF hosts for the web service so that instances come from UnityInstanceProvider and
 * every request is timed. CreateServiceHost returns a UnityWebServiceHost, whose OnOpening
 * attaches UnityServiceBehavior. That behavior puts one shared instance provider and one shared
 * StatsDispatchMessageInspector on every endpoint's dispatch runtime. Errors are logged and
 * rethrown, so a host that can't be built still fails to start.
 */
using System;
using System.ServiceModel.Activation;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using LaunchPad.Business.Dependencies;
using LaunchPad.Common;
using LaunchPad.Dependencies;

namespace LaunchPad.Services.Factory
{
    [IgnoreCoverage("Contains untestable .Net code")]
    public class UnityWebServiceHostFactory : WebServiceHostFactory
    {
        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            try
            {
                return new UnityWebServiceHost(serviceType, baseAddresses);
            }
            catch (Exception ex)
            {
                // The error is logged at debug level, then rethrown unchanged so activation still
                // fails.
                Logging.GetDefault().DebugFormat("Service Host Factory - Error: {0}", ex);
                throw;
            }
        }

        // The .svc names the service type; Mono's base class leaves this overload unimplemented.
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            ServiceHost host = CreateServiceHost(typeof(UnityWebServiceHostFactory).Assembly.GetType(constructorString, true), baseAddresses);
            MonoHosting.Apply(host);
            return host;
        }
    }

    [IgnoreCoverage("Contains untestable .Net code")]
    public class UnityServiceBehavior : IServiceBehavior
    {
        /// <summary>
        /// No binding parameters are needed. This method and Validate are empty.
        /// </summary>
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Runs once while the host opens. The same provider and inspector objects serve every
        /// endpoint and request, so the inspector keeps its timing state in the correlation object,
        /// not in fields.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            try
            {
                var timerInspector = new StatsDispatchMessageInspector();
                var instanceProvider = new UnityInstanceProvider(serviceDescription.ServiceType);
                foreach (var channelDispatcherBase in serviceHostBase.ChannelDispatchers)
                {
                    // Dispatchers of other kinds are skipped.
                    var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
                    if (channelDispatcher != null)
                    {
                        foreach (var endpoint in channelDispatcher.Endpoints)
                        {
                            endpoint.DispatchRuntime.InstanceProvider = instanceProvider;
                            endpoint.DispatchRuntime.MessageInspectors.Add(timerInspector);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.GetDefault().ErrorFormat("WCF Dispatch - Error: {0}", ex);
                throw;
            }
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
