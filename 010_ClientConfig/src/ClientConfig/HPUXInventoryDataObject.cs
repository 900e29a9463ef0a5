/*
 * HP-UX variant of the inventory scan period, stored under "HPUXInventory" and defaulting to
 * Daily.
 */
namespace ClientConfig
{
    #region HPUXInventoryDataObject
    /// <summary>
    /// Summary description for HPUXInventoryDataObject.
    /// </summary>
    public class HPUXInventoryDataObject : NixInventoryDataObject
    {
        public HPUXInventoryDataObject()
        {
            tagName = "HPUXInventory";
        }
    }
    #endregion
}
