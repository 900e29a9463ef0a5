using Mobile.Public;

namespace Mobile.Business.Database
{
	/// <summary>
	/// Connection-rule settings: a device type access list plus block type, notification address,
	/// grandfathering and server values, all passed as strings. Each setter reports its outcome as
	/// a bool.
	/// </summary>
	public interface IConnectionRuleDb
	{
		void UpdateDeviceTypeList( ActiveSyncDeviceTypeAccessDataList data );

		ActiveSyncDeviceTypeAccessDataList GetDeviceTypeList();

		string GetBlockType();
		
		bool SetBlockType( string enumBlockType );

		string GetNotificationEmailAddress();

		bool SetNotificationEmailAddress( string emailAddress );

		bool SetGrandfathering( string beGrandfathering );

		string GetGrandfathering();

        string GetMDMServer();

		bool SetMDMServer( string mdmServer );

	}
}
