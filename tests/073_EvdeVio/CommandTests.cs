using System;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using EvdeVio.Command;
using SolraNor;
using Xunit;

namespace Tests.MdmProtocol073
{
    public class CommandTests
    {
        private static XmlDocument Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        private static string Value(XmlDocument doc, string path)
        {
            return doc.SelectSingleNode(path + "/following-sibling::*[1]").InnerText;
        }

        [Fact]
        public void DeviceInformationCommandSerializesRequestTypeUuidAndQueries()
        {
            DeviceInformationCommand cmd = new DeviceInformationCommand();
            cmd.AllQueries = true;

            XmlDocument doc = Load(cmd.GetXmlString());
            Assert.Equal(cmd.CommandUUID, Value(doc, "/dict/key[.='CommandUUID']"));
            Assert.Equal("DeviceInformation", Value(doc, "/dict/dict/key[.='RequestType']"));
            XmlNodeList queries = doc.SelectNodes("/dict/dict/key[.='Queries']/following-sibling::array[1]/string");
            Assert.Equal(29, queries.Count);
            Assert.Equal("UDID", queries[0].InnerText);
        }

        [Fact]
        public void CommandRebuiltFromXmlKeepsUuidAndFields()
        {
            RemoveProfileCommand remove = new RemoveProfileCommand();
            remove.Identifier = "com.example.wifi";
            XmlDocument doc = Load(remove.GetXmlString());
            Assert.Equal("RemoveProfile", Value(doc, "/dict/dict/key[.='RequestType']"));
            Assert.Equal("com.example.wifi", Value(doc, "/dict/dict/key[.='Identifier']"));

            RemoveProvisioningProfileCommand cmd = new RemoveProvisioningProfileCommand();
            cmd.UUID = "1234-ABCD";
            RemoveProvisioningProfileCommand copy = new RemoveProvisioningProfileCommand(new EvdeVio.Command.Command(cmd.GetXmlString()));
            Assert.Equal(cmd.CommandUUID, copy.CommandUUID);
            Assert.Equal("1234-ABCD", copy.UUID);
            Assert.Equal(EvdeVio.Command.Command.CommandType.RemoveProvisioningProfile, copy.RequestType);
        }

        [Fact]
        public void CommandOfAnotherTypeIsRejected()
        {
            string lockXml = new DeviceLockCommand().GetXmlString();
            Assert.Throws<CommandTypeMismatch>(() => new EraseDeviceCommand(lockXml));
            Assert.Throws<CommandTypeMismatch>(() => new SecurityInfoCommand(new EvdeVio.Command.Command(lockXml)));
        }

