/*
 * Serves web-service calls for remote log retrieval, BNF validation, provisioning tasks, device
 * capability checks and the caller's rights. Most calls authenticate with AuthenticateUser, and
 * several also call CheckPermission, which looks up the caller's SID in RightsCache. Both public
 * provisioning schedulers resolve a delivery method id and pass it to the private six-argument
 * ScheduleProvisioning. That overload creates the task, attaches query, BNF or XML targets, then
 * sets the start time and status through Task.Find and Task.Modify. Log and LogDebug share one
 * static logger that is created on first use; the nested structs are the shapes returned to
 * callers.
 */
namespace CyviVia.ManagementSuite.MBSDK
{
	using System;
	using System.IO;
	using System.Data;
	using System.Net;
	using System.Web;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Web.Security;
	using System.Web.Services;
	using CyviVia.ManagementSuite.Database;
	using CyviVia.ManagementSuite.Diagnostics;
	using CyviVia.ManagementSuite.Data;
	using CyviVia.ManagementSuite.Database.Tasks;
	using CyviVia.ManagementSuite.SoftwareDistribution;
	using CyviVia.ManagementSuite.SoftwareDistribution.Business;
	using CyviVia.Shared.RAXfer;
	using CyviVia.ManagementSuite.Sdk;
	using CyviVia.ManagementSuite.Queries;
	using CyviVia.ManagementSuite.UserManagement.Business;
	using CyviVia.ManagementSuite.UserManagement.Common.Containers;
	using CyviVia.Provisioning.Business;
	using Task = CyviVia.ManagementSuite.Database.Tasks.Task;
	using PermissionDefinition = CyviVia.ManagementSuite.UserManagement.Common.Containers.PermissionDefinition;
	using LDRight = CyviVia.ManagementSuite.UserManagement.Common.Containers.LDRight;

	public partial class MBSDK : System.Web.Services.WebService
	{
		/// <summary>
		/// Shared by Log and LogDebug and stays null until the first log call creates it.
		/// </summary>
		private static ILog logger = null;
		/// <summary>
		/// Serializes task creation and renaming across concurrent requests; target attachment and
		/// scheduling run outside it.
		/// </summary>
		private static object ScheduleProvisioningLock = new object();
		/// <summary>
		/// Statements use positional '?' markers; the insert supplies three values in the table's
		/// column order.
		/// </summary>
		private static string _DeleteAsyncEntries = "DELETE FROM LD_ASYNC_REPLY WHERE LD_TASK_IDN = ?";
		private static string _InsertAsyncEntries = "INSERT INTO LD_ASYNC_REPLY VALUES(?,?,?)";

