/*
 * Routes the Exchange 2010 organization-settings command to
 * SetActiveSyncOrganizationSettingsHelper, using an Exchange2010Handler that is initialized first
 * and uninitialized in a finally block.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.SetActiveSyncOrganizationSettings
{
    public class Exchange2010 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.SetActiveSyncOrganizationSettings.Exchange2010" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IExchange2010Handler handler = new Exchange2010Handler();
            ((IHandler)handler).Initialize();

            try
            {
                // Initialize must have returned before this call; if it throws, neither the helper
                // nor Uninitialize runs.
                SetActiveSyncOrganizationSettingsHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    }
}
