/*
 * Builds a Products object from a provisioning-inventory XML stream, one ProductPostBack per
 * ProductPostBackDetail element. Any failure is logged as warning 105 and returns null.
 */
using System;
using System.IO;
using System.Xml;

namespace PelmeVio.ProvisioningInventoryDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadFileInfo(Stream filedata)
        {
            try
            {
                Products postbackData = new Products();
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the input are not
                // fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(filedata);
                int iCount = 0;
                // Matches elements at any depth, so the array is sized exactly; input with no
                // matches yields an empty Results array, not null.
                XmlNodeList xnlNodeList = xmlDocument.GetElementsByTagName("ProductPostBackDetail");
                postbackData.Results = new ProductPostBack[xnlNodeList.Count];
                foreach (XmlElement xeElement in xnlNodeList)
                {
                    postbackData.Results[iCount] = new ProductPostBack();
                    // SelectSingleNode looks for a direct child; if one is missing it returns
                    // null, reading InnerText throws, and the whole input is dropped through the
                    // catch.
                    postbackData.Results[iCount].DeviceId = xeElement.SelectSingleNode("DeviceId").InnerText;
                    postbackData.Results[iCount].Product = xeElement.SelectSingleNode("Product").InnerText;
                    postbackData.Results[iCount].Version = xeElement.SelectSingleNode("Version").InnerText;
                    postbackData.Results[iCount].InstallStatus = xeElement.SelectSingleNode("InstallStatus").InnerText;
                    postbackData.Results[iCount].ErrorCode = xeElement.SelectSingleNode("ErrorCode").InnerText;
                    postbackData.Results[iCount].ErrorText = xeElement.SelectSingleNode("ErrorText").InnerText;
                    // Parsed with the current culture's date rules; unparsable text likewise fails
                    // the whole read.
                    postbackData.Results[iCount].Date = Convert.ToDateTime(xeElement.SelectSingleNode("Date").InnerText);
                    iCount++;
                }
                return postbackData;
            }
            catch (Exception ex)
            {
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "Provisioning Inventory Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "PROVISIONINGINVENTORY");
                return null;
            }
        }
    }
}
