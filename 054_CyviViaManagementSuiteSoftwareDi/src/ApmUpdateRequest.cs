/*
 * Reads the policy update URL and hash from the app settings; a missing key leaves that field
 * null.
 */
using System.Configuration;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	public class ApmUpdateRequest
	{
		public static UpdateInformation GetUpdate()
		{		
			return	new UpdateInformation
				{
					updateUrl = ConfigurationManager.AppSettings["PolicyUpdateUrl"],
					updateHash = ConfigurationManager.AppSettings["PolicyUpdateHash"],
				};
		}
	}
}
