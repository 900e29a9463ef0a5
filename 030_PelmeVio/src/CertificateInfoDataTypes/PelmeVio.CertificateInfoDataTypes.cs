/*
 * Defines the XML-serialized shape of certificate samples, reads a saved batch of them from a
 * stream, and exports each good sample as one inventory message. ReadCertificateInfo deserializes
 * the stream into a Sample array or returns null after logging; that array, once cast, is the
 * input LogCertificateInfo expects. LogCertificateInfo ignores null, picks one device identifier
 * from the first sample and the settings, and calls SaveInformation for every sample whose
 * GetCertificates result reports ErrorCode 0. SaveInformation writes one row per certificate into
 * a single message and posts it.
 */
using CyviViaMMCommon = PelmeVio;
namespace PelmeVio.CertificateInfoDataTypes
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Text;
    using System.Security;
    using System.IO;
    using System.Web;

    /// <summary>
    /// Common result header for a sampled call: ErrorCode 0 marks success, and that is the only
    /// check the exporter makes before using Results.
    /// </summary>
    [Serializable()]
    public abstract class SystemManagerMethod 
    {
        public string MethodName;
        public int ErrorCode;
        public string ErrorMessage;
    }


    /// <summary>
    /// One installed certificate; every member is a public field, so XmlSerializer maps each to a
    /// child element of the same name. Dates exist both as DateTime values and as string forms, and
    /// both are exported.
    /// </summary>
    [Serializable()]
    public class Certificate 
    {
        public string StoreLocation;
        public string StoreName;
        public string IssuedTo;
        public string IssuedBy;
        public System.DateTime IssuedOn;
        public string IssuedOnString;
        public System.DateTime ExpiresOn;
        public string ExpiresOnString;
        public string Thumbprint;
        public string SerialNumber;
        public string PublicKey;
        public string PrivateKey;
        public string EnhancedKeyUsage;
    }

    /// <summary>
    /// SaveInformation loops over Results, so an empty array still produces a posted message with
    /// no rows.
    /// </summary>
    [Serializable()]
    public class GetCertificatesMethod : SystemManagerMethod 
    {
        public global::PelmeVio.CertificateInfoDataTypes.Certificate[] Results;
    }

    /// <summary>
    /// One device's sample; the exporter reads the identity fields only from the first sample in a
    /// batch, while addresses and group are also taken per sample for posting.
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
        public GetCertificatesMethod GetCertificates;
    }

    public static class ReadSerialized
    {
        /// <summary>
        /// Reads a whole array of Sample from the stream in one call. The return type is object, so
        /// callers cast it; the value is either a Sample array or null, never a partial array,
        /// because any exception discards the result.
        /// </summary>
        public static object ReadCertificateInfo(Stream filedata)
        {
            try
            {
                global::PelmeVio.CertificateInfoDataTypes.Sample[] samples;

                XmlSerializer serializer = new XmlSerializer(typeof(Sample[]));
                // DTD processing is prohibited, so input containing a DTD makes reading throw and
                // ends in the catch below; with no XmlResolver, no external resource is resolved.
                XmlReader reader = XmlReader.Create(filedata, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
                // The expected root element is the one XmlSerializer derives for Sample[],
                // ArrayOfSample, with one Sample element per sample.
                samples = (Sample[])serializer.Deserialize(reader);

                return samples;
            }
            catch (Exception Xcp)
            {
                // No sample was read, so device, MAC and IP are logged as UNKNOWN and the group
                // slot carries CERTIFICATE.
                CyviViaMMCommon.Exporting.LogStatus("UNKNOWN", "Warning", "105", "CertificateInfo Sample Extraction error: " + Xcp.Message, "UNKNOWN", "UNKNOWN", "CERTIFICATE");

                return null;
            }
        }
    }

    public static class ExportToLMM
    {
        /// <summary>
        /// Same flow as the statistics exporter: null is ignored, the identifier comes from
        /// logData[0] and the settings with DeviceID as fallback, and one status entry is logged
        /// per sample. Only GetCertificates.ErrorCode is checked before export.
        /// </summary>
        public static void LogCertificateInfo(global::PelmeVio.CertificateInfoDataTypes.Sample[] logData)
        {
            if (logData != null && logData.Length > 0)
            {
                string devicemap = logData[0].DeviceID;
                try
                {
                    // The OEM-ID setting takes priority; the alternate ID is checked only if it is
                    // false, and an unparsable setting falls back to DeviceID through the catch.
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
                    foreach (CertificateInfoDataTypes.Sample sample in logData)
                    {
                        // A null GetCertificates makes this check throw; the catch below logs it
                        // and rethrows.
                        if (sample.GetCertificates.ErrorCode == 0)
                        {
                            SaveInformation(sample, devicemap);
                            CyviViaMMCommon.Exporting.LogStatus(devicemap, "Information", "100", "Success CertificateInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            CyviViaMMCommon.Exporting.LogStatus(devicemap, "Warning", "101", "Sampling error CertificateInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception e)
                {
                    CyviViaMMCommon.Exporting.LogException(e, devicemap, "Warning", "101", "Log Data Missing CertificateInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    // The rethrow ends the batch; samples after the failing one are not exported.
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds one message for the sample with one resource/row pair per certificate, then posts
        /// it once. Every string field is escaped with SecurityElement.Escape before being placed
        /// in an attribute.
        /// </summary>
        private static void SaveInformation(CertificateInfoDataTypes.Sample sample, string uuid)
        {

            StringBuilder lmmData = new StringBuilder();
            string deviceId = SecurityElement.Escape(uuid);

            lmmData.Append("<?xml version=\"1.0\" ?>");
            lmmData.Append("<message>");
            lmmData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            lmmData.Append("<subject>Mobile Device Identification</subject>");
            lmmData.Append("<from>");
            lmmData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            lmmData.Append("<key name=\"mobile.deviceid\" value=\"" + deviceId + "\" />");
            lmmData.Append("</resource>");
            lmmData.Append("</from>");
            lmmData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            lmmData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            lmmData.Append("<body>");
            lmmData.Append("<inventory>");
            lmmData.Append("<dataClass guid=\"13e2dc55-c54e-46f6-8dbd-81db274b6580\" >");
            lmmData.Append("<data>");

            // Example: three certificates give three resource elements inside the single data
            // element. A null Results array throws here, and the failure surfaces in
            // LogCertificateInfo's catch.
            foreach (Certificate mycert in sample.GetCertificates.Results)
            {
                lmmData.Append("<resource partialUpdate=\"false\" >");
                lmmData.Append("<row DeviceId=\"" + deviceId + "\" ");
                lmmData.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                lmmData.Append("StorLocn=\"" + SecurityElement.Escape(Convert.ToString(mycert.StoreLocation)) + "\" ");
                lmmData.Append("StorName=\"" + SecurityElement.Escape(Convert.ToString(mycert.StoreName)) + "\" ");
                lmmData.Append("IssTo=\"" + SecurityElement.Escape(Convert.ToString(mycert.IssuedTo)) + "\" ");
                lmmData.Append("IssBy=\"" + SecurityElement.Escape(Convert.ToString(mycert.IssuedBy)) + "\" ");
                // IssuedOn and ExpiresOn are already DateTime; they are written in the sortable
                // "s" pattern as stored, without conversion to UTC.
                lmmData.Append("Issued=\"" + Convert.ToDateTime(mycert.IssuedOn).ToString("s") + "\" ");
                lmmData.Append("IssStr=\"" + SecurityElement.Escape(Convert.ToString(mycert.IssuedOnString)) + "\" ");
                lmmData.Append("Expire=\"" + Convert.ToDateTime(mycert.ExpiresOn).ToString("s") + "\" ");
                lmmData.Append("ExpStr=\"" + SecurityElement.Escape(Convert.ToString(mycert.ExpiresOnString)) + "\" ");
                lmmData.Append("ThumbPrn=\"" + SecurityElement.Escape(Convert.ToString(mycert.Thumbprint)) + "\" ");
                lmmData.Append("SerialNum=\"" + SecurityElement.Escape(Convert.ToString(mycert.SerialNumber)) + "\" ");
                lmmData.Append("PubKey=\"" + SecurityElement.Escape(Convert.ToString(mycert.PublicKey)) + "\" ");
                lmmData.Append("PrivKey=\"" + SecurityElement.Escape(Convert.ToString(mycert.PrivateKey)) + "\" ");
                lmmData.Append("KeyUsage=\"" + SecurityElement.Escape(Convert.ToString(mycert.EnhancedKeyUsage)) + "\" ");
                lmmData.Append("/>");
                lmmData.Append("</resource>");
            }

            lmmData.Append("</data>");
            lmmData.Append("</dataClass>");
            lmmData.Append("</inventory>");
            lmmData.Append("</body>");
            lmmData.Append("</message>");
            // Single post per sample, made after all certificate rows are appended.
            CyviViaMMCommon.Exporting.HttpPostEvent(lmmData.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
