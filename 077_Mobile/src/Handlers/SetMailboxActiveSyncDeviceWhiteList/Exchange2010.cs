/*
 * Routes the Exchange 2010 per-mailbox device allow-list command to
 * SetMailboxActiveSyncDeviceWhiteListHelper with an Exchange2010Handler that is initialized first
 * and uninitialized in a finally block.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.SetMailboxActiveSyncDeviceWhiteList
{
    public class Exchange2010 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2010" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IExchange2010Handler handler = new Exchange2010Handler();
            ((IHandler)handler).Initialize();

            try
            {
                // Any exception from the helper still runs the finally block, and the handler is
                // uninitialized before the exception leaves the method.
                SetMailboxActiveSyncDeviceWhiteListHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    }
}
