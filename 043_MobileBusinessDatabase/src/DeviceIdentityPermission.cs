/*
 * Allowed or disallowed state kept for a single device identity.
 */
namespace Mobile.Business.Database
{
	public enum DeviceIdentityPermission
	{
		ALLOWED,
		DISALLOWED
	}
}
