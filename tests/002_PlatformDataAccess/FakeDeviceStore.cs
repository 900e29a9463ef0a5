using System.Collections.Generic;
using PlatformDataAccess;

namespace Tests.PlatformDataAccess002
{
    /// <summary>
    /// A device store held in lists: what a device has installed and what its configuration wants.
    /// </summary>
    public class FakeDeviceStore : PlatformDataAccessClass
    {
        public List<DeviceInfo> Devices = new List<DeviceInfo>();
        public List<ProfileInfo> Installed = new List<ProfileInfo>();
        public List<string> InstalledProvisioning = new List<string>();
        public Dictionary<string, ProfileInfo> Wanted = new Dictionary<string, ProfileInfo>();
        public List<string> WantedProvisioning = new List<string>();

        public override int GetDeviceCount(string siteServerId, int devicetype) { return Devices.Count; }
        public override List<DeviceInfo> GetDevices(string siteServerId, int devicetype, int start, int count) { return Devices; }
        public override DeviceInfo GetDeviceByDeviceId(string deviceId) { return Devices.Find(d => d.DeviceId == deviceId); }
        public override DeviceInfo GetDeviceByUdId(string udId) { return Devices.Find(d => d.Udid == udId); }
        public override DeviceInfo GetDeviceByXId(string xId) { return null; }
        public override List<ProfileInfo> GetInventoryProfileList(DeviceInfo dInfo) { return new List<ProfileInfo>(Installed); }
        public override List<string> GetInventoryProvisionProfiles(DeviceInfo dInfo) { return new List<string>(InstalledProvisioning); }
        public override List<string> GetConfigurationProfileList(DeviceInfo dInfo) { return new List<string>(Wanted.Keys); }
        public override ProfileInfo GetConfigurationProfile(string id) { return Wanted[id]; }
        public override List<string> GetConfigurationProvisioningProfileList(DeviceInfo dInfo) { return new List<string>(WantedProvisioning); }
        public override ProfilePayload GetConfigurationProvisioningProfile(string uuid) { return null; }
        public override ProfilePayload GetGeneralPayload(string uuid) { return null; }
        public override int SetDeviceUnmanaged(string deviceid) { return 0; }
        public override bool FeedbackDeviceUnmanaged(string token) { return false; }

        public static ProfileInfo Profile(string id, string uuid, bool signed, params string[] payloadIds)
        {
            var p = new ProfileInfo { ProfileIdentifier = id, ProfileUUID = uuid, Signed = signed };
            foreach (string pid in payloadIds)
                p.Payloads.Add(new ProfilePayload { PayloadIdentifier = pid, PayloadBlob = pid });
            return p;
        }
    }
}
