/*
 * Carries a timed AppInfo array from one device, beside the identity and error fields every other
 * sample type repeats.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("AppListSample", "urn:Recorder")]
    public class AppListSample
    {
        public DateTime SampleTime;
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String ErrorType;
        public String ErrorText;
        public AppInfo[] SampleData;
    }
}
