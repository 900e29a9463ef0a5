using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    /// <summary>
    /// A network and its mask, shown as "network/mask".
    /// </summary>
    public class Subnet : LocationCondition
    {
        [XmlAttribute] public string Network;
        [XmlAttribute] public string Mask;

        public override ConditionType Type
        {
            get { return ConditionType.Subnet; }
        }

        public override string Value
        {
            get { return Network + "/" + Mask; }
        }
    }
}
