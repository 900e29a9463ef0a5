using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Mobile.Business;
using Mobile.Business.Database;
using Tests.MobileWcfServicePart;
using Xunit;

namespace Tests.MobileDiscoveryPart
{
    /// <summary>Mobile.Discovery.exe under mono against the mobile web service on the web host.</summary>
    [Collection("Mobility database")]
    public class DiscoveryTests
    {
        const string GetDevices = "Mobile.GetDevices.Exchange2010";

        static string[] Queued()
        {
            return CommandsDb.GetInstance().GetCommandsOfTypes(new[] { GetDevices }).Select(c => c.GUID).ToArray();
        }

        static void Discover()
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mobile.Discovery.exe") + "\"") { UseShellExecute = false };
            using (Process p = Process.Start(start))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        [Fact]
        public void Discovery_queues_a_device_query_for_each_configured_mail_server()
        {
            MobilityHost.EnsureRunning();
            DeleteCredentials();
            string[] before = Queued();
            Discover();
            Assert.Equal(before, Queued());

            Exchange2010Credentials.StoreExchangeCredentials("localhost:18446", @"SUITE\exadmin", "Exchange2010!");
            try
            {
                Discover();
                string added = Assert.Single(Queued().Except(before));
                CommandsDb.GetInstance().DeleteCommands(new[] { added });
            }
            finally { DeleteCredentials(); }
        }

        static void DeleteCredentials()
        {
            foreach (string key in new[] { "Ex2010_ServerName", "Ex2010_UserName", "Ex2010_UserDomain", "Ex2010_Password", "Ex2007_RunAsUserName" })
                CommandsDb.GetInstance().DeleteSupportingData(key);
            BESCredentials.DeleteAllBESCredentials();
        }
    }
}
