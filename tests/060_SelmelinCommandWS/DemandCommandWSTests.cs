using System.Messaging;
using Selmelin.CommandClassLibrary;
using Tests.SelmelinCommandWS;
using Xunit;

namespace Tests.DemandCommandWS
{
    /// <summary>060 DemandCommandWS over SOAP on the web host: on-demand commands queued on MSMQ.</summary>
    [Collection("DemandCommandQueue")]
    public class DemandCommandWSTests
    {
        const string Path = "/mplocal/DemandCommandWS.asmx", Ns = "http://tempuri.org/", Queue = @".\Private$\DemandCommand";

        [Fact]
        public void LockQueuesARealTimeLockCommand()
        {
            MdmWeb.EnsureHost(Path);
            MdmWeb.Drain(Queue);
            Assert.Equal("0", MdmWeb.Result(MdmWeb.Call(Path, Ns, "Lock", "<UDID>u-lock</UDID><Token>dG9r</Token><Magic>m1</Magic>"), "Lock"));

            using (Message m = MdmWeb.Receive(Queue, typeof(DemandCommand), typeof(DemandCommand_2)))
            {
                var cmd = Assert.IsType<DemandCommand>(m.Body);
                Assert.Equal(new[] { "u-lock", "dG9r", "m1", "RealTime", "Lock" }, new[] { cmd.UDID, cmd.Token, cmd.Magic, cmd.CommandType, cmd.CommandSubType });
            }
        }

        [Fact]
        public void CommandExSplitsArgumentsOnSpacesKeepingQuotedOnesWhole()
        {
            MdmWeb.EnsureHost(Path);
            MdmWeb.Drain(Queue);
            Assert.Equal("0", MdmWeb.Result(MdmWeb.Call(Path, Ns, "CommandEx",
                "<platformtype>5</platformtype><deviceid>d-1</deviceid><commandid>2</commandid><args>a  \"b c\" d</args>"), "CommandEx"));

            using (Message m = MdmWeb.Receive(Queue, typeof(DemandCommand_2)))
            {
                var cmd = Assert.IsType<DemandCommand_2>(m.Body);
                Assert.Equal(5, cmd.PlatformType);
                Assert.Equal(2, cmd.CommandId);
                Assert.Equal(new[] { "a", "b c", "d" }, cmd.Args);
            }
        }
    }
}
