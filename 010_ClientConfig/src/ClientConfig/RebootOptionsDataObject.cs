/*
 * Stores the reboot policy, a type string plus an hour and a minute, and moves it between the
 * settings XML and the installer step. OnLoad and OnOk use the reboot, hour and minute attributes
 * of the object's element. SetDefaultValues picks the type from osType, and BuildMsi adds no
 * registry values.
 */
using System;
using System.Xml;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using PanelManager;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for ClientConfigRebootOptions.
	/// This class provides the storage between the panel and the dialog.
	/// </summary>
	public class RebootOptionsDataObject : ClientConfigDataObject
	{
		#region Private Member Functions
		private string _type;
		private decimal _hour;
		private decimal _minute;

		public override void SetDefaultValues()
		{
			// Server systems default to Never and every other osType to IfNeeded; the constructor
			// starts with IfNeeded until this runs.
			if(osType == OSType.WinServer)
				_type = "Never";
			else
				_type = "IfNeeded";
		}
		#endregion

		#region Public Member Functions

		#region Constructors
		public RebootOptionsDataObject()	
		{
			this._type =	"IfNeeded";
			this._hour =	0;
			this._minute =	0;	
			this.tagName = "RebootOptions";
		}
		#endregion 

		public string Type
		{
			get { return this._type; }
			set { this._type = value; }
		}
		
		public decimal Hour
		{
			get { return this._hour; }
			set { this._hour = value; }
		}
		
		public decimal Minute
		{
			get { return this._minute; }
			set { this._minute = value; }
		}

		
		public override bool OnOk(XmlDocument settings)
		{
			bool bRetVal = false;
	
			// exit if we cannot find this node
			if (!InitXmlDoc(settings))
			{
				return (false);
			}
			
			try 
			{                				
				this.AppendAttribute("reboot", this._type);
				// Decimals are written with ToString, so a whole value such as 7 becomes "7".
				this.AppendAttribute("hour",   (this._hour).ToString());
				this.AppendAttribute("minute", (this._minute).ToString());
				this.FinalizeXmlDoc();
				bRetVal = true; 
			}
			catch (Exception )
			{
				bRetVal = false;
			}
			
			return (bRetVal);

		}


		public override bool OnLoad(System.Xml.XmlDocument settings)
		{
			bool bRetVal = false;
			try
			{
				// get the Values node in the config file.
				XmlNodeList offsite = settings.GetElementsByTagName(this.tagName);
				foreach(XmlNode node in offsite)
				{

					XmlAttributeCollection offsiteAttributes = node.Attributes;
					
					XmlNode tempNode = offsiteAttributes.GetNamedItem("reboot");
 					if (tempNode != null)
					{
						this._type = tempNode.Value;
					}
					tempNode = offsiteAttributes.GetNamedItem("hour");
					if (tempNode != null)
					{
						// Read back with Convert.ToInt32, so only whole numbers load. A value such
						// as "7.5" throws, the catch returns false, and the reboot type read just
						// before it is kept.
						this._hour = Convert.ToInt32(tempNode.Value);
					}
					tempNode = offsiteAttributes.GetNamedItem("minute");
					if (tempNode != null)
					{
						this._minute = Convert.ToInt32(tempNode.Value);
					}
				} 
				bRetVal = true; 
			}
			catch (Exception )
			{
				bRetVal = false;
			}
			return (bRetVal);
		}



		public override bool BuildMsi()
		{
			bool bRetVal = false;
			// Returns false when no installer API exists; otherwise it reports success.
			if (Pm.msiApi == null)
			{
				return bRetVal;
			}
			
			try 
			{

				bRetVal = true;
			}
			catch (Exception )
			{
				bRetVal = false;
			}

			return bRetVal;
		}
		#endregion
	}
}
