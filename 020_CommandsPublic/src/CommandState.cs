/*
 * Command lifecycle states; zero is Unknown, the value of uninitialized fields.
 */
namespace Commands.Public
{
    public enum CommandState
    {
        Unknown = 0,
        Unprocessed,
        InProgress,
        Finished
    }
}
