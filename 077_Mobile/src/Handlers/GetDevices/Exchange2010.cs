/*
 * Routes the Exchange 2010 device discovery command to GetDevicesHelper. It initializes the
 * handler, creates a web client, and releases both in a finally block.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.GetDevices
{
    public class Exchange2010 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.GetDevices.Exchange2010" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IHandler handler = new Exchange2010Handler();
            handler.Initialize();
            try
            {
                // Created inside the outer try block; the inner finally block closes it before the
                // outer one uninitializes the handler, whether discovery succeeds or throws.
                var mobileWS = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
                try
                {
                    GetDevicesHelper.Run(handler, commandServices, mobileWS);
                }
                finally
                {
                    MobileWSProxy.CloseClient(mobileWS);
                }
            }
            finally
            {
                handler.Uninitialize();
            }
        }

    } // public class Exchange2010 : ICommandRouter
} // namespace Mobile.Handlers.GetDevices
