/*
 * Gives bindings one shared string resource object through a class with a public parameterless
 * constructor and an instance property.
 */
using LaunchPad.WebConsole.Resources;
namespace LaunchPad.WebConsole
{
    /// <summary>
    /// Provides access to string resources.
    /// </summary>
    public class LocalizedStrings
    {

        /// <summary>
        /// Static, so every instance returns the same resource object.
        /// </summary>
        private static MobilityWebConsoleStringResources resources = new MobilityWebConsoleStringResources();

        public LocalizedStrings()
        {
        }

        /// <summary>
        /// Gets the string resources.
        /// </summary>
        public MobilityWebConsoleStringResources StringResources
        {
            get
            {
                return resources;
            }
        }


    }
}
