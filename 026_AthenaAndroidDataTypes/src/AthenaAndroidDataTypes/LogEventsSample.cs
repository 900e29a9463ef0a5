/*
 * Carries a timed array of LogEvent entries from one device, alongside the identity and error
 * fields every sample type shares.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("LogEventsSample", "urn:Recorder")]
    public class LogEventsSample
    {
        public DateTime SampleTime;
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String ErrorType;
        public String ErrorText;
        public LogEvent[] SampleData;
    }
}
