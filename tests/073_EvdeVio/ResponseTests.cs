using System;
using System.Collections.Generic;
using EvdeVio.Response;
using EvdeVio.Response.CheckIn;
using Xunit;

namespace Tests.MdmProtocol073
{
    public class ResponseTests
    {
        private static string Plist(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
                "<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">\n" +
                "<plist version=\"1.0\"><dict><key>CommandUUID</key><string>c-1</string><key>Status</key><string>Acknowledged</string>" +
                "<key>UDID</key><string>dev-1</string>" + body + "</dict></plist>";
        }

        [Fact]
        public void DeviceInformationPlistParsesIntoQueryResponses()
        {
            DeviceInformationResponse r = new DeviceInformationResponse(Plist(
                "<key>QueryResponses</key><dict><key>SerialNumber</key><string>F2LX9</string>" +
                "<key>DeviceName</key><string>Lab iPad</string><key>IMEI</key><string>01 234</string></dict>"));

            Assert.Equal("dev-1", r.UDID);
            Assert.Equal("F2LX9", r.QueryResponse.SerialNumber);
            Assert.Equal("Lab iPad", r.QueryResponse.DeviceName);
            Assert.Equal("01 234", r.QueryResponse.IMEI);
        }

        [Fact]
        public void ListResponsesParseIntoTypedItems()
        {
            InstalledApplicationListResponse apps = new InstalledApplicationListResponse(Plist(
                "<key>InstalledApplicationList</key><array><dict><key>Name</key><string>Notes</string>" +
                "<key>Identifier</key><string>com.example.notes</string><key>Version</key><string>2.1</string>" +
                "<key>BundleSize</key><integer>3000000000</integer><key>DynamicSize</key><integer>4096</integer></dict></array>"));
            InstalledApplicationListResponse.InstalledApplication app = Assert.Single(apps.InstalledApplications);
            Assert.Equal("Notes", app.Name);
            Assert.Equal("com.example.notes", app.Identifier);
            Assert.Equal("2.1", app.Version);
            Assert.Equal(3000000000L, app.BundleSize);
            Assert.Equal(4096L, app.DynamicSize);

            ProvisioningProfileListResponse profiles = new ProvisioningProfileListResponse(Plist(
                "<key>ProvisioningProfileList</key><array><dict><key>Name</key><string>Team</string>" +
                "<key>UUID</key><string>P-1</string><key>ExpiryDate</key><date>2030-05-06T07:08:09Z</date></dict></array>"));
            ProvisioningProfileListResponse.ProvisioningProfile p = Assert.Single(profiles.ProvisioningProfiles);
            Assert.Equal("Team", p.Name);
            Assert.Equal("P-1", p.UUID);
            Assert.Equal(new DateTime(2030, 5, 6, 7, 8, 9, DateTimeKind.Utc), p.ExpiryDate);
        }

        [Fact]
        public void OnlyTheDictionariesOfProfileRestrictionsAreProfiles()
        {
            RestrictionsResponse r = new RestrictionsResponse(Plist(
                "<key>GlobalRestrictions</key><dict><key>restrictedBool</key><dict/><key>restrictedValue</key><dict/>" +
                "<key>intersection</key><dict/></dict>" +
                "<key>ProfileRestrictions</key><dict><key>com.example.mail</key><dict><key>restrictedBool</key><dict/></dict></dict>"));
            Assert.Equal("com.example.mail", Assert.Single(r.ProfileRestrictions).Identifier);
        }

        [Fact]
        public void ResponseOfAnotherKindIsRejected()
        {
            Response profileList = new Response(Plist("<key>ProfileList</key><array/>"));
            Assert.Equal(Response.ResponseType.ProfileList, profileList.Type);
            Assert.Throws<ResponseTypeMismatch>(() => new DeviceInformationResponse(profileList));
            Assert.Throws<ResponseTypeMismatch>(() => new InstalledApplicationListResponse(profileList.GetXmlString()));
        }

        private const string TokenUpdate =
            "<dict><key>MessageType</key><string>TokenUpdate</string><key>PushMagic</key><string>magic-1</string>" +
            "<key>Token</key><data>\n\tAAEC\n\tAwQ=\n</data><key>UDID</key><string>dev-1</string>" +
            "<key>UnlockToken</key><data>\n\tBQY=\n</data></dict>";

        [Fact]
        public void CheckInMessagesAreTypedByMessageType()
        {
            TokenUpdateResponse token = new TokenUpdateResponse(TokenUpdate);
            Assert.Equal(CheckInResponse.CheckInResponseType.TokenUpdate, token.CheckInType);
            Assert.Equal("AAECAwQ=", token.Token);
            Assert.Equal("BQY=", token.UnlockToken);
            Assert.Equal("magic-1", token.PushMagic);
            Assert.Equal("dev-1", token.UDID);

            Assert.Equal(CheckInResponse.CheckInResponseType.Authenticate,
                new AuthenticateResponse("<dict><key>MessageType</key><string>Authenticate</string><key>UDID</key><string>d</string></dict>").CheckInType);
            Assert.Equal(CheckInResponse.CheckInResponseType.CheckOut,
                new CheckInResponse("<dict><key>MessageType</key><string>CheckOut</string></dict>").CheckInType);
        }

        [Fact]
        public void CheckInOfAnotherKindOrAnswerIsRejected()
        {
            Assert.Throws<ResponseTypeMismatch>(() => new AuthenticateResponse(TokenUpdate));
            Assert.Throws<ResponseTypeMismatch>(() => new TokenUpdateResponse(new Response(Plist("<key>SecurityInfo</key><dict/>"))));
        }
    }
}
