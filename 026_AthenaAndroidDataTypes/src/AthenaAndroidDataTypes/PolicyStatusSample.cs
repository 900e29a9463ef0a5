/*
 * Wraps one PolicyStatus object, not an array, with the reading time, device identity and error
 * fields every sample type shares.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("PolicyStatusSample", "urn:Recorder")]
    public class PolicyStatusSample
    {
        public DateTime SampleTime;
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String ErrorType;
        public String ErrorText;
        public PolicyStatus SampleData;
    }
}
