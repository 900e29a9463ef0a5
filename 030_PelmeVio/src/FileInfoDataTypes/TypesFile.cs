/*
 * Defines the XML shape that ReadFileInfo reads. A Sample holds the device identifiers, the sample
 * time and one CreateSnapshotMethod, whose Results list the Snapshot rows. XmlSerializer maps each
 * public field to a child element of the same name.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace PelmeVio.FileInfoDataTypes
{
    [Serializable()]
    public abstract class FileManagerMethod
    {
        public string MethodName;
        /// <summary>
        /// LogFileInfo treats only 0 as success; any other value skips the sample.
        /// </summary>
        public int ErrorCode;
        public string ErrorMessage;
    }

    [Serializable()]
    public class Snapshot
    {
        public string Path;
        public string Name;
        public int Size;
        public DateTime Modified;
        public int Attrib;
        public string Digest;
        public string Version;
    }

    [Serializable()]
    public class CreateSnapshotMethod : FileManagerMethod
    {
        public Snapshot[] Results;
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
        public DateTime SampleTime;
        public CreateSnapshotMethod CreateSnapshot;
    }
}
