/*
 * Describes one registry condition, a key with an optional value name and data, and renders it as
 * a localized sentence saying whether that item must or must not exist.
 */
using System;
using System.Data;


namespace CyviVia.ManagementSuite.PatchBiz
{
	public class VA_Registry
	{
		public string Key;
		private string _name;
		public string Value;
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public int Patch_Idn = -1;
		public VA_Registry()
		{}
		public VA_Registry(string key, string name, int patch_Idn)
		{
			Key = key;
			Name = name;
			Patch_Idn = patch_Idn;
		}

		/// <summary>
		/// Throws when Fill fails, for example when the row lacks a RegKey or Name column.
		/// </summary>
		public VA_Registry(DataRow row)
		{
			if (!Fill(row))
			{
				throw new Exception("VA_Registry constructor cannot find record for row " + row);
			}
		}

		/// <summary>
		/// Patch_Idn is not read from the row and keeps its -1 default; a null or empty CommandID
		/// becomes "c".
		/// </summary>
		public virtual bool Fill(DataRow row)
		{
			try
			{
				Key = row["RegKey"].ToString().Trim();
				Name = row["Name"].ToString().Trim();
				Value = GlobalBiz.GetOptionalRowStringValue(row, "Value");
				CommandID = GlobalBiz.GetOptionalRowStringValue(row, "CommandID");
				if (CommandID == null || CommandID.Length == 0)
				{
					CommandID = "c";
				}
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}


		/// <summary>
		/// Picks one of six resource strings depending on which of Value and Name are empty;
		/// CommandID "d" selects the must-not-exist form, and any other value selects the
		/// must-exist form.
		/// </summary>
		public override string ToString()
		{
			string ret;
			if (Value == null || Value.Length == 0)
			{
				if (Name == null || Name.Length == 0)
				{
					if (CommandID == "d")
					{
						ret = string.Format(PatchResources.GetString("Registry.KeyMustNotExist"), Key);
					}
					else
					{
						ret = string.Format(PatchResources.GetString("Registry.KeyMustExist"), Key);
					}
				}
				else
				{
					if (CommandID == "d")
					{
						ret = string.Format(PatchResources.GetString("Registry.KeyAndNameMustNotExist"), Key, Name);
					}
					else
					{
						ret = string.Format(PatchResources.GetString("Registry.KeyAndNameMustExist"), Key, Name);
					}
				}
			}
			else
			{
				// A value with no name refers to the key's default value and is shown with its
				// localized label.
				string name = (Name != null && Name.Length > 0) ? Name : PatchResources.GetString("RegistryValueName.DefaultValue");
				if (CommandID == "d")
				{
					ret = string.Format(PatchResources.GetString("Registry.KeyNameValueMustNotExist"), Key, name, Value);
				}
				else
				{
					ret = string.Format(PatchResources.GetString("Registry.KeyNameValueMustExist1"), Key, name, Value);
				}
			}
			return ret;
		}

		public object Clone()
		{
			VA_Registry newReg = new VA_Registry();
			newReg.Patch_Idn = this.Patch_Idn;
			newReg.Key = this.Key;
			newReg.Name = this.Name;
			newReg.Value = this.Value;
			newReg.CommandID = this.CommandID;
			return newReg;
		}

		public string CommandID = "c";
	}
}
