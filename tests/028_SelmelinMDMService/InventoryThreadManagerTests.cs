using System.Linq;
using PlatformDataAccess;
using Selmelin.MDM.Service;
using Xunit;

namespace Tests.SelmelinMDMService
{
    [Collection("MDM stores")]
    public class InventoryThreadManagerTests
    {
        [Fact]
        public void Poll_QueuesSevenInventoryCommandsPerEnrolledIosDevice_AndPushesThem()
        {
            using (var stores = new MdmStores())
            {
                PlatformDataAccessClass.Instance = new MimeRix();
                stores.AddDevice("dev1", "udid-1", 4, 1);
                stores.AddDevice("dev2", "udid-2", 4, 0);   // not managed: left out
                stores.AddDevice("dev3", "udid-3", 5, 1);   // Android: left out

                var manager = new InventoryThreadManager();
                manager.Start();
                bool pushed = MdmStores.WaitFor(() => stores.PushBodies().Count > 0);
                manager.Stop();
                manager.Stopped();

                Assert.True(pushed);
                var commands = stores.Commands();
                Assert.Equal(new[] { "PROFILELIST|41", "PROVISIONINGPROFILELIST|42", "CERTIFICATELIST|43", "DEVICEINFORMATION|44", "INSTALLEDAPPLICATIONLIST|45", "RESTRICTIONS|46", "SECURITYINFO|47" },
                    commands.Select(c => c.Split('|')).Select(c => c[2] + "|" + c[3]));
                Assert.All(commands, c => Assert.StartsWith("udid-1|INVENTORY|", c));
                Assert.All(commands, c => Assert.EndsWith("|QUEUED", c));
                string push = stores.PushBodies().Single();
                Assert.Contains("<PushDevices", push);
                Assert.Contains("<Udid>udid-1</Udid>", push);
                Assert.Contains("<Token>tok-dev1</Token>", push);
                Assert.DoesNotContain("udid-2", push);
            }
        }
    }
}
