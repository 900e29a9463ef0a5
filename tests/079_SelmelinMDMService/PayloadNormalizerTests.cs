using Selmelin.MDM.Service;
using Xunit;
using Editor = MasterEditor.Web;

namespace Tests.SelmelinMDMService079
{
    public class PayloadNormalizerTests
    {
        static Editor.WifiPayload Wifi(Editor.WifiPayload.Encryption encryption)
        {
            var p = new Editor.WifiPayload();
            p.PayloadUUID = "uuid-1"; p.PayloadIdentifier = "com.example.wifi"; p.PayloadDisplayName = "Office";
            p.PayloadDescription = "d"; p.PayloadOrganization = "o"; p.SSID = "office";
            p.EncryptionType = encryption; p.Password = "s3cret"; p.HiddenNetwork = true; p.PayloadCertificateUUID = "";
            return p;
        }

        [Fact]
        public void Wifi_PersonalChoicesMapToTheirFamily_NoneDropsThePassword()
        {
            SolraNor.WiFiPayload wpa = OSIiOsPayloadNormalizer.ConvertWifi(Wifi(Editor.WifiPayload.Encryption.WPA_WPA2));
            Assert.Equal(SolraNor.WiFiPayload.Encryption.WPA, wpa.EncryptionType);
            Assert.Equal("s3cret", wpa.Password);
            Assert.Equal("office", wpa.SSID);

            Assert.Equal(SolraNor.WiFiPayload.Encryption.Any, OSIiOsPayloadNormalizer.ConvertWifi(Wifi(Editor.WifiPayload.Encryption.Any_Personal)).EncryptionType);

            SolraNor.WiFiPayload none = OSIiOsPayloadNormalizer.ConvertWifi(Wifi(Editor.WifiPayload.Encryption.None));
            Assert.Equal(SolraNor.WiFiPayload.Encryption.None, none.EncryptionType);
            Assert.Throws<SolraNor.KeyNotValidInCurrentState>(() => none.Password);
        }

        [Fact]
        public void Advanced_AccessPointSettingsReachThePayloadContent()
        {
            var p = new Editor.AdvancedPayload();
            p.PayloadUUID = "uuid-2"; p.PayloadIdentifier = "com.example.apn"; p.PayloadDisplayName = "Carrier";
            p.PayloadDescription = "d"; p.PayloadOrganization = "o"; p.AccessPointName = "internet.example";
            p.AccessPointUserName = "user"; p.AccessPointPassword = "pw"; p.ProxyServerURL = "proxy.example"; p.ProxyServerPort = 8080;

            var apns = OSIiOsPayloadNormalizer.ConvertAdvanced(p).GetPayloadContent().GetAPNSettingsPayload().GetAPNSettings();
            Assert.Single(apns);
            Assert.Equal("internet.example", apns[0].AccessPointName);
            Assert.Equal("user", apns[0].AccessPointUserName);
            Assert.Equal((ushort)8080, apns[0].ProxyServerPort);
        }
    }
}
