/*
 * Exports file-snapshot samples. One identifier is resolved from the first sample and the
 * ID-policy settings. Each sample whose CreateSnapshot call reported ErrorCode 0 then becomes one
 * inventory message with one row per Snapshot and is posted. Every sample gets one status entry,
 * and a failure during export is logged and rethrown, which ends the walk. The ID policy and the
 * message envelope match the other sample kinds; only the subject, the dataClass guid and the row
 * attributes differ.
 */
using System;
using System.Text;
using System.IO;
using System.Security;
using System.Xml.Serialization;

namespace PelmeVio.FileInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Log our data. Create a request 
        /// </summary>
        public static void LogFileInfo(Sample[] logData)
        {
            // A null array, which ReadSerialized.ReadFileInfo returns when parsing fails, is
            // skipped here without a second entry, because that failure was already logged as code
            // 105.
            if (logData != null && logData.Length > 0)
            {
                string uuid = logData[0].DeviceID;
                // Check the common settings file to see what the policy is for computing the deviceID
                //      SYVENOR - DeriveDeviceIdFromOemId
                //              SYVENOR-DeriveDeviceIdFromAltId
                //If Both True - err, may just do from OemID
                try
                {
                    // The OEM flag is checked first. If it is set but OEMID is empty, DeviceID is
                    // kept and AlternateID is not tried.
                    if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromOemId")))
                    {
                        if ((logData[0].OEMID ?? "") != "")
                        {
                            uuid = logData[0].OEMID;
                        }
                    }
                    else if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromAltId")))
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
                    // Some kind of odd config issue
                    uuid = logData[0].DeviceID;
                }
                
                // A null CreateSnapshot, a null Results array or a failed post throws inside this
                // block. The exception is logged with code 101 and rethrown, so later samples are
                // skipped.
                try
                {
                    foreach (Sample s in logData)
                    {
                        // Check the results of dataset before uploading
                        if (s.CreateSnapshot.ErrorCode == 0)
                        {
                            // Success is logged only after the post returns without throwing.
                            SaveInformation(s, uuid);
                            Exporting.LogStatus(uuid, "Information", "100", "Success FileInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            Exporting.LogStatus(uuid, "Warning", "101", "FileInfo Sampling error", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception e)
                {
                    Exporting.LogException(e, uuid, "Warning", "101", "Log Data Missing FileInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    throw;
                }
            }
        }
        /// <summary>
        /// Each sample gets one message, and each snapshot gets its own resource element holding a
        /// single row. Example: three snapshots yield three resource/row pairs under one data
        /// element. An empty Results array yields an empty data element that is still posted.
        /// </summary>
        private static void SaveInformation(Sample sample, string uuid)
        {
            StringBuilder message = new StringBuilder();
            message.Append("<?xml version=\"1.0\" ?>");
            message.Append("<message>");
            message.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            message.Append("<subject>Mobile Device File Information</subject>");
            message.Append("<from>");
            message.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            message.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            message.Append("</resource>");
            message.Append("</from>");
            message.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            message.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            message.Append("<body>");
            message.Append("<inventory>");
            message.Append("<dataClass guid=\"74977fe1-2889-4a7d-b0d6-f3d80ada9ccd\" >");
            message.Append("<data>");
            foreach (Snapshot sampleMember in sample.CreateSnapshot.Results)
            {
                message.Append("<resource partialUpdate=\"false\" >");
                message.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                // The time attribute is named Sample here, as in the access-point rows, while
                // battery and adapter rows use SampleDateTime.
                message.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                message.Append("FileName=\"" + SecurityElement.Escape(sampleMember.Name) + "\" ");
                message.Append("Locn=\"" + SecurityElement.Escape(sampleMember.Path) + "\" ");
                // Size and Attrib are ints, so Convert.ToString gives plain digits that need no
                // escaping. Names, paths and versions can hold XML-special characters, so they are
                // escaped.
                message.Append("Size =\"" + Convert.ToString(sampleMember.Size) + "\" ");
                message.Append("Attr=\"" + Convert.ToString(sampleMember.Attrib) + "\" ");
                // Modified is already a DateTime, so Convert.ToDateTime passes it through. It is
                // written in the "s" pattern as stored, with no time-zone conversion.
                message.Append("Date=\"" + Convert.ToDateTime(sampleMember.Modified).ToString("s") + "\" ");
                // Company and the four version-part attributes are always sent empty. Only the
                // full Version string is filled from the snapshot, and Digest is not included.
                message.Append("Company=\"" + string.Empty + "\" ");
                message.Append("Version=\"" + SecurityElement.Escape(sampleMember.Version) + "\" ");
                message.Append("MajorVersion=\"" + string.Empty + "\" ");
                message.Append("MinorVersion=\"" + string.Empty + "\" ");
                message.Append("BuildNumber=\"" + string.Empty + "\" ");
                message.Append("Revision=\"" + string.Empty + "\" ");
                message.Append("/>");
                message.Append("</resource>");
            }
            message.Append("</data>");
            message.Append("</dataClass>");
            message.Append("</inventory>");
            message.Append("</body>");
            message.Append("</message>");

            // we now have xml message string
            // send to LMM via http post

            Exporting.HttpPostEvent(message.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