		[WebMethod(EnableSession=true,Description = "GetRemoteLog will return a file or the event log from the client specified by the GUID. Type identifies the remote object to retrieve. The values are LOG for event log or FILE for a file. Name will be the name of the event log if Type is LOG or the full path of the file on the client machine if the Type is FILE. The begin and end specifies the time window to retrieve event log entries.  The begin and end time must be in the \"10/31/2005 12:00:00 AM\" format.  If begin or end are invalid or not specified, all event log entries are returned. Reserved must be set to empty.")]
		public GetRemoteData GetRemoteLog(string GUID, string Type, string Name, string begin, string end, string reserved )
		{
			// Receives the remote process's output text from RemoteExeucte.
			string results = null;
			// Starts at -1, so an exception before any RAXfer call reports ExitCode -1.
			int rc = -1;
			GetRemoteData log;
			// The struct's fields are set before any work, so a failed authentication or
			// permission check returns ExitCode -1 with a null ReturnVal.
			log.ExitCode = -1;
			log.ReturnVal = null;
			try 
			{
				CyviViaDatabase database;

				if( (database = AuthenticateUser()) != null )
				{
					if (CheckPermission(18, 2))
					{
						// Source copy of readevent.exe on this server, taken from GetLdPath;
						// PutFile pushes it to the client.
						string LdLogInfo = GetLdPath(); 
						LdLogInfo += @"\readevent.exe";
							
						object parameters = new string[] {""};
						object joins = new string[] {""};
						// Column order matters: index 0 (host name) and index 1 (client path) are
						// read by position below.
						object columns = new string[] { "Computer.Network.TCPIP.\"Host Name\"",
														  @"Computer.""CyviVia Management"".""Client Path""" };
	
						DataTable dt = null;
						// Only a string accepted by Guid.TryParse reaches the filter; otherwise dt
						// stays null and the "not found" message is returned.
						if (IsDeviceGuid(GUID))
						{
							string filter = string.Format(@"""Computer"".""Device ID"" = ""{0}""", GUID);

							// GetSQL builds the full query from the filter and column list;
							// parameters, joins and columns are passed by ref.
							string SQL = database.IDal.GetSQL(database.ConnectionString, filter, ref parameters, ref joins, ref columns, 0);	

							dt = database.ExecuteDataTable(SQL);
						}

						if (dt != null && dt.Rows.Count > 0)
						{
							// Only the first matching row is used.
							DataRow deviceRow = dt.Rows[0];
							// Despite its name this holds the host name column, which
							// Dns.GetHostEntry resolves below.
							string strIP = deviceRow[0].ToString();
							string ldclientDirectory = deviceRow[1].ToString();
							// The same client-side path is the PutFile destination and the program
							// that RemoteExeucte runs.
							ldclientDirectory += @"\readevent.exe";
							
							string logParams;
							// Any Type other than LOG, compared case-insensitively, is treated as
							// a file path.
							if( Type.ToUpper().Equals("LOG") )
							{
								logParams = @"/log=" + Name;
							}
							else
							{
								logParams = @"/file=" + Name;
							}

							// begin and end are passed through quoted and unparsed; begin
							// "10/31/2005 12:00:00 AM" appends ` /BEGIN="10/31/2005 12:00:00 AM"`.
							// A null begin, end or reserved throws, and the catch returns the
							// exception message.
							if( begin.Length > 0 )
							{ 
								string beginStr = String.Format(@" /BEGIN=""{0}""", begin);
								logParams += beginStr;
							}

							if( end.Length > 0 ) 
							{
								string endStr = String.Format(@" /END=""{0}""", end);
								logParams += endStr;
							}

							if( reserved.Length > 0 )
							{
								// Expects "name,instance": "cfg,2" appends " /CFGNAME=cfg
								// /INSTANCE=2"; a value without a comma makes tokens[1] throw into
								// the outer catch.
								string[] tokens = reserved.Split(','); 
								string configurationInstance = String.Format(@" /CFGNAME={0} /INSTANCE={1}", tokens[0], tokens[1]);
								logParams += configurationInstance;
							}

							// With Type LOG, Name Application and no window, the switches become
							// "/log=Application /GUID=<GUID>".
							logParams += String.Format(@" /GUID={0}", GUID);
							
							// The first resolved address is used; a failed lookup throws into the
							// outer catch.
							IPHostEntry hostEntry = Dns.GetHostEntry(strIP);
							System.Net.IPAddress[] IP = hostEntry.AddressList;
							string strTargetIP = IP[0].ToString();
							// Paired with Terminate in the finally block, so RAXfer is shut down
							// even if the copy or the run throws.
							RAXfer.Initialize();
							try
							{

							Log("RAXfer.PutFile(" + strTargetIP.ToString() + " , \"\", " + LdLogInfo + ", " + ldclientDirectory + ")" );
							// PutFile returns 0 on success, and the program runs only after a
							// successful copy.
							if( (rc = RAXfer.PutFile(strTargetIP, "", LdLogInfo, ldclientDirectory)) == 0 )
							{
								// rc is overwritten with the remote exit code; a nonzero code
								// becomes a status string, and zero leaves ReturnVal null.
								RAXfer.RemoteExeucte(strTargetIP, "", ldclientDirectory, logParams, false, out rc, out results);
								log.ExitCode = rc;
								if (log.ExitCode != 0)
								{
									log.ReturnVal = RAXferStatus.GetStatusString(log.ExitCode);
								}
							}
							else
							{
								log.ExitCode = rc;
								log.ReturnVal = RAXferStatus.GetStatusString(log.ExitCode);
							}

							}
							finally
							{
								RAXfer.Terminate();
							}
						}
						else
						{
							log.ReturnVal = String.Format("Machine {0} not found on the Database", GUID);
						}
					}
				}
			}
			catch (Exception _e) 
			{
				Log ("Exception in GetRemoteLog() GUID = {0}, Type = {1}, Name = {2}, begin = {3}, end = {4}, Message = " + _e.Message ,GUID, Type, Name, begin, end);
				// rc holds the last RAXfer code reached, or -1 if none ran.
				log.ExitCode = rc;
				log.ReturnVal = _e.Message;
				return log ;
			}
			// Reached only on the normal path, because the catch returns early.
			GC.Collect ();
			return log;
		}

