/*
 * Endpoint implementation whose single call wakes the polling thread for an immediate check.
 */
namespace Commands.Service
{
    public class CommandCheckStarter : Commands.Public.ICommandCheckStarter
    {
        public void CheckCommandsNow()
        {
            CommandServiceImpl.StartCheckForCommands();
        }
    }
}
