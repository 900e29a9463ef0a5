/*
 * Maps Mobile.AddActiveSyncDeviceAccessRules.Exchange2010 to AddActiveSyncDeviceAccessRulesHelper,
 * giving it a newly initialized Exchange2010Handler and a registry-configured web client;
 * Uninitialize sits in finally, so it also runs after a rethrown fault.
 */
using Commands.Public;
using Mobile.Handler;
using Mobile.Business;
using Mobile.Public;

namespace Mobile.Handlers.AddActiveSyncDeviceAccessRules
{
	public class Exchange2010 : ICommandRouter
	{
		public string[] HandlesWhichCommands
		{
			get { return new string[] { "Mobile.AddActiveSyncDeviceAccessRules.Exchange2010" }; }
		}

		public void ProcessCommand(Commands.Public.IProcessCommandServices commandServices)
		{
			IExchange2010Handler handler = new Exchange2010Handler();
			handler.Initialize();
			try
			{
				AddActiveSyncDeviceAccessRulesHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
			}
			finally
			{
				handler.Uninitialize();
			}
		}
	}
}
