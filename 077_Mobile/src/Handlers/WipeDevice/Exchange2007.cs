/*
 * Routes the Exchange 2007 wipe command to WipeDeviceHelper, using a newly initialized
 * Exchange2007Handler and a web client built from local registry settings.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Public;

namespace Mobile.Handlers.WipeDevice
{
    public class Exchange2007 : ICommandRouter
    {
        public string[] HandlesWhichCommands
        {
            get
            {
                return new string[] { "Mobile.WipeDevice.Exchange2007" };
            }
        }

        public void ProcessCommand(IProcessCommandServices commandServices)
        {
            IHandler handler = new Mobile.Handler.Exchange2007Handler();
            handler.Initialize();

            try
            {
                WipeDeviceHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
            }
            finally
            {
                // Runs whether the wipe succeeds or the helper rethrows a fault, so the handler is
                // always uninitialized once Initialize has returned.
                handler.Uninitialize();
            }
        }
    }
}
