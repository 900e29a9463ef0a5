/*
 * Returns one static resource instance through an instance property, so every LocalizedStrings
 * object hands out the same resources object.
 */
using CyviVia.ManagementSuite.Controls.Resources;

namespace CyviVia.ManagementSuite.Controls
{
    public class LocalizedStrings
    {
        private static ObdeNorStrings resources = new ObdeNorStrings();

        public LocalizedStrings() { }

        public ObdeNorStrings Strings
        {
            get
            {
                return resources;
            }
        }
    }
}
