/*
 * Stores one mail-server settings row per task and looks it up again. Update replaces a task's
 * row, GetTaskSmtp reads it, and the host methods let a caller find the settings used by an
 * earlier task through its host name. Each method opens and disposes its own database.
 */
using System;
using System.Data;
using System.Collections;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport
{
	public class SmtpConfig
	{
		private DatabaseProvider _provider;
		
		public SmtpConfig( string connectionString )
		{
			_provider = new DatabaseProvider( connectionString );
		}

		public DataRow GetTaskSmtp(int taskId)
		{
			using(CyviViaDatabase db = _provider.Database)
			{
				string command = "SELECT * FROM LD_TASK_SMTP WHERE LD_TASK_IDN = ?";
				return db.ExecuteRowP(command, taskId);
			}
		}

		public void Update(int taskId, string replyEmail, int sendUsing, string host, int port, int authenticationProtocol, string userName, string password, int useSsl)
		{
			using( CyviViaDatabase db = _provider.Database )
			{
				// Deleting before inserting keeps at most one row per task, however often Update
				// is called.
				db.ExecuteNonQueryP("Delete LD_TASK_SMTP Where LD_TASK_IDN = ?", taskId);
				
				db.ExecuteInsertP
					("LD_TASK_SMTP", 
					new string[] {"LD_TASK_IDN", "ReplyEmail", "SendUsing", "Host", "Port", "AuthenticationProtocol", "UserName", "Password", "UseSsl"},
					new object[] {taskId, replyEmail, sendUsing, host, port, authenticationProtocol, userName, password, useSsl});
			}
		}

		public ArrayList GetDistinctHostNames()
		{
			using(CyviViaDatabase db = _provider.Database)
			{
				ArrayList retVal = new ArrayList();
				// A null Host never compares greater than '!', so such rows drop out of the list.
				string command = "select Distinct Host from LD_TASK_SMTP Where host > '!' Order By Host";
				DataTable hosts = db.ExecuteDataTable(command);
				foreach(DataRow row in hosts.Rows)
				{
					retVal.Add(row["Host"]);
				}
				return retVal;
			}
		}

		public int GetMostRecentTaskIDFromHostName(string hostName)
		{
			using(CyviViaDatabase db = _provider.Database)
			{
				// The argument is trimmed and lowercased, and the stored host is lowercased, so "
				// Mail.Local " matches "mail.local". The row with the highest LD_TASK_SMTP_IDN
				// wins, and 0 means no match.
				hostName = hostName.Trim();
				hostName = hostName.ToLower();
				string command = "select * from LD_TASK_SMTP where lower(Host) = ? order by LD_TASK_SMTP_IDN desc";
				DataTable taskId = db.ExecuteDataTableP(command, hostName);
				if(taskId != null && taskId.Rows.Count > 0)
					return Convert.ToInt32(taskId.Rows[0]["LD_TASK_IDN"]);

				return 0;
			}
		}

	}
}
