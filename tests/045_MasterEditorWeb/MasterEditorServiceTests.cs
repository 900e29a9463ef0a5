using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Xml.Linq;
using CyviVia.DataServices;
using MasterEditor.Web;
using MasterEditor.Web.Services;
using MasterEditor.Web.Services.Android;
using Xunit;

namespace Tests.MasterEditorWeb
{
    /// <summary>
    /// The payload editor's WCF services called over SOAP on the web host, with the database of
    /// db/start-database.sh behind them.
    /// </summary>
    public class MasterEditorServiceTests
    {
        public static IEnumerable<object[]> PayloadServices()
        {
            foreach (var s in new[] {
                new object[] { "iOs/MEAdvancedService.svc", "IMEAdvancedService", typeof(AdvancedPayload) },
                new object[] { "iOs/MECalDavService.svc", "IMECalDavService", typeof(CalDAVPayload) },
                new object[] { "iOs/MECardDavService.svc", "IMECardDavService", typeof(CardDAVPayload) },
                new object[] { "iOs/MEEASService.svc", "IMEEASService", typeof(EASPayload) },
                new object[] { "iOs/MEEmailService.svc", "IMEEmailService", typeof(EmailPayload) },
                new object[] { "iOs/MELDAPService.svc", "IMELDAPService", typeof(LDAPPayload) },
                new object[] { "iOs/MEMDMService.svc", "IMEMDMService", typeof(MDMPayload) },
                new object[] { "iOs/MEPasscodeService.svc", "IMEPasscodeService", typeof(PasscodePayload) },
                new object[] { "iOs/MEProvisioningProfileService.svc", "IMEProvisioningProfileService", typeof(ProvisioningProfilePayload) },
                new object[] { "iOs/MERestrictionsService.svc", "IMERestrictionsService", typeof(RestrictionsPayload) },
                new object[] { "iOs/MESCEPService.svc", "IMESCEPService", typeof(SCEPPayload) },
                new object[] { "iOs/MESubscribedCalendarsService.svc", "IMESubscribedCalendarsService", typeof(SubscribedCalsPayload) },
                new object[] { "iOs/MEVPNService.svc", "IMEVPNService", typeof(VPNPayload) },
                new object[] { "iOs/MEWebClipsService.svc", "IMEWebClipsService", typeof(WebClipsPayload) },
                new object[] { "iOs/MEWifiService.svc", "IMEWifiService", typeof(WifiPayload) },
                new object[] { "Android/ME_AndroidDeviceOptionsService.svc", "IME_AndroidDeviceOptionsService", typeof(AndroidDeviceOptionsPayload) },
                new object[] { "Android/ME_AndroidPasscodeService.svc", "IME_AndroidPasscodeService", typeof(AndroidPasscodePayload) } })
                yield return s;
        }

        static Dictionary<string, string> List(string svc, string contract)
        {
            return (Dictionary<string, string>)SoapClient.Read(SoapClient.Result(svc, contract, "GetPayloadList"), typeof(Dictionary<string, string>));
        }

        static BasicPayload Get(string svc, string contract, string uuid, Type type)
        {
            XElement result = SoapClient.Result(svc, contract, "GetPayload", "<itemGuid>" + uuid + "</itemGuid>");
            return (BasicPayload)SoapClient.Read(result, type);
        }

        static string StoredBlob(string uuid)
        {
            DataTable t = DBProvider.GetDatabaseInstance().ExecuteDataTable("SELECT PayloadBlob FROM O_MobileProfileConfigItem WHERE PayloadUUID = ?", uuid);
            return t.Rows.Count == 1 ? t.Rows[0]["PayloadBlob"].ToString() : null;
        }

        [Theory]
        [MemberData(nameof(PayloadServices))]
        public void Payload_is_saved_encrypted_listed_loaded_updated_and_removed(string svc, string contract, Type type)
        {
            var bp = (BasicPayload)Activator.CreateInstance(type);
            string uuid = Guid.NewGuid().ToString();
            bp.PayloadUUID = uuid;
            bp.PayloadDisplayName = "first " + uuid;
            SoapClient.Result(svc, contract, "UpdatePayload", SoapClient.Arg("bp", bp, type));

            Assert.Equal("first " + uuid, List(svc, contract)[uuid]);
            string blob = StoredBlob(uuid);
            Assert.False(blob.StartsWith("<"));
            Assert.Contains("first " + uuid, Selmelin.StringEncryption.Decrypt(blob));

            bp.PayloadDisplayName = "second " + uuid;
            SoapClient.Result(svc, contract, "UpdatePayload", SoapClient.Arg("bp", bp, type));
            BasicPayload loaded = Get(svc, contract, uuid, type);
            Assert.Equal("second " + uuid, loaded.PayloadDisplayName);
            Assert.Equal(bp.PayloadType, loaded.PayloadType);
            Assert.StartsWith(bp.PayloadType + "+" + uuid + "+", loaded.PayloadIdentifier);

            Assert.Equal("1", SoapClient.Result(svc, contract, "RemovePayload", "<itemGuid>" + uuid + "</itemGuid>").Value);
            Assert.False(List(svc, contract).ContainsKey(uuid));
            Assert.Null(StoredBlob(uuid));
        }