		[WebMethod(EnableSession=true,Description = "ValidateBNF will return true if the passed BNF is valid. If the BNF in invalid and does not start with the root object the call will return false. The root object is tested on the language of the core server")]
		public Boolean ValidateBNF(string BNFString)
		{
			Boolean Results = false;
			try 
			{
				CyviViaDatabase database;
			
				if( (database = AuthenticateUser()) != null )
				{
					// ParseBNF yields the unquoted path segments; at least two are needed, the
					// root object plus one more.
					string[] list = ParseBNF(BNFString);
					if (list.Length > 1)
					{
						
						// A segment containing any of these characters rejects the whole string
						// before the database is queried.
						char[] searchChars = { '@', '#', '>', '<', '&', '*', '+', '=', '/', '%' };
						for (int i = 0; i < list.Length; i++)
							if (list[i].IndexOfAny(searchChars) != -1)
								return false;

						// The root segment, upper-cased, is bound as a parameter and compared with
						// the upper-cased name in the server's language column; a relation id
						// above 0 makes the BNF valid.
						int value = database.ExecuteScalarP("select METAOBJRELATIONS_IDN from metaobjrelations where METAOBJECTS_IDN =( select metaobjects_idn from metaobjects where upper(" + database.IDal.language + ") = ? )", new object[] { list[0].ToUpper() });
						if (value > 0)
							Results = true;
					}
				}
			}
			catch (Exception _e) 
			{
				// Any exception, including a null BNFString, leaves Results false.
				Log (DateTime.Now.ToString() + " - Exception in  ValidateBNF() , Message = " + _e.Message);
			}
			GC.Collect ();
			return Results;
		}

		/// <summary>
		/// True only for a non-null string that Guid.TryParse accepts; callers use it before
		/// formatting a GUID into a filter string.
		/// </summary>
		private static bool IsDeviceGuid(string value)
		{
			Guid parsed;
			return value != null && Guid.TryParse(value, out parsed);
		}

		/// <summary>
		/// Splits a dotted path into segments, keeps quoted segments that contain dots whole, and
		/// strips the quotes; `Computer."A.B".Name` becomes [Computer, A.B, Name].
		/// </summary>
		private string[] ParseBNF(string bnf)
		{
			List<string> items = new List<string>();
			string item = string.Empty;
			string[] parts = bnf.Split('.');
			for (int i = 0; i < parts.Length; i++)
			{
				if (parts[i] == null)
					break;

				item = parts[i].Trim();
				// A lone quote both starts and ends with a quote, so Length == 1 marks it as an
				// opening quote that still needs joining.
				if (item.StartsWith("\"") && (!item.EndsWith("\"") || item.Length == 1))
				{
					// Appends the following raw parts with their dots until one ends in a quote or
					// the parts run out; advancing i makes the outer loop skip the consumed parts.
					while (i + 1 < parts.Length && parts[i + 1] != null)
					{
						item += ".";
						item += parts[i + 1];
						i++;
						if (parts[i].EndsWith("\""))
							break;
					}
				}

				// Removes every leading and trailing quote; empty segments, such as those from
				// ".." or a trailing dot, are dropped.
				item = item.TrimStart('"');
				item = item.TrimEnd('"');
				if (item.Length > 0)
					items.Add(item);
			}
			return items.ToArray();
		}

		[WebMethod(EnableSession = true, Description = "GetProvisioningTemplates returns an array of provisioning templates visible to the user.")]
		public ProvisioningTemplateList GetProvisioningTemplates()
		{
			ProvisioningTemplateList templateList;
			templateList.count = 0;
			templateList.ProvisioningTemplates = null;
			// Uses the shared DB.db instance and its current IDal.UserID instead of calling
			// AuthenticateUser.
			CyviViaDatabase database = DB.db;
			PConnection connection = PConnection.getInstance(database.ConnectionString);
			PError error = new PError();
			new PTemplate(connection);
			ArrayList templates = null;
			// templates stays null when nothing is returned, leaving count 0 and a null array.
			PTemplate.GetAllTemplates(connection, database.IDal.UserID, ref templates, ref error);
			if (templates != null)
			{
				// Copies only Name and Id of each PTemplate into the returned structs, so count
				// equals the array length.
				ProvisioningTemplate[] result = new ProvisioningTemplate[templates.Count];
				for (int i = 0; i < templates.Count; i++)
				{
					ProvisioningTemplate template;
					template.Name = ((PTemplate)templates[i]).Name;
					template.Id = ((PTemplate)templates[i]).Id;
					result[i] = template;
				}
				templateList.count = templates.Count;
				templateList.ProvisioningTemplates = result;
			}
			return templateList;
		}

		protected void AddQueryToTask(CyviViaDatabase database, int taskId, int queryType, int queryId)
		{
			// Values are bound as strings through the three '?' markers; ScheduleProvisioning
			// passes query type 1.
			string sql = "INSERT INTO ScheduledQueries (LD_TASK_IDN, Query_Type, Query_Idn) values (?, ?, ?)";
			ArrayList parameters = new ArrayList(new string[] { taskId.ToString(), queryType.ToString(), queryId.ToString() });
			database.ExecuteNonQueryStringParameters(sql, parameters);
		}

