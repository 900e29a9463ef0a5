/*
 * Serves authenticated console users over SOAP. Each web method first calls AuthenticateUser,
 * which checks the caller's rights once, binds the database object to their console user id and
 * caches it in the ASP.NET session; the method then reads devices, saved queries or column sets
 * through that object. Device data is requested as BNF column paths that IDal.GetSQL turns into
 * SQL, and GetColumnsFromXLM takes the requested columns from a saved column set name or from an
 * XML list. GetMachineData returns flat column/value pairs. GetMachineDataEx runs one-to-many
 * columns as separate queries and nests every value into an XML tree through ParseBNFItems and
 * CreateChildNode. Failures are logged and become empty or null results rather than SOAP faults.
 */
#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Xml;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.UserManagement.Business;
using Microsoft.Win32;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

#endregion

namespace CyviVia.ManagementSuite.MBSDK
{
	/// <summary>
	/// Web service exposing inventory and query data of the core server
	/// </summary>
	[WebService(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
	public partial class MBSDK : System.Web.Services.WebService
	{

		#region Constructor

		public MBSDK()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();
		}

		static MBSDK()
		{
			// Sends Trace output to the process's standard output; AutoFlush writes each message
			// out at once instead of buffering it.
			System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(Console.Out));
			System.Diagnostics.Trace.AutoFlush = true;
		}		
		#endregion

		#region Constants

		protected const string SNAPIN_NAME = "Execute INI Script";
		protected const string SNAPIN_EXE_NAME = "custjob.exe";
		/// <summary>
		/// Console user id that owns public queries and column sets; ListQueries and ListMachines
		/// pair it with the caller's own id when looking up saved queries.
		/// </summary>
		protected const int PUBLIC_USER_IDN = 1;
		/// <summary>
		/// Registry key paths below HKEY_LOCAL_MACHINE; GetVersion reads the value named by
		/// LDREG_LDMSPRODVER under LDREG_LDMSVERPATH.
		/// </summary>
		public const string LDREG_BASEPATH = @"SOFTWARE\CyviVia\ManagementSuite";
		public const string LDREG_MBSDKPATH = @"SOFTWARE\CyviVia\ManagementSuite\MBSDK";
		public const string LDREG_LDMSVERPATH = @"SOFTWARE\CyviVia\ManagementSuite\Setup\Version";

		public const string LDREG_LDMSPRODVER = "ProductVersion";
		public const string LDREG_MBSDKVERSION = "Version";
		public const string LDREG_LDMAINPATH = "LdmainPath";
		#endregion

		#region Fields

		private TaskApi _taskApi;
		private IContainer components;

		/// <summary>
		/// Win32 import that reads a string entry from an INI file; with CharSet.Ansi the text is
		/// copied into the caller-sized StringBuilder and the return value is the number of
		/// characters written.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileString", CharSet = CharSet.Ansi)]
		private static extern uint GetPrivateProfileString(string sectionName, string lpEntryName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName);

		#endregion


		#region Web Methods

		/// <summary>
		/// Returns the product version of the core server.
		/// </summary>
		/// <returns></returns>
		[WebMethod(Description="GetVersion will return a string version for the SDK")]
		public Version GetVersion()
		{
			// Stays empty when the key is missing or reading fails, so callers get an empty
			// VersionString rather than a fault.
			string versionString = "";
			try
			{
				// OpenSubKey returns null rather than throwing when the key does not exist, hence
				// the check below.
				RegistryKey mbsdkKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(LDREG_LDMSVERPATH);		
				if(mbsdkKey != null)
				{
					// return version string
					versionString = mbsdkKey.GetValue(LDREG_LDMSPRODVER).ToString();
					mbsdkKey.Close();
				}
			}
			catch(Exception e)
			{
				// Any failure, including a missing ProductVersion value whose ToString call
				// throws, is logged and the empty string is kept.
				Log(DateTime.Now.ToString() + " - Exception in GetVersion(), Message = " + e.Message);
			}
			return new Version { VersionString = versionString };		
		}



		/// <summary>
		/// Returns a string version of the DALSALOR Core
		/// </summary>
		/// <returns></returns>
		[WebMethod(EnableSession=true, Description="**Obsolete -- Use GetVersion. GetDALSALORVersion will return a string version for the DALSALOR Core")]
		[Obsolete("Use GetVersion")]
		public Version GetDALSALORVersion()
		{
			// Delegates wholly to GetVersion, so both web methods always return the same value.
			return GetVersion();
		}

		/// <summary>
		/// Returns a string representing the language of the DALSALOR Core
		/// </summary>
		/// <returns></returns>
		[WebMethod (EnableSession=true, Description="GetServerLanguage will return the default language of the core server, for instance enu, ptb, cht, etc.")]
		public string GetServerLanguage()
		{
			string language ="";
			//Make sure the user is a CyviVia user before allowing method to retrieve stufff.
			CyviViaDatabase db = AuthenticateUser();
			
			// Returns an empty string when the caller is not authenticated; otherwise the language
			// comes from IDal on the cached database object.
			if (db != null)
				language = db.IDal.language ;
				
			return language;

		}


		/// <summary>
		/// Determines if the logged on user is on the approved list for using MBSDK web services
		/// </summary>
		/// <returns></returns>
		[WebMethod(EnableSession=true, Description="IsCyviViaUser returns is the current user is a CyviVia user")]
		public bool IsCyviViaUser()
		{
			// Authenticating has a side effect: on success the database object is cached in the
			// session, so a later call in the same session skips the rights check.
			bool bResult = ( AuthenticateUser() != null );
			return bResult;
		}

		#endregion
		
		#region CyviVia Private Methods

		/// <summary>
		/// Does the initial authentication of the current HttpContext
		/// and stores the Database in the session
		/// </summary>
		/// <returns>The Authenticated CyviViaDatabase Object</returns>
		internal CyviViaDatabase  AuthenticateUser()
		{

			CyviViaDatabase  db = null;

			// Web methods declared without EnableSession have a null Session; nothing can be
			// cached then, so every such call repeats the full rights check below.
			if (HttpContext.Current.Session == null)
				LogDebug("Session is not enabled");

			// A cached database object means this session already passed the rights check, which
			// is not repeated for the rest of the session, so a change in rights takes effect only
			// in a new session.
			if (HttpContext.Current.Session == null || HttpContext.Current.Session["Database"] == null)
			{
				// to have a database, user needs rights  
				db = DB.db;
				// AUTH_USER is the name the web server authenticated for this request; it is the
				// key used to find or create the console user record.
				string user = HttpContext.Current.Request.ServerVariables["AUTH_USER"];
				
				// An empty array from GetRights(false) is the only condition that rejects the
				// caller; the array is dropped right away because only its length matters.
				string[] leftList = GetRights(false);
				bool userHasNoRights = (leftList.Length == 0);
				leftList = null;
				GC.Collect();

				if(userHasNoRights)
				{
					LogDebug("AuthenticateUser: User has no rights");

					return null;
				}	
				// Runs only after the rights check, so no console user record is created for a
				// caller without rights; later queries in this class use this UserID as the owner
				// id.
				db.IDal.UserID = DBConsoleUser.GetOrCreate(user).ID;


				// Storing the object sends the next call in this session to the else branch.
				if (HttpContext.Current.Session != null)
					HttpContext.Current.Session["Database"] = db;
			}
			else
			{
				db = (CyviViaDatabase)HttpContext.Current.Session["Database"];
			}
			
			return db;
		}

		/// <summary>
		/// Gets path to ldmain on the core server
		/// </summary>
		/// <returns></returns>
		public static string GetLdPath()
		{
			// Builds the UNC path of the ldmain share from CoreName; a CoreName of CORE1 gives
			// \\CORE1\ldmain\ with a trailing backslash.
			return string.Format(@"\\{0}\ldmain\",DB.db.CoreName);
		}

		/// <summary>
		/// Gets the path to ldmain on the core server from DALSALOR Setup
		/// </summary>
		/// <returns></returns>
		public static string GetLdMainPath()
		{
			try
			{
				// When the Setup key exists its LDMainPath value is returned as is, which is null
				// if the value is absent or not a string.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup", false))
				{
					if (key != null)
						return key.GetValue("LDMainPath") as string;
				}

				// The fallback is used only when the Setup key itself is missing and gives the
				// same share path GetLdPath builds.
				return string.Format(@"\\{0}\ldmain\", DB.db.CoreName);
			}
			catch
			{
			}

			// Reached only when something above threw; the exception is swallowed and callers get
			// an empty string.
			return string.Empty;
		}
		public static string GetLDInstallPath()
		{
			return DB.SetupPath;
		}

		#endregion

		#region CyviVia Setup/Helper Routines
		/// <summary>
		/// Returns columns from a ColumnSet that the user has in his rights
		/// </summary>
		/// <param name="_database">The CyviViaDatabase model object</param>
		/// <param name="ColumnDefXML">the name of the ColumnSet</param>
		/// <returns></returns>
		protected string [] GetColumnsFromColumnSet(CyviViaDatabase _database, string ColumnDefXML)
		{
			//Select the columns of the columnset that is in the user's rights
			DataTable dtColumnNames = _database.ExecuteDataTableP("SELECT A.BNFFields " +
                                                                  "FROM QueryFields A, Query B " +
                                                                  "where B.Name = ? AND B.QueryType = ? AND A.Query_Idn = B.Query_Idn AND B.ConsoleUser_Idn in (?,?)",
                                                                  ColumnDefXML, 2, 1, _database.IDal.UserID);

			//Convert result to array and return
			string[] colNames = new string[dtColumnNames.Rows.Count];
			// Each row holds one BNFFields value of the named set, taken from query type 2 rows
			// owned by owner id 1 (the value of PUBLIC_USER_IDN) or by the caller, so a name held
			// by both owners returns the columns of both. An unknown name gives an empty array,
			// which GetColumnsFromXLM takes as the cue to parse XML instead.
			int i = 0;
			foreach (DataRow row in dtColumnNames.Rows)
			{
				// row[0] is the only selected column, BNFFields; ToString turns a DBNull into an
				// empty string.
				colNames[i] = row[0].ToString();
				i++;
			}

			return colNames;
		}

		/// <summary>
		/// Gets a list of columns from the passed in XML data
		/// </summary>
		/// <param name="ColumnDefXML">a XML string of the columns to retreive</param>
		/// <param name="colcount">an output variable which has the column count requested</param>
		/// <returns>an array of bnf strings</returns>
		protected string[] GetColumnsFromXLM(string ColumnDefXML, CyviViaDatabase _database, out int colcount)
		{
            // ColumnDefXML is first tried as a saved column set name, and it is parsed as XML only
            // when that lookup yields no columns.
            try
            {
                string[] columnSetColumnNames = GetColumnsFromColumnSet(_database, ColumnDefXML);
                if (columnSetColumnNames.Length > 0)
                {
                    colcount = columnSetColumnNames.Length;
                    return columnSetColumnNames;
                }
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops the parser from fetching any external DTD or entity
                // that the input refers to.
                doc.XmlResolver = null;
                doc.PreserveWhitespace = false;
                doc.LoadXml(ColumnDefXML);
                // The document element is the column container and each of its children's
                // InnerText is one BNF path:
                // <Columns><Column>Computer.OS.Name</Column><Column>Computer.Network.TCPIP.Address</Column></Columns>
                // yields two columns and colcount 2.
                XmlNode root = doc.DocumentElement;
                XmlNodeList children = root.ChildNodes;
                colcount = children.Count;
                string[] cols = new string[children.Count];
                int i = 0;
                foreach (XmlNode child in children)
                {
                    cols[i] = child.InnerText;
                    i++;
                }
                return cols;
            }
            catch (Exception e)
            {
                // Malformed XML or a database error ends here; colcount 0 and an empty array make
                // the callers skip their device query and return empty results.
                Log(DateTime.Now.ToString() + " - Exception in GetColumnsFromXLM ColumnDefXML = " + ColumnDefXML + ", Message = " + e.Message);
            }
			colcount = 0;
			return new string[0];
		}
		/// <summary>
		/// Does a cleanup of rows in the LD_ASYNC_REPLY that do not have a value
		/// in LD_TASK. It is not expected that this situation will occur but
		/// since we are sort of hijacking this table, make sure we cleanup if need be.
		/// This does not replace cleaning up AsyncReply when deploying will clean up.
		/// </summary>
		/// <param name="_database"></param>
		protected void SyncAsyncEntries(CyviViaDatabase _database)
		{
			// Removes LD_ASYNC_REPLY rows whose LD_TASK_IDN has no row in LD_TASK; rows with a
			// matching task are left untouched.
			_database.ExecuteNonQueryP(@"DELETE from LD_ASYNC_REPLY where LD_TASK_IDN NOT IN (select LD_TASK_IDN FROM LD_TASK)");

		}	
	
		
		#endregion

		#region Query Methods
		/// <summary>
		/// ResolveScopeRights must be to be called prior to other methods in order to 
		/// resolve user scope.
		/// </summary>
		/// <returns>true if the scope was resolved</returns>
		[WebMethod(EnableSession=true, Description="ResolveScopeRights must be to be called prior to other methods in order to resolve user scope.")]
		public bool ResolveScopeRights()
		{
			//resolve the scope for this user
			bool bResult = false;		
			
			//Make sure the user is a CyviVia user before allowing method to retrieve stufff.
			CyviViaDatabase db = AuthenticateUser();
			// Unauthenticated callers get false without any database work.
			if(db != null)
			{				
				try
				{
					if(db != null)
					{
						//The first time the user logs in will take a few minutes while the scope is resolved
						//subsequent logins are much quicker 
						db.IDal.ResolveUserScopes(db.ConnectionString,db.IDal.UserID);
						
						//sink async messages in LD_TASK that do not match LD_ASYNC_REPLY
						//This should not normally happen, but if it does, lets clean it up.
						SyncAsyncEntries(db);

					
						// Reached only when scope resolution and the orphan cleanup both finished
						// without throwing; any exception leaves bResult false.
						bResult = true;
					}
				
				}
				catch(Exception e)
				{
					Log(DateTime.Now.ToString() + " - Exception in ResolveScopeRights(), Message = " + e.Message);
				}
			}
			GC.Collect();
			return bResult;

		}


		/// <summary>
		/// CanRunQuery will allow the public and any team the user is a member of to run.
		/// </summary>
		/// <param name="queryName">the name of the query to run.</param>
		/// <returns></returns>
		private bool CanRunQuery(string queryName)
		{
			//If the user has view query permissions, no need to go any further.
			if(CheckPermission(1,4))
				return true;

			// The fallback matches against the names ListQueries returns, which are the caller's
			// private queries, the public ones and those of every team the caller belongs to. The
			// comparison ignores case, so "All Devices" matches "all devices". If ListQueries
			// fails it returns an empty list, and the answer is false.
			QueryList ql = ListQueries();

			foreach(Query aquery in ql.Queries)
			{
				if (string.Compare(aquery.QueryName, queryName,true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Runs the query in the scope of the DALSALOR user and returns the results in a dataset
		/// </summary>
		/// <param name="queryName">the name of the query to run.</param>
		/// <returns>A dataset with the results of the query</returns>
		[WebMethod(EnableSession=true, Description="Run the query specified by name and return the resulting dataset.")]
		public DataSet RunQuery(string queryName)
		{
			// Stays null for callers who fail authentication or may not run the query, and for
			// failures before the results are read.
			DataSet dsResult = null;
			//Make sure the user is a CyviVia user before allowing method to retrieve stufff.
			CyviViaDatabase db = AuthenticateUser();
			if(db != null && CanRunQuery(queryName))
			{
		
				
				try 
				{
					int queryIDn;
					// The id of the named query arrives through the out parameter and selects the
					// saved query that is loaded and run for the caller's console user id.
					db.IDal.IsQueryNameUniqueEx(db.ConnectionString, queryName, out queryIDn);
					CyviVia.ManagementSuite.Queries.Query aquery = new CyviVia.ManagementSuite.Queries.Query(db, queryIDn);
					aquery.DoQuery(db.IDal.UserID);
				
					dsResult = aquery.Items;
					// Aliases are matched to result columns by position: alias i renames column i
					// of the first table, and an empty alias keeps the original name. For example,
					// aliases {"", "Name"} leave column 0 as it is and rename column 1 to Name.
					if(aquery.AliasColumns != null)
					{
						for (int i = 0; i < aquery.AliasColumns.Count;i++)
						{
							if(!string.IsNullOrEmpty(aquery.AliasColumns[i].ToString()))
							{
								dsResult.Tables[0].Columns[i].ColumnName = aquery.AliasColumns[i].ToString();
							}
						}
						
					}
					return aquery.Items;
				
				}
				catch(Exception e)
				{
					// Only the stack trace is logged; dsResult is then returned, which is null
					// unless the failure came after Items was read.
					Log(e.StackTrace);
				}
			
			}
			return dsResult;
		}

		/// <summary>
		/// Returns an array of the alias columns used by the specified query.
		/// </summary>
		/// <param name="queryName">the query name.</param>
		/// <returns>array of column names</returns>
		[WebMethod (EnableSession=true, Description="Get array of the display names for a query.")]
		public string[] GetQueryColumns (string queryName)
		{
			//Make sure the user is a CyviVia user before allowing method to retrieve stufff.
			CyviViaDatabase db = AuthenticateUser();
			// Uses the same permission test as RunQuery; callers who fail it get null rather than
			// an empty array, as do callers whose request fails below.
			if(db != null && CanRunQuery(queryName))
			{
				try
				{
					int queryIDn;
					string connectonString = db.ConnectionString;
					db.IDal.IsQueryNameUniqueEx(connectonString, queryName, out queryIDn);
					// OpenQuery returns the saved query definition as an Array; its element [1,3]
					// is read below as a two-dimensional array of report fields.
					Array query = db.IDal.OpenQuery(db.ConnectionString, queryIDn);
					List<String> queryColumns = new List<string>();

					//Check that query columns exist and if they do, go through them and add them to the query records
					Array reportFields = (Array)query.GetValue(1,3);
					if (reportFields != null)
					{

						// Walks the second dimension up to its upper bound inclusive and takes the
						// entry at first-dimension index 2 for each position; a query with no
						// report fields returns an empty array.
						for (int i = 0; i <= reportFields.GetUpperBound(1); i++)
						{
							queryColumns.Add(Convert.ToString(reportFields.GetValue(2, i)));
						}
					}
					return queryColumns.ToArray();
				}
				catch(Exception e)
				{
					Log(e.StackTrace);
				}

			}
			return null;


		}
		
		#endregion
		
		#region Miscellaneous Methods.		
        /// <summary>
		/// ListMachines returns the data for each machine after the caller passes
		/// a BNF filter string or a saved query name.
		/// </summary>
		/// <param name="Filter">The BNF filter string.</param>
		/// <returns>The list of devices.</returns>
		[WebMethod (EnableSession = true, Description = "ListMachines returns the XML data for each machine after the caller passes a BNF filter string or DALSALOR saved query name.")]
		public DeviceList ListMachines(string Filter)
		{
			ArrayList deviceList = new ArrayList();
			try
			{
				// strFilter starts as the caller's text and is replaced by the saved filter when
				// Filter names a saved query.
				string strFilter = Filter;
				CyviViaDatabase db = AuthenticateUser();
				if (db != null)
				{
					bool convertToSQL = false;
					int queryIDn = 0;

					//Determine if this is a BNF expression or a saved query. If it
					//a saved query then grab the query's filter and run against SQLServer.
					//If the query has a filter that doesnt pass the security model it will throw a runtime exception,
					//therefore we must do this check manually.
					int queryType = GetTargetType(strFilter, db, out queryIDn);

					// GetTargetType reports a saved query as type 0 with a positive id; any other
					// input is passed directly to GetSQL as a BNF filter.
					if (queryType == 0 && queryIDn > 0)
						convertToSQL = true;

					// GetSQL takes its field lists by ref as object, so dummy and sortFields each
					// carry a one-element array holding an empty string.
					object dummy = new string[] { "" };
					// These eight paths fix the column order of the result. row[0] through row[7]
					// below are read in exactly this order, so adding or reordering a path means
					// changing the Device mapping too.
					object reqFields = new string[] { @"""Computer"".""Device ID""",
													  "Computer.\"Device Name\"",
													  "Computer.\"Domain Name\"",
													  "Computer.\"Login Name\"",
													  "Computer.Network.TCPIP.Address",
													  "Computer.Network.TCPIP.\"Subnet Mask\"",
													  "Computer.Network.\"NIC Address\"",
													  "Computer.OS.Name" };
					object sortFields = new string[] { "" };

					// The saved query is looked up by its trimmed name among public queries and
					// the caller's own; team queries are not searched. If several rows match, the
					// last row's Filter wins, and no match leaves strFilter as the name itself.
					if (convertToSQL)
					{
						//Grab BNF to run query.
						DataTable results = db.ExecuteDataTableP("select Query_Idn, Filter from Query where Query.Name = ? and ConsoleUser_Idn in (?, ?)",
                        strFilter.Trim(), PUBLIC_USER_IDN, db.IDal.UserID);
						foreach (DataRow row in results.Rows)
						{
							strFilter = row[1].ToString();
						}
					}


					// GetSQL turns the BNF filter and required fields into a SQL statement, which
					// is logged at debug level before it runs.
					string sql = db.IDal.GetSQL(db.ConnectionString,
                    strFilter,
                    ref dummy, ref sortFields, ref reqFields, 0);

					LogDebug(DateTime.Now.ToString() + " - SQL = " + sql);
					DataTable dt = db.ExecuteDataTable(sql);

					// One Device per result row; DBNull values become empty strings through
					// ToString before trimming.
					foreach (DataRow row in dt.Rows)
					{
						Device device = new Device();
						device.GUID = row[0].ToString().Trim();
						device.DeviceName = row[1].ToString().Trim();
						device.DomainName = row[2].ToString().Trim();
						device.LastLogin = row[3].ToString().Trim();
						device.IPAddress = row[4].ToString().Trim();
						device.SubNetMask = row[5].ToString().Trim();
						device.MACAddress = row[6].ToString().Trim();
						device.OSName = row[7].ToString().Trim();

						deviceList.Add(device);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure keeps whatever devices were added before it and still returns a
				// DeviceList, possibly an empty one.
				Log(DateTime.Now.ToString() + " - Exception in  ListMachines() Filter = {0}, Message = " + e.Message, Filter);
			}

			// deviceList.ToArray() doesn't trim to size, which results in an invalid array when serialized in VB .NET
			deviceList.TrimToSize();

			// Copies into a typed array so the response carries Device elements; count mirrors the
			// array length.
			Device[] data = new Device[deviceList.Count];
			for (int i = 0; i < deviceList.Count; i++)
			{
				data[i] = (Device)deviceList[i];
			}
			DeviceList dl = new DeviceList();
			dl.Devices = data;
			dl.count = deviceList.Count;
			GC.Collect();
			return dl;
		}

		/// <summary>
		/// ListQueries will return all public, team, and private queries for authenticated user.
		/// </summary>
		/// <returns></returns>
		[WebMethod (EnableSession = true, Description = "ListQueries will return all public, team, and private queries for authenticated user.")]
		public QueryList ListQueries()
		{
			ArrayList queryList = new ArrayList();
			
			try
			{
                CyviViaDatabase _database;
                // Unauthenticated callers fall through to an empty QueryList instead of an error.
                if ((
                  _database = AuthenticateUser()) != null)
                {

                    //Add the private queries for the user
                    QueryInfo[] userQueids = CyviVia.ManagementSuite.Queries.Query.GetNamesAndIdsOfUserQueries(_database.ConnectionString, _database.IDal.UserID);
                    // Public queries are those owned by PUBLIC_USER_IDN. The list is built with
                    // private queries first, then public, then team, and names are not
                    // de-duplicated, so a name found in several groups appears more than once.
                    QueryInfo[] publicQueids = CyviVia.ManagementSuite.Queries.Query.GetNamesAndIdsOfUserQueries(_database.ConnectionString, PUBLIC_USER_IDN);
                    foreach (QueryInfo privinfo in userQueids)
                    {
                        Query queryinfo = new Query();
                        queryinfo.QueryName = privinfo.Name;
                        queryList.Add(queryinfo);
                    }
                    //Add the public queries
                    foreach (QueryInfo puunfo in publicQueids)
                    {
                        Query queryinfo = new Query();
                        queryinfo.QueryName = puunfo.Name;
                        queryList.Add(queryinfo);
                    }

                    //Add the team queries
                    List<ConsoleUser> userTeamsQueries = LDConsoleUser.GetUserTeams(LDConsoleUser.GetBySid(LogonUserIdentity.User.Value));
                    foreach (ConsoleUser user in userTeamsQueries)
                    {
                        QueryInfo[] tqueids = CyviVia.ManagementSuite.Queries.Query.GetNamesAndIdsOfUserQueries(_database.ConnectionString, user.Idn);
                        foreach (QueryInfo info in tqueids)
                        {
                            Query queryinfo = new Query();
                            queryinfo.QueryName = info.Name;
                            queryList.Add(queryinfo);
                        }
                    }
                }


			}
			catch(Exception e)
			{
				// Failures keep whatever was added before the exception; CanRunQuery relies on
				// this list, so after a failure here only the permission check can admit a query.
				Log(DateTime.Now.ToString() + " - Exception in  ListQueries(), Message = " + e.Message);
			}

			// queryList.ToArray() doesn't trim to size, which results in an invalid array when serialized in VB .NET
			queryList.TrimToSize();

			Query[] data = new Query[queryList.Count];
			for(int i = 0; i < queryList.Count; i++)
			{
				data[i] = (Query)queryList[i];
			}
			QueryList ql = new QueryList();
			ql.Queries = data;
			ql.count = queryList.Count;
			GC.Collect();
			return ql;
		}


		/// <summary>
		/// GetMachineData returns data for the machine specified by the GUID. <p>
		/// The ColumsDefXML parameter specifies the columns to return in a XML format. Refer to the 
		/// documentation for the syntax.
		/// </summary>
		/// <param name="GUID"></param>
		/// <param name="ColumnDefXML"></param>
		/// <returns></returns>
		[WebMethod (EnableSession = true, Description = "GetMachineData returns data for the machine specified by the GUID. The ColumsDefXML parameter specifies the columns to return in a XML format. Refer to the documentation for the syntax.")]
		public DeviceDataList GetMachineData(string GUID, string ColumnDefXML)
		{
			// Receives every cell of every row in row-major order, colcount values per row.
			ArrayList deviceList = new ArrayList();
			int colcount = 0;
			string[] columns = new string[0];

			try
			{
                CyviViaDatabase db;
                if ((
                  db = AuthenticateUser()) != null)
                {

                    // Columns come from a saved column set name or an XML list; an empty result
                    // skips the query.
                    columns = GetColumnsFromXLM(ColumnDefXML, db, out colcount);
                    // The GUID goes into a quoted BNF literal, so a value containing a double
                    // quote or backslash is refused and the caller gets an empty list.
                    if (columns.Length > 0 && IsBnfStringLiteral(GUID))
                    {

                        object dummy = new string[] { "" };
                        object sortFields = new string[] { "" };
                        object reqFields = columns;
                        // For GUID {1234} the filter reads "Computer"."Device ID" = "{1234}".
                        string bnf = string.Format(@"""Computer"".""Device ID"" = ""{0}""", GUID);
                        string sql = db.IDal.GetSQL(db.ConnectionString, bnf, ref dummy, ref sortFields, ref reqFields, 0);

                        DataTable dt = db.ExecuteDataTable(sql);
                        foreach (DataRow row in dt.Rows)
                        {
                            // Reads only the first colcount cells of each row and takes the result
                            // columns to be in the requested order.
                            for (int i = 0; i < colcount; i++)
                            {
                                deviceList.Add(row[i]);
                            }
                        }
                    }
                }

			}
			catch(Exception e)
			{
				// Logged only at debug level; the response is still built from whatever was
				// collected.
				LogDebug(DateTime.Now.ToString() + " - Exception in  GetMachineData(), GUID = {0}, ColumnDefXML = {1}, Message = " + e.Message, GUID, ColumnDefXML);
			}
			// deviceList.ToArray() doesn't trim to size, which results in an invalid array when serialized in VB .NET
			deviceList.TrimToSize();

			ValuePair[] data = new ValuePair[deviceList.Count];
			// colPtr follows i through the column names and wraps after the last one. With columns
			// {A, B, C} and six values, i = 0..5 gets A, B, C, A, B, C, because (i + 1) % 3 is 0
			// at i = 2 and at i = 5.
			for (int i = 0, colPtr = 0; i < deviceList.Count; i++)
			{
				data[i].Column = columns[colPtr];
				// Each value is trimmed before it is stored in the pair; the serializer escapes it.
				data[i].Value = deviceList[i].ToString().Trim();
				if ((i + 1) % columns.Length != 0) // this allows for columns wrapping back to beginning from end.
				{
					colPtr++;
				}
				else
				{
					colPtr = 0;
				}
			}

			DeviceDataList ddl = new DeviceDataList();
			ddl.MachineData = data;
			// count is the number of pairs, not the number of rows.
			ddl.count = deviceList.Count;
			GC.Collect();
			return ddl;
		}


		/// <summary>
		/// GetMachineDataEx returns data for the machine specified by the GUID. <p>
		/// The ColumsDefXML parameter specifies the columns to return in a XML format or
		/// a saved Column set name. Refer to the documentation for the syntax.
		/// </summary>
		/// <param name="GUID"></param>
		/// <param name="ColumnDefXML"></param>
		/// <returns></returns>
		[WebMethod(EnableSession=true,Description="GetMachineDataEx returns data for the machine specified by the GUID. The ColumsDefXML parameter specifies the columns to return in a XML format or a saved Column set name. Refer to the documentation for the syntax.")]
		public XmlNode GetMachineDataEx(string GUID, string ColumnDefXML)
		{
			ArrayList queryColList = new ArrayList(); // Non-One to Many columns to be queried together
			ArrayList outofqueryColList = new ArrayList(); // One to Many columns to be queried seperately
			ArrayList deviceList = new ArrayList();
			XmlDocument doc = new XmlDocument();
			// root is the result even on failure: an empty DeviceData element that carries the
			// service namespace as an xmlns attribute.
			XmlNode root = doc.CreateElement("DeviceData");
			XmlAttribute xmlns = doc.CreateAttribute("xmlns");
			xmlns.Value = "http://cyvivia.com/MBSDKService/MBSDK/";
			root.Attributes.Append(xmlns);
			int colcount = 0;
			string[] columns = new string[0];

			try
			{
                CyviViaDatabase db;
                if ((
                  db = AuthenticateUser()) != null)
                {

                    columns = GetColumnsFromXLM(ColumnDefXML, db, out colcount);
                    // Same GUID guard as GetMachineData; a refused GUID, or an empty column list,
                    // returns the empty root.
                    if (columns.Length > 0 && IsBnfStringLiteral(GUID))
                    {
                        string bnf = string.Format(@"""Computer"".""Device ID"" = ""{0}""", GUID);
                        object dummy = new string[] { "" };
                        object sortFields = new string[] { "" };

                        //Place columns in two different arrays, for those that are onetomany, and those that aren't
                        for (int i = 0; i < columns.Length; i++)
                        {
                            ColData colInfo = new ColData();
                            colInfo.strBNF = columns[i];
                            // parsedColItems holds the path segments that become element names in
                            // the output tree.
                            colInfo.parsedColItems = ParseBNFItems(columns[i]);

                            // A non-empty key from GetOneToManyKey marks a column with many values
                            // per device. Such columns are queried one at a time later so that
                            // each value can be tagged with its key, while all other columns share
                            // a single query.
                            colInfo.strPrimaryKey = db.IDal.GetOneToManyKey(db.ConnectionString, columns[i]);
                            if (colInfo.strPrimaryKey.Length > 0)
                            {
                                outofqueryColList.Add(colInfo);
                            }
                            else
                            {
                                queryColList.Add(colInfo);
                            }
                        }

                        ColData tmpColData = new ColData();
                        // queryBNF keeps the order of queryColList, which is how the result cell
                        // at index i is matched back to queryColList[i] below.
                        string[] queryBNF = new string[queryColList.Count];
                        for (int i = 0; i < queryColList.Count; i++)
                        {
                            tmpColData = (MBSDK.ColData)queryColList[i];
                            queryBNF[i] = tmpColData.strBNF;
                        }

                        string sql = "";
                        //Do the query for non-One to Many columns as one single big query
                        XmlNode lastParent = null;
                        if (queryColList.Count > 0)
                        {
                            object queryFields = queryBNF;

                            sql = db.IDal.GetSQL(db.ConnectionString, bnf, ref dummy, ref sortFields, ref queryFields, 0);
                            DataTable dt = db.ExecuteDataTable(sql);
                            foreach (DataRow row in dt.Rows)
                            {
                                for (int i = 0; i < queryColList.Count; i++)
                                {
                                    deviceList.Add(row[i]);
                                }
                            }
                            deviceList.TrimToSize();

                            tmpColData = new ColData();

                            int columnCount = 0;
                            lastParent = null;
                            // Every value is written under one shared Computer element, because
                            // CreateChildNode reuses an existing child of the same name. The path
                            // Computer.OS.Name becomes
                            // <Computer><OS><Name>value</Name></OS></Computer>, and spaces are
                            // stripped from segments, so "Device Name" becomes DeviceName. A
                            // second row with the same path overwrites the first row's text.
                            for (int i = 0; i < deviceList.Count; i++)
                            {
                                lastParent = CreateChildNode(doc, root, "Computer", "", "");
                                tmpColData = (MBSDK.ColData)queryColList[columnCount];
                                // Starts at segment 1 because segment 0 is the Computer element
                                // already created above.
                                for (int j = 1; j < tmpColData.parsedColItems.Length; j++)
                                {
                                    lastParent = CreateChildNode(doc, lastParent, tmpColData.parsedColItems[j].Replace(" ", ""), "", "");
                                }
                                lastParent.InnerText = deviceList[i].ToString().Trim();

                                if ((i + 1) % queryColList.Count != 0) // this allows for columns wrapping back to beginning from end.
                                {
                                    columnCount++;
                                }
                                else
                                {
                                    columnCount = 0;
                                }

                            }
                        }
                        //Do the query for One to Many columns as seperate queries
                        string[] bnfs = new string[2];
                        ColData col = new ColData();
                        DataTable myDt;

                        if (outofqueryColList.Count > 0)
                        {
                            for (int i = 0; i < outofqueryColList.Count; i++)
                            {

                                col = (MBSDK.ColData)outofqueryColList[i];
                                bnfs[0] = GetPrimaryKeyBNF(col); // Gets BNF info for the One of the One to Many columns 
                                bnfs[1] = col.strBNF; // Gets the Many of the One to Many column.

                                // Do the mini query that only has the columns for the pair. This query will repeate itself for duplicates.
                                object pairFields = bnfs;
                                // Requests only the key and the column, so row[0] is the key and
                                // row[1] is the value for each of the device's many entries.
                                sql = db.IDal.GetSQL(db.ConnectionString, bnf, ref dummy, ref sortFields, ref pairFields, 0);
                                myDt = db.ExecuteDataTable(sql);

                                foreach (DataRow row in myDt.Rows)
                                {
                                    //Build XML for output.
                                    lastParent = CreateChildNode(doc, root, "Computer", "", "");
                                    for (int j = 1; j < col.parsedColItems.Length; j++)
                                    {
                                        // With segments {Computer, Printer, Name}, j = 1 is the
                                        // length - 2 position, so a Printer element is created
                                        // whose attribute is named after the key (spaces,
                                        // backslashes and quotes removed) and holds row[0]. A new
                                        // key value gets a new Printer element, a repeated value
                                        // reuses the existing one, and j = 2 adds Name beneath it.
                                        if (j == col.parsedColItems.Length - 2) // This is one level up from the last item
                                        {
                                            lastParent = CreateChildNode(doc, lastParent, col.parsedColItems[j].Replace(" ", ""), col.strPrimaryKey.Replace(" ", "").Trim(new char[] { '\\', '\"' }), row[0].ToString().Trim());            
                                        }
                                        else
                                        {
                                            lastParent = CreateChildNode(doc, lastParent, col.parsedColItems[j].Replace(" ", ""), "", "");
                                        }
                                    }
                                    // The last segment's element holds the value; when two rows
                                    // share both key and path, the later row's text replaces the
                                    // earlier one.
                                    lastParent.InnerText = row[1].ToString().Trim();
                                }
                            }
                        }
                    }
                }
			}
			catch(Exception e)
			{
				// Debug-level log only; the partly built root is still returned.
				LogDebug(DateTime.Now.ToString() + " - Exception in  GetMachineDataEx(), GUID = {0}, ColumnDefXML = {1}, Message = " + e.Message, GUID, ColumnDefXML);
			}
			GC.Collect();
			return root;
		}
		/// <summary>
		/// Determines whether a value can be placed inside a quoted BNF string literal
		/// without ending the literal.
		/// </summary>
		/// <param name="value">the value to place in the literal</param>
		/// <returns>true if the value contains no quote or escape character</returns>
		private static bool IsBnfStringLiteral(string value)
		{
			// Null or empty counts as acceptable and yields an empty literal; any double quote or
			// backslash makes the result false.
			return string.IsNullOrEmpty(value) || value.IndexOfAny(new char[] { '"', '\\' }) < 0;
		}

		/// <summary>
		/// A special helper function that combines primary key one to many colloum with the many BNF
		/// </summary>
		/// <param name="col"></param>
		/// <returns></returns>
		private string GetPrimaryKeyBNF(ColData col)
		{
			// Add up all sub bnf fields to top of one to many
			string OOM = "";
			// All segments except the last are quoted and joined with dots, and then the key is
			// appended exactly as stored. Segments {Computer, Printer, Name} with key K give
			// "Computer"."Printer".K, so the key takes the place of the last segment.
			for (int i = 0; i < col.parsedColItems.Length-1; i++)
			{
				if (i > 0)
					OOM += ".";
				OOM += "\"" + col.parsedColItems[i] + "\"";
			}
			// Add last bnf field
			if(OOM.Length > 0)
				OOM += ".";
			// The joining dot is left out only when there are no leading segments, so a
			// one-segment path yields the key alone.
			OOM += col.strPrimaryKey;
			return OOM;
		}

		/// <summary>
		/// Creates the child node if it doesnt exist already
		/// </summary>
		/// <param name="doc">XmlDocument to create node in</param>
		/// <param name="parent">the parent XmlNode</param>
		/// <param name="nodeName">the name of the child node</param>
		/// <param name="attrName">The name of the attribute (if any)</param>
		/// <param name="attrValue">The value of the attribute (if any)</param>
		/// <returns>the created node</returns>
		private XmlNode CreateChildNode(XmlDocument doc, XmlNode parent, string nodeName, string attrName, string attrValue)
		{
			XmlNode returnNode = null;
			// A null parent makes the method return null without creating anything.
			if (parent != null)
			{
				// Check children to see if node already exists that fulfills these requirements
				XmlNodeList children = parent.ChildNodes;
				foreach (XmlNode child in children)
				{
					if (child.Name == nodeName)
					{
						// When both attribute name and value are given, only a same-named child
						// whose attribute has that value counts as a match; otherwise the first
						// same-named child is reused, whatever its attributes.
						if (!attrName.Equals("") && !attrValue.Equals(""))
						{
							if (child.Attributes[attrName] != null && child.Attributes[attrName].Value == attrValue)
							{
								returnNode = child;
								break;
							}

						}
						else
						{
							returnNode = child;
							break;
						}

					}
				}

				//if it does not exist, create a new one
				if (returnNode == null)
				{
					returnNode = doc.CreateElement("", nodeName, "");
					// A new element is appended after any existing children and gets the attribute
					// only when both its name and value are non-empty.
					if (!attrName.Equals("") && !attrValue.Equals(""))
					{
						XmlAttribute attr = doc.CreateAttribute(attrName);
						attr.Value = attrValue;
						returnNode.Attributes.Append(attr);
					}
					parent.AppendChild(returnNode);

				}
			}
			return returnNode; ;
		}

		/// <summary>
		/// Parses a fields bnf into a string array 
		/// </summary>
		/// <param name="BNF">the bnf field to be parsed</param>
		/// <returns>the parsed fields</returns>
		private string[] ParseBNFItems(string BNF)
		{

			int cnt = 0;
			// Fixed capacity of ten segments; an eleventh segment raises IndexOutOfRangeException,
			// which the callers' catch blocks log.
			string[] items = new string[10];
			string anItem = BNF;

			while (anItem.Length > 0)
			{
				// A quoted segment runs to the next quote-dot pair and loses its quotes. For
				// "Computer"."Device ID" the first pass finds the quote-dot at index 9 and takes
				// Computer, leaving "Device ID"; that has no quote-dot, so the else branch takes
				// Device ID and ends the loop.
				if (anItem.Trim().StartsWith(@""""))
				{
					if (anItem.IndexOf(@""".", 1) != -1)
					{
						items[cnt++] = anItem.Substring(1, anItem.IndexOf(@""".", 1) - 1);
					}
					else
					{
						items[cnt++] = anItem.Substring(1, anItem.IndexOf(@"""", 1) - 1);
						break;
					}
					// Skips past the closing quote and the dot, two characters in all.
					anItem = anItem.Substring(anItem.IndexOf(@""".", 1) + 2);
				}
				else
				{
					// An unquoted segment runs to the next dot, so Computer.Network.TCPIP.Address
					// splits into Computer, Network, TCPIP and Address, the last one ending the
					// loop.
					if (anItem.IndexOf(".", 1) != -1)
					{
						items[cnt++] = anItem.Substring(0, anItem.IndexOf(".", 1));
					}
					else
					{
						items[cnt++] = anItem.Substring(0);
						break;
					}
					anItem = anItem.Substring(anItem.IndexOf(".", 1) + 1);
				}
			}
			string[] theArray = new string[cnt];
			for (int i = 0; i < cnt; i++)
			{
				// Segments are trimmed, so spaces around the dots do not reach the element names.
				theArray[i] = items[i].Trim();
			}
			return theArray;
		}

        #endregion

        #region Methods to call Column Set based methods with column xml

        /// <summary>
        /// ListColumnSets returns a list of Column Sets available to the logged on user
        /// </summary>
        /// <returns></returns>
		[WebMethod (EnableSession = true, Description = "ListColumnSets returns a list of Column Sets available to the logged on user")]
		public ColumnSetList ListColumnSets()
		{
			ArrayList columnSetList = new ArrayList();

			try
			{
                CyviViaDatabase _database;
                if ((
                  _database = AuthenticateUser()) != null)
                {

                    //Add the private and public columnSets for the user
                    DataTable columnSetNames = _database.ExecuteDataTableP("SELECT Name " +
                                                                          "FROM Query " +
                                                                          "where (QueryType = ?) AND (ConsoleUser_Idn in (?,?))",
                                                                          2, 1, _database.IDal.UserID);
                    // Names come from query type 2 rows owned by owner id 1 or by the caller, the
                    // same rows GetColumnsFromColumnSet reads; a name owned by both appears twice.
                    foreach (DataRow row in columnSetNames.Rows)
                    {
                        ColumnSet columnSet = new ColumnSet();
                        columnSet.Name = row[0].ToString();
                        columnSetList.Add(columnSet);
                    }
                }


			}
			catch (Exception e)
			{
				Log(DateTime.Now.ToString() + " - Exception in  ListColumnSets(), Message = " + e.Message);
			}

			// columnSetList.ToArray() doesn't trim to size, which results in an invalid array when serialized in VB .NET
			columnSetList.TrimToSize();

			ColumnSet[] data = new ColumnSet[columnSetList.Count];
			for (int i = 0; i < columnSetList.Count; i++)
			{
				data[i] = (ColumnSet)columnSetList[i];
			}
			ColumnSetList cl = new ColumnSetList();
			cl.ColumnSets = data;
			cl.count = columnSetList.Count;
			GC.Collect();
			return cl;
		}


		/// <summary>
		/// ListColumnSetColumns returns a list of columns that are in the specified ColumnSet
		/// </summary>
		/// <param name="columnset">the name of the columnset</param>
		/// <returns></returns>
		[WebMethod (EnableSession = true, Description = "ListColumnSetColumns returns a list of columns that are in the specified ColumnSet to the logged on user")]
		public ColumnSetColumnList ListColumnSetColumns(string columnset)
		{
			string[] columns = new string[0];
            CyviViaDatabase _database;
            try
            {
                if ((
                  _database = AuthenticateUser()) != null)
                {

                    // An unknown or inaccessible set name gives an empty list rather than an
                    // error.
                    columns = GetColumnsFromColumnSet(_database, columnset);
                }

            }
            catch (Exception e)
            {
                Log(DateTime.Now.ToString() + " - Exception in  ListColumnSetColumns, columnset = {0}, Message = " + e.Message, columnset);
            }

			ColumnSetColumnList cl = new ColumnSetColumnList();
			cl.count = columns.Length;
			cl.Columns = columns;
			// Name echoes the request even when no columns were found or the caller failed
			// authentication.
			cl.Name = columnset;
			GC.Collect();
			return cl;
		}


		#endregion
    }
}
