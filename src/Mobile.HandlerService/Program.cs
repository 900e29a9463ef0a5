/*
 * Hosts 018's handler service for the Exchange 2007 handler of 077 (MobileHandlerServiceLauncher):
 * the endpoint and the ready and quit events are named after this process's id; the service
 * answers on the named pipe from the moment the ready event is set until the quit event is.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.Threading;
using Mobile.Handler.Exchange2007;
using Mobile.HandlerServiceLib;

namespace Mobile.HandlerService
{
    static class Program
    {
        static void Main()
        {
            string suffix = Process.GetCurrentProcess().Id.ToString();
            var quitEvent = new EventWaitHandle(false, EventResetMode.AutoReset, SharedConstants.HandlerServiceQuitEventName + suffix);
            var readyEvent = new EventWaitHandle(false, EventResetMode.AutoReset, SharedConstants.HandlerServiceReadyEventName + suffix);

            // The same binding as the launcher's client: no transport security, no limits.
            var binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)
            {
                ReceiveTimeout = TimeSpan.MaxValue,
                SendTimeout = TimeSpan.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                ReaderQuotas =
                {
                    MaxNameTableCharCount = int.MaxValue,
                    MaxBytesPerRead = int.MaxValue,
                    MaxDepth = int.MaxValue,
                    MaxStringContentLength = int.MaxValue
                }
            };
            using (var host = new ServiceHost(typeof(Exchange2007Handler)))
            {
                host.AddServiceEndpoint(typeof(IMobileDeviceHandler), binding, SharedConstants.HandlerServiceEventPipeUri + suffix);
                host.Open();
                readyEvent.Set();
                quitEvent.WaitOne();
                host.Close();
            }
        }
    }
}
