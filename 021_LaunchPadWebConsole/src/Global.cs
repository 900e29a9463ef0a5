/*
 * Builds the console service base URL from the host that served the application, and reports
 * whether the code is running inside a design tool.
 */
using System.ComponentModel;
using System.Windows;

namespace LaunchPad.WebConsole
{
    public class Global
    {
        public static string ConsoleServiceUrl
        {
            get
            {
                var source = Application.Current.Host.Source;
                var hasHost = source != null && !string.IsNullOrEmpty(source.Host);
                var scheme = hasHost ? source.Scheme : "http";
                var authority = hasHost ? CoreName + ":" + source.Port : CoreName;
                var url = string.Format("{0}://{1}/{2}/{3}/", scheme, authority, "cyvivia/LaunchPad.Core", "console.svc");
                return url;
            }
        }

        public static string CoreName
        {
            get
            {
                // Falls back to localhost when the source URI is missing or has no host, so
                // ConsoleServiceUrl always yields a well-formed address.
                return Application.Current.Host.Source == null || string.IsNullOrEmpty(Application.Current.Host.Source.Host)
                    ? "localhost"
                    : Application.Current.Host.Source.Host;
            }
        }

        public static bool IsInDesignMode
        {
            get { return DesignerProperties.IsInDesignTool; }
        }
    }
}
