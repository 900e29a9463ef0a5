/*
 * Looks up the MDM command server for a device id through the MDMDeviceCommandServerDb instance.
 */
using Mobile.Business.Database;
using Mobile.Public;

namespace Mobile.Business
{
    public class MDMDeviceCommandServer
    {
        public static string GetMDMCommandServer(string deviceId)
        {
            return MDMDeviceCommandServerDb.GetInstance().GetMDMCommandServer(deviceId);
        }
    }
}
