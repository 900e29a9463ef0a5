/*
 * Services a router gets for one command: its typed data and identity, and ways to save returned
 * data, log text and a UI message.
 */
namespace Commands.Public
{
    public interface IProcessCommandServices
    {
        void SaveReturnedData<TReturnedData>(TReturnedData returnedData) where TReturnedData : class;

        void SaveLogData(string logData);

        void SaveUIString(ResourceStringData resourceString);

        TCommandData GetCommandData<TCommandData>() where TCommandData : class;

        string Type { get; }
        string Guid { get; }
        string Owner { get; }
    }
}
