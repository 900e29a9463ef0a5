using System.Linq;
using PlatformDataAccess;
using Selmelin.MDM.Service;
using Tests.PlatformDataAccess002;
using Tests.SelmelinMDMService;
using Xunit;

namespace Tests.SelmelinMDMService086
{
    [Collection("MDM stores")]
    public class ProfileThreadManagerTests
    {
        [Fact]
        public void PolicyPass_QueuesProfileCommandsForChangedDevicesOnly_AndPushesThem()
        {
            using (var stores = new MdmStores())
            {
                var store = new FakeDeviceStore();
                store.Devices.Add(new DeviceInfo { DeviceId = "d1", Udid = "udid-1", MdmToken = "tok", MdmMagic = "magic" });
                store.Installed.Add(FakeDeviceStore.Profile("old", "Athena+LD+++old+1+0+t", false));
                PlatformDataAccessClass.Instance = store;

                var manager = new ProfileThreadManager();
                manager.Start();
                bool pushed = MdmStores.WaitFor(() => stores.PushBodies().Count > 0);
                manager.Stop();
                manager.Stopped();

                Assert.True(pushed);
                var commands = stores.Commands();
                Assert.Equal("udid-1|POLICY|REMOVEPROFILE|50|QUEUED", commands.First());
                Assert.Contains("udid-1|POSTPOLICYINVENTORY|PROFILELIST|60|QUEUED", commands);
                Assert.Contains("<Token>tok</Token>", stores.PushBodies().Single());
            }
        }
    }
}
