/*
 * Production provider: every property access builds a new object, so each CommandsWS read opens a
 * client the caller must close, and each Dispatcher read rescans the router files.
 */
using System.ServiceModel;
using Commands.Public;
using Commands.WSProxy;

namespace Commands.Service
{
    public class CommandServices : ICommandServices
    {
        public Commands.Public.ICommandsWS CommandsWS
        {
            get
            {
                return CommandsWSProxy.GetCommandsWebClient();
            }
        }

        public Commands.Public.ISettings Settings
        {
            get
            {
                return Commands.Public.Settings.Get();
            }
        }

        public ICommandDispatcher Dispatcher
        {
            get 
            {
                return new CommandDispatcher();
            }
        }
    }
}
