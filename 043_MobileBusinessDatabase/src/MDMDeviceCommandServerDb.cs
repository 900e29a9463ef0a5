/*
 * Returns the address of the device command service. The address is always built from the core
 * server's host name and never from the device, because the MDM server may not be known to the
 * core services.
 */
using CyviVia.DataServices;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite;

namespace Mobile.Business.Database
{
	public class MDMDeviceCommandServerDb : IMDMDeviceCommandServerDb
	{
		public static MDMDeviceCommandServerDb GetInstance()
		{
			return new MDMDeviceCommandServerDb();
		}

		public string GetMDMCommandServer(string deviceId)
		{
			// Do not attempt to redirect to the MDM Server.
			// The MDM Server may not be registered with or known by core services
			// Just respond with core service host name

			string coreHost;
			TaskApi taskApi = new TaskApi();
			taskApi.GetCoreServerName(out coreHost);
			string response = "https://" + coreHost + "/MobileCommandService/MobileCommandService.svc";
			return response;
		}
	}
}
