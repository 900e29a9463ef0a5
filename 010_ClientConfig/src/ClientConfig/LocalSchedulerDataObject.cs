/*
 * Keeps two local scheduler intervals, which start at 10 and 120, and moves them between the
 * cbaLocalScheduler element of the settings XML and the installer package. OnOk writes both as
 * decimal attributes, OnLoad parses them back, and BuildMsi writes them as the "Polling Interval"
 * and "Sonar Interval" registry values.
 */
using System;
using System.Xml;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for LocalSchedulerDataObject.
	/// </summary>
	public class LocalSchedulerDataObject:ClientConfigDataObject
	{
		int		_localSchedulerInterval;
		int		_bandwidthDetectionInterval;

		public LocalSchedulerDataObject()
		{
			tagName = "cbaLocalScheduler";

			// default settings
			LocalSchedulerInterval = 10;	// 10min
			BandwidthDetectionInterval = 120; // 2 hour
		}

		public int LocalSchedulerInterval
		{
			get { return _localSchedulerInterval; }
			set { _localSchedulerInterval = value; }
		}
		public int BandwidthDetectionInterval
		{
			get { return _bandwidthDetectionInterval; }
			set { _bandwidthDetectionInterval = value; }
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
				AppendAttribute("localSchedulerInterval",_localSchedulerInterval.ToString());
				AppendAttribute("bandwidthDetectionInterval",_bandwidthDetectionInterval.ToString());
				FinalizeXmlDoc();	
				bRet = true;
			}
			catch (Exception)
			{
				bRet = false;
			} 
			return bRet;
		}

		public override bool OnLoad(XmlDocument settings)
		{
			bool bRet = false;
			try
			{
				// Each matching element is read in turn, so the last one wins, and a missing
				// attribute keeps the current value.
				XmlNodeList nl = settings.GetElementsByTagName(tagName);
				foreach( XmlNode node in nl )
				{		
					XmlAttributeCollection attrs = node.Attributes;
					XmlNode nv = attrs.GetNamedItem("localSchedulerInterval");
					if (nv != null)
					{
						// The fields are set one at a time, so a bad second value leaves the first
						// one already changed. For example, localSchedulerInterval="15" with
						// bandwidthDetectionInterval="x" keeps 15, leaves the second value as it
						// was, and returns false.
						_localSchedulerInterval = Convert.ToInt32(nv.Value);
					}

					attrs = node.Attributes;
					nv = attrs.GetNamedItem("bandwidthDetectionInterval");
					if (nv != null)
					{
						_bandwidthDetectionInterval = Convert.ToInt32(nv.Value);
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
				// The values are written exactly as stored, with no range check, and nothing is
				// written when there is no installer API.
				if (Pm.msiApi != null)
				{ 
					Pm.msiApi.AddRegistryValue("Software\\Intel\\CyviVia\\Local Scheduler", "Polling Interval", _localSchedulerInterval);
					Pm.msiApi.AddRegistryValue("Software\\Intel\\CyviVia\\Local Scheduler", "Sonar Interval", _bandwidthDetectionInterval);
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
