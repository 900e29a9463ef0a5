using System;
using Mobile.Public.AndroidOem;

namespace Mobile.Business.Database
{
	/// <summary>
	/// Stores PINs and reads them by user. Deletion goes by a UTC cutoff date.
	/// </summary>
	public interface IMobilePinDb
	{
		void StorePin( Pin pin );

		MobilePinUserInfo GetDataForUser( string user );

		void DeletePinsOlderThanDate( DateTime utcDate );
	}
}
