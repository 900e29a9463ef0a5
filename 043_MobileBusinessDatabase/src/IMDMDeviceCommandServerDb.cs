/*
 * Looks up the command server assigned to a device ID.
 */
namespace Mobile.Business.Database
{
    public interface IMDMDeviceCommandServerDb
    {
        string GetMDMCommandServer(string deviceId);
    }
}
