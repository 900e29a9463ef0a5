/*
 * Reports the collector's clock, its store size and an array of OperationStatus entries, sent
 * inside CollectorStatusSample.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("CollectorStatus", "urn:Recorder")]
    public class CollectorStatus
    {
        public DateTime LocalTime;
        public Int64 StoreSize;
        public OperationStatus[] Operations;
    }
}
