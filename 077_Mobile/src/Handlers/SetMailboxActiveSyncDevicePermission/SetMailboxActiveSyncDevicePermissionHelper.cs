/*
 * Applies the command's ActiveSyncDevicePermissionData through the handler. On success nothing is
 * saved; a FaultInfoException leaves a result naming the handler, the readable message as the UI
 * string and the technical message as log data, and is then rethrown to the router.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Public;

namespace Mobile.Handlers.SetMailboxActiveSyncDevicePermission
{
	public static class SetMailboxActiveSyncDevicePermissionHelper
	{
		public static void Run(IExchange2010Handler handler, Commands.Public.IProcessCommandServices commandServices, IMobileWebService mobileWS)
		{
			try
			{
				handler.SetMailboxActiveSyncDevicePermission(commandServices.GetCommandData<ActiveSyncDevicePermissionData>());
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
