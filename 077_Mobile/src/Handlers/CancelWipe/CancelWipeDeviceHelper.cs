/*
 * Cancels a pending wipe through the handler and uploads the device the handler returns to the web
 * service. A FaultInfoException is saved as a result with the handler name plus UI and log text,
 * then rethrown, so the upload runs only after a successful cancel.
 */
using System;
using Commands.Public;
using Mobile.Diagnostics;
using Mobile.Public;
using Mobile.Business;

namespace Mobile.Handlers.CancelWipe
{
    public static class CancelWipeDeviceHelper
    {
        public static void Run(IHandler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            Device device = null;

            try
            {
                // Reads the same WipeDeviceCommandData type that the wipe command uses.
                device = handler.CancelWipeDevice(commandServices.GetCommandData<Mobile.Public.WipeDeviceCommandData>());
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

            // Sends the device object from CancelWipeDevice together with the handler's name and
            // version.
            mobileWS.UploadDevice(device, handler.Name.ToString(), handler.Version);
        } // Run()
    } // class CancelWipeDeviceHelper
} // namespace Mobile.Handlers.CancelWipe
