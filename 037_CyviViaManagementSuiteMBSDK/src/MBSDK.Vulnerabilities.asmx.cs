/*
 * Exposes vulnerability and patch operations as session-enabled web methods on a partial
 * web-service class. Each public method first calls AuthenticateUser and CheckPermission (READ for
 * listing, WRITE for changes), then either builds SQL itself or calls PatchBiz business objects.
 * Vulnerability rows are copied into web-service Vulnerability records, filtered in memory by the
 * severity codes from GetSeverities, and returned as a VulnerabilityList. The private helpers turn
 * comma-separated names or numbers into PatchBiz enum values or SQL IN lists. Exceptions are
 * logged and turned into FAIL strings, empty lists or error ScheduledData rather than thrown to
 * the caller.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Services;
using System.Net.Security;
using System.Security.Authentication;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Data;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Collections.Generic;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Security;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.Provisioning.Business;

namespace CyviVia.ManagementSuite.MBSDK
{
	public partial class MBSDK : System.Web.Services.WebService
	{
		#region Patch web methods

		/// <summary>
		/// Every column is qualified with the alias v, so a query that uses this list must alias
		/// the Vulnerability table as v.
		/// </summary>
		public static string ColumnsToGet
		{
			get
			{
				return @"v.Vulnerability_Idn, v.CVE_ID, v.Vul_ID, v.Revision, v.PublishDate, v.Title, v.Description, v.Lang, v.MoreInfoURL, v.FAQURL, v.Severity, v.Vendor, v.Status, v.Type, v.AutoFix, v.LastSerialized, v.CanRunSilent, v.Fixable";
			}
		}
		[WebMethod(EnableSession=true, Description="ListDownloadedVulnerabilities will return all the vulnerabilities since the last download that match the specified Type, Status and Severity.  Type can be: " +
		"ALL, AV, Blocker, Configuration, Custom, Drivers, Software, Spyware, Update, Vulnerability. Status can be: ALL, Alert, Compliance, Detected, Disabled, Enabled, NotCompliance, Unassigned, Unchanged. Severity can be: 0 (ServicePack), 1 (Critical), 2 (High), 3 (Medium), 4 (Low), 5 (NA), 6 (Unknown), ALL.")]
		public VulnerabilityList ListDownloadedVulnerabilities(string Type, string Status, string Severity)
		{
			Log("ListDownloadedVulnerabilities(" + Type + ", " + Status + ", " + Severity + ")");

			// A blank Severity becomes ALL, which GetSeverities expands to every code from 0 to 6,
			// so no row is dropped by severity.
			if (Severity.Trim().Length <= 0)
			{
				Severity = "ALL";
			}

			// The severity list is built before authentication and is used only after the rows are
			// mapped.
			ArrayList al = GetSeverities(Severity);
			ArrayList vulnArray = new ArrayList();

			Vulnerability[] vList;
			int xx;
			VulnerabilityList vulList;

			try
			{
				//Verify user is authenticated
				CyviViaDatabase _database;
				// If either check fails, nothing is queried and an empty VulnerabilityList with
				// Count 0 is returned.
				if ((_database = AuthenticateUser()) != null && CheckPermission(PERMISSIONS.SECURITY, PERMISSIONS.READ))
				{
					string dateStart;
					// The 1 binds to the single ? placeholder, so this counts the audit rows whose
					// EventType is 1.
					string sql = "SELECT count(PatchAuditTrail_Idn) from PatchAuditTrail where EventType=?";
					int downloadCount = _database.ExecuteScalarP(sql, -1, 1);

					// With zero or one such event there is no date window, and the else branch
					// selects every vulnerability.
					if (downloadCount > 1)
					{
						// The window starts at the EventDate of the EventType 0 row with the
						// highest Idn; rows are ordered by Idn, not by date.
						sql = "select top 1 EventDate" +
							" from PatchAuditTrail" +
							" where PatchAuditTrail_Idn != (select top 1 PatchAuditTrail_Idn from PatchAuditTrail where EventType=1 order by EventDate desc)" +
							" and EventType = 0" +
							" order by PatchAuditTrail_Idn desc";
						DataRow lastDownload = _database.ExecuteRow(sql);
						// The date is reformatted as yyyy-MM-dd HH:mm:ss because it is placed
						// inside a SQL literal rather than bound as a parameter.
						dateStart = System.Convert.ToDateTime(lastDownload["EventDate"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");

						// Non-Oracle databases get ODBC {ts '...'} escapes, and Oracle gets
						// to_date with a matching mask; both windows end at the current server
						// time.
						if(!_database.IsOracle)
						{
							string dateEnd = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
							// Two constant zero columns follow the shared column list, in the same
							// way as in the other two branches.
							sql = "SELECT DISTINCT " +
								PatchBiz.Vulnerability.ColumnsToGet + 
								" , 0, 0 " +
								"FROM Vulnerability v WHERE LastSerialized between {ts '" + dateStart + "'} and {ts '" + dateEnd + "'}";
						}
						else
						{
							sql = string.Format("SELECT DISTINCT " + PatchBiz.Vulnerability.ColumnsToGet + ", 0, 0 " +
								"FROM Vulnerability v " + 
								"WHERE LastSerialized between to_date('{0}','YYYY-MM-DD HH24:MI:SS') and to_date('{1}','YYYY-MM-DD HH24:MI:SS')", dateStart, System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
						}
					}
					else
					{
						sql = "SELECT DISTINCT " + PatchBiz.Vulnerability.ColumnsToGet + ", 0, 0 FROM Vulnerability v";
					}

					// Any Type value that contains ALL, in any case, or is empty skips the type
					// filter; for example "Spyware,all" applies no filter.
					if (!Type.ToUpper().Contains("ALL") && Type.Length > 0)
					{
						// Gives a comma-joined list of enum integers; a name GetVulType does not
						// know adds the integer for All.
						string t = this.GetTypesAsInt(Type);
						if (t != string.Empty)
						{
							// This is a case-sensitive search of the whole statement for WHERE;
							// only the date-window branch has already added one.
							if (sql.Contains("WHERE"))
							{
								sql = sql + " AND ";
							}
							else
							{
								sql = sql + " WHERE ";
							}

							sql = sql + " Type in (" + t + ")";
						}
					}

					// Same rule as for Type: any value containing ALL, or an empty value, means no
					// status filter.
					if (!Status.ToUpper().Contains("ALL") && Status.Length > 0)
					{
						string s = this.GetStatusesAsInt(Status);
						if (s != string.Empty)
						{
							if (sql.Contains("WHERE"))
							{
								sql = sql + " AND ";
							}
							else
							{
								sql = sql + " WHERE ";
							}

							sql = sql + " Status in (" + s + ")";
						}
					}
				
					// Only the logged copy has its braces swapped for '|'; the statement that runs
					// keeps its {ts ...} escapes.
					Log("SQL statement: " + sql.Replace('{', '|').Replace('}', '|'));

					DataTable dt = _database.ExecuteDataTable(sql);
					if (dt.Rows != null)
					{
						foreach(DataRow row in dt.Rows)
						{
							// A row that fails to fill or map is logged and skipped, so the other
							// rows are still returned.
							try
							{
								PatchBiz.Vulnerability vulnerability = new PatchBiz.Vulnerability();  //getting from Patchbiz assembly
								vulnerability.Fill(row);

								Vulnerability wsVul = new Vulnerability();
								wsVul.ID = vulnerability.ID.ToString();
								wsVul.Name = vulnerability.Name;
								wsVul.VulId = vulnerability.Vul_ID;
								wsVul.DatePublished = vulnerability.PublishDate.ToString();
								wsVul.AutoFix = vulnerability.AutoFix;
								wsVul.Language = vulnerability.Lang;
								// Reboot is filled here, while
								// ListVulnerabilitiesByCustomFilterAndSeverity leaves it empty.
								wsVul.Reboot = vulnerability.Reboot.ToString();
								wsVul.Repairable = vulnerability.bFixable.ToString();
								wsVul.Severity = vulnerability.Severity;
								wsVul.SeverityCode = vulnerability.SeverityCode;
								wsVul.SilentInstall = vulnerability.CanRunSilent.ToString();

								// Severity is filtered after the query, in memory, by looking up
								// SeverityCode in the list from GetSeverities.
								if (al.Contains(wsVul.SeverityCode))
								{
									vulnArray.Add(wsVul);
								}
							}
							catch(Exception ex)
							{
								Log(ex.ToString());
							}
						}
					}
					else
					{
						Log("No vulnerabilities to return");
					}
				}
			}
			catch (Exception ex)
			{
				// Rows added before the failure stay in vulnArray and are still returned.
				this.Log(ex.ToString());
				this.Log("Exception in ListDownloadedVulnerabilities, Type = {0}, Status = {1}, Severity = {2}, Message = " + ex.Message, Type, Status, Severity);
			}

			// Copies the untyped list into the typed array that the web-service response carries;
			// Count always equals the array length.
			vulnArray.TrimToSize();
			vList = new Vulnerability[vulnArray.Count];
			for (xx = 0; xx < vulnArray.Count; xx++)
			{
				vList[xx] = (Vulnerability) vulnArray[xx];
			}
			vulList = new VulnerabilityList();
			vulList.Vulnerability = vList;
			vulList.Count = vulnArray.Count;
			GC.Collect();
			return vulList;
		}

		/// <summary>
		/// Returns null when the table has no such column or the value is null; a DBNull value is
		/// not null, so it goes to the last branch and becomes an empty string.
		/// </summary>
		private string GetOptionalRowValue(DataRow row, string name)
		{
			if(!row.Table.Columns.Contains(name))
			{
				return null;
			}

			if(row[name] == null)
			{
				return null;
			}			
			else
			{
				return row[name].ToString().Trim();
			}		
		}

		[WebMethod(EnableSession=true, Description="ListVulnerabilities will return all the vulnerabilities that matches the specified Type and Status.  Type can be: " +
		 "ALL, AV, Blocker, Configuration, Custom, Drivers, Software, Spyware, Update, Vulnerability. Status can be: ALL, Alert, Compliance, Detected, Disabled, Enabled, NotCompliance, Unassigned, Unchanged.")]
		public VulnerabilityList ListVulnerabilities(string Type, string Status)
		{
			// Passes no custom filter and ALL severities, so only Type and Status narrow the
			// result.
			return ListVulnerabilitiesByCustomFilterAndSeverity(Type, Status, string.Empty, "ALL");
		}

		[WebMethod(EnableSession=true, Description="ListVulnerabilitiesByCustomFilter will return all the vulnerabilities that matches the specified Type and Status " +
		"and the specified filter (SQL where clause).  Type can be: " +
		 "ALL, AV, Blocker, Configuration, Custom, Drivers, Software, Spyware, Update, Vulnerability. Status can be: ALL, Alert, Compliance, Detected, Disabled, Enabled, NotCompliance, Unassigned, Unchanged.")]
		public VulnerabilityList ListVulnerabilitiesByCustomFilter(string Type, string Status, string currentFilterSQL)
		{
			// Same as ListVulnerabilities but passes the caller's filter text through to PatchBiz.
			return ListVulnerabilitiesByCustomFilterAndSeverity(Type, Status, currentFilterSQL, "ALL");
		}

		[WebMethod(EnableSession=true, Description="ListVulnerabilitiesByCustomFilterAndSeverity will return all the vulnerabilities that matches the specified Type, Status, " +
			"the specified filter (SQL where clause), and the input severities.  Type can be: " +
			"ALL, AV, Blocker, Configuration, Custom, Drivers, Software, Spyware, Update, Vulnerability. Status can be: ALL, Alert, Compliance, Detected, Disabled, Enabled, " +
			"NotCompliance, Unassigned, Unchanged.Severity can be: 0 (ServicePack), 1 (Critical), 2 (High), 3 (Medium), 4 (Low), 5 (NA), 6 (Unknown), ALL.")]
		public VulnerabilityList ListVulnerabilitiesByCustomFilterAndSeverity(string Type, string Status, string currentFilterSQL, string lowestSeverity)
		{
			// Despite its name, the value is parsed as a comma-separated list of exact codes, so
			// "2" keeps only code 2, not 2 and above.
			string severities = lowestSeverity;
			Log("ListVulnerabilitiesByCustomFilterAndSeverity, Type = {0}, Status = {1}, currentFilterSQL = {2}, lowestSeverity = {3}", Type, Status, currentFilterSQL, severities);

			ArrayList vulnArray = new ArrayList();
			
			try
			{
				//Verify user is authenticated
							
				if(AuthenticateUser() != null)
				{
					//Check if user has access to security assets
					if (CheckPermission(PERMISSIONS.SECURITY, PERMISSIONS.READ))
					{			
						// GetVulnerabilities runs one query per type and status pair and removes
						// duplicates by vulnerability ID.
						ArrayList alv = this.GetVulnerabilities(this.GetTypes(Type), this.GetStatuses(Status), currentFilterSQL);
						// A null or blank value means ALL, so every code from 0 to 6 passes the
						// filter.
						if (severities == null || severities.Trim().Length <= 0)
						{
							severities = "ALL";
						}
						ArrayList alSeve = GetSeverities(severities);
						

						for (int xx = 0; xx < alv.Count; xx++)
						{
							PatchBiz.Vulnerability tempPatch = (PatchBiz.Vulnerability) alv[xx];
							if (tempPatch != null)
							{
								Vulnerability wsPatch = new Vulnerability();
								try
								{
									wsPatch.ID = tempPatch.ID.ToString();
									wsPatch.Name = tempPatch.Name;
									wsPatch.VulId = tempPatch.Vul_ID;
									wsPatch.DatePublished = tempPatch.PublishDate.ToString();
									wsPatch.AutoFix = tempPatch.AutoFix;
									wsPatch.Language = tempPatch.Lang;
									// Reboot is always empty in this method's results.
									wsPatch.Reboot = "";
									wsPatch.Repairable = tempPatch.bFixable.ToString();
									wsPatch.Severity = tempPatch.Severity;
									wsPatch.SeverityCode = tempPatch.SeverityCode;
									wsPatch.SilentInstall = tempPatch.CanRunSilent.ToString();

									// Only records whose SeverityCode is in the requested list are
									// returned.
									if ((alSeve != null) && (alSeve.Contains(tempPatch.SeverityCode)))
									{
										vulnArray.Add(wsPatch);
									}
								}
								catch (Exception ex)
								{
									Log("Exception creating Vulnerability " + wsPatch.Name + "\n\n" + ex.Message + "\n" + ex.StackTrace);
								}
							}
						}
					}
					else
					{
						// A caller without read permission gets an empty list; this is logged, but
						// a failed authentication is not.
						Log("User does not have Patch rights");
					}
				}											
			}
			catch (Exception ex)
			{
				// On an exception the method returns a fresh VulnerabilityList, with no array set
				// and none of the rows gathered so far.
				this.Log("Exception in ListVulnerabilities, Type = {0}, Status = {1}, Message = " + ex.Message + "\n" + ex.StackTrace, Type, Status);

				VulnerabilityList vulListError = new VulnerabilityList();
				return vulListError;
			}

			vulnArray.TrimToSize();
			Vulnerability[] vList = new Vulnerability[vulnArray.Count];
			for (int xx = 0; xx < vulnArray.Count; xx++)
			{
				vList[xx] = (Vulnerability) vulnArray[xx];
			}
			VulnerabilityList vulList = new VulnerabilityList();
			vulList.Vulnerability = vList;
			vulList.Count = vulnArray.Count;
			GC.Collect();
			return vulList;
		}

		[ WebMethod(EnableSession=true, Description="SetVulAutoFix will set the AutoFix flag based on the specified VulId and flag values. Set flag to TRUE for on or FALSE for off. If this method succeeds it will return SUCCEEDED. If the specified VulId is not found it will return NOT_FOUND. If this method fails it will return FAIL. ")]
		public string SetVulAutoFix(int VulId, bool flag)
		{
			// FAIL is also the result when authentication or the WRITE check fails, or when
			// UpdateAutoFix returns false.
			string retString = "FAIL";

			try 
			{
				//Verify user is authenticated			
				if(AuthenticateUser() != null)
				{
					//Check if user has access to security assets
					if (CheckPermission(PERMISSIONS.SECURITY, PERMISSIONS.WRITE))
					{
						// NOT_FOUND is returned only when Find gives null for this VulId.
						PatchBiz.Vulnerability vul = PatchBiz.Vulnerability.Find(VulId);
						if (vul != null)
						{
							if (vul.UpdateAutoFix(flag) == true)
							{
								retString = "SUCCEEDED";
							}
						}
						else
						{
							retString = "NOT_FOUND";
						}
					}
				}
			}
			catch (Exception ex)
			{
				retString = "FAIL";
				this.Log("Exception in SetVulAutoFix() VulId = {0}, flag = {1}, Message = " + ex.Message, VulId, flag.ToString());
			}
			
			GC.Collect();
			return retString;
		}

		[ WebMethod(EnableSession=true, Description="SetSecurityGroupAutoFix will set the AutoFix flag for all vulnerabilities based on the specified security group and flag values. Set flag to TRUE for on or FALSE for off. If this method succeeds it will return SUCCEEDED. If the specified VulId is not found it will return NOT_FOUND. If this method fails it will return FAIL. ")]
		public string SetSecurityGroupAutoFix(string groupName, bool flag)
		{
			// An unknown group name, or a failed authentication or permission check, leaves the
			// result as FAIL.
			string retString = "FAIL";

			try 
			{
				//Verify user is authenticated			
				if( AuthenticateUser() != null )
				{
					//Check if user has access to security assets
					if (CheckPermission(PERMISSIONS.SECURITY, PERMISSIONS.WRITE))
					{

						CustomVulnerabilityGroup cvg = CustomVulnerabilityGroup.Find(groupName);
						if (cvg != null)
						{
							// All types in the group are updated; the result of each UpdateAutoFix
							// is ignored, so SUCCEEDED means the loop finished without throwing.
							ArrayList alVulns = PatchBiz.Vulnerability.GetCustomGroupVulnerabilities(cvg.ID, PatchBiz.Vulnerability.VulnerabilityType.All);
							foreach (PatchBiz.Vulnerability vul in alVulns)
							{
								vul.UpdateAutoFix(flag);
							}
							retString = "SUCCEEDED";
						}
					}
				}
			}
			catch (Exception ex)
			{
				retString = "FAIL";
				this.Log("Exception in SetSecurityGroupAutoFix(), GroupName = {0}, Message = " + ex.Message, groupName);
			}
			
			GC.Collect();
			return retString;
		}

		[ WebMethod(EnableSession=true, Description="DownloadPatches will download patches for detected vulnerabilities in the specified security group. If this method succeeds it will return SUCCEEDED. If the specified security groupName is not found it will return NOT_FOUND. If this method fails it will return FAIL. ")]
		public string DownloadPatches(string groupName)
		{
			// The NOT_FOUND path returns early and skips the GC.Collect at the end.
			string retString = "FAIL";

			try 
			{
				//Verify user is authenticated			
				if( AuthenticateUser() != null && CheckPermission(PERMISSIONS.SECURITY, PERMISSIONS.WRITE) )
				{
					CustomVulnerabilityGroup cg = PatchBiz.CustomVulnerabilityGroup.Find(groupName);					
					if (cg == null)
					{
						Log("Custom Group " + groupName + " was not found");
						return "NOT_FOUND";
					}
					Log("cg.ID = " + cg.ID);

					// The group is passed to the external tool by its numeric ID, together with
					// the /patches and /noui switches.
					string parms = string.Format(@"/patches /group={0} /noui", cg.ID);
					Log(@GetLDInstallPath() + @"\vaminer.exe " + parms);
					// The web request blocks until the process exits; its exit code is not read,
					// so SUCCEEDED means only that it started and finished.
					using (Process p = Process.Start(@GetLDInstallPath() + @"\vaminer.exe", parms))
					{
						p.WaitForExit();
					}
					retString = "SUCCEEDED";
				}
			}
			catch (Exception ex)
			{
				retString = "FAIL";
				this.Log("Exception in DownloadPatches(), GroupName = {0}, Message = " + ex.Message + "\n\nStack trace = " + ex.StackTrace, groupName);
			}
			GC.Collect();
			return retString;
		}


		[ WebMethod(EnableSession=true, Description="Schedule Patch")]
		public ScheduledData SchedulePatch(string taskName, string groupName, string deliveryOption, string repairOption, int agentBehavior, string reserved)
		{
			ScheduledData retVal;

			try
			{
				// Checked in this order: a repairOption of SCAN always scans and ignores groupName
				// and deliveryOption; then a deliveryOption of POLICY schedules a policy; anything
				// else goes to scan-and-apply.
				if (repairOption.ToUpper().Equals("SCAN"))
				{
					retVal = ScanForVulnerabilities(taskName, "", reserved);
					this.Log("SchedulePatch -- ScanForVulnerabilities returned:\n TaskID = " + retVal.TaskID + "\n Msg = " + retVal.Msg);
				}
				else if (deliveryOption.ToUpper().Equals("POLICY"))
				{
					// Example: "StageFromPeer" sets both peerDownload and stageOnly, "Stage" sets
					// only stageOnly, and "Repair" sets neither.
					bool peerDownload = ((repairOption.ToUpper().Equals("REPAIRFROMPEER")) || (repairOption.ToUpper().Equals("STAGEFROMPEER")));
					bool stageOnly = ((repairOption.ToUpper().Equals("STAGE")) || (repairOption.ToUpper().Equals("STAGEFROMPEER")));
					retVal = ScheduleGroupRepairAsPolicy(taskName, groupName, agentBehavior, peerDownload, stageOnly);
					this.Log("SchedulePatch -- ScheduleGroupRepairAsPolicy returned:\n TaskID = " + retVal.TaskID + "\n Msg = " + retVal.Msg);

				}
				else
				{
					retVal = ScanAndApplyGroupPatchToMachines(taskName, groupName, repairOption, "", reserved, agentBehavior, "");
					this.Log("SchedulePatch -- ScanAndApplyGroupPatchToMachines returned:\n TaskID = " + retVal.TaskID + "\n Msg = " + retVal.Msg);
				}
			}
			catch(Exception exception)
			{
				// Any exception, including one from a null option string, becomes ExitCode -1 and
				// TaskID -1, with the exception message in Msg.
				return new ScheduledData()
				       	{ExitCode = -1, TaskID = -1, Msg = exception.Message};
			}

			return retVal;
		}


		[ WebMethod(EnableSession=true, Description="Schedule repair for a custom group as a policy.")]
		protected ScheduledData ScheduleGroupRepairAsPolicy(string taskName, string groupName, int agentBehavior, bool peerDownload, bool stageOnly)
		{
			// TaskID stays 0 when authentication or the WRITE check fails, or when scheduling
			// throws; in the last case ReturnVal holds the exception message.
			ScheduledData result = new ScheduledData();
			result.TaskID = 0;

			//Verify user is authenticated
			CyviViaDatabase _database;
			if ((_database = AuthenticateUser()) != null && CheckPermission(PERMISSIONS.SECURITY, PERMISSIONS.WRITE))
			{
				try
				{
					PatchBiz.AgentBehaviors.AgentBehavior ab = PatchBiz.AgentBehaviors.AgentBehavior.Find(agentBehavior);
					// The task is created under the authenticated user's ID and with the session
					// database's connection string.
					result.TaskID = PatchBiz.Business.ScheduleTasks.ScheduleGroupRepairTask(taskName, groupName, peerDownload, stageOnly, ab, _database.IDal.UserID, _database.ConnectionString);
				}
				catch (Exception ex)
				{
					Log("Exception in ScheduleGroupRepairAsPolicy: " + ex.Message + " \n\n" + ex.StackTrace);
					result.ReturnVal = ex.Message;
				}
			}
			return result;
		}


		[ WebMethod(EnableSession=true, Description="List agent behaviors given a behavior type.")]
		public AgentBehaviorsList GetAgentBehaviors(int behaviorType)
		{
			// On a null result or an exception, the returned list has count 0 and no
			// AgentBehaviors array.
			AgentBehaviorsList result = new AgentBehaviorsList();
			result.count = 0;

			try
			{
				// The integer is cast directly to BehaviorTypeEnum and is not checked against its
				// named values.
				ArrayList alvab = PatchBiz.AgentBehaviors.AgentBehavior.GetBehaviors((CyviVia.ManagementSuite.Data.BehaviorTypeEnum) behaviorType);
				if (alvab != null)
				{
					AgentBehavior[] wsAgentBehaviors = new AgentBehavior[alvab.Count];
					for (int x = 0; x < alvab.Count; x++) 
					{
						PatchBiz.AgentBehaviors.AgentBehavior ab = (PatchBiz.AgentBehaviors.AgentBehavior) alvab[x];
						AgentBehavior m = new AgentBehavior();
						m.Name = ab.Name;
						m.Id = ab.ID;
						wsAgentBehaviors[x] = m;
					}
					result.count = alvab.Count;
					result.AgentBehaviors = wsAgentBehaviors;
				}
			}
			catch (Exception ex)
			{
				Log("Exception in GetAgentBehaviors: " + ex.Message + " \n\n" + ex.StackTrace);
			}

			return result;
		}

	
		#endregion
		
		#region Private methods

		/// <summary>
		/// Finds the ID of the group with the given name whose parent is a root group of
		/// vulnerability type; GroupName and the type are bound to the two ? placeholders.
		/// </summary>
		private static int GetVulnerabilityGroupIdxxx(string GroupName, CyviViaDatabase _database, ref string SQL)
		{
			int customGroupIDn = _database.ExecuteScalarP("SELECT CustomGroup_Idn FROM CustomGroup WHERE Name = ? AND ParentCustomGroup_Idn in (SELECT CustomGroup_Idn from CustomGroup where Type = ? and ParentCustomGroup_Idn is NULL)", 0, GroupName, CustomGroup.CustomGroupType.Vulnerability);
			return customGroupIDn;
		}
		private ArrayList GetTypes(string type)
		{
			// A blank input gives an empty list, which GetVulnerabilities later replaces with All.
			ArrayList result = new ArrayList();
			if (type.Trim().Length > 0)
			{
				string [] types = type.Split(',');
				foreach (string typexx in types)
				{
					// Each piece is trimmed; a piece GetVulType cannot map becomes All.
					result.Add(GetVulType(typexx.Trim()));
				}
			}

			return result;
		}

		/// <summary>
		/// Has no blank check: an empty input splits into one empty piece, which maps to the
		/// integer for All.
		/// </summary>
		private string GetTypesAsInt(string type)
		{
			string result = string.Empty;
			string [] types = type.Split(',');
			foreach (string typexx in types)
			{
				result = result + "," + ((int) this.GetVulType(typexx.Trim())).ToString();
			}
			
			// Each loop pass prepends a comma, so exactly one leading comma has to be removed; for
			// example ",a,b" becomes "a,b".
			if(result.StartsWith(","))
			{
				result = result.Remove(0,1);
			}
			
			return result;
		}

		private ArrayList GetStatuses(string status)
		{
			ArrayList result = new ArrayList();
			if (status.Trim().Length > 0)
			{
				string [] statuses = status.Split(',');
				foreach (string statusxx in statuses)
				{
					result.Add(GetVulStatus(statusxx.Trim()));
				}
			}

			return result;
		}

		/// <summary>
		/// Turns a list of names or numbers into boxed integer codes. For example "1,High" gives
		/// [1, 2], "ALL" gives 0 through 6, and blank input gives an empty list that matches
		/// nothing.
		/// </summary>
		private ArrayList GetSeverities(string severities)
		{
			ArrayList result = new ArrayList();

			this.Log("GetSeverities");

			try
			{
				
				if (severities.Trim().Length > 0)
				{
					string [] severityxxs = severities.Split(',');
					foreach (string severityxx in severityxxs)
					{
						int severity = GetSeverity(severityxx.Trim());
						// GetSeverity returns 100 for ALL and for any name it does not recognise,
						// so an unknown word selects every code.
						if (severity == 100)	//means ALL
						{
							result.Add(0);
							result.Add(1);
							result.Add(2);
							result.Add(3);
							result.Add(4);
							result.Add(5);
							result.Add(6);
						}
						else
						{
							// Numbers are added without a range check, so "9" is added as 9 and
							// matches nothing.
							result.Add(severity);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// After an exception, the codes added so far are still returned.
				this.Log("Exception in GetSeverities: " + ex.Message + "\n" + ex.StackTrace);
			}
			this.Log("GetSeverities found " + result.Count + "severities");
			return result;
		}

		/// <summary>
		/// Mirrors GetTypesAsInt for statuses, with the same leading-comma removal and the same All
		/// mapping for unknown or empty pieces.
		/// </summary>
		private string GetStatusesAsInt(string status)
		{
			string result = string.Empty;
			string [] statuses = status.Split(',');
			foreach (string _status in statuses)
			{
				result = result + "," + ((int) this.GetVulStatus(_status.Trim())).ToString();
			}

			if(result.StartsWith(","))
			{
				result = result.Remove(0,1);
			}
			return result;
		}

		/// <summary>
		/// Runs one PatchBiz query for every type and status pair; for example 2 types and 3
		/// statuses make 6 queries.
		/// </summary>
		private ArrayList GetVulnerabilities(ArrayList types, ArrayList statuses, string currentFilterSQL)
		{
			Hashtable alResult = new Hashtable();
			try
			{
				// An empty list gets All added to it; this changes the list object that the caller
				// passed in.
				if (types.Count <= 0)
				{
					PatchBiz.Vulnerability.VulnerabilityType vt = PatchBiz.Vulnerability.VulnerabilityType.All;
					types.Add(vt);
				}
				if (statuses.Count <= 0)
				{
					PatchBiz.Vulnerability.Statuses s = PatchBiz.Vulnerability.Statuses.All;
					statuses.Add(s);
				}
				foreach (PatchBiz.Vulnerability.VulnerabilityType type in types)
				{
					foreach (PatchBiz.Vulnerability.Statuses status in statuses)
					{
						List<PatchBiz.Vulnerability> alv = PatchBiz.Vulnerability.GetVulnerabilities(status, type, currentFilterSQL);
						this.Log("GetVulnerabilities: type = " + type + ", status = " + status + ", alv.Count = " + alv.Count);
						for (int xx = 0; xx < alv.Count; xx++)
						{
							PatchBiz.Vulnerability v = alv[xx];
                            // The Hashtable key is the vulnerability ID, so a record returned by
                            // several queries is kept once, and the first copy seen is the one
                            // kept.
                            if (!alResult.Contains(v.ID))
							{
								alResult.Add(v.ID, alv[xx]);
							}

						}

					}
				}

			}
			catch (Exception ex)
			{
				// After an exception, the records gathered so far are still returned.
				this.Log("Exception in GetVulnerabilities: " + ex.Message + "\n" + ex.StackTrace);
			}

			

			// Hashtable does not keep insertion order, so the order of the results is not defined.
			return new ArrayList(alResult.Values);
		}

		/// <summary>
		/// Matching ignores case but does not trim spaces; GetStatuses trims each piece first.
		/// Null, empty or unknown input gives All.
		/// </summary>
		private PatchBiz.Vulnerability.Statuses GetVulStatus(string status)
		{
			if (status != null && status.Length > 0) 
			{
				switch (status.ToUpper()) 
				{
					case "ALL":
						return PatchBiz.Vulnerability.Statuses.All;
					case "ALERT":
						return PatchBiz.Vulnerability.Statuses.Alert;
					case "COMPLIANCE":
						return PatchBiz.Vulnerability.Statuses.Compliance;
					case "DETECTED":
						return PatchBiz.Vulnerability.Statuses.Detected;
					case "DISABLED":
						return PatchBiz.Vulnerability.Statuses.Disabled;
					case "ENABLED":
						return PatchBiz.Vulnerability.Statuses.Enabled;
					case "NOTCOMPLIANCE":
						return PatchBiz.Vulnerability.Statuses.NotCompliance;
					case "UNASSIGNED":
						return PatchBiz.Vulnerability.Statuses.Unassigned;
					case "UNCHANGED":
						return PatchBiz.Vulnerability.Statuses.Unchanged;
					default:
						return PatchBiz.Vulnerability.Statuses.All;
				}
			}

			return PatchBiz.Vulnerability.Statuses.All;
		}

		/// <summary>
		/// A numeric string is cast straight to the enum, so "3" gives the enum value 3 even if no
		/// member has that value.
		/// </summary>
		private PatchBiz.Vulnerability.VulnerabilityType GetVulType(string type)
		{
			PatchBiz.Vulnerability.VulnerabilityType result = PatchBiz.Vulnerability.VulnerabilityType.All;
			if (type != null && type.Length > 0)
			{
				try
				{
					int typeIdx = System.Convert.ToInt32(type);
					this.Log("GetVulType: Getting vuln from int " + typeIdx);
					result = (PatchBiz.Vulnerability.VulnerabilityType)typeIdx;
				}
				catch
				{
					// Reached only when Convert.ToInt32 throws for a non-numeric string; the name
					// is then matched in upper case, and unknown names give All.
					this.Log("GetVulType: Getting vuln from string '" + type.Trim().ToUpper() + "'");
					switch (type.Trim().ToUpper()) 
					{
						case "ALL":
							return PatchBiz.Vulnerability.VulnerabilityType.All;
						case "AV":
							return PatchBiz.Vulnerability.VulnerabilityType.AV;
						case "BLOCKER":
							return PatchBiz.Vulnerability.VulnerabilityType.Blocker;
						case "CONFIGURATION":
							return PatchBiz.Vulnerability.VulnerabilityType.Configuration;
						case "CUSTOM":
							return PatchBiz.Vulnerability.VulnerabilityType.Custom;
						// The plural input DRIVERS maps to the singular Driver member.
						case "DRIVERS":
							return PatchBiz.Vulnerability.VulnerabilityType.Driver;
						case "SOFTWARE":
							return PatchBiz.Vulnerability.VulnerabilityType.Software;
						case "SPYWARE":
							return PatchBiz.Vulnerability.VulnerabilityType.Spyware;
						case "UPDATE":
							return PatchBiz.Vulnerability.VulnerabilityType.Update;
						case "VULNERABILITY":
							return PatchBiz.Vulnerability.VulnerabilityType.Vulnerability;
						default:
							return PatchBiz.Vulnerability.VulnerabilityType.All;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gives names for codes 0 through 6, and PARSEERROR for any other value.
		/// </summary>
		private string GetSeverityStringFromInt(uint severity)
		{
			switch (severity)
			{
				case 0:
					return "ServicePack";
				case 1:
					return "Critical";
				case 2:
					return "High";
				case 3:
					return "Medium";
				case 4:
					return "Low";
				case 5:
					return "Not Applicable";
				case 6:
					return "Unknown";
				default:
					return "PARSEERROR";
			}
		}

		/// <summary>
		/// Numbers are returned as they are, with no range check; names are matched ignoring case.
		/// For example "low" gives 4.
		/// </summary>
		private int GetSeverity(string severity)
		{
			try
			{
					
				int severityIdx = System.Convert.ToInt32(severity);

				return severityIdx;
			}
			catch
			{
				// This uses Contains, not Equals, so any word that includes ALL gives the sentinel
				// value 100.
				if (severity.ToUpper().Contains("ALL"))
					return 100;
				if (severity.ToUpper().Equals("UNKNOWN"))
					return 6;
				if (severity.ToUpper().Equals("NA"))
					return 5;
				if (severity.ToUpper().Equals("LOW"))
					return 4;
				if (severity.ToUpper().Equals("MEDIUM"))
					return 3;
				if (severity.ToUpper().Equals("HIGH"))
					return 2;
				if (severity.ToUpper().Equals("CRITICAL"))
					return 1;
				if (severity.ToUpper().Equals("SERVICEPACK"))
					return 0;
			}
			// An unrecognised name also ends here and is treated the same as ALL.
			return 100;
		}


		private string GetRunSilent(int canRunSilent)
		{
			// Both 1 and 2 give "No"; a value with no case gives "Unknown".
			switch (canRunSilent)
			{
				case 0:
					return "NoPatches";
				case 1:
					return "No";
				case 2:
					return "No";
				case 3:
					return "Unknown";
				case 4:
					return "Yes";
				default:
					return "Unknown";
			}
		}

		private string GetFixable(int val)
		{
			// Values 0 through 3 have names; every other value gives "Unknown".
			switch (val)
			{
				case 0:
					return "NoPatches";
				case 1:
					return "NotFixable";
				case 2:
					return "SomeFixable";
				case 3:
					return "AllFixable";
				default:
					return "Unknown";
			}			
		}
		#endregion

		#region Components

		private void InitializeComponent()
		{
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is disposed only on the explicit Dispose path; the base class disposal
			// runs in both cases.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
	}

}
