/*
 * A single key and string value pair; ConfigSettingsSample sends an array of them.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("ConfigSetting", "urn:Recorder")]
    public class ConfigSetting
    {
        public String Key;
        public String Value;
    }
}
