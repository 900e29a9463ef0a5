/*
 * Reads and writes rows of the CUSTOMGROUP table, which form a tree through ParentCustomGroup_Idn
 * and may each belong to one console user. An object is filled lazily: each property getter runs
 * Load on first use, keyed by the group id given to the constructor. Set, Insert and Update write
 * the fields back, storing a user or parent of zero as NULL. Remove walks the tree to delete a
 * group together with its members and subgroups. Static helpers find groups by name and prune
 * unused published groups.
 */
using System;
using System.Data;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class CustomGroup
	{
		private int _consoleUserIdn;
		/// <summary>
		/// Becomes true only after Load finds the row or Insert runs, and while false every getter
		/// retries Load. Setters leave it unchanged, so with an existing row the first getter
		/// replaces values set earlier with the stored ones.
		/// </summary>
		private bool loaded = false;

		private int _groupUserId = 0;

		private int _groupType = 0;
		private int _groupId = 0;
		private int _parentId = 0;
		private string _groupName = "";
		
		#region constructors
		public CustomGroup(string connectionString)
		{
		}
		
		public CustomGroup(string connectionString, int consoleUserIdn, int groupId)
		{
			_consoleUserIdn = consoleUserIdn;			
			_groupId = groupId;

		}
		#endregion
		#region properties
		public string Name
		{
			get { 
				if (!loaded)
				{
					Load();
				} 
				return _groupName; 
			}
			set { _groupName = value; }
		}

		public int Type
		{
			get 
			{ 
				if (!loaded)
				{
					Load();
				} 
				return _groupType; 
			}
			set { _groupType = value; }
		}

		public int UserId
		{
			get 
			{
				if (!loaded)
				{
					Load();
				}
				return _groupUserId; 
			}
			set { _groupUserId = value; }
		}

		public int ParentId
		{
			get 
			{ 
				if (!loaded)
				{
					Load();
				}
				return _parentId;
			}
			set { _parentId = value; }
		}

		public int GroupId
		{
			get 
			{
				if (!loaded)
				{
					Load();
				}
				return _groupId; 
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// Returns false and changes no field when no row has this id, for example id 0 of a group
		/// not yet stored, so values set on a new object survive. A NULL user or parent leaves that
		/// field at its previous value, zero by default.
		/// </summary>
		public bool Load()
		{
			CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;

			DataRow row = db.ExecuteRowP("SELECT NAME, TYPE, CONSOLEUSER_IDN, ParentCustomGroup_Idn FROM CUSTOMGROUP WHERE CustomGroup_Idn = ?", _groupId);

			if (null == row)
			{
				return false;
			}

			if (DBNull.Value != row["CONSOLEUSER_IDN"])
			{
				_groupUserId = Convert.ToInt32(row["CONSOLEUSER_IDN"]);
			}

			_groupName = Convert.ToString(row["NAME"]).Trim();
			_groupType = Convert.ToInt32(row["TYPE"]);

			if(DBNull.Value != row["ParentCustomGroup_Idn"])
			{
				_parentId = Convert.ToInt32(row["ParentCustomGroup_Idn"]);
			}

			loaded = true;
			return true;
		}

		/// <summary>
		/// Upserts by name. A group with the same name, parent and user is updated in place and its
		/// id is adopted; otherwise a new row is inserted and Insert's result is returned.
		/// </summary>
		public int Set()
		{
			int location = FindGroup(this.Name, this.ParentId, this.UserId);
			if (location > 0)
			{
				_groupId = location;
				Update();
				return location;
			}
			else
			{
				return Insert();
			}
		}

		/// <summary>
		/// _groupId is not changed here, so callers take the outcome from the return value.
		/// </summary>
		public int Insert()
		{
			int retVal = 0;

			object userIdn = null;
			if (_groupUserId != 0)
			{
				userIdn = _groupUserId;
			}
			
			object parentId = null;
			if (_parentId != 0)
			{
				parentId = _parentId;
			}
			
			retVal = CyviVia.ManagementSuite.Data.DB.db.ExecuteInsertP(
				"CUSTOMGROUP", 
				new string[] { 
					"NAME", 
					"TYPE",
					"CONSOLEUSER_IDN",
					"ParentCustomGroup_Idn"
				},
				new object[] { 
					_groupName, 
					_groupType,
					userIdn,
					parentId
				}
				);
			
			loaded = true;
			return retVal;
		}

		public void Update()
		{
			object parentId = null;
			// Only a positive parent is kept; zero or a negative value stores NULL, which makes
			// the group top level.
			if (_parentId > 0)
			{
				parentId = _parentId;
			}
			
			object userIdn = null;
			if (_groupUserId != 0)
			{
				userIdn = _groupUserId;
			}
			
			// TYPE is not in the column list, so a group's type stays as inserted.
			CyviVia.ManagementSuite.Data.DB.db.ExecuteUpdateP(
				"CUSTOMGROUP", 
				new string[] { "NAME", "CONSOLEUSER_IDN", "ParentCustomGroup_Idn" },
				new object[] { _groupName, userIdn, parentId}, 
				_groupId, 
				"CustomGroup_Idn");
		}

		public void Remove(string memberTable)
		{
			Remove(_groupId, memberTable);
		}

		/// <summary>
		/// Removes the specified group, its members and all of its subgroups.
		/// </summary>
		/// <param name="groupId">The group that should be removed</param>
		/// <param name="memberTable">The table that contains the group's members</param>
		protected void Remove(int groupId, string memberTable)
		{
			// This function may be called for each subgroup as well
			string sql = "select * from CustomGroup where ParentCustomGroup_Idn = ?";
			// Subgroups are removed depth first, before the parent's own rows. For A with child B
			// with child C, C's members and row go first, then B's, then A's.
			DataTable table = CyviVia.ManagementSuite.Data.DB.db.ExecuteDataTableP(sql, groupId);

			// Remove each subgroup
			foreach(DataRow dr in table.Rows)
			{
				Remove(Convert.ToInt32(dr["CustomGroup_Idn"]), memberTable);
			}

			// Remove the group's members
			if (!IsPlainIdentifier(memberTable))
			{
				throw new ArgumentException("memberTable");
			}
			// A table name cannot be bound as a parameter, so it is formatted into the text after
			// the check above. The first call to reach that check is a leaf, so an invalid name
			// throws before any row is deleted.
			sql = string.Format("delete from {0} where CustomGroup_Idn = ?", memberTable);
			CyviVia.ManagementSuite.Data.DB.db.ExecuteNonQueryP(sql, groupId);

			// Remove this group
			CyviVia.ManagementSuite.Data.DB.db.ExecuteDelete("CustomGroup", groupId);
		}

		/// <summary>
		/// Accepts a non-empty name made only of letters, digits and underscores;
		/// char.IsLetterOrDigit also admits non-ASCII letters. "CustomGroupPackage" passes, while
		/// "dbo.Table" fails on the dot.
		/// </summary>
		private static bool IsPlainIdentifier(string name)
		{
			if (name == null || name.Length == 0)
			{
				return false;
			}
			foreach (char ch in name)
			{
				if (!char.IsLetterOrDigit(ch) && ch != '_')
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Deletes only this group's own row, and only when the inner query, which joins groups to
		/// ld_task rows on user_customgroup_idn or common_customgroup_idn, does not return its id.
		/// Unlike Remove, it leaves members and subgroups untouched.
		/// </summary>
		public void Delete()
		{
			string sql = 
				"delete " +
				"from customgroup " +
				"where customgroup_idn = ? " +
				"and customgroup_idn in " +
				"( " +
					"select customgroup_idn " +
					"from customgroup " +
					"where customgroup_idn = ? " +
					"and customgroup_idn not in " +
					"( " +
						"select a.customgroup_idn " +
						"from customgroup a, ld_task " +
						"where (customgroup_idn = user_customgroup_idn " +
						"or customgroup_idn = common_customgroup_idn) " +
					") " +
				")";
			CyviVia.ManagementSuite.Data.DB.db.ExecuteNonQueryP(sql, _groupId, _groupId);
		}

		/// <summary>
		///	Returns SQL string to return all child CustomGroup entities.
		/// </summary>
		private string GetSQL(out object [] parameters)
		{
			string sqlValues;

			ArrayList parms = new ArrayList();
			// The group type picks the ECustomGroup object whose SelectPrefix and
			// And_EnumerateFilter frame the query around the alias e.
			ECustomGroup groups = ECustomGroup.New((GroupMemberType)_groupType);
			sqlValues = groups.SelectPrefix;

			// Reads fields directly without calling Load and filters on _parentId, so the result
			// is the groups under this object's parent. A parent of zero or less matches rows
			// whose parent is NULL or 0.
			if (0 >= _parentId)
			{
				sqlValues += " WHERE (e.ParentCustomGroup_Idn IS NULL OR e.ParentCustomGroup_Idn = ?)";
				parms.Add(0);
			}
			else
			{
				sqlValues += "WHERE e.ParentCustomGroup_Idn = ?";
				parms.Add(_parentId.ToString());
			}

			if (0 != _groupUserId)
			{
				sqlValues += " AND e.CONSOLEUSER_IDN = ?";
				parms.Add(_groupUserId.ToString());
			}

			sqlValues += groups.And_EnumerateFilter;
			sqlValues += " ORDER BY e.NAME";

			parameters = (object[])parms.ToArray(typeof(object));

			return sqlValues;
		}

		/// <summary>
		///	Returns ArrayList holding CustomGroup ids of all subgroups
		/// </summary>
		public ArrayList ChildGroups()
		{
			ArrayList retVal = new ArrayList();
			object [] parameters = null;
			string sqlQuery = this.GetSQL(out parameters);
			CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;

			DataTable dt = db.ExecuteDataTableP(sqlQuery, parameters);

			if ((null != dt) && (null != dt.Rows))
			{
				foreach (DataRow dr in dt.Rows)
				{
					// Shares GetSQL with ChildGroupsData; this variant keeps only each row's id as
					// an int.
					retVal.Add(Convert.ToInt32(dr["CustomGroup_Idn"]));
				}
			}

			return retVal;
		}
		
		/// <summary>
		///	Returns ArrayList of DataRow object set sub groups
		/// </summary>
		public ArrayList ChildGroupsData()
		{
			ArrayList retVal = new ArrayList();

			object [] parameters = null;
			string sqlQuery = this.GetSQL(out parameters);		

			CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;
			DataTable dt = db.ExecuteDataTableP(sqlQuery, parameters);

			if ((null != dt) && (null != dt.Rows))
			{
				foreach (DataRow dr in dt.Rows)
				{
					retVal.Add(dr);
				}
			}

			return retVal;
		}

		/// <summary>
		///	Look for a group by name
		/// </summary>
		/// <param name="groupName">The name of the group we are looking for</param>
		/// <returns>Idn of the group if we find it, 0 if we don't</returns>
		public static int GetGroupIdnFromName(string connectionString, string groupName, int parentIdn)
		{
			int retVal = 0;

			string sql = "SELECT CUSTOMGROUP_IDN FROM CUSTOMGROUP WHERE NAME = ?";

				sql +=  " AND (PARENTCUSTOMGROUP_IDN = ?";

				// With parent 0, NULL parents also match, so top-level groups are found either
				// way. The parent is bound in both cases because its placeholder is always
				// present.
				if (parentIdn == 0)
				{
					sql += " OR PARENTCUSTOMGROUP_IDN IS NULL";
				}

				sql += ")";

			retVal = CyviVia.ManagementSuite.Data.DB.db.ExecuteScalarP(sql, 0, groupName, parentIdn);

			return retVal;
		}

		public static void DeleteUnusedPublishedGroups(string connectionString)
		{
			int count;
			// Repeats until no candidate remains, because deleting a leaf can leave its parent as
			// a new leaf. For an unpackaged published chain A, B, C with A top level: pass one
			// deletes C and the check finds B; pass two deletes B and the check finds nothing,
			// since A's parent is NULL.
			do
			{
				count = 0;
				object [] o = new object[] { 1 };
				string sqlSelect = 
					"select customgroup_idn from customgroup CG1 " +
					"where CG1.publish = ? " +
					"and CG1.parentcustomgroup_Idn is not null " +
					"and CG1.customgroup_idn not in " +
						"(select customgroup_idn from customgrouppackage) " +
					"and CG1.customgroup_idn not in " +
						"(select ParentCustomGroup_Idn from customgroup CG2 where CG2.ParentCustomGroup_Idn = CG1.customgroup_idn)";
				string sql = "delete from customgroup where customgroup_idn in (" + sqlSelect + ")";
				CyviVia.ManagementSuite.Data.DB.db.ExecuteNonQueryP(sql, o);

				// see if we performed any removals
				count = 0;
				DataTable dt = CyviVia.ManagementSuite.Data.DB.db.ExecuteDataTableP(sqlSelect, o);
				if (null != dt && null != dt.Rows)
				{
					count = dt.Rows.Count;
				}
			} while (count > 0);
		}

		public int FindGroup(string name, int parentId)
		{
			string sql = SqlLibrary.Get(DB.db, Sql.FindGroupByName);
			int retVal;
			retVal = CyviVia.ManagementSuite.Data.DB.db.ExecuteScalarP(sql, 0, name, parentId, parentId);
			return retVal;
		}

		public int FindGroup(string name, int parentId, int consoleUser_Idn)
		{
			string sql = SqlLibrary.Get(DB.db, Sql.FindGroupByNameAndUser);
			int retVal = 0;
			// The arguments follow the placeholder order of the library SQL, which takes parentId
			// twice.
			retVal = CyviVia.ManagementSuite.Data.DB.db.ExecuteScalarP(sql, 0, name, consoleUser_Idn, parentId, parentId);
			return retVal;
		}
		#endregion

	}
}
