/*
 * Hands the command's ActiveSyncOrganizationSettingsData to the handler. Only the fault path
 * records anything: a FaultInfoException produces a saved result naming the handler, the readable
 * message for the UI and the technical message for the log, after which it is rethrown.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.SetActiveSyncOrganizationSettings
{
	public static class SetActiveSyncOrganizationSettingsHelper
	{
		public static void Run(IExchange2010Handler handler, Commands.Public.IProcessCommandServices commandServices, IMobileWebService mobileWS)
		{
			try
			{
				handler.SetActiveSyncOrganizationSettings(commandServices.GetCommandData<ActiveSyncOrganizationSettingsData>());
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
