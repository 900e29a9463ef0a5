/*
 * Solaris variant of the inventory scan period, stored under "SolarisInventory", where the writer
 * reads CronSetting.
 */
namespace ClientConfig
{
	/// <summary>
	/// Summary description for SolarisInventoryDataObject.
	/// </summary>
    public class SolarisInventoryDataObject : NixInventoryDataObject
	{
        public SolarisInventoryDataObject()
        {
            tagName = "SolarisInventory";
        }
    }
}
