/*
 * One device's public fields, which PushDevice formats into a queue message.
 */
using System.Web;

namespace Selmelin.APNSWS
{
	public class DeviceInfo
	{
        public string Udid;
		public string Token;
		public string Magic;
	}
}
