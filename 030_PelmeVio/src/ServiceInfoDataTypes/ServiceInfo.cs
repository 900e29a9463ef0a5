/*
 * Data shapes read by XmlSerializer, whose public fields map to XML elements of the same names.
 * Each Sample carries device identity fields, a sample time and one GetServiceListMethod.
 */
using System;

namespace PelmeVio.ServiceInfoDataTypes
{
    [Serializable]
    public abstract class SystemManagerMethod
    {
        public string MethodName;

        /// <summary>
        /// Zero means the service list was sampled; only then are its Results posted.
        /// </summary>
        public int ErrorCode;

        public string ErrorMessage;
    }
    
    [Serializable]
    public class Service
    {
        public string ServiceName;

        public string ServicePath;
        
        public string ServiceModule;
        
        public string ServiceVersion;
    }

    [Serializable]
    public class GetServiceListMethod : SystemManagerMethod
    {
        public Service[] Results;
    }

    [Serializable]
    public class Sample
    {
        public string DeviceID;
        public string OEMID;
        public string AlternateID;
        public string MacAddress;
        public string IpAddress;
        public string GroupName;
        public DateTime SampleTime;
        public GetServiceListMethod GetServiceList;
    }
}
