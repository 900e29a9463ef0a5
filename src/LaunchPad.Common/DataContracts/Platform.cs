/*
 * A device platform: OS, OS version and form factor, with the id of its LaunchPad_Platform row.
 * A new Platform is the one for every device (1, 1, 1), which documents and links carry.
 */
using System.Runtime.Serialization;

namespace LaunchPad.Common.DataContracts
{
    [DataContract]
    public class Platform
    {
        public Platform() : this(OS.any, Version.all, Target.any)
        {
        }

        public Platform(OS os, Version version, Target target)
        {
            OS = os;
            Version = version;
            Target = target;
        }

        [DataMember] public int ID { get; set; }
        [DataMember] public OS OS { get; set; }
        [DataMember] public Version Version { get; set; }
        [DataMember] public Target Target { get; set; }
    }
}
