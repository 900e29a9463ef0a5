using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using SolraNor;
using Xunit;

namespace Tests.SolraNorPayloads
{
    public class CertificateAndClipTests
    {
        private static X509Certificate2 RootCert()
        {
            return new X509Certificate2(Convert.FromBase64String(TestCertificates.RootDer));
        }

        private static X509Certificate2 Identity()
        {
            return new X509Certificate2(Convert.FromBase64String(TestCertificates.IdentityP12), TestCertificates.IdentityPassword, X509KeyStorageFlags.Exportable);
        }

        [Fact]
        public void RootCertificate_StoredAsDataAndReadBack()
        {
            RootCertificatePayload payload = new RootCertificatePayload();
            payload.Certificate = RootCert();

            XmlElement root = PayloadXmlTests.Parse(payload);
            Assert.Equal("com.apple.security.root", PayloadXmlTests.ValueOf(root, "PayloadType").InnerText);
            XmlNode data = PayloadXmlTests.ValueOf(root, "PayloadContent");
            Assert.Equal("data", data.Name);
            Assert.Contains("\r\n\t\t\t\t", data.InnerText);
            Assert.Equal(RootCert().Thumbprint, payload.Certificate.Thumbprint);
        }

        [Fact]
        public void CertificatePayload_FromOtherType_Throws()
        {
            Assert.Throws<PayloadTypeMismatch>(() => new RootCertificatePayload(new BasicPayload(new Pkcs1CertificatePayload().GetXmlString())));
            Assert.Equal("com.apple.security.pkcs1", new Pkcs1CertificatePayload(new BasicPayload(new Pkcs1CertificatePayload().GetXmlString())).PayloadType);
        }

        [Fact]
        public void Pkcs12Certificate_KeepsPrivateKeyAndPassword()
        {
            Pkcs12CertificatePayload payload = new Pkcs12CertificatePayload();
            payload.Password = "pw";
            payload.Certificate = Identity();

            Assert.Equal("pw", PayloadXmlTests.ValueOf(PayloadXmlTests.Parse(payload), "Password").InnerText);
            X509Certificate2 back = payload.Certificate;
            Assert.True(back.HasPrivateKey);
            Assert.Equal(Identity().Thumbprint, back.Thumbprint);
        }

        [Fact]
        public void EasCredential_CopiesCertificate_PasswordOnlyWithoutPrompt()
        {
            Pkcs12CertificatePayload cert = new Pkcs12CertificatePayload();
            cert.Password = "pw";
            cert.Certificate = Identity();

            EASPayload silent = new EASPayload();
            silent.SetAuthenticationCredentialCertificate(cert, false);
            XmlElement root = PayloadXmlTests.Parse(silent);
            Assert.Equal("CN=Test Root", PayloadXmlTests.ValueOf(root, "CertificateName").InnerText);
            Assert.Equal(cert.RawCertificateData, PayloadXmlTests.ValueOf(root, "Certificate").InnerText);
            Assert.Equal("pw", PayloadXmlTests.ValueOf(root, "CertificatePassword").InnerText);

            EASPayload prompt = new EASPayload();
            prompt.SetAuthenticationCredentialCertificate(cert, true);
            Assert.False(prompt.KeyPresent("CertificatePassword"));
        }

        [Fact]
        public void RemovalPolicy_WrittenAsKeysAndReadBack()
        {
            GeneralPayload profile = new GeneralPayload();
            profile.AddPayload(new WebClipsPayload());
            profile.PayloadRemoval = GeneralPayload.RemovalPolicy.RemovalPasscodeAccepted;
            profile.RemovalPassword = "1234";

            XmlElement root = PayloadXmlTests.Parse(profile);
            Assert.Equal("true", PayloadXmlTests.ValueOf(root, "PayloadRemovalDisallowed").Name);
            XmlNode content = PayloadXmlTests.ValueOf(root, "PayloadContent");
            Assert.Equal(2, content.SelectNodes("dict").Count);
            XmlNode removal = content.SelectNodes("dict")[1];
            Assert.Equal(GeneralPayload.REMOVAL_PASSWORD_TYPE, PayloadXmlTests.ValueOf(removal, "PayloadType").InnerText);
            Assert.Equal("1234", PayloadXmlTests.ValueOf(removal, "RemovalPassword").InnerText);
            Assert.Equal(GeneralPayload.RemovalPolicy.RemovalPasscodeAccepted, profile.PayloadRemoval);
            Assert.Equal("1234", profile.RemovalPassword);

            profile.PayloadRemoval = GeneralPayload.RemovalPolicy.DisallowRemoval;
            Assert.Equal(GeneralPayload.RemovalPolicy.DisallowRemoval, profile.PayloadRemoval);
            Assert.Equal(1, PayloadXmlTests.ValueOf(PayloadXmlTests.Parse(profile), "PayloadContent").SelectNodes("dict").Count);
            Assert.Throws<KeyNotPresent>(() => profile.RemovalPassword);

            profile.PayloadRemoval = GeneralPayload.RemovalPolicy.AlwaysAllowRemoval;
            Assert.Equal("false", PayloadXmlTests.ValueOf(PayloadXmlTests.Parse(profile), "PayloadRemovalDisallowed").Name);
            Assert.Equal(GeneralPayload.RemovalPolicy.AlwaysAllowRemoval, profile.PayloadRemoval);
        }

        [Fact]
        public void OtaPayload_AcceptsOwnAndConfigurationType_Only()
        {
            Assert.Equal(OTAPayload.PAYLOAD_TYPE, new OTAPayload(new BasicPayload(new GeneralPayload().GetXmlString())).PayloadType);
            Assert.Throws<PayloadTypeMismatch>(() => new OTAPayload(new BasicPayload(new WebClipsPayload().GetXmlString())));
        }

        [Fact]
        public void WebClipIcon_AcceptsOnly59x60Png()
        {
            WebClipsPayload clip = new WebClipsPayload();
            MemoryStream png = new MemoryStream();
            new Bitmap(59, 60).Save(png, ImageFormat.Png);
            png.Position = 0;
            clip.Icon = Image.FromStream(png);

            Assert.Equal("data", PayloadXmlTests.ValueOf(PayloadXmlTests.Parse(clip), "Icon").Name);
            Image back = clip.Icon;
            Assert.Equal(new Size(59, 60), back.Size);

            Assert.Throws<FormatException>(() => clip.Icon = new Bitmap(60, 60));
        }
    }
}
