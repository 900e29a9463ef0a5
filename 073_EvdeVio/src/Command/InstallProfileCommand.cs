/*
 * Builds the command that installs a configuration profile. The profile is written as a plist
 * document and stored, base64-encoded, as the Payload data of the command dictionary: as it is,
 * signed (CMS signed data holding the profile), or with its payloads encrypted for the device
 * (CMS enveloped data in EncryptedPayloadContent) and then signed. The constructors fill in the
 * InstallProfile request type when none is present and reject XML that names another type.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using SolraNor;

namespace EvdeVio.Command {
    [Serializable]
    public class InstallProfileCommand : Command, ISerializable {
        public InstallProfileCommand() :
            base(string.Empty) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.InstallProfile;
            }
        }
        public InstallProfileCommand(string xmlCommandNode) : base(xmlCommandNode) {
            if (!KeyPresent("RequestType")) {
                RequestType = CommandType.InstallProfile;
            }
            if (RequestType != CommandType.InstallProfile) {
                throw new CommandTypeMismatch(
                    "XML passed does not represent a properly-formatted InstallProfileCommand");
            }
        }
        public InstallProfileCommand(SerializationInfo info, StreamingContext ctxt) :
        this(info.GetString("XML")) {
        }

        public void SetProfile(GeneralPayload profile) {
            SetPayload(MakePlist(profile.GetXmlString()));
        }

        public void SetSignedProfile(GeneralPayload profile, X509Certificate2 signingCert) {
            SetPayload(Sign(MakePlist(profile.GetXmlString()), signingCert));
        }

        /// <summary>
        /// Encrypts the PayloadContent array for encryptionCert, puts it in EncryptedPayloadContent
        /// instead, and signs the result with signingCert.
        /// </summary>
        public void SetEncryptedProfile(GeneralPayload profile, X509Certificate2 encryptionCert, X509Certificate2 signingCert) {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(profile.GetXmlString());
            XmlNode key = doc.SelectSingleNode("/dict/key[.='PayloadContent']");
            if (key != null) {
                XmlNode content = key.NextSibling;
                EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(MakePlist(content.OuterXml)));
                envelope.Encrypt(new CmsRecipient(encryptionCert));
                key.InnerText = "EncryptedPayloadContent";
                XmlNode data = doc.CreateElement("data");
                data.InnerText = Convert.ToBase64String(envelope.Encode());
                doc.DocumentElement.ReplaceChild(data, content);
            }
            SetPayload(Sign(MakePlist(doc.DocumentElement.OuterXml), signingCert));
        }

        private void SetPayload(byte[] profile) {
            InternalPayload pl = CommandDictionary;
            pl.SetCustomValue("Payload", "data", MakeBase64(profile, 2, 68), true);
            CommandDictionary = pl;
        }

        private static byte[] MakePlist(string node) {
            return Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                "<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">\n" +
                "<plist version=\"1.0\">" + node + "</plist>\n");
        }

        private static byte[] Sign(byte[] content, X509Certificate2 signingCert) {
            SignedCms cms = new SignedCms(new ContentInfo(content));
            cms.ComputeSignature(new CmsSigner(signingCert));
            return cms.Encode();
        }
    }
}
