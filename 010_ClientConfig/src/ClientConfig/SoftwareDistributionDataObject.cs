/*
 * Keeps a list of registry-backed client settings whose definitions come from a driver XML file
 * beside the assembly and whose current values come from the SWDistSettings element of the
 * settings document. OnLoad picks the first driver file that exists, and LoadSettingsFromXml asks
 * RegValueClientFactory for one IRegValueClient per setting node. OnOk writes each value under its
 * InternalName, and BuildMsi writes each one as an int or string registry value. OnLoad must run
 * first, because OnOk and BuildMsi only walk the list it fills.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;

using CyviVia.ManagementSuite.Diagnostics;

using ClientRegSettings;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for SoftwareDistributionDataObject.
	/// </summary>
	public class SoftwareDistributionDataObject : ClientConfigDataObject
	{
		/// <summary>
		/// Filled only by LoadSettingsFromXml and emptied at the start of OnLoad; the other methods
		/// only read it.
		/// </summary>
		ArrayList _clientSettings = new ArrayList();

		public SoftwareDistributionDataObject()
		{
			tagName = "SWDistSettings";
		}

		public ArrayList ClientSettings
		{
			get
			{
				return _clientSettings;
			}
			set
			{
				_clientSettings = value;
			}
		}

		//
		//	Save the DataObject's info to the settings XmlDocument
		//
		public override bool OnOk(XmlDocument settings)
		{
			bool bRet = false;
			
			if (!InitXmlDoc(settings))
				return false;
			try
			{ 					 
				// Each element is cast to IRegValueClient, so an element of any other type throws
				// and the method returns false.
				foreach (IRegValueClient setting in ClientSettings)
				{	
					//
					//	Note: The InternalName is set to the trailing token for the key
					//	name since that is how the driver xml file is laid out.
					//
					AppendAttribute(setting.InternalName, setting.Value);
				}
	
				FinalizeXmlDoc();

				bRet = true;
			}
			catch (Exception)
			{
				bRet = false;
			} 
			return bRet;
		}

		protected void LoadSettingsFromXml( string xmlFilename, XmlDocument settings )
		{
			// The matching settings elements go to the factory with each node, so a new setting
			// can take its current value from them.
			XmlNodeList nl = settings.GetElementsByTagName(tagName);

			StreamReader reader = new StreamReader(xmlFilename);
			XmlTextReader doc = new XmlTextReader(reader);
			try
			{
			// A null resolver keeps the reader from fetching external resources such as a DTD
			// while loading the driver file.
			doc.XmlResolver = null;

			XmlDocument driverDoc = new XmlDocument();
			driverDoc.Load(doc);

			// Only setting elements directly under a root configuration element are used; any
			// others in the file are ignored.
			XmlNodeList driverRegSettingList = driverDoc.SelectNodes("/configuration/setting");
			foreach( XmlNode driverRegSettingNode in driverRegSettingList )
			{
				try
				{
					//
					//	This step will examine the node to figure out what type of IRegValueClient implementation
					//	is required.
					//
					IRegValueClient driverRegSetting = RegValueClientFactory.CreateRegValueClient(nl,driverRegSettingNode );
					ClientSettings.Add(driverRegSetting);
				}
				catch (Exception exc)
				{
					// A node the factory rejects is traced and skipped, so one bad definition does
					// not drop the other settings.
					System.Diagnostics.Trace.WriteLine("SoftwareDistributionDataObject - LoadSettingsFromXml() - " + exc.Message);
				}
			}

			}
			finally
			{
				doc.Close();
				reader.Close();
			}
		}

		//
		//	Load the object settings from the settings XmlDocument
		//
		public override bool OnLoad(XmlDocument settings)
		{
			bool bRet = false;
			// Cleared before loading, so calling OnLoad again does not add each setting a second
			// time.
			ClientSettings.Clear();
			try
			{
				string[] filesToLoad = new string[] 
					{ClientCfgPanelManager.GetCurrentLanguageSetting() + ".CyviVia.SoftwareDistributionClient.Settings.xml", 
					"enu.CyviVia.SoftwareDistributionClient.Settings.xml",
					"CyviVia.SoftwareDistributionClient.Settings.xml"};
				// With a current language setting X, the names tried are "X.CyviVia…", then
				// "enu.CyviVia…", then the unprefixed name; only the first file found is loaded.
				// If none exists, the list stays empty and true is still returned.
				foreach( string testFile in filesToLoad )
				{
					string testFilePath = System.IO.Path.Combine(Utility.GetAssemblyPath(System.Reflection.Assembly.GetExecutingAssembly()), testFile );
					if( System.IO.File.Exists( testFilePath ) )
					{
						LoadSettingsFromXml( testFilePath, settings );
						break;
					}
				}
				bRet = true;
			}
			catch (Exception)
			{
				bRet = false;
			}
			return bRet;
		}
		//
		//	If msiApi is not null, then build the Msi.
		//
		public override bool BuildMsi()
		{
			bool bRet = false;
			try
			{
				if (Pm.msiApi != null)
				{ 
					foreach (IRegValueClient setting in ClientSettings)
					{
						// Type is compared as a type name, "System.Int32" or "System.String", and
						// a setting of any other type is skipped. A non-numeric int value makes
						// Convert.ToInt32 throw, which stops the loop and returns false.
						if (setting.Type == typeof(int).ToString())
						{
							Pm.msiApi.AddRegistryValue(setting.Key, setting.Name, Convert.ToInt32(setting.Value));
						}
						else if (setting.Type == typeof(string).ToString())
						{
							Pm.msiApi.AddRegistryValue(setting.Key, setting.Name, setting.Value);
						}
					}
				}
				bRet = true;
			}
			catch (Exception)
			{
				bRet = false;
			}
			return bRet;
		}
	}
}
