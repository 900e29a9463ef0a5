namespace Mobile.Business.Database
{
	/// <summary>
	/// Per-device allow or disallow permissions, scoped by a directory entry ID. Lists device IDs
	/// holding a given permission.
	/// </summary>
	public interface IDeviceIdentityConnectionRuleDb
	{
		DeviceIdentityPermission GetDeviceIdentityPermission(string deviceID, int ADEntyID);

		void SetDeviceIdentityPermission( string deviceID, DeviceIdentityPermission permission, int ADEntyID);

		string[] GetDeviceIdentityPermissions( DeviceIdentityPermission permission, int ADEntyID);

		void DeleteAllPermissions();
		
		void DeleteDeviceIdentityPermissions(string deviceID, int ADEntyID);
	}
}
