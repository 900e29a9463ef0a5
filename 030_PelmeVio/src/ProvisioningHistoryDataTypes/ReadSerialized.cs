/*
 * Reads a provisioning-history XML stream into a Products object, one ProductPostBack per
 * ProductPostBackDetail element found anywhere in the document. Any exception is logged as warning
 * 105, and null is returned.
 */
using System;
using System.IO;
using System.Xml;

namespace PelmeVio.ProvisioningHistoryDataTypes
{
    public static class ReadSerialized
    {
        public static object ReadFileInfo(Stream filedata)
        {
            try
            {
                Products postbackData = new Products();
                XmlDocument xmlDocument = new XmlDocument();
                // Clearing the resolver stops the load from fetching external DTDs or entities.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(filedata);
                int iCount = 0;
                XmlNodeList xnlNodeList = xmlDocument.GetElementsByTagName("ProductPostBackDetail");
                // The array length equals the match count, so iCount never runs past it; zero
                // matches give an empty array.
                postbackData.Results = new ProductPostBack[xnlNodeList.Count];
                foreach (XmlElement xeElement in xnlNodeList)
                {
                    postbackData.Results[iCount] = new ProductPostBack();
                    // Each field must exist as a direct child element: a missing one makes
                    // SelectSingleNode return null and InnerText throw, discarding the entire
                    // input.
                    postbackData.Results[iCount].DeviceId = xeElement.SelectSingleNode("DeviceId").InnerText;
                    postbackData.Results[iCount].Product = xeElement.SelectSingleNode("Product").InnerText;
                    postbackData.Results[iCount].Version = xeElement.SelectSingleNode("Version").InnerText;
                    postbackData.Results[iCount].InstallStatus = xeElement.SelectSingleNode("InstallStatus").InnerText;
                    postbackData.Results[iCount].ErrorCode = xeElement.SelectSingleNode("ErrorCode").InnerText;
                    postbackData.Results[iCount].ErrorText = xeElement.SelectSingleNode("ErrorText").InnerText;
                    // This is a current-culture parse; the Date is later written back out in the
                    // "s" pattern.
                    postbackData.Results[iCount].Date = Convert.ToDateTime(xeElement.SelectSingleNode("Date").InnerText);
                    iCount++;
                }
                return postbackData;
            }
            catch (Exception ex)
            {
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "Provisioning History Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "PROVISIONINGHISTORY");
                return null;
            }
        }
    }
}
