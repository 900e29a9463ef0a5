/*
 * Reads and rewrites the console users linked to a task. Every method opens and disposes a
 * database from the provider built in the constructor. GetTargetedUsers joins a task's links to
 * user names and emails, GetUsersWithEmail lists candidates, and Update replaces a task's links as
 * a whole.
 */
using System;
using System.Data;
using System.Collections;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data.PublishReport
{
	public class TargetUser
	{
		private DatabaseProvider _provider;

		public TargetUser( string connectionString )
		{
			_provider = new DatabaseProvider( connectionString );
		}
		/// <summary>
		/// Get the target users for a task
		/// </summary>
		/// <param name="taskId">ld_task_idn</param>
		/// <returns>A datatable of ConsoleUser_Idns, UserNames and Emails</returns>
		public DataTable GetTargetedUsers(int taskId)
		{
			using(CyviViaDatabase db = _provider.Database)
			{
				string command = @"SELECT U.ConsoleUser_Idn, UserName, Email FROM ConsoleUser U, LD_TASK_USER T WHERE T.ConsoleUser_Idn = U.ConsoleUser_Idn AND T.LD_TASK_IDN = ?";
				return db.ExecuteDataTableP(command, taskId);
			}
		}

		/// <summary>
		/// Gets a list of users with an email
		/// </summary>
		/// <returns>A DataTable of users with emails</returns>
		public DataTable GetUsersWithEmail()
		{
			using(CyviViaDatabase db = _provider.Database)
			{
				string command = "SELECT * FROM ConsoleUser WHERE Email > ? OR ConsoleUser_Idn = ? ORDER BY ConsoleUser_Idn";
				// Keeps users whose Email sorts after "!", plus the user with ConsoleUser_Idn 1
				// whatever its email.
				return db.ExecuteDataTableP(command, "!", 1);
			}
		}
		
		/// <summary>
		/// Update the information in the ld_task_user table for the Status Email Wizard
		/// </summary>
		/// <param name="users">Users to add to the list</param>
		/// <param name="taskId">Ld_Task_Idn</param>
		public void Update( ArrayList users, int taskId )
		{
			using(CyviViaDatabase db = _provider.Database)
			{				
				//Delete them out first
				db.ExecuteNonQueryP("Delete LD_TASK_USER Where LD_TASK_IDN = ?", taskId);
				
				//Get the datatable
				DataTable dt = db.ExecuteDataTableP("Select * from LD_TASK_USER where LD_TASK_IDN = ?" , taskId);
				
				dt.BeginLoadData();
				// Each element must be a DataRow with a ConsoleUser_Idn column. Values are added
				// by position, so the table's first two columns must be the task id and the user
				// id.
				foreach(DataRow row in users)
				{
					dt.DefaultView.Sort = "ConsoleUser_Idn";					
					dt.Rows.Add(new object[] {taskId, Convert.ToInt32(row["ConsoleUser_Idn"]) });
				}
				dt.EndLoadData();

				//Command and insert
				System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand();
				command.CommandText = "Insert into LD_TASK_USER (LD_Task_Idn, CONSOLEUSER_IDN) values (?, ?)";			
				// The source column names tie each ? to a DataTable column, so InsertDataTable can
				// insert every added row.
				command.Parameters.Add( "@Ld_Task_Idn", System.Data.OleDb.OleDbType.Integer, 4, "Ld_Task_Idn" );
				command.Parameters.Add( "@CONSOLEUSER_IDN", System.Data.OleDb.OleDbType.Integer, 4, "CONSOLEUSER_IDN" );
				db.InsertDataTable(dt, command);
			}
		}
	}
}
