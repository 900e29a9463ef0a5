/*
 * Routes the BES5 cancel-wipe command to CancelWipeDeviceHelper using a BES5Handler. The web
 * client is fetched inside the try block and closed in the finally block, and the handler is
 * uninitialized after it.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.CancelWipe
{
    public class BES5 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.CancelWipeDevice.BES5" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IHandler handler = new BES5Handler();
            handler.Initialize();

            IMobileWebService mobileWS = null;
            try
            {
                mobileWS = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
                // If no web client comes back, the helper is skipped: nothing is cancelled and no
                // result or UI string is saved.
                if (mobileWS != null)
                {
                    CancelWipeDeviceHelper.Run(handler, commandServices, mobileWS);
                }
            }
            finally
            {
                // The null check covers both a null return and a throw from the lookup; the client
                // is closed before the handler is uninitialized.
                if (mobileWS != null)
                {
                    MobileWSProxy.CloseClient(mobileWS);
                }

                handler.Uninitialize();
            }
        }
    }
}
