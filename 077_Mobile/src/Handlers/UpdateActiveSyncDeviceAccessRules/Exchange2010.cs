/*
 * Routes the Exchange 2010 access-rule update command to UpdateActiveSyncDeviceAccessRulesHelper.
 * The Exchange2010Handler is initialized first and uninitialized in a finally block, so the
 * handler is released even when the helper rethrows.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.UpdateActiveSyncDeviceAccessRules
{
    public class Exchange2010 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.UpdateActiveSyncDeviceAccessRules.Exchange2010" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            // Typed as IExchange2010Handler so that the helper can reach its rule methods;
            // Initialize and Uninitialize are called through an IHandler cast of the same object.
            IExchange2010Handler handler = new Exchange2010Handler();
            ((IHandler)handler).Initialize();

            try
            {
                UpdateActiveSyncDeviceAccessRulesHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    }
}
