/*
 * One authenticator's type and name with the array of account strings it holds.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("AuthenticatorInfo", "urn:Recorder")]
    public class AuthenticatorInfo
    {
        public String Type;
        public String Name;
        public String[] Accounts;
    }
}
