/*
 * Answers Mobile.RemovePartnership.Exchange2007 by running RemovePartnershipHelper with a fresh
 * Exchange2007Handler and a registry-configured web client, uninitializing the handler in finally.
 */
using Commands.Public;

using Mobile.Business;
using Mobile.Public;
using Mobile.Handler;

namespace Mobile.Handlers.RemovePartnership
{
	public class Exchange2007 : ICommandRouter
	{
		public string[] HandlesWhichCommands
		{
			get { return new string[] { "Mobile.RemovePartnership.Exchange2007" }; }
		}

		public void ProcessCommand(Commands.Public.IProcessCommandServices commandServices)
		{
			IExchange2007Handler handler = new Exchange2007Handler();
			handler.Initialize();
			try
			{
				RemovePartnershipHelper.Run(handler, commandServices, MobileWSProxy.GetMobileWebClientFromLocalRegistry());
			}
			finally
			{
				handler.Uninitialize();
			}
		}
	}
}
