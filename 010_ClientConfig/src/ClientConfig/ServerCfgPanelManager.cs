/*
 * Loads and saves server agent configurations stored as XML in the ClientConfig table. Delete,
 * rename and default changes go to a writer class that is created by reflection from
 * ServerConfigUI.dll. OnLoad fills the shared settings document from a database row, a default row
 * or DefaultServer.xml, and hands it to six section data objects. OnOk runs the reverse path:
 * panels fill those objects, which write back into settings, which is serialized to UTF-8 bytes
 * and passed to the writer with the inherited Name, Idn, Default and OsType. IsBMCEnabled reads a
 * stored row directly.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PanelObjectInterface;
using System.Xml;

namespace ClientConfig
{
	/// <summary>
	/// LoadPluginConfigWriter casts the reflected instance to this interface. A class that does not
	/// implement it throws on the cast, and a class name that is not found yields null, which fails
	/// on the first call.
	/// </summary>
	public interface PluginConfigWriter
	{
		bool WriteConfig(bool bWriteToDB, string Name, int Idn, int Default, OSType OsType, byte[] settings);
		bool DeleteConfig(string Name);
		bool RenameConfiguration(string newname, string oldname);
		bool SetDefaultConfiguration(string name, bool setDefault, OSType osType);
		bool UpdateAllConfigs();
	}

	/// <summary>
	/// Each data object owns one section of settings; OnLoad and OnOk always visit them in the same
	/// order.
	/// </summary>
	public class ServerCfgPanelManager : ClientCfgPanelManager
	{
		public ServerRebootDataObject serverRebootDataObject = new ServerRebootDataObject();
		public ServerComponentsDataObject serverComponentsDataObject = new ServerComponentsDataObject();
		public ServerInventoryDataObject serverInventoryDataObject = new ServerInventoryDataObject();
		public ServerSoftwareUpdatesDataObject serverSoftwareUpdatesDataObject = new ServerSoftwareUpdatesDataObject();
		public ServerRemoteControlDataObject serverRemoteControlDataObject = new ServerRemoteControlDataObject();
		public ServerRulesetsDataObject serverRulesetsDataObject = new ServerRulesetsDataObject();


		public ServerCfgPanelManager()
		{
		}

		/// <summary>
		/// Looks up the row by Idn unless Idn is -1, in which case it looks up the row by name.
		/// Returns btmp, which is true only when a found row had a non-null Settings column. The
		/// DefaultServer.xml path leaves it false, and exceptions are only traced.
		/// </summary>
		public override bool  OnLoad(System.Collections.Hashtable hashTable)
		{
			bool btmp = false;
			try
			{
				CyviViaDatabase m_db = CyviViaDatabase.Get();
				DataRow idr;
					
				if (-1 != Idn)
				{
					string strQuery = "Select ClientConfig_Idn, Settings, DefaultConfig, OsType from ClientConfig where ClientConfig_Idn = ?";			
					object[] parms = new object[1];
					parms[0]=Idn;
					idr = m_db.ExecuteRowP(strQuery, parms);
				}
				else
				{
					string strQuery = "Select ClientConfig_Idn, Settings, DefaultConfig, OsType  from ClientConfig where Name = ?";			
					object[] parms = new object[1];
					parms[0]=_name;
					idr = m_db.ExecuteRowP(strQuery, parms );
					if (null == idr) // not found so get any default in the table to restore the parameters pane
					{
						strQuery = "Select ClientConfig_Idn, Settings, DefaultConfig, OsType from ClientConfig where DefaultConfig <> ? and OsType = ?";			
						object[] parms2 = new object[2];
						parms2[0]=0;
						parms2[1]=Convert.ToInt32(OSType.WinServer);
						idr = m_db.ExecuteRowP(strQuery, parms2);
						if (null != idr)
						{
							// Any nonzero DefaultConfig row of type WinServer is borrowed. It is
							// relabelled with Idn -1 and DefaultConfig 0, so only its settings are
							// reused and not its identity or default flag.
							idr["ClientConfig_idn"] = -1;
							idr["DefaultConfig"] = 0;
						}
					}
				}

				// if there is a datarow get the data from the database, otherwise show default data
				if (null != idr)
				{
					// set the parameters
					if (!System.Convert.IsDBNull(idr["DefaultConfig"]))
					{
						Default = System.Convert.ToInt32(idr["DefaultConfig"]);
					}

					if (!System.Convert.IsDBNull(idr["ClientConfig_idn"]))
					{
						Idn = System.Convert.ToInt32(idr["ClientConfig_idn"]);
					}
					if (!System.Convert.IsDBNull(idr["OsType"]))
					{
						OsType = (OSType)System.Convert.ToInt32(idr["OsType"]);
					}

					// The assignment both tests for DBNull and records the value that OnLoad
					// returns.
					if (btmp = !Convert.IsDBNull(idr["Settings"]))
					{
						// loadup the config settings from the settings xml doc in the database

						string csettings = idr["settings"].ToString().Trim();
						settings.LoadXml(csettings);
						serverComponentsDataObject.OnLoad(settings);
						serverRebootDataObject.OnLoad(settings);
						serverInventoryDataObject.OnLoad(settings);
						serverSoftwareUpdatesDataObject.OnLoad(settings);
						serverRemoteControlDataObject.OnLoad(settings);
						serverRulesetsDataObject.OnLoad(settings);
					}	
				}
				else
				{
					// With no row at all, defaults come from DefaultServer.xml in the ldmain share
					// of the core server. The file is read as UTF-8 and trimmed before parsing,
					// and Idn -1 with Default 0 marks the result as tied to no row.
					string sqlpath = string.Format(@"\\{0}\ldmain\DefaultServer.xml", m_db.CoreName);
					using (FileStream fileStream = new FileStream(sqlpath, FileMode.Open))
					{
						byte[] fileContents = new byte[fileStream.Length];
						fileStream.Read(fileContents, 0, Convert.ToInt32(fileStream.Length));
						string XMLText = System.Text.Encoding.UTF8.GetString(fileContents).Trim();
						settings.LoadXml(XMLText);
					}
					OsType = OSType.WinServer;
					Idn=-1;
					Default=0;
					
					serverComponentsDataObject.OnLoad(settings);
					serverRebootDataObject.OnLoad(settings);
					serverInventoryDataObject.OnLoad(settings);
					serverSoftwareUpdatesDataObject.OnLoad(settings);
					serverRemoteControlDataObject.OnLoad(settings);
					serverRulesetsDataObject.OnLoad(settings);
				}
			}
			catch (System.Exception e)
			{
				Trace.WriteLine("Exception loading database row: " + e.Message);
			}

			return btmp;
		}

		/// <summary>
		/// The order matters: panels copy UI values into data objects, the panels are validated,
		/// the data objects write into settings, and only then is settings serialized. Any
		/// exception, including a failed plugin load, is traced and gives false. A false WriteConfig
		/// is also traced and gives false.
		/// </summary>
		public override bool OnOk(System.Collections.Hashtable hashTable, bool useDatabase)
		{
			Cursor.Current = Cursors.WaitCursor;
			bool bsaved = true;
			
			try
			{
				// allow all the sub dataobjects to save the panel data
				foreach (PanelObject panelObject in hashTable.Values)
				{
					panelObject.OnOk(); // copy the current panel data to the dataobject
				}
			
				// validate all the panel params
				ValidatePanels(hashTable);
			
				// allow all the component dataobjects to copy the dataobject properties into the xml config doc
				serverComponentsDataObject.OnOk(settings);
				serverRebootDataObject.OnOk(settings);
				serverInventoryDataObject.OnOk(settings);
				serverSoftwareUpdatesDataObject.OnOk(settings);
				serverRemoteControlDataObject.OnOk(settings);
				serverRulesetsDataObject.OnOk(settings);

				using (Stream stream = new MemoryStream())
				{
					using (XmlTextWriter myWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8))
					{
						myWriter.Formatting = Formatting.Indented;
				
						// write the xml doc to the memory stream
						settings.WriteTo(myWriter);
						myWriter.Flush();
				
						// create a byte array with the stream contents
						byte[] settingsarray = new byte[stream.Length];
						// Writing leaves the stream at its end, so it is rewound before its whole
						// length is copied into settingsarray.
						stream.Seek(0, System.IO.SeekOrigin.Begin);
						stream.Read(settingsarray,0,Convert.ToInt32(stream.Length));
						stream.Close();
						myWriter.Close();
						
						PluginConfigWriter pluginConfigWriter = LoadPluginConfigWriter();

						// The one-argument OnOk and OnApply both pass true for useDatabase.
						bool brslt = pluginConfigWriter.WriteConfig(useDatabase, Name, Idn, Default, OsType, settingsarray);
						if (!brslt)
						{
							Trace.WriteLine("WriteConfig failed");
							bsaved = false;
						}
					}
				}
			}
			catch(System.Exception e)
			{
				Trace.WriteLine("Exception loading PluginConfigWriter: "+e.Message);
				bsaved = false;
			}

			Cursor.Current = Cursors.Default;

			return bsaved;
		}
		
		public override bool OnOk(System.Collections.Hashtable hashTable)
		{
			return OnOk(hashTable, true);
		}


		/// <summary>
		/// Apply saves exactly as OK does, including the database write.
		/// </summary>
		public override bool OnApply(System.Collections.Hashtable hashTable)
		{
			return OnOk(hashTable);
		}

		public override bool OnCancel(System.Collections.Hashtable hashTable)
		{
			return true;
		}
		
		/// <summary>
		/// Loads ServerConfigUI.dll from DB.SetupPath again on each call and creates
		/// _plugin_class_name through its public parameterless constructor. A missing file throws
		/// from LoadFrom, and every caller in this class catches that.
		/// </summary>
		public static PluginConfigWriter LoadPluginConfigWriter()
		{
			string class_name = _plugin_class_name;
			
			string path = System.IO.Path.Combine(DB.SetupPath, "ServerConfigUI.dll");
			Assembly assembly = Assembly.LoadFrom(path);

			return (PluginConfigWriter)assembly.CreateInstance(class_name);
		}

		/// <summary>
		/// This method and the two below share one pattern: load a fresh writer and delegate to it.
		/// A false result and any exception are both traced and returned as false.
		/// </summary>
		public static bool DeleteConfiguration(string name)
		{
			bool result = false;
			try
			{
				PluginConfigWriter serverConfig = LoadPluginConfigWriter();
				result = serverConfig.DeleteConfig(name);
				if (!result)
				{
					Trace.WriteLine("DeleteConfiguration failed");
				}
			}
			catch (Exception e2)
			{
				Trace.WriteLine("Server.DeleteConfiguration excptn: " + e2.Message);
			}
			return result;
		}

		public static bool RenameConfiguration(string newname, string oldname, bool showui)
		{
			bool result = false;
			try
			{
				PluginConfigWriter serverConfig = LoadPluginConfigWriter();
				result = serverConfig.RenameConfiguration(newname, oldname);
				if (!result)
				{
					Trace.WriteLine("Server.RenameConfiguration failed");
				}
			}
			catch (Exception e2)
			{
				Trace.WriteLine("Server.RenameConfiguration excptn: " + e2.Message);
			}
			return result;
		}
		
		/// <summary>
		/// setDefault and osType are passed through unchanged; the effect of setting or clearing
		/// the default is decided by the plugin.
		/// </summary>
		public static bool SetDefaultConfiguration(string name, bool setDefault, OSType osType)
		{
			bool result = false;
			try
			{
				PluginConfigWriter serverConfig = LoadPluginConfigWriter();
				result = serverConfig.SetDefaultConfiguration(name, setDefault, osType);
				if (!result)
				{
					Trace.WriteLine("Server.SetConfigurationDefault failed");
				}
			}
			catch (Exception e2)
			{
				Trace.WriteLine("Server.SetDefaultConfiguration excptn: " + e2.Message);
			}
			return result;
		}
		/// <summary>
		/// Returns true when the first commonsettings element has specialoptions exactly "bmc
		/// only", whatever the OS type. It also returns true when the component named monitoring
		/// has selected="yes" and the row's OsType is WinServer. An unknown Idn, null Settings or
		/// OsType, and parse errors all give false.
		/// </summary>
		public static bool IsBMCEnabled(int ClientConfig_Idn)
		{
			bool result = false;
			try
			{
				CyviViaDatabase m_db = CyviViaDatabase.Get();
				string strQuery = "Select Settings, OsType from ClientConfig where ClientConfig_Idn = ?";			
				DataRow dr;

				object[] parms = new object[1];
				parms[0] = ClientConfig_Idn;
				dr = m_db.ExecuteRowP(strQuery, parms);

				if (null != dr && !System.Convert.IsDBNull(dr["Settings"]) && !System.Convert.IsDBNull(dr["OsType"]))
				{
					// An unboxing cast: the column value must be boxed as the enum's underlying
					// type, otherwise it throws and the method returns false.
					OSType osType = (OSType)dr["OsType"];

					string csettings = dr["settings"].ToString().Trim();
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(csettings);
					bool bonlybmc=false;

					XmlNodeList tagList = doc.GetElementsByTagName("commonsettings");
					if (null != tagList && tagList.Count>0)
					{
						XmlAttributeCollection atts = tagList.Item(0).Attributes;
						XmlNode att = atts.GetNamedItem("specialoptions");
						if (null != att)
						{
							bonlybmc = (att.Value == "bmc only");
						}
					}

					bool bEnabled = false;
					tagList = doc.GetElementsByTagName("component");
					// The search stops at the first component named monitoring. If that component
					// has no selected attribute, it counts as not selected.
					foreach (XmlNode node in tagList)
					{
						XmlNode att = node.Attributes.GetNamedItem("name");
						if (null != att && att.Value == "monitoring")
						{
							att = node.Attributes.GetNamedItem("selected");
							if (null == att || att.Value != "yes")
								break;
							bEnabled = true;
							break;
						}
					}
					// For example, "bmc only" on a workstation row gives true, while monitoring
					// selected="yes" on that same row gives false.
					result = bonlybmc || (bEnabled && OSType.WinServer == osType);
				}
			}
			catch(Exception e)
			{
				Trace.WriteLine("IsBMCEnabled: "+e.Message);
			}
			return result;
		}
		/// <summary>
		/// This must name a public class in ServerConfigUI.dll that implements PluginConfigWriter.
		/// </summary>
		private static string _plugin_class_name = "CyviVia.ServerManager.ServerConfigUI.PluginServerConfigWriter";
	}
}
