using System;
using System.ComponentModel;
using Mobile.Public.Configurations;
using Mobile.Public.Configurations.VPN;
using Xunit;

namespace Tests.MobilePublicPart
{
    public class DeviceConfigTests
    {
        [Fact]
        public void PayloadRoundTripsThroughTypeNameAndXml()
        {
            var config = new PasswordConfig { MinLength = 8, MinQuality = PasswordQuality.AlphaNumberic };
            string typeName, xml;
            bool multiple;
            DeviceConfigInfo.PayloadSource.TargetDevice target;
            DeviceConfig.ToTypeAndXml(config, out typeName, out multiple, out xml, out target);
            Assert.Equal("ConfigType_Password", typeName);
            Assert.False(multiple);

            var copy = Assert.IsType<PasswordConfig>(DeviceConfig.FromTypeAndXml(typeName, xml));
            Assert.Equal(8, copy.MinLength);
            Assert.Equal(PasswordQuality.AlphaNumberic, copy.MinQuality);
        }

        [Fact]
        public void EveryConfigTypeNameReadsBackItsOwnPayload()
        {
            DeviceConfig[] configs = { new PPTPConfig(), new L2TP_IPSecPSKConfig(), new DomainConfig(), new SecurityConfig(), new AccessPointFilterConfig() };
            foreach (DeviceConfig config in configs)
            {
                string typeName, xml;
                bool multiple;
                DeviceConfigInfo.PayloadSource.TargetDevice target;
                DeviceConfig.ToTypeAndXml(config, out typeName, out multiple, out xml, out target);
                Assert.IsType(config.GetType(), DeviceConfig.FromTypeAndXml(typeName, xml));
            }
            Assert.Throws<Exception>(() => DeviceConfig.FromTypeAndXml("ConfigType_Nope", "<x/>"));
            Assert.Throws<InvalidOperationException>(() => DeviceConfig.FromTypeAndXml("ConfigType_Password", "<PasswordConfig>"));
        }

        [Fact]
        public void PropertyGridDescriptorsPassValuesToTheConfig()
        {
            var config = new PasswordConfig();
            PropertyDescriptorCollection props = ((ICustomTypeDescriptor)config).GetProperties();
            PropertyDescriptor minLength = props["MinLength"];
            Assert.IsType<GlobalizedPropertyDescriptor>(minLength);
            minLength.SetValue(config, 6);
            Assert.Equal(6, config.MinLength);
            Assert.Same(props, ((ICustomTypeDescriptor)config).GetProperties(new Attribute[0]));
        }
    }
}
