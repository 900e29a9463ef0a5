/*
 * Result codes of building and sending a licence activation file.
 */
namespace CyviVia.ManagementSuite.Database
{
    public class ActivationUtility
    {
        public enum ActivationError
        {
            Inconsistent
        }
    }
}