		protected void RenameTask(CyviViaDatabase database, int taskId, string taskName)
		{
			try
			{
				// Does nothing for a task id of 0 or less or an empty name; only OleDbException is
				// caught, and other exceptions reach the caller.
				if (taskId > 0 && taskName != null && taskName != string.Empty)
				{
					TASK_DATA task = Task.Find(database, taskId);
					task.taskName = taskName;
					Task.Modify(database, task);
				}
			}
			catch (OleDbException e)
			{
				Log("Unable to rename task: {0}", e.Message);
			}
		}

		[WebMethod(EnableSession = true, Description = "Create an unscheduled provisioning task")]
		public ScheduledData CreateProvisioningTask(string taskName, int templateId, string deliveryMethodName, string @async)
		{
			ScheduledData data = new ScheduledData();
			data.TaskID = 0;
			data.ReturnVal = string.Empty;
			CyviViaDatabase database;
			// A failed authentication or permission check returns TaskID 0 with an empty
			// ReturnVal.
			if ((database = AuthenticateUser()) != null && CheckPermission(27, 2))
			{
				int deliveryMethodId = GetDeliveryMethodId(deliveryMethodName, database);
				PSchedulerTask schedulerTask = new PSchedulerTask(database);
				data.TaskID = schedulerTask.CreateProvisioningTask(templateId, database.IDal.UserID, deliveryMethodId);
				// A null @async throws here; a non-empty value registers the task through
				// AddTaskToAsync only if a task was created.
				if (data.TaskID > 0 && @async.Length > 0)
				{
					AddTaskToAsync(@async, data.TaskID, database);
				}
				// Also runs when TaskID is 0, where RenameTask does nothing.
				RenameTask(database, data.TaskID, taskName);
			}
			return data;
		}

		[WebMethod(EnableSession = true, Description = "ScheduleProvisioningEx will create a scheduled task, add machines or queries as targets and schedule the task. The start time must be in the \"10/31/2005 12:00:00 AM\" format.  Reserved must be set to empty.")]
		public ScheduledData ScheduleProvisioningEx(string TaskName, int templateID, string StartTime, string Targets, string reserved, string deliveryMethod)
		{
			ScheduledData data = new ScheduledData();
			data.TaskID = -1;
			data.ReturnVal = string.Empty;
			CyviViaDatabase database;
			if ((database = AuthenticateUser()) != null)
			{
				if (CheckPermission(27, 2))
				{
					// The delivery method is looked up by name; the private overload then
					// authenticates the user again on its own.
					int deliveryMethodId = GetDeliveryMethodId(deliveryMethod, database);
					data = ScheduleProvisioning(TaskName, templateID, StartTime, Targets, reserved, deliveryMethodId);
				}
				else
				{
					Log("ScheduleProvisioning: CheckPermission failed");
				}
			}
			return data;
		}

		[WebMethod(EnableSession = true, Description = "ScheduleProvisioning will create a scheduled task, add machines or queries as targets and schedule the task. The start time must be in the \"10/31/2005 12:00:00 AM\" format.  Reserved must be set to empty.")]
		public ScheduledData ScheduleProvisioning(string TaskName, int templateID, string StartTime, string Targets, string reserved)
		{
			LogDebug("ScheduleProvisioning: entry");
			ScheduledData data = new ScheduledData();
			data.TaskID = -1;
			data.ReturnVal = string.Empty;
			CyviViaDatabase database;
			if ((database = AuthenticateUser()) != null)
			{
				if (CheckPermission(27, 2))
				{
					// Uses the default provisioning delivery method instead of one named by the
					// caller.
					int deliveryMethodId = GetProvisioningDeliveryMethod(database);
					data = ScheduleProvisioning(TaskName, templateID, StartTime, Targets, reserved, deliveryMethodId);
				}
				else
				{
					LogDebug("ScheduleProvisioning: CheckPermission failed");
				}
			}
			else
			{
				LogDebug("ScheduleProvisioning: database is null");
			}
			return data;
		}

