/*
 * Runs during upgrade to give ownerless tasks and task groups an owner. GetAdminUser picks an
 * administrator id, preferring one with full scope, and returns 0 when none exists.
 * UpdateUnownedTasksWithUser takes an id but does not call GetAdminUser or check for 0, so the
 * caller links the two.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class UpgradeTasks
	{
		private DatabaseProvider _provider;

		public UpgradeTasks(string connectionString)
		{
			_provider = new DatabaseProvider(connectionString);
		}
		
		public void UpdateUnownedTasksWithUser(int consoleUserIdn)
		{
			// Tasks owned by console user 1 or 2 move to the given user and become public. Tasks
			// with any other owner are untouched.
			string sql = "UPDATE LD_TASK SET CONSOLEUSER_IDN = ?, ISPUBLIC = 1 WHERE CONSOLEUSER_IDN IN (1,2)";

			using (CyviViaDatabase database = _provider.Database)
			{
				database.ExecuteNonQueryP(sql, new object[] { consoleUserIdn });
			}
		}

		/// <summary>
		/// Falls back to any administrator when none has full scope, and returns 0 when neither
		/// query finds a row.
		/// </summary>
		public int GetAdminUser()
		{
			// try and get an admin with full scope
			int idn = GetFirstAdminWithFullScope();

			// get an admin even without any scope at all
			if(idn <= 0)
			{
				idn = GetFirstAdmin();
			}

			return idn;
		}

		protected int GetFirstAdminWithFullScope()
		{
			// Matches users whose RIGHTS equal int.MaxValue and who hold a scope of type 1,
			// excluding ids 1 and 2. ORDER BY puts the lowest id first.
			string sql = "SELECT C.CONSOLEUSER_IDN FROM CONSOLEUSER C, CONSOLEUSERSCOPE CS, SCOPE S WHERE C.RIGHTS = ? AND C.CONSOLEUSER_IDN <> ? AND C.CONSOLEUSER_IDN <> ? AND C.CONSOLEUSER_IDN = CS.CONSOLEUSER_IDN AND CS.SCOPE_IDN = S.SCOPE_IDN AND S.SCOPETYPE = ? ORDER BY C.CONSOLEUSER_IDN ";
			object[] paramValues = { int.MaxValue, 1, 2, 1};

			using (CyviViaDatabase database = _provider.Database)
			{
				DataRow row = database.ExecuteRowP(sql, paramValues);

				if(row == null)
				{
					return 0;
				}

				return Convert.ToInt32(row["CONSOLEUSER_IDN"]);
			}
		}

		protected int GetFirstAdmin()
		{
			string sql = "SELECT CONSOLEUSER_IDN FROM CONSOLEUSER C WHERE C.RIGHTS = ? AND C.CONSOLEUSER_IDN <> ? AND C.CONSOLEUSER_IDN <> ? ORDER BY CONSOLEUSER_IDN ";
			object[] paramValues = {  int.MaxValue, 1, 2 };

			using (CyviViaDatabase database = _provider.Database)
			{
				DataRow row = database.ExecuteRowP(sql, paramValues);

				if(row == null)
				{
					return 0;
				}

				return Convert.ToInt32(row["CONSOLEUSER_IDN"]);
			}
		}

		public void UpgradeTaskGroups()
		{
			CyviViaDatabase database = CyviVia.ManagementSuite.Data.DB.db;
			// Reassigns groups of TYPE 12 to console user 1, using the shared DB.db database
			// instead of _provider.
			string sql = "UPDATE CUSTOMGROUP SET TYPE = ?, CONSOLEUSER_IDN = 1 WHERE TYPE = 12";
			database.ExecuteNonQueryP(sql, -1, 11);
		
		}
	}
}
