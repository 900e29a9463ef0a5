/*
 * Return-code templates: a ReturnCodeTemplate row (its Type is the package type it serves, with a
 * name and description per console language) and its ReturnCodeMapping rows. A mapping turns a
 * return code text (a code, a "n:m" range or a comma list) into a machine status; the row whose
 * ReturnCode is "Default" holds the status and message for codes no other row maps. Saving a
 * template replaces its mapping rows with Mappings (keeping the stored Default row when Mappings
 * has none); loading reads them back in order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Data
{
	public class EReturnCodeTemplate : Exportable
	{
		[EColumn] public int Type;
		[EColumn] public string EnuName;
		[EColumn] public string DeuName;
		[EColumn] public string FraName;
		[EColumn] public string JpnName;
		[EColumn] public string ChsName;
		[EColumn] public string ChtName;
		[EColumn] public string PtbName;
		[EColumn] public string EspName;
		[EColumn] public string RusName;
		[EColumn] public string KorName;
		[EColumn] public string EnuDescription;
		[EColumn] public string DeuDescription;
		[EColumn] public string FraDescription;
		[EColumn] public string JpnDescription;
		[EColumn] public string ChsDescription;
		[EColumn] public string ChtDescription;
		[EColumn] public string PtbDescription;
		[EColumn] public string EspDescription;
		[EColumn] public string RusDescription;
		[EColumn] public string KorDescription;

		public List<DBReturnCodeMapping> Mappings = new List<DBReturnCodeMapping>();

		public override string TableName
		{
			get { return "ReturnCodeTemplate"; }
		}

		public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
		{
			base.OnLoadFromDB(rh, whatToLoad);
			Mappings = DB.Load<DBReturnCodeMapping>("SELECT * FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ? ORDER BY ReturnCodeMapping_Idn", whatToLoad, ID);
		}

		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
			if (Mappings == null)
				return;
			bool withDefault = Mappings.Exists(delegate(DBReturnCodeMapping m) { return m.ReturnCode == DBReturnCodeMapping.DefaultReturnCode; });
			DB.db.ExecuteNonQueryP(withDefault ? "DELETE FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ?"
				: "DELETE FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ? AND ReturnCode <> 'Default'", ID);
			foreach (DBReturnCodeMapping mapping in Mappings)
			{
				mapping.ID = 0;
				mapping.ReturnCodeTemplate_Idn = ID;
				mapping.Save();
			}
		}

		public override void OnDeleteFromDB()
		{
			DBReturnCodeMapping.DeleteByTemplateId(ID);
			base.OnDeleteFromDB();
		}

		public void Delete()
		{
			DeleteFromDB();
		}

		public static void DeleteByID(int id)
		{
			EReturnCodeTemplate template = (EReturnCodeTemplate)LoadFromDB(typeof(EReturnCodeTemplate), DBLoadSaveLevel.HeaderRecord, id);
			if (template != null)
				template.Delete();
		}

		public static void DeleteByGUID(string guid)
		{
			DeleteByID(GetIDFromGuid(typeof(EReturnCodeTemplate), guid));
		}

		/// <summary>
		/// The template of the task's package; null when it has none.
		/// </summary>
		public static EReturnCodeTemplate LoadByTaskId(int taskId)
		{
			int id = DB.db.ExecuteScalarP("SELECT P.ReturnCodeTemplate_Idn FROM LD_TASK T, PACKAGE P WHERE T.LD_TASK_IDN = ? AND T.PACKAGE_IDN = P.PACKAGE_IDN", taskId);
			return id > 0 ? (EReturnCodeTemplate)LoadFromDB(typeof(EReturnCodeTemplate), id) : null;
		}
	}

	/// <summary>
	/// One ReturnCodeMapping row. A MapToCode of MACSTATUS.DONE counts as success.
	/// </summary>
	public class DBReturnCodeMapping : DBSaveable
	{
		public const string DefaultReturnCode = "Default";

		private int _id;

		[EColumn] public int ReturnCodeTemplate_Idn;
		[EColumn] public string ReturnCode;
		[EColumn] public int MapToCode;
		[EColumn] public string EnuDescription;
		[EColumn] public string DeuDescription;
		[EColumn] public string FraDescription;
		[EColumn] public string JpnDescription;
		[EColumn] public string ChsDescription;
		[EColumn] public string ChtDescription;
		[EColumn] public string PtbDescription;
		[EColumn] public string EspDescription;
		[EColumn] public string RusDescription;
		[EColumn] public string KorDescription;

		[XmlIgnore]
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		public string IDColumnName
		{
			get { return "ReturnCodeMapping_Idn"; }
		}

		public string TableName
		{
			get { return "ReturnCodeMapping"; }
		}

		public void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
		{
		}

		public int Save()
		{
			return DB.Save(this);
		}

		public static void DeleteByTemplateId(int templateId)
		{
			DB.db.ExecuteNonQueryP("DELETE FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ?", templateId);
		}

		/// <summary>
		/// True when the template's Default row maps to success (continue), false otherwise.
		/// </summary>
		public static bool GetDefaultActionByTemplateId(int templateId)
		{
			DBReturnCodeMapping row = FindDefault(templateId);
			return row != null && row.MapToCode == (int)MACSTATUS.DONE;
		}

		/// <summary>
		/// Stores the template's Default row: its status, and the message in the description
		/// column named (ENU when the name is not one of them).
		/// </summary>
		public static void SetDefaultActionByTemplateId(int templateId, MACSTATUS status, string description, string descriptionColumn)
		{
			DBReturnCodeMapping row = FindDefault(templateId) ?? new DBReturnCodeMapping();
			row.ReturnCodeTemplate_Idn = templateId;
			row.ReturnCode = DefaultReturnCode;
			row.MapToCode = (int)status;
			EColumnAttribute column = EColumnAttribute.GetColumns(typeof(DBReturnCodeMapping)).Find(delegate(EColumnAttribute c)
			{
				return c.Name.EndsWith("Description") && String.Compare(c.Name, descriptionColumn, true) == 0;
			});
			if (column == null)
				row.EnuDescription = description;
			else
				column.SetValue(row, description);
			row.Save();
		}

		public static string[] LoadSuccessMappingsByTemplateId(int templateId)
		{
			return ReturnCodes(templateId, "=");
		}

		public static string[] LoadFailedMappingsByTemplateId(int templateId)
		{
			return ReturnCodes(templateId, "<>");
		}

		private static string[] ReturnCodes(int templateId, string comparison)
		{
			List<string> codes = new List<string>();
			foreach (DataRow row in DB.db.ExecuteDataTableP("SELECT ReturnCode FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ? AND ReturnCode <> 'Default' AND MapToCode "
				+ comparison + " ? ORDER BY ReturnCodeMapping_Idn", templateId, (int)MACSTATUS.DONE).Rows)
				codes.Add(RowHelper.GetString(row, "ReturnCode"));
			return codes.ToArray();
		}

		private static DBReturnCodeMapping FindDefault(int templateId)
		{
			List<DBReturnCodeMapping> rows = DB.Load<DBReturnCodeMapping>("SELECT * FROM ReturnCodeMapping WHERE ReturnCodeTemplate_Idn = ? AND ReturnCode = 'Default'",
				DBLoadSaveLevel.All, templateId);
			return rows.Count > 0 ? rows[0] : null;
		}
	}
}
