/*
 * One log entry with a time, an integer level, a source and message text, sent in arrays by
 * LogEventsSample.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("LogEvent", "urn:Recorder")]
    public class LogEvent
    {
        public DateTime Time;
        public Int32 Level;
        public String Source;
        public String Message;
    }
}
