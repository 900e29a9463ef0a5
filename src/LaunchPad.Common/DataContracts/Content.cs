/*
 * One library item (an app, a document or a link): its LaunchPad_Content row, its icon as base64
 * text, its version date and the platform it is for.
 */
using System;
using System.Runtime.Serialization;

namespace LaunchPad.Common.DataContracts
{
    [DataContract]
    public class Content
    {
        [DataMember] public int ID { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public GroupType GroupType { get; set; }
        [DataMember] public ResourceType ResourceType { get; set; }
        [DataMember] public string Url { get; set; }
        [DataMember] public string Identifier { get; set; }
        [DataMember] public string Icon { get; set; }
        [DataMember] public DateTime Version { get; set; }
        [DataMember] public string Publisher { get; set; }
        [DataMember] public Platform platform { get; set; }
    }
}
