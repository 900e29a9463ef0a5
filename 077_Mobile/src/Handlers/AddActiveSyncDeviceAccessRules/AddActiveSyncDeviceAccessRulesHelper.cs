/*
 * Passes the command's ActiveSyncDeviceAccessRuleData to the handler and saves nothing on success;
 * a FaultInfoException becomes a saved result naming the handler, a UI string from the readable
 * message and a log entry from the technical one, and is then rethrown.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Public;

namespace Mobile.Handlers.AddActiveSyncDeviceAccessRules
{
	public static class AddActiveSyncDeviceAccessRulesHelper
	{
		public static void Run(IExchange2010Handler handler, Commands.Public.IProcessCommandServices commandServices, IMobileWebService mobileWS)
		{
			try
			{
				handler.AddActiveSyncDeviceAccessRules(commandServices.GetCommandData<ActiveSyncDeviceAccessRuleData>());
			}
			catch (FaultInfoException ex)
			{
				var commandResults = new CommandResults { HandlerName = handler.Name };
				commandServices.SaveReturnedData(commandResults);

				commandServices.SaveUIString(ex.FaultInformation.PrettyMessage);
				commandServices.SaveLogData(ex.FaultInformation.TechnicalMessage);
				throw;
			}
		}
	}
}
