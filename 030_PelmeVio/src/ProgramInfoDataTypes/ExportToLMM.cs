/*
 * Posts program-info samples as inventory messages, one per sample, and logs a status line for
 * each. LogProgramInfo chooses a single device identifier from the first sample according to two
 * settings, then loops over every sample. For each sample whose application-list call succeeded it
 * calls SaveInformation, which builds the message XML by string concatenation and hands it to
 * Exporting.HttpPostEvent. A null array does nothing, and an exception while posting is logged and
 * rethrown.
 */
using System;
using System.Security;

namespace PelmeVio.ProgramInfoDataTypes
{
    public static class ExportToLMM
    {
        public static void LogProgramInfo(Sample[] logData)
        {
            if (logData != null && logData.Length > 0)
            {
                // DeviceID is the default and remains in use when the preferred field is null or
                // empty.
                String uuid = logData[0].DeviceID;
                try
                {
                    // The OEM-id setting is checked first and shadows the alternate-id one: with
                    // both true and OEMID empty, the result is DeviceID, because the else-if is
                    // never reached. If a value from CommonSettings.GetSetting cannot be converted
                    // to bool, the catch below falls back to DeviceID.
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
                    // Every sample is posted under the identifier chosen from logData[0], and each
                    // status line carries the first sample's MAC, IP and group.
                    foreach (Sample sample in logData)
                    {
                        // A nonzero ErrorCode from sampling means Results is not posted; only a
                        // warning is logged.
                        if (sample.GetApplicationList.ErrorCode == 0)
                        {
                            SaveInformation(sample, uuid);
                            Exporting.LogStatus(uuid, "Information", "100", "Success ProgramInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            Exporting.LogStatus(uuid, "Warning", "101", "Sampling error ProgramInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Exporting.LogException(ex, uuid, "Warning", "101", "Log Data Missing ProgramInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    // Samples after the one that threw are not processed.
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
            stringBuilder.Append("<subject>Mobile Program</subject>");
            stringBuilder.Append("<from>");
            stringBuilder.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            stringBuilder.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            stringBuilder.Append("</resource>");
            stringBuilder.Append("</from>");
            // Both timestamps are UTC in the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss) with no
            // zone suffix.
            stringBuilder.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            stringBuilder.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            stringBuilder.Append("<body>");
            stringBuilder.Append("<inventory>");
            stringBuilder.Append("<dataClass guid=\"59259399-ee86-483d-a420-8e2d79b55207\" >");
            stringBuilder.Append("<data>");
            // One resource element per program name; SecurityElement.Escape turns quotes,
            // ampersands and angle brackets into entities so each name stays a well-formed
            // attribute value.
            foreach (string s in sample.GetApplicationList.Results)
            {
                // save info
                stringBuilder.Append("<resource partialUpdate=\"false\" >");
                stringBuilder.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                stringBuilder.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                stringBuilder.Append("Program=\"" + SecurityElement.Escape(s) + "\" ");
                stringBuilder.Append("/>");
                stringBuilder.Append("</resource>");
            }
            stringBuilder.Append("</data>");
            stringBuilder.Append("</dataClass>");
            stringBuilder.Append("</inventory>");
            stringBuilder.Append("</body>");
            
            stringBuilder.Append("</message>");

            // Unlike the status lines, the post carries this sample's own IP, MAC and group.
            Exporting.HttpPostEvent(stringBuilder.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
