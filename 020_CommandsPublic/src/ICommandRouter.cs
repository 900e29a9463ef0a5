/*
 * Lets a handler declare which command types it takes and process one of them.
 */
namespace Commands.Public
{
	public interface ICommandRouter
	{
		string[] HandlesWhichCommands { get; }
        void ProcessCommand(IProcessCommandServices processCommandServices);	
	}
}
