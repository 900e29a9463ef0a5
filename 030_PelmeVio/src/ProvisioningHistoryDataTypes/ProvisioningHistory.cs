/*
 * Plain records for provisioning history, with the same shape as the inventory ones; ReadFileInfo
 * fills one per ProductPostBackDetail element, parsing only Date from text.
 */
using System;

namespace PelmeVio.ProvisioningHistoryDataTypes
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
