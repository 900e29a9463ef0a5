/*
 * Adds devices to the allow list through an Exchange handler, with one overload per handler
 * interface. Both overloads read a DeviceListData from the command services and pass it to
 * AddActiveSyncDevicesToWhiteList. On a FaultInfoException they save a result holding only the
 * handler name, store the fault's UI and log text, and rethrow.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.AddActiveSyncDevicesToWhiteList
{
    public static class AddActiveSyncDevicesToWhiteListHelper
    {
        /// <summary>
        /// The add call goes through an IExchange2007Handler cast, so the object passed here must
        /// implement that interface as well, or the cast throws InvalidCastException.
        /// </summary>
        public static void Run(IExchange2010Handler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            try
            {
                // add devices
                ((IExchange2007Handler)handler).AddActiveSyncDevicesToWhiteList(commandServices.GetCommandData<Mobile.Public.DeviceListData>());
            }
            catch (Business.FaultInfoException ex)
            {
                // Only the handler name is recorded; the fault's details go into the UI and log
                // strings below.
                CommandResults results = new CommandResults()
                {
                    HandlerName = ((IHandler)handler).Name,
                };

                commandServices.SaveReturnedData<Mobile.Public.CommandResults>(results);
                commandServices.SaveUIString(ex.FaultInformation.PrettyMessage);
                commandServices.SaveLogData(ex.FaultInformation.TechnicalMessage);
                // A bare throw keeps the original stack trace, and the caller still sees the fault
                // after the result and messages are saved.
                throw;
            } // try...catch
        }

        /// <summary>
        /// Picked by the Exchange2007 router, whose handler variable has the static type
        /// IExchange2007Handler.
        /// </summary>
        public static void Run(IExchange2007Handler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            try
            {
                // add devices
                handler.AddActiveSyncDevicesToWhiteList(commandServices.GetCommandData<Mobile.Public.DeviceListData>());
            }
            catch (Business.FaultInfoException ex)
            {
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
    } // public static class AddActiveSyncDevicesToWhiteListHelper

} // namespace Mobile.Handlers.AddActiveSyncDevicesToWhiteList
