/*
 * The server agent configuration writer of ServerConfigUI.dll, which 010's ServerCfgPanelManager and EClientConfig
 * create by reflection. Server configurations are ClientConfig rows as the agent configurations are: they are
 * stored, renamed, made default and deleted through 010's own EClientConfig and ClientCfgPanelManager, so their
 * agent files are rebuilt as the agent configurations' are.
 */
using System.IO;
using System.Text;
using ClientConfig;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ServerManager.ServerConfigUI
{
	public class PluginServerConfigWriter : PluginConfigWriter
	{
		/// <summary>
		/// Stores the settings (UTF-8 XML) under the row Idn, or a new row when Idn is not one; only when
		/// bWriteToDB (nothing else is written).
		/// </summary>
		public bool WriteConfig(bool bWriteToDB, string Name, int Idn, int Default, OSType OsType, byte[] settings)
		{
			if (!bWriteToDB)
				return false;
			EClientConfig config = Idn > 0 ? (EClientConfig)Exportable.LoadFromDB(typeof(EClientConfig), DBLoadSaveLevel.No, Idn) : new EClientConfig();
			if (config == null)
				return false;
			using (StreamReader reader = new StreamReader(new MemoryStream(settings), Encoding.UTF8, true))
				config.Settings = reader.ReadToEnd();
			config.Name = Name;
			config.DefaultConfig = Default;
			config.OSType = OsType;
			config.RebuildConfigs = true;
			config.LocalSave = true;
			return !string.IsNullOrEmpty(config.SaveToDB());
		}

		public bool DeleteConfig(string Name)
		{
			return ClientCfgPanelManager.DeleteConfiguration(Name);
		}

		public bool RenameConfiguration(string newname, string oldname)
		{
			return ClientCfgPanelManager.RenameConfiguration(newname, oldname, false);
		}

		public bool SetDefaultConfiguration(string name, bool setDefault, OSType osType)
		{
			return ClientCfgPanelManager.SetDefaultConfiguration(name, setDefault, osType);
		}

		/// <summary>
		/// Would tell the server agents' configuration service to reload the configurations: that service is not
		/// on this machine, so there is nobody to tell.
		/// </summary>
		public bool UpdateAllConfigs()
		{
			return true;
		}
	}
}
