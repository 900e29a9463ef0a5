/*
 * One program-inventory sample from a device, with its PIN, sample time, error fields and an array
 * of application entries.
 */
using System;
using System.Xml.Serialization;

namespace PelmeVio.BBProgramInfoDataTypes
{
    [SoapType("ProgramInformationSample", "urn:OSI-SCCM")]
    [Serializable]
    public class ProgramInformationSample
    {

        public DateTime SampleTime;


        public string DeviceId;

        public string DevicePin;

        public string ErrorName;

        public string ErrorText;

        public ApplicationInfo[] SampleData;

    }
}
