/*
 * Routes the Exchange 2007 add-to-allow-list command to AddActiveSyncDevicesToWhiteListHelper,
 * keeping the handler initialized only while the helper runs.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Public;

namespace Mobile.Handlers.AddActiveSyncDevicesToWhiteList
{
    public class Exchange2007 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.AddActiveSyncDevicesToWhiteList.Exchange2007" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IExchange2007Handler handler = new Mobile.Handler.Exchange2007Handler();
            ((IHandler)handler).Initialize();

            try
            {
                // Because the variable is declared as IExchange2007Handler, overload resolution
                // picks the Exchange 2007 version of Run.
                AddActiveSyncDevicesToWhiteListHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    }
}
