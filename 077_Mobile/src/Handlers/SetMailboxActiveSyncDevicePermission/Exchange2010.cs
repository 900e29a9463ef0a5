/*
 * Routes the Exchange 2010 per-device mailbox permission command to
 * SetMailboxActiveSyncDevicePermissionHelper with an Exchange2010Handler that is initialized first
 * and uninitialized in a finally block.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.SetMailboxActiveSyncDevicePermission
{
    public class Exchange2010 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.SetMailboxActiveSyncDevicePermission.Exchange2010" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IExchange2010Handler handler = new Exchange2010Handler();
            ((IHandler)handler).Initialize();

            try
            {
                // Any fault rethrown by the helper passes through the finally block, so the
                // handler is uninitialized before the exception leaves this method.
                SetMailboxActiveSyncDevicePermissionHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    }
}
