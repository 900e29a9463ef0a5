/*
 * Wraps a single CollectorStatus, not an array, with the shared time, device identity and error
 * fields, so SampleData holds one nested object.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("CollectorStatusSample", "urn:Recorder")]
    public class CollectorStatusSample
    {
        public DateTime SampleTime;
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String ErrorType;
        public String ErrorText;
        public CollectorStatus SampleData;
    }
}
