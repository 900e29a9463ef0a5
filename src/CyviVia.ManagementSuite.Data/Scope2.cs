/*
 * A device scope (Scope row): the scopes a console user may see (ConsoleUserScope) and the scopes
 * a device belongs to (ScopeComputer). A user with no ConsoleUserScope rows is not scoped and sees
 * every device.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace CyviVia.ManagementSuite.Data
{
	public class Scope2
	{
		public int ID;
		public string Name;

		public static bool IsCurrentUserScoped()
		{
			DBConsoleUser user = DBConsoleUser.CurrentUser;
			return user.ID > 0 && DB.db.ExecuteScalarP("SELECT COUNT(*) FROM ConsoleUserScope WHERE ConsoleUser_Idn = ?", user.ID) > 0;
		}

		public static List<Scope2> GetUserAllowedScopes()
		{
			List<Scope2> scopes = new List<Scope2>();
			DataTable table = DB.db.ExecuteDataTableP("SELECT s.Scope_Idn, s.Name FROM Scope s, ConsoleUserScope cs WHERE cs.Scope_Idn = s.Scope_Idn AND cs.ConsoleUser_Idn = ? ORDER BY s.Scope_Idn", DBConsoleUser.CurrentUser.ID);
			foreach (DataRow row in table.Rows)
				scopes.Add(new Scope2 { ID = Convert.ToInt32(row[0]), Name = Convert.ToString(row[1]) });
			return scopes;
		}

		public static List<int> GetMachineScopes(int computerIdn)
		{
			List<int> ids = new List<int>();
			DataTable table = DB.db.ExecuteDataTableP("SELECT Scope_Idn FROM ScopeComputer WHERE Computer_Idn = ?", computerIdn);
			foreach (DataRow row in table.Rows)
				ids.Add(Convert.ToInt32(row[0]));
			return ids;
		}
	}
}
