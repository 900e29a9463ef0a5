/*
 * The account the core's services run as, as CoreRequest asks for it (WindowsIdentity.GetCurrent().User).
 * Mono gives no process SID (its WindowsIdentity.User is not implemented): here the account's SID is the
 * form Samba gives a Unix account, S-1-22-1-<uid>, so a console user stored under that SID is this account.
 */
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace core.secure
{
	internal class WindowsIdentity
	{
		[DllImport("libc")]
		private static extern uint getuid();

		public SecurityIdentifier User { get; private set; }

		public static WindowsIdentity GetCurrent()
		{
			return new WindowsIdentity { User = new SecurityIdentifier("S-1-22-1-" + getuid()) };
		}
	}
}
