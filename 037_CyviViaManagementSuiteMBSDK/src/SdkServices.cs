// The pieces of the core's own libraries that the web service names and no part holds: the SDK's
// device lookup (Sdk), the security objects and rights it checks (Security, Database), the
// provisioning templates and their tasks (Provisioning.Business), and the web host's caller
// (Impersonate: the web host here runs as one account, so the caller's identity is not taken on).
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Security
{
	/// <summary>
	/// Rights-check values of CheckPermission(int, int): a permission definition id and a right id,
	/// the numbers of UserManagement.Common's CannedPermissions and CannedRights.
	/// </summary>
	public static class PERMISSIONS
	{
		public const int SECURITY = 14;		// PatchAndCompliance
		public const int READ = 0;			// View
		public const int WRITE = 1;			// Edit
	}

	namespace Objects
	{
		public enum SecurityObject
		{
			UNMANAGED_PERMISSIONS_AGENT = 14,	// PatchAndCompliance
		}
	}

	namespace Constants
	{
		public enum CheckSecurity
		{
			VIEW = 0,			// View
			TASK = 2,			// Deploy
			TASK_ADMIN = 2,
		}
	}
}

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>Permission definition ids of the tasks the web service lists.</summary>
	public enum RIGHTS
	{
		TaskRight = 18,		// DistributionPackages
		SwdTaskRight = 18,
		CustJobRight = 19,	// ManageScripts
	}

	/// <summary>Right ids within a permission definition.</summary>
	public enum RIGHTS_VALUES
	{
		GENERAL_VIEW_RIGHT = 0,
		GENERAL_EDIT_RIGHT = 1,
	}
}

namespace CyviVia.ManagementSuite.UserManagement.Common
{
	public static class Permissions
	{
		public static class Type
		{
			public const int SCHEDULEDTASKS = 18;	// DistributionPackages
		}

		public static class PermissionChoice
		{
			public const int READ = 0;
			public const int WRITE = 1;
		}
	}
}

namespace CyviVia.ManagementSuite.Sdk
{
	/// <summary>The SDK's database handle: sets the connection the SDK's queries run on.</summary>
	public class Database
	{
		internal static string ConnectionString;

		public void SetConnectionString(string connectionString)
		{
			ConnectionString = connectionString;
		}
	}

	/// <summary>The SDK's inventory query.</summary>
	public class Query
	{
		/// <summary>
		/// The Computer_Idn of the first device the inventory filter (a BNF path, an operator and a
		/// value) matches; 0 when none does.
		/// </summary>
		public int FindComputer(string filter)
		{
			using (CyviViaDatabase database = new DatabaseProvider(Database.ConnectionString).Database)
			{
				object sorts = new string[0], types = new string[0], fields = new string[0];
				string sql = database.IDal.GetSQL(database.ConnectionString, filter, ref sorts, ref types, ref fields, 0);
				DataTable found = database.ExecuteDataTable(sql);
				return found.Rows.Count == 0 ? 0 : Convert.ToInt32(found.Rows[0][0]);
			}
		}
	}

	/// <summary>
	/// Runs the web service's calls as the caller on Windows; the web host here serves every caller
	/// under its own account, so there is nothing to take on or give back.
	/// </summary>
	public class Impersonate : IDisposable
	{
		public Impersonate(System.Security.Principal.WindowsIdentity identity)
		{
		}

		public void Dispose()
		{
		}
	}
}

namespace CyviVia.ManagementSuite.Data
{
	/// <summary>The custom group kinds the web service names (CustomGroup.Type).</summary>
	public static class CustomGroup
	{
		public enum CustomGroupType
		{
			Vulnerability = GroupMemberType.VulnerabilityGroup,
		}
	}
}

namespace MBSDKService.DatabaseInformation
{
	/// <summary>
	/// Client of the core's secure DatabaseInformation web service (its connection string and
	/// whether it is a rollup core).
	/// </summary>
	[System.Web.Services.WebServiceBinding(Name = "DatabaseInformationSoap", Namespace = "http://cyvivia.com/")]
	public class DatabaseInformation : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		[System.Web.Services.Protocols.SoapDocumentMethod("http://cyvivia.com/GetConnectionString")]
		public string GetConnectionString()
		{
			return (string)Invoke("GetConnectionString", new object[0])[0];
		}