        private const string TestPfx = "MIIGAQIBAzCCBccGCSqGSIb3DQEHAaCCBbgEggW0MIIFsDCCAq8GCSqGSIb3DQEHBqCCAqAwggKcAgEAMIIClQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQMwDgQIMHDke16XEN0CAggAgIICaFLFyusnlbmqJM64W2NBlaA28awsm/agDXQ1yI0RMxhRNAItcn9aeci6tZhzNLlNlPRFzsz90BjMQtQJEBl1srkI0r0pGKeHZzJma8Yyg3LyNBAljQ+7eQWYBah+rn0twR1AdIqHEQLyMXHC8nPY/fogZiYiC1XMsTW8jeVoXPvA24xFEWXMLcyPRTDOWbAHaOc19QdtVoaF+v801epcc63Eo4VCp8VUY2N0O/aBW2luRl0DXeRulgqxWwpkjgHqTQ+kOkC6rMh5VEfmnr7iGMhTXNdJYmnyRUC1U8U37J7KwDYA5+UFQzmkNDGHfmfswCWzJ0Z4U3ipdStiXpVi/NYXFSyCybIPB/3YFk5rvsrMod6ohTtSmQQ2FB9r2UdHOMAPrrpfLI7ec3xW7DWjCk9CXfEvhPZYcn4ROJsm5IKp9YfShgXuIVscX4F4oE3R0UliFeio5ouYcKFb/3IWrl4f17Utw0HFCCfCAr6o7Da0PsogwO8TD69C3T+Z2y4RPqMWh+oyMeIVMgKmNJSfS5tBoeR6DfIVU87QGYGVJZvRtpPe1EzQAOu5eC6Pranwb7nxNbvmMr7abC/XMthxIMi4dKkS0LIbRWoDASsYVFn678Ns9O0QpzUtWadda/FfkAcbrWhaLQKJxXe1w/xh9n0hmEcc9CMaELMZGfnqXb6m0Co1C1ruzPvqrhDtDzfGtV9dfhHhYN8MSlvMcJgWGJbRuAp+dhdzdqMTYOicfzqEmvqsNUhMgMNKMOr+XDjdEvfVIbG3Al5ggU1cJJ9lIVTNe1SxcYAr9i9ZFZuYXYOmIJiT01X+FbUwggL5BgkqhkiG9w0BBwGgggLqBIIC5jCCAuIwggLeBgsqhkiG9w0BDAoBAqCCAqYwggKiMBwGCiqGSIb3DQEMAQMwDgQI7v6XWmq50HMCAggABIICgLnn2KASExJVszb7Zd9WHjPcX/DVovDohp5fHCiroojZ/9QdP202n5ta1qg9kQ3rDpSr41YSv7cA4VW74kK9QnrtvW1cyUAe6DjoKJ0G5Rli+0WOEMsRpHZeCi5NNT6w2Zj4KgX66S8fO0LD6gNgk1wUEDhgGHpdhbpCihlOpL18l/0SCLag3gMareA+VXj/Pu+SMI4kx1ut0y3QwlYzR3nb1YDVY1F2fs09u5Ja8OoW5oI2dlBVrE9bopfgFAq7z5iSSYAgcBmGn5EfOLsl5XSuLbY3Ak+4OUjPxCAqeDAUF+YsQdodEaQ5ST6Mk2sbmWfSW8GknyNVwWJikgCQoH+TidKlA2n1Txe/GzlD9FTXenRCXbe7lS2Sp42AxX6b1SKKEJdJQtpKzyYMN0OzIg8fyD4rVAod0w8T2YyIjzqImjL8puC5EsInC0MiUYGjItj5s0mFsHtRFw4klQIx2TVe5HhwF0sPak1SGuUCOJ1m9W2hBSc74jGx5gppO3idm/kqOVAolns5CGTs9JPR350zV0TqVVDg9H2PWu6YYEFf6PgfJc3yEbMzru0R0zInlBRAfR6J1HUltw6DLlnNXPf7WEGihgJUQ0vV2VMkJWXkKJvhW1k6hQpAuKxQfTpTZeHnAg9Bv/lYX5fyaPh71phkZ77QgwV+JuJMyHTA9Wdo0xPUaI2mOu5+kLC3rL9qSVhyYtIwNknT5JMzo7N26hFBDtY/TRkYC7mCUJi4XHijkZe20Ht10awOm8hV+e/Satry0/BOb3jMpw2Vt1jRE91gcs1RZg/mnB8auwi4UCSl0dGPM5PfERfTXA8RPh+ioDHLHq6R/68Tx6Zv8RT5e+QxJTAjBgkqhkiG9w0BCRUxFgQUwy7QRR1s1/Q++ChevlY3z41O2HMwMTAhMAkGBSsOAwIaBQAEFNYZV2xxqz91GcqrgAaKiD4Kb9JABAi3uQVjaCa5JQICCAA=";

        [Fact]
        public void EncryptedProfileIsSignedAndItsPayloadsDecryptForTheDevice()
        {
            X509Certificate2 cert = new X509Certificate2(Convert.FromBase64String(TestPfx), "test", X509KeyStorageFlags.Exportable);
            GeneralPayload profile = new GeneralPayload();
            profile.PayloadDisplayName = "Corporate";
            BasicPayload inner = new BasicPayload();
            inner.PayloadDisplayName = "Inner payload";
            profile.AddPayload(inner);

            InstallProfileCommand cmd = new InstallProfileCommand();
            cmd.SetEncryptedProfile(profile, cert, cert);

            XmlDocument doc = Load(cmd.GetXmlString());
            Assert.Equal("InstallProfile", Value(doc, "/dict/dict/key[.='RequestType']"));
            SignedCms signed = new SignedCms();
            signed.Decode(Convert.FromBase64String(Value(doc, "/dict/dict/key[.='Payload']")));
            signed.CheckSignature(true);
            Assert.Equal(cert.Thumbprint, signed.SignerInfos[0].Certificate.Thumbprint);

            string plist = Encoding.UTF8.GetString(signed.ContentInfo.Content);
            Assert.Contains("<key>PayloadDisplayName</key><string>Corporate</string>", plist);
            Assert.DoesNotContain("Inner payload", plist);
            XmlDocument profileDoc = new XmlDocument { XmlResolver = null };
            profileDoc.LoadXml(plist);
            EnvelopedCms envelope = new EnvelopedCms();
            envelope.Decode(Convert.FromBase64String(profileDoc.SelectSingleNode("/plist/dict/key[.='EncryptedPayloadContent']/following-sibling::data[1]").InnerText));
            envelope.Decrypt(new X509Certificate2Collection(cert));
            Assert.Contains("Inner payload", Encoding.UTF8.GetString(envelope.ContentInfo.Content));
        }
    }
}
