/*
 * Stores and reads software-distribution policy data: policy configurations, the targets under
 * each configuration, and the users, LDAP servers, saved queries and devices linked to targets,
 * plus per-device and per-user delivery status rows. Writes are single statements that report true
 * or a new row id. Reads come as single-row lookups or as FindFirst/FindNext pairs: FindFirst
 * loads a whole result into a per-family cursor holder, each FindNext hands back one row, and the
 * holder is released at the end or on error. Failures are caught, logged and turned into false, -1
 * or 0. Scope-aware methods set the console user on the data-access layer and filter devices by
 * its scope ids, and static helpers resolve saved device queries and device groups into computer
 * id lists.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Collections;
using System.Text;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for APMAPI.
	/// </summary>
	/// <summary xml:lang="de">
	/// Zusammenfassung für APMAPI.
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("A84C68A4-92C7-4916-B59B-48D346DED455")]	// ComVisible expose this to COM, which is only for client application management
	public class APMAPI : IAPMDBAPI
	{
		/// <summary>
		/// Returned through errRet by GetUser and by the FindFirstPolicyFor... methods that take an
		/// errRet, when the lookup throws while the database still reports CanAccess as true.
		/// </summary>
		private const int ERROR_USER_NOT_FOUND = 33554433;
		/// <summary>
		/// Returned through errRet when CanAccess is false on the database used, or when creating
		/// or disposing the fresh connection itself fails.
		/// </summary>
		private const int ERROR_SERVER_NOT_RESPONDING = 33554444;

		/// <summary>
		/// Connection given to a constructor. The parameterless constructor leaves it null, and the
		/// Database property then falls back to the static Get() on every access.
		/// </summary>
		CyviViaDatabase _database;
		/// <summary>
		/// Message of the latest exception passed to ProcessException; each call overwrites it, so
		/// only the most recent failure is kept.
		/// </summary>
		string _sLastException;
		/// <summary>
		/// Each ThreadTable below holds the loaded result of one FindFirst/FindNext family.
		/// FindFirst stores a DataTable through Get().Table, FindNext walks it with IsEnd and
		/// GetNextRow, and Release is called at the end or on error. Starting a FindFirst again
		/// replaces the rows of an unfinished walk of the same family.
		/// </summary>
		ThreadTable _policyCfgTable = new ThreadTable();
		ThreadTable _userTable = new ThreadTable();
		/// <summary>
		/// PurgePolTargets walks this same holder, so a FindFirstPolTarget call made while a purge
		/// runs replaces the rows the purge is iterating.
		/// </summary>
		ThreadTable _policyTargetTable = new ThreadTable();
		/// <summary>
		/// Shared by the plain target-user readers and the with-status target-user readers, so the
		/// two walks cannot be interleaved: each FindFirst replaces the other's rows.
		/// </summary>
		ThreadTable _tgUserTable = new ThreadTable();
		/// <summary>
		/// Id of the last user or device handed out by the with-status readers, used to skip the
		/// older status rows of the same id. FindFirstTgUserWithStatus and
		/// FindFirstTgMachineWithStatus both reset it to -1 and both readers update it, so a user
		/// walk and a device walk must not run interleaved.
		/// </summary>
		int lastReturnedUserWithStatus = -1;
		ThreadTable _distTgUserTable = new ThreadTable();
		ThreadTable _ldapServerTable = new ThreadTable();
		ThreadTable _queryTable = new ThreadTable();
		/// <summary>
		/// Filled by both FindFirstPolicyForLDAPQuery and FindFirstPolicyForDBQuery and read by
		/// FindNextPolicyForQuery; DeleteQuery walks it while deleting targets.
		/// </summary>
		ThreadTable _policyForTargetTable = new ThreadTable();
		/// <summary>
		/// Used by FindFirstTgMachine/FindNextTgMachine and also by the with-status device readers,
		/// so starting one replaces the other's rows.
		/// </summary>
		ThreadTable _tgMachineTable = new ThreadTable();
		/// <summary>
		/// Status readers by configuration, by device and by user; FindFirstStatusFromCfg and
		/// FindFirstStatusFromCfgInScope both fill this first holder and share
		/// FindNextStatusFromCfg.
		/// </summary>
		ThreadTable _statusFromCfgTable = new ThreadTable();
		ThreadTable _statusFromMachTable = new ThreadTable();
		ThreadTable _statusFromUserTable = new ThreadTable();

		public APMAPI()
		{}

		/// <summary>
		/// Used when the connection string is known.
		/// </summary>
		/// <summary xml:lang="de">
		/// Wird bei bekanntem Verbindungsstring verwendet.
		/// </summary>
		/// <param name="connectionString">Verbindungszeichenkette zur Datenbank</param>
		public APMAPI( string connectionString )
		{
			// Keeps the connection opened from the string for every call on this instance instead
			// of the shared one returned by Get().
			_database = CyviViaDatabase.NewOpen( connectionString );
		}

		/// <summary>
		/// Used when the connection string is known.
		/// </summary>
		/// <summary xml:lang="de">
		/// Wird bei bekanntem Verbindungsstring verwendet.
		/// </summary>
		/// <param name="database">database</param>
		public APMAPI( CyviViaDatabase database )
		{
			// Nothing here checks the argument, and a null one behaves like the parameterless
			// constructor because the Database property then falls back to Get().
			_database = database;
		}

		CyviViaDatabase Database
		{
			get
			{
				// The fallback is evaluated on each access, so every call on an instance without
				// its own connection goes to whatever object Get() returns at that moment.
				if ( _database == null )
					return CyviViaDatabase.Get();

				return _database;
			}
		}

		/// <summary>
		/// Gets an array of computerIds resulting from the execution of the DB query indicated by dbQueryId.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt einen Array der ComputerIds zurück, deren Ergebnis das Ausführen der betreffenden DB-Anfrage im Parameter dbQueryId ist.
		/// </summary>
		[MTAThread]
		public int GetMachines( int dbQueryId, out int[] computerIds )
		{
			// Returns the number of computer ids found, or -1 on failure with computerIds left
			// null. The three-argument overload is reached with userId -1, so no console user is
			// set before the SQL is built.
			return ResolveDbQueryMachines( Database, dbQueryId, out computerIds );
		}

		/// <summary>
		/// Gets an array of computerIds associated with the device group as indicated by groupId.
		/// </summary>
		/// <summary xml:lang="de">	
		/// Gibt einen Array der ComputerIds zurück, die dieser Devicegruppe, die im Parameter groupId angegeben werden, zugewiesen sind.
		/// </summary>
		[MTAThread]
		public int GetDeviceGroupMachines( int groupId, out int[] computerIds )
		{
			// Includes members of every descendant group found through ParentCustomGroup_Idn, not
			// only direct members; returns the number of distinct ids, or -1 on failure.
			return ResolveDeviceGroupMachines( Database, groupId, out computerIds );
		}

		/// <summary>
		/// Inserts a cfgData row into APM_POLICY_CFG.
		/// </summary>
		/// <summary xml:lang="de">
		/// Fügt cfgData als neue Zeile in APM_POLICY_CFG ein.
		/// </summary>
		/// <param name="cfgData">cfgData as POLICY_CFG_DATA</param>
		/// <returns>cfg id on success (>0); status otherwise</returns>
		/// <returns xml:lang="de">Konfigurationskennung bei Erfolg (>0); sonst Status</returns>
		[MTAThread]
		public int AddPolicyConfiguration( POLICY_CFG_DATA cfgData )
		{
			try
			{
				// ExecuteInsertP takes the columns and values as parallel arrays, so the two must
				// stay in the same order. Its result, the new APM_POLICY_CFG_IDN per the doc
				// comment, is handed straight back; polcfgid in cfgData is not written, because
				// the key comes from the insert.
				return Database.ExecuteInsertP( "APM_POLICY_CFG", new string[] { "POLICY_GUID",
					"POLICY_NAME", 
					"POLICY_INFO", 
					"POLICY_PKG_TYPE",
					"POLICY_CAT", 
					"POLICY_CMD_LINE"}, 
					new object[] { cfgData.polguid, 
									cfgData.polCfgName, 
									cfgData.polCfgInfo, 
									cfgData.polType, 
									cfgData.polCat, 
									cfgData.cmdLine } );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				// -1 marks failure to the caller; the exception message has been kept by
				// ProcessException.
				return -1;
			}
		}

		protected void ProcessException( Exception exp )
		{
			// Logs the full exception text and keeps only the message. It does not rethrow, so
			// every caller must return its own failure value afterwards.
			RollingLog.Log("Exception: " + exp );
			_sLastException = exp.Message;
		}

		
		/// <summary>
		/// Deletes an cfgData row from APM_POLICY_CFG.
		/// </summary>
		/// <summary xml:lang="de">
		/// Entfernt eine cfgData Zeile aus APM_POLICY_CFG.
		/// </summary>
		/// <param name="cfgid">Configuration Id to delete or cfgData to delete from APM_POLICY_CFG</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeletePolicyConfiguration( int cfgid )
		{
			// PurgePolTargets runs first so each target's device and user link rows and the target
			// rows are removed before the configuration row they point to.
			try
			{
				// Delete all policy targets for this cfg
				if ( !PurgePolTargets( cfgid ) )
					return false;

				// Now delete the configuration
				Database.ExecuteNonQueryP( "DELETE from APM_POLICY_CFG WHERE APM_POLICY_CFG_IDN = ?",
					-1, new object [] { cfgid } );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Shared by every lookup that reads whole APM_POLICY_CFG rows. Text columns are trimmed,
		/// so fixed-width padding never reaches callers, and a DBNull text column becomes an empty
		/// string through ToString. A DBNull id makes Convert.ToInt32 throw InvalidCastException,
		/// which the callers' catch blocks turn into false.
		/// </summary>
		private bool FillPolicyConfigFromRow( DataRow row, ref POLICY_CFG_DATA cfgData )
		{
			if ( row == null )
				return false;

			cfgData.polguid = row["POLICY_GUID"].ToString().Trim();
			cfgData.polCfgName = row["POLICY_NAME"].ToString().Trim();
			cfgData.polCfgInfo = row["POLICY_INFO"].ToString().Trim();
			cfgData.polType = row["POLICY_PKG_TYPE"].ToString().Trim();
			cfgData.polCat = row["POLICY_CAT"].ToString().Trim();
			cfgData.cmdLine = row["POLICY_CMD_LINE"].ToString().Trim();
			cfgData.polcfgid = Convert.ToInt32(row["APM_POLICY_CFG_IDN"]);
			return true;
		}

		/// <summary>
		/// Gets the given cfgData row from APM_POLICY_CFG.
		/// </summary>
		/// <param name="cfgid">Configuration id for the cfg row</param>
		/// <param name="cfgData">cfg value structure. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		internal bool InnerGetPolicyConfiguration( CyviViaDatabase database,
			int cfgid, ref POLICY_CFG_DATA cfgData )
		{
			//	Don't return an error if no rows are found, so all caller's code will not have to handle
			//	exceptional condition of no row found.

			DataRow row = database.ExecuteRowP( "SELECT * from APM_POLICY_CFG where APM_POLICY_CFG_IDN = ?",
				new object[] { cfgid } );

			// A missing id returns false with cfgData left as the caller passed it in. Database
			// errors are not caught here; they propagate to GetPolicyConfiguration's catch.
			if ( row == null )
				return false;

			return FillPolicyConfigFromRow( row, ref cfgData );
		}

		/// <summary>
		/// Gets the given cfgData row from APM_POLICY_CFG by Id.
		/// </summary>
		/// <param name="cfgid">Configuration id for the cfg row</param>
		/// <param name="cfgData">cfg value structure. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetPolicyConfiguration( int cfgid, out POLICY_CFG_DATA cfgData )
		{
			//	Callers need to handle checking (false) return code.
			//	It is much easier on them than checking for the empty struct they now have to check for.
			
			cfgData = new POLICY_CFG_DATA();
			
			try
			{
				// Uses the Database property, this instance's connection or the shared one, unlike
				// GetPolicyCfgByName, which opens a fresh connection.
				return InnerGetPolicyConfiguration( Database, cfgid, ref cfgData );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
			}

			return false;
		}

		/// <summary>
		/// Gets the given cfgData row from APM_POLICY_CFG by name.
		/// </summary>
		/// <param name="sPolicyName">Configuration name</param>
		/// <param name="cfgData">cfg value structure. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetPolicyCfgByName( string sPolicyName, out POLICY_CFG_DATA cfgData )
		{
			// Create a new db due to .Net threading limitations... 

			cfgData = new POLICY_CFG_DATA();

			try
			{
				// The using block disposes the fresh connection on every path, including the early
				// false return and an exception.
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					//	Don't return an error if no rows are found, so all caller's code will not have to handle
					//	exceptional condition of no row found.

					DataRow row = database.ExecuteRowP( "SELECT * from APM_POLICY_CFG where POLICY_NAME = ?",
						new object[] { sPolicyName } );
					
					if ( row == null )
					{
						return false;
					}

					return FillPolicyConfigFromRow( row, ref cfgData );
				}
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the specified cfgData row from APM_POLICY_CFG by policy guid.
		/// </summary>
		/// <param name="sGuid">Configuration policy guid</param>
		/// <param name="cfgData">cfg value structure. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetPolicyCfgByGuid( string sGuid, out POLICY_CFG_DATA cfgData )
		{
			cfgData = new POLICY_CFG_DATA();

			// Reads through the Database property rather than a fresh connection, unlike the
			// by-name lookup; the guid is compared as passed through a parameter.
			try
			{
				//	Don't return an error if no rows are found, so all caller's code will not have to handle
				//	exceptional condition of no row found.

				DataRow row = Database.ExecuteRowP( "SELECT * from APM_POLICY_CFG where POLICY_GUID = ?",
					new object[] { sGuid } );
				
				if ( row == null )
				{
					return false;
				}

				return FillPolicyConfigFromRow( row, ref cfgData );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Updates the cfgData row into APM_POLICY_CFG. The query is chosen based on the cfgid of cfgData
		/// </summary>
		/// <summary xml:lang="de">
		/// Updated eine Zeile von cfgData in APM_POLICY_CFG. Die Abfrage wird basierend auf der cfgid von cfgData gewählt
		/// </summary>
		/// <param name="cfgData">cfg value structure</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool ModifyPolicyConfiguration( POLICY_CFG_DATA cfgData )
		{
			try
			{
				// The row is chosen by cfgData.polcfgid, passed as the key argument. Every listed
				// column is overwritten, so a caller changing one field must fill the others
				// first, for example from GetPolicyConfiguration.
				Database.ExecuteUpdateP( "APM_POLICY_CFG", new string[] 
			{ "POLICY_GUID", 
			"POLICY_NAME", "POLICY_INFO", "POLICY_PKG_TYPE", "POLICY_CAT", "POLICY_CMD_LINE"}, 
					new object[] { cfgData.polguid, 
									cfgData.polCfgName, 
									cfgData.polCfgInfo, 
									cfgData.polType, 
									cfgData.polCat, 
									cfgData.cmdLine } , cfgData.polcfgid );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the first row in APM_POLICY_CFG.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Zeile in APM_POLICY_CFG zurück.
		/// </summary>
		/// <param name="cfgData">cfgData structure. (out)</param>
		/// <returns>true on success, false if there are no more rows (or error)</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt (oder ein Fehler auftrat)</returns>
		[MTAThread]
		public bool FindFirstPolicyConfiguration( out POLICY_CFG_DATA cfgData )
		{
			try
			{
				// Loads the whole table, ordered by id, in one query and reuses
				// FindNextPolicyConfiguration for the first row, so an empty table gives false and
				// releases the holder at once.
				_policyCfgTable.Get().Table =
					Database.ExecuteDataTable( "SELECT * from APM_POLICY_CFG order by APM_POLICY_CFG_IDN" );

				return FindNextPolicyConfiguration( out cfgData );
			}
			catch( Exception exp )
			{
				// Release on failure so a later FindNext does not walk rows left from an earlier
				// call.
				_policyCfgTable.Release();
				cfgData = new POLICY_CFG_DATA();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the next row in APM_POLICY_CFG.
		/// </summary>
		/// <summary xml:lang="de">
		/// Holt die nächste Zeile in APM_POLICY_CFG.
		/// </summary>
		/// <param name="cfgData">cfgData structure. (out)</param>
		/// <returns>true on success, false otherwise (end of record found, or error)</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch (Ende der Datensätze oder ein Fehler aufgetreten)</returns>
		[MTAThread]
		public bool FindNextPolicyConfiguration( out POLICY_CFG_DATA cfgData )
		{
			cfgData = new POLICY_CFG_DATA();
			try
			{
				// Check for exiting at the top, instead of at the bottom.  This makes sure the last result is
				// preserved if the caller calls out again.
				if ( _policyCfgTable.Get().IsEnd )
				{
					_policyCfgTable.Release();
					return false;
				}

				DataRow row = _policyCfgTable.Get().GetNextRow();

				return FillPolicyConfigFromRow( row, ref cfgData );
			}
			catch( Exception exp )
			{
				_policyCfgTable.Release();
				// Unlike the FindFirst methods, errors here are only logged and not passed to
				// ProcessException, so the last-exception message is not updated.
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Associate the userid with the policy target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Verbindet die "userid" mit der Policy target.
		/// </summary>
		/// <param name="poltgid">poltgid</param>
		/// <param name="userid">userid</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool AddTargetUser( int poltgid, int userid )
		{
			try
			{
				// Inserts the link row directly by the two keys; any database error, such as a
				// rejected key, is caught below and reported as false.
				Database.ExecuteNonQueryP( "Insert into APM_POL_TG_USERS (APM_TG_POLICIES_IDN, APM_POLICY_USERS_IDN) values (?, ?)", 
					-1, new object[] { poltgid, userid } );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Deletes an association between target and user using the associated database keys.
		/// </summary>
		/// <summary xml:lang="de">
		/// Löscht eine Zuordnung zwischen Policy Ziel und Benutzer mit Hilfe der beteiligten Tabellendatenschlüssel.
		/// </summary>
		/// <param name="poltgid">poltgid</param>
		/// <param name="userid">userid</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeleteTgUser( int poltgid, int userid )
		{
			try
			{
				// The link row is deleted before the user row it refers to. The second statement
				// removes the user from APM_POLICY_USERS entirely, so linking the same name to a
				// target again later needs a new id from AddUser.
				Database.ExecuteNonQueryP( "DELETE FROM APM_POL_TG_USERS WHERE APM_TG_POLICIES_IDN = ? AND APM_POLICY_USERS_IDN = ?",
					-1, new object[] { poltgid, userid } );

				// Remove the user altogether
				Database.ExecuteNonQueryP( "DELETE FROM APM_POLICY_USERS WHERE APM_POLICY_USERS_IDN = ?",
					-1, new object[] { userid } );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets a user by name. 
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt einen Benutzer anhand des namens zurück.
		/// </summary>
		/// <param name="tszDFQUsername">user name</param>
		/// <param name="apmUserData">user structure as USER_APM_DATA. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetUser( string tszDFQUsername, out USER_APM_DATA apmUserData, out int errRet )
		{
			// The inner overload catches its own exceptions, so this catch only sees failures
			// creating or disposing the fresh connection, which become ERROR_SERVER_NOT_RESPONDING
			// with an empty struct.
			errRet = 0;
			try
			{
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
					return GetUser( database, tszDFQUsername, out apmUserData, out errRet );
			}
			catch
			{
				errRet = ERROR_SERVER_NOT_RESPONDING;
				apmUserData = new USER_APM_DATA();
				return false;
			}
		}

		protected bool GetUser( CyviViaDatabase myDb, string tszDFQUsername, out USER_APM_DATA apmUserData, out int errRet )
		{
			// Three outcomes go out through errRet: found gives true and 0; not found while the
			// database answers gives false and 0; not found with CanAccess false gives false and
			// ERROR_SERVER_NOT_RESPONDING.
			apmUserData = new USER_APM_DATA();
			errRet = 0;

			try
			{
				bool res = ApmLdapObjectGetUser( myDb, tszDFQUsername, out apmUserData );

				if ( !res )
				{
					if ( !myDb.CanAccess )
						// This shouldn't happen as we've exhausted connections before this point, but to fix this
						// would require a large change in logic
						errRet = ERROR_SERVER_NOT_RESPONDING;
				}

				return res;
			}
			catch( Exception exp )
			{
				// An exception maps to ERROR_USER_NOT_FOUND while CanAccess is still true,
				// otherwise to the not-responding code.
				if ( myDb.CanAccess )
					errRet = ERROR_USER_NOT_FOUND;
				else
					errRet = ERROR_SERVER_NOT_RESPONDING;
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets a user by Id.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt einen Benutzer anhand einer Kennung zurück.
		/// </summary>
		/// <param name="uId">user id</param>
		/// <param name="apmUserData">user structure as USER_APM_DATA. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetUserByID( int uId, out USER_APM_DATA apmUserData )
		{
			apmUserData = new USER_APM_DATA();

			try
			{
				// Only the name and id are filled; objectType stays at its default, unlike
				// ApmLdapObjectGetUser, which also reads OBJECT_TYPE.
				DataRow row = Database.ExecuteRowP( "SELECT * FROM APM_POLICY_USERS WHERE APM_POLICY_USERS_IDN = ?",
					new object[] { uId } );
				
				if ( row == null )
				{
					return false;
				}
			
				apmUserData.szUserName = row["USER_NAME"].ToString().Trim();
				apmUserData.user_dbid = Convert.ToInt32(row["APM_POLICY_USERS_IDN"]);

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Shared by AddMachine and AddUser. ApmPolicyUsersAdd returns the existing id when the
		/// name is already stored, so adding the same name twice gives the same id and the second
		/// type is ignored; -1 reports a failure.
		/// </summary>
		int AddObjectToUserPolicyTable( string fqn, LDAP_OBJECT_TYPE objectType )
		{
			try
			{
				return ApmPolicyUsersAdd( Database, fqn, objectType );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return -1;
			}
		}

		/// <summary>
		/// Inserts a user row into APM_POLICY_USERS.
		/// </summary>
		/// <summary xml:lang="de">
		/// Fügt eine Benutzer-Zeile in APM_POLICY_USERS ein.
		/// </summary>
		/// <param name="fqMachineName">computer name to add</param>
		/// <returns>new id on success (>0); status otherwise</returns>
		/// <returns xml:lang="de">neue Kennung bei Erfolg (>0); sonst Status</returns>
		[MTAThread]
		public int AddMachine( string fqMachineName )
		{
			// Machines and users share APM_POLICY_USERS and differ only in OBJECT_TYPE, and the
			// existing-row lookup matches by name alone, so a machine and a user with the same
			// name resolve to one row.
			return AddObjectToUserPolicyTable( fqMachineName, LDAP_OBJECT_TYPE.MACHINE );
		}

		/// <summary>
		/// Inserts a user row into APM_POLICY_USERS.
		/// </summary>
		/// <summary xml:lang="de">
		/// Fügt eine Benutzer-Zeile in APM_POLICY_USERS ein.
		/// </summary>
		/// <param name="fqdnUsername">username to add</param>
		/// <returns>new id on success (>0); status otherwise</returns>
		/// <returns xml:lang="de">neue Kennung bei Erfolg (>0); sonst Status</returns>
		[MTAThread]
		public int AddUser( string fqdnUsername )
		{
			return AddObjectToUserPolicyTable( fqdnUsername, LDAP_OBJECT_TYPE.USER );
		}

		/// <summary>
		/// Fills only id and name; objectType stays at its default. A DBNull id throws, which
		/// FindNextUser catches and turns into false.
		/// </summary>
		private bool FillUserFromRow( DataRow row, ref USER_APM_DATA apmUserData )
		{
			if ( row == null )
				return false;

			apmUserData.user_dbid = Convert.ToInt32(row["APM_POLICY_USERS_IDN"]);
			apmUserData.szUserName = row["USER_NAME"].ToString().Trim();
			return true;
		}

		/// <summary>
		/// Gets the first row in APM_POLICY_USERS.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Zeile von APM_POLICY_USERS zurück.
		/// </summary>
		/// <param name="apmUserData">user structure to buffer fetched data, as USER_APM_DATA. (out)</param>
		/// <returns>true on success, false if there are no rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstUser( out USER_APM_DATA apmUserData )
		{
			try
			{
				// Same loading pattern as FindFirstPolicyConfiguration, over APM_POLICY_USERS
				// ordered by id.
				_userTable.Get().Table =
					Database.ExecuteDataTable( "SELECT * from APM_POLICY_USERS order by APM_POLICY_USERS_IDN" );
				
				return FindNextUser( out apmUserData );
			}
			catch( Exception exp )
			{
				_userTable.Release();
				apmUserData = new USER_APM_DATA();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the next row in APM_POLICY_USERS.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Zeile von APM_POLICY_USERS zurück.
		/// </summary>
		/// <param name="apmUserData">user structure to buffer fetched data, as USER_APM_DATA. (out)</param>
		/// <returns>true on success, false if there are no rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextUser( out USER_APM_DATA apmUserData )
		{
			apmUserData = new USER_APM_DATA();
			
			try
			{
				if ( _userTable.Get().IsEnd )
				{
					_userTable.Release();
					return false;
				}

				DataRow row = _userTable.Get().GetNextRow();

				return FillUserFromRow( row, ref apmUserData );
			}
			catch( Exception exp )
			{
				_userTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Deletes the given user row from APM_POLICY_USERS.
		/// </summary>
		/// <summary xml:lang="de">
		/// Löscht die gegebene Zeile von APM_POLICY_USERS.
		/// </summary>
		/// <param name="userid">user to delete</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeleteUser( int userid )
		{
			// Link rows are removed first so no APM_POL_TG_USERS row refers to the deleted user.
			// If the second statement fails, the links are already gone and false is returned.
			try
			{
				// First remove this user from any targets
				Database.ExecuteNonQueryP( "DELETE from APM_POL_TG_USERS WHERE APM_POLICY_USERS_IDN = ?",
					-1, new object[] { userid } );

				// Now remove the user altogether
				Database.ExecuteNonQueryP( "DELETE from APM_POLICY_USERS WHERE APM_POLICY_USERS_IDN = ?",
					-1, new object[] { userid } );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Inserts a target row into APM_TG_POLICIES.
		/// </summary>
		/// <summary xml:lang="de">
		/// Fügt eine Policy target Zeile in APM_TG_POLICIES ein.
		/// </summary>
		/// <param name="polTargetData">polTargetData to add</param>
		/// <returns>new id on success (>0); status otherwise</returns>
		/// <returns xml:lang="de">neue Kennung bei Erfolg (>0); sonst Status</returns>
		[MTAThread]
		public int AddTarget( POLICY_TARGET_DATA polTargetData )
		{
			try
			{
				// The created date arrives as a TimeT number and is converted to DateTime for the
				// column. The global:: qualifier is needed because this class has a Database
				// property, which would otherwise hide the Database type. poltgid in the argument
				// is not used; the new id comes back as the result.
				int ret = Database.ExecuteInsertP( "APM_TG_POLICIES", 
					new string[] { "APM_POLICY_CFG_IDN", "POLICY_TG_NAME", "POLICY_TG_DATE_CREATED", 
									 "POLICY_TG_TYPE", "POLICY_TG_FREQUENCY", "POLICY_TG_INTERVAL",
									 "TARGET_TYPE", "LDAP_QUERY_DBID", "MACH_QUERY_DBID", "DEVICE_GROUP_DBID",
									 "CONSOLEUSER_IDN" }, 
					new object[] { polTargetData.polcfgid, polTargetData.szPolName, 
										global::CyviVia.ManagementSuite.Database.Database.TimeTToDateTime( polTargetData.poldatecreated ), 
									    polTargetData.poltype, polTargetData.polfreq, 
										polTargetData.polinterval,
									    polTargetData.target_type, polTargetData.ldap_query_dbid, 
										polTargetData.mach_query_dbid, polTargetData.device_group_dbid,
										polTargetData.consoleuser_dbid } );

				return ret;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return -1;
			}
		}

		/// <summary>
		/// Reverses AddTarget's column list: the stored DateTime is turned back into a TimeT
		/// number. Every integer column goes through Convert.ToInt32, so a DBNull in any of them
		/// throws, and GetTarget then returns false.
		/// </summary>
		private bool FillTargetDataFromRow( DataRow row, ref POLICY_TARGET_DATA polTargetData )
		{
			if ( row == null )
				return false;

			polTargetData.polcfgid = Convert.ToInt32(row["APM_POLICY_CFG_IDN"]);
			polTargetData.szPolName = row["POLICY_TG_NAME"].ToString().Trim();
			DateTime tt = Convert.ToDateTime(row["POLICY_TG_DATE_CREATED"]);
			polTargetData.poldatecreated = global::CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT( tt );
			polTargetData.poltype = Convert.ToInt32(row["POLICY_TG_TYPE"]);
			polTargetData.polfreq = Convert.ToInt32(row["POLICY_TG_FREQUENCY"]);
			polTargetData.polinterval = Convert.ToInt32(row["POLICY_TG_INTERVAL"]);
			polTargetData.target_type = Convert.ToInt32(row["TARGET_TYPE"]);
			polTargetData.ldap_query_dbid = Convert.ToInt32(row["LDAP_QUERY_DBID"]);
			polTargetData.mach_query_dbid = Convert.ToInt32(row["MACH_QUERY_DBID"]);
			polTargetData.device_group_dbid = Convert.ToInt32(row["DEVICE_GROUP_DBID"]);
			polTargetData.poltgid = Convert.ToInt32(row["APM_TG_POLICIES_IDN"]);
			polTargetData.consoleuser_dbid = Convert.ToInt32(row["CONSOLEUSER_IDN"]);
			return true;
		}

		/// <summary>
		/// Gets the given target row from APM_TG_POLICIES.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die angegebene Policy target Zeile von APM_TG_POLICIES zurück in der polTargetData struct zurück.
		/// </summary>
		/// <param name="poltargetid">poltargetid</param>
		/// <param name="polTargetData">polTargetData structure. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetTarget( int poltargetid, out POLICY_TARGET_DATA polTargetData )
		{
			polTargetData = new POLICY_TARGET_DATA();
			try
			{
				DataRow row = Database.ExecuteRowP( "SELECT * from APM_TG_POLICIES where APM_TG_POLICIES_IDN = ?",
					new object[] { poltargetid } );

				if ( row == null )
					return false;

				return FillTargetDataFromRow( row, ref polTargetData );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Updates the given target row in APM_TG_POLICIES.
		/// </summary>
		/// <summary xml:lang="de">
		/// Updatet die angegebene Policy target Zeile in APM_TG_POLICIES zurück in der polTargetData struct zurück.
		/// </summary>
		/// <param name="polTargetData">polTargetData structure</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool UpdateTarget( POLICY_TARGET_DATA polTargetData )
		{
			try
			{
				// Keyed by polTargetData.poltgid and writes all eleven columns, including
				// CONSOLEUSER_IDN, which the device policy lookups filter on, so the struct must
				// be fully filled before the call.
				Database.ExecuteUpdateP( "APM_TG_POLICIES", new string[] 
			{ "APM_POLICY_CFG_IDN", "POLICY_TG_NAME", "POLICY_TG_DATE_CREATED", "POLICY_TG_TYPE", "POLICY_TG_FREQUENCY", "POLICY_TG_INTERVAL",
				  "TARGET_TYPE", "LDAP_QUERY_DBID", "MACH_QUERY_DBID", "DEVICE_GROUP_DBID", "CONSOLEUSER_IDN"}, 
					new object[] { polTargetData.polcfgid, polTargetData.szPolName, global::CyviVia.ManagementSuite.Database.Database.TimeTToDateTime( polTargetData.poldatecreated ), 
									 polTargetData.poltype, polTargetData.polfreq, polTargetData.polinterval,
				     				 polTargetData.target_type, polTargetData.ldap_query_dbid, polTargetData.mach_query_dbid, polTargetData.device_group_dbid,
									 polTargetData.consoleuser_dbid } , polTargetData.poltgid);
				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Deletes an cfgData row from APM_POLICY_CFG.
		/// </summary>
		/// <summary xml:lang="de">
		/// Entfernt eine cfgData Zeile aus APM_POLICY_CFG.
		/// </summary>
		/// <param name="targetid">Policy target Id to delete</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeletePolTarget( int targetid )
		{
			try
			{
				// Children before parent: device links, then user links, then the target row, so
				// no link row is left pointing at a removed target. Unlike DeleteTgUser, the
				// users' own APM_POLICY_USERS rows are kept.
				Database.ExecuteNonQueryP( "DELETE from APM_POL_TG_MACHS WHERE APM_TG_POLICIES_IDN = ?",
					-1, new object [] { targetid } );

				Database.ExecuteNonQueryP( "DELETE from APM_POL_TG_USERS WHERE APM_TG_POLICIES_IDN = ?",
					-1, new object [] { targetid } );

				Database.ExecuteNonQueryP( "DELETE from APM_TG_POLICIES WHERE APM_TG_POLICIES_IDN = ?",
					-1, new object [] { targetid } );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Deletes all the targets in a policy
		/// </summary>
		/// <param name="polcfgid">Policy ID to delete</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool PurgePolTargets( int polcfgid )
		{
			try
			{
				POLICY_TARGET_DATA polTargetData;

				// The loop walks _policyTargetTable, which was loaded before any delete, so
				// removing rows from the database does not disturb the iteration; it stops at the
				// first failed delete.
				bool ret = FindFirstPolTarget( polcfgid, out polTargetData );
				while ( ret == true )
				{
					if ( DeletePolTarget( polTargetData.poltgid ) == false )
						return false;		// FindFirstPolTarget should release
					ret = FindNextPolTarget( out polTargetData );
				}

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the first policy target from a policy configuration
		/// </summary>
		/// <summary xml:lang="de">
		/// Holt die erste Policy Ziel für die angegebene Policykonfiguration.
		/// </summary>
		/// <param name="polcfgid">polcfgid</param>
		/// <param name="polTargetData">polTargetData structure. (out)</param>
		/// <returns>true on success, false if there are no rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstPolTarget( int polcfgid, out POLICY_TARGET_DATA polTargetData )
		{
			try
			{
				// Limited to one configuration and ordered by target id; PurgePolTargets relies on
				// this pair to visit every target of a configuration.
				_policyTargetTable.Get().Table =
					Database.ExecuteDataTableP( "SELECT * FROM APM_TG_POLICIES WHERE APM_POLICY_CFG_IDN = ? order by APM_TG_POLICIES_IDN",
						new object[] { polcfgid } );
				
				return FindNextPolTarget( out polTargetData );
			}
			catch( Exception exp )
			{
				_policyTargetTable.Release();
				polTargetData = new POLICY_TARGET_DATA();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the next policy target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Holt die nächste Policy Ziel.
		/// </summary>
		/// <param name="polTargetData">polTargetData structure. (out)</param>
		/// <returns>true on success, false if there are no rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextPolTarget( out POLICY_TARGET_DATA polTargetData )
		{
			polTargetData = new POLICY_TARGET_DATA();
			
			try
			{
				if ( _policyTargetTable.Get().IsEnd )
				{
					_policyTargetTable.Release();
					return false;
				}

				DataRow row = _policyTargetTable.Get().GetNextRow();

				return FillTargetDataFromRow( row, ref polTargetData );
			}
			catch( Exception exp )
			{
				_policyTargetTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first USER_APM_DATA struct for users associated with the given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Policy Ziel "Machinendaten" Struktur der Benutzer der angegebenen Policy zurück.
		/// </summary>
		/// <param name="poltgid">The policy target id</param>
		/// <param name="apmUserData">A USER_APM_DATA structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more users assigned to this target or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstTgUser( int poltgid, out USER_APM_DATA apmUserData )
		{
			// Locks the instance while the shared _tgUserTable is replaced and the first row read.
			// FindNextTgUser takes the same lock, and a Monitor lock is re-entrant, so the nested
			// call does not block.
			lock( this )
			{
				try
				{
					// The inner join to APM_POLICY_USERS gives each row its name and OBJECT_TYPE;
					// a link whose user row no longer exists produces no row.
					_tgUserTable.Get().Table =
						Database.ExecuteDataTableP( @"SELECT APM_POLICY_USERS.APM_POLICY_USERS_IDN, APM_POLICY_USERS.USER_NAME, APM_POLICY_USERS.OBJECT_TYPE
																			FROM APM_POL_TG_USERS, APM_POLICY_USERS 
																			WHERE APM_TG_POLICIES_IDN = ? AND 
																			APM_POL_TG_USERS.APM_POLICY_USERS_IDN = APM_POLICY_USERS.APM_POLICY_USERS_IDN 
																			ORDER BY APM_POLICY_USERS.APM_POLICY_USERS_IDN",
							new object[] { poltgid } );
					return FindNextTgUser( out apmUserData );
				}
				catch( Exception exp )
				{
					_tgUserTable.Release();
					apmUserData = new USER_APM_DATA();
					ProcessException( exp );
					RollingLog.Log( "FindFirstTgUser: exiting, {0}", exp.ToString() );
					return false;
				}
			}
		}

		/// <summary>
		/// OBJECT_TYPE is cast to LDAP_OBJECT_TYPE without a range check, so a stored value outside
		/// the enum passes through unchanged.
		/// </summary>
		private bool FillTgUserDataFromRow( DataRow row, ref USER_APM_DATA apmData )
		{
			if ( row == null )
				return false;

			apmData.user_dbid = Convert.ToInt32(row["APM_POLICY_USERS_IDN"]);
			apmData.szUserName = row["USER_NAME"].ToString().Trim();
			apmData.objectType = (LDAP_OBJECT_TYPE) Convert.ToInt32(row["OBJECT_TYPE"]);
			return true;
		}

		/// <summary>
		/// Gets the next USER_APM_DATA struct in an iteration.
		/// </summary>
		/// <summary xml:lang="de">
		/// Holt die nächste Benutzerdatenstruktur in einer Iteration.
		/// </summary>
		/// <param name="apmUserData">A USER_APM_DATA structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more users or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextTgUser( out USER_APM_DATA apmUserData )
		{
			lock( this )
			{
				apmUserData = new USER_APM_DATA();
				try
				{
					if ( _tgUserTable.Get().IsEnd )
					{
						_tgUserTable.Release();
						return false;
					}

					DataRow row = _tgUserTable.Get().GetNextRow();

					return FillTgUserDataFromRow( row, ref apmUserData );
				}
				catch( Exception exp )
				{
					_tgUserTable.Release();
					RollingLog.Log( exp.ToString() );
					return false;
				}
			}
		}

		/// <summary>
		/// FindFirstTgUserWithStatus.
		/// </summary>
		/// <param name="policyid">policyid</param>
		/// <param name="poltgid">poltgid</param>
		/// <param name="apmUserData">apmUserData</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool FindFirstTgUserWithStatus( int policyid, int poltgid, out USER_APM_DATA_WITH_STATUS apmUserData )
		{
			///////////////////////////////////////////////////////////////////////////////////////////////////
			// Since we are joining on the user_dbid only, we are going to get multiple rows for each user for
			// each status entry in the policy status table. The rows are sorted by status_date descending and
			// only the first (latest) row per user is returned.
			///////////////////////////////////////////////////////////////////////////////////////////////////
			lock( this )
			{
				RollingLog.Log( "FindFirstTgUserWithStatus: poltgid={0}", poltgid );

				try
				{
					// Both branches build the same left outer join, so users with no status for
					// policyid still appear, with null status columns. Oracle uses the (+) syntax
					// with placeholders in target-then-policy order. The other branch puts the
					// policy placeholder in the ON clause, which comes first in the text, so its
					// parameters are policyid then poltgid.
					if ( Database.IsOracle == true )
					{
						_tgUserTable.Get().Table = Database.ExecuteDataTableP(
							@"SELECT APM_POLICY_USERS.APM_POLICY_USERS_IDN, APM_POLICY_USERS.USER_NAME, APM_POLICY_USERS.OBJECT_TYPE, APM_POLICY_STATUS.POLICY_STATUS, APM_POLICY_STATUS.STATUS_DATE
							FROM APM_POL_TG_USERS, APM_POLICY_USERS, APM_POLICY_STATUS, APM_TG_POLICIES
							WHERE APM_TG_POLICIES.APM_TG_POLICIES_IDN = ? AND
							APM_POL_TG_USERS.APM_POLICY_USERS_IDN = APM_POLICY_USERS.APM_POLICY_USERS_IDN AND
							APM_POL_TG_USERS.APM_TG_POLICIES_IDN = APM_TG_POLICIES.APM_TG_POLICIES_IDN AND
							APM_POLICY_USERS.APM_POLICY_USERS_IDN = APM_POLICY_STATUS.APM_POLICY_USERS_IDN (+) and 
							APM_POLICY_STATUS.apm_policy_cfg_idn(+) = ?
							order by APM_POLICY_USERS.APM_POLICY_USERS_IDN ASC, APM_POLICY_STATUS.STATUS_DATE DESC
						",
							new object[] { poltgid, policyid } );
					}
					else
					{
						_tgUserTable.Get().Table =
							Database.ExecuteDataTableP( @"SELECT APM_POLICY_USERS.APM_POLICY_USERS_IDN, APM_POLICY_USERS.USER_NAME, APM_POLICY_USERS.OBJECT_TYPE, APM_POLICY_STATUS.POLICY_STATUS, APM_POLICY_STATUS.STATUS_DATE
							FROM APM_POL_TG_USERS, APM_POLICY_USERS left outer join APM_POLICY_STATUS on APM_POLICY_STATUS.APM_POLICY_USERS_IDN = APM_POLICY_USERS.APM_POLICY_USERS_IDN and APM_POLICY_STATUS.apm_policy_cfg_idn = ?, APM_TG_POLICIES
							WHERE APM_TG_POLICIES.APM_TG_POLICIES_IDN = ? AND
							APM_POL_TG_USERS.APM_POLICY_USERS_IDN = APM_POLICY_USERS.APM_POLICY_USERS_IDN AND
							APM_POL_TG_USERS.APM_TG_POLICIES_IDN = APM_TG_POLICIES.APM_TG_POLICIES_IDN 
							order by APM_POLICY_USERS.APM_POLICY_USERS_IDN ASC, APM_POLICY_STATUS.STATUS_DATE DESC
						",
								new object[] { policyid, poltgid } );
					}

					// Reset before the first read so the skipping in FindNextTgUserWithStatus
					// starts fresh; otherwise a first user whose id equals the last one from an
					// earlier walk would be skipped.
					lastReturnedUserWithStatus = -1;

					return FindNextTgUserWithStatus( out apmUserData );
				}
				catch( Exception exp )
				{
					_tgUserTable.Release();
					apmUserData = new USER_APM_DATA_WITH_STATUS();
					ProcessException( exp );
					RollingLog.Log( "FindFirstTgUserWithStatus: exiting, {0}", exp.ToString() );
					return false;
				}
			}
		}

		/// <summary>
		/// The status columns come from the outer join and are DBNull for users without a status
		/// row. Convert.ToDateTime on DBNull throws InvalidCastException, so both status fields
		/// fall back to 0 instead of failing the whole row.
		/// </summary>
		private bool FillTgUserDataWithStatusFromRow( DataRow row, ref USER_APM_DATA_WITH_STATUS apmData )
		{
			if ( row == null )
				return false;

			apmData.user_dbid = Convert.ToInt32(row["APM_POLICY_USERS_IDN"]);
			apmData.szUserName = row["USER_NAME"].ToString().Trim();
			apmData.objectType = (LDAP_OBJECT_TYPE) Convert.ToInt32(row["OBJECT_TYPE"]);
			try
			{
				apmData.statusDate = global::CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT( Convert.ToDateTime(row["STATUS_DATE"]) );
				apmData.policyStatus = Convert.ToInt32(row["POLICY_STATUS"]);
			}
			catch( Exception )
			{
				apmData.statusDate = 0;
				apmData.policyStatus = 0;
			}
			return true;
		}

		/// <summary>
		/// FindNextTgUserWithStatus.
		/// </summary>
		/// <param name="apmUserData">apmUserData</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool FindNextTgUserWithStatus( out USER_APM_DATA_WITH_STATUS apmUserData )
		{
			apmUserData = new USER_APM_DATA_WITH_STATUS();
			try
			{
				int id;
				DataRow row;

				// Skips rows whose user id equals the one returned last. With rows ordered by user
				// id and newest STATUS_DATE first, each user yields only its newest status.
				// Example: rows (7, day 3), (7, day 1), (9, no status) give user 7 with the day-3
				// status, then user 9 with status 0, then false.
				do
				{
					if ( _tgUserTable.Get().IsEnd )
					{
						_tgUserTable.Release();
						return false;
					}

					row = _tgUserTable.Get().GetNextRow();

					id = Convert.ToInt32( row["APM_POLICY_USERS_IDN"] );
				} while ( lastReturnedUserWithStatus == id );

				lastReturnedUserWithStatus = id;

				return FillTgUserDataWithStatusFromRow( row, ref apmUserData );
			}
			catch( Exception exp )
			{
				_tgUserTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets whether a query is embodied in an APM policy.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt wahr zurück falls eine Abfrage in einer APM Policy gespeichert ist.
		/// </summary>
		/// <param name="polcfgid">polcfgid</param>
		/// <param name="queryid">queryid</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool IsTgQueryOnPolicy( int polcfgid, int queryid )
		{
			try
			{
				// A query counts as used when it appears in either the LDAP or the machine query
				// column of a target of this configuration; a match in DEVICE_GROUP_DBID alone
				// does not count.
				DataRow row = Database.ExecuteRowP( @"SELECT * FROM APM_TG_POLICIES WHERE APM_POLICY_CFG_IDN = ? AND (LDAP_QUERY_DBID = ? OR MACH_QUERY_DBID = ?)",
					new object[] { polcfgid, queryid, queryid } );

				if ( row == null )
					return false;

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets whether policy target name is in use.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt wahr an, falls der angegebene Name eines Policyziels in Gebrauch ist.
		/// </summary>
		/// <param name="szTargetName">Policy target name to check for.</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool IsTgNameOnPolicy( int polcfgid, string szTargetName )
		{
			lock( this )
			{
				try
				{
					// Names are compared within one configuration, so the same target name may
					// exist under different configurations.
					DataRow row = Database.ExecuteRowP( @"SELECT * FROM APM_TG_POLICIES WHERE APM_POLICY_CFG_IDN = ? AND POLICY_TG_NAME = ?",
						new object[] { polcfgid, szTargetName } );

					if ( row == null )
						return false;

					return true;
				}
				catch( Exception exp )
				{
					ProcessException( exp );
					return false;
				}
			}
		}

		/// <summary>
		/// Gets the first distributed USER_APM_DATA struct for users associated with the given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste verteilte benutzerdatenstruktur zurück, falls mit der betreffenden Policy Ziel verbunden.
		/// </summary>
		/// <param name="poltgid">The policy target id</param>
		/// <param name="apmUserData">A USER_APM_DATA structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more users assigned to this target or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstDistTgUser( int poltgid, out USER_APM_DATA apmUserData )
		{
			lock( this )
			{
				apmUserData = new USER_APM_DATA();

				try
				{
					// DISTINCT collapses a user linked to several targets into one row. A poltgid
					// of 0 leaves out the target clause and lists every user linked to any target.
					StringBuilder query = new StringBuilder( @"SELECT DISTINCT APM_POLICY_USERS.APM_POLICY_USERS_IDN, APM_POLICY_USERS.USER_NAME, APM_POLICY_USERS.OBJECT_TYPE 
														FROM APM_POL_TG_USERS, APM_POLICY_USERS 
														WHERE APM_POL_TG_USERS.APM_POLICY_USERS_IDN = APM_POLICY_USERS.APM_POLICY_USERS_IDN" );
					if ( poltgid != 0 )
						query.AppendFormat( @" AND APM_POL_TG_USERS.APM_TG_POLICIES_IDN = ?" );
					query.Append( " ORDER BY APM_POLICY_USERS.APM_POLICY_USERS_IDN" );

					_distTgUserTable.Get().Table =
						Database.ExecuteDataTableP( query.ToString(),
							new object[] { poltgid } );
					return FindNextDistTgUser( out apmUserData );
				}
				catch( Exception exp )
				{
					_distTgUserTable.Release();
					RollingLog.Log( exp.ToString() );
					return false;
				}
			}
		}

		/// <summary>
		/// Gets the next distributed USER_APM_DATA struct in an iteration.
		/// </summary>
		/// <summary xml:lang="de">
		/// Holt die nächste verteilte Benutzerdatenstruktur in einer Iteration.
		/// </summary>
		/// <param name="apmUserData">A USER_APM_DATA structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more users or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextDistTgUser( out USER_APM_DATA apmUserData )
		{
			lock( this )
			{
				apmUserData = new USER_APM_DATA();

				try
				{
					if ( _distTgUserTable.Get().IsEnd )
					{
						_distTgUserTable.Release();
						return false;
					}

					DataRow row = _distTgUserTable.Get().GetNextRow();

					FillTgUserDataFromRow( row, ref apmUserData );
					return true;
				}
				catch( Exception exp )
				{
					_distTgUserTable.Release();
					RollingLog.Log( exp.ToString() );
					return false;
				}
			}
		}

		/// <summary>
		/// Gets whether a user is associated with the given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt wahr an, falls der angegebene Benutzer in der angegebenen Ziel-Policy enthalten ist.
		/// </summary>
		/// <param name="userid">user id of user to verify.</param>
		/// <param name="poltgid">policy id of target policy to verify.</param>
		/// <returns>true if user is assigned to target, false if not assigned to target</returns>
		[MTAThread]
		public bool IsUserOnTarget( int userid, int poltgid )
		{
			object[] param;
			string cmd;

			try
			{
				param = null;
				// The join to APM_POLICY_USERS means a link whose user row was deleted does not
				// count. With poltgid 0 the target clause and its parameter are left out, so the
				// answer is whether the user is on any target.
				cmd = "SELECT APM_POLICY_USERS.APM_POLICY_USERS_IDN, APM_POLICY_USERS.USER_NAME FROM APM_POL_TG_USERS, APM_POLICY_USERS WHERE APM_POL_TG_USERS.APM_POLICY_USERS_IDN = APM_POLICY_USERS.APM_POLICY_USERS_IDN AND APM_POL_TG_USERS.APM_POLICY_USERS_IDN = ?";

				if ( poltgid != 0 )
				{
					cmd += " AND APM_TG_POLICIES_IDN = ?";
					param = new object[] { userid, poltgid };
				}
				else
					param = new object[] { userid };


				DataRow row = Database.ExecuteRowP( cmd, param );

				if ( row != null )
					return true;

				return false;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// CloneTgUsers.
		/// </summary>
		/// <param name="oritgid">oritgid</param>
		/// <param name="newtgid">newtgid</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool CloneTgUsers( int oritgid, int newtgid )
		{
			string queryString;

			try
			{
				// Copies all user links of oritgid to newtgid in one INSERT ... SELECT; the new
				// target id is formatted into the text as a number, and oritgid goes as a
				// parameter.
				queryString = string.Format(
					"INSERT INTO APM_POL_TG_USERS(APM_TG_POLICIES_IDN, APM_POLICY_USERS_IDN) SELECT {0}, APM_POLICY_USERS_IDN FROM APM_POL_TG_USERS WHERE APM_TG_POLICIES_IDN = ?",
					newtgid );

				Database.ExecuteNonQueryP( queryString, -1, new object[] { oritgid } );

				return true;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Copies the server columns without trimming, unlike the other fill helpers. A DBNull or
		/// missing integer column records the exception and returns false, with the struct filled
		/// only up to that column.
		/// </summary>
		bool GetServerData( DataRow row, out LDAP_SERVER_DATA serverData )
		{
			serverData = new LDAP_SERVER_DATA();
			
			try
			{
				serverData.ldap_security = Convert.ToInt32(row["LDAP_SECURITY"]);
				serverData.ldap_server_id = Convert.ToInt32(row["APM_LDAP_SERVER_IDN"]);
				serverData.ldap_user_name = row["LDAP_USERNAME"].ToString();
				serverData.ldap_user_passwd = row["LDAP_PASSWORD"].ToString();
				serverData.urlData = row["LDAP_SERVER_URL"].ToString();
				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the row for a given ldap server.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Zeile für den angegebenen Ldap Server zurück.
		/// </summary>
		/// <param name="ldapserverid">ldapserverid</param>
		/// <param name="serverData">serverData. (out)</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetLdapServer( int ldapserverid, out LDAP_SERVER_DATA serverData )
		{
			
			try
			{
				DataRow row = Database.ExecuteRowP( "SELECT * FROM APM_LDAP_SERVER WHERE APM_LDAP_SERVER_IDN = ?",
					new object[] { ldapserverid } );

				if ( row == null )
				{
					serverData = new LDAP_SERVER_DATA();
					return false;
				}

				return GetServerData( row, out serverData );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				serverData = new LDAP_SERVER_DATA();
				return false;
			}
		}
	
		/// <summary>
		/// Deletes the APM_LDAP_SERVER record with key = ldapServerId
		/// </summary>
		/// <summary xml:lang="de">
		/// Entfernt die APM_LDAP_SERVER Eintragung mit dem Schlüssel = ldapServerId
		/// </summary>
		/// <param name="ldapServerId">ldapServerId</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeleteLdapServer( int ldapServerId )
		{
			try
			{
				// Only the server row is removed. Queries pointing at it stay in APM_POLICY_QUERY,
				// and FindFirstQuery no longer lists them because it requires LDAP_SERVER_DBID to
				// match an existing server.
				Database.ExecuteNonQueryP( "DELETE FROM APM_LDAP_SERVER WHERE APM_LDAP_SERVER_IDN = ?", 
					-1, new object[] { ldapServerId } );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the first row in APM_LDAP_SERVER.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Zeile in APM_LDAP_SERVER zurück.
		/// </summary>
		/// <param name="serverData">server structure. (out)</param>
		/// <returns>true on success, false if there are no rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstLdapServer( out LDAP_SERVER_DATA serverData )
		{
			try
			{
				// LoadServers is the static helper below; rows come ordered by server id.
				_ldapServerTable.Get().Table = LoadServers( Database );

				return FindNextLdapServer( out serverData );
			}
			catch (Exception exp)
			{
				_ldapServerTable.Release();
				RollingLog.Log(exp.ToString());
				serverData = new LDAP_SERVER_DATA();
				return false;
			}
		}

		/// <summary>
		/// Gets the next row in APM_LDAP_SERVER.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Zeile in APM_LDAP_SERVER zurück.
		/// </summary>
		/// <param name="serverData">serverData structure. (out)</param>
		/// <returns>true on success, false if there are no more rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextLdapServer( out LDAP_SERVER_DATA serverData )
		{
			serverData = new LDAP_SERVER_DATA();

			try
			{
				if ( _ldapServerTable.Get().IsEnd )
				{
					_ldapServerTable.Release();
					return false;
				}

				DataRow row = _ldapServerTable.Get().GetNextRow();
				
				return GetServerData( row, out serverData );
			}
			catch( Exception exp )
			{
				_ldapServerTable.Release();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Inserts serverData into APM_LDAP_SERVER.
		/// </summary>
		/// <summary xml:lang="de">
		/// Fügt serverData auf APM_LDAP_SERVER ein.
		/// </summary>
		/// <param name="serverData">server structure</param>
		/// <returns>new id on success (>0); status on error</returns>
		/// <returns xml:lang="de">neue Kennung bei Erfolg (>0); sonst Status</returns>
		[MTAThread]
		public int AddLdapServer( LDAP_SERVER_DATA serverData )
		{
			int iNum;

			try
			{
				// Insert-or-update keyed by ldap_server_id: if a row with that id exists, its four
				// columns are updated; otherwise a new row is inserted and its generated id
				// replaces ldap_server_id. Example: a struct with id 0 and no row 0 inserts and
				// returns the new id, say 4; calling again with id 4 updates row 4 and returns 4.
				iNum = Database.ExecuteScalarP( "SELECT COUNT(*) FROM APM_LDAP_SERVER WHERE APM_LDAP_SERVER_IDN = ?",
					new object[] { serverData.ldap_server_id } );

				if ( iNum > 0 )
				{
					Database.ExecuteUpdateP( "APM_LDAP_SERVER", new string[] 
												{"LDAP_SERVER_URL", "LDAP_SECURITY", "LDAP_USERNAME", 
													"LDAP_PASSWORD"}, 
												new object[] { serverData.urlData, 
																	serverData.ldap_security, 
																	serverData.ldap_user_name, 
																	serverData.ldap_user_passwd } , Convert.ToInt32( serverData.ldap_server_id ) );
				}
				else
				{
					serverData.ldap_server_id = Database.ExecuteInsertP( "APM_LDAP_SERVER", new string[] 
				{"LDAP_SERVER_URL", "LDAP_SECURITY","LDAP_USERNAME", 
				"LDAP_PASSWORD"}, 
						new object[] { serverData.urlData, 
										serverData.ldap_security, 
										serverData.ldap_user_name, 
										serverData.ldap_user_passwd} );
				}
			}
			catch (Exception exp)
			{
				// Failure returns -1 and is only logged; ProcessException is not called, so the
				// last-exception message still holds an earlier failure.
				RollingLog.Log( exp.ToString() );
				return -1;
			}

			return Convert.ToInt32( serverData.ldap_server_id );
		}

		/// <summary>
		/// Updates queryInfo fields for the row that matches queryInfo.querydbid.
		/// </summary>
		/// <summary xml:lang="de">
		/// Updatet queryinfo Felder für die Zeile, die queryinfo.querydbid zuordnen können.
		/// </summary>
		/// <param name="queryData">queryData to modify</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool ModifyQuery( QUERY_APM_DATA queryData )
		{
			try
			{
				// Key is queryData.queryid. QUERYFLAGS is not among the written columns, so an
				// update leaves it as stored.
				Database.ExecuteUpdateP( "APM_POLICY_QUERY", new string[] 
					{ "QUERY_TYPE", "QUERY_NAME", "LDAP_SERVER_DBID", "QUERYCMD","QUERYROOT" }, 
					new object[] { queryData.query_type, queryData.query_name,queryData.ldap_server_id , queryData.queryData, queryData.queryRootData } , queryData.queryid);
									
				return true;
			}
			catch (Exception exp)
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Inserts queryInfo into APM_POLICY_QUERY if queryInfo.querydbid is -1.
		/// Otherwise, ModifyQuery() is called.
		/// </summary>
		/// <summary xml:lang="de">
		/// Hinzufügen queryInfo in APM_POLICY_QUERY wenn queryInfo.querydbid ist -1.
		/// Ansonsten wird ModifyQuery() aufgerufen.
		/// </summary>
		/// <param name="queryData">queryData to modify</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public int AddQuery( QUERY_APM_DATA queryData )
		{
			try
			{
				int retVal = -1;

				// -1 marks a new query. Any other id is treated as an existing row: ModifyQuery
				// updates it and that same id is returned as the result when the update succeeds.
				if ( queryData.queryid == -1 )
				{
					retVal =
						Database.ExecuteInsertP( "APM_POLICY_QUERY", 
						new string[] { "QUERY_TYPE", "QUERY_NAME","LDAP_SERVER_DBID", "QUERYCMD","QUERYROOT" }, 
						new object[] { queryData.query_type, queryData.query_name, queryData.ldap_server_id,  queryData.queryData,queryData.queryRootData } );
			
					
				}
				else
				{
					if ( !ModifyQuery( queryData ) )
						return -1;
					return queryData.queryid;
				}
				return retVal;
			}
			catch (Exception exp)
			{
				ProcessException( exp );
				return -1;
			}
		}

		/// <summary>
		/// Gets the first query in APM_POLICY_QUERY that belongs to an existing LDAP server.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Abfrage in APM_POLICY_QUERY zurück, die zu einem vorhandenen LDAP Server gehört.
		/// </summary>
		/// <param name="queryData">query structure. (out)</param>
		/// <returns>true on success, false if there are no rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstQuery( out QUERY_APM_DATA queryData )
		{
			try
			{
				// The subquery drops queries whose LDAP server row no longer exists. Queries made
				// by the Convert...ToApmQuery methods store LDAP_SERVER_DBID 0, so they are listed
				// only if APM_LDAP_SERVER has a row with id 0.
				_queryTable.Get().Table =
					Database.ExecuteDataTable( "SELECT * from APM_POLICY_QUERY where LDAP_SERVER_DBID in (select APM_LDAP_SERVER_IDN from APM_LDAP_SERVER) order by APM_POLICY_QUERY_IDN" );

				return FindNextQuery( out queryData );
			}
			catch( Exception exp )
			{
				_queryTable.Release();
				queryData = new QUERY_APM_DATA();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Shared by GetQuery, GetQueryByName and FindNextQuery. QUERYFLAGS is not read here;
		/// IsExtendedQuery reads it on its own.
		/// </summary>
		private bool FillQueryFromRow( DataRow row, ref QUERY_APM_DATA qd )
		{
			if ( row == null )
				return false;

			qd.ldap_server_id = Convert.ToInt32(row["LDAP_SERVER_DBID"]);
			qd.query_name = row["QUERY_NAME"].ToString().Trim();
			qd.query_type = Convert.ToInt32(row["QUERY_TYPE"]);
			qd.queryData = row["QUERYCMD"].ToString().Trim();
			qd.queryid = Convert.ToInt32(row["APM_POLICY_QUERY_IDN"]);
			qd.queryRootData = row["QUERYROOT"].ToString().Trim();
			return true;
		}

		/// <summary>
		/// Gets the next query in an iteration started by FindFirstQuery().
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Abfrage einer mit FindFirstQuery() begonnenen Iteration zurück.
		/// </summary>
		/// <param name="queryData">query structure. (out)</param>
		/// <returns>true on success, false if there are no more rows or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextQuery( out QUERY_APM_DATA queryData )
		{
			queryData = new QUERY_APM_DATA();

			try
			{
				if ( _queryTable.Get().IsEnd )
				{
					_queryTable.Release();
					return false;
				}

				return FillQueryFromRow( _queryTable.Get().GetNextRow(), ref queryData );
			}
			catch( Exception exp )
			{
				_queryTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Deletes an query row from APM_POLICY_QUERY.
		/// </summary>
		/// <summary xml:lang="de">
		/// Löscht einen Abfragedatensatz aus APM_POLICY_QUERY.
		/// </summary>
		/// <param name="queryid">queryid to delete</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeleteQuery( int queryid )
		{
			try 
			{
				// Delete all policy targets before query
				CLIENT_POL_DATA apmClientData;
				// Only targets that use the query as LDAP_QUERY_DBID are deleted before the query
				// row. The walk uses _policyForTargetTable, and a failed target delete throws, so
				// the query row is kept and false is returned.
				bool found = FindFirstPolicyForLDAPQuery( queryid, out apmClientData );
				while ( found )
				{
					if ( DeletePolTarget( apmClientData.apmTgPoliciesIdn ) == false )
						throw new Exception( "DeletePolTarget failed for APM_TG_POLICIES_IDN=" + apmClientData.apmTgPoliciesIdn );
					
					found = FindNextPolicyForQuery( out apmClientData );
				}

				Database.ExecuteDelete( "APM_POLICY_QUERY", queryid );

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Fetches information about a query given its dbid.
		/// </summary>
		/// <summary xml:lang="de">
		/// Oeffnen in APM_POLICY_QUERY.
		/// </summary>
		/// <param name="queryid">queryid to delete</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetQuery( int queryid, out QUERY_APM_DATA queryData )
		{
			queryData = new QUERY_APM_DATA();

			try
			{
				// ExecuteRow looks up a row by table name and key id, the same form used below for
				// QUERY and CUSTOMGROUP.
				DataRow row = Database.ExecuteRow( "APM_POLICY_QUERY", queryid );

				if ( row == null )
					return false;

				return FillQueryFromRow( row, ref queryData );
			}
			catch(Exception exp)
			{
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets a CLIENT_POL_DATA structure for the first policy associated with the given user.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Software Distribution Policy Daten der ersten zu dem betreffenden Benutzer gehörenden Policy zurück.
		/// </summary>
		/// <param name="user_dbid">user dbid</param>
		/// <param name="polClientData">CLIENT_POL_DATA for IPC. (out)</param>
		/// <returns>true on success, false if perhaps no such row or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstPolicyForUser( int user_dbid, out CLIENT_POL_DATA polClientData )
		{
			try
			{
				// Runs on the static cursor _table, so FindNextPolicyForUser,
				// FindNextPolicyForMachine and the device lookups all continue whichever of these
				// searches was started last.
				return FindFirstPolicyForUser( Database, user_dbid, out polClientData );
			}
			catch( Exception exp )
			{
				polClientData = new CLIENT_POL_DATA();
				CloseFind();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets a CLIENT_POL_DATA structure for the first policy associated with the given user
		/// and machine.  This version version of APMAPI.FindFirstPolicyForUser can distinguish
		/// what policies can be seen by which console user.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Software Distribution Policy Daten der ersten zu dem betreffenden Benutzer und Computer gehörenden Policy zurück.  Diese Version von APM.FindFirstPolicyForUser kann unterscheiden,
		/// welche Policies von dem jeweiligen Konsolen-Benutzer gesehen werden können.
		/// </summary>
		/// <param name="user_dbid">user dbid</param>
		/// <param name="computer_dbid">computer dbid</param>
		/// <param name="polClientData">CLIENT_POL_DATA for IPC. (out)</param>
		/// <returns>true on success, false if perhaps no such row or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindFirstPolicyForUserWithComputerIdn( int user_dbid, int computer_dbid,
			out CLIENT_POL_DATA polClientData, out int errRet )
		{
			errRet = 0;
			try
			{
				// Two catch levels. The inner one handles errors from the lookup and picks the
				// error code from CanAccess; the outer one only sees failures creating or
				// disposing the fresh connection and always reports ERROR_SERVER_NOT_RESPONDING.
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					try
					{
						return FindFirstPolicyForUserWithComputerIdn( database, user_dbid, computer_dbid, out polClientData );
					}
					catch( Exception exp )
					{
						polClientData = new CLIENT_POL_DATA();
						if ( database.CanAccess )
							errRet = ERROR_USER_NOT_FOUND;
						else
							errRet = ERROR_SERVER_NOT_RESPONDING;
						
						// Releases the shared static cursor so FindNext does not continue a partly
						// loaded search.
						CloseFind();
						ProcessException( exp );
						return false;
					}
				}
			}
			catch( Exception )
			{
				polClientData = new CLIENT_POL_DATA();
				errRet = ERROR_SERVER_NOT_RESPONDING;
				return false;
			}
		}

		/// <summary>
		/// Static because the static lookups below use it too. It expects the eight columns
		/// selected by the policy queries in this class; a row without one of them, such as
		/// POLICY_INFO, makes the DataRow indexer throw ArgumentException.
		/// </summary>
		static bool FillClientPolDataFromRow( DataRow row, ref CLIENT_POL_DATA cd )
		{
			if ( row == null )
				return false;

			cd.cmdLineData = row["POLICY_CMD_LINE"].ToString().Trim();
			cd.polCfgInfo = row["POLICY_INFO"].ToString().Trim();
			cd.polCfgName = row["POLICY_NAME"].ToString().Trim();
			cd.polfrequency = Convert.ToInt32(row["POLICY_TG_FREQUENCY"]);
			cd.polinterval = Convert.ToInt32(row["POLICY_TG_INTERVAL"]);
			cd.poltype = Convert.ToInt32(row["POLICY_TG_TYPE"]);
			cd.apmPolicyCfgIdn = Convert.ToInt32(row["APM_POLICY_CFG_IDN"]);
			cd.apmTgPoliciesIdn = Convert.ToInt32(row["APM_TG_POLICIES_IDN"]);
			return true;
		}

		/// <summary>
		/// Gets the next CLIENT_POL_DATA structure for the user given in FindFirstPolicyForUser().
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Software Distribution Policy Daten der nächsten zu dem betreffenden Benutzer oder Computer gehörenden Policy zurück.
		/// </summary>
		/// <param name="polClientData">CLIENT_POL_DATA for IPC. (out)</param>
		/// <returns>true on success, false if there is no next row or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextPolicyForUser( out CLIENT_POL_DATA polClientData )
		{
			polClientData = new CLIENT_POL_DATA();
	
			try
			{
				// Errors are logged and the shared cursor released; ProcessException is not called
				// here.
				return FindNext( out polClientData );
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				CloseFind();
				return false;
			}
		}

		/// <summary>
		/// Gets a CLIENT_POL_DATA structure for a policy that has machines/users associated with a given LDAP query.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Software Distribution Policy Daten einer Policy zurück, die einer angegebenen LDAP Abfrage zugeordnet ist.
		/// </summary>
		/// <param name="query_dbid">The query id of the LDAP query</param>
		/// <param name="polClientData">polClientData policy info for machine client. (out)</param>
		/// <returns>true on success, false if perhaps no such row or error.</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstPolicyForLDAPQuery( int query_dbid, out CLIENT_POL_DATA polClientData )
		{
			string cmd;

			try
			{
				// string.Format gets no arguments here, so the text is used as written and the
				// query id goes as the one parameter. Joining on LDAP_QUERY_DBID lists only
				// targets that use the query as their LDAP query.
				cmd = string.Format(
					@"SELECT APM_TG_POLICIES.POLICY_TG_TYPE, APM_TG_POLICIES.POLICY_TG_FREQUENCY, APM_TG_POLICIES.POLICY_TG_INTERVAL, 
						APM_POLICY_CFG.POLICY_NAME, APM_POLICY_CFG.POLICY_INFO, APM_POLICY_CFG.POLICY_CMD_LINE,
						APM_TG_POLICIES.APM_TG_POLICIES_IDN, APM_POLICY_CFG.APM_POLICY_CFG_IDN
						FROM APM_TG_POLICIES, APM_POLICY_CFG, APM_POLICY_QUERY
						WHERE APM_POLICY_QUERY.APM_POLICY_QUERY_IDN = ?
						AND   APM_POLICY_QUERY.APM_POLICY_QUERY_IDN = APM_TG_POLICIES.LDAP_QUERY_DBID 
						AND APM_TG_POLICIES.APM_POLICY_CFG_IDN = APM_POLICY_CFG.APM_POLICY_CFG_IDN
						ORDER BY APM_TG_POLICIES_IDN"
				);

				_policyForTargetTable.Get().Table =
					Database.ExecuteDataTableP( cmd, new object[] { query_dbid } );

				return FindNextPolicyForQuery( out polClientData );
			}
			catch( Exception exp )
			{
				polClientData = new CLIENT_POL_DATA();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets a CLIENT_POL_DATA structure for a policy that has machines/users associated with a given DB query.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Software Distribution Policy Daten der Policy/ies zurück, die einer angegebenen DB Abfrage zugeordnet ist.
		/// </summary>
		/// <param name="query_dbid">The query id of the DB query</param>
		/// <param name="polClientData">polClientData policy info for machine client. (out)</param>
		/// <returns>true on success, false if perhaps no such row or error.</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstPolicyForDBQuery( int query_dbid, out CLIENT_POL_DATA polClientData )
		{
			string cmd;

			try
			{
				// Same as the LDAP variant except that the join column is MACH_QUERY_DBID. Both
				// fill _policyForTargetTable, so starting one replaces the other's rows.
				cmd = string.Format(
					@"SELECT APM_TG_POLICIES.POLICY_TG_TYPE, APM_TG_POLICIES.POLICY_TG_FREQUENCY, APM_TG_POLICIES.POLICY_TG_INTERVAL, 
						APM_POLICY_CFG.POLICY_NAME, APM_POLICY_CFG.POLICY_INFO, APM_POLICY_CFG.POLICY_CMD_LINE,
						APM_TG_POLICIES.APM_TG_POLICIES_IDN, APM_POLICY_CFG.APM_POLICY_CFG_IDN
						FROM APM_TG_POLICIES, APM_POLICY_CFG, APM_POLICY_QUERY
						WHERE APM_POLICY_QUERY.APM_POLICY_QUERY_IDN = ?
						AND   APM_POLICY_QUERY.APM_POLICY_QUERY_IDN = APM_TG_POLICIES.MACH_QUERY_DBID 
						AND   APM_TG_POLICIES.APM_POLICY_CFG_IDN = APM_POLICY_CFG.APM_POLICY_CFG_IDN
						ORDER BY APM_TG_POLICIES_IDN"
				);

				_policyForTargetTable.Get().Table =
					Database.ExecuteDataTableP( cmd,
						new object[] { query_dbid } );

				return FindNextPolicyForQuery( out polClientData );
			}
			catch( Exception exp )
			{
				polClientData = new CLIENT_POL_DATA();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the next CLIENT_POL_DATA structure for the LDAP query given in FindFirstPolicyForLDAPQuery().
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Software Distribution Policy Daten der nächsten zu dem betreffenden Benutzer oder Computer gehörenden Policy zurück.
		/// </summary>
		/// <param name="polClientData">CLIENT_POL_DATA for IPC. (out)</param>
		/// <returns>true on success, false if there is no next row or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat</returns>
		[MTAThread]
		public bool FindNextPolicyForQuery( out CLIENT_POL_DATA polClientData )
		{
			polClientData = new CLIENT_POL_DATA();
	
			try
			{
				// There is no IsEnd check. The walk relies on GetNextRow yielding null past the
				// last row, which makes FillClientPolDataFromRow return false, or on it throwing,
				// in which case the catch releases the holder.
				return FillClientPolDataFromRow( _policyForTargetTable.Get().GetNextRow(), ref polClientData );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				_policyForTargetTable.Release();
				return false;
			}
		}

		/// <summary>
		/// Deletes a policy for a machine.
		/// </summary>
		/// <summary xml:lang="de">
		/// Löscht eine Policy für einen Computer.
		/// </summary>
		/// <param name="poltgid">The policy target id for the given machine</param>
		/// <param name="object_root_idn">The id of the object to delete</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeleteTgMachine( int poltgid, int object_root_idn )
		{
			string cmd;

			try
			{
				object[] param = null;
				// A poltgid of -1, or any other negative value, removes the device from every
				// target; 0 and above limit the delete to that one target.
				if ( poltgid > -1 )
				{
					cmd = "DELETE FROM APM_POL_TG_MACHS WHERE APM_TG_POLICIES_IDN = ? AND OBJECT_ROOT_IDN = ?";
					param = new object[] { poltgid, object_root_idn };
				}
				else
				{
					cmd = "DELETE FROM APM_POL_TG_MACHS WHERE OBJECT_ROOT_IDN = ?";
					param = new object[] { object_root_idn };
				}

				Database.ExecuteNonQueryP( cmd, -1, param );
				return true;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first machine associated with the given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Computer  zurück, die mit der betreffenden Policy Ziel verbunden ist.
		/// </summary>
		/// <param name="poltgid">The policy target id</param>
		/// <param name="apmMachData">A USER_APM_DATA structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more machines assigned to this target or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstTgMachine( int poltgid, out MACH_APM_DATA apmMachData )
		{
			apmMachData = new MACH_APM_DATA();

			
			try
			{
				StringBuilder query = new StringBuilder(
					@"SELECT APM_POL_TG_MACHS.OBJECT_ROOT_IDN, DeviceId, DisplayName, DeviceName
										    FROM APM_POL_TG_MACHS, COMPUTER
											WHERE COMPUTER.COMPUTER_IDN = APM_POL_TG_MACHS.OBJECT_ROOT_IDN");
				// A poltgid of 0 lists the devices on all targets. COMPUTER is inner-joined, so
				// linked devices without a COMPUTER row are left out.
				if ( poltgid != 0 )
					query.AppendFormat( @" AND APM_TG_POLICIES_IDN = ?" );
				query.Append( " ORDER BY APM_POL_TG_MACHS.OBJECT_ROOT_IDN ASC" );
				
				_tgMachineTable.Get().Table =
					Database.ExecuteDataTableP( query.ToString(),
					new object[] { poltgid } );

				return FindNextTgMachine( out apmMachData );
			}
			catch( Exception exp )
			{
				_tgMachineTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the next machine in an iteration.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt den nächsten Computer zurück.
		/// </summary>
		/// <param name="apmMachData">A USER_APM_DATA structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more machines or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindNextTgMachine( out MACH_APM_DATA apmMachData )
		{
			apmMachData = new MACH_APM_DATA();

			try
			{
				if ( _tgMachineTable.Get().IsEnd )
				{
					_tgMachineTable.Release();
					return false;
				}
				DataRow row = _tgMachineTable.Get().GetNextRow();

				// Columns are read by the names in the SELECT above; DeviceId, DisplayName and
				// DeviceName come from COMPUTER and are trimmed.
				apmMachData.obj_root_idn = Convert.ToInt32(row["OBJECT_ROOT_IDN"]);
				apmMachData.deviceId = row["DeviceId"].ToString().Trim();
				apmMachData.displayName = row["DisplayName"].ToString().Trim();
				apmMachData.deviceName = row["DeviceName"].ToString().Trim();

				return true;
			}
			catch( Exception exp )
			{
				_tgMachineTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets whether an inventory device is associated with the given console user id.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt Wahr zurück falls das angegebene Inventar Gerät der Konsolen Benutzer ID zugeordnet ist.
		/// </summary>
		/// <param name="deviceid">deviceid of device to verify.</param>
		/// <param name="consoleuserid">console id of user policy to verify against.</param>
		/// <returns>true if device is associated with console user, false otherwise.</returns>
		[MTAThread]
		public bool IsMachineInUsersScope( int deviceid, int consoleuserid )
		{
			string cmd;

			try
			{
				// A user without scope ids sees every device, so the scope query is skipped and
				// true is returned.
				if ( CanUserSeeAllDevices( consoleuserid ) )
					return true;

				// Sets the console user on the data-access layer of the object from the static
				// Get(), then inserts its UserScopeIDs list into the IN clause; for example, scope
				// ids 3,7 give Scope_Idn in (3,7). The count itself runs through the Database
				// property.
				CyviViaDatabase.Get().IDal.UserID = consoleuserid;

				cmd = string.Format( "select count(Computer_Idn) from ScopeComputer where Computer_Idn = ? and Scope_Idn in ({0})",
					CyviViaDatabase.Get().IDal.UserScopeIDs );

				if ( Database.ExecuteScalarP( cmd, new object[] { deviceid } ) > 0 )
					return true;

				return false;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first status associated with the given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt das erste Statusinformation zurück, die der betreffenden Policy Ziel zugeordnet ist.
		/// </summary>
		/// <param name="policyid">The policy cfg id</param>
		/// <param name="poltgid">The policy target id</param>
		/// <param name="apmMachData">A MACH_APM_DATA_WITH_STATUS structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more machines assigned to this target or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstTgMachineWithStatus( int policyid, int poltgid, out MACH_APM_DATA_WITH_STATUS apmMachData )
		{
			string queryString;
			object[] param = null;

			apmMachData = new MACH_APM_DATA_WITH_STATUS();

			// A poltgid of 0 or below returns false before any query, so this reader has no
			// all-targets mode like FindFirstTgMachine's 0.
			if ( 0 >= poltgid )
				return false;

			try
			{
				// Only devices whose target was created by a console user who can see that device
				// are listed: ATP.CONSOLEUSER_IDN must be in the list built by
				// ConsoleUsersWhoCanSeeComputer, correlated on Computer.Computer_Idn. Statuses for
				// policyid are outer-joined, newest first per device.
				if ( Database.IsOracle == true )
				{
					queryString = string.Format( @"SELECT APTM.OBJECT_ROOT_IDN, DeviceId, DisplayName, 
                            DeviceName, APS.POLICY_STATUS, APS.STATUS_DATE
						FROM APM_POL_TG_MACHS APTM, APM_TG_POLICIES ATP, COMPUTER, APM_POLICY_STATUS APS
						WHERE APTM.APM_TG_POLICIES_IDN = ? AND COMPUTER.COMPUTER_IDN = APTM.OBJECT_ROOT_IDN AND APS.OBJECT_ROOT_IDN (+) = COMPUTER.COMPUTER_IDN AND APS.apm_policy_cfg_idn (+) = ? AND APTM.APM_TG_POLICIES_IDN = ATP.APM_TG_POLICIES_IDN AND ATP.CONSOLEUSER_IDN IN ({0})
						ORDER BY COMPUTER.COMPUTER_IDN ASC, APS.STATUS_DATE DESC", ConsoleUsersWhoCanSeeComputer( "Computer.Computer_Idn" ));

					param = new object[] { poltgid, policyid };
				}
				else
				{
					queryString = string.Format( @"SELECT APTM.OBJECT_ROOT_IDN, DeviceId, DisplayName, DeviceName, APS.POLICY_STATUS, APS.STATUS_DATE, COMPUTER.COMPUTER_IDN
						FROM APM_POL_TG_MACHS APTM, APM_TG_POLICIES ATP, COMPUTER LEFT OUTER JOIN APM_POLICY_STATUS APS ON APS.OBJECT_ROOT_IDN = COMPUTER.COMPUTER_IDN AND APS.APM_POLICY_CFG_IDN = ?
						WHERE COMPUTER.COMPUTER_IDN = APTM.OBJECT_ROOT_IDN AND APTM.APM_TG_POLICIES_IDN = ? AND APTM.APM_TG_POLICIES_IDN = ATP.APM_TG_POLICIES_IDN AND ATP.CONSOLEUSER_IDN IN ({0})
						ORDER BY COMPUTER.COMPUTER_IDN ASC, APS.STATUS_DATE DESC", ConsoleUsersWhoCanSeeComputer( "Computer.Computer_Idn" ) );
					
					// The non-Oracle text has the policy placeholder in the ON clause, before the
					// WHERE, so policyid comes first in this branch.
					param = new object[] { policyid, poltgid };
				}

				_tgMachineTable.Get().Table =
					Database.ExecuteDataTableP( queryString, param );

				// Reuses the user status reader's counter to skip the older status rows of the
				// same device.
				lastReturnedUserWithStatus = -1;

				return FindNextTgMachineWithStatus( out apmMachData );
			}
			catch( Exception exp )
			{
				_tgMachineTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the next status structure in an iteration.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Statusinformation zurück.
		/// </summary>
		/// <param name="apmMachData">A MACH_APM_DATA_WITH_STATUS structure to buffer fetched data. (out)</param>
		/// <returns>true on success, false if there are no more machines or an error occurred</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindNextTgMachineWithStatus( out MACH_APM_DATA_WITH_STATUS apmMachData )
		{
			apmMachData = new MACH_APM_DATA_WITH_STATUS();

			try
			{
				DataRow row;
				int id = -1;
				// Same skipping as FindNextTgUserWithStatus, keyed on OBJECT_ROOT_IDN: three
				// status rows for device 12, newest first, give one result carrying the newest
				// status.
				do
				{
					if ( _tgMachineTable.Get().IsEnd )
					{
						_tgMachineTable.Release();
						return false;
					}

					row = _tgMachineTable.Get().GetNextRow();
					id = Convert.ToInt32( row["OBJECT_ROOT_IDN"] );
				} while ( lastReturnedUserWithStatus == id );

				lastReturnedUserWithStatus = id;

				apmMachData.obj_root_idn = Convert.ToInt32(row["OBJECT_ROOT_IDN"]);
				apmMachData.deviceId = row["DeviceId"].ToString().Trim();
				apmMachData.displayName = row["DisplayName"].ToString().Trim();
				apmMachData.deviceName = row["DeviceName"].ToString().Trim();

				try
				{
					// A device with no status row for the policy has DBNull here; the conversion
					// throws and both fields become 0.
					apmMachData.statusDate = global::CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT( Convert.ToDateTime(row["STATUS_DATE"]) );
					apmMachData.policyStatus = Convert.ToInt32(row["POLICY_STATUS"]);
				}
				catch( Exception )
				{
					apmMachData.statusDate = 0;
					apmMachData.policyStatus = 0;
				}

				return true;
			}
			catch( Exception exp )
			{
				_tgMachineTable.Release();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets machine name info for the given inventory item.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Computer-Namen-Informationen für den angegebene Inventareintrag zurück.
		/// </summary>
		/// <param name="root_idn">root_idn (Computer.Computer_Idn) for the requested machine.</param>
		/// <param name="macData">macData structure to be filled with machine info (out)</param>
		/// <returns>true on success, false if machine was not found or error</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool GetMachineInfo( int root_idn, out MACH_APM_DATA macData )
		{
			macData = new MACH_APM_DATA();
			try
			{
				DataRow row = Database.ExecuteRowP( @"SELECT Computer_Idn, DeviceId, DeviceName, DisplayName FROM Computer WHERE Computer_Idn = ?",
					new object[] { root_idn } );

				// A missing COMPUTER row returns false with an empty struct; found values are
				// trimmed like in the other readers.
				if ( row == null )
				{
					return false;
				}
				
				macData.obj_root_idn = Convert.ToInt32(row["Computer_Idn"]);
				macData.deviceId = row["DeviceId"].ToString().Trim();
				macData.deviceName = row["DeviceName"].ToString().Trim();
				macData.displayName = row["DisplayName"].ToString().Trim();
				return true;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets whether a machine is associated with the given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt wahr an, falls der angegebene Computer in der angegebenen Ziel-Policy enthalten ist.
		/// </summary>
		/// <param name="machid">machine id of machine to verify.</param>
		/// <param name="tgid">policy id of target policy to verify.</param>
		/// <returns>true if machine is assigned to target, false if not assigned to target</returns>
		[MTAThread]
		public bool IsMachineOnTarget( int machid, int tgid )
		{
			try
			{
				// Exact pair match; unlike IsUserOnTarget, a tgid of 0 has no any-target meaning.
				DataRow row = Database.ExecuteRowP(
					@"SELECT object_root_idn, apm_pol_tg_machs.apm_tg_policies_idn FROM apm_pol_tg_machs WHERE object_root_idn = ? AND apm_tg_policies_idn = ?",
					new object[] { machid, tgid } );

				if ( row != null )
					return true;

				return false;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Associate the object_root_idn with the machine target using the given policy target id.
		/// </summary>
		/// <summary xml:lang="de">
		/// Verbindet die Objekt_root_idn  mit der Computer Ziel-Policy in Abhaengigkeit der Policy-Ziel-ID.
		/// </summary>
		/// <param name="poltgid">poltgid</param>
		/// <param name="objRootId">objRootId</param>
		/// <returns>true on success, false on failure</returns>
		[MTAThread]
		public bool AddTargetMachByObjId( int poltgid, int objRootId )
		{
			try
			{
				// Inserts without looking for an existing pair; callers that must avoid a
				// duplicate pair can check IsMachineOnTarget first.
				Database.ExecuteNonQueryP( "INSERT INTO APM_POL_TG_MACHS(APM_TG_POLICIES_IDN, OBJECT_ROOT_IDN) VALUES (?, ?)",
					-1, new object[] { poltgid, objRootId } );

				return true;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// CloneTgDevices.
		/// </summary>
		/// <param name="oritgid">oritgid</param>
		/// <param name="newtgid">newtgid</param>
		/// <returns>true on success, false on failure</returns>
		[MTAThread]
		public bool CloneTgDevices( int oritgid, int newtgid )
		{
			string queryString;

			try
			{
				// Device counterpart of CloneTgUsers: every device link of oritgid is copied to
				// newtgid in one INSERT ... SELECT.
				queryString = string.Format( "INSERT INTO APM_POL_TG_MACHS(APM_TG_POLICIES_IDN, OBJECT_ROOT_IDN) SELECT {0}, OBJECT_ROOT_IDN FROM APM_POL_TG_MACHS WHERE APM_TG_POLICIES_IDN = ?",
					newtgid );

				Database.ExecuteNonQueryP( queryString, -1, new object[] { oritgid } );

				return true;
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first status row for a given policy.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Status-Zeilen für eine angegebene Policy zurück.
		/// </summary>
		/// <param name="polcfgid">policy id for the policy</param>
		/// <param name="polStatus">polStatus (out)</param>
		/// <returns>true on success, false on failure or end of results</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstStatusFromCfg( int polcfgid, out POLICY_STATUS polStatus )
		{
			try
			{
				// Lists every status row for the configuration with no scope filter;
				// FindFirstStatusFromCfgInScope delegates here for users who see all devices.
				_statusFromCfgTable.Get().Table =
					Database.ExecuteDataTableP( @"SELECT * from APM_POLICY_STATUS where APM_POLICY_CFG_IDN = ? order by APM_POLICY_STATUS_IDN",
						new object[] { polcfgid } );

				return FindNextStatusFromCfg( out polStatus );
			}
			catch( Exception exp )
			{
				_statusFromCfgTable.Release();
				polStatus = new POLICY_STATUS();
				ProcessException( exp );
				return false;
			}
		}

		private bool CanUserSeeAllDevices( int consoleUserID )
		{
			// An empty or null UserScopeIDs for the user is read as unrestricted. The call leaves
			// UserID set on that object, so later scope reads through it use this user until
			// another call changes it.
			CyviViaDatabase.Get().IDal.UserID = consoleUserID;

			return String.IsNullOrEmpty( CyviViaDatabase.Get().IDal.UserScopeIDs );
		}

		/// <summary>
		/// Gets the first status row for a given policy (for consoleUserId)
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Statusinformation auf der angegebenen Policy  zurück (für consoleUserId).
		/// </summary>
		/// <param name="polcfgid">policy id for the policy</param>
		/// <param name="consoleUserID">consoleUserId</param>
		/// <param name="polStatus">polStatus (out)</param>
		/// <returns>true on success, false on failure or end of results</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstStatusFromCfgInScope( int polcfgid, int consoleUserID, out POLICY_STATUS polStatus )
		{
			if ( CanUserSeeAllDevices( consoleUserID ) )
			{
				return FindFirstStatusFromCfg( polcfgid, out polStatus );
			}
			else
			{
				string cmd;

				try
				{
					CyviViaDatabase.Get().IDal.UserID = consoleUserID;

					// Joins status rows to ScopeComputer on the device id, so only statuses of
					// devices in the user's scopes remain; a device in more than one of those
					// scopes appears once per scope. GetPolicyStatusFromRow reads by column name,
					// so the extra ScopeComputer columns are ignored.
					cmd = string.Format( @"select ScopeComputer.*, Apm_Policy_Status.* from ScopeComputer, Apm_Policy_Status
					where ScopeComputer.Scope_Idn in ({0}) and ScopeComputer.Computer_Idn = Apm_Policy_Status.Object_Root_Idn and Apm_Policy_Status.Apm_Policy_Cfg_Idn = ?
					order by Apm_Policy_Status.Apm_Policy_Status_Idn", CyviViaDatabase.Get().IDal.UserScopeIDs );

					_statusFromCfgTable.Get().Table = Database.ExecuteDataTableP( cmd, new object[] { polcfgid } );

					return FindNextStatusFromCfg( out polStatus );
				}
				catch( Exception exp )
				{
					_statusFromCfgTable.Release();
					polStatus = new POLICY_STATUS();
					ProcessException( exp );
					return false;
				}
			}
		}

		/// <summary>
		/// Gets the next status row for a given policy (as specified in a call to FindFirstPolicyStatusByPolicyIDN().
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Statusinformation auf der angegebenen Policy  zurück (durch einen Aufruf von FindPolicyStatusByPolicyIDN angegebene).
		/// </summary>
		/// <param name="polStatus">polStatus a POLICY_STATUS struct</param>
		/// <returns>true on success, false on failure or end of results</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindNextStatusFromCfg( out POLICY_STATUS polStatus )
		{
			try
			{
				if ( _statusFromCfgTable.Get().IsEnd )
				{
					polStatus = new POLICY_STATUS();
					_statusFromCfgTable.Release();
					return false;
				}

				DataRow row = _statusFromCfgTable.Get().GetNextRow();

				polStatus = GetPolicyStatusFromRow( row );
				return true;
			}
			catch( Exception exp )
			{
				_statusFromCfgTable.Release();
				polStatus = new POLICY_STATUS();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first policy status assigned to a given machine.
		/// </summary>
		/// <summary xml:lang="de">
		/// bekommt den ersten Policy-Status, der einem angegebene einem angegebenen Computer zurückgewiesen worden ist.
		/// </summary>
		/// <param name="object_root_idn">inventory device id for the machine</param>
		/// <param name="polStatus">polStatus a POLICY_STATUS struct. (out)</param>
		/// <returns>true on success, false on failure or end of results</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstStatusFromMach( int object_root_idn, out POLICY_STATUS polStatus )
		{
			try
			{
				_statusFromMachTable.Get().Table =
					Database.ExecuteDataTableP( @"SELECT * from APM_POLICY_STATUS where OBJECT_ROOT_IDN = ? order by APM_POLICY_STATUS_IDN",
						new object[] { object_root_idn } );

				return FindNextStatusFromMach( out polStatus );
			}
			catch( Exception exp )
			{
				_statusFromMachTable.Release();
				polStatus = new POLICY_STATUS();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the next policy status assigned to a given machine (as specified in a call to FindFirstPolicyStatusByMachine().
		/// </summary>
		/// <summary xml:lang="de">
		/// Der nächste Policy-Status, der einem angegebene einem angegebenen  Computer zurückgewiesen worden ist.
		/// </summary>
		/// <param name="polStatus">polStatus a POLICY_STATUS struct</param>
		/// <returns>true on success, false on failure or end of results</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindNextStatusFromMach( out POLICY_STATUS polStatus )
		{
			try
			{
				if ( _statusFromMachTable.Get().IsEnd )
				{
					polStatus = new POLICY_STATUS();
					_statusFromMachTable.Release();
					return false;
				}

				DataRow row = _statusFromMachTable.Get().GetNextRow();

				polStatus = GetPolicyStatusFromRow( row );
				return true;
			}
			catch( Exception exp )
			{
				_statusFromMachTable.Release();
				polStatus = new POLICY_STATUS();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first policy status row for a given user.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Policy-Status-Zeile für eine angegebene Policy zurück.
		/// </summary>
		/// <param name="user_dbid">user id for the machine</param>
		/// <param name="polStatus">polStatus a POLICY_STATUS struct.(out)</param>
		/// <returns>true on success, false on failure or end of results</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindFirstStatusFromUser( int user_dbid, out POLICY_STATUS polStatus )
		{
			try
			{
				// Same loading pattern as the configuration and device status readers, keyed by
				// APM_POLICY_USERS_IDN.
				_statusFromUserTable.Get().Table = Database.ExecuteDataTableP(
					@"SELECT * from APM_POLICY_STATUS where APM_POLICY_USERS_IDN = ? order by APM_POLICY_STATUS_IDN",
					new object[] { user_dbid } );

				return FindNextStatusFromUser( out polStatus );
			}
			catch( Exception exp )
			{
				_statusFromUserTable.Release();
				polStatus = new POLICY_STATUS();
				ProcessException( exp );
				return false;
			}
		}

		/// <summary>
		/// Gets the next policy status row for a given policy (as specified in a call to FindFirstPolicyStatusByUserID().
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächsten Policy-Status-Zeilen für eine angegebene Policy zurück.
		/// </summary>
		/// <param name="polStatus">polStatus a POLICY_STATUS struct.(out)</param>
		/// <returns>true on success, false on failure or end of results</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindNextStatusFromUser( out POLICY_STATUS polStatus )
		{
			try
			{
				if ( _statusFromUserTable.Get().IsEnd )
				{
					_statusFromUserTable.Release();
					polStatus = new POLICY_STATUS();
					return false;
				}

				DataRow row = _statusFromUserTable.Get().GetNextRow();

				polStatus = GetPolicyStatusFromRow( row );
				return true;
			}
			catch( Exception exp )
			{
				_statusFromUserTable.Release();
				polStatus = new POLICY_STATUS();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets a POLICY_STATUS struct for a given:  polcfgid(policy), userid and objectid.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt ein POLICY-STATUS-Struct für einen angegebenen: 
		/// polcfgid(policy), userid und objectid.
		/// </summary>
		/// <param name="objId">The object id (the machine id)</param>
		/// <param name="polCfgId">The polciy config id</param>
		/// <param name="userId">The user id</param>
		/// <param name="polStatus">POLICY_STATUS structure. (out)</param>
		/// <returns>true on success, false on failure (no results or more than 1 result)</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		[MTAThread]
		public bool FindPolicyStatus( int objId, int polCfgId, int userId, out POLICY_STATUS polStatus )
		{
			try
			{
				// Runs on its own fresh connection, disposed by the using block, so this
				// instance's connection is not used; all three ids must match for a row to be
				// found.
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					DataRow row = database.ExecuteRowP( @"SELECT * FROM APM_POLICY_STATUS WHERE OBJECT_ROOT_IDN = ? and APM_POLICY_CFG_IDN = ? and APM_POLICY_USERS_IDN = ?",
						new object[] { objId, polCfgId, userId } );

					if ( row == null )
					{
						polStatus = new POLICY_STATUS();
						return false;
					}

					polStatus = GetPolicyStatusFromRow( row );
					return true;
				}
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
				polStatus = new POLICY_STATUS();
				return false;
			}
		}

		/// <summary>
		/// Every column goes through Convert, so a row with DBNull in STATUS_DATE or an id column
		/// throws; the FindNext status readers catch that and return false, ending their walk.
		/// </summary>
		POLICY_STATUS GetPolicyStatusFromRow( DataRow row )
		{
			return new POLICY_STATUS()
			{
				statusid = Convert.ToInt32( row["APM_POLICY_STATUS_IDN"] ),
				polcfgid = Convert.ToInt32( row["APM_POLICY_CFG_IDN"] ),
				objectrootidn = Convert.ToInt32( row["OBJECT_ROOT_IDN"] ),
				userdbid = Convert.ToInt32( row["APM_POLICY_USERS_IDN"] ),
				statusdate = global::CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT( Convert.ToDateTime( row["STATUS_DATE"] ) ),
				policystatus = Convert.ToInt32( row["POLICY_STATUS"] )
			};
		}

		/// <summary>
		/// Adds a policy status to the current database.
		/// </summary>
		/// <summary xml:lang="de">
		/// Fügt neuen Policy status zu der aktuellen Datenbank hinzu.
		/// </summary>
		/// <param name="polStatus">status data to add</param>
		/// <returns>policy status id on success, -1 on failure</returns>
		/// <returns xml:lang="de">Status-ID bei Erfolg, -1 bei Fehler</returns>
		[MTAThread]
		public int AddPolicyStatus( POLICY_STATUS polStatus )
		{
			try
			{
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					// The TimeT status date is converted to DateTime for storage. statusid in the
					// struct is not written; the new id is returned.
					return database.ExecuteInsert(
						"APM_POLICY_STATUS", new string[] {
						  "APM_POLICY_CFG_IDN", "OBJECT_ROOT_IDN", "APM_POLICY_USERS_IDN", "STATUS_DATE", "POLICY_STATUS"},
						new object[] {
						  polStatus.polcfgid,
						  polStatus.objectrootidn, polStatus.userdbid, global::CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(polStatus.statusdate),
						  polStatus.policystatus }
					);
				}
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return -1;
			}
		}

		/// <summary>
		/// Updates a policy status in the current database.
		/// </summary>
		/// <summary xml:lang="de">
		/// Updated den Policy status in der aktuellen Datenbank.
		/// </summary>
		/// <param name="polStatus">status data to update</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool UpdatePolicyStatus( POLICY_STATUS polStatus )
		{
			try
			{
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					// Keyed by statusid and rewrites all five columns, so every field of polStatus
					// must be filled.
					database.ExecuteUpdate(
						"APM_POLICY_STATUS",
						new string[] {
							  "APM_POLICY_CFG_IDN", "OBJECT_ROOT_IDN", "APM_POLICY_USERS_IDN", "STATUS_DATE", "POLICY_STATUS"},
						new object[] {
						  polStatus.polcfgid, polStatus.objectrootidn,
						  polStatus.userdbid, global::CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(polStatus.statusdate),
						  polStatus.policystatus },
						polStatus.statusid
					);
				}

				return true;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}

		///////////////////////////////////////////////////
		// Helper methods
		/// <summary>
		/// Deletes the users from a given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Löscht die Benutzer des gegebenen Ziels.
		/// </summary>
		/// <param name="poltgid"></param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeletePolTgUsers( int poltgid )
		{
			// Delete all user maps for the given target
			try
			{
				Database.BeginTransaction();

				USER_APM_DATA apmUserData;
				// Each user found is unlinked and its APM_POLICY_USERS row deleted through
				// DeleteTgUser. The list is read into _tgUserTable before the first delete, so the
				// deletes do not disturb the walk.
				bool found = FindFirstTgUser( poltgid, out apmUserData );
				while ( found )
				{
					if ( DeleteTgUser( poltgid, apmUserData.user_dbid ) == false )
						throw new Exception( "DeleteTgUser failed for APM_POLICY_USERS_IDN=" + apmUserData.user_dbid );
					found = FindNextTgUser( out apmUserData );
				}

				Database.CommitTransaction();
				return true;
			}
			catch( Exception exp )
			{
				// Rollback Transaction if something goes wrong
				Database.RollbackTransaction();
				
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Deletes the machines from a given target.
		/// </summary>
		/// <summary xml:lang="de">
		/// Löscht die Computer des gegebenen Ziels.
		/// </summary>
		/// <param name="poltgid"></param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool DeletePolTgMachines( int poltgid )
		{
			// Delete all machine maps for the given target
			try
			{
				Database.BeginTransaction();

				// One statement removes every device link of the target; user links and the target
				// row itself stay.
				Database.ExecuteNonQueryP( "delete from APM_POL_TG_MACHS where APM_TG_POLICIES_IDN = ?",
					-1, new object[] { poltgid } );


				Database.CommitTransaction();
				return true;
			}
			catch( Exception exp )
			{
				Database.RollbackTransaction();
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first targeted query either for user and machine ids.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste gezielte Abfrage für sowohl Machinendaten als auch Benutzerdaten zurück.
		/// </summary>
		/// <param name="queryData">01 user id/machine id</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Zeilen gibt oder ein Fehler auftrat.</returns>
		bool GetQueryTargets( ref QUERY_TGT_APM_DATA queryData )
		{
			ArrayList list = new ArrayList();

			try
			{
				string queryIdn;

				// Maps the query type to the target column that references it: 1 is
				// MACH_QUERY_DBID, 2 is LDAP_QUERY_DBID and 3 is DEVICE_GROUP_DBID, matching the
				// types the Convert...ToApmQuery methods set for 1 and 3. Any other type throws,
				// is logged and gives false.
				switch( queryData.apmQuery.query_type )
				{
					case 2:
						queryIdn = "LDAP_QUERY_DBID";
						break;
					case 1:
						queryIdn = "MACH_QUERY_DBID";
						break;
					case 3:
						queryIdn = "DEVICE_GROUP_DBID";
						break;
					default:
						throw new Exception( String.Format( "Invalid query type {0} return from FindFirstQuery/FindNextQuery", queryData.apmQuery.query_type ) );
				}

				DataTable dt = Database.ExecuteDataTableP( string.Format( "SELECT APM_TG_POLICIES_IDN FROM APM_TG_POLICIES WHERE {0} = ?", queryIdn ),
					new object[] { queryData.apmQuery.queryid } );
				
				// False when no target uses the query, which makes the targeted-query walkers move
				// on. Example: a query used by targets 4 and 9 gets policyTgtIds {4, 9}.
				if ( dt != null && dt.Rows.Count > 0 )
				{
					foreach( DataRow row in dt.Rows )
						list.Add( Convert.ToInt32( row["APM_TG_POLICIES_IDN"] ) );

					queryData.policyTgtIds = new int[list.Count];
					list.CopyTo( queryData.policyTgtIds );

					return true;
				}
				return false;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				RollingLog.Log( exp.ToString() );
				return false;
			}
		}

		/// <summary>
		/// Gets the first query that is used by at least one policy target, together with those targets.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die erste Abfrage zurück, die von mindestens einem Policy Ziel verwendet wird, zusammen mit diesen Zielen.
		/// </summary>
		/// <param name="queryData">query and its target ids. (out)</param>
		/// <returns>true on success, false if there are no more queries</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Abfragen gibt</returns>
		[MTAThread]
		public bool FindFirstTargetedQuery( out QUERY_TGT_APM_DATA queryData )
		{
			queryData = new QUERY_TGT_APM_DATA();

			// FindFirstQuery restarts the _queryTable walk that FindNextTargetedQuery continues,
			// so other FindFirstQuery or FindNextQuery calls in between would change which queries
			// are seen.
			if ( !FindFirstQuery( out queryData.apmQuery ) )
				return false;

			// If the first query has no targets, FindNextTargetedQuery continues the same walk and
			// calls itself the same way, so each skipped query adds one call level until a used
			// query or the end is reached.
			return GetQueryTargets( ref queryData ) || FindNextTargetedQuery( out queryData );
		}

		/// <summary>
		/// Gets the next query that is used by at least one policy target, together with those targets.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die nächste Abfrage zurück, die von mindestens einem Policy Ziel verwendet wird, zusammen mit diesen Zielen.
		/// </summary>
		/// <param name="queryData">query and its target ids. (out)</param>
		/// <returns>true on success, false if there are no more queries</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, falsch, falls es keine weiteren Abfragen gibt</returns>
		[MTAThread]
		public bool FindNextTargetedQuery( out QUERY_TGT_APM_DATA queryData )
		{
			queryData = new QUERY_TGT_APM_DATA();

			if ( !FindNextQuery( out queryData.apmQuery ) )
				return false;

			return GetQueryTargets( ref queryData ) || FindNextTargetedQuery( out queryData );
		}

		/// <summary>
		/// Gets whether the given query has its query flags set.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt wahr an, falls für die angegebene Abfrage Abfrageflags gesetzt sind.
		/// </summary>
		/// <param name="queryId">Id of query to verify</param>
		/// <returns>true if flags are set, false otherwise</returns>
		/// <returns xml:lang="de">wahr, falls Flags gesetzt sind, sonst falsch</returns>
		[MTAThread]
		public bool IsExtendedQuery( int queryId )
		{
			bool retVal = false;
			// Non-positive ids return false without a query. There is no try block, so database
			// exceptions reach the caller. A null or DBNull flag counts as unset, any nonzero
			// value as set.
			if ( queryId > 0 )
			{
				DataRow row = Database.ExecuteRowP(
					"SELECT QUERYFLAGS FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?",
					new object[] { queryId } );

				if ( row != null )
				{
					object flags = row["QUERYFLAGS"];
					if ( flags != null && flags != System.DBNull.Value )
					{
						int value = Convert.ToInt32( flags );
						retVal = value != 0;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Create an IPolicyQuery from a given DeviceGroup.
		/// </summary>
		/// <param name="deviceGroupIdn">deviceGroupIdn</param>
		/// <returns>The id of the created APM policy query.  Returns 0 if the device group was not found or an exception occurred.</returns>
		[MTAThread]
		public int ConvertDeviceGroupToApmQuery( int deviceGroupIdn )
		{
			try
			{
				// The group row supplies only the name. The stored query text is the group id as a
				// decimal string, so group 42 gives QUERYCMD "42", and type 3 marks a device group
				// for GetQueryTargets. queryid -1 makes AddQuery insert, so each call creates a
				// new query row, even for a group converted before.
				DataRow row = Database.ExecuteRow( "CUSTOMGROUP", deviceGroupIdn );
				if ( row == null )
					return 0; // GetQueryFromId can't find a query with the passed iID

				QUERY_APM_DATA qd;
				qd = new QUERY_APM_DATA();
				qd.queryid = -1;
				qd.query_name = row["NAME"].ToString().Trim();
				qd.query_type = 3;	// device group type
				qd.ldap_server_id = 0;
				qd.queryRootData = "";
				qd.queryData = deviceGroupIdn.ToString();
				return AddQuery( qd );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return 0;
			}
		}

		/// <summary>
		/// Create an Apm Policy Query from a given DB Query.
		/// </summary>
		/// <summary xml:lang="de">
		/// Create an Apm Policy Query from a given DB Query.
		/// </summary>
		/// <param name="queryIdn">queryIdn</param>
		/// <returns>The id of the created APM policy query.  Returns 0 if the DB query was not found or an exception occurred.</returns>
		/// <returns xml:lang="de">The id of the created APM policy query.  Returns 0 if the DB query was not found or an exception occurred.</returns>
		[MTAThread]
		public int ConvertDbQueryToApmQuery( int queryIdn )
		{
			try
			{
				// Same as the group conversion, with type 1, which GetQueryTargets maps to
				// MACH_QUERY_DBID, and the DB query id stored as text.
				DataRow row = Database.ExecuteRow( "QUERY", queryIdn );
				if ( row == null )
					return 0; // GetQueryFromId can't find a query with the passed iID

				QUERY_APM_DATA apmQuery;
				apmQuery = new QUERY_APM_DATA();
				apmQuery.queryid = -1;
				apmQuery.query_name = row["NAME"].ToString().Trim();
				apmQuery.query_type = 1;
				apmQuery.ldap_server_id = 0;
				apmQuery.queryRootData = "";
				apmQuery.queryData = queryIdn.ToString();
				return AddQuery( apmQuery );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return 0;
			}
		}

		/// <summary>
		/// Gets the user name for a given console user id.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt den Benutzernamen zurück , für eine bestimmte ID des Console User ist. 
		/// </summary>
		/// <param name="consoleUserIdn">consoleUserIdn ID to find user for.</param>
		/// <returns>The user name on success, "" if no such user exists, and null on failure</returns>
		/// <returns xml:lang="de">The user name on success, "" if no such user exists, and null on failure</returns>
		[MTAThread]
		public string GetConsoleUserNameFromID( int consoleUserIdn )
		{
			try
			{
				// An unknown id returns an empty string and an error returns null. A DBNull
				// UserName makes the string cast throw InvalidCastException, which also ends in
				// null.
				DataRow row = Database.ExecuteRowP( "SELECT * From ConsoleUser WHERE ConsoleUser_Idn = ?",
					new object[] { consoleUserIdn } );

				if ( row == null )
					return "";

				string name;
				name = (string) row["UserName"];
				return name;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return null;
			}
		}

		private Array GetQueryInfo( int queryID )
		{
			// Returns the array the data-access layer's OpenQuery builds for this query id; the
			// helpers below index into it.
			return Database.IDal.OpenQuery( Database.ConnectionString, queryID );
		}

		private ArrayList GetDisplayColumns( Array columnArray )
		{
			// Reads the two-dimensional array stored at [1,3] and collects its row 0, one entry
			// per index up to the upper bound of dimension 1; a null element gives an empty list.
			ArrayList arrayList = new ArrayList();
			Array innerArray = (Array)columnArray.GetValue( 1, 3 );
			
			if ( innerArray != null )
				for ( int i = 0; i <= innerArray.GetUpperBound( 1 ); i++ )
					arrayList.Add( innerArray.GetValue( 0, i ) );

			return arrayList;
		}

		private ArrayList GetColumnAliases( Array columnArray )
		{
			// Same element as GetDisplayColumns but row 1, so each alias lines up by index with
			// its display column.
			ArrayList arrayList = new ArrayList();
			
			Array innerArray = (Array)columnArray.GetValue( 1, 3 );
			
			if ( innerArray != null )
				for ( int i = 0; i <= innerArray.GetUpperBound( 1 ); i++ )
					arrayList.Add( innerArray.GetValue( 1, i ) );

			return arrayList;
		}

		private ArrayList GetSortColumns( Array sortArray )
		{
			// Reads the element at [1,4] as a two-dimensional array and collects string entries
			// from its row 0; an entry that is not a string makes the cast throw.
			ArrayList al = new ArrayList();
			
			Array computerRootIDArray = (Array)sortArray.GetValue( 1, 4 );
			
			if ( computerRootIDArray != null )
				for ( int i = 0; i <= computerRootIDArray.GetUpperBound( 0 ); i++ )
				{
					string idn = (string)computerRootIDArray.GetValue( 0, i );
					al.Add( idn );
				}

			return al;
		}

		/// <summary>
		/// Gets query data from its name.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Anfragedaten von ihrem Namen zurück.
		/// </summary>
		/// <param name="name">name of query to find info for.</param>
		/// <returns>true on success, false if no such query exists or on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool GetQueryByName( string name, out QUERY_APM_DATA queryData )
		{
			queryData = new QUERY_APM_DATA();

			try
			{
				// The name is matched through a parameter without trimming, while FillQueryFromRow
				// trims the stored name it returns.
				DataRow row = Database.ExecuteRowP( "SELECT * from APM_POLICY_QUERY WHERE QUERY_NAME = ?",
					new object[] { name } );

				if ( row == null )
					return false;

				return FillQueryFromRow( row, ref queryData );
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return false;
			}
		}
	
		/// <summary>
		/// Gets a CLIENT_POL_DATA structure for the first policy associated with the given machine.
		/// </summary>
		/// <summary xml:lang="de">
		/// Gibt die Software Distribution Policy Daten der ersten zu dem betreffenden Computer gehörenden Policy zurück.
		/// </summary>
		/// <param name="obj_root_idn">inventory device id of the machine</param>
		/// <returns>true on success, false on failure</returns>
		/// <returns xml:lang="de">wahr bei Erfolg, sonst falsch</returns>
		[MTAThread]
		public bool FindFirstPolicyForMachine( int obj_root_idn, out CLIENT_POL_DATA polClientData, out int errRet )
		{
			try
			{
				// errRet stays 0 on success. On failure it is ERROR_USER_NOT_FOUND when the lookup
				// throws with the database still reachable, otherwise ERROR_SERVER_NOT_RESPONDING;
				// the outer catch covers creating or disposing the fresh connection.
				errRet = 0;
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					try
					{
						return FindFirstForMachine( database, obj_root_idn, out polClientData );
					}
					catch( Exception exp )
					{
						CloseFind();
						polClientData = new CLIENT_POL_DATA();
						ProcessException( exp );
						if ( database.CanAccess )
							errRet = ERROR_USER_NOT_FOUND;
						else
							errRet = ERROR_SERVER_NOT_RESPONDING;
						return false;
					}
				}
			}
			catch( Exception exp )
			{
				polClientData = new CLIENT_POL_DATA();
				ProcessException( exp );
				errRet = ERROR_SERVER_NOT_RESPONDING;
				return false;
			}
		}


		[MTAThread]
		public bool FindNextPolicyForMachine( out CLIENT_POL_DATA polClientData )
		{
			// Device and user lookups share the static cursor, so the next device policy is read
			// with the user reader.
			return FindNextPolicyForUser( out polClientData );
		}

		[MTAThread]
		public bool GetLDAPAssociatedDistributionTaskIds( int ignore, int ldapQueryId, out int[] taskIds )
		{
			// Always returns true, and exceptions from the query are not caught. The first
			// argument is not used; taskIds stays null only if no table comes back.
			taskIds = null;
			DataTable dt;

			dt = Database.ExecuteDataTableP( @"select LD_TASK_IDN from scheduledqueries where query_type = ? and query_idn = ?", 
				new object[] { 2, ldapQueryId } );

			if ( dt != null )
			{
				taskIds = new int[dt.Rows.Count];
				int ti = 0;
				foreach( DataRow row in dt.Rows )
					taskIds[ti++] = Convert.ToInt32( row["LD_TASK_IDN"] );
			}

			return true;
		}

		[MTAThread]
		public string GetTaskNameFromId( int taskId )
		{
			try
			{
				// ToString turns a DBNull task name into an empty string, the same result as an
				// unknown id; null marks an error.
				DataRow row = Database.ExecuteRowP( "SELECT TASK_NAME From LD_TASK WHERE LD_TASK_IDN = ?",
					new object[] { taskId } );

				if ( row == null )
					return "";

				string name;
				name = row["TASK_NAME"].ToString();
				return name;
			}
			catch( Exception exp )
			{
				ProcessException( exp );
				return null;
			}
		}

		[MTAThread]
		public string[] FindPoliciesForLdapQueryTurbo( int ldapQueryId )
		{
			// Runs on the object from the static Get(), not on this instance's connection; query
			// type 2 and status 12 are fixed filters, and errors reach the caller.
			CyviViaDatabase database = CyviViaDatabase.Get();

			string cmd = "SELECT T.TASK_NAME FROM LD_TASK T WHERE T.QUERY_IDN = ? AND T.QUERY_TYPE = ? AND T.TASK_STATUS = ?";
			DataTable dt = database.ExecuteDataTableP( cmd, 
				new object[] { ldapQueryId, 2, 12 } );

			if ( dt == null )
			{
				// A missing table gives an empty array rather than null.
				return new String[0];
			}

			ArrayList arlist = new ArrayList();
			foreach( DataRow row in dt.Rows)
				arlist.Add( Convert.ToString( row["TASK_NAME"] ).Trim() );

			return (String[]) arlist.ToArray( typeof( String ) );
		}

		/// <summary>
		/// Updates the LDAP object given by ldapObject.user_dbid with the name and type of ldapObject.
		/// </summary>
		/// <summary xml:lang="de">
		/// Updated das in ldapObject.user_dbid angegebene LDAP-Object mit Namen und Typ aus ldapObject.
		/// </summary>
		/// <param name="ldapObject">ldapObject</param>
		[MTAThread]
		public void UpdateLdapObject( USER_APM_DATA ldapObject )
		{
			try
			{
				using ( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					UpdateLdapObject( database, ldapObject );
				}
			}
			catch( Exception exp )
			{
				RollingLog.Log( exp.ToString() );
			}
		}


#region Helper API

		[MTAThread]
		public static int ResolveDbQueryMachines( CyviViaDatabase database, int dbQueryId, out int[] computerIds )
		{
			// -1 is not positive, so the overload below leaves the console user on the data-access
			// layer as it is.
			return ResolveDbQueryMachines( database, dbQueryId, -1, out computerIds );
		}

		[MTAThread]
		public static int ResolveDbQueryMachines( CyviViaDatabase database, int dbQueryId, int userId,
			out int[] computerIds )
		{
			computerIds = null;

			try
			{
				// Reads the saved query's Filter text and has the data-access layer turn it into
				// SQL returning the computer id column; any failure along the way is logged at
				// debug level and gives -1.
				DataRow row = database.ExecuteRow( "Query", dbQueryId );

				string filter = row["Filter"].ToString().Trim();

				object groupInClauses = new string[] { };
				object groupList = new string[] { };

				object returnFieldNames = new string[] { Bnf.Computer.ID };

				// Only a positive userId sets UserID before GetSQL, so the SQL is built for that
				// console user.
				if ( userId > 0 )
					database.IDal.UserID = userId;

				string sql = database.IDal.GetSQL( database.ConnectionString, filter,
					ref groupInClauses, ref groupList, ref returnFieldNames, 0 );

				DataTable dt = database.ExecuteDataTable( sql );

				// The array is sized from the row count and filled in row order; the return value
				// repeats that count, so 0 means the query matched no device.
				computerIds = new int[dt.Rows.Count];
				int i = 0;
				foreach( DataRow myrow in dt.Rows )
					computerIds[i++] = Convert.ToInt32( myrow["Computer_Idn"] );

				return dt.Rows.Count;
			}
			catch( Exception exp )
			{
				RollingLog.LogDebug( exp.ToString() );
				return -1;
			}
		}

		protected static bool AddChildGroupsToInClause( CyviViaDatabase database, int groupId, ref string groupInClause )
		{
			// Depth-first: each child id is appended with a trailing comma, then that child's own
			// children. Example: group 5 with children 8 and 9, and 12 under 9, grows the clause
			// from "5," to "5,8,9,12,". On error it logs and returns false, keeping whatever was
			// appended so far.
			try
			{
				// Get the child groups - those that refer to me as their parent
				DataTable dt = database.ExecuteDataTableP(
					@"select CustomGroup_Idn 
                    from CustomGroup 
                    where ParentCustomGroup_Idn = ?",
					new object[] { groupId } );

				foreach( DataRow row in dt.Rows )
				{
					int newId = Convert.ToInt32( row["CustomGroup_Idn"] );
					groupInClause += String.Format( "{0},", newId );
					AddChildGroupsToInClause( database, newId, ref groupInClause );
				}

				return true;
			}
			catch( Exception exp )
			{
				RollingLog.LogDebug( exp.ToString() );
				return false;
			}
		}

		[MTAThread]
		public static int ResolveDeviceGroupMachines( CyviViaDatabase database, int groupId, out int[] computerIds )
		{
			computerIds = null;

			try
			{
				// Starts with the group itself so its own members are included; TrimEnd removes
				// the last comma before the list goes into IN (...), and distinct counts a device
				// that is in several of the groups once.
				string groupInClause = string.Format( "{0},", groupId );
				AddChildGroupsToInClause( database, groupId, ref groupInClause );
				groupInClause = groupInClause.TrimEnd( ',' );

				DataTable dt = database.ExecuteDataTable(
					@"select distinct Member_Idn 
                        from CustomGroupComputer 
                        where CustomGroup_Idn in (" + groupInClause + ")" );

				computerIds = new int[dt.Rows.Count];
				int i = 0;
				foreach( DataRow row in dt.Rows )
					computerIds[i++] = Convert.ToInt32( row["Member_Idn"] );

				return dt.Rows.Count;
			}
			catch( Exception exp )
			{
				RollingLog.LogDebug( exp.ToString() );
				return -1;
			}
		}

		static USER_APM_DATA ApmPolicyUsersGet( CyviViaDatabase database, string ldapObjectName )
		{
			// Throws LdapObjectNotFoundException instead of returning an empty struct, so
			// ApmPolicyUsersAdd can use that catch as its insert branch.
			USER_APM_DATA userData = new USER_APM_DATA();

			DataRow row = database.ExecuteRowP(
				"SELECT * FROM APM_POLICY_USERS WHERE USER_NAME = ?",
				new object[] { ldapObjectName } );

			if ( row == null )
			{
				throw new LdapObjectNotFoundException( ldapObjectName );
			}

			userData.szUserName = row["USER_NAME"].ToString().Trim();
			userData.user_dbid = Convert.ToInt32( row["APM_POLICY_USERS_IDN"] );
			return userData;
		}

		[MTAThread]
		public static int ApmPolicyUsersAdd( CyviViaDatabase database, string ldapObjectName, LDAP_OBJECT_TYPE ldapType )
		{
			try
			{
				// Get-or-insert: an existing name returns its id without changing OBJECT_TYPE, and
				// only a missing name inserts a row with the given type; other exceptions from the
				// lookup propagate.
				return ApmPolicyUsersGet( database, ldapObjectName ).user_dbid;
			}
			catch( LdapObjectNotFoundException )
			{
				return database.ExecuteInsertP( "APM_POLICY_USERS", new string[] {"USER_NAME", "OBJECT_TYPE"}, 
					new object[] { ldapObjectName, Convert.ToInt32(ldapType) } );
			}
		}

		[MTAThread]
		public static bool ApmLdapObjectGetUser( CyviViaDatabase database, string username, out USER_APM_DATA apmUserData )
		{
			// Like ApmPolicyUsersGet but returns false for a missing name and also reads
			// OBJECT_TYPE; GetUser relies on the false result to tell not-found apart from
			// failure.
			apmUserData = new USER_APM_DATA();

			DataRow row = database.ExecuteRowP( "SELECT * FROM APM_POLICY_USERS WHERE USER_NAME = ?",
				new object[] { username } );

			if ( row == null )
				return false;

			apmUserData.szUserName = row["USER_NAME"].ToString().Trim();
			apmUserData.user_dbid = Convert.ToInt32( row["APM_POLICY_USERS_IDN"] );
			apmUserData.objectType = (LDAP_OBJECT_TYPE) Convert.ToInt32( row["OBJECT_TYPE"] );

			return true;
		}



		[MTAThread]
		public static DataTable LoadServers( CyviViaDatabase database )
		{
			return database.ExecuteDataTable( @"SELECT * FROM APM_LDAP_SERVER 
                  ORDER BY APM_LDAP_SERVER_IDN ASC" );
		}

		[MTAThread]
		public static void UpdateLdapObject( CyviViaDatabase database, USER_APM_DATA apmLdapData )
		{
			// Rewrites name and type of the row given by user_dbid, with the enum cast to int for
			// the parameter; when no row matches, the table is unchanged and no error is raised.
			database.ExecuteNonQueryP(
				@"update APM_POLICY_USERS 
                set USER_NAME = ?, OBJECT_TYPE = ? 
                where APM_POLICY_USERS_IDN = ?",
				new object[] { apmLdapData.szUserName, (int) apmLdapData.objectType, apmLdapData.user_dbid } );
		}

		[MTAThread]
		public static void DeleteTaskPolicy( CyviViaDatabase database, int taskId )
		{
			// The task id is passed as a string parameter.
			database.ExecuteNonQueryP( "delete from TaskPolicy where LD_TASK_IDN = ?",
				new object[] { taskId.ToString() } );
		}

		[MTAThread]
		public static void SetLdapObjectCanonicalName( CyviViaDatabase database,
			int ldapObjectId, string canonicalName )
		{
			// Stores the canonical name in upper case; a null canonicalName throws
			// NullReferenceException from ToUpper before any statement runs.
			database.ExecuteNonQueryP(
				@"update APM_POLICY_USERS 
                set CANONICAL_NAME = ? 
                where APM_POLICY_USERS_IDN = ?",
				new object[] { canonicalName.ToUpper(), ldapObjectId } );
		}

		[MTAThread]
		public static string ConsoleUsersWhoCanSeeComputer( string computer )
		{
			// Builds SQL text, not a result: the fragment yields console user ids and callers
			// place it inside IN (...). A user qualifies if the user, or a group the user belongs
			// to through ConsoleUserGroup, holds a scope containing the computer or a scope with
			// ScopeType 1. computer is inserted twice as raw SQL, so it can be a column such as
			// "Computer.Computer_Idn" for a correlated check or a literal id such as "42".
			return string.Format(
					@"select distinct User_Idn ConsoleUser_Idn from ConsoleUserGroup Where Group_Idn in (
					select ConsoleUserScope.ConsoleUser_Idn
					from ScopeComputer, ConsoleUserScope, Scope 
					where ScopeComputer.Scope_Idn = ConsoleUserScope.Scope_Idn
						AND Scope.Scope_Idn = ScopeComputer.Scope_Idn
						AND Computer_Idn = {0}
					union
						select ConsoleUserScope.ConsoleUser_Idn
						from ConsoleUserScope, Scope
						where Scope.Scope_Idn = ConsoleUserScope.Scope_Idn
							AND Scope.ScopeType = 1
					)
					union
						select ConsoleUserScope.ConsoleUser_Idn
						from ScopeComputer, ConsoleUserScope, Scope
						where ScopeComputer.Scope_Idn = ConsoleUserScope.Scope_Idn
							AND Scope.Scope_Idn = ScopeComputer.Scope_Idn
							AND Computer_Idn = {1}
					union
						select ConsoleUserScope.ConsoleUser_Idn
						from ConsoleUserScope, Scope
						where Scope.Scope_Idn = ConsoleUserScope.Scope_Idn
							AND Scope.ScopeType = 1", computer, computer );
		}

		[MTAThread]
		public static bool FindFirstPolicyForUser( CyviViaDatabase database, int user_dbid, out CLIENT_POL_DATA polClientData )
		{
			// Uses the static _table, which is shared by all instances of this class and by the
			// user and device searches alike.
			ThreadTable.IncrementingDataTable table = _table.Get();

			// distinct removes repeated rows when the same target and configuration are reached
			// more than once through the link table; no console-user filter applies here, unlike
			// the WithComputerIdn variant.
			table.Table = database.ExecuteDataTableP( 
				@"select distinct APM_TG_POLICIES.POLICY_TG_TYPE, APM_TG_POLICIES.POLICY_TG_FREQUENCY,
                    APM_TG_POLICIES.POLICY_TG_INTERVAL, APM_POLICY_CFG.POLICY_NAME, 
                    APM_POLICY_CFG.POLICY_INFO, APM_POLICY_CFG.POLICY_CMD_LINE,
				    APM_TG_POLICIES.APM_TG_POLICIES_IDN, APM_POLICY_CFG.APM_POLICY_CFG_IDN

				from APM_TG_POLICIES, 
                    APM_POLICY_CFG, 
                    APM_POL_TG_USERS 

				where APM_POL_TG_USERS.APM_POLICY_USERS_IDN = ? 
                    and APM_POL_TG_USERS.APM_TG_POLICIES_IDN = APM_TG_POLICIES.APM_TG_POLICIES_IDN 
				    and APM_TG_POLICIES.APM_POLICY_CFG_IDN = APM_POLICY_CFG.APM_POLICY_CFG_IDN 

				order by APM_TG_POLICIES.APM_TG_POLICIES_IDN",
				new object[] { user_dbid } );

			return FindNext( out polClientData );
		}

		[MTAThread]
		public static bool FindNext( out CLIENT_POL_DATA polClientData )
		{
			polClientData = new CLIENT_POL_DATA();

			// IsEnd is checked before reading, so the last row is returned by one call and only
			// the following call reports false and releases the cursor.
			if ( _table.Get().IsEnd )
			{
				_table.Release();
				return false;
			}
			DataRow row = _table.Get().GetNextRow();
			
			FillClientPolDataFromRow( row, ref polClientData );
			return true;
		}


		[MTAThread]
		public static void CloseFind()
		{
			// The instance catch blocks call this so a failed search does not leave rows behind
			// for FindNext.
			_table.Release();
		}

		[MTAThread]
		public static bool FindFirstForMachine( CyviViaDatabase database, int obj_root_idn,
			out CLIENT_POL_DATA polClientData )
		{
			ThreadTable.IncrementingDataTable table = _table.Get();

			// The target's CONSOLEUSER_IDN must be a console user who can see this device, so
			// targets created by users without scope over it are not offered for it; the device id
			// is both formatted into the visibility fragment and passed as the parameter.
			table.Table = database.ExecuteDataTableP( @"
							SELECT ATP.POLICY_TG_TYPE,
								ATP.POLICY_TG_FREQUENCY,
								ATP.POLICY_TG_INTERVAL,
								APC.POLICY_NAME, 
								APC.POLICY_INFO, 
								APC.POLICY_CMD_LINE,
								ATP.APM_TG_POLICIES_IDN, 
								APC.APM_POLICY_CFG_IDN
								
							FROM APM_TG_POLICIES ATP, 
								APM_POLICY_CFG APC, 
								APM_POL_TG_MACHS APTM 
								
							WHERE APTM.OBJECT_ROOT_IDN = ? 
								AND APTM.APM_TG_POLICIES_IDN = ATP.APM_TG_POLICIES_IDN 
								AND ATP.APM_POLICY_CFG_IDN = APC.APM_POLICY_CFG_IDN
								AND ATP.CONSOLEUSER_IDN IN (" + ConsoleUsersWhoCanSeeComputer( obj_root_idn.ToString() ) + @")
							ORDER BY ATP.APM_TG_POLICIES_IDN",
				new object[] { obj_root_idn } );

			return FindNext( out polClientData );
		}

		[MTAThread]
		public static bool FindFirstPolicyForUserWithComputerIdn( CyviViaDatabase database, int user_dbid,
			int computer_dbid, out CLIENT_POL_DATA polClientData )
		{
			ThreadTable.IncrementingDataTable table = _table.Get();
			// Same user join as FindFirstPolicyForUser, without distinct, plus the visibility
			// filter for computer_dbid: only targets created by console users who can see that
			// computer are returned.
			table.Table = database.ExecuteDataTableP(
				@"SELECT APM_TG_POLICIES.POLICY_TG_TYPE,
					APM_TG_POLICIES.POLICY_TG_FREQUENCY, 
					APM_TG_POLICIES.POLICY_TG_INTERVAL, 
					APM_POLICY_CFG.POLICY_NAME, 
					APM_POLICY_CFG.POLICY_INFO, 
					APM_POLICY_CFG.POLICY_CMD_LINE,
					APM_TG_POLICIES.APM_TG_POLICIES_IDN, 
					APM_POLICY_CFG.APM_POLICY_CFG_IDN

				FROM APM_TG_POLICIES, 
					APM_POLICY_CFG, 
					APM_POL_TG_USERS

				WHERE APM_POL_TG_USERS.APM_POLICY_USERS_IDN = ? 
					AND APM_POL_TG_USERS.APM_TG_POLICIES_IDN = APM_TG_POLICIES.APM_TG_POLICIES_IDN 
					AND APM_TG_POLICIES.APM_POLICY_CFG_IDN = APM_POLICY_CFG.APM_POLICY_CFG_IDN 
					AND APM_TG_POLICIES.CONSOLEUSER_IDN IN (" + ConsoleUsersWhoCanSeeComputer( computer_dbid.ToString() ) + @" )
				ORDER BY APM_TG_POLICIES.APM_TG_POLICIES_IDN",
				new object[] { user_dbid } );

			return FindNext( out polClientData );
		}


#endregion
		///////////////////////////////////////////////////////////////////////////////////////////////////

		static ThreadTable _table = new ThreadTable();

	}
}
