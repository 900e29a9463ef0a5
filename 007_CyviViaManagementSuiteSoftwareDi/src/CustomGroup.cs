/*
 * Static operations on package folder trees: list child groups, and read a group's name, parent,
 * owner or GUID. They also create groups one at a time or from a path string, and rename, move,
 * re-own, delete and copy them. Single groups are handled through the ECustomGroup entity (Find,
 * FindDuplicate, SaveToDB), while child listing, loading, name lookup and removal go through
 * Data.CustomGroup. Each change that could clash with a sibling calls FindDuplicate first and
 * throws CustomGroupDuplicateException. Each user has a root group of type _packageType, and the
 * public root is owned by user id 1. Path helpers work downward from the first root-level group a
 * user has.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	using System;
	using System.Data;
	using System.Runtime.InteropServices;
	using CyviVia.ManagementSuite.SoftwareDistribution.Data;
	using System.Collections;
	using p = CyviVia.ManagementSuite.SoftwareDistribution.Business;

	//***************************************************************************************************
	//* CustomGroup - This object is used to represent a Package Group within the Package Designer
	//***************************************************************************************************
	public class CustomGroup
	{
		/// <summary>
		/// Group type given to every package group created, copied or checked here; it is cast to
		/// GroupMemberType when passed to ECustomGroup.
		/// </summary>
		private const int _packageType = 10;


		/// <summary>
		/// Uses published 0, so the child list is always read from the database.
		/// </summary>
		public static ArrayList GetCustomGroups (string connectionString, int parentId, int consoleUserIdn, 
			int groupType)
		{
			return GetCustomGroups (connectionString, parentId, consoleUserIdn, groupType, 0);
		}


		/// <summary>
		/// Returns the ids of the direct children of parentId for this user and type as boxed ints,
		/// which callers cast back to int. Passing published 1 returns an empty list without
		/// touching the database.
		/// </summary>
		public static ArrayList GetCustomGroups (string connectionString, int parentId, int consoleUserIdn, 
			int groupType, int published)
		{ 
			if(published == 1) {
				return new ArrayList ();
			}
			Data.CustomGroup group = new Data.CustomGroup (connectionString, consoleUserIdn, 0);

			group.Type = groupType;
			group.UserId = consoleUserIdn;
			group.ParentId = parentId;
			return group.ChildGroups ();
		}


		public static ArrayList GetCustomGroupsRaw (string connectionString, int parentId, int consoleUserIdn, 
			int groupType)
		{
			return GetCustomGroupsRaw (connectionString, parentId, consoleUserIdn, groupType, 0);
		}


		/// <summary>
		/// Same scoping as GetCustomGroups, but the rows come from ChildGroupsData, and published 1
		/// does not cause an early empty return.
		/// </summary>
		public static ArrayList GetCustomGroupsRaw (string connectionString, int parentId, int consoleUserIdn, 
			int groupType, int published)
		{ 
			Data.CustomGroup group = new Data.CustomGroup (connectionString, consoleUserIdn, 0);

			group.Type = groupType;
			group.UserId = consoleUserIdn;
			group.ParentId = parentId;
			return group.ChildGroupsData ();
		}


		public static void GetPackageGroupData (string connectionString, int groupId, out string groupName)
		{ 
			// groupId must exist, because the Find result is read without a null check.
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);

			groupName = grp.Name;
		}


		public static void GetCustomGroupParent (string connectionString, int groupId, out int parentId)
		{ 
			// GetCustomGroupParent, GetCustomGroupGuid and GetCustomGroupOwner all leave their out
			// value at its default (0 or empty) when Find returns null. Callers therefore cannot
			// tell a missing group from a stored default.
			parentId = 0;
			
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);

			if (grp == null) 
			{
				return;
			}

			parentId = grp.parentID;
		}


		public static void GetCustomGroupGuid (string connectionString, int groupId, out string GroupGuid)
		{ 
			GroupGuid = string.Empty;
			
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);

			if (grp == null) 
			{
				return;
			}

			GroupGuid = grp.Guid;
		}

		
		public static void GetCustomGroupOwner (string connectionString, int groupId, out int ownerId)
		{ 
			ownerId = 0;
			
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);

			if (grp == null) 
			{
				return;
			}

			ownerId = grp.OwnerIDAsInt;
		}




		//***************************************************************************************************
		//* AddCustomGroupData - Adds a new custom group to the database
		//***************************************************************************************************
		public static int AddCustomGroupData (string connectionString, string groupName, int groupType, 
			int consoleUserIdn, int parentId, int published)
		{
			// The parent's GUID is looked up and is empty if the parent is not found. The
			// duplicate check runs only after name, owner and parent are filled in, so it is
			// judged against the new placement. The returned ID is read after SaveToDB.
			string parentGuid = string.Empty;
			CyviVia.ManagementSuite.Data.ECustomGroup custGrp = CyviVia.ManagementSuite.Data.ECustomGroup.New((CyviVia.ManagementSuite.Data.GroupMemberType)groupType);
		
			custGrp.Name = groupName;
			custGrp.OwnerID = consoleUserIdn;
			GetCustomGroupGuid (connectionString, parentId, out parentGuid);
			custGrp.parentGuid = parentGuid;
			custGrp.parentID = parentId;
			if (custGrp.FindDuplicate() != null)
				throw new CustomGroupDuplicateException ();
			custGrp.SaveToDB();

			return custGrp.ID;
		}


		public static int AddCustomGroupData (string connectionString, string groupName, int groupType, 
			int consoleUserIdn, int parentId)
		{
			// Uses published 0.
			return AddCustomGroupData (connectionString, groupName, groupType, consoleUserIdn, parentId, 0);
		}


		//***************************************************************************************************
		//* Rename group - renames a group
		//***************************************************************************************************
		public static void RenameGroup (string connectionString, int groupId, string newName)
		{
			// Any exception in this block, not only a found duplicate, reaches the caller as
			// CustomGroupDuplicateException. A missing group returns with nothing changed.
			try
			{
				CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);
				if (grp == null)
					return;
				grp.Name = newName;
				if (grp.FindDuplicate() != null)
					throw new CustomGroupDuplicateException ();
				grp.SaveToDB(CyviVia.ManagementSuite.Data.DBLoadSaveLevel.whole);
			}
			catch 
			{
				throw new CustomGroupDuplicateException ();
			}
		}


		//***************************************************************************************************
		//* DeleteGroup - deletes a group (make sure the group is empty first)
		//***************************************************************************************************
		public static void DeleteGroup (string connectionString, int groupId)
		{
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);
			if (grp == null)
				return;
			
			// A null Members collection counts as empty, so only a group with at least one member
			// is refused. A missing group is a no-op.
			if (grp.Members != null && grp.Members.Count > 0)
				throw new CustomGroupNotEmptyException ();
			grp.Delete();
		}


		//***************************************************************************************************
		//* SetGroupParent - moves a group
		//***************************************************************************************************
		public static void SetGroupParent (string connectionString, int groupId, int newParentId)
		{
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);
			// Clearing parentGuid drops the old parent's GUID, leaving parentID as the only link
			// to the new parent. groupId must exist.
			grp.parentGuid = null;
			grp.parentID = newParentId;

			if (grp.FindDuplicate() != null)
				throw new CustomGroupDuplicateException ();
			grp.SaveToDB(CyviVia.ManagementSuite.Data.DBLoadSaveLevel.whole);
		}


		//***************************************************************************************************
		//* SetGroupUser - Change the owner of a group
		//***************************************************************************************************
		public static void SetGroupUser (string connectionString, int groupId, int newConsoleUserId)
		{
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);
			// Both the Owner object and OwnerID are reset so that only the new id remains. A name
			// clash is checked before saving.
			grp.Owner = null;
			grp.OwnerID = newConsoleUserId;
			if (grp.FindDuplicate() != null)
				throw new CustomGroupDuplicateException ();
			grp.SaveToDB(CyviVia.ManagementSuite.Data.DBLoadSaveLevel.whole);
		}


		//***************************************************************************************************
		//* CanPackageGroupMove - Return true if a package group can be relocated
		//*		Packages cannot be moved into sub-groups or the parentID isn't immediately changed.
		//***************************************************************************************************
		public static bool CanPackageGroupMove (string connectionString, int groupId, int parentId, int user, 
			bool checkPackages)
		{
			// Checks the move with the package group type.
			return CanPackageGroupMove (connectionString, groupId, parentId, user, checkPackages, _packageType);
		}


		public static bool CanPackageGroupMove (string connectionString, int groupId, int parentId, int user, 
			bool checkPackages, int groupType)
		{
			// A group cannot move onto itself, and moving to its current parent counts as no move
			// at all; both return false.
			if (groupId == parentId)
				return false;

			int in_parentId = 0;

			GetCustomGroupParent (connectionString, groupId, out in_parentId);
			if (in_parentId == parentId)
				return false;

			// Children are listed for the given user, so only subgroups returned for that user are
			// walked.
			ArrayList childGroups = GetCustomGroups (connectionString, groupId, user, groupType);

			// check for packages
			if (checkPackages)
			{
				// When checkPackages is set, a package in this group or in any descendant that is
				// a dependency throws PackageDependencyException instead of returning false.
				PackageTypes packages = new PackageTypes (connectionString, TYPES.ALL);
				packages.ConsoleUserIdn = user;
				packages.Filter = VIEW_FILTERS.All;
				packages.CustomGroupIdn = groupId;
				for (int ii = 0; ii < packages.GetPackageCount (); ii++)
				{
					p.Package pkge = packages.GetPackageTurbo (ii);
					if (pkge.IsADependency ())
					{
						throw new PackageDependencyException (pkge.Name);
					}
				}
			}

			// check child groups
			foreach (int childGroupId in childGroups)
			{
				// Finding parentId among the descendants means the target lies inside the moved
				// subtree. Example: moving group 5 under its grandchild 9 recurses into child 7,
				// whose children include 9, so the result is false.
				if (childGroupId == parentId)
				{
					return false;
				}
				if (!CanPackageGroupMove (connectionString, childGroupId, parentId, user, checkPackages, groupType))
				{
					return false;
				}
			}
			return true;
		}


        //***************************************************************************************************
		//* Remove a custom group
		//***************************************************************************************************
		public static void Remove (string connectionString, int groupId, string memberTable)
		{
			// Unlike DeleteGroup, no emptiness check is made here; memberTable is passed through
			// to the data layer.
			Data.CustomGroup group = new Data.CustomGroup (connectionString, 0, groupId);
			group.Remove (memberTable);
		}


		//***************************************************************************************************
		//* MovePackagegroup - Move a group into a new group
		//***************************************************************************************************
		public static void MovePackageGroup (string connectionString, int groupId, int newParentId)
		{
			// Both groups must exist. No checks run here; the subtree and dependency tests live in
			// CanPackageGroupMove.
			CyviVia.ManagementSuite.Data.ECustomGroup grp = CyviVia.ManagementSuite.Data.ECustomGroup.Find(groupId);
			CyviVia.ManagementSuite.Data.ECustomGroup newparent = CyviVia.ManagementSuite.Data.ECustomGroup.Find(newParentId);
			
			grp.SetParent(newparent);
		}


		//***************************************************************************************************
		//* CopyPackageGroup - Copy a group under another group
		//***************************************************************************************************
		internal static void CopyPackageGroup (string connectionString, int groupId, int parentId, int endId)
		{
			// endId is the id of the first copy made (-1 on the top call). When the copy lands
			// inside the source tree, recursion reaching that copy stops here. Example: copying 5
			// under its child 7 creates 12 under 7. Recursing into 7 creates 13 under 12, then
			// meets child 12 with endId 12 and returns.
			if(endId == groupId) {
				return;
			}
			Data.CustomGroup group = new Data.CustomGroup (connectionString, 0, groupId);
			group.Load ();
			
			Data.CustomGroup parent = new Data.CustomGroup (connectionString, 0, parentId);
			parent.Load ();
			
			// Copying a group to the parent it already has does nothing.
			if(group.ParentId == parent.GroupId) {
				return;
			}

			// The copy is owned by the target parent's user. A sibling with the same name throws
			// CustomGroupDuplicateException before any child or package is copied.
			int newGroupId = p.CustomGroup.AddCustomGroupData (connectionString, group.Name, _packageType, parent.UserId, 
				parentId);

			// This child list is read after the copy exists, so it can already contain the copy.
			ArrayList childGroups = CustomGroup.GetCustomGroups (connectionString, groupId, group.UserId, 
				_packageType);

			foreach(int childGroupId in childGroups) {
				// Copying a group under itself makes the new group one of its own children; it is
				// skipped here so it is not copied again.
				if(childGroupId != newGroupId) {
					CopyPackageGroup (connectionString, childGroupId, newGroupId, 
						(endId == -1) ? newGroupId : endId);
				}
			}

			// Copy the packages too
			PackageTypes packages = new PackageTypes (connectionString, TYPES.ALL);
			packages.ConsoleUserIdn = group.UserId;
			packages.Filter = VIEW_FILTERS.All;
			packages.CustomGroupIdn = groupId;
			// Each package is cloned, given to the target owner, committed, then added to the new
			// group. Committing first presumably gives the clone an identity before it joins the
			// group.
			for (int ii = 0; ii < packages.GetPackageCount (); ii++)
			{
				Package pkge = packages.GetPackageTurbo (ii);
				Package newPkge = pkge.Clone ();
				newPkge.ConsoleUserIdn = parent.UserId;
				newPkge.Commit ();
				newPkge.AddToGroup (newGroupId);
			}
		}


		public static void CopyPackageGroup (string connectionString, int groupId, int parentId)
		{
			CopyPackageGroup (connectionString, groupId, parentId, -1);
		}


		//***************************************************************************************************
		//* GetGroupHierarchy - 
		//***************************************************************************************************
		public static string GetGroupHierarchy (string connectionString, int consoleUserIdn, int groupId)
		{
			string retVal = string.Empty;
			int in_groupId = groupId;

			try
			{
				while (true) 
				{
					Data.CustomGroup group = new Data.CustomGroup (connectionString, consoleUserIdn, in_groupId);
				
					if (!group.Load ())
						break;

					if (retVal != "") 
						retVal = "\u0005" + retVal;

					retVal = group.Name + retVal;

					if (in_groupId == group.ParentId) // root group
						break;

					in_groupId = group.ParentId;
				}

			}
			catch {}
			return retVal;
		}


		public static int AddCustomGroupData (string connectionString, string groups, int groupType, 
			int consoleUserIdn, string rootText)
		{
			// Uses published 0.
			return AddCustomGroupData (connectionString, groups, groupType, consoleUserIdn, rootText, 0);
		}


		public static int GetGroupIdnFromNames (string connectionString, string groupNames, int consoleUserIdn, 
			int groupType, int published)
		{
			int groupId = 0;
			string[] groupArray = groupNames.Split ('\u0005');
			
			ArrayList rootChildGroups = GetCustomGroups (connectionString, 0, consoleUserIdn, groupType, published);
			// With no root group, or with published 1, the result is 0.
			if (rootChildGroups.Count > 0)
			{
				groupId = (int)rootChildGroups [0];

				for (int ii = 1; ii < groupArray.Length; ii++)
				{
					if (groupArray [ii] == "")
						break;

					groupId = Data.CustomGroup.GetGroupIdnFromName (connectionString, groupArray [ii], groupId);
				}
			}
			return groupId;
		}


		public static int AddCustomGroupData (string connectionString, string groups, int groupType, 
			int consoleUserIdn, string rootText, int published)
		{
			int groupId = 0;	// rootText
			// The path is split on backslashes, and the first segment is replaced by the root
			// group. An existing root is used as it is; otherwise one is created named rootText
			// with parent 0.
			string[] groupArray = groups.Split ('\\');
			
			// create root group
			ArrayList rootChildGroups = GetCustomGroups (connectionString, 0, consoleUserIdn, groupType, published);
			if (rootChildGroups.Count > 0)
			{
				groupId = (int)rootChildGroups [0];
			}
			else
			{
				groupId = AddCustomGroupData (connectionString, rootText, groupType, consoleUserIdn, groupId);
			}

			// Each later segment is created under the previous one, and an empty segment ends the
			// path, for example after a trailing backslash. Example: "X\Tools\Net" makes or reuses
			// Tools under the root, then Net under Tools.
			for (int ii = 1; ii < groupArray.Length; ii++)
			{
				try
				{
					if (groupArray [ii] == "")
						break;

					groupId = AddCustomGroupData (connectionString, groupArray [ii], groupType, 
						consoleUserIdn, groupId, published);
				}
				catch (CustomGroupDuplicateException)
				{
					// this group already exists, select it and continue
					Data.CustomGroup group = new Data.CustomGroup (connectionString);
					// A name clash means the folder already exists, so its id is looked up under
					// the same parent and the walk carries on from it.
					groupId = group.FindGroup (groupArray [ii], groupId);
				}
			}
			return groupId;
		}


		//***************************************************************************************************
		//* GetMyPackagesGroupId - This is the root group for a user's packages
		//***************************************************************************************************
		public static int GetMyPackagesGroupId (string connectionString, int consoleUserIdn)
		{
			// 0 means the user has no root yet, which AddDefaultCustomPackageGroups treats as
			// missing.
			CyviVia.ManagementSuite.Data.ECustomGroup myGrp = CyviVia.ManagementSuite.Data.ECustomGroup.GetRoot((CyviVia.ManagementSuite.Data.GroupMemberType)_packageType, consoleUserIdn);
			if (myGrp != null)
				return myGrp.ID;
			return 0;
		}

		
		//***************************************************************************************************
		//* GetPublicPackageGroupId - This is the root group for public packages
		//***************************************************************************************************
		public static int GetPublicPackageGroupId (string connectionString)
		{
			// The public root is the root whose owner id is 1, the same id IsCustomGroupPublic
			// tests.
			CyviVia.ManagementSuite.Data.ECustomGroup pubGrp = CyviVia.ManagementSuite.Data.ECustomGroup.GetRoot((CyviVia.ManagementSuite.Data.GroupMemberType)_packageType, 1);
			if (pubGrp != null)
				return pubGrp.ID;
			return 0;
		}



		public static void AddDefaultCustomPackageGroups (string connectionString)
		{
			User user = new User ();

			// Each user's missing root is created under parent 0. Failures are swallowed per user,
			// so one failing user does not stop the rest.
			foreach (UserInfo userInfo in user.GetUsers ())
			{
				try
				{
					if (GetMyPackagesGroupId (connectionString, userInfo.ConsoleUserIdn) == 0)
					{
						AddCustomGroupData (connectionString, 
							CyviVia.ManagementSuite.Data.DataResources.GetString ("EPackageGroup_RootText_My"), 
							_packageType, userInfo.ConsoleUserIdn, 0);
					}
				}
				catch {}
			}

			try
			{
				// The public root is created only when missing, and is owned by
				// Data.User.GetPublicUserId; any failure is swallowed.
				if (GetPublicPackageGroupId (connectionString) == 0)
				{
					AddCustomGroupData (connectionString, 
						CyviVia.ManagementSuite.Data.DataResources.GetString ("EPackageGroup_RootText_Public"), 
						_packageType, Data.User.GetPublicUserId (), 0);
				}
			}
			catch {}
		}


		public static bool IsCustomGroupPublic (string connectionString, int customGroupIdn)
		{
			Data.CustomGroup group = new Data.CustomGroup (connectionString, 0, customGroupIdn);
			// Owner id 1 marks the public tree.
			return group.UserId == 1;
		}


		public static bool IsPackageDependencyGroupPublished (string connectionString, int customGroupIdn)
		{
			return false;
		}
	}
}
