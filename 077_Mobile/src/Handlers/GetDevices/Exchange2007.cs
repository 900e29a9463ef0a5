/*
 * Answers Mobile.GetDevices.Exchange2007 through GetDevicesHelper with an Exchange2007Handler seen
 * only as IHandler; the web client is held in a local so the finally block can close it, before
 * the handler is uninitialized.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Public;
using Mobile.Handler;

namespace Mobile.Handlers.GetDevices
{
	public class Exchange2007 : ICommandRouter
	{
		public string[] HandlesWhichCommands
		{
			get { return new string[] { "Mobile.GetDevices.Exchange2007" }; }
		}

		public void ProcessCommand(Commands.Public.IProcessCommandServices commandServices)
		{
			IHandler handler = new Exchange2007Handler();
			handler.Initialize();
			IMobileWebService mobileWS = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
			try
			{
				GetDevicesHelper.Run(handler, commandServices, mobileWS);
			}
			finally
			{
				MobileWSProxy.CloseClient(mobileWS);
				handler.Uninitialize();
			}
		}
	}
}
