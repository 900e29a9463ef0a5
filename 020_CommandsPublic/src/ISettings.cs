/*
 * Settings contract that Settings implements and that Settings.Set lets callers replace.
 */
namespace Commands.Public
{
    public interface ISettings
    {
        string ServerURL { get; }
        int PollIntervalMS { get; }
        int TimeoutMinutes { get; }
        bool RaiseCommandProcessedEvents { get; set; }
        string ProcessedCommandsPipeName { get; }
        string ProcessedCommandsEventName { get; }
    }
}
