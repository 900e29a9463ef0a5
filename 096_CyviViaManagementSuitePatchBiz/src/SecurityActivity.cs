/*
 * Declares the kinds of security activity as a nested enum; instances of the class itself hold no
 * data.
 */
namespace CyviVia.ManagementSuite.PatchBiz
{
	public class SecurityActivity
	{

        public enum SecurityActivityType
        {
            CyviViaAntivirus,
            ApplicationControl,
            DeviceControl,
            ShadowCopy,
            CyviViaFirewall,
            Unknown
        }
        public SecurityActivity()
		{
		}
	}
}
