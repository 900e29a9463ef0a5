using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using MasterEditor.Web;
using Tests.BrateLin;
using Tests.MobileBusinessDatabasePart;
using Tests.MobileWcfServicePart;
using Xunit;

namespace Tests.AthenaMobileConfigPart
{
    /// <summary>
    /// The iOS enrolment profile page (022) on the web host, building the profile from the core's
    /// enrolment settings (033 through 004's client) and the payloads the editor (045) stored.
    /// </summary>
    [Collection("Mobility database")]
    public class MobileConfigTests
    {
        // A self-signed root certificate (no private key), CN=Enrolment Test Root.
        const string RootCert =
            "MIICGjCCAYOgAwIBAgIUf0FJ0ZNsxW8QtPUtXHEZxu2IbRgwDQYJKoZIhvcNAQELBQAwHjEcMBoGA1UEAwwTRW5yb2xtZW50IFRl" +
            "c3QgUm9vdDAgFw0yNjEyMTgwNjM4NTdaGA8yMTI2MTEyNDA2Mzg1N1owHjEcMBoGA1UEAwwTRW5yb2xtZW50IFRlc3QgUm9vdDCB" +
            "nzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAwI5IZN1mG7+Z/WtElj3Lm4PqV4Aw6Iyz4t9w2IrVRpEL07JT09XniE3n9OPjM2d9" +
            "93inUzRfuMchIx3j7damlBAtFnB8r0s2GMWBMnZ2jZhmh1EJxT9PNISm12Xjk1wfR3dMtAKrnTtUWVHiu8BhEG2oOy+oEoigKtnb" +
            "f0dAlDUCAwEAAaNTMFEwHQYDVR0OBBYEFK+QhQJtKnruXg3YSWiF535ubshxMB8GA1UdIwQYMBaAFK+QhQJtKnruXg3YSWiF535u" +
            "bshxMA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAO3JOo6Qe8QUsh6ufEUDUGmiF5mxBgXZX+2hb+Xmh1VBOYmwu" +
            "MNS8CgKDbBj/cTCnpSLsakWibGFtJ2ys2j4x2KB7iENwsEdyQr8GLh8umV4cPHtFUF27JaAfbAmoVIjm7/vfoJ0kTlJRsCO9lolC" +
            "rjvkvEMqNezFs146fEGUjVU=";

        /// <summary>The value element following each key of a property-list dict.</summary>
        static XElement Value(XElement dict, string key)
        {
            XElement k = dict.Elements("key").FirstOrDefault(e => e.Value == key);
            return k == null ? null : (XElement)k.NextNode;
        }

        [Fact]
        public void Profile_holds_the_mdm_settings_the_identity_credential_and_the_decrypted_payloads_it_converts()
        {
            MobilityHost.EnsureRunning();
            string tag = Guid.NewGuid().ToString("N").Substring(0, 10);
            string cred = Guid.NewGuid().ToString(), passcode = Guid.NewGuid().ToString();
            new MECredentialsService().UpdatePayload(new CredentialsPayload { PayloadUUID = cred, PayloadDisplayName = "Identity " + tag, Certificate = Convert.FromBase64String(RootCert), Password = "" });
            new MEPasscodeService().UpdatePayload(new PasscodePayload { PayloadUUID = passcode, PayloadDisplayName = "Passcode " + tag, ForcePIN = true, MaxFailedAttempts = 7 });
            MobileDb.Execute("INSERT INTO MobileIOSEnrollment (Name, Organization, PushCertSubject, UseDevAPNS, CryptoCredentialUUID) VALUES (?, ?, ?, ?, ?)",
                "Enrolment " + tag, "Suite", "com.apple.mgmt.suite", 0, cred);
            int enrolment = Convert.ToInt32(MobileDb.Scalar("SELECT MobileIOSEnrollment_Idn FROM MobileIOSEnrollment WHERE Name = ?", "Enrolment " + tag));
            // A payload kept as plain XML, of a type the page does not convert: left out of the profile.
            string unknown = Guid.NewGuid().ToString();
            MobileDb.Execute("INSERT INTO O_MobileProfileConfigItem (PayloadUUID, PayloadType, PayloadBlob) VALUES (?, ?, ?)", unknown, "com.example.unknown", "<Other xmlns=\"urn:other\"/>");
            foreach (string payload in new[] { passcode, unknown })
                MobileDb.Execute("INSERT INTO MobileEnrollConfigAssoc (MobileIOSEnrollment_Idn, MobileDeviceGeneralPayload_ID) VALUES (?, ?)", enrolment, payload);
            try
            {
                HttpStatusCode status;
                XElement profile = XElement.Parse(DeviceServices.Get("/AthenaMobileConfig/MobileConfig.aspx?udid=UDID-" + tag, out status));
                Assert.Equal(HttpStatusCode.OK, status);
                Assert.Equal("Enrolment " + tag, (string)Value(profile, "PayloadDisplayName"));
                XElement[] payloads = Value(profile, "PayloadContent").Elements("dict").ToArray();
                Assert.Equal(new[] { "com.apple.mdm", "com.apple.security.root", "com.apple.mobiledevice.passwordpolicy" }, payloads.Select(p => (string)Value(p, "PayloadType")));
                Assert.Equal("https://localhost/mplocal/mdm", (string)Value(payloads[0], "ServerURL"));
                Assert.Equal("com.apple.mgmt.suite", (string)Value(payloads[0], "Topic"));
                Assert.Equal(cred, (string)Value(payloads[0], "IdentityCertificateUUID"));
                Assert.Equal("Identity " + tag, (string)Value(payloads[1], "PayloadDisplayName"));
                Assert.Equal(RootCert, ((string)Value(payloads[1], "PayloadContent")).Replace("\n", "").Replace("\t", "").Trim());
                Assert.Equal("Passcode " + tag, (string)Value(payloads[2], "PayloadDisplayName"));
                Assert.Equal("7", (string)Value(payloads[2], "maxFailedAttempts"));
            }
            finally
            {
                MobileDb.Execute("DELETE FROM MobileEnrollConfigAssoc WHERE MobileIOSEnrollment_Idn = ?", enrolment);
                MobileDb.Execute("DELETE FROM MobileIOSEnrollment WHERE MobileIOSEnrollment_Idn = ?", enrolment);
                MobileDb.Execute("DELETE FROM O_MobileProfileConfigItem WHERE PayloadUUID IN (?, ?, ?)", cred, passcode, unknown);
            }
        }
    }
}
