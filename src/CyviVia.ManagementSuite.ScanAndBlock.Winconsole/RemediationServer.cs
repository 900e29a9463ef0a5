/*
 * An 802.1x remediation server (the server quarantined machines are sent to) and its backup, as the
 * RemediationServer table holds them. RemediationServersIO reads the table's rows in order and
 * saves a list back: each server's row is updated, or added when its name is new.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.ScanAndBlock.Winconsole
{
	[Serializable]
	public class RemediationServer
	{
		public string ServerName { get; set; }

		public string BackupServer { get; set; }
	}

	public static class RemediationServersIO
	{
		public static ArrayList Load()
		{
			ArrayList servers = new ArrayList();
			DataTable table = DB.db.ExecuteDataTable("SELECT ServerName, BackupServer FROM RemediationServer ORDER BY RemediationServer_Idn");
			foreach (DataRow row in table.Rows)
			{
				RemediationServer server = new RemediationServer();
				server.ServerName = RowHelper.GetString(row, "ServerName", "");
				server.BackupServer = RowHelper.GetString(row, "BackupServer", "");
				servers.Add(server);
			}
			return servers;
		}

		public static void Save(ArrayList servers)
		{
			foreach (RemediationServer server in servers)
			{
				if (DB.db.ExecuteNonQueryP("UPDATE RemediationServer SET BackupServer = ? WHERE ServerName = ?", server.BackupServer ?? "", server.ServerName) == 0)
					DB.db.ExecuteNonQueryP("INSERT INTO RemediationServer (ServerName, BackupServer) VALUES (?, ?)", server.ServerName, server.BackupServer ?? "");
			}
		}
	}
}
