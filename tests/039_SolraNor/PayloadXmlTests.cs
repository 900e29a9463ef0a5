using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using SolraNor;
using Xunit;

namespace Tests.SolraNorPayloads
{
    public class PayloadXmlTests
    {
        internal static XmlNode ValueOf(XmlNode dict, string key)
        {
            return dict.SelectSingleNode("key[.='" + key + "']/following-sibling::*[1]");
        }

        internal static XmlElement Parse(Payload payload)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(payload.GetXmlString());
            return doc.DocumentElement;
        }

        [Fact]
        public void GeneralPayload_GetXmlString_HoldsHeaderAndAddedPayloads()
        {
            GeneralPayload profile = new GeneralPayload();
            profile.PayloadIdentifier = "com.example.profile";
            profile.PayloadDisplayName = "Profile";
            WebClipsPayload clip = new WebClipsPayload();
            clip.Label = "Intranet";
            clip.URL = "https://intranet.example";
            clip.FullScreen = true;
            profile.AddPayload(clip);
            profile.AddPayload(new RestrictionPayload());

            XmlElement root = Parse(profile);
            Assert.Equal("dict", root.Name);
            Assert.Equal("Configuration", ValueOf(root, "PayloadType").InnerText);
            Assert.Equal("com.example.profile", ValueOf(root, "PayloadIdentifier").InnerText);
            Assert.Equal("integer", ValueOf(root, "PayloadVersion").Name);
            XmlNode content = ValueOf(root, "PayloadContent");
            Assert.Equal("array", content.Name);
            Assert.Equal(2, content.SelectNodes("dict").Count);
            XmlNode first = content.SelectSingleNode("dict");
            Assert.Equal(WebClipsPayload.PAYLOAD_TYPE, ValueOf(first, "PayloadType").InnerText);
            Assert.Equal("https://intranet.example", ValueOf(first, "URL").InnerText);
            Assert.Equal("true", ValueOf(first, "FullScreen").Name);
        }

        [Fact]
        public void TypedPayload_ReadsParsedXml_AndRejectsOtherType()
        {
            WebClipsPayload clip = new WebClipsPayload();
            clip.Label = "Docs";
            clip.IsRemovable = false;

            WebClipsPayload read = new WebClipsPayload(new BasicPayload(clip.GetXmlString()));
            Assert.Equal("Docs", read.Label);
            Assert.False(read.IsRemovable);
            Assert.Equal(clip.PayloadUUID, read.PayloadUUID);

            Assert.Throws<PayloadTypeMismatch>(() => new WebClipsPayload(new BasicPayload(new RestrictionPayload().GetXmlString())));
        }

        [Fact]
        public void Payload_SurvivesBinarySerialization()
        {
            WebClipsPayload clip = new WebClipsPayload();
            clip.Label = "Mail";
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, clip);
            stream.Position = 0;

            WebClipsPayload copy = (WebClipsPayload)formatter.Deserialize(stream);
            Assert.Equal("Mail", copy.Label);
            Assert.Equal(clip.GetXmlString(), copy.GetXmlString());
        }

        [Fact]
        public void Getter_OfUnsetKey_ThrowsKeyNotPresent()
        {
            Assert.Throws<KeyNotPresent>(() => new WebClipsPayload().FullScreen);
        }

        [Fact]
        public void BoolSetter_ReplacesElement()
        {
            WebClipsPayload clip = new WebClipsPayload();
            clip.Precomposed = true;
            clip.Precomposed = false;

            XmlElement root = Parse(clip);
            Assert.Equal(1, root.SelectNodes("key[.='Precomposed']").Count);
            Assert.Equal("false", ValueOf(root, "Precomposed").Name);
            Assert.False(clip.Precomposed);
        }

        [Fact]
        public void RatingApps_StoredAsRegionOffset_AndCheckedAgainstRegion()
        {
            RestrictionPayload restrictions = new RestrictionPayload();
            restrictions.RatingRegion = Region.US;
            restrictions.RatingApps = AppRestrictionRating.US_12;

            Assert.Equal("300", ValueOf(Parse(restrictions), "ratingApps").InnerText);
            Assert.Equal("us", ValueOf(Parse(restrictions), "ratingRegion").InnerText);
            Assert.Equal(AppRestrictionRating.US_12, restrictions.RatingApps);
            Assert.Throws<RegionMismatch>(() => restrictions.RatingApps = AppRestrictionRating.AU_12);

            restrictions.RatingRegion = Region.US;
            Assert.Equal(AppRestrictionRating.AllowAll, restrictions.RatingApps);
        }

        [Fact]
        public void RatingRegionNone_ReadsBackAsNone()
        {
            RestrictionPayload restrictions = new RestrictionPayload();
            restrictions.RatingRegion = Region.None;

            Assert.Equal(Region.None, restrictions.RatingRegion);
        }

        [Fact]
        public void PasscodeGracePeriod_StoredAsMinutes_NoneLeavesKeyOut()
        {
            PasscodePayload passcode = new PasscodePayload();
            passcode.MaxGracePeriod = PasscodePayload.MaxGracePeriodTimes.OneHour;
            Assert.Equal("60", ValueOf(Parse(passcode), "maxGracePeriod").InnerText);
            Assert.Equal(PasscodePayload.MaxGracePeriodTimes.OneHour, passcode.MaxGracePeriod);

            passcode.MaxGracePeriod = PasscodePayload.MaxGracePeriodTimes.None;
            Assert.False(passcode.KeyPresent("maxGracePeriod"));
            Assert.Equal(PasscodePayload.MaxGracePeriodTimes.None, passcode.MaxGracePeriod);
        }
    }
}
