/*
 * Sends every provisioning-history record as one inventory message. LogProvisioningHistory takes
 * the sender identifier from the first record and writes each record as a row with its product,
 * status, error and date fields inside a single resource element. It passes the XML to
 * Exporting.HttpPostEvent before logging success. It returns true only when that finishes; any
 * exception is logged as error 102 and returns false.
 */
using System;
using System.Security;

namespace PelmeVio.ProvisioningHistoryDataTypes
{
    public static class ExportToLMM
    {
        public static bool LogProvisioningHistory(Products sample)
        {
            bool bSaved = false;
            string sUuid = string.Empty;

            // Everything, including reading the first record, sits inside this try, so no
            // exception escapes to the caller.
            try
            {
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                stringBuilder.Append("<?xml version=\"1.0\" ?>");
                stringBuilder.Append("<message>");
                stringBuilder.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                stringBuilder.Append("<subject>Mobile Provisioning Status</subject>");
                stringBuilder.Append("<from>");
                stringBuilder.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                // The first record's DeviceId names the sender for the whole message, while rows
                // still carry their own DeviceId.
                sUuid = Convert.ToString(sample.Results[0].DeviceId);
                stringBuilder.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(sUuid) + "\" />");
                stringBuilder.Append("</resource>");
                stringBuilder.Append("</from>");
                stringBuilder.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                stringBuilder.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                stringBuilder.Append("<body>");
                stringBuilder.Append("<inventory>");
                // The recipient and subject match the inventory message, so this dataClass guid is
                // what sets history rows apart.
                stringBuilder.Append("<dataClass guid=\"7c7de958-155b-498f-a43c-3aa87cb9c749\" >");
                stringBuilder.Append("<data>");
                stringBuilder.Append("<resource partialUpdate=\"false\" >");
                foreach (ProductPostBack s in sample.Results)
                {
                    // save info
                    stringBuilder.Append("<row DeviceId=\"" + SecurityElement.Escape(Convert.ToString(s.DeviceId)) + "\" ");
                    stringBuilder.Append("ProductName=\"" + SecurityElement.Escape(Convert.ToString(s.Product)) + "\" ");
                    stringBuilder.Append("ProductVersion=\"" + SecurityElement.Escape(Convert.ToString(s.Version)) + "\" ");
                    stringBuilder.Append("Status=\"" + SecurityElement.Escape(Convert.ToString(s.InstallStatus)) + "\" ");
                    stringBuilder.Append("ECode=\"" + SecurityElement.Escape(Convert.ToString(s.ErrorCode)) + "\" ");
                    // Error text over 250 characters is cut to the first 250 before RemoveQuotes
                    // and escaping; shorter text passes through whole.
                    if (s.ErrorText.Length > 250)
                    {
                        stringBuilder.Append("EDesc=\"" + SecurityElement.Escape(Exporting.RemoveQuotes(Convert.ToString(s.ErrorText).Substring(0, 250))) + "\" ");
                    }
                    else
                    {
                        stringBuilder.Append("EDesc=\"" + SecurityElement.Escape(Exporting.RemoveQuotes(Convert.ToString(s.ErrorText))) + "\" ");
                    }
                    // History rows add the record's Date in the "s" pattern; Convert.ToDateTime on
                    // a DateTime returns it unchanged, so no time-zone shift is applied.
                    stringBuilder.Append("Date=\"" + Convert.ToDateTime(s.Date).ToString("s") + "\" ");
                    stringBuilder.Append("/>");
                }
                stringBuilder.Append("</resource>");
                stringBuilder.Append("</data>");
                stringBuilder.Append("</dataClass>");
                stringBuilder.Append("</inventory>");
                stringBuilder.Append("</body>");

                stringBuilder.Append("</message>");

                // No IP or MAC is available for history, so empty strings go with the
                // PROVISIONINGHISTORY group label.
                Exporting.HttpPostEvent(stringBuilder.ToString(), sUuid, "", "", "PROVISIONINGHISTORY");
                Exporting.LogStatus(sUuid, "Information", "100", "Success Provisioning History", "", "", "PROVISIONINGHISTORY");
                bSaved = true;
            }
            catch (Exception ex)
            {
                Exporting.LogException(ex, sUuid, "Error", "102", "Provisioning History PostEvent error: ", "UNKNOWN", "UNKNOWN", "PROVISIONINGHISTORY");
                bSaved = false;
            }
            return bSaved;
        }
    }
}
