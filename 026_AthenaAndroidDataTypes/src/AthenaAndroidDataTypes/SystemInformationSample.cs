/*
 * Wraps one SystemInformation object, not an array, together with the reading time, device
 * identity and error fields shared by every sample type.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("SystemInformationSample", "urn:Recorder")]
    public class SystemInformationSample
    {
        public DateTime SampleTime;
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String ErrorType;
        public String ErrorText;
        public SystemInformation SampleData;
    }
}
