/*
 * Exposes database operations through a COM-visible class: browsing and replacing the list of PXE
 * holding-queue servers, and rebuilding schema from XML files. Every query goes through the shared
 * CyviViaDatabase instance. Errors are logged to RollingLog and turned into null, false or no
 * action instead of being thrown. The two server lists are walked with a First/Next pair: First
 * runs the query and stores the results and a cursor in fields, and each Next returns one entry,
 * so callers must call First before Next.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;
using System.IO;


namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// API for interaction with CyviVia Database.dll
	/// 
	/// This class should only implement those functions required
	/// to provide a level of abstraction between the DALSALOR Core and
	/// the methods provided in Database.dll
	/// 
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), Guid("4DD61BB5-18D3-4a23-A711-27D6347A96B6"), ComVisible(true)]
	public class DbApi : IDbApi
	{
		public void ProcessException(Exception e)
		{
			RollingLog.Log(e.ToString());
		}

		/// <summary>
		/// Gets the current Database instance.
		/// </summary>
		public CyviViaDatabase Database
		{
			get
			{
				return CyviViaDatabase.Get();
			}
		}

		#region DALSALOR Core Methods
		/// <summary>
		/// The order in which the schema files are created is important, because a
		/// table schema may be dependent on the workings of some other schema. A child schema is always dependent
		/// on the datamart schema.
		/// </summary>
		public const string PrimarySchemaFile = @"datamart.xml";
		private PxeHoldingQueueServer[] _currentPxeReps;
		private int _currentPxeRep = -1;
		private PxeHoldingQueueServer[] _availablePxeReps;
		private int _availablePxeRep = -1;

		public bool FindFirstCurrentPxeRep(out PxeHoldingQueueServer hq)
		{
			// Calling First again reruns the query and restarts the walk from the beginning.
			_currentPxeReps = GetCurrentPxeReps();
			_currentPxeRep = 0;
			return FindNextCurrentPxeRep(out hq);
		}

		public bool FindNextCurrentPxeRep(out PxeHoldingQueueServer hq)
		{
			// Before any First call the cursor is -1, so Next returns false with an empty server
			// object without touching the array.
			if (_currentPxeRep < 0 || _currentPxeReps == null || _currentPxeRep >= _currentPxeReps.Length)
			{
				hq = new PxeHoldingQueueServer();
				return false;
			}

			hq = _currentPxeReps[_currentPxeRep++];
			return true;
		}

		private PxeHoldingQueueServer[] GetCurrentPxeReps()
		{
			try
			{
				string sql_current_reps = String.Format(
							@"SELECT Computer.DisplayName, PxeHoldingQueue.Computer_Idn
											 FROM PxeHoldingQueue, Computer
											 WHERE Computer.Computer_Idn = PxeHoldingQueue.Computer_Idn");
				DataTable dt =  this.Database.ExecuteDataTable(sql_current_reps);
				if (dt == null)
				{
					return null;
				}
				PxeHoldingQueueServer[] retval =
					new PxeHoldingQueueServer[ dt.Rows.Count ];

				int i = 0;
				foreach (DataRow dr in dt.Rows )
				{
					PxeHoldingQueueServer hq = new PxeHoldingQueueServer();
					hq.objId = Convert.ToInt32(dr["Computer_Idn"]);
					hq.serverName = dr["DisplayName"].ToString().Trim();
					retval[i++] = hq;
				}
				return retval;
			}
			catch( Exception e )
			{
				ProcessException( e );
				return null;
			}
		}

		public void ResetHoldingQueueStatus( int computerIdn )
		{
			try
			{
				// Clears the PXE status of every row whose ProxyID is this computer and sets its
				// ProxyID to -1. The id is bound as a parameter.
				this.Database.ExecuteNonQueryP(
					"UPDATE CyviVia SET PXEStatus='', ProxyID=-1 WHERE ProxyID = ?", computerIdn);
			}
			catch( Exception e )
			{
				ProcessException( e );
			}
		}

		public bool FindFirstAvailablePxeRep(out PxeHoldingQueueServer hq)
		{
			_availablePxeReps = GetAvailablePxeReps();
			_availablePxeRep = 0;
			return FindNextAvailablePxeRep(out hq);
		}

		public bool FindNextAvailablePxeRep(out PxeHoldingQueueServer hq)
		{
			if (_availablePxeRep < 0 || _availablePxeReps == null || _availablePxeRep >= _availablePxeReps.Length)
			{
				hq = new PxeHoldingQueueServer();
				return false;
			}

			hq = _availablePxeReps[_availablePxeRep++];
			return true;
		}

		private PxeHoldingQueueServer[] GetAvailablePxeReps()
		{
			try
			{
				string criteria = String.Format(@"{0} = ""CyviVia(R) PXE Service""", Bnf.Computer.OperatingSystem.DriversAndServices.Service.Name);
				object whereArgs = new string[]{""};
				object prependScopeArgs = new string[]{""};
				object misc = new string[]{Bnf.Computer.DisplayName, Bnf.Computer.ID};
				// IDal.GetSQL builds the query from the service-name criteria and the requested
				// display-name and ID columns. The rows are read back by DisplayName and
				// Computer_Idn.
				string sql_available_reps = this.Database.IDal.GetSQL( this.Database.ConnectionString, criteria, ref whereArgs, ref prependScopeArgs, ref misc, 0 );
				DataTable dt =  this.Database.ExecuteDataTable(sql_available_reps);
				PxeHoldingQueueServer[] retval =
					new PxeHoldingQueueServer[ dt.Rows.Count ];

				int i = 0;
				foreach (DataRow dr in dt.Rows )
				{
					PxeHoldingQueueServer hq = new PxeHoldingQueueServer();
					hq.serverName = dr["DisplayName"].ToString().Trim();
					hq.objId = Convert.ToInt32(dr["Computer_Idn"]);
					retval[i++] = hq;
				}
				return retval;
			}
			catch( Exception e )
			{
				ProcessException( e );
				return null;
			}
		}

		public bool SetCurrentPxeReps(int[] servers)
		{
			try
			{
				// Replaces the whole list: all rows are deleted, then one row is inserted per id
				// in array order. An empty array clears the list, and duplicate ids are not
				// filtered. On an exception it returns false, leaving whatever rows were inserted
				// so far.
				this.Database.ExecuteNonQuery("DELETE FROM PxeHoldingQueue");
				foreach(int s in servers)
				{
					this.Database.ExecuteInsertP("PxeHoldingQueue", new string[] { "Computer_Idn" }, new object[] { s });
				}
				return true;
			}
			catch( Exception e )
			{
				ProcessException( e );
				return false;
			}
		}
		#endregion

		#region IDbApi Members
		public void CreateDatabase(string connection, string coreName, string xmlFile, bool isRollup)
		{
			// Always drop and re-create all tables.
			CyviViaDatabase.Open(connection, coreName);
			this.Database.IsRollup = isRollup;

			System.Collections.ArrayList childSchemaFiles = new System.Collections.ArrayList();

			// primary schema files must be done first.
			if( xmlFile.ToLower().IndexOf( PrimarySchemaFile ) != -1 )
			{
				try
				{
					string pattern = "%" + PrimarySchemaFile + "%";
					object[] optional_parms = new object[] { pattern };
					// This runs before DropTablesInXML, so the stored list of the other schema
					// files is read before the primary tables are dropped and recreated.
					DataTable dt = CyviViaDatabase.Get().ExecuteDataTableP("SELECT DISTINCT(XMLFile) FROM METASCHEMAS WHERE LOWER(XMLFile) NOT LIKE ?", optional_parms);
					if (dt != null && dt.Rows.Count > 0)
					{
						for(int i = 0; i < dt.Rows.Count; i++)
						{
							if(dt.Rows[i][0] != null)
							{
								childSchemaFiles.Add(dt.Rows[i][0].ToString());
							}
						}
					}
				}
				catch(Exception)
				{
					// ignoring the exception on schema upgrade. The xml parsing
					// will generate the errors on this schema when it process
					// the 'broken' xml file. The reason this could fail, is because
					// no schemas have been created yet
				}
			}

			try
			{
				this.Database.DropTablesInXML(xmlFile);
				this.Database.Create(xmlFile);

				// Each child schema is recreated only if its file still exists at the stored path;
				// missing files are skipped without notice.
				foreach( string s in childSchemaFiles )
				{
					if( File.Exists( s ) )
						this.Database.Create(s);
				}
			}
			finally
			{
				// Closes the database opened at the start of this method.
				CyviViaDatabase.Close();
			}
		}

		#endregion
	}
}//end namespace
