/*
 * Hosts the check-now endpoint on the local machine for the lifetime of the service. It opens the
 * endpoint, raises its concurrency limits, blocks until the given handle is set and then closes
 * it.
 */
using System.Collections.Generic;
using Commands.Public;
using System.Threading;
using CyviVia.ManagementSuite.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Commands.Service
{
    public class CommandCheckStarterHost
    {
        public void Run(EventWaitHandle handleToWaitOn)
        {
            using (ServiceHost host = new ServiceHost(typeof(CommandCheckStarter)))
            {
                host.AddServiceEndpoint(typeof(ICommandCheckStarter), CommandServiceProxy.Binding, CommandServiceProxy.GetUrl("localhost"));
                host.Open();
                IncreaseConcurrentConnections(host);

                // The handle passed in is the service shutdown event, so this returns when OnStop
                // runs.
                handleToWaitOn.WaitOne();
                host.Close();
            }
        }

        void IncreaseConcurrentConnections(ServiceHost serviceHost)
        {
            ServiceThrottlingBehavior throttle = serviceHost.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            if (throttle != null)
            {
                // An existing throttle is removed and re-added after editing so the collection
                // holds exactly one, with calls, sessions and instances each capped at 100.
                serviceHost.Description.Behaviors.Remove(typeof(ServiceThrottlingBehavior));
            }
            else
            {
                throttle = new ServiceThrottlingBehavior();
            }

            throttle.MaxConcurrentCalls = 100;
            throttle.MaxConcurrentSessions = 100;
            throttle.MaxConcurrentInstances = 100;
            serviceHost.Description.Behaviors.Add(throttle);
        }
    }
}
