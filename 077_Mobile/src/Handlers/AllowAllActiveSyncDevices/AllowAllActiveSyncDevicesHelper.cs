/*
 * Lets every ActiveSync device of every mailbox sync, with the credentials the command carries. A
 * fault is saved as a result with the handler name plus UI and log text, then rethrown.
 */
using Commands.Public;
using Mobile.Business;
using Mobile.Public;

namespace Mobile.Handlers.AllowAllActiveSyncDevices
{
    public static class AllowAllActiveSyncDevicesHelper
    {
        public static void Run(IExchange2007Handler handler, IProcessCommandServices commandServices, IMobileWebService mobileWS)
        {
            try
            {
                handler.AllowAllActiveSyncDevices(commandServices.GetCommandData<Credentials>());
            }
            catch (FaultInfoException ex)
            {
                CommandResults results = new CommandResults()
                {
                    HandlerName = ((IHandler)handler).Name,
                };

                commandServices.SaveReturnedData<CommandResults>(results);
                commandServices.SaveUIString(ex.FaultInformation.PrettyMessage);
                commandServices.SaveLogData(ex.FaultInformation.TechnicalMessage);
                throw;
            }
        }
    }
}
