/*
 * Resource key, with no prefix, for the new BES server name text.
 */
namespace Mobile.WinUI
{
    public class BESConfigUIKeys
    {
        public const string NewServerName = "NewBESServer";
    }
}
