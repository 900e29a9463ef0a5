/*
 * Posts service-info samples as inventory messages, one message per sample. LogServiceInfo derives
 * one device identifier from the first sample using two settings. For each sample whose
 * service-list call returned ErrorCode 0 it calls SaveInformation and logs success; other samples
 * only log a warning. SaveInformation writes one row per service into hand-built XML and passes it
 * to Exporting.HttpPostEvent. Exceptions during the loop are logged and rethrown.
 */
using System;
using System.Security;

namespace PelmeVio.ServiceInfoDataTypes
{
    public static class ExportToLMM
    {
        public static void LogServiceInfo(Sample[] logData)
        {
            if (logData != null && logData.Length > 0)
            {
                // Falls back to DeviceID whenever the preferred field is null or empty.
                String uuid = logData[0].DeviceID;
                try
                {
                    // OEM id takes priority: when its setting is true, the alternate-id setting is
                    // not read, even if OEMID turns out empty. A setting value that
                    // Convert.ToBoolean rejects, for example "yes", throws, and the catch restores
                    // DeviceID.
                    if (Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromOemId")))
                    {
                        if ((logData[0].OEMID ?? "") != "")
                        {
                            uuid = logData[0].OEMID;
                        }
                    }
                    else if (Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromAltId")))
                    {
                        if ((logData[0].AlternateID ?? "") != "")
                        {
                            uuid = logData[0].AlternateID;
                        }
                    }
                    else
                    {
                        uuid = logData[0].DeviceID;
                    }
                }
                catch
                {
                    uuid = logData[0].DeviceID;
                }

                try
                {
                    // All samples share the identifier from logData[0]; status lines also use the
                    // first sample's MAC, IP and group.
                    foreach (Sample sample in logData)
                    {
                        if (sample.GetServiceList.ErrorCode == 0)
                        {
                            SaveInformation(sample, uuid);
                            Exporting.LogStatus(uuid, "Information", "100", "Success ServiceInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            Exporting.LogStatus(uuid, "Warning", "101", "Sampling error ServiceInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged here and then rethrown; remaining samples are not
                    // sent.
                    Exporting.LogException(ex, uuid, "Warning", "101", "Log Data Missing ServiceInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    throw;
                }
            }
        }

        private static void SaveInformation(Sample sample, string uuid)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            stringBuilder.Append("<?xml version=\"1.0\" ?>");
            stringBuilder.Append("<message>");

            stringBuilder.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            stringBuilder.Append("<subject>Mobile Agent</subject>");
            stringBuilder.Append("<from>");
            stringBuilder.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            stringBuilder.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            stringBuilder.Append("</resource>");
            stringBuilder.Append("</from>");
            stringBuilder.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            stringBuilder.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            stringBuilder.Append("<body>");
            stringBuilder.Append("<inventory>");
            // The dataClass guid differs from the program-info one; apart from that and the
            // subject, the envelope is the same.
            stringBuilder.Append("<dataClass guid=\"0485fb15-5f96-4746-a4e4-9a61cd99ea8e\" >");
            stringBuilder.Append("<data>");
            foreach (Service service in sample.GetServiceList.Results)
            {
                // save info
                stringBuilder.Append("<resource partialUpdate=\"false\" >");
                stringBuilder.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                stringBuilder.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                // Convert.ToString on a string returns it unchanged, and SecurityElement.Escape
                // returns null for null, so a missing field becomes an empty attribute value
                // rather than an error.
                stringBuilder.Append("Name=\"" + SecurityElement.Escape(Convert.ToString(service.ServiceName)) + "\" ");
                // ServiceModule is written as Root and ServicePath as Path, so the attribute names
                // differ from the field names.
                stringBuilder.Append("Root=\"" + SecurityElement.Escape(Convert.ToString(service.ServiceModule)) + "\" ");
                stringBuilder.Append("Path=\"" + SecurityElement.Escape(Convert.ToString(service.ServicePath)) + "\" ");
                stringBuilder.Append("Version=\"" + SecurityElement.Escape(Convert.ToString(service.ServiceVersion)) + "\" ");
                stringBuilder.Append("/>");
                stringBuilder.Append("</resource>");
            }
            stringBuilder.Append("</data>");
            stringBuilder.Append("</dataClass>");
            stringBuilder.Append("</inventory>");
            stringBuilder.Append("</body>");
            
            stringBuilder.Append("</message>");

            // The post carries this sample's own IP, MAC and group, which may differ from those in
            // the status lines.
            Exporting.HttpPostEvent(stringBuilder.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
