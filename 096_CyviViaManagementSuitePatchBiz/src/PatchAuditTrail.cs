/*
 * Stores audit records of content download and outbreak events in the PatchAuditTrail table and
 * reads them back. A record is built from values, from a DataRow through Fill, or from an id
 * through FindRow and then Fill. Save inserts the record and keeps the new Idn, which RemoveFromDB
 * later needs. The static methods read all records or those of one event type, and delete rows in
 * bulk by date range or cutoff. Database failures are logged or swallowed and reported as false,
 * except in the DataRow and id constructors, which throw when Fill fails.
 */
using System;
using System.Data;
using System.Collections;

using CyviVia;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

using CyviVia.ManagementSuite.PatchBiz;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class PatchAuditTrail
	{
		public string	Text;
		public EventTypeEnum EventType;
		public bool	Succeeded;
		public int	EventData1;
		public int	EventData2;
		public DateTime	EventDate;
		public string Message;
		/// <summary>
		/// Set to 0 by the value constructor and defaulted to 0 by Fill when the column is absent.
		/// </summary>
		public int		Workflow;

		#region Constructors

		public enum EventTypeEnum
		{
			/// <summary>
			/// Not an event of its own: GetPatchAuditTrailDataTable reads it as "no filter on
			/// EventType".
			/// </summary>
			AllTypes=-1,
			ContentDownloadStarted=0,
			ContentDownloadEnded=1,
			AVOutbreak=2,
		}
        
		/// <summary>
		/// Leaves EventDate at DateTime.MinValue, which Save replaces with the time from
		/// database.GetDate().
		/// </summary>
		public PatchAuditTrail()
		{
			Initialize();
		}

		/// <summary>
		/// ID stays -1 until Save inserts the row.
		/// </summary>
		public PatchAuditTrail(PatchAuditTrail.EventTypeEnum eventType, bool succeeded,
			int eventData1, int eventData2, DateTime eventDate, string message)
		{
			EventType = eventType;
			Succeeded = succeeded;
			EventData1 = eventData1;
			EventData2 = eventData2;
			EventDate = eventDate;
			Message = message;
			Workflow = 0;
			Initialize();
		}


		/// <summary>
		/// Throws when Fill returns false, for example for a null row or for a PatchAuditTrail_Idn
		/// or EventDate value that cannot be converted.
		/// </summary>
		public PatchAuditTrail(DataRow row)
		{
			if( !Fill( row ) )
				throw new Exception("PatchAuditTrail constructor for DataRow cannot fill record for " + row);
			Initialize();
		}

		/// <summary>
		/// Any failure of Fill on the looked-up row ends in an exception that carries the requested
		/// id.
		/// </summary>
		public PatchAuditTrail(int id)
		{
			DataRow row = FindRow( id );
			if( !Fill(row) )
				throw new Exception("PatchAuditTrail constructor cannot fill record for id " + id);
			Initialize();
		}

        /// <summary>
        /// -1 marks a record that has not been loaded or saved; PatchAuditTrail_Idn reads and
        /// writes this same field.
        /// </summary>
        public int ID = -1;
        /// <summary>
        /// Property accessor for field: 'PatchAuditTrail.PatchAuditTrail_Idn'
        /// Note that this property maps the ID property.
        /// </summary>
        public int PatchAuditTrail_Idn
        {
            get { return ID; }
            set { ID = value; }
        }
		protected void Initialize()
		{}

		#endregion Constructors

		/// <summary>
		/// Fill this class in with values from the database DataTable
		/// </summary>
		/// <param name="row"></param>
		public virtual bool Fill( DataRow row )
		{
			try
			{
				if( row == null )
					return false;

				// PatchAuditTrail_Idn and EventDate are required: a DBNull or missing value
				// throws, and the catch below turns that into false. The other columns fall back
				// to their defaults.
				PatchAuditTrail_Idn = Convert.ToInt32(row["PatchAuditTrail_Idn"]);
				this.EventType = (EventTypeEnum)GlobalBiz.GetOptionalRowIntValue(row, "EventType", 0);
				// Succeeded is stored as an integer, and any nonzero value converts to true.
				this.Succeeded = Convert.ToBoolean(GlobalBiz.GetOptionalRowIntValue(row, "Succeeded", 0));
				this.EventData1 = GlobalBiz.GetOptionalRowIntValue(row, "EventData1", 0);
				this.EventData2 = GlobalBiz.GetOptionalRowIntValue(row, "EventData2", 0);
				this.EventDate = Convert.ToDateTime(row["EventDate"]);
				Message = GlobalBiz.GetOptionalRowStringValue(row, "Message");
				Workflow = GlobalBiz.GetOptionalRowIntValue(row, "Workflow", 0);

				return true;
			}
			catch(Exception ex)
			{
                // Fill logs the error and returns false rather than throwing, so the constructors
                // can raise their own message.
                RollingLog.Log("PatchAuditTrail.Fill Exception: " + ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// Remove the rows in the DB associated with this record
		/// </summary>
		public bool RemoveFromDB()
		{
			try
			{
				CyviViaDatabase database = null;
				using( database = DB.GetFresh() )
				{
					ArrayList arrParams = new ArrayList();
					// The delete matches only this record's Idn. Any failure is swallowed without
					// logging and reported as false.
					arrParams.Add(PatchAuditTrail_Idn);
					database.ExecuteNonQueryP(
						"DELETE from PatchAuditTrail where PatchAuditTrail_Idn = ?",
						arrParams.ToArray());
				}

				return true;
			}
			catch
			{
				return false;
			}
        }

        /// <summary>
        /// This is used to save in the main DB.
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            try
            {
                CyviViaDatabase database = DB.db;
                // Any exception, including one raised while obtaining DB.db, is logged here and
                // yields false.
                return Save(database);
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchAuditTrail.Save: " + e.ToString());
                return false;
            }
        }

		/// <summary>
		/// Save it
		/// </summary>
		public bool Save(CyviViaDatabase database)
		{
			try
			{
				// Any date before 1972, including the DateTime.MinValue left by the default
				// constructor, counts as unset.
				if (EventDate < new DateTime(1972, 1, 1))
					EventDate = database.GetDate();	// in case the default constructor doesn't set it

				// Every call inserts a new row, so calling Save twice stores two records. The
				// returned Idn replaces ID.
				PatchAuditTrail_Idn = database.ExecuteInsertP(
					"PatchAuditTrail",
					new string[] { "EventType", "Succeeded", "EventData1","EventData2","EventDate",  "Message", "Workflow"  },
					new object[] { Convert.ToInt32(EventType), Succeeded, EventData1, EventData2, EventDate, Message, Workflow });

				return true;
			}
			catch(Exception ex)
			{
				RollingLog.Log("PatchAuditTrail.Save: " + ex.ToString());
				return false;
			}
		}

		#region DB methods

		/// <summary>
		/// Delete the patching log within the data and type range
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public static bool DeleteDateRange(DateTime startDate, DateTime endDate)
		{
			try
			{
				using(CyviViaDatabase database = DB.GetFresh())
					database.ExecuteNonQueryP("Delete from PatchAuditTrail where EventDate >= ? AND EventDate <= ?", startDate, endDate);

				return true;
			}
			catch(Exception ex)
			{
				RollingLog.Log("PatchAuditTrail.DeleteDateRange failed: " + ex.Message);
				return false;
			}
		}

		private DataRow FindRow(int PatchAuditTrail_Idn)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				// The alias ph matches the "ph." prefix in ColumnsToGet.
				DataRow row = database.ExecuteRow(
					string.Format("SELECT " + ColumnsToGet + " FROM PatchAuditTrail ph\r\n\t\t\t\t\tWHERE ph.PatchAuditTrail_Idn = {0}", PatchAuditTrail_Idn ));
				return row;
			}
		}

		public static string ColumnsToGet
		{
			// The trailing space lets callers put "FROM" directly after it, as
			// GetPatchAuditTrailDataTable does.
			get	{	return "ph.* ";	}
		}

		public static void Add(EventTypeEnum eventType, bool succeeded,
			int eventData1, int eventData2, DateTime eventDate, string message)
		{
			PatchAuditTrail newOne = new PatchAuditTrail(eventType, succeeded, eventData1, eventData2, eventDate, message);
			// Save's result is discarded, so a failed insert shows only in the log.
			newOne.Save();
		}

		public static DataTable GetPatchAuditTrailDataTable(EventTypeEnum type)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				string select;
				string sWhere = "";

				// For example, ContentDownloadEnded adds " WHERE EventType = 1", while AllTypes
				// adds nothing and returns every row.
				if (type != PatchAuditTrail.EventTypeEnum.AllTypes )
				{
					sWhere = String.Format(" WHERE EventType = {0}", Convert.ToInt32(type) );
				}

				select = "SELECT " + ColumnsToGet + "FROM PatchAuditTrail ph"+ sWhere;
					
				return database.ExecuteDataTable(select);
			}
		}

		public static ArrayList GetPatchAuditTrail(EventTypeEnum type)
		{
			ArrayList res = new ArrayList();

			DataTable table = GetPatchAuditTrailDataTable(type);
			// A null table gives an empty list. Each row goes through the DataRow constructor, so
			// one row that Fill cannot read throws out of the loop.
			if( table == null )
				return res;

			PatchAuditTrail li;
			foreach( DataRow row in table.Rows)
			{
				li = new PatchAuditTrail(row);
				res.Add(li);
			}
			return res;
        }
        #endregion DB methods

        #region TableOps
        /// <summary>
        /// Purge the audit trail 
        /// </summary>
        public static void Purge()
        {
            try
            {
                CyviViaDatabase database = null;
                using (database = DB.GetFresh())
                {
                    database.ExecuteNonQuery("DELETE from PatchAuditTrail");
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("Purge failed: " + ex.ToString());
            }
        }

        /// <summary>
        /// Purge the audit trail 
        /// </summary>
        public static void PurgeAll()
        {
            try
            {
                CyviViaDatabase database = null;
                using (database = DB.GetFresh())
                {
                    database.ExecuteNonQuery("DELETE from PatchAuditTrail");
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log("Purge failed: " + ex.ToString());
            }
        }

        /// <summary>
        /// This will wipe out old records
        /// </summary>
        /// <param name="cutOffDate"></param>
        public static void Purge(DateTime cutOffDate)
        {
            try
            {
                CyviViaDatabase database = null;
                using (database = DB.GetFresh())
                {
                 // A cutoff at 15:30 on a given day keeps all of that day's events, because only
                 // events before its midnight are deleted.
                 DateTime adjustedDate = new DateTime(cutOffDate.Year, cutOffDate.Month, cutOffDate.Day); // removes any time component
                 database.ExecuteNonQueryP("DELETE from PatchAuditTrail WHERE EventDate < ?", adjustedDate);
             }
         }
         catch (Exception ex)
         {
             RollingLog.Log("Purge failed: " + ex.ToString());
         }
        }
        #endregion TableOps
    }
}
