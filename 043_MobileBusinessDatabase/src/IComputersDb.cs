/*
 * Storage contract for device records, which are keyed by computer ID integers. Members look up
 * devices by user name, device ID, mobile identity or phone number. Others return UI data sets
 * filtered by ownership, wipe state or discovery time. Some members merge a source record into a
 * target record by ID. Device IDs map to computer IDs through separate lookups for ordinary and
 * agent-managed devices.
 */
using System;
using Mobile.Public;

namespace Mobile.Business.Database
{
	public interface IComputersDb
	{
		string[] GetUserNames();

		Device GetDevice( int computerId );

		/// <summary>
		/// Returns the server type alongside the device through out parameters.
		/// </summary>
		void GetDevice( int computerId, out Device device, out ServerTypes serverType );

		DeviceUIData[] GetDeviceDatasForUserName( string userName );

		DeviceUIData[] GetDeviceDatasForUserNames( string[] userNames );

		/// <summary>
		/// The date parameter is named as UTC.
		/// </summary>
		DeviceUIData[] GetDevicesDiscoveredSinceDate( DateTime utcDateTime );

		DeviceUIData[] GetOwnedDevices();

		DeviceUIData[] GetDevicesNotOwned();

		DeviceUIData[] GetDevicesAboutToBeWiped();

		DeviceUIData[] GetDevicesThatHaveBeenWiped();

		DeviceUIData[] GetAllDevices();

		DeviceUIData[] GetDevicesForComputerIds( int[] computerIds );

		DeviceUIData[] GetAllManagedDevices();

		void DeleteMobileDevices( int[] computerIdns );

		int[] GetComputerIdnsForUserNames( string[] userNames );

		int GetComputerIdnForDevice( string deviceId );

		int GetComputerIdnForMobileAgentDevice( string deviceId );

		/// <summary>
		/// The bool result reports whether an owner was found; the outs carry the owner and the
		/// domain.
		/// </summary>
		bool GetUserForDevice( string deviceId, out string primaryOwner, out string domain );

		string GetScanType( int computerIdn );

		IMobileDeviceData GetMobileDevice( int computerIdn );

		DeviceUIData[] GetAndroidEASDeviceDatasForUserNames( string[] userNames );

		void MergeMobileDeviceAttributeRecords( int targetId, int SourceId, string[] fields );

		DeviceUIData GetDevicesUIByEASID( string mobileIdentity );

		int GetIdByEASID( string EASID );

		IMobileDeviceData GetMobileDevicesForPhoneNumber( string phoneNumber );

		void MergeDevice( int targetId, Device device );
	}
}
