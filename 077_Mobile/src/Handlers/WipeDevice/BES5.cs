/*
 * Answers Mobile.WipeDevice.BES5 by running WipeDeviceHelper with a BES5Handler seen only through
 * IHandler and a registry-configured web client, uninitializing the handler in finally whether or
 * not the wipe succeeds.
 */
using Commands.Public;

using Mobile.Handler;
using Mobile.Business;
using Mobile.Public;

namespace Mobile.Handlers.WipeDevice
{
	public class BES5 : ICommandRouter
	{
		public string[] HandlesWhichCommands
		{
			get { return new string[] { "Mobile.WipeDevice.BES5" }; }
		}

		public void ProcessCommand(Commands.Public.IProcessCommandServices commandServices)
		{
			IHandler handler = new BES5Handler();
			handler.Initialize();
			try
			{
				WipeDeviceHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
			}
			finally
			{
				handler.Uninitialize();
			}
		}
	}
}
