/*
 * A console user: one ConsoleUser row. A user belongs to teams (ConsoleUserGroup pairs a user
 * with a team, itself a console user); records owned by the user or one of the user's teams are
 * "mine", and records owned by no one or by user 1 are public. CurrentUser is the user this
 * process runs as (DOMAIN\name), or an unsaved user of that name when none is stored.
 */
using System;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.Data
{
	public class DBConsoleUser : DBSaveable
	{
		[EColumn] public int ConsoleUser_Idn;
		[EColumn] public string UserName;
		[EColumn] public string DisplayName;
		[EColumn] public string Email;
		[EColumn] public int Rights;
		[EColumn] public int ADRights;
		[EColumn] public string Groups;
		[EColumn] public int? UserType;
		[EColumn] public DateTime? LastLogin;
		[EColumn] public bool UseTimeFilter;
		[EColumn] public DateTime? StartHour;
		[EColumn] public DateTime? StopHour;
		[EColumn] public bool OnMonday;
		[EColumn] public bool OnTuesday;
		[EColumn] public bool OnWednesday;
		[EColumn] public bool OnThursday;
		[EColumn] public bool OnFriday;
		[EColumn] public bool OnSaturday;
		[EColumn] public bool OnSunday;
		[EColumn] public bool Zoned;

		public int ID
		{
			get { return ConsoleUser_Idn; }
			set { ConsoleUser_Idn = value; }
		}

		public string IDColumnName
		{
			get { return "ConsoleUser_Idn"; }
		}

		public string TableName
		{
			get { return "ConsoleUser"; }
		}

		public void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
		{
		}

		public static DBConsoleUser Load(int consoleUserIdn)
		{
			return DB.LoadWithID<DBConsoleUser>(DBLoadSaveLevel.All, consoleUserIdn);
		}

		public static DBConsoleUser CurrentUser
		{
			get
			{
				string name = Exportable.CurrentUserName;
				DBConsoleUser user = DB.LoadWithColumnValue<DBConsoleUser>(DBLoadSaveLevel.All, "UserName", name);
				if (user == null)
				{
					user = new DBConsoleUser();
					user.UserName = name;
				}
				return user;
			}
		}

		/// <summary>
		/// The stored user of that name, added when there is none.
		/// </summary>
		public static DBConsoleUser GetOrCreate(string userName)
		{
			DBConsoleUser user = DB.LoadWithColumnValue<DBConsoleUser>(DBLoadSaveLevel.All, "UserName", userName);
			if (user != null)
				return user;
			DB.db.ExecuteNonQueryP("INSERT INTO ConsoleUser (UserName) VALUES (?)", userName);
			return DB.LoadWithColumnValue<DBConsoleUser>(DBLoadSaveLevel.All, "UserName", userName);
		}

		/// <summary>
		/// The teams the user belongs to.
		/// </summary>
		public static List<DBConsoleUser> LoadTeams(int consoleUserIdn)
		{
			return DB.Load<DBConsoleUser>("SELECT g.* FROM ConsoleUserGroup cug, ConsoleUser g WHERE g.ConsoleUser_Idn = cug.Group_Idn AND cug.User_Idn = ? ORDER BY g.UserName",
				DBLoadSaveLevel.All, consoleUserIdn);
		}

		/// <summary>
		/// True when the owner is the current user or one of the current user's teams.
		/// </summary>
		public static bool IsMine(int? ownerID)
		{
			if (!ownerID.HasValue)
				return false;
			return MineIDs().Contains(ownerID.Value);
		}

		/// <summary>
		/// The records that are public or the current user's (a task marked public counts as
		/// public).
		/// </summary>
		public static List<Exportable> GetMineAndPublic(List<Exportable> records)
		{
			List<int> mine = MineIDs();
			return records.FindAll(delegate(Exportable record)
			{
				ETask task = record as ETask;
				return record.OwnerIDAsInt <= 1 || mine.Contains(record.OwnerIDAsInt) || (task != null && task.isPublic != 0);
			});
		}

		private static List<int> MineIDs()
		{
			List<int> ids = new List<int>();
			DBConsoleUser user = CurrentUser;
			if (user.ID <= 0)
				return ids;
			ids.Add(user.ID);
			foreach (DBConsoleUser team in LoadTeams(user.ID))
				ids.Add(team.ID);
			return ids;
		}
	}
}
