/*
 * Handles Mobile.SetMailboxActiveSyncPermission.Exchange2007: a new Exchange2007Handler is
 * initialized, passed with a registry-configured web client to
 * SetMailboxActiveSyncPermissionHelper, and uninitialized in finally, even after a fault.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Public;
using Mobile.Handler;

namespace Mobile.Handlers.SetMailboxActiveSyncPermission
{
	public class Exchange2007 : ICommandRouter
	{
		public string[] HandlesWhichCommands
		{
			get { return new string[] { "Mobile.SetMailboxActiveSyncPermission.Exchange2007" }; }
		}

		public void ProcessCommand(Commands.Public.IProcessCommandServices commandServices)
		{
			IExchange2007Handler handler = new Exchange2007Handler();
			handler.Initialize();
			try
			{
				SetMailboxActiveSyncPermissionHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
			}
			finally
			{
				handler.Uninitialize();
			}
		}
	}
}
