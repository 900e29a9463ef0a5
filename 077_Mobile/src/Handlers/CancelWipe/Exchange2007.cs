/*
 * Routes the Exchange 2007 cancel-wipe command to CancelWipeDeviceHelper with a newly initialized
 * Exchange2007Handler and a web client read from local registry settings.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Public;

namespace Mobile.Handlers.CancelWipe
{
    public class Exchange2007 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.CancelWipeDevice.Exchange2007" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IHandler handler = new Mobile.Handler.Exchange2007Handler();
            handler.Initialize();

            try
            {
                var webClient = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
                try
                {
                    CancelWipeDeviceHelper.Run(handler, commandServices, webClient);
                }
                finally
                {
                    MobileWSProxy.CloseClient(webClient);
                }
            }
            finally
            {
                // Runs even when CancelWipeDeviceHelper rethrows a fault, so the handler never
                // stays initialized.
                handler.Uninitialize();
            }
        }
    }
}
