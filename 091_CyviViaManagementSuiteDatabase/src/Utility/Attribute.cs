/*
 * Deletes meta-model attribute rows from METAATTRIBUTES that no row in METAOBJATTRRELATIONS refers
 * to. The Database property must be set before either public method is called. CleanAttribute
 * counts the relations of one id and deletes it only when that count is zero.
 * RemoveOrphanedAttributes selects every unreferenced id in one query and then deletes them one
 * statement at a time.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace CyviVia.ManagementSuite.Database.Utility
{
	/// <summary>
	/// This class handles removing or altering attributes in the meta model for various
	/// reasons.
	/// </summary>
	public class Attribute
	{
		#region Member variables
		private CyviViaDatabase	_database;
		#endregion
		
		public Attribute()
		{
		}
		
		public CyviViaDatabase Database
		{
			set
			{
				_database	= value;
			}
		}
		
		/// <summary>
		/// An attribute is only removed if it is no longer referenced in the Meta.  Most attributes
		/// can get removed in automated fashion.  
		/// </summary>
		/// <param name="metaAttributesID"></param>
		public void CleanAttribute(int metaAttributesID)
		{
			if (_database == null)
			{
                throw new Exception("Call the Database property first.");
			}

			if (CanRemove(metaAttributesID))
			{
				RemoveAttribute(metaAttributesID);
			}
		}

		/// <summary>
		/// Can call this method to clean up abnormally large sized databases.
		/// </summary>
		public void RemoveOrphanedAttributes()
		{
			DataSet retSet = GetOrphanedAttributes();
			// One DELETE per orphaned id; an empty result deletes nothing.
			for (int i = 0; i < retSet.Tables[0].Rows.Count; i++)
			{
				// The query returns a single column, so item 0 is the attribute id.
				int metaAttributesID = Convert.ToInt32(retSet.Tables[0].Rows[i].ItemArray[0]);

				string sql = string.Format(
					"DELETE FROM METAATTRIBUTES " +
					"WHERE METAATTRIBUTES_IDN = ?");

				_database.ExecuteNonQueryP(sql, new object[] {metaAttributesID} );
			}
		}


		private bool CanRemove(int metaAttributesID)
		{
			bool retVal = false;
			
			string	sql =	string.Format(
				"SELECT COUNT(METAOBJATTRRELATIONS_IDN) FROM METAOBJATTRRELATIONS " +
				"WHERE METAATTRIBUTES_IDN = ?");

			int count = Convert.ToInt32(_database.ExecuteScalarP(sql, new object[] {metaAttributesID} ));
			
			// Zero relations means nothing in the meta model still uses the attribute, so deleting
			// it is allowed.
			if (count == 0)
			{
				retVal = true;
			}
			
			return retVal;
		}
		
		private void RemoveAttribute(int metaAttributesID)
		{
			// remove the attribute
			string	sql =	string.Format(
				"DELETE FROM METAATTRIBUTES " +
				"WHERE METAATTRIBUTES_IDN = ?");

			_database.ExecuteNonQueryP(sql, new object[] {metaAttributesID} );
		}
		
		private DataSet GetOrphanedAttributes()
		{
			// Under SQL NOT IN rules, a NULL METAATTRIBUTES_IDN in the subquery makes the test
			// unknown for every row, and the result is then empty.
			string sql = "SELECT METAATTRIBUTES_IDN FROM METAATTRIBUTES " +
                "WHERE METAATTRIBUTES_IDN NOT IN " +
                "(SELECT DISTINCT METAATTRIBUTES_IDN FROM METAOBJATTRRELATIONS)";

			return _database.ExecuteDataSet(sql);
		}
	}
}
