/*
 * Keeps daily trend history of vulnerability counts. CalculateTrendInfoForVulnerabilities first
 * runs PatchTask.ExecuteTasks. It then copies each vulnerability's current Detected, Scanned,
 * NotScannedCount, Repaired and RepairFailures counters into a PatchTrend stamped with the
 * database time. When asked, it saves each one as a new PatchTrend row, plus one
 * PatchTrendCompCounts row per severity and type. SaveTrendInfoForVulnerabilities runs this for
 * all vulnerabilities with Status 1 and then deletes history older than a day limit, PurgeAll
 * clears the history, and DoUpgrade merges PatchTrendVulCounts rows into PatchTrend, with progress
 * reported through ProgressEvent and errors logged to RollingLog.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Contains information about scanned and detected counts for a vulnerability on a given date.
	/// </summary>
	public class PatchTrend
	{
		/// <summary>
		/// -1 marks a record not yet stored; Save inserts while this is 0 or less and updates
		/// otherwise.
		/// </summary>
		public int PatchTrend_Idn = -1;
		public int Vulnerability_Idn = -1;
		/// <summary>
		/// Stays MinValue when filled from a row without a LogDate column, as in
		/// GetCountsForVulnerability, until the caller sets it.
		/// </summary>
		public DateTime LogDate = DateTime.MinValue;
		public int Detected;
		public int Scanned;
		public int NotScannedCount;
		public int Repaired;
		public int RepairFailures;

		public PatchTrend()
		{
			Initialize();
		}

		public PatchTrend( int vulnerability_Idn, int scannedCount, int notScannedCount, int detectedCount, int repairedCount, int repairFailedCount, DateTime logDate )
		{
			this.Vulnerability_Idn = vulnerability_Idn;
			this.Scanned = scannedCount;
			this.Detected = detectedCount;
			this.NotScannedCount = notScannedCount;
			this.Repaired = repairedCount;
			this.RepairFailures = repairFailedCount;
			this.LogDate = logDate;
			Initialize();
		}

		/// <summary>
		/// Throws when Fill fails, for example when the row lacks Vulnerability_Idn; Fill has
		/// already logged the cause.
		/// </summary>
		public PatchTrend( DataRow row )
		{
			if (!Fill (row))
				throw new Exception("PatchTrend constructor failed to fill from DataRow");
			Initialize();
		}

		/// <summary>
		/// Reads the live counters from the Vulnerability table, not from PatchTrend history. That
		/// query has no PatchTrend_Idn or LogDate column, so the result has PatchTrend_Idn -1 and
		/// takes the given logDate, and a later Save inserts a new history row. Returns null when
		/// the ID matches no vulnerability.
		/// </summary>
		public static PatchTrend GetCountsForVulnerability( int vulnerability_Idn, DateTime logDate )
		{
			CyviViaDatabase db = DB.db;

			string sql = String.Format( "SELECT Vulnerability_Idn, Detected, Scanned, NotScannedCount, Repaired, RepairFailures from Vulnerability where Vulnerability_Idn = {0}", vulnerability_Idn );
			DataTable dt = db.ExecuteDataTable( sql );
			if ( dt.Rows.Count < 1 )
			{
				//not found
				return null;
			}

			PatchTrend compInfo = new PatchTrend( dt.Rows[0] );
			compInfo.LogDate = logDate;

			return compInfo;
		}

		/// <summary>
		/// Loads one stored PatchTrend row by key through ExecuteRow and throws if Fill fails on
		/// it.
		/// </summary>
		public PatchTrend( int id )
		{
			CyviViaDatabase db = DB.db;

			DataRow row = db.ExecuteRow( "PatchTrend", id );
			if ( !Fill( row ) )
			{
				throw new Exception( "PatchTrend constructor cannot find record for id " + id );
			}

			Initialize();
		}

		protected void Initialize()
		{ }

		/// <summary>
		/// Column list for queries that alias PatchTrend as pt.
		/// </summary>
		public static string ColumnsToGet
		{
			get
			{
				string sql = "pt.PatchTrend_Idn, pt.Vulnerability_Idn, pt.Detected, pt.Scanned, pt.NotScannedCount, pt.Repaired, pt.RepairFailures, pt.LogDate";
				return sql;
			}
		}

		/// <summary>
		/// Vulnerability_Idn is the only required column. A missing PatchTrend_Idn becomes -1,
		/// missing counts become 0, and LogDate is read only if the column exists. Any conversion
		/// error is logged and reported as false instead of thrown.
		/// </summary>
		public virtual bool Fill( DataRow row )
		{
			bool success;
			try
			{
				PatchTrend_Idn = GlobalBiz.GetOptionalRowIntValue( row, "PatchTrend_Idn", -1 );
				Vulnerability_Idn = System.Convert.ToInt32( row["Vulnerability_Idn"] );
				Detected = GlobalBiz.GetOptionalRowIntValue( row, "Detected", 0 );
				Scanned = GlobalBiz.GetOptionalRowIntValue( row, "Scanned", 0 );
				NotScannedCount = GlobalBiz.GetOptionalRowIntValue( row, "NotScannedCount", 0 );
				Repaired = GlobalBiz.GetOptionalRowIntValue( row, "Repaired", 0 );
				RepairFailures = GlobalBiz.GetOptionalRowIntValue( row, "RepairFailures", 0 );
				if ( row.Table.Columns.Contains( "LogDate" ) )
				{
					LogDate = System.Convert.ToDateTime( row["LogDate"] );
				}
				success = true;
			}
			catch ( Exception e )
			{
				RollingLog.Log( "PatchTrend.Fill failed: " + e.ToString() );
				success = false;
			}
			return success;
		}

		public bool Save( CyviViaDatabase database )
		{
			bool success;
			try
			{
				if ( PatchTrend_Idn <= 0 )
				{
					// Keeps the generated key, so a second Save of the same object updates this
					// row instead of adding another.
					this.PatchTrend_Idn = database.ExecuteInsertP( "PatchTrend",
						new string[] { "Vulnerability_Idn", "Detected", "Scanned", "NotScannedCount", "Repaired", "RepairFailures", "LogDate" },
						new object[] { Vulnerability_Idn, this.Detected, this.Scanned, this.NotScannedCount, this.Repaired, this.RepairFailures, this.LogDate } );
				}
				else
				{
					database.ExecuteUpdateP( "PatchTrend",
						new string[] { "Vulnerability_Idn", "Detected", "Scanned", "NotScannedCount", "Repaired", "RepairFailures", "LogDate" },
						new object[] { Vulnerability_Idn, this.Detected, this.Scanned, this.NotScannedCount, this.Repaired, this.RepairFailures, this.LogDate }, this.PatchTrend_Idn );
				}
				success = true;
			}
			catch ( Exception e )
			{
				RollingLog.Log( "PatchTrend.Save: " + e.ToString() );
				success = false;
			}
			return success;

		}

		/// <summary>
		/// Stores one summary row per severity and type pair under logdate. Each count is the
		/// largest value of that column within the group, not a sum: two vulnerabilities of the
		/// same severity and type detected on 5 and 8 computers give DetectedCount 8.
		/// </summary>
		public static bool SaveCompCounts( CyviViaDatabase database, DateTime logdate )
		{
			bool success;
			try
			{
				//count PCs per vulnerability based on severity and type
				string ScannedCount_SQL =
										@"SELECT 
											a.severity, 
											a.type, 
											max(a.Detected) as DetectedCount,
											max(a.Scanned) as ScannedCount,
											max(a.NotScannedCount) as NotScannedCount
										FROM 
											vulnerability a 
										GROUP BY 
											a.severity, 
											a.type 
										ORDER BY 
											a.severity";

				DataTable SevAndTypeCountTable = database.ExecuteDataTable( ScannedCount_SQL );
				if ( SevAndTypeCountTable == null )
				{
					RollingLog.Log( "No data returned from ScannedCount_SQL query: " + ScannedCount_SQL );
				}

				foreach ( DataRow row in SevAndTypeCountTable.Rows )
				{
					int severity = Convert.ToInt32( row["severity"] );
					// The type is cast to VulnerabilityTypes and back to int, so the stored number
					// is the one the query returned.
					VulnerabilityTypes type = (VulnerabilityTypes)Convert.ToInt32( row["type"] );
					int detectedCount = Convert.ToInt32( row["DetectedCount"] );
					int scannedCount = Convert.ToInt32( row["ScannedCount"] );
					int notScannedCount = Convert.ToInt32( row["NotScannedCount"] );

					database.ExecuteInsertP( "PatchTrendCompCounts",
						new string[] { "LogDate", "Severity", "Type", "DetectedCount", "ScannedCount", "NotScannedCount" },
						new object[] { logdate, severity, (int)type, detectedCount, scannedCount, notScannedCount } );
				}
				success = true;
			}
			catch ( Exception e )
			{
				RollingLog.Log( "PatchTrend.SaveCompCounts: " + e.ToString() );
				success = false;
			}
			return success;

		}

		/// <summary>
		/// Deletes this object's row by PatchTrend_Idn, so an unsaved object with -1 matches no
		/// row. Errors are logged and returned as false.
		/// </summary>
		public bool RemoveFromDB()
		{
			try
			{
				CyviViaDatabase db = DB.db;
				db.ExecuteNonQuery( string.Format( "DELETE from PatchTrend WHERE PatchTrend_Idn = {0}", this.PatchTrend_Idn ) );
				return true;
			}
			catch ( Exception e )
			{
				RollingLog.Log( "RemoveFromDB exception: " + e.ToString() );
				return false;
			}
		}

		/// <summary>
		/// An error from either delete is logged and gives false. An error from the truncate is
		/// ignored, and the method still returns true.
		/// </summary>
		public static bool PurgeAll()
		{
			try
			{
				CyviViaDatabase db = DB.db;
				db.ExecuteNonQuery( "DELETE from PatchTrend" );
				db.ExecuteNonQuery( "DELETE FROM PatchTrendCompCounts" );
				//clearing out this table so that we are sure to get new last install/last scan dates
				try
				{
					db.ExecuteNonQuery( "truncate table ComputerVulnerability" );
				}
				catch
				{
				}
				return true;
			}
			catch ( Exception e )
			{
				RollingLog.Log( "PurgeAll exception: " + e.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Detect and store counts of scanned and detected computers for all Active vulnerabilities.
		/// </summary>
		public static void SaveTrendInfoForVulnerabilities( int removeOldDataDays )
		{
			ArrayList vulnerability_Idns = new ArrayList();
			bool success = true;

			CyviViaDatabase db = DB.db;
			string sql = "SELECT vulnerability_idn from vulnerability WHERE Status = 1";
			DataTable dt = db.ExecuteDataTable( sql );
			foreach ( DataRow row in dt.Rows )
			{
				vulnerability_Idns.Add( Convert.ToInt32( row["vulnerability_idn"] ) );
			}

			// saveResults is true, so the counts are written as well as returned. A null result
			// only turns the final event into a failure.
			if ( null == CalculateTrendInfoForVulnerabilities( vulnerability_Idns, null, true ) )
			{
				success = false;
			}

			// Old history is removed even when the calculation failed. With removeOldDataDays 30,
			// rows logged more than 30 days before the database's current time, including its time
			// of day, are deleted from both history tables.
			if ( removeOldDataDays > 0 )
			{
				DateTime today = db.GetDate();
				DateTime oldestDate = today - new TimeSpan( removeOldDataDays, 0, 0, 0, 0 );
				ProgressEvent.TriggerEvent( ProgressEventTypes.STATUS_UPDATE, string.Format( PatchResources.GetString( "Event.RemovingOldHistory" ), removeOldDataDays ) );
				db.ExecuteNonQuery( string.Format( "DELETE from PatchTrend where LogDate < {0}", db.PrepToString( oldestDate ) ) );
				db.ExecuteNonQuery( string.Format( "DELETE from PatchTrendCompCounts where LogDate < {0}", db.PrepToString( oldestDate ) ) );
			}

			if ( success )
			{
				ProgressEvent.TriggerEvent( ProgressEventTypes.COMPLETE, PatchResources.GetString( "EventText.Finished" ) );
			}
			else
			{
				ProgressEvent.TriggerEvent( ProgressEventTypes.FAILURE, PatchResources.GetString( "Event.Failed" ) );
			}
		}

		/// <summary>
		/// Detect and store counts of scanned and detected computers for all Active vulnerabilities.
		/// </summary>
		public static List<PatchTrend> CalculateTrendInfoForVulnerabilities( ICollection vulnerability_Idns, string scopeFilter, bool saveResults )
		{
			try
			{
				CyviViaDatabase db = DB.db;

				// If the task run fails, no counts are read and null is returned.
				if ( !PatchTask.ExecuteTasks( true ) ) //do grouping processing and get the vulCounts up-to-date
				{
					return null;
				}

				List<PatchTrend> scanInfos = new List<PatchTrend>( vulnerability_Idns.Count );
				// One timestamp from the database clock is shared by every trend row and summary
				// row of this run, so they can be matched by LogDate.
				DateTime now = db.GetDate();
				ProgressEvent.TriggerEvent( ProgressEventTypes.WORKING, string.Format( PatchResources.GetString( "Event.CalculatingTrendInfo" ), vulnerability_Idns.Count, now ) );

				int lastPercent = 0;
				int count = 0;
				foreach ( int id in vulnerability_Idns )
				{
					count++;
					// This is the percent of IDs read so far: with 4 IDs the events report 25, 50,
					// 75 and 100, and an event is raised only when the value changes. An empty
					// collection skips the loop, so no division by zero happens.
					int percent = ( count * 100 ) / vulnerability_Idns.Count;
					if ( lastPercent != percent )
					{
						ProgressEvent.TriggerEvent( ProgressEventTypes.PERCENT, percent.ToString() );
						lastPercent = percent;
					}

					// IDs with no vulnerability row give null and are skipped.
					PatchTrend scanInfo = GetCountsForVulnerability( id, now );
					if ( scanInfo != null )
					{
						scanInfos.Add( scanInfo );
					}
				}

				if ( saveResults )
				{
					lastPercent = 0;
					count = 0;
					ProgressEvent.TriggerEvent( ProgressEventTypes.STATUS_UPDATE, PatchResources.GetString( "Event.SavingTrendInfo" ) );

					foreach ( PatchTrend scanInfo in scanInfos )
					{
						// count is used before it is increased, so with 4 rows the values are 0,
						// 25, 50 and 75. The first 0 matches lastPercent and is not reported.
						int percent = ( 1 + ( count++ * 100 ) ) / scanInfos.Count;
						if ( lastPercent != percent )
						{
							ProgressEvent.TriggerEvent( ProgressEventTypes.PERCENT, percent.ToString() );
							lastPercent = percent;
						}

						// Each object here has PatchTrend_Idn -1, so Save inserts. Save logs its
						// own errors and returns false, and the loop moves on to the next row.
						scanInfo.Save( db );
					}
					// Summary rows are written after the per-vulnerability rows and carry the same
					// timestamp.
					PatchTrend.SaveCompCounts( db, now );
				}

				return scanInfos;
			}
			catch ( Exception e )
			{
				RollingLog.Log( "Failed to get scanned and detected counts: " + e.ToString() );
				return null;
			}
		}


		/// <summary>
		/// Runs only for a previous version string that sorts at or after 8.6 and before 8.7, such
		/// as 8.6.2. The old PatchTrendVulCounts table is dropped only when UpgradeTrendVulCounts
		/// returns true.
		/// </summary>
		public static void DoUpgrade( string previousVersion )
		{
			if ( previousVersion.CompareTo( "8.6" ) >= 0 && previousVersion.CompareTo( "8.7" ) < 0 )
			{
				ProgressEvent.TriggerEvent( ProgressEventTypes.WORKING, PatchResources.GetString( "Vulnerability.UpgradingTrendInfo" ) );
				if ( UpgradeTrendVulCounts() )
				{
					DropOldTables();
				}
				ProgressEvent.TriggerEvent( ProgressEventTypes.COMPLETE, PatchResources.GetString( "EventText.Finished" ) );
			}
		}

		public static void DropOldTables()
		{
			try
			{
				CyviViaDatabase db = DB.db;
				try
				{
					db.ExecuteNonQuery( "drop table PatchTrendVulCounts" );
				}
				catch
				{
					//usually happens because the table doesn't exist.
				}
			}
			catch ( Exception e )
			{
				RollingLog.Log( "DropOldTables failed: " + e.ToString() );
			}
		}

		/// <summary>
		/// Copies PatchTrendVulCounts rows into PatchTrend. Returns false when the old table cannot
		/// be read. Returns true without copying when the table is empty, or when PatchTrend
		/// already has rows dated on or before the oldest old row, and DoUpgrade drops the old
		/// table in every true case.
		/// </summary>
		public static bool UpgradeTrendVulCounts()
		{
			bool success = true;

			RollingLog.Log( "Merging trend vulnerability information" );
			try
			{
				CyviViaDatabase db = DB.db;

				DataTable oldRows = db.ExecuteDataTable( "SELECT * FROM PatchTrendVulCounts ORDER BY LogDate" );
				if ( oldRows == null )
				{
					RollingLog.Log( "PatchTrendVulCounts table doesn't exist.  Returning false..." );
					return false;
				}
				else
				{
					if ( oldRows.Rows.Count == 0 ) //no rows, PatchTrendVulCounts should not exist
					{
						RollingLog.Log( "No data to merge, but PatchTrendVulCounts table exists." );
						return success;
					}
				}

				string sql = "SELECT * from PatchTrend WHERE LogDate <= ? ORDER BY LogDate";

				// The oldest old LogDate is the cut-off: any PatchTrend row at or before it is
				// taken to mean the merge has already been done.
				DataTable newRows = db.ExecuteDataTableP( sql, new object[] { (DateTime)oldRows.Rows[0]["LogDate"] } );
				if ( newRows == null )
				{
					RollingLog.Log( "Failed to get the oldest LogDate in PatchTrend.  Returning false..." );
					return false;
				}
				else
				{
					if ( newRows.Rows.Count > 0 )
					{
						//wait a minute... don't mix new and old records!
						RollingLog.Log( "PatchTrend table already has PatchTrendVulCounts data." );
						return success;
					}
				}

				//important - delete out any production PatchTrendVulCounts data so that we don't have any duplication
				db.ExecuteNonQuery( @"DELETE FROM patchtrendvulcounts WHERE LogDate in 
										(SELECT DISTINCT a.LogDate FROM PatchTrendVulCounts a, PatchTrend b WHERE a.LogDate = b.LogDate)" );
				//gotta grab the rows again after doing the deletion above
				oldRows = db.ExecuteDataTable( "SELECT * FROM PatchTrendVulCounts ORDER BY LogDate" );

				// Old rows dated the same as existing PatchTrend rows were deleted just above, so
				// only dates absent from PatchTrend are copied. Each copy gets Detected from
				// DetectedCount, null Scanned, Repaired and RepairFailures, and no NotScannedCount
				// value.
				foreach ( DataRow oldRow in oldRows.Rows )
				{
					db.ExecuteInsertP( "PatchTrend",
						new string[] { "Vulnerability_Idn", "Detected", "Scanned", "Repaired", "RepairFailures", "LogDate" },
						new object[] { oldRow["Vulnerability_Idn"], oldRow["DetectedCount"], null, null, null, oldRow["LogDate"] } );
				}
			}
			catch ( Exception e )
			{
				// Rows inserted before the failure stay in PatchTrend, and returning false keeps
				// the old table in place.
				RollingLog.Log( "UpgradeTrendVulCounts failed: " + e.ToString() );
				success = false;
			}
			return success;
		}
	}
}
