/*
 * One network sample from a device, carrying a single NetworkInfo rather than an array, along with
 * its PIN and error fields.
 */
using System;
using System.Xml.Serialization;

namespace PelmeVio.BBNetworkInfoDataTypes
{
    [SoapType("NetworkInformationSample","urn:OSI-SCCM")]
    [Serializable]
    public class NetworkInformationSample
    {
       
        public DateTime SampleTime;

     
        public string DeviceId;
 
        public string DevicePin;

        public string ErrorName;

        public string ErrorText;

      
        public NetworkInfo SampleData;
    }
}
