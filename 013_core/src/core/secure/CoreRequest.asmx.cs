/*
 * Exposes ASP.NET web methods that reboot or shut down client machines, launch programs on them
 * through a native library, push a configuration file to a client agent over HTTP, and save
 * exported containers to the database. Methods that take a computer id look up the client's
 * install directory and address in the database. For clients not found to be Macintosh, they wrap
 * the command in a launcher call tagged with a new RunStatus row id. Most launch paths first set
 * the process current directory to the install root from DtmDir. Failures are caught, logged and
 * returned in a Result whose rv is E_FAIL and whose message holds the exception text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Web;
using System.Runtime.InteropServices;
using System.Net;
using System.Web.Services;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Authentication;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.Data;

using CyviVia.ManagementSuite.Diagnostics;

using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Win32;
using System.Data.SqlClient;
using System.Security.Principal;
using CyviVia.ManagementSuite.CustomScripts;

namespace core.secure
{
	public class CoreRequest : System.Web.Services.WebService
	{
		/// <summary>
		/// This static initializer runs once, when the class is first used, so the log path is set
		/// before any web method logs. Its constructor reads DtmDir, which resolves the install
		/// directory at that moment.
		/// </summary>
		private static LogInitializer logInitializer = new LogInitializer();
        /// <summary>
        /// Stored in Result.rv on every caught failure. The message field carries the detail.
        /// </summary>
        public static readonly uint E_FAIL = 0x80004005;

        /// <summary>
        /// A null value means the directory has not been resolved yet. Once set, it is cached for
        /// the life of the process.
        /// </summary>
        static string _dtmDir = null;
        /// <summary>
        /// Install root, read from a registry value under the local machine hive or, failing that,
        /// derived from the assembly location. It is used both as the current directory for native
        /// launches and as the base of the log path.
        /// </summary>
        internal static string DtmDir
        {
            get
            {
                if (_dtmDir == null)
                {
                    // If the key or the value is missing, or the value is not a string, _dtmDir
                    // stays null and the fallback below runs.
                    using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup"))
                        if (key != null)
                            _dtmDir = key.GetValue("LDMainPath") as string;

                    if (_dtmDir == null)
                    {
                        // Assume the oob standard
                        _dtmDir = System.IO.Path.GetFullPath(Path.Combine(GetAssemblyPath(), @"..\..\..\..\..\"));
                        // Trimming and then appending leaves exactly one trailing backslash on the
                        // fallback path, so file names can be appended directly.
                        _dtmDir = _dtmDir.TrimEnd(new char[] { '\\' });
                        _dtmDir += "\\";
                    }
                }
                return _dtmDir;
            }
        }

		public CoreRequest()
		{
			//CODEGEN: This call is required by the ASP.NET Web Services Designer
			InitializeComponent();		
		}

		#region Component Designer generated code
		
		//Required by the Web Services Designer 
		private IContainer components = null;
				
		/// <summary>
		///    Required method for Designer support - do not modify
		///    the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		///    Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#endregion

		/// <summary>
		/// Get the directory with the executable, basically
		/// </summary>
		private static string GetAssemblyPath()
		{
			System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			string assemblyFile = thisExe.CodeBase;
			assemblyFile = assemblyFile.Substring(8,assemblyFile.Length-8);	// skip over "file:///" part
			assemblyFile = assemblyFile.Replace("/","\\");
			// Cutting at the last backslash drops the file name, giving C:\dir with no trailing
			// separator. If no backslash were present, n would be -1 and Substring would throw.
			int n = assemblyFile.LastIndexOf("\\");
			assemblyFile = assemblyFile.Substring(0,n);
			return assemblyFile;
		}

		/// <summary>
		/// The current directory is changed before the native reboot call; it is process-wide state
		/// shared by all requests. On success rv holds the native return code and id stays -1.
		/// </summary>
		[WebMethod]
		public Result RebootWithInfo(string ipAddress)
		{
			Result ires = new Result();
			try
			{
				Directory.SetCurrentDirectory(DtmDir);
				ires.rv = ShutdownReboot.Reboot(ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("Reboot command failed: " + err.Message); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}

		/// <summary>
		/// Unlike RebootWithInfo, this leaves the current directory unchanged.
		/// </summary>
		[WebMethod]
		public Result ShutdownWithInfo(string ipAddress)
		{
			Result ires = new Result();
			try
			{
				// don't need to set cd
				ires.rv = ShutdownReboot.Shutdown(ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("Shutdown command failed: " + err.Message); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}

		/// <summary>
		/// Start the service to inventory scan the client machine.
		/// The parameters to InventoryScan.exe are built from the core info and current core server
		/// version. This was done to ensure compatibility should the core change it's protocol
		/// with the core server.
		/// </summary>
		/// <param name="computerID">the id of the client machine to scan</param>
		[WebMethod]
		public Result InventoryScanWithInfo(int computerID)
		{
			// if someone calls this and ignores the machine name, we compute auto parameters

			string machine = Dns.GetHostName();

			string parameters = String.Format(@"/NTT={0}:5007 /S=""{0}"" /I=HTTP://{0}/LDLogon/ldappl3.ldz /NOUI", machine);

			return InventoryScanWithInfoEx(computerID, parameters);
		}

		/// <summary>
		/// Start the service to inventory scan the client machine with the given parameters.
		/// </summary>
		/// <param name="computerID">the id of the client machine to scan</param>
		[WebMethod]
		public Result InventoryScanWithInfoEx(int computerID, string parameters)
		{
            // LaunchSomething catches its own errors, so this catch covers only exceptions that
            // escape it. Null parameters are passed on as an empty string.
            try
            {
                return LaunchSomething("ldiscn32.exe", (parameters == null) ? "" : parameters, computerID);
            }
            catch (Exception err)
            {
                Result ires = new Result();
                RollingLog.Log("InventoryScan command failed: " + err.Message); // do not localize
                ires.message = err.Message;
                ires.rv = CoreRequest.E_FAIL;
                return ires;
            }
		}

		/// <summary>
		/// Start the service to patch scan a Macintosh client machine.
		/// </summary>
		[WebMethod]
		public Result VulnerabilityScanMacWithInfo(string ipAddress, string parameters)
		{
			Result ires = new Result();
			try
			{
				Directory.SetCurrentDirectory(DtmDir);
				// The computer is addressed directly by IP, with no database lookup, and the
				// program path is an absolute path on the client.
				ires.rv = ShutdownReboot.LaunchSomething("/Library/Application Support/CyviVia/bin/ldpatch", parameters, ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("VulnerabilityScanMac: " + err.ToString()); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}

		/// <summary>
		/// Start patch scan a Linux machine.
		/// </summary>
		[WebMethod]
		public Result VulnerabilityScanLinuxWithInfo(string ipAddress, string parameters)
		{
			Result ires = new Result();
			try
			{
				Directory.SetCurrentDirectory(DtmDir);
				// Null parameters default to -V2. Supplied parameters replace that default
				// entirely rather than adding to it.
				ires.rv = ShutdownReboot.LaunchSomething(@"/usr/CyviVia/dalsalor/vulscan", (parameters == null) ? "-V2" : parameters, ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("VulnerabilityScanLinuxWithInfo({0}) failed : {1}", ipAddress, err.ToString()); // do not localize
				ires.rv = CoreRequest.E_FAIL;
				ires.message = err.Message;
			}
			return ires;
		}

        /// <summary>
        /// Runs one transaction that deletes RunStatus rows last updated more than one day ago,
        /// inserts a fresh row with State 1 and both timestamps set to now, and returns its
        /// identity. RollbackTransaction runs in finally on both paths, including after a
        /// successful commit. If a statement throws, the exception propagates to the caller and
        /// retv is not returned.
        /// </summary>
        int GetNextRunStatusID(CyviViaDatabase db)
        {
            int retv = -1;
            // Picks the current-time function for the database dialect. On both SQL Server and
            // Oracle, subtracting 1 from it means one day earlier.
            string now = db.IsOracle ? "sysdate" : "getdate()";
            db.BeginTransaction();
            try
            {
                db.ExecuteNonQuery(string.Format("delete from RunStatus where LastUpdated < ({0} - 1)", now));
                db.ExecuteNonQuery(string.Format("Insert into RunStatus(Created, LastUpdated, State) VALUES({0},{0},1)", now));
                retv = db.GetIdentity("RunStatus");
                db.CommitTransaction();
            }
            finally
            {
                db.RollbackTransaction();
            }
            return retv;
        }

        string GetComputerIPAddress(CyviViaDatabase db, int computerID)
        {
            DataTable dt = db.ExecuteDataTableP("select Address from tcp where tcp.Computer_Idn = ?", computerID);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string ipAddress = "";
                    string[] addressParts = dr["Address"].ToString().Trim().Split(new char[] { '.' });
                    foreach (string addressPart in addressParts)
                    {
                        ipAddress += Convert.ToInt32(addressPart).ToString() + ".";
                    }
                    // Returns inside the loop, so only the first row is used and any further
                    // addresses are ignored.
                    return ipAddress.TrimEnd(new char[] { '.' });
                }
            }
            // Reached when the query returns null or no rows.
            throw new Exception("Failed to obtain an ip address for computer with id " + computerID); // do not localize
        }

        /// <summary>
        /// Synchronous form. Computer-id launches that are not asynchronous go through the
        /// RunStatus path unless the client is a Macintosh.
        /// </summary>
        Result LaunchSomething(string path, string parameters, int computerID)
        {
            return LaunchSomething(path, parameters, computerID, false);
        }

        /// <summary>
        /// The local named ipAddress ends up holding the program path to run on the client, while
        /// machine holds the client's IP address. Both lookups happen before the branch, so an
        /// address lookup failure aborts every mode.
        /// </summary>
        Result LaunchSomething(string path, string parameters, int computerID, bool async)
		{
            Result ires = new Result();
			try
			{
                using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
                {
                    // The returned directory is discarded; only the following SetCurrentDirectory
                    // has an effect.
                    Directory.GetCurrentDirectory();
                    Directory.SetCurrentDirectory(DtmDir);
                    string ipAddress = ClientDirectoryMacros.GetClientPath(db, computerID);
                    string machine = GetComputerIPAddress(db, computerID);

                    // The asynchronous branch runs path with the parameters unchanged and creates
                    // no RunStatus row, so ires.id stays -1.
                    if (async)
                    {
                        ipAddress = path;
                        RollingLog.Log("Run on asynchronously with status: {0} {1}, computer id: {2}, ipAddress: {3}", path, parameters, computerID, machine);
                    }
                    else if (IsMacintosh(db, computerID))
                    {
                        // on a MAC we do NOT put LD install dirs
                        ipAddress = path;
                        // IsMacintosh returns false whenever its lookup fails, so such clients
                        // take the Windows branch below.
                        RollingLog.Log("Run on Macintosh with status: {0} {1}, computer id: {2}, ipAddress: {3}", path, parameters, computerID, machine);
                    }
                    else
                    {
                        // On other clients the program actually started is vulscan.exe in the
                        // client install directory. It receives "/id=<RunStatus id> /run <path>
                        // <parameters>"; with id 42, path ldiscn32.exe and parameters /NOUI, that
                        // is "/id=42 /run ldiscn32.exe /NOUI". Null parameters format as empty
                        // text.
                        ipAddress = ipAddress.TrimEnd(new char[] { '\\' }) + "\\vulscan.exe";
                        // The RunStatus row is created before the launch, so its id can be logged
                        // and returned to the caller.
                        ires.id = GetNextRunStatusID(db);
                        RollingLog.Log("Run with status: {0} {1}, RunStatus id: {2}, computer id: {3}, ipAddress: {4}", path, parameters, ires.id, computerID, machine);
                        parameters = string.Format("/id={0} /run {1} {2}", ires.id, path, parameters);
                    }
                    ires.rv = ShutdownReboot.LaunchSomething(ipAddress, parameters, machine);

                    // Placeholder order differs from argument order: {2} is the RunStatus id, {0}
                    // the return code in hex, and {1} the computer id. A return code of 0 is
                    // logged as 0x0.
                    RollingLog.Log("Run with status id {2} returned 0x{0} for computer idn {1}", ires.rv.ToString("X"), computerID, ires.id);
                }
			}
			catch (Exception err)
			{
                // If the failure came after the RunStatus insert, ires.id still holds that row's
                // id alongside E_FAIL.
                RollingLog.Log("LaunchSomething failed, computer id {0}, exception {1}: ", computerID, err.ToString());
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
           }
            return ires;
		}
        
        /// <summary>
        /// Check to see if the system is a Mac
        /// </summary>
        bool IsMacintosh(CyviViaDatabase db, int computerID)
        {
            bool isMac = false;

            try
            {
                DataTable dt = db.ExecuteDataTableP("select Type from Computer where Computer.Computer_Idn = ?", computerID);

                if (dt != null)
                {
                    DataRow dr = dt.Rows[0];
                    string typeValue = dr["Type"].ToString().ToUpper().Trim();
                    if (typeValue.Equals("MAC"))     
                    {
                        isMac = true;
                    }
                }

                dt.Dispose();
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception checking to see if computer is MAC: " + e.Message);
            }

            return isMac;
        }

		[WebMethod]
		public Result VulnerabilityScanWithInfo(int computerID, string parameters)
		{
            // Goes through the RunStatus wrapper for Windows clients, so vulscan.exe launches
            // itself with /run vulscan.exe.
            return LaunchSomething("vulscan.exe", parameters, computerID);
		}

		[WebMethod]
		public Result AVScanWithInfo(int computerID, string parameters)
		{
            // The relative path is resolved on the client, against the client install directory.
            return LaunchSomething(@"antivirus\ldav.exe", parameters, computerID);
		}

		/// <summary>
		/// Checks rights for the Windows identity the service process runs as, not for the web
		/// caller. The identity's SID string, such as S-1-5-..., is used as the user name.
		/// </summary>
		private bool HasRemoteExecRights()
		{
			//  Note that these credentials are creds for a pseudo user.  This is not ideal and we may
			// want to use Anonymous instead, but that will involve additional testing on client types.
			DefaultCredential creds = new DefaultCredential();
			creds.UserName = WindowsIdentity.GetCurrent().User.ToString();
			// Assigns a static plugin field, which is shared by every request in the process.
			ResolutionFactory.authPlugin = CyviVia.ManagementSuite.Authentication.AuthFactory.GetAuthPlugin("CyviVia Default Unattended Authentication", creds);
			DALSALORRights[] rights = { DALSALORRights.Inventory_Agent_ExecuteRemoteCommands };
			return ResolutionFactory.CheckRights(rights);
		}

		[WebMethod]
		public Result TvtBackupWithInfo(string tvtRnRPath, string ipAddress, string parameters)
		{
			Result ires = new Result();
			try
			{
				// The rights check comes before any directory change or launch, so a refused call
				// has no side effects.
				if (!HasRemoteExecRights())
				{
					ires.message = "@@The current user does not have sufficient rights";
					ires.rv = CoreRequest.E_FAIL;
					return ires;
				}
				Directory.GetCurrentDirectory();
				Directory.SetCurrentDirectory(DtmDir);
				// The caller-supplied client path and IP are passed straight to the native
				// launcher, without any database lookup.
				ires.rv = ShutdownReboot.LaunchSomething(tvtRnRPath, parameters, ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("Tvt Backup command failed: " + err.Message); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}

		[WebMethod]
		public Result TvtRestoreWithInfo(string tvtRnRPath, string ipAddress, string parameters)
		{
			Result ires = new Result();
			try
			{
				// Same rights gate and launch sequence as TvtBackupWithInfo; only the log text
				// differs.
				if (!HasRemoteExecRights())
				{
					ires.message = "@@The current user does not have sufficient rights";
					ires.rv = CoreRequest.E_FAIL;
					return ires;
				}
				Directory.GetCurrentDirectory();
				Directory.SetCurrentDirectory(DtmDir);
				ires.rv = ShutdownReboot.LaunchSomething(tvtRnRPath, parameters, ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("Tvt Restore command failed: " + err.Message); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}
        
		[WebMethod]
		public Result RemoteExecWithInfo(int computerID, string clientPath, string parameters)
		{
            return RemoteExecuteWithInfo(computerID, clientPath, parameters, false);
		}

        /// <summary>
        /// Requires the remote-execute right, then launches through LaunchSomething.
        /// LaunchSomething catches its own errors, so the catch here mainly sees failures from the
        /// rights check.
        /// </summary>
        internal Result RemoteExecuteWithInfo(int computerID, string clientPath, string parameters, bool async)
        {
            Result ires = new Result();
            try
            {
                if (HasRemoteExecRights())
                {
                    return LaunchSomething(clientPath, parameters, computerID, async);
                }

                ires.message = "@@The current user does not have sufficient rights";
                ires.rv = CoreRequest.E_FAIL;

            }
            catch (Exception err)
            {
                RollingLog.Log("RemoteExec command failed: " + err.Message); // do not localize
                ires.message = err.Message;
                ires.rv = CoreRequest.E_FAIL;
            }
            return ires;
        }

        /// <summary>
        /// Supports async calls to client machines via CommandForward and when
        /// files need to be sent to the client machine from a copy on the core server. 
        /// 
        /// It is expected that the copied file, or CommandForward, will insert a RunStatus row and will
        /// update the status as they run.
        /// </summary>
        [WebMethod]
        public Result RemoteExecuteAsync(int computerID, string clientPath, string parameters)
        {
            // Passing true skips both the Macintosh check's effect and the RunStatus wrapper; the
            // program runs with the parameters as given.
            return RemoteExecuteWithInfo(computerID, clientPath, parameters, true);
        }

		/// <summary>
		/// Scan a Macintosh system
		/// </summary>
		[WebMethod]
		public Result MacintoshInventoryScanWithInfo(string ipAddress)
		{
            // A null parameters value becomes an empty string in the Ex method.
            return MacintoshInventoryScanWithInfoEx(ipAddress, null);
		}

		/// <summary>
		/// Scan a Macintosh system
		/// </summary>
		[WebMethod]
		public Result MacintoshInventoryScanWithInfoEx(string ipAddress, string parameters)
		{
			Result ires = new Result();
			try
			{
				Directory.SetCurrentDirectory(DtmDir);
                ires.rv = ShutdownReboot.LaunchSomething("/Library/Application Support/CyviVia/bin/ldscan", (parameters == null) ? "" : parameters, ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("MacintoshInventoryScan command failed: " + err.Message); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}

		/// <summary>
		/// Scan a Linux client system
		/// </summary>
		[WebMethod]
		public Result InventoryScanLinuxWithInfo(string ipAddress)
		{
			// Supplies only a -ntt switch naming this host on port 5007; callers of the Ex method
			// must include it themselves if needed.
			string newParameters = String.Format(@"-ntt={0}:5007", Dns.GetHostName());
            return InventoryScanLinuxWithInfoEx(ipAddress, newParameters);
		}

		/// <summary>
		/// Scan a Linux client system
		/// </summary>
		[WebMethod]
		public Result InventoryScanLinuxWithInfoEx(string ipAddress, string parameters)
		{
			Result ires = new Result();
			try
			{
                Directory.SetCurrentDirectory(DtmDir);
				ires.rv = ShutdownReboot.LaunchSomething(@"/usr/CyviVia/dalsalor/ldiscan", (parameters == null) ? "" : parameters, ipAddress);
			}
			catch (Exception err)
			{
				RollingLog.Log("InventoryScanLinuxWithInfo({0}) : {1}", ipAddress, err.ToString()); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}

		/// <summary>
		/// Reads a file from the server's disk using the system default ANSI encoding and posts its
		/// bytes to the agent at ipAddress. rv stays 0 on success; any failure, including an
		/// unreadable file, sets E_FAIL.
		/// </summary>
		[WebMethod]
		public Result UpdateAgentWatcherConfiguration(string ipAddress, string configFilePath)
		{
			Result ires = new Result();
			try
			{
				int nHTTP = 0;		// returned HTTP from agent
				string msg = String.Empty;
				byte[] responseBytes = null;
				string xmlConfig;
				using (StreamReader reader = new StreamReader(configFilePath, Encoding.Default))
				{
					xmlConfig = reader.ReadToEnd();
					reader.Close();
				}

				CyviVia.Shared.RAXfer.RAXfer.Initialize();

				// Initialize and Terminate bracket the request. If HTTPRequest throws, Terminate
				// is not reached.
				int sendret = CyviVia.Shared.RAXfer.RAXfer.HTTPRequest(ipAddress, "", "POST", "/ldclient/ldprovset.cgi/regwatch", null, null, Encoding.Default.GetBytes(xmlConfig),
					out nHTTP, out msg, out responseBytes);
                CyviVia.Shared.RAXfer.RAXfer.Terminate();
				string result = String.Format("HTTP = {0}, RAXfer = {1}.", nHTTP, sendret); // do not localize
				RollingLog.Log(result);
				// Success needs both a zero transfer result and a 2xx status: HTTP 204 with 0
				// passes, while HTTP 404 with 0 throws "HTTP = 404, RAXfer = 0." into the catch.
				if (sendret != 0 || nHTTP < 200 || nHTTP > 299)
					throw new ApplicationException(result);
			}
			catch (Exception err)
			{
				RollingLog.Log("UpdateAgentWatcherConfiguration command failed: " + err.ToString()); // do not localize
				ires.message = err.Message;
				ires.rv = CoreRequest.E_FAIL;
			}
			return ires;
		}

		/// <summary>
		/// Deserializes the container, records audit info, saves it at the level given as an int
		/// cast to DBLoadSaveLevel, and returns one Guid/ID pair per item, read after the save. On
		/// any error it logs and returns null instead of a Result, and an empty container yields an
		/// empty list.
		/// </summary>
		[WebMethod]
		public List<SaveResult> SaveExportableContainer( byte[] bytes, bool failIfCoresDontMatch, int saveLevel)
		{
			try
			{
				ExportableContainer exportableContainer = (ExportableContainer)Exportable.ImportFromByteArray(bytes, typeof(ExportableContainer));
				RollingLog.Log("@@Saving exportable container:{0} sourcecore: {1}", exportableContainer.Name, exportableContainer.SourceCore);
				List<SaveResult> saveResults = new List<SaveResult>();
				Exportable.SetAuditInfo(exportableContainer.LastSavedBy, exportableContainer.SourceCore);
				exportableContainer.SaveToDB(failIfCoresDontMatch, (DBLoadSaveLevel)saveLevel);
				foreach (Exportable exportable in exportableContainer.Items)
				{
					RollingLog.Log("@@Saving exportable item:{0} container: {1} sourcecore: {2}", exportable.Name, exportableContainer.Name, exportableContainer.SourceCore);
					saveResults.Add( new SaveResult( exportable.Guid, exportable.ID ) );
				}
				return saveResults;
			}
			catch (Exception err)
			{
				RollingLog.Log(err.ToString());
				return null;
			}
		}

		/// <summary>
		/// Returns one entry per getter, in input order, and entries may be null. A null list makes
		/// the foreach throw, and nothing here catches it.
		/// </summary>
		[WebMethod]
        public List<int?> GetRevisions(List<RevisionGetter> list)
        {
            List<int?> revisions = new List<int?>();

            foreach (RevisionGetter rg in list)
                revisions.Add(rg.GetRevision());

            return revisions;
        }

		/// <summary>
		/// Use SaveExportableContainer instead of this
		/// </summary>
		[Obsolete("QRS: use SaveExportableContainer instead")]
		[WebMethod]
		public string SaveExportableToDatabase(byte[] bytes, string assemblyname, string classname, bool failIfRevisionsDontMatch, int saveLevel)
		{
			// Always throws; no data is read or saved.
			throw new Exception("QRS: use SaveExportableContainer instead");
		}

		[WebMethod]
		public TargetCoreInfo GetTargetCoreInfo()
		{
			// Its fields are filled from DB.db when it is constructed.
			return new TargetCoreInfo();
		}

		public class ShutdownReboot
		{
			/// <summary>
			/// P/Invoke entry points that marshal strings as ANSI and return a uint status. The
			/// LaunchSomething here takes the client path, parameters and IP address, unlike the
			/// computer-id overloads above.
			/// </summary>
			[DllImport("shutdownreboot.dll", CharSet = CharSet.Ansi)]
			public static extern uint Shutdown(string ipAddress);
			[DllImport("shutdownreboot.dll", CharSet = CharSet.Ansi)]
			public static extern uint Reboot(string ipAddress);
			[DllImport("shutdownreboot.dll", CharSet = CharSet.Ansi)]
			public static extern uint LaunchSomething(string clientPath, string parameters, string ipAddress);
		}

		public class SaveResult
		{
			/// <summary>
			/// The parameterless constructor lets XmlSerializer rebuild this type in web service
			/// responses.
			/// </summary>
			public SaveResult() { }
			public SaveResult(string guid, int id) { Guid = guid; ID = id; }
			public string Guid;
			public int ID;
		}

	}

	// contains misc core info
	public class TargetCoreInfo
	{
		public bool IsRollup;
		public string Version;

		public TargetCoreInfo()
		{
			IsRollup = DB.db.IsRollup;
			Version = DB.db.CoreVersion;
		}
	}

	public class Result
	{
		public uint rv;
        public string message = "";
		public int id = -1;
	}

	public class LogInitializer
	{
		/// <summary>
		/// If setting the path throws, the error and the loaded banner are still logged, to
		/// wherever RollingLog writes by default.
		/// </summary>
		public LogInitializer()
		{
            try
            {
                RollingLog.LogPath = System.IO.Path.Combine(CoreRequest.DtmDir, @"log\core.secure.log");
            }
            catch (Exception err)
            {
                RollingLog.Log("Unable to set log path " + err.ToString());
            }
			RollingLog.Log( "----------core.secure loaded----------");	// do not localize
		}
	}
}

namespace LDRemoteManageAccount
{
	/// <summary>
	/// Each member has an explicit int value, so casts to and from int keep exactly these numbers.
	/// </summary>
	public enum CODE_ERROR : int
	{
		LD_USER_NOT_FOUND  = -4,
		LD_USER_EXISTS     = -3,
		LD_INVALID_PASSWORD= -2,
		LD_FAIL= -1,
		LD_SUCCESS= 0,
		LD_NOTSUPPORT= 1,
		LD_LOADLIBFAIL = 2,
		LD_GETAPIFAIL = 3,
		LD_GETPARAFAIL = 4
	}
}
