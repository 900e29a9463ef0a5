/*
 * Builds WCF client channels to a host's command-check endpoint and closes them afterwards; a
 * caller gets a channel from GetCommandCheckStarter, calls CheckCommandsNow, then passes the
 * channel to CloseClient.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Commands.Public
{
	public static class CommandServiceProxy
	{
        private static ChannelFactory<ICommandCheckStarter> _checkStartFactory;

        public static Binding Binding {
            get
            {
                Binding b = new WSHttpBinding();
                // The send timeout is taken from the current settings each time this property is
                // read.
                b.SendTimeout = new TimeSpan(0, Settings.Get().TimeoutMinutes, 0);
                return b;
            }
        }

       public static string GetUrl(string hostName)
		{
			string url = string.Format("http://{0}:8321/CyviVia/CommandCheckStarter",hostName);
			return url;
		}
		
        static CommandServiceProxy()
		{
		    // The factory reads Binding only once, so a later Settings.Set does not change the
		    // timeout of its channels.
		    _checkStartFactory = new ChannelFactory<ICommandCheckStarter>(Binding);
		}

		public static ICommandCheckStarter GetCommandCheckStarter(string hostName)
		{
		    var myEndpoint = new EndpointAddress(GetUrl(hostName));
			return _checkStartFactory.CreateChannel(myEndpoint);
		}

		public static void CloseClient(ICommandCheckStarter checkStarterWS)
		{
			if (checkStarterWS == null)
			{return;}
			try
			{
				((IClientChannel)checkStarterWS).Close();
			}
			catch (Exception)
			{
				try
				{
					((IClientChannel)checkStarterWS).Abort();
				}
				catch (Exception)
				{
				}
			}
		}

	}
}
