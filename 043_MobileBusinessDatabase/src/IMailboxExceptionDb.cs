using Mobile.Public;

namespace Mobile.Business.Database
{
	/// <summary>
	/// Named mailbox exceptions with integer identities and a default entry. Updates go by
	/// identity, while deletes go by name.
	/// </summary>
	public interface IMailboxExceptionDb
	{
		int GetDefaultExceptionIdentity();
		string[] GetExceptionNames();

		int GetIdentityByName( string name );
	
		MailboxException GetMailboxException( int identity );

		int AddMailboxException( string exceptionName, string serverType );

		void DeleteMailboxException( string name );
	
		void UpdateMailboxException( int identity, MailboxException data );

		void DeleteExceptions();
	}
}
