/*
 * Answers Mobile.GetDevices.Exchange2007 through GetDevicesHelper with an Exchange2007Handler seen
 * only as IHandler; the web client is fetched inside the outer try block and closed by the inner
 * finally block, before the outer one uninitializes the handler.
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
			try
			{
				IMobileWebService mobileWS = MobileWSProxy.GetMobileWebClientFromLocalRegistry();
				try
				{
					GetDevicesHelper.Run(handler, commandServices, mobileWS);
				}
				finally
				{
					MobileWSProxy.CloseClient(mobileWS);
				}
			}
			finally
			{
				handler.Uninitialize();
			}
		}
	}
}
