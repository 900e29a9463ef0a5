/*
 * Stores firewall actions reported by agents in the CyviViaFirewallAction table and reads them
 * back for reports. RecordActions builds each record from the agent's Action and saves it. It then
 * looks up the policy named by the action's configuration GUID, and for learning-type actions it
 * hands the file to UpdateTrustedFiles. The report queries join the table to computer, and to
 * ScopeComputer when a scope filter is present. GetApplications and GetActionCounts fold adjacent
 * rows into one entry that counts the reporting computers. The Purge methods delete rows by
 * computer, by cutoff date, or all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using CyviVia.ManagementSuite.PatchBiz.XML;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Reporting;
using Action = CyviVia.ManagementSuite.PatchBiz.XML.Action;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// One instance per table row or per reported action. Every constructor calls Initialize last,
	/// so Text always matches the ActionCode the instance ends up with.
	/// </summary>
	public class CyviViaFirewallAction
	{
		/// <summary>
		/// Stays -1 until Save(database) assigns the value returned by the insert.
		/// CyviViaFirewallAction_Idn reads and writes this same field.
		/// </summary>
		public int ID = -1;
		public int CyviViaFirewallAction_Idn
		{
			get { return ID; }
			set { ID = value; }
		}
		public string Text;				
		public int Computer_Idn;		
		public string ActionTaken;		
		public SecurityActionCode ActionCode;	
		public DateTime ActionDate;		
		public string Application;		
		public string Hash;				
		public string ComputerDisplayName;
		public SecurityActionType Type;
		public long FileSize;
		public DateTime FileDate;
		public string FileVersion;
		public string UserName;			
		public string ConfigGUID;
		/// <summary>
		/// Never stored. Only GetApplications and GetActionCounts set it, starting at 1 for each
		/// grouped entry.
		/// </summary>
		public int NumberOfComputersReporting;

		/// <summary>
		/// Copies the name, code, type, user and GUID straight from the agent action. The date and
		/// the pipe-delimited status string are parsed inside one catch-all block, so a failure
		/// there leaves the remaining fields at their defaults.
		/// </summary>
		public CyviViaFirewallAction( int computer_idn, Action action )
		{
			this.Computer_Idn = computer_idn;
			this.ActionTaken = action.name;
			this.ActionCode = (SecurityActionCode) action.code;
			this.Type = (SecurityActionType) action.type;
			this.UserName = action.user;
			this.ConfigGUID = action.configguid;
			try
			{
				using( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
				{
					// A positive action.date is converted by TimeTToDateTime. Zero or a negative
					// value falls back to the database's current date.
					if ( action.date > 0 )
						ActionDate = Database.Database.TimeTToDateTime( action.date );
					else
						ActionDate = database.GetDate();
				}
				// Status is expected as application|hash|size|filetime|version. For example,
				// "c:\a.exe|ab12" sets Application and Hash, then status[2] throws, leaving
				// FileSize 0, FileDate MinValue and FileVersion null.
				string[] status = action.status.Split( '|' );
				this.Application = status[0] ;
				this.Hash = status[1];
				this.FileSize = Convert.ToInt64( status[2] );
				// The fourth field is read as a Windows FILETIME, a count of 100-nanosecond ticks
				// since 1601 UTC.
				this.FileDate = DateTime.FromFileTimeUtc( Convert.ToInt64( status[3] ) );
				this.FileVersion = status[4];
			}
			catch{}
			this.Initialize();
		}
		public CyviViaFirewallAction()
		{
			this.Initialize();
		}

		/// <summary>
		/// Throws when Fill returns false, which happens for a null row or any conversion error
		/// Fill catches.
		/// </summary>
		public CyviViaFirewallAction(DataRow row)
		{
			if( !Fill( row ) )
				throw new Exception( "CyviViaFirewallAction constructor for DataRow cannot fill record for " + row );

			this.Initialize();
		}

		protected void Initialize()
		{
			// Runs after Fill in the DataRow constructor, so Text reflects the stored ActionCode
			// rather than the default.
			this.Text = SecurityAction.GetActionCodeAsString( this.ActionCode );
                    
		}
		/// <summary>
		/// Quoted report column paths. ColumnsToGetBnf2 lists them in the same order as the SQL
		/// columns.
		/// </summary>
		public static readonly string ActionTakenBnf			= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"Action Taken\"";
		public static readonly string ActionCodeBnf				= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"Action Code\"";
		public static readonly string ActionDateBnf				= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"Action Date\"";
		public static readonly string ApplicationBnf			= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"Application\"";
		public static readonly string MD5HashBnf				= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"MD5 Hash\"";
		public static readonly string FileSizeBnf				= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"File Size\"";
		public static readonly string FileDateBnf				= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"File Date\"";
		public static readonly string FileVersionBnf			= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"File Version\"";
		public static readonly string UserNameBnf				= "\"Computer\".\"Security\".\"CyviVia Firewall\".\"User name\"";
		public static readonly string ConfigGUIDBnf			    = "\"Computer\".\"Security\".\"CyviVia Firewall\".\"Configuration GUID\"";
		public static readonly string ActionTypeCodeBnf		    = "\"Computer\".\"Security\".\"CyviVia Firewall\".\"Action Type Code\"";

		/// <summary>
		/// Only the action's type decides the result: types 82 and 84 count as learning.
		/// </summary>
		static bool IsLearning( SecurityConfiguration.ProtectionMode currentMode, Action action )
		{
			return	( action.type == 82 ||
					action.type == 84 );
		}

		/// <summary>
		/// Each action is handled on its own. An exception is logged and the loop moves on, so one
		/// bad action does not stop the rest of the batch.
		/// </summary>
		public static void RecordActions( CyviViaDatabase database, int computer_idn, List<Action> actions )
		{
			CyviViaFirewall	cyviviaFirewallConfig = null;
			string lastGUID = null;
			
			foreach( Action action in actions )
			{
				try
				{
					CyviViaFirewallAction	cyviviaFirewallAction = new CyviViaFirewallAction( computer_idn, action );
					cyviviaFirewallAction.Save( database );

					// cache the last policy we've read
					if( lastGUID != action.configguid )
					{
						// Only one GUID is remembered, so the lookup repeats whenever the GUID
						// changes. A null lookup result is kept too, so later actions with the
						// same GUID skip the trusted-file step without looking again.
						lastGUID = action.configguid;
						cyviviaFirewallConfig = (CyviViaFirewall) AgentBehavior.FindWithGuid( BehaviorTypeEnum.CyviViaFirewall, lastGUID );
					}

					// Without a matching policy the action is stored but nothing is learned.
					if (cyviviaFirewallConfig != null)
					{
						if (IsLearning(cyviviaFirewallConfig.FirewallMode, action))
							UpdateTrustedFiles( cyviviaFirewallConfig, computer_idn, action, cyviviaFirewallAction );
					}
				}
				catch( Exception ex )
				{
					RollingLog.Log( "RecordActions for CyviViaFirewall failed: " + ex.ToString() );
				}
			}
		}

		/// <summary>
		/// Each optional column is checked with Contains, so the same method fills from full
		/// selects and from narrow ones such as GetActionCounts' three columns. Any exception is
		/// logged and reported as false instead of thrown.
		/// </summary>
		public virtual bool Fill( DataRow row )
		{
			try
			{
				if( row == null )
					return false;

				if( row.Table.Columns.Contains( "CyviViaFirewallAction_Idn" ) )
					CyviViaFirewallAction_Idn = Convert.ToInt32( row["CyviViaFirewallAction_Idn"] );
				if( row.Table.Columns.Contains( "ActionCode" ) )
					ActionCode = (SecurityActionCode) Convert.ToInt32( row["ActionCode"] );
				if( row.Table.Columns.Contains( "Computer_Idn" ) )
					Computer_Idn = Convert.ToInt32( row["Computer_Idn"] );
				if( row.Table.Columns.Contains( "ActionDate" ) )
					ActionDate = Convert.ToDateTime( GlobalBiz.GetOptionalRowStringValue( row, "ActionDate" ) );
				if( row.Table.Columns.Contains( "ActionTaken" ) )
					ActionTaken = GlobalBiz.GetOptionalRowStringValue( row, "ActionTaken" );
				if( row.Table.Columns.Contains( "Type" ) )
					Type = (SecurityActionType) GlobalBiz.GetOptionalRowIntValue( row, "Type", 0 );

				// These four are read without a Contains check and rely on
				// GetOptionalRowStringValue for absent or null values.
				ComputerDisplayName = GlobalBiz.GetOptionalRowStringValue( row, "DisplayName" );
				Application = GlobalBiz.GetOptionalRowStringValue( row, "Application" );
				Hash = GlobalBiz.GetOptionalRowStringValue( row, "Hash" );
				this.FileVersion = GlobalBiz.GetOptionalRowStringValue( row, "FileVersion" );

				// A null or missing FileDate leaves the field unchanged. A value that fails to
				// convert becomes DateTime.MinValue, which Save later stores as NULL.
				if( row.Table.Columns.Contains( "FileDate" ) && row["FileDate"] != DBNull.Value )
				{
					try
					{
						FileDate = Convert.ToDateTime( row["FileDate"] );
					}
					catch
					{
						FileDate = DateTime.MinValue;
					}
				}
				if( row.Table.Columns.Contains( "FileSize" ) && row["FileSize"] != DBNull.Value )
					FileSize = Convert.ToInt64( row["FileSize"] );
				if( row.Table.Columns.Contains( "UserName" ) )
					UserName = GlobalBiz.GetOptionalRowStringValue( row, "UserName" );
				if( row.Table.Columns.Contains( "ConfigGUID" ) )
					ConfigGUID = GlobalBiz.GetOptionalRowStringValue( row, "ConfigGUID" );

				return true;
			}
			catch( Exception ex )
			{
				RollingLog.Log( "CyviViaFirewallAction.Fill Exception: " + ex.ToString() );
				return false;
			}
		}

		// Sorts a learned application into the trusted file lists of the firewall policy.
		// If LearningMatchAnyList is set, every trusted file list of the policy that contains
		// the file records it; otherwise, or if no list matched, the file goes into the learning list.
		public static void UpdateTrustedFiles( CyviViaFirewall cyviviaFirewallConfig, int computer_idn, Action action, CyviViaFirewallAction firewallAction )
		{
			// Files without a usable hash or file name are never added to any list.
			if (!IsHashValid(firewallAction.Hash) || !IsAppValid(firewallAction.Application))
			{
				RollingLog.Log("UpdateTrustedFiles failed: invalid hash or filename");
				return;
			}

			// always look up the learning list - we need it in case we are not matching!
			TrustedFileList learningList = (TrustedFileList) AgentBehavior.FindWithGuid( BehaviorTypeEnum.TrustedFileList, cyviviaFirewallConfig.LearningListGuid );

			// When matching is on, the loop does not stop at the first hit. Every configured list
			// that already contains the file gets the computer added, and each list is saved at
			// once.
			if ( cyviviaFirewallConfig.LearningMatchAnyList )
			{
				// lookup the app in the lists, and if need, recording there
				TrustedFileList learningMatch = null;

				bool	foundMatch = false;
				foreach( string fileListGUID in cyviviaFirewallConfig.TrustedFileListGuids )
				{
					// GUIDs that no longer resolve to a list give null and are skipped.
					learningMatch = (TrustedFileList) AgentBehavior.FindWithGuid( BehaviorTypeEnum.TrustedFileList, fileListGUID );
					if ( learningMatch != null && learningMatch.Contains( firewallAction ) ) 
					{
						learningMatch.Add( firewallAction , computer_idn );
						learningMatch.Save();
						foundMatch = true;
					}
				}
				// The learning list is used only when no configured list matched.
				if ( foundMatch )
					return;  // done recording
			}
			//  if not using LearningMatchAnyList, then add the item to the learning list
			if ( learningList != null ) 
			{
				// If the learning list GUID does not resolve, the file is recorded nowhere.
				learningList.Add( firewallAction, computer_idn );
				learningList.Save();
				return;
			}				
		}



		/// <summary>
		/// Opens and disposes its own connection. RecordActions calls the overload below instead,
		/// reusing the caller's database.
		/// </summary>
		public bool Save()
		{
			try
			{
				using( CyviViaDatabase database = Data.DB.GetFresh() )
				{
					return Save( database );
				}
			} 
			catch( Exception ex ) 
			{
				RollingLog.Log( "CyviViaFirewallAction.Save: " + ex.ToString() );
				return false;
			}
		}

		public bool Save(CyviViaDatabase database)
		{
			try
			{
				// The column names and the values that follow must stay in the same order, since
				// they pair up by position. The returned identity becomes this record's ID.
				CyviViaFirewallAction_Idn = database.ExecuteInsertP( "CyviViaFirewallAction",
								new string[]
								{
									"Computer_Idn",
									"actionTaken",
									"ActionCode",
									"ActionDate",
									"Application",
									"Hash",
									"Type",
									"FileSize",
									"FileDate",
									"FileVersion",
									"UserName",
									"ConfigGUID"
								},
								Computer_Idn,
								ActionTaken,
								ActionCode,
								ActionDate,
								Application,
								Hash,
								Type,
                                                                FileSize,
								( FileDate > new DateTime( 1970, 1, 1 ) ) ? FileDate : (DateTime?) null,
								this.FileVersion,
								UserName,
								ConfigGUID
					);

				return true;
			}
			catch( Exception ex ) 
			{
				RollingLog.Log( "CyviViaFirewallAction.Save: " + ex.ToString() );
				return false;
			}
		}

		/// <summary>
		/// A hash made only of zeros counts as empty: "0000" trims to "" and fails, while "00a0"
		/// trims to "a" and passes.
		/// </summary>
		public static bool IsHashValid(string hash)
		{
			if (hash == "" || hash == null) return false;
			if (hash.Trim('0') == "") return false;
			return true;
		}

		/// <summary>
		/// Requires a file name part: "C:\dir\" yields "" and fails, and null yields null and
		/// fails.
		/// </summary>
		public static bool IsAppValid(string application)
		{
			string file = Path.GetFileName(application);
			if (file == "" || file == null) 
				return false;
			return true;
		}

		public static string ColumnsToGet
		{
			get
			{
				// Every column carries the alias ha, so the FROM clause must alias
				// CyviViaFirewallAction as ha.
				return "ha.CyviViaFirewallAction_Idn, ha.Computer_Idn, ha.ActionTaken, ha.ActionCode, ha.ActionDate, ha.Application, ha.Hash, ha.Type, ha.FileSize, ha.FileDate, ha.FileVersion, ha.UserName, ha.ConfigGUID";
			}
		}

		public static string ColumnsToGet2
		{
			get
			{
				// Adds the computer's display name and so needs computer aliased as c.
				return ColumnsToGet + ", c.displayname";
			}
		}

		/// <summary>
		/// Mirrors ColumnsToGet2 entry for entry. The first entry is the plain column name rather
		/// than a quoted path.
		/// </summary>
		public static System.Collections.ArrayList ColumnsToGetBnf2
		{
			get
			{
				System.Collections.ArrayList	columns = new ArrayList();
				columns.Add( "CyviViaFirewallAction_Idn" );
				columns.Add( CyviVia.ManagementSuite.Database.Bnf.Computer.ID );
				columns.Add( ActionTakenBnf );
				columns.Add( ActionCodeBnf );
				columns.Add( ActionDateBnf );
				columns.Add( ApplicationBnf );
				columns.Add( MD5HashBnf );
				columns.Add( ActionTypeCodeBnf );
				columns.Add( FileSizeBnf );
				columns.Add( FileDateBnf );
				columns.Add( FileVersionBnf );
				columns.Add( UserNameBnf );
				columns.Add( ConfigGUIDBnf );
				columns.Add( CyviVia.ManagementSuite.Database.Bnf.Computer.DisplayName );
				return columns;
			}
		}

		/// <summary>
		/// Parses each comma-separated part as an integer and prints it again in invariant form, so
		/// only numbers reach the IN list. For example, " 3, 7" becomes "3,7". An empty or
		/// non-numeric part, as in "3,", throws FormatException out of the calling report method.
		/// </summary>
		private static string ScopeIdnList( string scopeList )
		{
			List<string> idns = new List<string>();
			foreach( string part in scopeList.Split( ',' ) )
				idns.Add( int.Parse( part.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture ).ToString( System.Globalization.CultureInfo.InvariantCulture ) );
			return string.Join( ",", idns );
		}

		public static ArrayList GetApplications( ReportParameters parameters )
		{
			using( CyviViaDatabase	database = Data.DB.GetFresh() )
			{
				// Both ScopeFilter and ScopeList must be non-blank. Only ScopeList's values reach
				// the query.
				bool	hasScopeFilter =	parameters.ScopeFilter != null &&
											parameters.ScopeFilter.Trim() != string.Empty &&
											parameters.ScopeList != null && 
											parameters.ScopeList.Trim() != string.Empty;
				string	scopeString = hasScopeFilter ? parameters.ScopeList.Trim() : string.Empty;
            
				string	sCmd;
				// Without a scope filter the same template is filled with empty strings, leaving
				// just the computer join.
				if( !hasScopeFilter )
					sCmd = String.Format( "SELECT DISTINCT ha.computer_idn, ha.application, ha.hash, ha.FileVersion, ha.FileSize, ha.FileDate FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.computer_idn = c.computer_idn {1} {2} ORDER BY ha.hash, ha.computer_idn", 
											"", "", "" );
				else
					sCmd = String.Format( "SELECT DISTINCT ha.computer_idn, ha.application, ha.hash, ha.FileVersion, ha.FileSize, ha.FileDate FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.computer_idn = c.computer_idn {1} {2} ORDER BY ha.hash, ha.computer_idn", 
											", ScopeComputer sc ", "and c.Computer_Idn = sc.Computer_Idn ", string.Format( "and sc.Scope_Idn in ({0})", ScopeIdnList( scopeString ) ) );

				DataTable				dt = database.ExecuteDataTable( sCmd );
				ArrayList				actions = new ArrayList();
				CyviViaFirewallAction	previousAction = null;
				
				// Rows arrive ordered by hash, then computer, so all rows for one hash are
				// adjacent and fold into the first of them. For example, rows for hash H from
				// computers 1, 1 and 2 produce one entry with a count of 2. A row from the same
				// computer as the row before it adds nothing.
				int						lastComputer_Idn = -1;
				foreach( DataRow dr in dt.Rows )
				{
					try
					{
						CyviViaFirewallAction	a = new CyviViaFirewallAction( dr );
						a.NumberOfComputersReporting = 1;
						if( previousAction != null )
						{
							if( a.Hash == previousAction.Hash )
							{
								// the previous action is the same as this one
								if( lastComputer_Idn != a.Computer_Idn )
									previousAction.NumberOfComputersReporting++;
								lastComputer_Idn = a.Computer_Idn;
								continue;
							}
						}
						// no, so we need to remember this action so it can be the same next time
						previousAction = a;
						lastComputer_Idn = a.Computer_Idn;
						actions.Add( a );
					}
					catch( Exception e )
					{
						// A row that cannot be filled is logged and skipped. It does not become
						// the previous action.
						RollingLog.Log( e.ToString() );
					}
				}
				return actions;
			}
		}

		/// <summary>
		/// Because DISTINCT covers only code, type and computer, each computer appears at most once
		/// per code/type pair. The folded count is therefore the number of distinct computers. For
		/// example, code 3 type 1 reported by computers 4 and 9 gives a single entry with a count
		/// of 2.
		/// </summary>
		public static ArrayList GetActionCounts( ReportParameters parameters )
		{
			using( CyviViaDatabase	database = Data.DB.GetFresh() )
			{
				bool	hasScopeFilter =	parameters.ScopeFilter != null &&
											parameters.ScopeFilter.Trim() != string.Empty &&
											parameters.ScopeList != null && 
											parameters.ScopeList.Trim() != string.Empty;
				string	scopeString = hasScopeFilter ? parameters.ScopeList.Trim() : string.Empty;
            
				string	sCmd;
				if( !hasScopeFilter )
					sCmd = String.Format( "SELECT DISTINCT ha.ActionCode, ha.Type, ha.Computer_Idn FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.computer_idn = c.computer_idn {1} {2} ORDER BY ha.ActionCode, ha.Type, ha.computer_idn", 
											"", "", "" );
				else
					sCmd = String.Format( "SELECT DISTINCT ha.ActionCode, ha.Type, ha.Computer_Idn FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.computer_idn = c.computer_idn {1} {2} ORDER BY ha.ActionCode, ha.Type, ha.computer_idn", 
											", ScopeComputer sc ", "and c.Computer_Idn = sc.Computer_Idn ", string.Format( "and sc.Scope_Idn in ({0})", ScopeIdnList( scopeString ) ) );

				DataTable				dt = database.ExecuteDataTable( sCmd );
				ArrayList				actions = new ArrayList();
				CyviViaFirewallAction	previousAction = null;
			
				foreach( DataRow dr in dt.Rows )
				{
					try
					{
						CyviViaFirewallAction	a = new CyviViaFirewallAction( dr );
						a.NumberOfComputersReporting = 1;
						if( previousAction != null )
						{
							if( a.ActionCode == previousAction.ActionCode &&
								a.Type == previousAction.Type )
							{
								// the previous action is the same as this one
								if( previousAction.Computer_Idn != a.Computer_Idn )
									previousAction.NumberOfComputersReporting++;
								continue;
							}
						}
						// no, so we need to remember this action so it can be the same next time
						previousAction = a;
						actions.Add( a );
					}
					catch( Exception e )
					{
						RollingLog.Log( e.ToString() );
					}
				}
				return actions;
			}
		}

		public static DataTable GetActionsForApplicationDataTable( string hash, bool orderByComputerThenActionCode, ReportParameters parameters )
		{
			using( CyviViaDatabase	database = Data.DB.GetFresh() )
			{
				bool	hasScopeFilter =	parameters.ScopeFilter != null &&
											parameters.ScopeFilter.Trim() != string.Empty &&
											parameters.ScopeList != null && 
											parameters.ScopeList.Trim() != string.Empty;
				string	scopeString = hasScopeFilter ? parameters.ScopeList.Trim() : string.Empty;
            
				string	sCmd;
				// The hash is bound as the only parameter. The scope IDs are inlined after
				// ScopeIdnList has reduced them to integers.
				if( hasScopeFilter )
				sCmd = String.Format( "SELECT " + ColumnsToGet2 + " FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.hash = ? and ha.computer_idn = c.computer_idn {1} {2} ORDER BY {3} ha.ActionDate desc",
											", ScopeComputer sc ", "and c.Computer_Idn = sc.Computer_Idn ", string.Format( "and sc.Scope_Idn in ({0})", ScopeIdnList( scopeString ) ),
											( orderByComputerThenActionCode ) ? "c.DisplayName,ha.ActionCode," : "" );
				else
				sCmd = String.Format( "SELECT " + ColumnsToGet2 + " FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.hash = ? and ha.computer_idn = c.computer_idn {1} {2} ORDER BY {3} ha.ActionDate desc", 
											"", "", "",
											( orderByComputerThenActionCode ) ? "c.DisplayName,ha.ActionCode," : "" );

				return database.ExecuteDataTableP( sCmd, hash );
			}
		}

		/// <summary>
		/// Rows come back newest insert first because of the descending ID order, and
		/// GetActionRecords relies on that for ties.
		/// </summary>
		public static DataTable GetActionRecordsDataTable( int computer_idn )
		{
			using( CyviViaDatabase	database = Data.DB.GetFresh() )
			{
				string	sCmd = "SELECT DISTINCT " + ColumnsToGet + " FROM CyviViaFirewallAction ha " +
										" WHERE ha.Computer_Idn = ? order by ha.CyviViaFirewallAction_Idn desc";

				return database.ExecuteDataTableP( sCmd, computer_idn );
			}
		}

		/// <summary>
		/// With onlyGetLastActionRecord false, every row is returned in query order and the
		/// dictionary stays empty. With it true, only the latest record for each hash and action
		/// code pair is kept.
		/// </summary>
		static public ArrayList GetActionRecords( int computer_idn, bool onlyGetLastActionRecord )
		{
			Hashtable recordsDictionary = new Hashtable();
			ArrayList resultsList = new ArrayList();
			DataTable	dt = GetActionRecordsDataTable( computer_idn );
			if( dt == null )
				return resultsList;

			CyviViaFirewallAction previousRecord = null;

			foreach( DataRow dr in dt.Rows )
			{
				// The DataRow constructor throws if Fill fails, and nothing here catches it, so
				// one bad row ends the call.
				CyviViaFirewallAction record = new CyviViaFirewallAction( dr );
				// For example, hash "ab12" with action code 3 gives the key "ab12.3".
				string theKey = String.Format("{0}.{1}", record.Hash, (int)record.ActionCode);

				if (onlyGetLastActionRecord)
				{
					try
					{
						// Looking up a missing key in a Hashtable returns null, so a first
						// sighting takes the null branch.
						previousRecord = (CyviViaFirewallAction) recordsDictionary[theKey];
					}
					catch
					{
						previousRecord = null;
					}

					// Ties keep the record seen first, which is the one with the higher ID.
					// Hashtable gives no order, so the kept records come back in no set order.
					if (previousRecord == null || previousRecord.ActionDate < record.ActionDate)
						recordsDictionary[theKey] = record;
				}
				else
				{
					resultsList.Add(record);
				}
			}

			resultsList.AddRange(recordsDictionary.Values);
			return resultsList;
		}

		public static DataTable GetActionsForActionTypeDataTable( SecurityActionCode actionCode, SecurityActionType actionType, ReportParameters parameters )
		{
			using( CyviViaDatabase	database = Data.DB.GetFresh() )
			{
				bool	hasScopeFilter =	parameters.ScopeFilter != null &&
											parameters.ScopeFilter.Trim() != string.Empty &&
											parameters.ScopeList != null && 
											parameters.ScopeList.Trim() != string.Empty;
				string	scopeString = hasScopeFilter ? parameters.ScopeList.Trim() : string.Empty;
            
				string	sCmd;
				// The code and type are formatted into the SQL as integers from the enum casts.
				if( hasScopeFilter )
					sCmd = String.Format( "SELECT " + ColumnsToGet2 + " FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.ActionCode = {1} and ha.Type = {2} and ha.computer_idn = c.computer_idn {3} {4} ORDER BY ha.ActionDate desc",
											", ScopeComputer sc ", (int) actionCode, (int) actionType, "and c.Computer_Idn = sc.Computer_Idn ", string.Format( "and sc.Scope_Idn in ({0})", ScopeIdnList( scopeString ) ) );
				else
					sCmd = String.Format( "SELECT " + ColumnsToGet2 + " FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.ActionCode = {1} and ha.Type = {2} and ha.computer_idn = c.computer_idn {3} {4} ORDER BY ha.ActionDate desc", 
											"", (int) actionCode, (int) actionType, "", "" );

				return database.ExecuteDataTable( sCmd );
			}
		}

		public static DataTable GetActionsDataTable( DateTime minDate, ReportParameters parameters )
		{
			using( CyviViaDatabase	database = Data.DB.GetFresh() )
			{
				bool	hasScopeFilter =	parameters.ScopeFilter != null &&
											parameters.ScopeFilter.Trim() != string.Empty &&
											parameters.ScopeList != null && 
											parameters.ScopeList.Trim() != string.Empty;
				string	scopeString = hasScopeFilter ? parameters.ScopeList.Trim() : string.Empty;
            
				string	sCmd;
				// DateTime.MinValue switches the date filter off. When the filter is on, its "?"
				// is the only placeholder, matching the single value added to parms below.
				string	whereClause = minDate > DateTime.MinValue ? "AND ha.ActionDate > ? " : "";
				if( hasScopeFilter )
					sCmd = String.Format( "SELECT " + ColumnsToGet2 + " FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.computer_idn = c.computer_idn " + whereClause + "{1} {2} ORDER BY ha.ActionDate desc",
											", ScopeComputer sc ", "AND c.Computer_Idn = sc.Computer_Idn ", string.Format( "AND sc.Scope_Idn in ({0})", ScopeIdnList( scopeString ) ) );
				else
					sCmd = String.Format( "SELECT " + ColumnsToGet2 + " FROM CyviViaFirewallAction ha, computer c {0}WHERE ha.computer_idn = c.computer_idn " + whereClause + "{1} {2} ORDER BY ha.ActionDate desc", 
											"", "", "" );
				
				ArrayList parms = new ArrayList();
				if( minDate > DateTime.MinValue )
					parms.Add( minDate );
				return database.ExecuteDataTableP( sCmd, parms.ToArray() );
			}
		}

		/// <summary>
		/// Deletes every row for the computer. Errors are logged, not thrown.
		/// </summary>
		public static void Purge( int computer_idn )
		{
			try
			{
				CyviViaDatabase	database = null;
				using( database = Data.DB.GetFresh() )
				{
					RollingLog.Log( "Deleting all CyviVia Firewall activity for computer idn: {0}", computer_idn );
					string sCmd = string.Format( "DELETE from CyviViaFirewallAction where Computer_Idn = {0}", computer_idn );
					database.ExecuteNonQuery( sCmd );
				}
			}
			catch( Exception ex )
			{
				RollingLog.Log( "Purge failed: " + ex.ToString() );
			}
		}

		/// <summary>
		/// Keeps the cutoff day itself: a cutoff at 15:30 becomes that day's midnight, so only rows
		/// from earlier days are deleted. The computer ID is bound as a parameter, while the date
		/// is inlined through PrepToString.
		/// </summary>
		public static void Purge( int computer_idn, DateTime cutOffDate )
		{
			try
			{
				CyviViaDatabase	database = null;
				using( database = Data.DB.GetFresh() )
				{
					DateTime vacuumBeforeDate = new DateTime( cutOffDate.Year, cutOffDate.Month, cutOffDate.Day );

					string sCmd = string.Format( "DELETE from CyviViaFirewallAction WHERE Computer_Idn = ? AND ActionDate < {0}", database.PrepToString( vacuumBeforeDate ) );
					
					database.ExecuteNonQueryP( sCmd, -1, computer_idn );
				}
			} 
			catch( Exception ex )
			{
				RollingLog.Log( "Purge failed: " + ex.ToString() );
			}
		}

		/// <summary>
		/// Empties the whole table. Failures are only logged.
		/// </summary>
		public static void PurgeAll()
		{
			try
			{
				CyviViaDatabase	database = null;
				using( database = Data.DB.GetFresh() )
				{
					database.ExecuteNonQuery( "DELETE from CyviViaFirewallAction" );
				}
			}
			catch( Exception ex )
			{
				RollingLog.Log( "PurgeAll failed: " + ex.ToString() );
			}
		}

		/// <summary>
		/// Applies the same midnight truncation as the per-computer overload, but binds the date as
		/// a parameter and covers all computers.
		/// </summary>
		public static void Purge( DateTime cutOffDate )
		{
			try
			{
				CyviViaDatabase	database = null;
				using( database = Data.DB.GetFresh() )
				{
					DateTime vacuumBeforeDate = new DateTime( cutOffDate.Year, cutOffDate.Month, cutOffDate.Day );

					RollingLog.Log( "Purging all CyviVia Firewall activity before: {0}", vacuumBeforeDate );
					database.ExecuteNonQueryP(
						"DELETE from CyviViaFirewallAction WHERE ActionDate < ?", vacuumBeforeDate );
				}
			}
			catch( Exception ex )
			{
				RollingLog.Log( "Purge failed: " + ex.ToString() );
			}
		}

	}
}