		private ScheduledData ScheduleProvisioning(string TaskName, int templateID, string StartTime, string Targets, string reserved, int deliveryMethod)
		{
			LogDebug("ScheduleProvisioning:");
			ScheduledData data = new ScheduledData();
			data.TaskID = -1;
			data.ReturnVal = string.Empty;
			try
			{
				CyviViaDatabase database;
				if ((database = AuthenticateUser()) != null)
				{
					PSchedulerTask schedulerTask = new PSchedulerTask(database);
					int taskID = 0;
					// Task creation and rename happen under the static lock, so two requests never
					// create or rename tasks at the same time.
					lock (ScheduleProvisioningLock)
					{
						taskID = schedulerTask.CreateProvisioningTask(templateID, database.IDal.UserID, deliveryMethod);
						schedulerTask = null;
						GC.Collect();
						RenameTask(database, taskID, TaskName);
					}

					if (taskID > 0)
					{
						bool addQuery = false;
						bool addBNF = false;
						bool addXML = false;
						int queryID = 0;
						// GetTargetType reports 0 for a query (with its id in queryID), 1 for a
						// BNF machine list and 2 for XML; any other value attaches no targets.
						switch (GetTargetType(Targets, database, out queryID))
						{
							case 0:
								// A query target whose id is 0 attaches nothing, and the task is
								// still scheduled.
								if (queryID > 0)
									addQuery = true;
								break;
							case 1:
								addBNF = true;
								break;
							case 2:
								addXML = true;
								break;
						}

						if (addBNF)
							AddMachinesFromBNF(taskID, Targets, database);
						if (addXML)
							AddMachinesFromXML(taskID, Targets, database);
						if (addQuery)
							AddQueryToTask(database, taskID, 1, queryID);

						TASK_DATA task = Task.Find(database, taskID);
						// ConvertFromString parses StartTime; an unparsable value throws
						// FormatException, which the catch below handles.
						DateTimeConverter converter = (DateTimeConverter)TypeDescriptor.GetConverter(new DateTime());
						try
						{
							if (StartTime.Length > 0)
							{
								DateTime startDate;
								// "start now", in any case and with surrounding spaces, means the
								// current time; an empty StartTime leaves timeNextStart as
								// created.
								if (StartTime.Trim().ToUpper().CompareTo("START NOW") != 0)
									startDate = (DateTime)converter.ConvertFromString(StartTime);
								else
									startDate = DateTime.Now;
								// The start time is stored in time_t form through DateTimeToTimeT.
								task.timeNextStart = CyviViaDatabase.DateTimeToTimeT(startDate);
							}
							if (TaskName != string.Empty)
								task.taskName = TaskName;
							task.rescheduleType = 2;
							task.taskStatus = STATUS.Waiting;
							Task.Modify(database, task);
						}
						catch (FormatException)
						{
							task.rescheduleType = 2;
							task.taskStatus = STATUS.Unscheduled;
							Task.Modify(database, task);
							data.ExitCode = 1;
							data.Msg = "Task Created but not scheduled";
						}

						data.TaskID = taskID;
						data.ReturnVal = TaskName;
						// A non-empty reserved value registers the task for asynchronous replies;
						// a null value throws into the catch, which reports -1 even though the
						// task exists.
						if (reserved.Length > 0)
							AddTaskToAsync(reserved, taskID, database);
					}
					else
					{
						Log("ScheduleProvisioning: taskID was invalid");
					}
				}
				else
				{
					Log("ScheduleProvisioning: failed to authenticate user");
				}
			}
			catch (Exception _e)
			{
				// Any exception resets TaskID to -1 and returns the message, even if a task was
				// already created.
				Log("ScheduleProvisioning: Exception " + _e.Message + " " + _e.StackTrace);
				data.TaskID = -1;
				data.ReturnVal = "Error";
				data.ExitCode = -1;
				data.Msg = _e.Message;
			}
			GC.Collect();
			return data;
		}

		/// <summary>
		/// Wraps a single device id so the web method returns it as a struct.
		/// </summary>
		public struct DatabaseID
		{
			public int ID;
		}

