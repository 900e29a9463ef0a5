/*
 * Maps commands to router instances and lists the known command types.
 */
using Commands.Public;

namespace Commands.Service
{
	public interface IRouterLoader
	{
		ICommandRouter GetRouter(Command command);
		string[] GetCommandTypes();
	}
}
