/*
 * Sends all provisioning-inventory records as a single inventory message. LogProvisioningInventory
 * builds the XML by string concatenation, addressed under the first record's DeviceId, and writes
 * every record as a row inside one resource element. It then calls Exporting.HttpPostEvent and
 * logs success. It returns true when the message was posted or when there is nothing to send, and
 * false after logging error 102 if anything in the try throws.
 */
using System;
using System.Security;

namespace PelmeVio.ProvisioningInventoryDataTypes
{
    public static class ExportToLMM
    {
        public static bool LogProvisioningInventory(Products sample)
        {
            bool bSaved = false;
            string sUuid = string.Empty;

            // A null Products or an empty Results array counts as saved, so the caller sees true
            // without any post.
            if ((sample != null) && (sample.Results.Length > 0))
            {
                try
                {
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    stringBuilder.Append("<?xml version=\"1.0\" ?>");
                    stringBuilder.Append("<message>");
                    stringBuilder.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                    stringBuilder.Append("<subject>Mobile Provisioning Status</subject>");
                    stringBuilder.Append("<from>");
                    stringBuilder.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                    // Only the first record's DeviceId identifies the sender; Convert.ToString
                    // leaves a null as null, which the concatenation writes as an empty value.
                    sUuid = Convert.ToString(sample.Results[0].DeviceId);
                    stringBuilder.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(sUuid) + "\" />");
                    stringBuilder.Append("</resource>");
                    stringBuilder.Append("</from>");
                    stringBuilder.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    stringBuilder.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    stringBuilder.Append("<body>");
                    stringBuilder.Append("<inventory>");
                    stringBuilder.Append("<dataClass guid=\"24a50df9-21be-4666-8f30-a4cebf91bf53\" >");
                    stringBuilder.Append("<data>");
                    // All rows share one resource element here, whereas program and service
                    // messages open a resource per row.
                    stringBuilder.Append("<resource partialUpdate=\"false\" >");
                    foreach (ProductPostBack s in sample.Results)
                    {
                        // save info
                        stringBuilder.Append("<row DeviceId=\"" + SecurityElement.Escape(Convert.ToString(s.DeviceId)) + "\" ");
                        stringBuilder.Append("ProductName=\"" + SecurityElement.Escape(Convert.ToString(s.Product)) + "\" ");
                        stringBuilder.Append("ProductVersion=\"" + SecurityElement.Escape(Convert.ToString(s.Version)) + "\" ");
                        stringBuilder.Append("Status=\"" + SecurityElement.Escape(Convert.ToString(s.InstallStatus)) + "\" ");
                        stringBuilder.Append("ECode=\"" + SecurityElement.Escape(Convert.ToString(s.ErrorCode)) + "\" ");
                        // Error text is cut to its first 250 characters before quotes are removed
                        // and entities are added, so the written attribute can end up shorter or
                        // longer than 250. For example, 300 characters of text keep characters 0
                        // to 249.
                        if (s.ErrorText.Length > 250)
                        {
                            stringBuilder.Append("EDesc=\"" + SecurityElement.Escape(Exporting.RemoveQuotes(Convert.ToString(s.ErrorText).Substring(0, 250))) + "\" ");
                        }
                        else
                        {
                            stringBuilder.Append("EDesc=\"" + SecurityElement.Escape(Exporting.RemoveQuotes(Convert.ToString(s.ErrorText))) + "\" ");
                        }
                        stringBuilder.Append("/>");
                    }
                    stringBuilder.Append("</resource>");
                    stringBuilder.Append("</data>");
                    stringBuilder.Append("</dataClass>");
                    stringBuilder.Append("</inventory>");
                    stringBuilder.Append("</body>");

                    stringBuilder.Append("</message>");

                    // No IP or MAC is known for these records, so empty strings are passed along
                    // with the group label.
                    Exporting.HttpPostEvent(stringBuilder.ToString(), sUuid, "", "", "PROVISIONINGINVENTORY");
                    // Success is logged only after HttpPostEvent returns without throwing.
                    Exporting.LogStatus(sUuid, "Information", "100", "Success Provisioning Inventory", "", "", "PROVISIONINGINVENTORY");
                    bSaved = true;
                }
                catch (Exception ex)
                {
                    Exporting.LogException(ex, sUuid, "Error", "102", "Provisioning Inventory PostEvent error: ", "UNKNOWN", "UNKNOWN", "PROVISIONINGINVENTORY");
                    bSaved = false;
                }
            }
            else
            {
                bSaved = true;
            }
            return bSaved;
        }
    }
}
