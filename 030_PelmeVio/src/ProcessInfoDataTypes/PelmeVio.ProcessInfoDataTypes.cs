/*
 * Defines the XML-serialized shape of process-list samples, reads a saved batch from a stream, and
 * exports each good sample as one inventory message listing the device's processes. Reading,
 * identifier choice, the per-sample check and logging follow the same sequence as the certificate
 * exporter, with GetProcessListEx as the checked result and one row per process.
 */
using CyviViaMMCommon = PelmeVio;
namespace PelmeVio.ProcessInfoDataTypes
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Text;
    using System.Security;
    using System.IO;
    using System.Web;

    [Serializable()]
    public abstract class SystemManagerMethod 
    {
        public string MethodName;
        public int ErrorCode;
        public string ErrorMessage;
    }

    /// <summary>
    /// One running process; both the numeric ProcessId and the text ProcessIdString are exported,
    /// along with thread count and CPU time.
    /// </summary>
    [Serializable()]
    public class Process
    {
        public string ProcessName;
        public int ProcessId;
        public string ProcessIdString;
        public int ThreadCount;
        public string CpuTime;
    }

    [Serializable()]
    public class GetProcessListMethod : SystemManagerMethod 
    {
        public string[] Results;
    }

    /// <summary>
    /// Extended process list; its ErrorCode gates export and each entry in Results becomes one row.
    /// </summary>
    [Serializable()]
    public class GetProcessListExMethod : SystemManagerMethod 
    {
        public global::PelmeVio.ProcessInfoDataTypes.Process[] Results;
    }

    /// <summary>
    /// A sample carries only GetProcessListEx, so that is the result the exporter reads.
    /// </summary>
    [Serializable()]
    public class Sample 
    {
        public string DeviceID;
        public string OEMID;
        public string AlternateID;
        public string MacAddress;
        public string IpAddress;
        public string GroupName;
        public System.DateTime SampleTime;
        public GetProcessListExMethod GetProcessListEx;
    }

    public static class ReadSerialized
    {
        /// <summary>
        /// Deserializes a Sample array from the stream, or logs and returns null on any failure,
        /// including malformed XML or a DTD in the input.
        /// </summary>
        public static object ReadProcessInfo(Stream filedata)
        {
            try
            {
                global::PelmeVio.ProcessInfoDataTypes.Sample[] samples;

                XmlSerializer serializer = new XmlSerializer(typeof(Sample[]));
                XmlReader reader = XmlReader.Create(filedata, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                samples = (Sample[])serializer.Deserialize(reader);

                return samples;
            }
            catch (Exception Xcp)
            {
                // Identity fields are unknown before parsing, so placeholders are logged with
                // PROCESSINFO in the group slot.
                CyviViaMMCommon.Exporting.LogStatus("UNKNOWN", "Warning", "105", "ProcessInfo Sample Extraction error: " + Xcp.Message, "UNKNOWN", "UNKNOWN", "PROCESSINFO");

                return null;
            }
        }
    }

    public static class ExportToLMM
    {
        /// <summary>
        /// Identifier selection and per-sample logging match LogCertificateInfo; the status
        /// messages name ProcessInfo instead.
        /// </summary>
        public static void LogProcessInfo(global::PelmeVio.ProcessInfoDataTypes.Sample[] logData)
        {
            if (logData != null && logData.Length > 0)
            {
                string devicemap = logData[0].DeviceID;
                try
                {
                    if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromOemId")))
                    {
                        if ((logData[0].OEMID ?? "") != "")
                        {
                            devicemap = logData[0].OEMID;
                        }
                    }

                    else if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromAltId")))
                    {
                        if ((logData[0].AlternateID ?? "") != "")
                        {
                            devicemap = logData[0].AlternateID;
                        }
                    }

                    else
                    {
                        devicemap = logData[0].DeviceID;
                    }
                }
                catch
                {
                    devicemap = logData[0].DeviceID;
                }
                try
                {
                    foreach (ProcessInfoDataTypes.Sample sample in logData)
                    {
                        // Only ErrorCode is checked; a null GetProcessListEx throws here and ends
                        // the batch through the catch below.
                        if (sample.GetProcessListEx.ErrorCode == 0)
                        {
                            SaveInformation(sample, devicemap);
                            CyviViaMMCommon.Exporting.LogStatus(devicemap, "Information", "100", "Success ProcessInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            CyviViaMMCommon.Exporting.LogStatus(devicemap, "Warning", "101", "Sampling error ProcessInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception e)
                {
                    CyviViaMMCommon.Exporting.LogException(e, devicemap, "Warning", "101", "Log Data Missing ProcessInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    // Rethrown after logging; samples not yet reached are not exported in this
                    // call.
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds one message with a resource/row pair per process and posts it once.
        /// </summary>
        private static void SaveInformation(ProcessInfoDataTypes.Sample sample, string uuid)
        {

            StringBuilder lmmData = new StringBuilder();
            string deviceId = SecurityElement.Escape(uuid);
            lmmData.Append("<?xml version=\"1.0\" ?>");
            lmmData.Append("<message>");
            lmmData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            lmmData.Append("<subject>Mobile Process</subject>");
            lmmData.Append("<from>");
            lmmData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            lmmData.Append("<key name=\"mobile.deviceid\" value=\"" + deviceId + "\" />");
            lmmData.Append("</resource>");
            lmmData.Append("</from>");
            lmmData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            lmmData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            lmmData.Append("<body>");
            lmmData.Append("<inventory>");
            lmmData.Append("<dataClass guid=\"354704b0-bb7c-424e-903c-bb45cba1c322\" >");
            lmmData.Append("<data>");

            foreach (Process myproc in sample.GetProcessListEx.Results)
            {
                lmmData.Append("<resource partialUpdate=\"false\" >");
                lmmData.Append("<row DeviceId=\"" + deviceId + "\" ");
                lmmData.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                // Numeric fields ProcId and Thread are written without escaping; the string fields
                // ProcName, ProcIdSt and CpuTime are escaped, so a name like a<b becomes a&lt;b.
                lmmData.Append("ProcId=\"" + Convert.ToString(myproc.ProcessId) + "\" ");
                lmmData.Append("ProcName=\"" + SecurityElement.Escape(Convert.ToString(myproc.ProcessName)) + "\" ");
                lmmData.Append("ProcIdSt=\"" + SecurityElement.Escape(Convert.ToString(myproc.ProcessIdString)) + "\" ");
                lmmData.Append("Thread=\"" + Convert.ToString(myproc.ThreadCount) + "\" ");
                // CpuTime is copied as the sampled string; no time parsing or formatting is
                // applied.
                lmmData.Append("CpuTime=\"" + SecurityElement.Escape(Convert.ToString(myproc.CpuTime)) + "\" ");
                lmmData.Append("/>");
                lmmData.Append("</resource>");
            }


            lmmData.Append("</data>");
            lmmData.Append("</dataClass>");
            lmmData.Append("</inventory>");
            lmmData.Append("</body>");
            lmmData.Append("</message>");
            // Posted with the raw identifier, while the XML carries the escaped one.
            CyviViaMMCommon.Exporting.HttpPostEvent(lmmData.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
