/*
 * A record that can be exported from one core and imported into another. Besides its own EColumn
 * members it carries a Guid that names it on every core, a Name, a revision, a sync flag, an owner
 * (ConsoleUser_Idn), notes and who saved it last and where. It is stored in TableName, keyed by
 * TableName_Idn, through the generic load and save of DB; subclasses hook in through the On,
 * Before and After members. Export and import go through XML.
 * A plain Exportable only remembers which Guid was saved under which ID in the current save pass
 * (AlreadySavedOrExported), so one record referenced many times in an import is saved once.
 * A save first reads the stored version of the record (_previousExportable); Owner is the owner's
 * console user name, and Groups the custom groups the record is linked to by SaveGroupMembership.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Data
{
	public partial class Exportable : DBSaveable
	{
		private int _id;
		private string _name;
		private static string _auditSavedBy;
		private static string _auditSourceCore;

		[EColumn] public string Guid;
		[EColumn] public int Revision;
		[EColumn] public SyncEnabledEnum SyncEnabled;
		[EColumn("ConsoleUser_Idn")] public int? OwnerID;
		[EColumn] public string LastSavedBy;
		[EColumn] public DateTime LastSavedDate;
		[EColumn] public string SourceCore;
		[EColumn] public string Notes;

		/// <summary>
		/// When set, saves go to the core through its web service; here every save is direct.
		/// </summary>
		public static bool SaveViaWebService;

		public Exportable()
		{
		}

		[EColumn]
		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		[XmlIgnore]
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		[XmlIgnore]
		public int OwnerIDAsInt
		{
			get { return OwnerID ?? 0; }
		}

		[XmlIgnore] public bool MustSaveAtCore;
		private string _owner;

		/// <summary>
		/// Paths of the custom groups the record belongs to (group names from the root down,
		/// joined by \u0005); SaveGroupMembership links the record to them.
		/// </summary>
		public List<string> Groups;

		/// <summary>
		/// The record as stored before the save in progress (null for a new record).
		/// </summary>
		protected Exportable _previousExportable;

		/// <summary>
		/// The owner's console user name, read from ConsoleUser on first use unless set.
		/// </summary>
		[XmlIgnore]
		public string Owner
		{
			get
			{
				if (_owner == null && OwnerID > 0)
					_owner = RowHelper.GetString(DB.db.ExecuteRowP("SELECT UserName FROM ConsoleUser WHERE ConsoleUser_Idn = ?", OwnerID.Value), "UserName", "");
				return _owner;
			}
			set { _owner = value; }
		}

		/// <summary>
		/// False for a record kept outside the database (a file, a group made on the fly): saving
		/// it then looks up no row.
		/// </summary>
		protected virtual bool IsStoredInTable
		{
			get { return true; }
		}
		[XmlIgnore] public bool ExportableReadOnly;

		[XmlIgnore]
		public virtual bool IsSaveable
		{
			get { return !ExportableReadOnly; }
		}

		[XmlIgnore]
		public string SyncEnabledAsString
		{
			get { return GetSyncEnabledAsString(SyncEnabled); }
		}

		#region Table

		[XmlIgnore]
		public virtual string TableName
		{
			get { return GetType().Name; }
		}

		[XmlIgnore]
		public string IDColumn
		{
			get { return TableName + "_Idn"; }
		}

		[XmlIgnore]
		public string IDColumnName
		{
			get { return IDColumn; }
		}

		[XmlIgnore]
		public virtual GroupMemberType GroupMemberType
		{
			get { return GroupMemberType.Unknown; }
		}

		/// <summary>
		/// The select list of the record's columns, its own ones prefixed with the alias e.
		/// </summary>
		[XmlIgnore]
		public string EColumnNamesFormatted
		{
			get
			{
				StringBuilder sb = new StringBuilder("e." + IDColumn);
				foreach (EColumnAttribute column in EColumnAttribute.GetColumns(GetType()))
					sb.Append(", ").Append(column.IsOwnColumn ? "e." + column.Name : column.Name);
				return sb.ToString();
			}
		}

		public string GetEColumnNameForProperty(string memberName)
		{
			foreach (EColumnAttribute column in EColumnAttribute.GetColumns(GetType()))
			{
				if (column.MemberName == memberName)
					return column.Name;
			}
			return memberName;
		}

		[XmlIgnore]
		public virtual string SelectPrefix
		{
			get { return String.Format("SELECT {0} FROM {1} e ", EColumnNamesFormatted, TableName); }
		}

		/// <summary>
		/// The condition (on alias e) that limits EnumerateInDB to this kind of record; empty for all.
		/// </summary>
		[XmlIgnore]
		public virtual string EnumerateFilter
		{
			get { return ""; }
		}

		[XmlIgnore]
		public string And_EnumerateFilter
		{
			get { return String.IsNullOrEmpty(EnumerateFilter) ? "" : " AND " + EnumerateFilter; }
		}

		[XmlIgnore]
		public string Where_EnumerateFilter
		{
			get { return String.IsNullOrEmpty(EnumerateFilter) ? "" : " WHERE " + EnumerateFilter; }
		}

		[XmlIgnore]
		protected virtual string OrderBy
		{
			get { return ""; }
		}

		#endregion

		#region Hooks

		public virtual void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad) { }
		protected virtual void BeforeSave(DBLoadSaveLevel whatToSave) { }
		public virtual void BeforeExport() { }
		public virtual void AfterExport() { }
		public virtual void AfterImport() { }
		protected virtual void EnsureGuidsAreInTable() { }

		public virtual Exportable FindDuplicate()
		{
			return null;
		}

		/// <summary>
		/// Writes the record's columns: an update when it has an ID, else an insert that sets ID.
		/// </summary>
		protected virtual void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			if (failIfCoresDontMatch && ID > 0 && !String.IsNullOrEmpty(SourceCore)
				&& String.Compare(SourceCore, DB.db.CoreName, true) != 0)
			{
				throw new InvalidOperationException(String.Format("{0} {1} belongs to core {2}", TableName, Name, SourceCore));
			}
			DB.Save(this);
		}

		public virtual void OnDeleteFromDB()
		{
			if (ID > 0)
				DB.Delete(this);
		}

		#endregion

		#region Save and delete

		public string SaveToDB()
		{
			return SaveToDB(false, DBLoadSaveLevel.All);
		}

		public string SaveToDB(DBLoadSaveLevel whatToSave)
		{
			return SaveToDB(false, whatToSave);
		}

		/// <summary>
		/// Saves the record and returns its Guid. A new record gets a Guid; every save stamps who
		/// saved it (the import's source when SetAuditInfo was called).
		/// </summary>
		public string SaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			if (String.IsNullOrEmpty(Guid))
				Guid = System.Guid.NewGuid().ToString();
			if (ID <= 0 && IsStoredInTable)
				ID = GetIDFromGuid(GetType(), Guid);
			_previousExportable = ID > 0 && IsStoredInTable ? LoadFromDB(GetType(), DBLoadSaveLevel.HeaderRecord, ID) : null;
			LastSavedBy = _auditSavedBy ?? CurrentUserName;
			SourceCore = _auditSourceCore ?? DB.db.CoreName;
			LastSavedDate = DateTime.Now;
			bool wasSaving = ExportableSaveState.SavingToDB;
			ExportableSaveState.SavingToDB = true;
			try
			{
				BeforeSave(whatToSave);
				OnSaveToDB(failIfCoresDontMatch, whatToSave);
			}
			finally
			{
				ExportableSaveState.SavingToDB = wasSaving;
			}
			return Guid;
		}

		public void DeleteFromDB()
		{
			OnDeleteFromDB();
		}

		/// <summary>
		/// Fills the record from a row of its table, as a load does.
		/// </summary>
		public void LoadFromRow(DataRow row, DBLoadSaveLevel whatToLoad)
		{
			DB.FillFromRow(this, row, whatToLoad);
		}

		/// <summary>
		/// Takes the ID of the stored record with this Guid (0 when there is none).
		/// </summary>
		public void LoadID()
		{
			ID = GetIDFromGuid(GetType(), Guid);
		}

		/// <summary>
		/// Appends " (2)", " (3)"... to Name while another record of this kind and owner holds it.
		/// True when the name was changed.
		/// </summary>
		public virtual bool MakeNameUnique()
		{
			string baseName = Name;
			string sql = String.Format("SELECT e.{0} FROM {1} e WHERE e.{2} = ? AND e.{0} <> ? AND e.ConsoleUser_Idn {3}{4}",
				IDColumn, TableName, GetEColumnNameForProperty("Name"), OwnerID.HasValue ? "= ?" : "IS NULL", And_EnumerateFilter);
			for (int i = 2; DB.db.ExecuteDataTableP(sql, OwnerID.HasValue ? new object[] { Name, ID, OwnerID.Value } : new object[] { Name, ID }).Rows.Count > 0; i++)
				Name = String.Format("{0} ({1})", baseName, i);
			return Name != baseName;
		}

		/// <summary>
		/// Links the saved record to each group named in Groups, under its owner's root of the
		/// record's kind; with createMissingGroups, groups of the path not found are made.
		/// </summary>
		public void SaveGroupMembership(bool createMissingGroups)
		{
			if (Groups == null || ID <= 0)
				return;
			foreach (string path in Groups)
			{
				ECustomGroup group = ECustomGroup.FindPath(GroupMemberType, OwnerIDAsInt, path, createMissingGroups);
				if (group != null)
					group.AddMember(this);
			}
		}

		/// <summary>
		/// With markSaved false: true when this Guid was saved in the current save pass, and ID is
		/// then that record's. With markSaved true: records ID under this Guid.
		/// </summary>
		public bool AlreadySavedOrExported(bool markSaved)
		{
			Dictionary<string, int> saved = ExportableSaveState.Current.SavedGuids;
			if (markSaved)
			{
				saved[Guid] = ID;
				return true;
			}
			int id;
			if (Guid == null || !saved.TryGetValue(Guid, out id))
				return false;
			ID = id;
			return true;
		}

		#endregion

		#region Static

		private static string _currentUserName;

		/// <summary>
		/// The account this process runs as, unless a program names the user it acts for (the
		/// console's signed-in user stands for its Windows account).
		/// </summary>
		public static string CurrentUserName
		{
			get { return _currentUserName ?? Environment.UserDomainName + "\\" + Environment.UserName; }
			set { _currentUserName = value; }
		}

		/// <summary>
		/// Saves that follow are stamped with this user and core instead of the local ones (null
		/// for the local ones).
		/// </summary>
		public static void SetAuditInfo(string lastSavedBy, string sourceCore)
		{
			_auditSavedBy = lastSavedBy;
			_auditSourceCore = sourceCore;
		}

		public static string GetSyncEnabledAsString(SyncEnabledEnum syncEnabled)
		{
			return syncEnabled == SyncEnabledEnum.Yes ? "Yes" : "No";
		}

		public static Exportable New(Type type)
		{
			return (Exportable)Activator.CreateInstance(type, true);
		}

		public static Exportable GetFromRow(Type type, DataRow row, DBLoadSaveLevel whatToLoad)
		{
			Exportable exportable = New(type);
			DB.FillFromRow(exportable, row, whatToLoad);
			return exportable;
		}

		public static List<Exportable> LoadFromDBWithSQL(Type type, string sql, params object[] args)
		{
			return LoadFromDBWithSQL(type, DBLoadSaveLevel.All, sql, args);
		}

		public static List<Exportable> LoadFromDBWithSQL(Type type, DBLoadSaveLevel whatToLoad, string sql, params object[] args)
		{
			List<Exportable> list = new List<Exportable>();
			foreach (DataRow row in DB.db.ExecuteDataTableP(sql, args).Rows)
				list.Add(GetFromRow(type, row, whatToLoad));
			return list;
		}

		public static List<Exportable> LoadFromDBByFilter(Type type, DBLoadSaveLevel whatToLoad, string filter, params object[] args)
		{
			Exportable sample = New(type);
			return LoadFromDBWithSQL(type, whatToLoad, sample.SelectPrefix + "WHERE " + filter + sample.And_EnumerateFilter + sample.OrderByClause, args);
		}

		public static List<Exportable> LoadFromDBByColumn(Type type, string column, object value)
		{
			return LoadFromDBByColumn(type, DBLoadSaveLevel.All, column, value);
		}

		public static List<Exportable> LoadFromDBByColumn(Type type, DBLoadSaveLevel whatToLoad, string column, object value)
		{
			return LoadFromDBByFilter(type, whatToLoad, "e." + column + " = ?", value);
		}

		public static Exportable LoadFromDB(Type type, int id)
		{
			return LoadFromDB(type, DBLoadSaveLevel.All, id);
		}

		public static Exportable LoadFromDB(Type type, DBLoadSaveLevel whatToLoad, int id)
		{
			List<Exportable> list = LoadFromDBByColumn(type, whatToLoad, New(type).IDColumn, id);
			return list.Count > 0 ? list[0] : null;
		}

		public static Exportable LoadFromDB(Type type, string guid)
		{
			return LoadFromDB(type, DBLoadSaveLevel.All, guid);
		}

		public static Exportable LoadFromDB(Type type, DBLoadSaveLevel whatToLoad, string guid)
		{
			New(type).EnsureGuidsAreInTable();
			List<Exportable> list = LoadFromDBByColumn(type, whatToLoad, "Guid", guid);
			return list.Count > 0 ? list[0] : null;
		}

		public static Exportable LoadFromDBByNameAndOwner(Type type, string name, int? ownerID)
		{
			List<Exportable> list = LoadFromDBByFilter(type, DBLoadSaveLevel.All, "e.Name = ? AND e.ConsoleUser_Idn = ?", name, ownerID);
			return list.Count > 0 ? list[0] : null;
		}

		public static int GetIDFromGuid(Type type, string guid)
		{
			if (String.IsNullOrEmpty(guid))
				return 0;
			Exportable sample = New(type);
			return DB.db.ExecuteScalarP(String.Format("SELECT {0} FROM {1} WHERE Guid = ?", sample.IDColumn, sample.TableName), guid);
		}

		public static List<Exportable> EnumerateInDB(Type type)
		{
			return EnumerateInDB(type, DBLoadSaveLevel.All);
		}

		/// <summary>
		/// The stored records of this record's kind, as its own EnumerateFilter selects them.
		/// </summary>
		public List<Exportable> EnumerateInDB()
		{
			return EnumerateInDB(DBLoadSaveLevel.All);
		}

		public List<Exportable> EnumerateInDB(DBLoadSaveLevel whatToLoad)
		{
			EnsureGuidsAreInTable();
			return LoadFromDBWithSQL(GetType(), whatToLoad, SelectPrefix + Where_EnumerateFilter + OrderByClause);
		}

		public static List<Exportable> EnumerateInDB(Type type, DBLoadSaveLevel whatToLoad)
		{
			Exportable sample = New(type);
			sample.EnsureGuidsAreInTable();
			string where = String.IsNullOrEmpty(sample.EnumerateFilter) ? "" : "WHERE " + sample.EnumerateFilter;
			return LoadFromDBWithSQL(type, whatToLoad, sample.SelectPrefix + where + sample.OrderByClause);
		}

		private string OrderByClause
		{
			get { return String.IsNullOrEmpty(OrderBy) ? "" : " " + OrderBy; }
		}

		#endregion

		#region XML

		public byte[] ExportToByteArray()
		{
			BeforeExport();
			using (MemoryStream stream = new MemoryStream())
			{
				new XmlSerializer(GetType()).Serialize(stream, this);
				AfterExport();
				return stream.ToArray();
			}
		}

		public static Exportable ImportFromByteArray(byte[] bytes, Type type)
		{
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				Exportable exportable = (Exportable)new XmlSerializer(type).Deserialize(stream);
				exportable.AfterImport();
				return exportable;
			}
		}

		public static Exportable ImportFromString(string xml, Type type)
		{
			using (StringReader reader = new StringReader(xml))
			{
				Exportable exportable = (Exportable)new XmlSerializer(type).Deserialize(reader);
				exportable.AfterImport();
				return exportable;
			}
		}

		#endregion
	}
}
