/*
 * Removes devices from the allow list through an Exchange 2010 handler, passing on the
 * DeviceListData taken from the command services. A FaultInfoException is turned into a saved
 * result with the handler name plus UI and log text, then rethrown.
 */
using Commands.Public;
using Mobile.Diagnostics;
using Mobile.Public;
using Mobile.Business;
using Mobile.Handler;

namespace Mobile.Handlers.RemoveActiveSyncDevicesFromWhiteList
{
    public static class RemoveActiveSyncDevicesFromWhiteListHelper
    {
        public static void Run(IExchange2010Handler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            try
            {
                // remove devices
                handler.RemoveActiveSyncDevicesFromWhiteList(commandServices.GetCommandData<Mobile.Public.DeviceListData>());
            }
            catch (Business.FaultInfoException ex)
            {
                // The handler name is read through an IHandler cast because the parameter is typed
                // IExchange2010Handler.
                CommandResults results = new CommandResults()
                {
                    HandlerName = ((IHandler)handler).Name,
                };

                commandServices.SaveReturnedData<Mobile.Public.CommandResults>(results);
                commandServices.SaveUIString(ex.FaultInformation.PrettyMessage);
                commandServices.SaveLogData(ex.FaultInformation.TechnicalMessage);
                throw;
            } // try...catch
        }

    } // public static class RemoveActiveSyncDevicesFromWhiteListHelper

} // namespace Mobile.Handlers.RemoveActiveSyncDevicesFromWhiteList
