/*
 * Carries one device's identity and tokens and, in the derived result type, what a policy update
 * must install or remove, plus whether any wanted profile needs signing or encryption.
 */
using System.Collections.Generic;

namespace PlatformDataAccess
{
    public class DeviceInfo
    {
        public string DeviceId { get; set; }

        public string Udid { get; set; }

        public int DeviceType { get; set; }

        public string AuthToken { get; set; }

        public string AgentToken { get; set; }

        public string MdmToken { get; set; }

        public string MdmMagic { get; set; }

        public string UnlockToken { get; set; }

        public string ManagementServer { get; set; }

        public string UserId { get; set; }

        public string XId { get; set; }
    }

    public class DevicePolicyUpdateInfo : DeviceInfo
    {
        public bool Sign { get; set; }
        public bool Encrypt { get; set; }

        public List<ProfileInfo> ProfileInstalls { get; set; }
        public List<ProfileInfo> ProfileRemovals { get; set; }

        /// <summary>
        /// Provisioning profiles travel as UUID strings, while configuration profiles travel as
        /// full ProfileInfo objects.
        /// </summary>
        public List<string> ProvisioningProfileInstalls { get; set; }
        public List<string> ProvisioningProfileRemovals { get; set; }
    }
}
