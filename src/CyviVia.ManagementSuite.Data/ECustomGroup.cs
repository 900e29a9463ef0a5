/*
 * Custom groups: named folders of one kind of record (packages, tasks, vulnerabilities, delivery
 * methods...), kept in the CustomGroup table as a tree under each owner's root group. Type holds
 * the kind (a GroupMemberType) and New picks the class for each kind. The members of a stored
 * group are the records linked to it in its membership table (CustomGroup_Idn, Member_Idn); a
 * task group holds the tasks whose USER_CUSTOMGROUP_IDN names it. The task roots and the
 * "dummy" groups are made on the fly and never stored: a dummy group's members are all the
 * records of its kind that its filter selects (delivery methods use the kind behavior type +
 * 1000). A group name is unique among its siblings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.Data
{
	public class ECustomGroup : Exportable
	{
		/// <summary>
		/// Kinds from this value up are the delivery-method groups of behavior type kind - 1000.
		/// </summary>
		public const int BehaviorGroupOffset = 1000;

		private GroupMemberType _type;
		private List<Exportable> _members;

		[EColumn("ParentCustomGroup_Idn")] public int parentID;

		/// <summary>
		/// The parent's Guid, carried through export so that an import finds its parent again.
		/// </summary>
		public string parentGuid;

		public ECustomGroup()
		{
		}

		protected ECustomGroup(GroupMemberType type)
		{
			_type = type;
		}

		[EColumn("Type")]
		public int TypeValue
		{
			get { return (int)GroupType; }
			set { _type = (GroupMemberType)value; }
		}

		[XmlIgnore]
		public virtual GroupMemberType GroupType
		{
			get { return _type; }
		}

		public override string TableName
		{
			get { return "CustomGroup"; }
		}

		public override string EnumerateFilter
		{
			get { return _type == GroupMemberType.Unknown ? "" : "e.Type = " + TypeValue; }
		}

		protected override string OrderBy
		{
			get { return "ORDER BY e.Name"; }
		}

		#region Members

		/// <summary>
		/// The class of the records the group holds (null when the kind has none here).
		/// </summary>
		protected virtual Type MemberType
		{
			get { return null; }
		}

		[XmlIgnore]
		public virtual Exportable MemberSampleInstance
		{
			get { return MemberType == null ? null : New(MemberType); }
		}

		[XmlIgnore]
		public virtual string MemberDBTableName
		{
			get { return MemberSampleInstance == null ? null : MemberSampleInstance.TableName; }
		}

		[XmlIgnore]
		public virtual string MemberDBIDColumnName
		{
			get { return MemberSampleInstance == null ? null : MemberSampleInstance.IDColumn; }
		}

		/// <summary>
		/// The table linking the group to its members (null for kinds without one).
		/// </summary>
		protected virtual string MembershipTableName
		{
			get { return null; }
		}

		/// <summary>
		/// Read from the database on first use; set to null to read them again.
		/// </summary>
		[XmlIgnore]
		public List<Exportable> Members
		{
			get
			{
				if (_members == null)
					_members = LoadMembers();
				return _members;
			}
			set { _members = value; }
		}

		protected virtual List<Exportable> LoadMembers()
		{
			Exportable sample = MemberSampleInstance;
			if (sample == null || MembershipTableName == null || ID <= 0)
				return new List<Exportable>();
			return LoadFromDBWithSQL(sample.GetType(), DBLoadSaveLevel.Summary, String.Format("{0}WHERE e.{1} IN (SELECT Member_Idn FROM {2} WHERE CustomGroup_Idn = ?){3}",
				sample.SelectPrefix, MemberDBIDColumnName, MembershipTableName, sample.And_EnumerateFilter), ID);
		}

		/// <summary>
		/// Links a saved record to the group, once.
		/// </summary>
		public void AddMember(Exportable member)
		{
			if (MembershipTableName == null || ID <= 0 || member.ID <= 0)
				return;
			string table = MembershipTableName;
			if (DB.db.ExecuteScalarP("SELECT COUNT(*) FROM " + table + " WHERE CustomGroup_Idn = ? AND Member_Idn = ?", ID, member.ID) == 0)
				DB.db.ExecuteNonQueryP("INSERT INTO " + table + " (CustomGroup_Idn, Member_Idn) VALUES (?, ?)", ID, member.ID);
			_members = null;
		}

		public List<Exportable> GetMembers()
		{
			return Members;
		}

		/// <summary>
		/// Unlinks a record from the group (a member moved to another group).
		/// </summary>
		public void RemoveMember(Exportable member)
		{
			if (MembershipTableName == null || ID <= 0 || member == null || member.ID <= 0)
				return;
			DB.db.ExecuteNonQueryP("DELETE FROM " + MembershipTableName + " WHERE CustomGroup_Idn = ? AND Member_Idn = ?", ID, member.ID);
			_members = null;
		}

		#endregion

		#region Tree

		/// <summary>
		/// The kind of the groups made under this one.
		/// </summary>
		protected virtual GroupMemberType SubGroupType
		{
			get { return GroupType; }
		}

		public List<ECustomGroup> FindSubGroups()
		{
			ECustomGroup sample = New(SubGroupType);
			string where = ID > 0 ? "WHERE e.ParentCustomGroup_Idn = ?" : "WHERE (e.ParentCustomGroup_Idn IS NULL OR e.ParentCustomGroup_Idn = 0) AND e.ConsoleUser_Idn = ?";
			return DB.ConvertResultsToType<ECustomGroup>(LoadFromDBWithSQL(sample.GetType(), DBLoadSaveLevel.All,
				sample.SelectPrefix + where + sample.And_EnumerateFilter + " ORDER BY e.Name", ID > 0 ? ID : OwnerIDAsInt));
		}

		/// <summary>
		/// Makes and saves a sub-group of this group with the owner of this group.
		/// </summary>
		public ECustomGroup NewGroup(string name)
		{
			ECustomGroup group = New(SubGroupType);
			group.Name = name;
			group.OwnerID = OwnerID;
			group.parentID = Math.Max(0, ID);
			group.parentGuid = ID > 0 ? Guid : null;
			group.SaveToDB();
			return group;
		}

		public ECustomGroup GetParent()
		{
			return parentID > 0 ? Find(parentID) : null;
		}

		public void SetParent(ECustomGroup parent)
		{
			parentID = parent == null ? 0 : Math.Max(0, parent.ID);
			parentGuid = parentID > 0 ? parent.Guid : null;
			SaveToDB();
		}

		public void SetOwner(string owner, int ownerID)
		{
			Owner = owner;
			OwnerID = ownerID;
			SaveToDB();
		}

		/// <summary>
		/// A sibling (same kind and parent; at the root, same owner) with the same name.
		/// </summary>
		public override Exportable FindDuplicate()
		{
			string where = parentID > 0 ? "e.ParentCustomGroup_Idn = ?" : "(e.ParentCustomGroup_Idn IS NULL OR e.ParentCustomGroup_Idn = 0) AND e.ConsoleUser_Idn = ?";
			List<Exportable> list = LoadFromDBWithSQL(GetType(), DBLoadSaveLevel.HeaderRecord,
				SelectPrefix + "WHERE UPPER(e.Name) = UPPER(?) AND e.Type = ? AND e.CustomGroup_Idn <> ? AND " + where,
				Name, TypeValue, ID, parentID > 0 ? parentID : OwnerIDAsInt);
			return list.Count > 0 ? list[0] : null;
		}

		public override bool MakeNameUnique()
		{
			string baseName = Name;
			for (int i = 2; FindDuplicate() != null; i++)
				Name = String.Format("{0} ({1})", baseName, i);
			return Name != baseName;
		}

		/// <summary>
		/// Deletes the group with its sub-groups and membership links; false when it was never
		/// saved.
		/// </summary>
		public bool Delete()
		{
			if (ID <= 0)
				return false;
			DeleteFromDB();
			return true;
		}

		public override void OnDeleteFromDB()
		{
			foreach (ECustomGroup child in FindSubGroups())
				child.Delete();
			if (MembershipTableName != null)
				DB.db.ExecuteNonQueryP("DELETE FROM " + MembershipTableName + " WHERE CustomGroup_Idn = ?", ID);
			base.OnDeleteFromDB();
		}

		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			if (!String.IsNullOrEmpty(parentGuid))
			{
				int parent = GetIDFromGuid(typeof(ECustomGroup), parentGuid);
				if (parent > 0)
					parentID = parent;
			}
			base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
		}

		#endregion

		#region Static

		/// <summary>
		/// A new group of the class that holds that kind.
		/// </summary>
		public static ECustomGroup New(GroupMemberType type)
		{
			ECustomGroup group;
			if ((int)type >= BehaviorGroupOffset)
				group = new EAgentBehaviorGroup();
			else if (type == GroupMemberType.Package)
				group = new EPackageGroup();
			else if (type == GroupMemberType.TaskUser)
				group = new ETaskUserGroup();
			else if (type == GroupMemberType.GroupMyTasksRoot)
				group = new ERootTasksGroup();
			else
			{
				Type vulnerabilityGroup = type == GroupMemberType.VulnerabilityGroup
					? ExportableContainer.GetType("patchbiz", "CyviVia.ManagementSuite.PatchBiz.CustomVulnerabilityGroup") : null;
				group = vulnerabilityGroup == null ? new ECustomGroup() : (ECustomGroup)Exportable.New(vulnerabilityGroup);
			}
			group._type = type;
			return group;
		}

		public static ECustomGroup New(Type type, string name, int ownerID)
		{
			ECustomGroup group = (ECustomGroup)Exportable.New(type);
			group.Name = name;
			group.OwnerID = ownerID;
			return group;
		}

		public static ECustomGroup Find(int id)
		{
			DataRow row = DB.db.ExecuteRowP("SELECT Type FROM CustomGroup WHERE CustomGroup_Idn = ?", id);
			if (row == null)
				return null;
			return (ECustomGroup)LoadFromDB(New((GroupMemberType)RowHelper.GetInt(row, "Type", 0)).GetType(), id);
		}

		public static ECustomGroup Find(GroupMemberType type, string name)
		{
			ECustomGroup sample = New(type);
			List<Exportable> list = LoadFromDBWithSQL(sample.GetType(), DBLoadSaveLevel.All, sample.SelectPrefix + "WHERE e.Name = ? AND e.Type = ?", name, (int)type);
			return list.Count > 0 ? (ECustomGroup)list[0] : null;
		}

		/// <summary>
		/// The owner's root group of that kind: the stored one (null when there is none), or for
		/// the task kinds and the dummy kinds a root made for the owner.
		/// </summary>
		public static ECustomGroup GetRoot(GroupMemberType type, int ownerID)
		{
			ECustomGroup group = type == GroupMemberType.TaskUser || type == GroupMemberType.GroupTasks ? new ERootTasksGroup() : New(type);
			group.OwnerID = ownerID;
			if (!group.IsStoredInTable)
			{
				// The task roots are named by kind: the public folders' (TaskUser), everyone's (owner -1), an owner's.
				if (group is ERootTasksGroup)
					group.Name = DataResources.GetString(type == GroupMemberType.TaskUser ? "ERootTasksGroup_RootText_Public" : ownerID == -1 ? "ERootTasksGroup_RootText_All" : "ERootTasksGroup_RootText_My");
				return group;
			}
			List<Exportable> roots = LoadFromDBWithSQL(group.GetType(), DBLoadSaveLevel.All, group.SelectPrefix +
				"WHERE (e.ParentCustomGroup_Idn IS NULL OR e.ParentCustomGroup_Idn = 0) AND e.ConsoleUser_Idn = ? AND e.Type = ? ORDER BY e.CustomGroup_Idn", ownerID, (int)type);
			return roots.Count > 0 ? (ECustomGroup)roots[0] : null;
		}

		/// <summary>
		/// The group at a path of names joined by \u0005 whose first name is the owner's root;
		/// with create, the root and the groups of the path not found are made.
		/// </summary>
		public static ECustomGroup FindPath(GroupMemberType type, int ownerID, string path, bool create)
		{
			string[] names = path.Split('\u0005');
			ECustomGroup group = GetRoot(type, ownerID);
			if (group == null && create)
			{
				group = New(type);
				group.Name = names[0];
				group.OwnerID = ownerID;
				group.SaveToDB();
			}
			for (int i = 1; group != null && i < names.Length && names[i].Length > 0; i++)
			{
				ECustomGroup child = group.FindSubGroups().Find(delegate(ECustomGroup g) { return String.Compare(g.Name, names[i], true) == 0; });
				group = child == null && create ? group.NewGroup(names[i]) : child;
			}
			return group;
		}

		/// <summary>
		/// A group id given as a number or as the group's Guid (0 when not found).
		/// </summary>
		public static int GetGroupIdnFromPossibleGuid(string idOrGuid)
		{
			int id;
			if (Int32.TryParse(idOrGuid, out id))
				return id;
			return GetIDFromGuid(typeof(ECustomGroup), idOrGuid);
		}

		#endregion
	}

	/// <summary>
	/// A package folder; its members are linked in CustomGroupPackage.
	/// </summary>
	public class EPackageGroup : ECustomGroup
	{
		public EPackageGroup() : base(GroupMemberType.Package)
		{
		}

		protected override Type MemberType
		{
			get { return ExportableContainer.GetType("CyviVia.SWD.Package.Data", "CyviVia.SWD.Package.Data.EPackage"); }
		}

		protected override string MembershipTableName
		{
			get { return "CustomGroupPackage"; }
		}

		/// <summary>
		/// The name of the owner's package root, or the default name for a root not yet made.
		/// </summary>
		public string GetRootName()
		{
			ECustomGroup root = GetRoot(GroupMemberType.Package, OwnerIDAsInt);
			if (root != null)
				return root.Name;
			return DataResources.GetString(OwnerIDAsInt == 1 ? "EPackageGroup_RootText_Public" : "EPackageGroup_RootText_My");
		}
	}

	/// <summary>
	/// A task folder: it holds the tasks whose USER_CUSTOMGROUP_IDN is its ID.
	/// </summary>
	public class ETaskUserGroup : ECustomGroup
	{
		public ETaskUserGroup() : base(GroupMemberType.TaskUser)
		{
		}

		protected override Type MemberType
		{
			get { return typeof(ETask); }
		}

		protected override List<Exportable> LoadMembers()
		{
			return ID > 0 ? LoadFromDBByColumn(typeof(ETask), DBLoadSaveLevel.Summary, "USER_CUSTOMGROUP_IDN", ID) : new List<Exportable>();
		}
	}

	/// <summary>
	/// The unsaved root of an owner's task folders (owner 1 for the public ones).
	/// </summary>
	public class ERootTasksGroup : ETaskUserGroup
	{
		public ERootTasksGroup()
		{
			TypeValue = (int)GroupMemberType.GroupMyTasksRoot;
		}

		protected override GroupMemberType SubGroupType
		{
			get { return GroupMemberType.TaskUser; }
		}

		protected override bool IsStoredInTable
		{
			get { return false; }
		}
	}

	/// <summary>
	/// An unsaved group holding every record of its kind that GetDummyMemberFilter selects (by
	/// default, the owner's ones).
	/// </summary>
	public class EDummyCustomGroup : ECustomGroup
	{
		protected override bool IsStoredInTable
		{
			get { return false; }
		}

		public override bool IsSaveable
		{
			get { return false; }
		}

		/// <summary>
		/// The condition on alias e, adding its values to parameters.
		/// </summary>
		public virtual string GetDummyMemberFilter(ArrayList parameters)
		{
			if (OwnerIDAsInt <= 0)
				return "";
			parameters.Add(OwnerIDAsInt);
			return "e.ConsoleUser_Idn = ?";
		}

		protected override List<Exportable> LoadMembers()
		{
			Exportable sample = MemberSampleInstance;
			if (sample == null)
				return new List<Exportable>();
			ArrayList parameters = new ArrayList();
			string filter = GetDummyMemberFilter(parameters);
			string where = String.IsNullOrEmpty(filter) ? sample.Where_EnumerateFilter : " WHERE " + filter + sample.And_EnumerateFilter;
			return LoadFromDBWithSQL(sample.GetType(), DBLoadSaveLevel.Summary, sample.SelectPrefix + where, parameters.ToArray());
		}

		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
		}

		public override void OnDeleteFromDB()
		{
		}
	}

	/// <summary>
	/// The delivery methods (agent behaviors) of one behavior type: kind = type + 1000.
	/// </summary>
	public class EAgentBehaviorGroup : EDummyCustomGroup
	{
		public override Exportable MemberSampleInstance
		{
			get { return EAgentBehavior.New((BehaviorTypeEnum)(TypeValue - BehaviorGroupOffset)); }
		}

		protected override Type MemberType
		{
			get { return MemberSampleInstance.GetType(); }
		}
	}
}
