/*
 * Holds the library type keys that LibraryTypeConverter switches on, and the shared brush that
 * commands set as the modal background of their pop-up dialogs.
 */
using System.Windows.Media;
namespace LaunchPad.WebConsole
{
    public class Constants
    {
        public const string Apps = "Apps";
        public const string Docs = "Docs";
        public const string Links = "Links";
        public const string Unknown = "Unknown";

        /// <summary>
        /// The background brush used in pop up dialogs, currently transparent.
        /// </summary>
        public static Brush DialogBackgroundBrush = new SolidColorBrush(Color.FromArgb(0, 205, 205, 205));
    }
}
