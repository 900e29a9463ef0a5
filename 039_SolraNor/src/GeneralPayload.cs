/*
 * The top-level dictionary of a configuration profile. The payloads it installs are appended, as
 * dicts, to its PayloadContent array. The removal policy is kept in the PayloadRemovalDisallowed
 * key plus, for removal with a passcode, a removal-password payload in PayloadContent that holds
 * the RemovalPassword key; the policy is read back from those keys, since the XML is the whole
 * state.
 */
using System;
using System.Xml;
using System.Runtime.Serialization;

namespace SolraNor
{
    /// <summary>
    /// A configuration profile holding other payloads.
    /// </summary>
    [Serializable]
    public class GeneralPayload : BasicPayload, ISerializable
    {
        /// <summary>
        /// The constant expressing the PayloadType of this payload (i.e. "Configuration").
        /// </summary>
        public const string PAYLOAD_TYPE = "Configuration";

        /// <summary>
        /// The PayloadType of the payload carrying the removal password.
        /// </summary>
        public const string REMOVAL_PASSWORD_TYPE = "com.apple.profileRemovalPassword";

        /// <summary>
        /// Who may remove the installed profile.
        /// </summary>
        public enum RemovalPolicy
        {
            AlwaysAllowRemoval,
            RemovalPasscodeAccepted,
            DisallowRemoval
        }

        /// <summary>
        /// Create a new GeneralPayload with an empty data set.
        /// </summary>
        public GeneralPayload() : base() { }

        /// <summary>
        /// Copies the source payload's XML. No type check is done here: subclasses check the type
        /// against their own constant.
        /// </summary>
        public GeneralPayload(BasicPayload bp) : base(bp.GetXmlString()) { }

        public GeneralPayload(SerializationInfo info, StreamingContext ctxt) : this(new BasicPayload(info.GetString("XML"))) { }

        /// <summary>
        /// Always returns GeneralPayload.PAYLOAD_TYPE.
        /// </summary>
        public override string PayloadType
        {
            get { return PAYLOAD_TYPE; }
            protected set { base.PayloadType = value; }
        }

        /// <summary>
        /// Disallowed removal sets PayloadRemovalDisallowed; removal with a passcode sets it too and
        /// keeps a removal-password payload, which any other policy drops.
        /// </summary>
        public RemovalPolicy PayloadRemoval
        {
            get
            {
                if (!this.KeyPresent("PayloadRemovalDisallowed") || !this.GetBoolValue("PayloadRemovalDisallowed"))
                    return RemovalPolicy.AlwaysAllowRemoval;
                return FindRemovalPasswordNode(GetContentArray()) != null ? RemovalPolicy.RemovalPasscodeAccepted : RemovalPolicy.DisallowRemoval;
            }
            set
            {
                this.SetBoolValue("PayloadRemovalDisallowed", value != RemovalPolicy.AlwaysAllowRemoval);
                XmlDocument doc = GetContentArray();
                XmlNode node = FindRemovalPasswordNode(doc);
                if (value == RemovalPolicy.RemovalPasscodeAccepted)
                {
                    if (node == null)
                        this.RemovalPassword = string.Empty;
                }
                else if (node != null)
                {
                    doc.DocumentElement.RemoveChild(node);
                    SetContentArray(doc);
                }
            }
        }

        /// <summary>
        /// The passcode that allows the profile to be removed, kept in the removal-password payload,
        /// which the setter adds when it is missing.
        /// </summary>
        public string RemovalPassword
        {
            get
            {
                XmlNode node = FindRemovalPasswordNode(GetContentArray());
                if (node == null)
                    throw new SolraNor.KeyNotPresent("RemovalPassword not found. Please set it first.");
                return new InternalPayload(node.OuterXml).GetStringValue("RemovalPassword");
            }
            set
            {
                XmlDocument doc = GetContentArray();
                XmlNode node = FindRemovalPasswordNode(doc);
                InternalPayload pl;
                if (node == null)
                {
                    pl = new InternalPayload(new BasicPayload());
                    pl.SetStringValue("PayloadType", REMOVAL_PASSWORD_TYPE);
                    pl.SetStringValue("PayloadIdentifier", REMOVAL_PASSWORD_TYPE + pl.GetStringValue("PayloadUUID"));
                }
                else
                {
                    pl = new InternalPayload(node.OuterXml);
                    doc.DocumentElement.RemoveChild(node);
                }
                pl.SetStringValue("RemovalPassword", value);
                XmlDocumentFragment fragment = doc.CreateDocumentFragment();
                fragment.InnerXml = pl.GetXmlString();
                doc.DocumentElement.AppendChild(fragment);
                SetContentArray(doc);
            }
        }

        /// <summary>
        /// Appends a copy of the payload's dict to the PayloadContent array; later edits to the
        /// payload object are not reflected.
        /// </summary>
        public void AddPayload(BasicPayload payload)
        {
            string content = this.KeyPresent("PayloadContent") ? this.GetCustomValue("PayloadContent", true) : string.Empty;
            this.SetCustomValue("PayloadContent", "array", content + payload.GetXmlString(), true);
        }

        private XmlDocument GetContentArray()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<array>" + (this.KeyPresent("PayloadContent") ? this.GetCustomValue("PayloadContent", true) : string.Empty) + "</array>");
            return doc;
        }

        private void SetContentArray(XmlDocument doc)
        {
            this.SetCustomValue("PayloadContent", "array", doc.DocumentElement.InnerXml, true);
        }

        private static XmlNode FindRemovalPasswordNode(XmlDocument doc)
        {
            return doc.SelectSingleNode("/array/dict[key[.='PayloadType'][following-sibling::*[1][.='" + REMOVAL_PASSWORD_TYPE + "']]]");
        }
    }
}
