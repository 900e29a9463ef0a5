/*
 * One program entry from a device; the program export reads only its Title.
 */
using System;
using System.Xml.Serialization;

namespace PelmeVio.BBProgramInfoDataTypes
{
    [SoapType("ApplicationInfo", "urn:OSI-SCCM")]
    [Serializable]
    public class ApplicationInfo
    {

        public string Name;

 
        public string Title;

   
        public string Vendor;

 
        public string Version;

   
        public string Description;
    }
}
