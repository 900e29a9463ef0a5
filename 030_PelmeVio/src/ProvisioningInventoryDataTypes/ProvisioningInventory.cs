/*
 * Plain records for provisioning inventory: ReadFileInfo fills one ProductPostBack per
 * ProductPostBackDetail element, keeping every value as text except Date.
 */
using System;

namespace PelmeVio.ProvisioningInventoryDataTypes
{
    [Serializable]
    public class ProductPostBack
    {
        public string DeviceId;
        public string Product;
        public string Version;
        public string InstallStatus;
        public string ErrorCode;
        public string ErrorText;
        public DateTime Date;
    }

    [Serializable]
    public class Products
    {
        public ProductPostBack[] Results;
    }
}