		[WebMethod(EnableSession=true,Description = "GetServerInfoViewStatus returns the ID of the device if it has ServerInfoView available. It returns -1 if ServerInfoView is not avaialble on the device.")]
		public DatabaseID GetServerInfoViewStatus(string GUID)
		{
			int dbId = -1;
			try 
			{
				CyviViaDatabase db0 = AuthenticateUser();
				CyviViaDatabase db = db0;
				if( db0 != null && db != null && IsDeviceGuid(GUID) )
				{
					object parameters = new string[] { "" };
					// Read by position below: 0 id, 1 server manager version, 2 system manager
					// version, 3 scanner version, 4 AMT GUID, 5 IPMI GUID, 6 server type.
					object columns = new string[] {	@"""Computer"".""ID""", 
														@"""Computer"".""CyviVia Management"".""System Manager (Server)"".""Version""",
                                                        @"""Computer"".""CyviVia Management"".""System Manager"".Version",
														@"""Computer"".""CyviVia Management"".""Inventory"".""Scanner"".""Version""",
														@"""Computer"".""AMT"".""GUID""",
                                                        @"""Computer"".""IPMI"".""GUID""",
                                                        @"""Computer"".""Server Type""" };
					object joins = new string[] { "" };
					string _strSQl = string.Format(@"""Computer"".""Device ID"" = ""{0}""", GUID);

					string strSQl = db.IDal.GetSQL(db.ConnectionString,  _strSQl, ref parameters, ref joins, ref columns, 0);

					DataTable dt = db.ExecuteDataTable(strSQl);
					int devID = -1;
					string serverInfoViewVer="", siVer="", siScanVer="", amtGUID = "", ipmiGUID = "", serverType = "";
					// If several rows match, the last row's values win.
					foreach (DataRow dr in dt.Rows)
					{
						devID = Convert.ToInt32(dr[0].ToString().Trim());
						serverInfoViewVer = dr[1].ToString().Trim();
						siVer = dr[2].ToString().Trim();
						siScanVer = dr[3].ToString().Trim();
						amtGUID = dr[4].ToString().Trim();
                        ipmiGUID = dr[5].ToString().Trim();
                        serverType = dr[6].ToString().Trim();
					}
					if (devID > 0)
					{
                        // The device qualifies if either manager version, the AMT GUID or the IPMI
                        // GUID is non-empty, or its server type is exactly AMT, Chassis or IPMI.
                        if (serverInfoViewVer != string.Empty || siVer != string.Empty || amtGUID != string.Empty || serverType == "AMT" || serverType == "Chassis" || serverType == "IPMI" || ipmiGUID != string.Empty)
						{
							dbId = devID;
						}
					}
				}
			}
			catch (Exception _e) 
			{
				// Exceptions are logged and the method returns ID -1.
				Log (DateTime.Now.ToString() + " - Exception in  GetServerInfoViewStatus GUID = {0}, Message = " + _e.Message, GUID);
			}
			DatabaseID devDbId;
			devDbId.ID = dbId;
			return devDbId;
		}

		[WebMethod(EnableSession = true, Description = "Get Current User")]
		public string WhoAmI()
		{
			// Both values come from the caller's logon identity; only the name is returned.
			string sid = LogonUserIdentity.User.Value;
			string name = LogonUserIdentity.Name;
			return name;
		}

		/// <summary>
		/// Accepts a certificate with no policy errors; otherwise only when the sender is an
		/// HttpWebRequest whose URI is a loopback address.
		/// </summary>
		private static bool AcceptLoopbackCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
				return true;
			HttpWebRequest request = sender as HttpWebRequest;
			return request != null && request.RequestUri.IsLoopback;
		}

		private string GetDBConnection()
		{
			// The web-service call below runs under the caller's Windows identity, so
			// DefaultCredentials are that user's.
			using (new Impersonate((System.Security.Principal.WindowsIdentity)User.Identity))
			{
				MBSDKService.DatabaseInformation.DatabaseInformation secure = new MBSDKService.DatabaseInformation.DatabaseInformation();
				secure.UseDefaultCredentials = false;
				// ServicePointManager's callback is process-wide, so setting it here affects every
				// outgoing HTTPS request in the process.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptLoopbackCertificate);
				secure.Url = "https://localhost/cyvivia/managementsuite/core/ssl/information/databaseinformation.asmx";
				secure.Credentials = System.Net.CredentialCache.DefaultCredentials;


				string dbString = secure.GetConnectionString();
				return dbString;
			}
		}

		private bool GetDBRollup()
		{
			// Same call sequence as GetDBConnection, but asks the local information service
			// whether this core is a rollup core.
			using (new Impersonate((System.Security.Principal.WindowsIdentity)User.Identity))
			{
				MBSDKService.DatabaseInformation.DatabaseInformation secure = new MBSDKService.DatabaseInformation.DatabaseInformation();
				secure.UseDefaultCredentials = false;
				System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptLoopbackCertificate);
				secure.Url = "https://localhost/cyvivia/managementsuite/core/ssl/information/databaseinformation.asmx";
				secure.Credentials = System.Net.CredentialCache.DefaultCredentials;

				return secure.IsRollupCore();
			}
		}

		[WebMethod(EnableSession = false, Description = "Get User rights")]
		public string[] GetRights(bool clearCache)
		{
            try
            {
                string name = WhoAmI();
                string sid = LogonUserIdentity.User.Value;
                // Removing the SID's cached rights first means the lookup below does not return
                // the entry just removed.
                if (clearCache)
                {
                    RightsCache.RemoveRights(sid);
                }

                string[] rights = RightsCache.GetRights(sid).ToStringList().ToArray();
                LogDebug("Returning " + rights.Length + " rights for " + name);
                return rights;
            }
            catch (Exception ex)
            {
                LogDebug("Exception in GetRights: " + ex.Message + Environment.NewLine + ex.StackTrace);
                // Rethrows after logging, so the SOAP caller sees the exception.
                throw ex;
            }
		}

		[WebMethod(EnableSession = false, Description = "Clear a cached user")]
		public void ClearUserCache(string sid)
		{
			RightsCache.RemoveRights(sid);
		}

		[WebMethod(EnableSession = false, Description = "Get User groups")]
		public string[] GetGroups()
		{
			string sid = LogonUserIdentity.User.Value;
			return RightsCache.GetGroups(sid).ToStringList().ToArray();
		}

		[WebMethod(EnableSession = false, Description = "Get cached user")]
		public string GetUser()
		{
			string sid = LogonUserIdentity.User.Value;
			ConsoleUser user = RightsCache.GetUser(sid);
			// The connection string and rollup flag are added only for a user with Idn above 0; if
			// either call fails, the user is returned without them and the error is logged.
			if (user.Idn > 0)
			{
				try {
					user.DBCon = GetDBConnection();
					user.IsRollup = GetDBRollup();
				} catch (Exception ex)
				{
					Log ("Error getting db connection: " + ex.Message);
				}
			}
			return user.ToXml<ConsoleUser>();
		}

		[WebMethod(EnableSession = false, Description = "Get a populated user string")]
		public string GetPopulatedUser(string userXml, bool clearCache)
		{
			ConsoleUser populatedUser = new ConsoleUser().FromXml<ConsoleUser>(userXml);
			// With a SID, the cached user is used; a null Tag triggers population, and a DateTime
			// Tag older than 20 minutes triggers a refresh (one cached 25 minutes ago is
			// repopulated). Without a SID, the supplied user is populated directly.
			if (!String.IsNullOrEmpty(populatedUser.Objectsid))
			{
				if (clearCache)
				{
					RightsCache.RemoveUser(populatedUser.Objectsid);
				}
				populatedUser = RightsCache.GetUser(populatedUser.Objectsid);
				if (populatedUser.Tag == null)
				{
					populatedUser = LDConsoleUser.GetPopulatedUser(populatedUser);
				}
				else if (populatedUser.Tag is DateTime)
				{
					DateTime lastCached = (DateTime)populatedUser.Tag;
					if (DateTime.Now.Subtract(lastCached).TotalMinutes > 20)
					{
						Log("Stale cache for user " + populatedUser.Username + " - refreshing");
						populatedUser = LDConsoleUser.GetPopulatedUser(populatedUser);
					}
				}
			}
			else
			{
				populatedUser = LDConsoleUser.GetPopulatedUser(populatedUser);
			}

			return populatedUser.ToXml<ConsoleUser>();
		}
		
		[WebMethod(EnableSession = false, Description = "Check the current user for a right")]
		public bool CheckPermission(int permissionId, int rightId)
		{
			string sid = LogonUserIdentity.User.Value;
			// Checks the current caller's SID; it is also callable as a web method.
			return CheckUserPermission(sid,permissionId,rightId);
		}

		[WebMethod(EnableSession=false,Description = "Get scopes")]
		public string GetScopes(int ConsoleUserIdn)
		{
			return LDConsoleUser.GetScopesAsString(ConsoleUserIdn);
		}

		[WebMethod(EnableSession=false,Description = "Check a user for a right")]
		public bool CheckUserPermission(string sid, int permissionId, int rightId)
		{
			// True if any permission with a matching Id lists a right with rightId; the break
			// leaves only the inner loop, and an empty list gives false.
			bool hasRight = false;
			List<PermissionDefinition> rights = RightsCache.GetRights(sid);
			foreach (PermissionDefinition permission in rights)
			{
				if (permission.Id == permissionId)
				{
					foreach (LDRight right in permission.AvailableRights)
					{
						if (right.Id == rightId)
						{
							hasRight = true;
							break;
						}
					}
				}
			}
			
			rights = null;
			GC.Collect();
			return hasRight;
		}

		/// <summary>
		/// Logs a log for DOT NET message
		/// </summary>
		/// <param name="logMe">Text to be logged</param>
		public void Log(string logMe)
		{
			// Passes the text as an argument to "{0}", so braces in the message are not read as
			// format items.
			Log("{0}", logMe);
		}

		/// <summary>
		/// Logs a log for DOT NET message
		/// </summary>
		/// <param name="format">Format to be logged</param>
		/// <param name="args">Arguments to format</param>
		public void Log(string format, params object[] args)
		{
			if (logger == null)
			{
				logger = LogForNet.GetLogger("MBSDK");
				logger.InfoFormat("----------MBSDKService loaded at {0}----------", DateTime.Now.ToString());
			}
			if (logger != null)
			{
				logger.InfoFormat(format, args);
			}
		}

		public void LogDebug(string logMe)
		{
			LogDebug("{0}", logMe);
		}

		/// <summary>
		/// Uses the same lazy logger creation as Log, but writes the message at debug level while
		/// the banner stays at info.
		/// </summary>
		public void LogDebug(string format, params object[] args)
		{
			if (logger == null)
			{
				logger = LogForNet.GetLogger("MBSDK");
				logger.InfoFormat("----------MBSDKService loaded at {0}----------", DateTime.Now.ToString());
			}
			if (logger != null)
			{
                logger.DebugFormat(format, args);
			}
		}

		public struct SwdDeliveryMethod
		{
			public string DeliveryType;
			public string DeliveryName;
			public string DeliveryDescription;

			/// <summary>
			/// Displays the delivery method by its name alone.
			/// </summary>
			public override string ToString()
			{
				return DeliveryName;
			}
		}

		/// <summary>
		/// Pairs a script path with a flag for whether it is in the database; the flag defaults to
		/// false because the constructor sets only the path.
		/// </summary>
		protected class ScriptStatus
		{
			public string _fullPath;
			public bool _inDb;

			public ScriptStatus(string fullPath)
			{
				_fullPath = fullPath;
			}
		}

		public struct AgentBehavior
		{
			public string Name;
			public int Id;
		}

		public struct AgentBehaviorsList
		{
			public int count;
			public AgentBehavior[] AgentBehaviors;
		}

		public struct ColData
		{
			public string strBNF;
			public string[] parsedColItems;
			public string strPrimaryKey;
		}

		public struct ColumnSet
		{
			public string Name;
		}

		public struct ColumnSetColumnList
		{
			public int count;
			public string Name;
			public string[] Columns;
		}

		public struct ColumnSetList
		{
			public int count;
			public ColumnSet[] ColumnSets;
		}

		public struct ComputerData
		{
			public string Computer;
		}

		public struct DeliveryMethodList
		{
			public int count;
			public SwdDeliveryMethod[] DeliveryMethods;
		}

		public struct Device
		{
			public string GUID;
			public string DeviceName;
			public string DomainName;
			public string LastLogin;
			public string IPAddress;
			public string SubNetMask;
			public string MACAddress;
			public string OSName;
		}

		public struct DeviceDataList
		{
			public int count;
			public ValuePair[] MachineData;
		}

		public struct DeviceList
		{
			public int count;
			public Device[] Devices;
		}

		public struct DistributionPackage
		{
			public string PackageType;
			public string PackageName;
			public string PackageDescription;
			public string PackagePrimaryFile;
		}

		public struct DistributionPackageList
		{
			public int count;
			public DistributionPackage[] DistributionPackages;
		}

		/// <summary>
		/// ExitCode is -1 before any remote step and otherwise the last RAXfer or remote code;
		/// ReturnVal holds a status string, an error message or null.
		/// </summary>
		public struct GetRemoteData
		{
			public int ExitCode;
			public string ReturnVal;
		}

		private enum OSType
		{
			Unknown = 0,
			Windows = 1,
			Macintosh = 2,
			Linux = 3,
			AIX = 4,
			HPUX = 5,
		}

		private enum ProductType
		{
			Unknown = 0,
			DALSALOR = 1,
			LDSM = 2,
		}

		public struct ProvisioningTemplate
		{
			public string Name;
			public int Id;
		}

		/// <summary>
		/// GetProvisioningTemplates sets count to the array length, or to 0 with a null array when
		/// no templates come back.
		/// </summary>
		public struct ProvisioningTemplateList
		{
			public int count;
			public ProvisioningTemplate[] ProvisioningTemplates;
		}

		public struct Query
		{
			public string QueryName;
		}

		public struct QueryList
		{
			public int count;
			public Query[] Queries;
		}

		public enum QueryType
		{
			User = 0,
			Report = 1,
			ColumnView = 2,
			LdsmDynamicServerGroup = 3,
			ChassisGroup = 4,
			TemporaryReport = 5,
		}

		public struct SLMProductDetail
		{
			public string MachineName;
			public int MachineID;
			public DateTime LastUsed;
			public string LastUser;
			public int NumExec;
		}

		public struct SLMProductDetailList
		{
			public string GroupName;
			public string ProductName;
			public int Count;
			public SLMProductDetail[] ProductDetail;
		}
	}
}
