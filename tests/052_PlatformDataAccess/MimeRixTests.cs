using System.Linq;
using PlatformDataAccess;
using Tests.SelmelinMDMService;
using Xunit;

namespace Tests.AthenaPlatformData052
{
    [Collection("MDM stores")]
    public class MimeRixTests
    {
        [Fact]
        public void GetDevices_ListsManagedDevicesOfThePlatform_SetDeviceUnmanaged_DropsOne()
        {
            using (var stores = new MdmStores())
            {
                stores.AddDevice("dev1", "udid-1", 4, 1);
                stores.AddDevice("dev2", "udid-2", 4, 1);
                stores.AddDevice("dev3", "udid-3", 4, 0);
                stores.AddDevice("dev4", "udid-4", 5, 1);
                var store = new MimeRix();

                var devices = store.GetDevices("", 4, 0, int.MaxValue);
                Assert.Equal(new[] { "udid-1", "udid-2" }, devices.Select(d => d.Udid).OrderBy(u => u));
                Assert.Equal("tok-dev1", devices.Single(d => d.DeviceId == "dev1").MdmToken);

                Assert.Equal(1, store.SetDeviceUnmanaged("dev2"));
                Assert.Equal(new[] { "udid-1" }, store.GetDevices("", 4, 0, int.MaxValue).Select(d => d.Udid));
                Assert.Equal("dev4", store.GetDeviceByUdId("udid-4").DeviceId);
                Assert.Null(store.GetDeviceByDeviceId("nope"));
            }
        }

        [Fact]
        public void GetDevices_ReturnsOnlyTheAskedPage()
        {
            using (var stores = new MdmStores())
            {
                foreach (int i in new[] { 1, 2, 3 })
                    stores.AddDevice("dev" + i, "udid-" + i, 4, 1);
                var store = new MimeRix();
                var all = store.GetDevices("", 4, 0, int.MaxValue).Select(d => d.Udid).ToList();
                Assert.Equal(3, all.Count);
                Assert.Equal(all.Skip(1).Take(1), store.GetDevices("", 4, 1, 1).Select(d => d.Udid));
            }
        }
    }
}
