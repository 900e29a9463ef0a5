/*
 * Keeps at most one PIN per user in MobilePins through DB.db, keyed by the lower-cased user name.
 * Storing replaces any earlier PIN, reading trims the stored values and throws for an unknown
 * user, and expiry deletes rows by creation date.
 */
using CyviVia.ManagementSuite.Data;
using Mobile.Public;
using Mobile.Public.AndroidOem;
using System.Data;
using System;

namespace Mobile.Business.Database
{
	public class MobilePinUserInfo
	{
		public string Pin;
		public string DistinguishedName;
	}

	public class MobilePinDb : IMobilePinDb
	{
		private MobilePinDb()
		{ }
		
		public static IMobilePinDb Create()
		{
			return new MobilePinDb();
		}

		public void StorePin( Pin pin )
		{
			// Lower-casing here and in GetDataForUser makes lookups case-insensitive, and deleting
			// before inserting leaves one row per user.
			string lower = pin.User.ToLower();
			DB.db.ExecuteNonQueryP("DELETE FROM MobilePins WHERE UserName = ?", lower);
			DB.db.ExecuteNonQueryP("INSERT INTO MobilePins (PIN, CreationDate, UserName, LDAPName) VALUES (?,?,?,?)", pin.PIN, pin.CreationDate, lower, pin.LDAPName);
		}

		public MobilePinUserInfo GetDataForUser(string user)
		{
			DataRow dataRow = DB.db.ExecuteRowP("SELECT PIN, LDAPName FROM MobilePins WHERE UserName = ?", user.ToLower());
			if (dataRow == null)
			{
				throw new ArgumentException(string.Format("No user named '{0}'", user));
			}
			return new MobilePinUserInfo
			{
				Pin = Convert.ToString(dataRow["PIN"]).Trim(),
				DistinguishedName = Convert.ToString(dataRow["LDAPName"]).Trim()
			};
		}

		public void DeletePinsOlderThanDate( DateTime utcDeletePinsOlderThanThisDate )
		{
			// Strictly less than, so a PIN created at exactly the cutoff is kept.
			DB.db.ExecuteNonQueryP( "DELETE FROM MobilePins WHERE CreationDate < ?", utcDeletePinsOlderThanThisDate );
		}
	}
}
