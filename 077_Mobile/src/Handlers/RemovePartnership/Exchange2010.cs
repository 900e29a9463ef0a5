/*
 * Routes the Exchange 2010 remove-partnership command to RemovePartnershipHelper, keeping the
 * Exchange2010Handler initialized only while the helper runs.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.RemovePartnership
{
    public class Exchange2010 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.RemovePartnership.Exchange2010" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IExchange2010Handler handler = new Exchange2010Handler();
            ((IHandler)handler).Initialize();

            try
            {
                // The helper receives the handler typed as IExchange2010Handler, so it can reach
                // that handler's Exchange 2010 methods.
                RemovePartnershipHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                ((IHandler)handler).Uninitialize();
            }
        }
    }
}
