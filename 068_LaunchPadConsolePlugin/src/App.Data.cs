/*
 * The data RUNSCRIPT stores: the categories that get icons, by English name, and for each its icon and selected
 * icon as SQL binary literals (blank 32x32 PNG placeholders).
 */
namespace LaunchPad.Console.Plugin
{
    public partial class App
    {
        const string BlankIcon =
            "0x89504E470D0A1A0A0000000D4948445200000020000000200806000000737A7AF40000001A4944415478DAEDC101010000" +
            "008220FFAF6E484001000000EF0610200001C9B5C3B10000000049454E44AE426082";

        public App()
        {
            _categories = new[] { "Business", "Productivity", "Communication", "Reference" };
            _inserts = new[]
            {
                new[] { BlankIcon, BlankIcon },
                new[] { BlankIcon, BlankIcon },
                new[] { BlankIcon, BlankIcon },
                new[] { BlankIcon, BlankIcon }
            };
        }
    }
}
