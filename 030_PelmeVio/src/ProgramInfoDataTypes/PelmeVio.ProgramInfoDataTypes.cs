/*
 * Declares the XML-serialized shape of an application-list sample: device identity and addresses
 * plus one sampled call whose Results is a plain array of strings.
 */
namespace PelmeVio.ProgramInfoDataTypes
{
    using System;
    using System.Xml.Serialization;
    using System.Web;

    [Serializable()]
    public abstract class SystemManagerMethod 
    {
        public string MethodName;
        public int ErrorCode;
        public string ErrorMessage;
    }

    /// <summary>
    /// ErrorCode 0 marks a successful call, as in the other sample types.
    /// </summary>
    [Serializable()]
    public class GetApplicationListMethod : SystemManagerMethod 
    {
        public string[] Results;
    }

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
        public GetApplicationListMethod GetApplicationList;
    }
}
