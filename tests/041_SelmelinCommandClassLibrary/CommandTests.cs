using System;
using System.Messaging;
using Selmelin.CommandClassLibrary;
using Xunit;

namespace Tests.CommandClassLibraryPart
{
    /// <summary>The commands travel as MSMQ message bodies written and read by XmlMessageFormatter (060 sends, 087 reads).</summary>
    public class CommandTests
    {
        static object Travel(object command, Type readerType)
        {
            Message sent = new Message();
            new XmlMessageFormatter().Write(sent, command);
            sent.BodyStream.Position = 0;
            return new XmlMessageFormatter(new[] { readerType }).Read(new Message { BodyStream = sent.BodyStream });
        }

        [Fact]
        public void PushCommandKeepsEveryField()
        {
            C2dmCommand got = (C2dmCommand)Travel(new C2dmCommand("dev1", "reg1", "wipe", "args", null), typeof(C2dmCommand));
            Assert.Equal(new[] { "dev1", "reg1", "wipe", "args", null },
                new[] { got.DeviceId, got.DeviceRegistrationId, got.CollapseKey, got.Payload, got.AuthToken });
        }

        [Fact]
        public void FiveArgumentDemandCommandHasEmptyUnlockToken()
        {
            DemandCommand got = (DemandCommand)Travel(new DemandCommand("udid1", "tok", "magic", "RealTime", "Lock"), typeof(DemandCommand));
            Assert.Equal(new[] { "udid1", "tok", "magic", "", "RealTime", "Lock" },
                new[] { got.UDID, got.Token, got.Magic, got.UnlockToken, got.CommandType, got.CommandSubType });
        }
    }
}
