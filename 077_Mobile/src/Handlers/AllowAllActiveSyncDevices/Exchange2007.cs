/*
 * Routes the Exchange 2007 allow-all-devices command to AllowAllActiveSyncDevicesHelper. It
 * initializes an Exchange2007Handler first and uninitializes it in a finally block, so the handler
 * is released even after a rethrown fault.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Public;

namespace Mobile.Handlers.AllowAllActiveSyncDevices
{
    public class Exchange2007 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.AllowAllActiveSyncDevices.Exchange2007" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            // Declared as IExchange2007Handler so the helper's Exchange 2007 methods are
            // reachable; the lifecycle calls go through an IHandler cast of the same object.
            IExchange2007Handler handler = new Mobile.Handler.Exchange2007Handler();
            ((IHandler)handler).Initialize();

            try
            {
                var webClient = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
                try
                {
                    AllowAllActiveSyncDevicesHelper.Run(handler, commandServices, webClient);
                }
                finally
                {
                    MobileWSProxy.CloseClient(webClient);
                }
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    } // public class Exchange2007 : Commands.Public.ICommandRouter

} // namespace Mobile.Handlers.AllowAllActiveSyncDevices
