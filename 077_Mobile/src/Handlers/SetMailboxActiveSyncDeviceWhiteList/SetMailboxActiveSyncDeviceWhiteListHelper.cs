/*
 * Sends the command's DeviceListData to the handler as the mailbox's allowed device list; success
 * saves nothing, while a FaultInfoException saves a result naming the handler, the readable
 * message for the UI and the technical one for the log, then propagates.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Public;

namespace Mobile.Handlers.SetMailboxActiveSyncDeviceWhiteList
{
	public static class SetMailboxActiveSyncDeviceWhiteListHelper
	{
		public static void Run(IExchange2007Handler handler, Commands.Public.IProcessCommandServices commandServices, IMobileWebService mobileWS)
		{
			try
			{
				handler.SetMailboxActiveSyncDeviceWhiteList(commandServices.GetCommandData<DeviceListData>());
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
