/*
 * Supplies web client, settings and dispatcher to CommandServiceImpl.
 */
using Commands.Public;

namespace Commands.Service
{
    public interface ICommandServices
    {
        ICommandsWS CommandsWS { get; }
        ISettings Settings { get; }
        ICommandDispatcher Dispatcher { get; }
    }
}
