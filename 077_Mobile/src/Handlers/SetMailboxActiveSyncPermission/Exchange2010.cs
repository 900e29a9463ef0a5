/*
 * Routes the Exchange 2010 mailbox-permission command to SetMailboxActiveSyncPermissionHelper,
 * using an Exchange2010Handler that is initialized before the call and uninitialized afterwards.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.SetMailboxActiveSyncPermission
{
    public class Exchange2010 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.SetMailboxActiveSyncPermission.Exchange2010" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            // An Exchange2010Handler stored as IExchange2007Handler, so it implements that
            // interface, and the helper's Exchange 2007 signature accepts it.
            IExchange2007Handler handler = new Exchange2010Handler();
            ((IHandler)handler).Initialize();

            try
            {
                SetMailboxActiveSyncPermissionHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    }
}
