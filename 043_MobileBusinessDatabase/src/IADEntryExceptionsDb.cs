/*
 * Links directory entry identities to mailbox exception IDs, one per identity, and deletes those
 * links singly or by exception.
 */
using Mobile.Public;

namespace Mobile.Business.Database
{
	public interface IADEntryExceptionsDb
	{
		int[] GetIdentitiesWithException( ADTypeFilter filter );

		void SetException( int identity, int exceptionID );

		bool FindException( int identity, ref int exceptionID );
	
		void DeleteException( int identity );

		void DeleteAllWithExceptionID( int exceptionID );
	}
}
