/*
 * Removes sync device access rules through an Exchange 2010 handler, using the
 * ActiveSyncDeviceAccessRuleData in the command. A FaultInfoException is saved as a result with
 * the handler name plus UI and log text, then rethrown.
 */
using Commands.Public;
using Mobile.Diagnostics;
using Mobile.Public;
using Mobile.Business;
using Mobile.Handler;

namespace Mobile.Handlers.RemoveActiveSyncDeviceAccessRules
{
    public static class RemoveActiveSyncDeviceAccessRulesHelper
    {
        public static void Run(IExchange2010Handler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            try
            {
                // remove access rules
                handler.RemoveActiveSyncDeviceAccessRules(commandServices.GetCommandData<Mobile.Public.ActiveSyncDeviceAccessRuleData>());
            }
            catch (Business.FaultInfoException ex)
            {
                // Saved before the rethrow so that the command outcome names the handler even when
                // rule removal fails.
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
    } // public static class RemoveActiveSyncDeviceAccessRulesHelper

} // namespace Mobile.Handlers.RemoveActiveSyncDeviceAccessRules
