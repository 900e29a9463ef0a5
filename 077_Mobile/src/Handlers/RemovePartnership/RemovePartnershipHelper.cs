/*
 * Unpairs a device through the handler and, only when that call returns normally, uploads the
 * returned device record to the mobile web service, tagged with the handler's name and version.
 */
using System;

using Commands.Public;

using Mobile.Business;
using Mobile.Public;

namespace Mobile.Handlers.RemovePartnership
{
	public static class RemovePartnershipHelper
	{
		public static void Run(IExchange2007Handler handler, Commands.Public.IProcessCommandServices commandServices, IMobileWebService mobileWS)
		{
			Device deviceDeleted = null;

			try
			{
				deviceDeleted = handler.RemovePartnership(commandServices.GetCommandData<RemovePartnershipCommandData>());
			}
			catch (FaultInfoException ex)
			{
				// A fault saves a result holding only the handler name plus both messages, then
				// rethrows, which skips the upload below.
				var commandResults = new CommandResults { HandlerName = handler.Name };
				commandServices.SaveReturnedData(commandResults);

				commandServices.SaveUIString(ex.FaultInformation.PrettyMessage);
				commandServices.SaveLogData(ex.FaultInformation.TechnicalMessage);
				throw;
			}

			mobileWS.UploadDevice(deviceDeleted, handler.Name.ToString(), handler.Version);
		}
	}
}
