/*
 * Resolves resource keys to localized strings from the Mobile.WinUI.Resources table embedded in
 * this assembly. Load and Format both wrap the key in a ResourceStringData and share the private
 * Load, which builds a new ResourceHelper on every call. Format then passes the loaded text and
 * the given parameters to String.Format.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using CyviVia.Localization;
using CyviVia.ManagementSuite.Diagnostics;
using Commands.Public;

namespace Mobile.WinUI
{
    public class ResourceString
    {
        public static string Load(string stringID)
        {
            var data = new ResourceStringData(stringID, new string[0]);
            return Load(data);
        }

        public static string Format(string formatStringID, params string[] formatParameters)
        {
            ResourceStringData data = new ResourceStringData(formatStringID, formatParameters);
            return Format(data);
        }

        public static string Format(ResourceStringData formatData)
        {
            string resxFormat = Load(formatData);
            // String.Format throws if the loaded text is null, or if it holds a placeholder beyond
            // the parameters given; for example, "{1}" with one parameter throws FormatException.
            return String.Format(resxFormat, formatData.ResxIdFormatParameters);
        }

        static private string Load(ResourceStringData formatData)
        {
            ResourceHelper rh = new ResourceHelper("Mobile.WinUI.Resources", "Mobile.WinUI", Assembly.GetExecutingAssembly());
            string returnString = rh.GetString(formatData.ResxIdFormat);

            if (string.IsNullOrEmpty(returnString))
            {
                int paramCount = formatData.ResxIdFormatParameters.Count();
            }

            return returnString;
        }
    }
}
