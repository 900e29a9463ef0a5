/*
 * Holds the bandwidth detection choices, ICMP or PDS, and a LAN threshold, and moves them between
 * the settings XML and the installer. OnOk writes the three values as attributes on the object's
 * element, and OnLoad reads them back. BuildMsi writes the Local Scheduler registry values that
 * the agent installer adds.
 */
using System;
using System.Xml;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using PanelManager;


namespace ClientConfig
{
	/// <summary>
	/// Summary description for ClientConfigBandwidthDetection.
	/// This class handles the movement of data between teh panel and the dialog for the 
	/// Bandwidth Detection
	/// </summary>
	public class BandwidthDetectionDataObject : ClientConfigDataObject
	{
		#region Private Functions
		private bool _icmp;
		private bool _pds;
		private int _lanThreshold;
		#endregion

		#region Public Constructors
		public BandwidthDetectionDataObject()	
		{
			this._icmp = true;
			this._pds = false;
            // Default threshold; OnOk saves it as text and BuildMsi as a number.
            this._lanThreshold = 262144;
			this.tagName = "Bandwidth_Detection";
		}
		#endregion

		#region Public Member Functions
		public bool Icmp
		{
			get { return this._icmp; }
			set { this._icmp = value; }
		}

		public bool Pds
		{
			get { return this._pds; }
			set { this._pds = value; }
		}

        public int LanThreshold
        {
            get { return this._lanThreshold; }
            set { this._lanThreshold = value; }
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
				// Booleans are written in lower case because OnLoad only accepts the exact string
				// "true".
				this.AppendAttribute("ICMP", (_icmp) ? "true" : "false");
				this.AppendAttribute("PDS", (_pds) ? "true" : "false");
                this.AppendAttribute("LANThreshold", this._lanThreshold.ToString());
				this.FinalizeXmlDoc();
				bRetVal = true; 
			}
			catch (Exception )
			{
				bRetVal = false;
			}
			
			return (bRetVal);
		}

		public override bool OnLoad(XmlDocument settings)
		{
			try 
			{
				// get this object's node in the config file.
				XmlNodeList offsite = settings.GetElementsByTagName(this.tagName);
				foreach(XmlNode node in offsite)
				{
					XmlAttributeCollection offsiteAttributes = node.Attributes;

					XmlNode tempNode = offsiteAttributes.GetNamedItem("ICMP");
 					if (tempNode != null)
					{
						// Any value other than lower-case "true", including "True", loads as
						// false.
						this._icmp = (tempNode.Value.Equals("true") ? true : false);
					}

					tempNode = offsiteAttributes.GetNamedItem("PDS");
					if (tempNode != null)
					{
						this._pds = (tempNode.Value.Equals("true") ? true : false);
					}

                    tempNode = offsiteAttributes.GetNamedItem("LANThreshold");
                    if (tempNode != null)
                    {
                        // A non-numeric threshold makes Convert.ToInt32 throw, so OnLoad returns
                        // false, but ICMP and PDS from the same element have already been updated.
                        this._lanThreshold = Convert.ToInt32(tempNode.Value);
                    }
				} 
			}
			catch (Exception )
			{
				return false;
			}

			return true;
		}

		public override bool BuildMsi()
		{
			bool bRetVal = false;
			if (Pm.msiApi == null)
			{
				return false;
			}

			try 
			{
				// Use PDS is 0 when Icmp is set and 1 otherwise, so Icmp true gives 0 and Icmp
				// false gives 1.
				Pm.msiApi.AddRegistryValue("Software\\Intel\\CyviVia\\Local Scheduler", "Use PDS", (this._icmp == true) ? 0 : 1);
                Pm.msiApi.AddRegistryValue("Software\\Intel\\CyviVia\\Local Scheduler", "LAN Threshold", this._lanThreshold);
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
