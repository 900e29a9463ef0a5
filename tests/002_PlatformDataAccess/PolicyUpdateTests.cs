using System.Linq;
using PlatformDataAccess;
using Xunit;

namespace Tests.PlatformDataAccess002
{
    public class PolicyUpdateTests
    {
        static DeviceInfo Device = new DeviceInfo { DeviceId = "d1", Udid = "u1", MdmToken = "t", MdmMagic = "m" };

        [Fact]
        public void Diff_RemovesUnwanted_InstallsMissingAndChanged()
        {
            var store = new FakeDeviceStore();
            store.Installed.Add(FakeDeviceStore.Profile("old", "Athena+LD++++old", false));
            store.Installed.Add(FakeDeviceStore.Profile("wifi", "Athena+LD++++wifi+stale", false));
            store.Wanted["wifi"] = FakeDeviceStore.Profile("wifi", null, false, "w1");
            store.Wanted["mail"] = FakeDeviceStore.Profile("mail", null, false, "m1");
            store.Wanted["empty"] = FakeDeviceStore.Profile("empty", null, false);
            store.InstalledProvisioning.AddRange(new[] { "A", "B" });
            store.WantedProvisioning.AddRange(new[] { "B", "C" });

            DevicePolicyUpdateInfo info = store.GetDevicePolicyUpdates(Device);

            Assert.Equal(new[] { "old" }, info.ProfileRemovals.Select(p => p.ProfileIdentifier));
            Assert.Equal(new[] { "mail", "wifi" }, info.ProfileInstalls.Select(p => p.ProfileIdentifier).OrderBy(s => s));
            Assert.Equal(new[] { "A" }, info.ProvisioningProfileRemovals);
            Assert.Equal(new[] { "C" }, info.ProvisioningProfileInstalls);
            Assert.StartsWith("Athena+LD+++wifi+1+", store.Profiles["wifi"].ProfileUUID);
        }

        [Fact]
        public void ChangedProfile_SignedOnDevice_UnsignedWanted_IsAlsoRemoved()
        {
            var store = new FakeDeviceStore();
            store.Installed.Add(FakeDeviceStore.Profile("wifi", "Athena+LD+S+++wifi+old", true));
            store.Wanted["wifi"] = FakeDeviceStore.Profile("wifi", null, false, "w1");

            DevicePolicyUpdateInfo info = store.GetDevicePolicyUpdates(Device);

            Assert.Equal("Athena+LD+S+++wifi+old", Assert.Single(info.ProfileRemovals).ProfileUUID);
            Assert.Equal("wifi", Assert.Single(info.ProfileInstalls).ProfileIdentifier);
        }

        [Fact]
        public void UnchangedProfile_NeitherRemovedNorInstalled()
        {
            var store = new FakeDeviceStore();
            store.Wanted["wifi"] = FakeDeviceStore.Profile("wifi", null, false, "w1");
            string uuid = store.GetDevicePolicyUpdates(Device).ProfileInstalls.Single().ProfileUUID;
            store.Installed.Add(FakeDeviceStore.Profile("wifi", uuid, false));

            DevicePolicyUpdateInfo info = store.GetDevicePolicyUpdates(Device);

            Assert.Empty(info.ProfileRemovals);
            Assert.Empty(info.ProfileInstalls);
        }

        [Fact]
        public void SignedProfileWithoutCertificates_AfterCertificatesWereCached_GetsNoCertificateProfile()
        {
            var store = new FakeDeviceStore();
            // An earlier device's call left a certificate in the store's cache.
            store.Certificates["cert1"] = new ProfilePayload { PayloadIdentifier = "cert1", PayloadUUID = "cert1" };
            store.Wanted["wifi"] = FakeDeviceStore.Profile("wifi", null, true, "w1");

            DevicePolicyUpdateInfo info = store.GetDevicePolicyUpdates(Device);

            Assert.Equal("wifi", Assert.Single(info.ProfileInstalls).ProfileIdentifier);
        }
    }
}
