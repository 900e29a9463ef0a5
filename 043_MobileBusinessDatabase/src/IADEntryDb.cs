/*
 * Storage contract for directory entries, keyed by integer identity. Set reports through its bool
 * result and its out identity, while Find fills the ref identity when it locates a distinguished
 * name.
 */
using Mobile.Public;

namespace Mobile.Business.Database
{
	public interface IADEntryDb
	{
		int[] GetIdentities();

		int GetIdentity( string SMTPAddress );

		string[] GetDistinguishedNames();

		int Add( ADEntry entry );

		void Overwrite( int identity, ADEntry entry );

		bool Set( ADEntry entry, out int identity );

		void Delete( int identity );

		bool Find( string distinguishedName, ref int identity );
	
		string GetDistinguishedName( int identity );

		ADEntry Get( int identity );
	}
}
