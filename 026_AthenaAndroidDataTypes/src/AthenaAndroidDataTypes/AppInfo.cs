/*
 * Describes one installed package as public fields, which XmlSerializer maps by name under
 * urn:Recorder, so renaming a field changes its wire element.
 */
using System;

namespace AthenaAndroidDataTypes
{
    [Serializable()]
    [System.Xml.Serialization.SoapType("AppInfo", "urn:Recorder")]
    public class AppInfo
    {
        public String PackageName;
        public Int32 VersionCode;
        public String VersionName;
        public DateTime FirstInstall;
        public DateTime LastUpdate;
        public String AppName;
        public String DataPath;
        public String SourcePath;
        public String PublicPath;
        public Int32 TargetLevel;
        /// <summary>
        /// A string array that a sender may leave null, so readers should check.
        /// </summary>
        public String[] Permissions;
        public Int32 CodeSize;
        public Int32 DataSize;
        public Int32 CacheSize;
    }
}
