/*
 * Linux variant of the inventory scan period, stored under "LinuxInventory" and defaulting to
 * Daily like its base.
 */
namespace ClientConfig
{
    #region LinuxInventoryDataObject
    /// <summary>
    /// Summary description for LinuxInventoryDataObject.
    /// </summary>
    public class LinuxInventoryDataObject : NixInventoryDataObject
    {
        public LinuxInventoryDataObject()
        {
            tagName = "LinuxInventory";
        }
    }
    #endregion
}
