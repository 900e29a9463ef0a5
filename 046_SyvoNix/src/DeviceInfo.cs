/*
 * Plain holder for one O_MobileIdentity row returned by the web methods; strings stay null and
 * PlatformType zero until filled.
 */
using System;

namespace SyvoNix
{
    public class DeviceInfo
    {
        public String DeviceId { get; set; }
        public String Udid { get; set; }
        public String Token { get; set; }
        public String Magic { get; set; }
        public int PlatformType { get; set; }
        public String UserId { get; set; }
        public String ComputerId { get; set; }

        public DeviceInfo()
        { }
    }
}