		[System.Web.Services.Protocols.SoapDocumentMethod("http://cyvivia.com/IsRollupCore")]
		public bool IsRollupCore()
		{
			return (bool)Invoke("IsRollupCore", new object[0])[0];
		}
	}
}

namespace CyviVia.Provisioning.Business
{
	/// <summary>The provisioning store of one database.</summary>
	public class PConnection
	{
		private static readonly Hashtable instances = new Hashtable();
		public readonly string ConnectionString;

		private PConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public static PConnection getInstance(string connectionString)
		{
			lock (instances)
			{
				PConnection connection = (PConnection)instances[connectionString];
				if (connection == null)
					instances[connectionString] = connection = new PConnection(connectionString);
				return connection;
			}
		}
	}

	/// <summary>The error a provisioning call reports.</summary>
	public class PError
	{
		public int Code;
		public string Message = string.Empty;
	}

	/// <summary>A provisioning template (ProvisioningTemplate row).</summary>
	public class PTemplate
	{
		private readonly PConnection _connection;
		public string Name;
		public int Id;

		public PTemplate(PConnection connection)
		{
			_connection = connection;
		}

		/// <summary>The templates the console user owns and the public ones (owner 1), by name.</summary>
		public static void GetAllTemplates(PConnection connection, int consoleUserIdn, ref ArrayList templates, ref PError error)
		{
			try
			{
				templates = new ArrayList();
				using (CyviViaDatabase database = new DatabaseProvider(connection.ConnectionString).Database)
					foreach (DataRow row in database.ExecuteDataTableP("SELECT ProvisioningTemplate_Idn, Name FROM ProvisioningTemplate WHERE ConsoleUser_Idn IN (?, ?) ORDER BY Name", 1, consoleUserIdn).Rows)
						templates.Add(new PTemplate(connection) { Id = Convert.ToInt32(row[0]), Name = Convert.ToString(row[1]) });
			}
			catch (Exception e)
			{
				error.Code = -1;
				error.Message = e.Message;
			}
		}
	}

	/// <summary>The scheduled task that applies a provisioning template.</summary>
	public class PSchedulerTask
	{
		private readonly CyviViaDatabase _database;

		public PSchedulerTask(CyviViaDatabase database)
		{
			_database = database;
		}

		/// <summary>
		/// Creates an unscheduled task of the Server Provisioning snap-in, its configuration and the
		/// task named after the template, owned by the console user, and links the template to it;
		/// the task id, or -1 for an unknown template.
		/// </summary>
		public int CreateProvisioningTask(int templateId, int consoleUserIdn, int deliveryMethodId)
		{
			DataRow template = _database.ExecuteRowP("SELECT Name FROM ProvisioningTemplate WHERE ProvisioningTemplate_Idn = ?", templateId);
			if (template == null)
				return -1;
			TASK_CFG_DATA config = new TASK_CFG_DATA();
			config.exeid = CyviVia.ManagementSuite.Database.Tasks.Schedule.FindSnapin(_database, "Server Provisioning").exeid;
			config.szCfgName = Convert.ToString(template["Name"]);
			TASK_DATA task = new TASK_DATA();
			task.cfgid = CyviVia.ManagementSuite.Database.Tasks.TaskConfiguration.AddTaskConfiguration(_database, config);
			task.taskName = Convert.ToString(template["Name"]);
			task.consoleuserid = consoleUserIdn;
			task.deliverymethodid = deliveryMethodId;
			int taskId = CyviVia.ManagementSuite.Database.Tasks.Task.Add(_database, task);
			_database.ExecuteNonQueryP("UPDATE ProvisioningTemplate SET LD_Task_Idn = ? WHERE ProvisioningTemplate_Idn = ?", taskId, templateId);
			return taskId;
		}
	}
}
