/*
 * Holds one operation's source and parameters, its sample and upload intervals, its last sample
 * and upload times, its last upload result and its queued count.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("OperationStatus", "urn:Recorder")]
    public class OperationStatus
    {
        public String OperationID;
        public String SampleSource;
        public String SampleParams;
        public Int64 SampleInterval;
        public Int64 UploadInterval;
        public DateTime LastSampleTime;
        public DateTime LastUploadAttempt;
        public String LastUploadResult;
        public DateTime LastUploadSuccess;
        public Int32 QueuedSampleCount;
    }
}
