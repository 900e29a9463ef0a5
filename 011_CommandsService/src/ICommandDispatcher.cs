/*
 * Contract for running one command and listing the command types it can route.
 */
using System;
using Commands.Public;

namespace Commands.Service
{
    public interface ICommandDispatcher
    {
	    void Dispatch(Command command, Action<Action<ICommandsWS>> runWithCommandsWS);
        string[] GetSupportedCommandTypes();
    }
}
