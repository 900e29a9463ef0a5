/*
 * Sends a timed array of ConfigSetting pairs from one device; an array is not a dictionary, so
 * nothing here prevents duplicate keys.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("ConfigSettingsSample", "urn:Recorder")]
    public class ConfigSettingsSample
    {
        public DateTime SampleTime;
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String ErrorType;
        public String ErrorText;
        public ConfigSetting[] SampleData;
    }
}
