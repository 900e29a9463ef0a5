/*
 * Fills %Computer.X% macros in a command line with one computer's values from the database.
 * DatabaseBnfMacros does this in three steps that must run in order: ExtractBnfFromCommandLine
 * collects distinct macros, ResolveBnfForMachine reads one row whose columns follow that same
 * order, and ReplaceMacros substitutes the stored values; the static ReplaceMacros runs all three.
 * ApmPolicyUsers and ApmPolicies forward to APMAPI. ApmCommandLines is a Hashtable-backed
 * dictionary keyed by SWDVersions. The two interfaces declare callbacks for task logs and task
 * status.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Data;
	using System.Runtime.InteropServices;							// Interacting with COM

	using CyviVia.ManagementSuite.Database;
	using static CyviVia.ManagementSuite.Database.Bnf;
						
	/// <summary>
	/// Class to resolve computer BNF macros in a commandline from the database.
	/// </summary>
	public class DatabaseBnfMacros
	{
		/// <summary>
		/// Distinct macro strings, percent signs included, in first-seen order; this order sets the
		/// column order of the query and the index used to read the result row.
		/// </summary>
		protected System.Collections.ArrayList _bnfMacros;
		/// <summary>
		/// Maps each macro to its resolved value; rebuilt on every ResolveBnfForMachine call that
		/// finds macros, and read by ReplaceMacros.
		/// </summary>
		protected System.Collections.Specialized.HybridDictionary _bnfValues;
		
		public DatabaseBnfMacros()
		{
			_bnfMacros = new System.Collections.ArrayList();
			_bnfValues = new System.Collections.Specialized.HybridDictionary();		
		}

		/// <summary>
		/// Build list of BNF values to get from database
		/// </summary>
		/// <param name="commandline">The commandline from which to extract BNF macros</param>
		public void ExtractBnfFromCommandLine(string commandline)
		{
			// Only the exact case-sensitive prefix "%Computer." is matched. Example: "run
			// %Computer.Name% /q" gives i=4 and k=18, adds "%Computer.Name%", then resumes at 19.
			for( int i = 0;;)
			{
				// Find a BNF macro
				i = commandline.IndexOf("%Computer.", i);
				if ( -1 == i )
				{
					break;
				}

				// %Computer.Name%
				//  ^
				int j = i + 1;

				// The search starts after the opening percent so it is not taken as the closing
				// one; an unclosed macro ends the scan without being added.
				int k = commandline.IndexOf("%", j);
				if ( -1 == k )
				{
					break;
				}

				// %Computer.Name%
				//             ^
				// i              k

				int count = k + 1 - i;
				string bnf = commandline.Substring(i, count);

				// Duplicates are kept once, so each macro is one query column and one dictionary
				// key; HybridDictionary.Add in ResolveBnfForMachine would throw on a repeated key.
				if ( ! _bnfMacros.Contains(bnf) )
				{
					_bnfMacros.Add(bnf);
				}

				// Start at the k'th '%'
				i = k + 1;
			}
		}

		/// <summary>
		/// Get the list of BNF macros.  These are valid after calling ExtractBnfFromCommandLine
		/// </summary>
		/// <returns>The list of retrieved BNF macros</returns>
		public string[] GetBnfMacros()
		{
			// Returns a new array in extraction order; it is empty before extraction or when
			// nothing matched.
			return (string[])this._bnfMacros.ToArray(typeof(string));
		}

		/// <summary>
		/// Convert BNF macro from the form
		///		%Computer.Name%
		//	To IDAL BNF format
		//		"Computer"."Name"
		/// </summary>
		/// <param name="bnfMacro">The macro to convert</param>
		//// <returns>The BNF Macro in IDAL format</returns>
		protected string BnfMacroToIDalFormat(string bnfMacro)
		{
			// Make a valid IDAL BNF value
			//	%Computer.Name%
			// to
			//  "Computer"."Name"

			string[] parts = bnfMacro.Trim( new char[]{'%'} ).Split( new char[]{'.'} );
			// Example: "%Computer.Name%" trims to "Computer.Name" and splits to two parts, builds
			// "\"Computer\".\"Name\".", then the trailing dot is removed.
			string s = "";
			foreach(string part in parts)
			{
				s += "\"" + part + "\".";
			}
			return s.TrimEnd( new char[]{'.'} );
		}

		/// <summary>
		/// Convert the list of BNF macros to a list that IDAL can use
		/// </summary>
		/// <returns>An IDAL list of BNF values</returns>
		protected string[] GetColumns()
		{
			System.Collections.ArrayList cols = new System.Collections.ArrayList();

			// Keeps the _bnfMacros order, which the index loop in ResolveBnfForMachine relies on.
			foreach(string bnf in _bnfMacros)
			{
				cols.Add( BnfMacroToIDalFormat(bnf) );
			}

			return (string[])cols.ToArray(typeof(string));
		}

		/// <summary>
		/// Retrieve the BNF data from the database.  Call after calling ExtractBnfFromCommandLine.
		/// </summary>
		/// <param name="database">A Database connection to the CyviVia database</param>
		/// <param name="computerId">Id of the computer for which to get data</param>
		public void ResolveBnfForMachine(CyviViaDatabase database, int computerId)
		{
			const string noSort = "";
            const string noGroup = "";

			// If there are no BNF macros to resolve, then we're done
			if ( 0 == _bnfMacros.Count )
			{
				// With nothing extracted there is no database round trip, and _bnfValues is left
				// as it is.
				return;
			}

			// Example: computerId 42 gives the Computer.ID field name followed by = "42", with the
			// id in double quotes.
			string condition = String.Concat(Computer.ID, " = \"", computerId.ToString(), "\"");
			// GetSQL takes order, group and columns as object by ref, so they are boxed here;
			// one-element arrays holding an empty string stand for no sort and no grouping.
			object order = new string[]{noSort};
			object columns = GetColumns();

			object group = new string[]{noGroup};
			string cmd = database.IDal.GetSQL(database.ConnectionString, condition, ref order, ref group, ref columns, 0);
			// Only one row is read, and its columns are matched to macros by position, not by
			// name.
			DataRow data = database.ExecuteRow(cmd);

			// Now save off the values so we can find them all later, quickly
			// Under various lock conditions, we may need to clear out the values
			this._bnfValues.Clear();
			// Index count walks _bnfMacros and the row columns together and stops after the last
			// macro.
			for(int count = 0;;count++)
			{
				if ( count >= _bnfMacros.Count )
				{
					break;
				}

				// A null column becomes an empty string, so ReplaceMacros removes that macro from
				// the command line; otherwise TrimEnd(null) strips all trailing white space.
				if ( DBNull.Value == data[count] )
				{
					// A bnf macro that doesn't exist in the database
					// like %computer.notfound%
					this._bnfValues.Add(_bnfMacros[count], "");
				}
				else
				{
					// A valid macro like %computer.name%
					// datavalue[count] will have a trailing space
					// from the second select char(14)+Name.
					this._bnfValues.Add(_bnfMacros[count], Convert.ToString(data[count]).TrimEnd(null));
				}
			}
}

		/// <summary>
		/// After calling ResolveBnfForMachine, use this to replace macros in the commandline
		/// </summary>
		/// <param name="commandline">Modified commandline with BNF values from ResolveBnfForMachine</param>
		public void ReplaceMacros(ref string commandline)
		{
			// Every occurrence of each key is replaced, case-sensitively; with an empty map the
			// command line is returned unchanged.
			foreach(string key in this._bnfValues.Keys)
			{
				commandline = commandline.Replace(key, (string)this._bnfValues[key]);
			}
		}


		/// <summary>
		/// Convenience method to ExtractBnfFromCommandLine, ResolveBnfForMachine
		/// and ReplaceMacros
		/// </summary>
		/// <param name="database">An open database connection</param>
		/// <param name="computerId">The Application Monitoring computer ID</param>
		/// <param name="commandline">The commandline to modify</param>
		public static void ReplaceMacros(CyviViaDatabase database, int computerId, ref string commandline)
		{
			// A fresh instance per call means no macros or values from earlier command lines carry
			// over.
			DatabaseBnfMacros macros = new DatabaseBnfMacros();
			macros.ExtractBnfFromCommandLine(commandline);
			macros.ResolveBnfForMachine(database, computerId);
			macros.ReplaceMacros(ref commandline);
		}
	}

	/// <summary>
	/// Each Add method passes the name and a fixed LDAP object type to APMAPI.ApmPolicyUsersAdd and
	/// returns the id it gives.
	/// </summary>
	public class ApmPolicyUsers
	{
		/// <summary>
		/// Add an APM Policy User
		/// </summary>
		/// <param name="ldapObjectName">Name of the users as they exist in LDAP</param>
		/// <param name="ldapType">Policy user type</param>
		/// <returns>the APM Policy user ID</returns>
		public static int Add(CyviViaDatabase database, string ldapObjectName, LDAP_OBJECT_TYPE ldapType)
		{
			return APMAPI.ApmPolicyUsersAdd( database, ldapObjectName, ldapType );
		}
        
		public static int AddUser(CyviViaDatabase database, string ldapUserName)
		{
			return Add(database, ldapUserName, LDAP_OBJECT_TYPE.LDAP_OBJECT_USER);
		}

		public static int AddMachine(CyviViaDatabase database, string ldapMachineName)
		{
			return Add(database, ldapMachineName, LDAP_OBJECT_TYPE.LDAP_OBJECT_MACHINE);
		}

		public static int AddGroup(CyviViaDatabase database, string ldapGroupName)
		{
			return Add(database, ldapGroupName, LDAP_OBJECT_TYPE.LDAP_OBJECT_GROUP);
		}
	}

	/// <summary>
	/// Values rise by one from 0 to 10 in version order; they are the keys of ApmCommandLines.
	/// </summary>
	public enum SWDVersions
	{
		DALSALOR7_or_earlier = 0,
		DALSALOR8 = 1,
		DALSALOR8_5 = 2,
		DALSALOR8_6_1 = 3,
		DALSALOR8_7 = 4,
		DALSALOR8_7_5 = 5,
		DALSALOR8_7_7 = 6,
		DALSALOR8_7_8 = 7,
		DALSALOR8_8 = 8,
		DALSALOR8_8_1 = 9,
		DALSALOR9 = 10,
		// 038's name for 8.5 (an alias after the name it stands for).
		SWD_85 = DALSALOR8_5,
		// 097's names for the agents its handlers and command lines tell apart (aliases after the
		// names they stand for; its (int) thresholds are these numbers): Windows agents (none or
		// unknown: 7 or earlier; 8 and 8.7 before the file manifest; multi-package from 8.5; the
		// script host from 8.7.8; 9.0 and later the latest), Linux, Macintosh (OS 9 and 8.8), and
		// the versions with templated dependency files.
		LDMSSWD_VERSION_NONE = DALSALOR7_or_earlier,
		LDMSSWD_VERSION_8 = DALSALOR8,
		Version_Unknown = DALSALOR7_or_earlier,
		Version_8_7 = DALSALOR8,
		Version_8_7_SA = DALSALOR8_5,
		Version_Win7SP1 = DALSALOR8_7_8,
		Version_Magic_Version = DALSALOR9,
		Version_9_0 = DALSALOR9,
		Version_10_0 = DALSALOR9,
		Version8_5 = DALSALOR8_5,
		Version8_6 = DALSALOR8_6_1,
		Version8_7 = DALSALOR8_7,
		Version9_0 = DALSALOR9,
		NONE = DALSALOR7_or_earlier,
		OS9 = DALSALOR7_or_earlier,
		VERSIONx9x0x0x0 = DALSALOR7_or_earlier,
		DALSALOR88 = DALSALOR8_8,
		VERSIONx5x2x1x102502b = DALSALOR8_8,
		SWD_VERSION_NULL = DALSALOR7_or_earlier,
		SWD_VERSION_19_9_TO_20 = DALSALOR9,
		// 054's names: no version (the command line for every version), 8.8 and 9.0.
		NO_VERSION = DALSALOR7_or_earlier,
		VERSION_8_8_0 = DALSALOR8_8,
		VERSION_9_0_0 = DALSALOR9,
	}

	/// <summary>
	/// SWD Command lines for differing versions of DALSALOR
	/// </summary>
	public class ApmCommandLines : IDictionary
	{
		/// <summary>
		/// Hashtable store; SWDVersions keys are boxed, so lookups match only keys of that enum
		/// type.
		/// </summary>
		private IDictionary cmdLines;

		public ApmCommandLines()
		{
			this.cmdLines = new Hashtable();
		}

		/// <summary>
		/// Returns null for a version with no entry; a non-string value stored through the object
		/// indexer makes this getter throw InvalidCastException.
		/// </summary>
		public string this[SWDVersions key]
		{
			get 
			{
				return (string)this.cmdLines[key];
			}

			set
			{
				this.cmdLines[key] = value;
			}
		}

		#region IDictionary Members

		public System.Collections.ICollection Values
		{
			get
			{
				return this.cmdLines.Values;
			}
		}

		/// <summary>
		/// Accepts any key type; a boxed int such as 3 does not equal SWDVersions.DALSALOR8_6_1, so it
		/// reaches a different entry.
		/// </summary>
		public object this[object key]
		{
			get
			{
				return this.cmdLines[key];
			}
			set
			{
				this.cmdLines[key] = value;
			}
		}

		public void Remove(object key)
		{
			this.cmdLines.Remove(key);
		}

		public bool Contains(object key)
		{
			return this.cmdLines.Contains(key);
		}

		public void Clear()
		{
			this.cmdLines.Clear();
		}

		/// <summary>
		/// Throws on an existing key, unlike the indexer setters, which overwrite.
		/// </summary>
		public void Add(object key, object value)
		{
			this.cmdLines.Add(key, value);
		}

		public System.Collections.ICollection Keys
		{
			get
			{
				return this.cmdLines.Keys;
			}
		}

		public bool IsFixedSize
		{
			get
			{
				return this.cmdLines.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return this.cmdLines.IsReadOnly;
			}
		}

		public System.Collections.IDictionaryEnumerator GetEnumerator()
		{
			return this.cmdLines.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.cmdLines.GetEnumerator();
		}

		#endregion

		#region ICollection Members

		public bool IsSynchronized
		{
			get
			{
				return this.cmdLines.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return this.cmdLines.Count;
			}
		}

		public void CopyTo(System.Array array, int index)
		{
			this.cmdLines.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get
			{
				return this.cmdLines.SyncRoot;
			}
		}

		#endregion
	}


	/// <summary>
	/// Each method forwards its arguments unchanged to the APMAPI method of the same name and
	/// returns its result.
	/// </summary>
	public class ApmPolicies
	{
		public static string ConsoleUsersWhoCanSeeComputer(string computer)
		{
			return APMAPI.ConsoleUsersWhoCanSeeComputer(computer);
		}

		/// <summary>
		/// Returns whether a policy was found; polClientData holds whatever APMAPI writes.
		/// </summary>
		internal static bool FindFirstPolicyForUser(CyviViaDatabase database, int user_dbid, out CLIENT_POL_DATA polClientData)
		{
			return APMAPI.FindFirstPolicyForUser(database, user_dbid, out polClientData);
		}

		internal static bool FindFirstPolicyForUserWithComputerIdn(CyviViaDatabase database, int user_dbid, int computer_dbid, out CLIENT_POL_DATA polClientData)
		{
			return APMAPI.FindFirstPolicyForUserWithComputerIdn(database, user_dbid, computer_dbid, out polClientData);
		}

		internal static bool FindFirstForMachine(CyviViaDatabase database, int obj_root_idn, out CLIENT_POL_DATA polClientData)
		{
			return APMAPI.FindFirstForMachine(database, obj_root_idn, out polClientData);
		}
	}

	/// <summary>
	/// Interface for the Task Log callback from SD
	/// </summary> 
	public interface ITaskLogCallback
	{
		/// <summary>
		/// Hands the log text for one task and computer to the implementer.
		/// </summary>
		void UpdateLogFile(int taskId, int computerId, string log);
	}

	/// <summary>
	/// Interface for updating the task status
	/// </summary> 
	[ComVisible(true)]
	[InterfaceType( ComInterfaceType.InterfaceIsDual)]
	[Guid("23EC6F48-4FB2-451b-BF57-B08382E0AA8C")]
	public interface ITargetedApmTasks
	{
		/// <summary>
		/// statusTime is an int here but a string in CommitSDStatus; the dual COM interface keeps a
		/// fixed GUID, so member order and signatures form its COM contract.
		/// </summary>
		bool CommitApmTaskStatus(string deviceId, string ldapInfo, string name, int status, int statusTime);
		bool CommitSDStatus(int taskId, int packageId, int status, string deviceId, string ldapInfo, string message, string statusTime);
	}
}
