/*
 * Handles Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2007 by running
 * SetMailboxActiveSyncDeviceWhiteListHelper with a new Exchange2007Handler and a
 * registry-configured web client, uninitializing the handler in finally whatever the helper
 * throws.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Public;
using Mobile.Handler;

namespace Mobile.Handlers.SetMailboxActiveSyncDeviceWhiteList
{
	public class Exchange2007 : ICommandRouter
	{
		public string[] HandlesWhichCommands
		{
			get { return new string[] { "Mobile.SetMailboxActiveSyncDeviceWhiteList.Exchange2007" }; }
		}

		public void ProcessCommand(Commands.Public.IProcessCommandServices commandServices)
		{
			IExchange2007Handler handler = new Exchange2007Handler();
			handler.Initialize();
			try
			{
				SetMailboxActiveSyncDeviceWhiteListHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
			}
			finally
			{
				handler.Uninitialize();
			}
		}
	}
}
