/*
 * Collects the remote operations a computer should run for one policy web request.
 * GetRemoteOperations clears _remoteOperations, takes a database slot from DatabaseAccessor,
 * resolves the computer id, then runs the machine lookup and the LDAP lookup in that order. Both
 * lookups start task searches in the base class with the latest client version. Within this class
 * only GetApmPoliciesForTask adds to _remoteOperations, turning each accepted row into a
 * RemoteOperationInformation. The result array keeps the order in which rows were accepted.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>
	///	Request remote operation information for computers.
	/// </summary>
	public class ApmPolicyRequest : ApmClientRequest
	{
		public ApmPolicyRequest(System.Web.TraceContext trace)
		{
			// The trace is kept so GetMachinePolicies can write to the request trace.
			_trace = trace;
		}
	
		protected System.Web.TraceContext Trace { get { return _trace; } }

		public override bool GetApmPoliciesForTask(CyviViaDatabase database, DataTable table, int computerId, ClientVersion version, IPolicyClassification classification, 
								ref HybridDictionary policies, ref string clientDir)
		{
			// An absent or empty table adds nothing and still reports success.
			if (null == table || null == table.Rows || 0 == table.Rows.Count)
			{
				//this is not really a failure
				return true;
			}

			foreach (DataRow dbInfo in table.Rows)
			{
				// Rows that FilterDataAndGetAPMProperties rejects are skipped before any
				// PolicyData is built.
				if ( false == FilterDataAndGetAPMProperties(database, dbInfo, computerId) )
				{
					continue;
				}

				PolicyData policyInfo = PolicyData.GetInstance(dbInfo);

				//all remote operations have a filename
				if ( null == policyInfo.RemoteObjectName || String.Empty == policyInfo.RemoteObjectName ||
					 null == policyInfo.RemoteObjectHash || String.Empty == policyInfo.RemoteObjectHash )
				{
					continue;
				}

				RemoteOperationInformation operation;
				operation.filename = policyInfo.RemoteObjectName;
				operation.fileHash = policyInfo.RemoteObjectHash;
				// The target text comes from whichever classification the caller passed, such as
				// an inventory id or an LDAP user name.
				operation.target = classification.GetTarget(policyInfo);

				// A database null task name becomes an empty string, so taskName is never null.
				if (System.DBNull.Value != dbInfo["TASK_NAME"])
				{
					operation.taskName = Convert.ToString(dbInfo["TASK_NAME"]);
				}
				else
				{
					operation.taskName = "";
				}

				// _remoteOperations is created only in GetRemoteOperations, so rows can be
				// collected only during that call.
				_remoteOperations.Add(operation);
			}

			return true;
		}

		protected int FindComputer(CyviViaDatabase database, string inventoryId)
		{
			int computerId = 0;
			TaskApi taskApi = new TaskApi();
			// The id returned is whatever GetComputerObjid writes to its out parameter.
			taskApi.GetComputerObjid(database, inventoryId, out computerId);
			return computerId;
		}

		protected void GetMachinePolicies(CyviViaDatabase database, int computerId, string inventoryId)
		{
			Trace.Write("Finding policies for computer (" + computerId + ", " + inventoryId + ")");

			string serverDir = null;
			HybridDictionary policies = new HybridDictionary();
			// The policy dictionary and directory are fresh locals, so anything found here comes
			// back only through _remoteOperations.
			FindApmTasksForComputer(database, inventoryId, computerId, SWDVersion.ClientVersionFromVersion(SWDVersion.LatestVersion),
									ref policies, ref serverDir);
		}

		protected void AddLdapObjectArrayToArray(string[] ldapArray, ref ArrayList ldapObjects)
		{
			if (null == ldapArray || 0 == ldapArray.Length)
			{
				return;
			}

			foreach (string ldap in ldapArray)
			{
				AddLdapObjectToArray(ldap, ref ldapObjects);
			}
		}
		
		protected void AddLdapObjectToArray(string ldapItem, ref ArrayList ldapObjects)
		{
			if (null == ldapItem || 0 == ldapItem.Length)
			{
				return;
			}
			ldapObjects.Add(ldapItem);
		}

		/// <summary>
		/// Prepare Ldap objects for processing.
		/// </summary>
		/// <param name="ldapUser">User LDAP object.</param>
		/// <param name="ldapUserGroups">Groups LDAP objects.</param>
		/// <param name="ldapMachine">Machine LDAP object.</param>
		/// <param name="ldapMachineGroups">Groups LDAP objects.</param>
		protected string[] CombineLdapObjects(string ldapUser, string[] ldapUserGroups,
									string ldapMachine, string[] ldapMachineGroups)
		{
			// The order is user, machine, user groups, then machine groups, and null or empty
			// strings are skipped. For example, user "u", no user groups, machine "m" and machine
			// groups ["", "g"] give ["u", "m", "g"].
			ArrayList ldapArray = new ArrayList();
			AddLdapObjectToArray(ldapUser, ref ldapArray);
			AddLdapObjectToArray(ldapMachine, ref ldapArray);
			AddLdapObjectArrayToArray(ldapUserGroups, ref ldapArray);
			AddLdapObjectArrayToArray(ldapMachineGroups, ref ldapArray);
			return (string[])ldapArray.ToArray(typeof(string));
		}

		protected void GetLdapPolicies(CyviViaDatabase database, int computerId, string ldapUser, string[] ldapUserGroups,
									string ldapMachine, string[] ldapMachineGroups)
		{
			string serverDir = null;
			HybridDictionary policies = new HybridDictionary();
			string[] ldapObjects = CombineLdapObjects(ldapUser, ldapUserGroups,ldapMachine, ldapMachineGroups);
			// The LDAP task search runs only when Initialize reports at least one resolved object.
			if ( LDAPObjects.Initialize(database, ldapObjects, computerId) )
			{
				FindApmTasksForLdapObjects(database, computerId, SWDVersion.ClientVersionFromVersion(SWDVersion.LatestVersion),
									ref policies, ref serverDir);
			}
		}

		public RemoteOperationInformation[] GetRemoteOperations(string inventoryId, string ldapUser, string[] ldapUserGroups,
																string ldapMachine, string[] ldapMachineGroups, PerformanceLogging logging)
		{
			_remoteOperations = new ArrayList();

			using ( DatabaseAccessor accessor = DatabaseAccessor.GetInstance() )
			{
				// Access blocks while five other callers hold slots. Release sits in finally
				// because the accessor's Dispose frees nothing.
				accessor.Access();
				try
				{
					int computerId = FindComputer(DB.db, inventoryId);

					// Machine policies are gathered before LDAP policies, so machine entries come
					// first in the returned array.
					GetMachinePolicies(DB.db, computerId, inventoryId);
					GetLdapPolicies(DB.db, computerId, ldapUser, ldapUserGroups, ldapMachine, ldapMachineGroups);
				}
				finally
				{
					accessor.Release();
				}
			}

			return (RemoteOperationInformation[])_remoteOperations.ToArray(typeof(RemoteOperationInformation));
		}

		private System.Web.TraceContext _trace;
		private ArrayList _remoteOperations;
	}
}
