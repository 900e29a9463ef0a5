using System;
using Xunit;

namespace Tests.SelmelinCommandWS
{
    /// <summary>042 iOSCommandWS over SOAP on the web host: its SQLite command store.</summary>
    public class iOSCommandWSTests
    {
        const string Path = "/mplocal/iOSCommandWS.asmx", Ns = "Selmelin.CommandWS";

        static string Insert(string udid, string id, string type, string cmd, int priority)
        {
            return MdmWeb.Result(MdmWeb.Call(Path, Ns, "InsertCommand", "<Command><DeviceId>" + udid + "</DeviceId><CommandId>" + id
                + "</CommandId><CommandType>" + type + "</CommandType><CommandSubType>Sub</CommandSubType><Command>" + cmd
                + "</Command><Priority>" + priority + "</Priority></Command>"), "InsertCommand");
        }

        static string Next(string udid)
        {
            return MdmWeb.Result(MdmWeb.Call(Path, Ns, "GetNextCommand", "<UDID>" + udid + "</UDID>"), "GetNextCommand");
        }

        [Fact]
        public void QueuedCommandsComeBackByPriorityAndInventoryOnesArePurged()
        {
            string udid = "u" + Guid.NewGuid().ToString("N");
            Assert.Equal("1", Insert(udid, udid + "-a", "INVENTORY", "inventory-cmd", 5));
            Assert.Equal("1", Insert(udid, udid + "-b", "INVENTORY", "urgent-cmd", 1));
            Assert.Equal("urgent-cmd", Next(udid));

            MdmWeb.Call(Path, Ns, "DeleteQueuedInventoryCommands", "<udidList><string>" + udid + "</string></udidList>");
            Assert.Null(Next(udid));
        }
    }
}
