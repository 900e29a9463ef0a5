/*
 * Wipes a device through the handler and uploads the device the handler returns to the web
 * service. A FaultInfoException is saved as a result with the handler name plus UI and log text,
 * then rethrown, so the upload happens only after a successful wipe.
 */
using System;
using Commands.Public;
using Mobile.Diagnostics;
using Mobile.Public;
using Mobile.Business;

namespace Mobile.Handlers.WipeDevice
{  
    public static class WipeDeviceHelper
    {
        public static void Run(IHandler handler, IProcessCommandServices commandServices, Mobile.Public.IMobileWebService mobileWS)
        {
            Device device = null;
            try
            {
                device = handler.WipeDevice(commandServices.GetCommandData<Mobile.Public.WipeDeviceCommandData>());
            }
            catch (Business.FaultInfoException ex)
            {
                CommandResults results = new CommandResults()
                {
                    HandlerName = handler.Name,
                };

                commandServices.SaveReturnedData<CommandResults>(results);
                commandServices.SaveUIString(ex.FaultInformation.PrettyMessage);
                commandServices.SaveLogData(ex.FaultInformation.TechnicalMessage);
                throw;
            }

            // Sends the device object from WipeDevice together with the handler's name and
            // version.
            mobileWS.UploadDevice(device, handler.Name.ToString(), handler.Version);
        } // Run()
    } // class WipeDeviceHelper
} // namespace Mobile.Handlers.WipeDevice
