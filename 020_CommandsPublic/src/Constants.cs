/*
 * Holds a shared constant that names the web service certificate.
 */
namespace Commands.Public
{
    public class Constants
    {
        public const string WebServiceCertName = "CyviVia_CommandsWS";
    }
}
