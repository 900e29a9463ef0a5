/*
 * Maintains the IP address ranges attached to a preferred server through the shared DB.db
 * database; the connection string given to the constructor is not used. Set inserts or updates a
 * range keyed on server id and start address, Delete and DeleteAll remove one range or all of
 * them, and GetIPAddressesForServer with ExtractDataFromRow reads them back.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Data;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class PreferredServerIPLimitTable
	{
      
		public PreferredServerIPLimitTable( string connectionString )
		{
		}

		public void Set(int preferredServerId, string startIPAddress, string endIPAddress)
		{
			string findSql = SqlLibrary.Get(  DB.db, Sql.FindPreferredServerIPLimitByIPAddress );
			object [] parameters = {preferredServerId.ToString(), startIPAddress};
      
			// A result of zero sends Set to the insert branch; any other value is used as the id
			// of the existing range row.
			int preferredServerIPRangeId = DB.db.ExecuteScalarP(findSql, 0, parameters);

			if(preferredServerIPRangeId==0)
			{
				// Inserts
				string insertSql = SqlLibrary.Get(DB.db, Sql.InsertPreferredServerIPLimit);
				object [] InsertParameters = {preferredServerId.ToString(), startIPAddress, endIPAddress};
				DB.db.ExecuteNonQueryP(insertSql, InsertParameters);
			}
			else
			{
				// Updates
				string updateSql = SqlLibrary.Get(DB.db, Sql.UpdatePreferredServerIPLimit );
				// Only the end address is rewritten, since the row was already matched on server
				// id and start address.
				object [] operationLimitParameters = {endIPAddress, preferredServerIPRangeId.ToString()};
				DB.db.ExecuteNonQueryP( updateSql, operationLimitParameters );
			}
		}

		public void Delete(int preferredServerId, string startIPAddress)
		{
			object [] parameters = {preferredServerId.ToString(), startIPAddress};
			DB.db.ExecuteNonQueryP(SqlLibrary.Get(DB.db, Sql.DeletePreferredServerIPLimit), parameters);
		}

		public void DeleteAll(int preferredServerId)
		{
			DB.db.ExecuteNonQueryP(SqlLibrary.Get(DB.db, Sql.DeleteAllPreferredServerIPLimit), preferredServerId.ToString());
		}

		/// <summary>
		/// Gets the IP Addresses for a single server
		/// </summary>
		/// <param name="preferredServerId"></param>
		/// <returns></returns>
		public DataTable GetIPAddressesForServer(int preferredServerId)
		{
			return DB.db.ExecuteDataTableP(SqlLibrary.Get(DB.db, Sql.SelectAllPreferredServerIPLimit),preferredServerId.ToString()) ;

		}

		public static void ExtractDataFromRow( DataRow row, out string startIpAddress, out string endIpAddress )
		{
			// Convert.ToString turns database nulls into empty strings, so callers always get a
			// string for both addresses.
			startIpAddress = Convert.ToString( row[ "StartingIPAddress" ] );
			endIpAddress = Convert.ToString( row[ "EndingIPAddress" ] );
		}
	
	}
}
