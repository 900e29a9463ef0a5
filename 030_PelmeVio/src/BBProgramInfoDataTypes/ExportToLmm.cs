/*
 * Turns program inventory samples into one XML message per sample and posts each one.
 * LogProgramInfo walks the samples and logs a success or failure status for each. SaveInformation
 * builds the envelope, adds one row per application title, closes the envelope and posts it.
 */
using System;
using System.Security;
using System.Text;

namespace PelmeVio.BBProgramInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Null or empty input does nothing. The DeviceId of the first sample is used for every
        /// sample, and the first exception is logged as warning 101 and rethrown, which skips the
        /// remaining samples.
        /// </summary>
        public static void LogProgramInfo(ProgramInformationSample[] logData)
        {
            string deviceName = string.Empty;
            StringBuilder reportBuilder = new StringBuilder();
            if (logData != null && logData.Length > 0)
            {

                string uuid = logData[0].DeviceId;

                try
                {
                    foreach (ProgramInformationSample entry in logData)
                    {
                        deviceName = "BlackBerry Pin:" + entry.DevicePin;
                        // The post runs before the success status is logged, so a failed post
                        // leaves no success entry.
                        SaveInformation(entry, uuid);
                        Exporting.LogStatus(uuid,
                            "Information",
                            "100",
                            "Success BB-ProgramInfo",
                            entry.DevicePin, deviceName, "PROGRAMINFO");

                    }
                }
                catch (Exception e)
                {
                    Exporting.LogException(e, uuid, "Warning", "101", "Log Data Missing BB-ProgramInfo",
                        logData[0].DevicePin, deviceName, "PROGRAMINFO");
                    throw;
                }

            }
        }

        /// <summary>
        /// Builds the whole message in one builder. Its header matches the module export apart from
        /// the subject and the dataClass guid.
        /// </summary>
        private static void SaveInformation(ProgramInformationSample sample, string uuid)
        {
            string content1 = string.Empty;
            StringBuilder programSection = null;
            string deviceName = string.Empty;
            deviceName = "BlackBerry Pin:" + sample.DevicePin;

            bool isProgramInventory = true;
            if (isProgramInventory)
            {
                programSection = new StringBuilder();
                programSection.Append("<?xml version=\"1.0\" ?>");
                programSection.Append("<message>");
                programSection.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                programSection.Append("<subject>Mobile Program</subject>");
                programSection.Append("<from>");
                programSection.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                programSection.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
                programSection.Append("</resource>");
                programSection.Append("</from>");
                programSection.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                programSection.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                programSection.Append("<body>");
                programSection.Append("<inventory>");
                programSection.Append("<dataClass guid=\"59259399-ee86-483d-a420-8e2d79b55207\" >");
                programSection.Append("<data>");
                // A null SampleData throws here, while an empty array still posts a message with
                // no rows.
                foreach (ApplicationInfo entry in sample.SampleData)
                {

                    programSection.Append("<resource partialUpdate=\"false\" >");
                    programSection.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                    programSection.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                    // Only Title is exported, and a null Title is passed to Escape as it stands.
                    programSection.Append("Program=\"" + SecurityElement.Escape(entry.Title) + "\" ");
                    programSection.Append("/>");
                    programSection.Append("</resource>");
                }
                programSection.Append("</data>");
                programSection.Append("</dataClass>");
                programSection.Append("</inventory>");
                programSection.Append("</body>");
                programSection.Append("</message>");

                // The message is posted with the batch uuid but with this sample's own PIN.
                Exporting.HttpPostEvent(programSection.ToString(), uuid, sample.DevicePin, deviceName, "PROGRAMINFO");


            }
        }


    }
}
