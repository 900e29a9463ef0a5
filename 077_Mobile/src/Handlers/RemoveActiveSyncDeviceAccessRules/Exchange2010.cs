/*
 * Routes Mobile.RemoveActiveSyncDeviceAccessRules.Exchange2010 to
 * RemoveActiveSyncDeviceAccessRulesHelper with a fresh Exchange2010Handler and a web client built
 * from local registry settings; the finally block uninitializes the handler even when the helper
 * rethrows a fault.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Handler;
using Mobile.Public;

namespace Mobile.Handlers.RemoveActiveSyncDeviceAccessRules
{
	public class Exchange2010 : ICommandRouter
	{
		public string[] HandlesWhichCommands
		{
			get { return new string[] { "Mobile.RemoveActiveSyncDeviceAccessRules.Exchange2010" }; }
		}

		public void ProcessCommand(Commands.Public.IProcessCommandServices commandServices)
		{
			IExchange2010Handler handler = new Exchange2010Handler();
			handler.Initialize();
			try
			{
				RemoveActiveSyncDeviceAccessRulesHelper.Run(handler, commandServices,
					MobileWSProxy.GetMobileWebClientFromLocalRegistry());
			}
			finally
			{
				handler.Uninitialize();
			}
		}
	}
}
