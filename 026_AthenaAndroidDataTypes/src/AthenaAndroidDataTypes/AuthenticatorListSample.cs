/*
 * Carries a timed array of AuthenticatorInfo entries from one device, with the identity and error
 * fields every sample type in this namespace repeats.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("AuthenticatorListSample", "urn:Recorder")]
    public class AuthenticatorListSample
    {
        public DateTime SampleTime;
        public String DeviceID;
        public String DevicePhone;
        public String DeviceSerial;
        public String ErrorType;
        public String ErrorText;
        public AuthenticatorInfo[] SampleData;
    }
}
