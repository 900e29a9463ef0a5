/*
 * Stores and reads directory entries in the MobilityADEntryData table, keyed by the integer
 * MobilityADEntryData_Idn. Every method opens its own database instance and disposes it before
 * returning, so no connection is shared between calls. Set is the combined path: it calls Find to
 * look the entry up by distinguished name, then either rewrites that row column by column through
 * Overwrite or inserts a new row through Add. Lookups by identity throw when the row is missing,
 * while lookups by name or email address report a miss through their return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyviVia.DataServices;
using System.Data;

using Mobile.Public;

namespace Mobile.Business.Database
{
	public class ADEntryDb : IADEntryDb
	{
		/// <summary>
		/// Each call builds a new instance; the class holds no fields, so instances are
		/// interchangeable.
		/// </summary>
		public static IADEntryDb GetInstance()
		{
			return new ADEntryDb();
		}
		#region IADEntryDb Members

		/// <summary>
		/// Returns the key of every row. A null key reads as 0 because of the GetInt default. The
		/// query has no ORDER BY, so the order is whatever the database returns.
		/// </summary>
		public int[] GetIdentities()
		{
			using (IDatabase database = DBProvider.GetDatabaseInstance())
			{
				DataTable dataTable = database.ExecuteDataTable(
					@"SELECT mg.MobilityADEntryData_Idn FROM MobilityADEntryData mg");

				List<int> identities = new List<int>();

				foreach (DataRow row in dataTable.Rows)
				{
					DataRowHelper rowHelper = new DataRowHelper(row);
					identities.Add(rowHelper.GetInt("MobilityADEntryData_Idn", 0));
				}
				return identities.ToArray();
			}
		}

		/// <summary>
		/// Runs a separate query with no ORDER BY, so nothing ties the order of this array to the
		/// order of GetIdentities.
		/// </summary>
		public string[] GetDistinguishedNames()
		{
			using (IDatabase database = DBProvider.GetDatabaseInstance())
			{
				DataTable dataTable = database.ExecuteDataTable(
					@"SELECT mg.DistinguishedName FROM MobilityADEntryData mg");

				List<String> identities = new List<String>();

				foreach (DataRow row in dataTable.Rows)
				{
					DataRowHelper rowHelper = new DataRowHelper(row);
					identities.Add(rowHelper.GetString("DistinguishedName"));
				}
				return identities.ToArray();
			}
		}

		/// <summary>
		/// Deleting an identity that has no row affects nothing and raises no error.
		/// </summary>
		public void Delete(int identity)
		{
			using (IDatabase database = DBProvider.GetDatabaseInstance())
			{
				database.ExecuteNonQuery(
					@"DELETE FROM MobilityADEntryData WHERE MobilityADEntryData_Idn = ?", identity);
			}
		}

		/// <summary>
		/// Gets DistinguishedName for a particular sync relationship, given identity.
		/// </summary>
		/// <param name="identity"></param>
		/// <returns></returns>
		public string GetDistinguishedName(int identity)
		{
			using (IDatabase database = DBProvider.GetDatabaseInstance())
			{
				DataRow row = database.ExecuteRow(
					@"select mg.DistinguishedName from MobilityADEntryData mg where mg.MobilityADEntryData_Idn = ?",
					identity);

				// An unknown identity throws instead of returning null, so callers must hold an
				// identity that exists.
				if (row == null)
				{
					throw new Exception(String.Format("Identity {0} not found in database.", identity));
				}
				DataRowHelper rowHelper = new DataRowHelper(row);

				return rowHelper.GetString("DistinguishedName");
			}
		}
		/// <summary>
		/// Get the ADEntry for a particular sync relationship, given an identity.
		/// </summary>
		/// <param name="identity"></param>
		/// <returns></returns>
		public ADEntry Get(int identity)
		{
			using (IDatabase database = DBProvider.GetDatabaseInstance())
			{
				// Selects every column, but only the five read below are mapped; the "Type" column
				// becomes EntryType.
				DataRow row = database.ExecuteRow(
					@"select mg.* from MobilityADEntryData mg where mg.MobilityADEntryData_Idn = ?",
					identity);

				if (row == null)
				{
					throw new Exception(String.Format("Identity {0} not found in database.", identity));
				}
				DataRowHelper rowHelper = new DataRowHelper(row);

				ADEntry entry = new ADEntry
				{
					DomainServer = rowHelper.GetString("DomainServer"),
					Name = rowHelper.GetString("Name"),
					DistinguishedName = rowHelper.GetString("DistinguishedName"),
					EntryType = rowHelper.GetString("Type"),
					EmailAddress = rowHelper.GetString("EmailAddress"),
				};

				return entry;
			}
		}

        /// <summary>
        /// On a miss the ref identity is left exactly as the caller passed it and false is
        /// returned. Add allows duplicate distinguished names, and with duplicates the query does
        /// not fix which matching row is read.
        /// </summary>
        public Boolean Find(string distinguishedName, ref int identity)
        {
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                DataRow row = database.ExecuteRow(
                    @"select mg.MobilityADEntryData_Idn from MobilityADEntryData mg where mg.DistinguishedName = ?",
                    distinguishedName);

                if (row == null)
                {
                    return false;
                }
                DataRowHelper rowHelper = new DataRowHelper(row);
                identity = rowHelper.GetInt("MobilityADEntryData_Idn", 0);
                return true;
            }
        }
        /// <summary>
        /// Looks an entry up by email address and returns -1 when no row matches. A matching row
        /// whose key is null would return 0, so only -1 means not found.
        /// </summary>
        public int GetIdentity(string SMTPAddress)
        {
            int identity = -1;
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                DataRow row = database.ExecuteRow(
                    @"select mg.MobilityADEntryData_Idn from MobilityADEntryData mg where mg.EmailAddress = ?",
                    SMTPAddress);

                if (row == null)
                {
                    return identity;
                }
                DataRowHelper rowHelper = new DataRowHelper(row);
                identity = rowHelper.GetInt("MobilityADEntryData_Idn", 0);
                return identity;
            }
        }
		/// <summary>
		/// Add an ADEntry to the database. Note that it is possible to add duplicates
		/// with this method.
		/// </summary>
		/// <param name="entry"></param>
		/// <returns>Returns the identity of inserted row.</returns>
		public int Add(ADEntry entry)
		{
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
		        // Column names and values are paired by position, so both arrays must keep the
		        // same order and length.
		        string[] resourceColumns = 
                {
				"Name",
				"DomainServer",
				"DistinguishedName",
				"Type",
                "EmailAddress"
                };

		        object[] resourceValues = 
                {
                    entry.Name,
				    entry.DomainServer,
				    entry.DistinguishedName,
                    entry.EntryType,
				    entry.EmailAddress
                };

                // ExecuteInsert's return value is the new row's identity, which Add hands back to
                // the caller.
                int identity = database.ExecuteInsert("MobilityADEntryData", resourceColumns, resourceValues);
                return identity;
            }
		}

		/// <summary>
		/// Uses the same positional column and value pairing as Add. Each column is written by its
		/// own UPDATE, so an exception partway leaves the earlier columns already changed. An
		/// identity with no row updates nothing and raises no error.
		/// </summary>
		public void Overwrite(int identity, ADEntry entry)
        {
            string[] ColumnName =
            {
				"Name",
				"DomainServer",
				"DistinguishedName",
				"Type",
                "EmailAddress"
                };

            object[] ColumnValue =
            {
                entry.Name,
				entry.DomainServer,
				entry.DistinguishedName,
                entry.EntryType,
				entry.EmailAddress
                };

            IDatabase database = DBProvider.GetDatabaseInstance();

            try
            {
                for (int idx = 0; idx < ColumnName.Count(); idx++)
                {
                    // Only names from the fixed array above are formatted into the SQL text; the
                    // value and the identity are bound as parameters.
                    String sqlUpdate = String.Format("UPDATE MobilityADEntryData SET {0} = ? WHERE MobilityADEntryData_Idn = ?", ColumnName[idx]);
                    database.ExecuteNonQuery(sqlUpdate, new object[] { ColumnValue[idx], identity });
                }
            }
            finally
            {
                // Disposes in finally, so the instance is released even when an update throws.
                if (database != null)
                {
                    database.Dispose();
                    database = null;
                }
            }
        }

        /// <summary>
        /// Add the entry if it is not already in the database, update it if it is already in the database.
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="identity"></param>
        /// <returns></returns>
		public bool Set(ADEntry entry, out int identity)
		{
			// Returns true when a row was inserted and false when an existing row was overwritten.
			// For example, if an entry with the same distinguished name already has identity 7,
			// Set rewrites row 7, sets identity to 7 and returns false.
			int newEntryIdentity = 0;
			if (this.Find(entry.DistinguishedName, ref newEntryIdentity))
			{
                this.Overwrite(newEntryIdentity, entry);
				identity = newEntryIdentity;
				return false;
			}
			identity = this.Add(entry);
			return true;
		}

		#endregion
	}
}
