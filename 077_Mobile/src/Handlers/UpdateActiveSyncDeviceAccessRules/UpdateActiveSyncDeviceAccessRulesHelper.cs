/*
 * Updates sync device access rules through an Exchange 2010 handler, using the
 * ActiveSyncDeviceAccessRuleData in the command. A FaultInfoException is saved as a result with
 * the handler name plus UI and log text, then rethrown.
 */
using Commands.Public;
using Mobile.Diagnostics;
using Mobile.Public;
using Mobile.Business;
using Mobile.Handler;

namespace Mobile.Handlers.UpdateActiveSyncDeviceAccessRules
{
    public static class UpdateActiveSyncDeviceAccessRulesHelper
    {
        public static void Run(IExchange2010Handler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            try
            {
                // set permissions on devices
                handler.UpdateActiveSyncDeviceAccessRules(commandServices.GetCommandData<Mobile.Public.ActiveSyncDeviceAccessRuleData>());
            }
            catch (Business.FaultInfoException ex)
            {
                // Saved before rethrowing so that a failed update is still tied to the handler
                // that ran it.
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
    } // public static class UpdateActiveSyncDeviceAccessRulesHelper

} // namespace Mobile.Handlers.UpdateActiveSyncDeviceAccessRules
