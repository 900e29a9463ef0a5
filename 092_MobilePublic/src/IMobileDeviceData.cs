/*
 * Declares the properties a mobile device record must expose: computerIdn as an integer, and os,
 * type, deviceId, model, owner, phoneNumber, carrier, scanType and EASID as strings; implementers
 * supply the storage.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    public interface IMobileDeviceData
    {
        [DataMember]
        Int32 computerIdn { get; set; }
        [DataMember]
        String os { get; set; }
        [DataMember]
        String type { get; set; }
        [DataMember]
        String deviceId { get; set; }
        [DataMember]
        String model { get; set; }
        [DataMember]
        String owner { get; set; }
        [DataMember]
        String phoneNumber { get; set; }
        [DataMember]
        String carrier { get; set; }
        [DataMember]
        String scanType { get; set; }
        [DataMember]
        String EASID { get; set; }
    }
}