        // A self-signed root certificate (no private key), CN=MasterEditor Test Root.
        const string RootCert =
            "MIICIDCCAYmgAwIBAgIUWM4voDECwfQ3E6Gx6N3w2yoxe5gwDQYJKoZIhvcNAQELBQAwITEfMB0GA1UEAwwWTWFzdGVyRWRpdG9y" +
            "IFRlc3QgUm9vdDAgFw0yNjEyMTgwMzI1NDhaGA8yMTI2MTEyNDAzMjU0OFowITEfMB0GA1UEAwwWTWFzdGVyRWRpdG9yIFRlc3Qg" +
            "Um9vdDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEArqg59ZJXvPZenWJIRj2nMZqS+wryVDyEhWMfeNsVDQaBu9WMPoDDCqzO" +
            "2Aaki+xCNZe1bRKFWY5qOKnTQZfi1vHHklEpXg5NrFzXlERcfWeqv/TRx+82faHV1lqJwFhgsNWs6HQ2rCqPLW4tbDKiD0aw0U6j" +
            "cDmLZkj8AaTQFJMCAwEAAaNTMFEwHQYDVR0OBBYEFFvrQG6dIjpqxEWFugRQd2lqqsWiMB8GA1UdIwQYMBaAFFvrQG6dIjpqxEWF" +
            "ugRQd2lqqsWiMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAVikOTuzNBKXwIrWZwOICeZ+uCMrp0mAbREoqR1CJ" +
            "URop5GMII+0DxBnP0FuLqmYc4kYRvUbN8xN6CUmyiRs+Co7uK2Ndb4XKnnDYUn+vZCRReObe69UH2VMuy4REeqOYPGBwwwi6//T3" +
            "c1+4ejBuG3WAd6uebefdESVs9NkF6MI=";

        [Fact]
        public void Credential_is_classified_as_root_and_its_certificate_details_come_back()
        {
            const string svc = "iOs/MECredentialsService.svc", contract = "IMECredentialsService";
            string uuid = Guid.NewGuid().ToString();
            var bp = new CredentialsPayload { PayloadUUID = uuid, PayloadDisplayName = "root " + uuid, Certificate = Convert.FromBase64String(RootCert), Password = "" };
            SoapClient.Result(svc, contract, "UpdatePayload", SoapClient.Arg("bp", bp, typeof(CredentialsPayload)));
            try
            {
                var details = (CertificateDetails)SoapClient.Read(SoapClient.Result(svc, contract, "GetCredDetails", "<itemGuid>" + uuid + "</itemGuid>"), typeof(CertificateDetails));
                Assert.Equal("CN=MasterEditor Test Root", details.SubjectName);
                Assert.Equal("7F0D385C6F59E549B811C5D7F275B3F8CE6DBE85", details.Thumbprint);
                Assert.False(details.HasPrivateKey);
                Assert.Equal("com.apple.security.root", Get(svc, contract, uuid, typeof(CredentialsPayload)).PayloadType);
                Assert.True(((Dictionary<string, string>)SoapClient.Read(SoapClient.Result(svc, contract, "GetRootCertList"), typeof(Dictionary<string, string>))).ContainsKey(uuid));
                Assert.False(((Dictionary<string, string>)SoapClient.Read(SoapClient.Result(svc, contract, "GetIdentityCertList"), typeof(Dictionary<string, string>))).ContainsKey(uuid));
                Assert.True(List(svc, contract).ContainsKey(uuid));
            }
            finally
            {
                SoapClient.Result(svc, contract, "RemovePayload", "<itemGuid>" + uuid + "</itemGuid>");
            }
        }

        [Fact]
        public void Config_service_lists_the_features()
        {
            var cfg = (MEConfig)SoapClient.Read(SoapClient.Result("MEConfigService.svc", "IMEConfigService", "GetMEConfigItems"), typeof(MEConfig));
            Assert.True(cfg.EnableIos);
            Assert.True(cfg.EnableAndroid);
            Assert.Equal(IOS_FEATURES.MDM, Assert.Single(cfg.DisabledIosFeatures));
            Assert.Empty(cfg.DisabledAndroidFeatures);
            Assert.Equal("/Services/", cfg.EndpointBaseUriAddress);
        }

        [Fact]
        public void Fault_comes_back_with_http_200_and_its_reason()
        {
            HttpStatusCode status;
            XElement body = SoapClient.Call("iOs/MECredentialsService.svc", "IMECredentialsService", "GetDetailsFromByteArr",
                "<rawCertData>AQID</rawCertData><password>x</password>", out status);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("Fault", body.Name.LocalName);
            Assert.False(string.IsNullOrEmpty((string)body.Element("faultstring")));
        }
    }
}
