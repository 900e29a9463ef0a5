using Mobile.Public;

namespace Mobile.Business.Database
{
	/// <summary>
	/// Device permission rule lists, each tied to one mailbox exception identity.
	/// </summary>
	public interface IMailboxRuleListDb
	{
		ActiveSyncDevicePermissionData GetMailboxRuleList( int exceptionIdn );
	
		void UpdateMailboxRuleList( int exceptionIdn, ActiveSyncDevicePermissionData data );
	
		void ClearMailboxRuleList( int exceptionIdn );
	}
}
