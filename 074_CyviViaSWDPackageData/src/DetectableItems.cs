/*
 * Stores and reads the detection items for one package in PACKAGE_DETECTION. Each item is a
 * Hashtable of names and values; Set clears the package's rows and writes every entry of item i as
 * a row with ITEM_ORDER i, and GetHashTables rebuilds the items by grouping rows that share an
 * ITEM_ORDER.
 */
#region

using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Database;

#endregion

namespace CyviVia.SWD.Package.Data
{
	public class DetectableItems
	{
		protected CyviViaDatabase _database = null;
		protected int _packageId = 0;

		/// <summary>
		/// Reuses the database that is already open, otherwise opens one with the connection
		/// string.
		/// </summary>
		public DetectableItems (string connectionString, int packageId)
		{
			if (CyviViaDatabase.IsOpen)
				_database = CyviViaDatabase.Get ();
			else
				_database = CyviViaDatabase.NewOpen (connectionString);

			_packageId = packageId;
		}

		public void Clear ()
		{
			_database.ExecuteNonQueryP ("DELETE FROM PACKAGE_DETECTION WHERE PACKAGE_IDN = ?", _packageId);
		}

		public void Set (Hashtable[] items)
		{
			// Clearing first makes Set replace the stored items; a null array leaves the package
			// with none. The clear and the inserts share one transaction, so an item that fails
			// leaves the stored items as they were.
			try
			{
				_database.BeginTransaction ();
				Clear ();

				if (items != null)
				{
					for (uint i = 0; i < items.Length; i++)
					{
						InsertItem (_database, items[i], _packageId, i);
					}
				}
				_database.CommitTransaction ();
			}
			catch (Exception)
			{
				_database.RollbackTransaction ();
				throw;
			}
		}

		public DataTable Get ()
		{
			if (_packageId <= 0)
				throw new UnitializedPackageException ();

			return _database.ExecuteDataTableP ("SELECT PD.NAME, PD.VALUE, PD.ITEM_ORDER FROM PACKAGE_DETECTION PD WHERE PACKAGE_IDN = ? " +
												"ORDER BY PD.ITEM_ORDER ASC", _packageId);
		}

		public Hashtable[] GetHashTables ()
		{
			DataTable dt = Get ();

			if (dt == null)
				return new Hashtable[] { };

			ArrayList items = new ArrayList ();

			int curOrder = -1;

			// Rows arrive sorted by ITEM_ORDER, so a new Hashtable starts whenever the order
			// changes; rows (A,0), (B,0), (C,1) give [{A,B},{C}].
			foreach (DataRow dr in dt.Rows)
			{
				int order = Convert.ToInt32 (dr["ITEM_ORDER"]);

				if (curOrder != order)
				{
					// Create a new entry
					curOrder = order;
					items.Add (new Hashtable ());
				}

				string name = Convert.ToString (dr["NAME"]).Trim ();
				string value = "";

				// A NULL value is read as an empty string; names and values are both trimmed.
				if (dr["VALUE"] != DBNull.Value)
					value = Convert.ToString (dr["VALUE"]).Trim ();

				(items[items.Count - 1] as Hashtable)[name] = value;
			}

			return (Hashtable[]) (items.ToArray (typeof (Hashtable)));
		}

		public void InsertItem (CyviViaDatabase database, Hashtable detectableItem, int packageId, uint order)
		{
			if (packageId <= 0)
				throw new UnitializedPackageException ();
			// An item with no keys is refused with HashtableEmptyException rather than written as
			// no rows.
			if (detectableItem.Keys.Count == 0)
				throw new HashtableEmptyException ();

			foreach (string key in detectableItem.Keys)
				InsertItem (database, key, Convert.ToString (detectableItem[key]), packageId, order);
		}

		public void InsertItem (CyviViaDatabase database, string name, string value, int packageId, uint order)
		{
			database.ExecuteNonQueryP (
				"INSERT INTO PACKAGE_DETECTION (PACKAGE_IDN, NAME, VALUE, ITEM_ORDER) VALUES (?, ?, ?, ?)",
				packageId, name, value, order);
		}
	}
}
