/*
 * Sets a mailbox's sync permission from the ActiveSyncAllowedData in the command. The Exchange
 * 2010 router also calls it, passing an Exchange2010Handler typed as IExchange2007Handler. A fault
 * is saved as a result with the handler name plus UI and log text, then rethrown.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Diagnostics;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.SetMailboxActiveSyncPermission
{
    public static class SetMailboxActiveSyncPermissionHelper
    {
        public static void Run(IExchange2007Handler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            try
            {
                // set permission
                handler.SetMailboxActiveSyncPermission(commandServices.GetCommandData<Mobile.Public.ActiveSyncAllowedData>());
            }
            catch (Mobile.Business.FaultInfoException ex)
            {
                // Saved before rethrowing so that the command still carries the handler name when
                // the permission change fails.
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
    } // public static class SetMailboxActiveSyncPermissionHelper

} // namespace Mobile.Handlers.SetMailboxActiveSyncPermission
