/*
 * Keeps the options for running policies at logon and moves them between the APMLogonSettings
 * element and the installer package. OnOk writes the five flags as lowercase "true" or "false" and
 * the delay as a number, and OnLoad reads them back. BuildMsi turns the flags into a command line
 * for policy.sync.exe and puts it under the Windows Run key, so the program starts at each logon.
 * That entry is added only when logon running is enabled, an installer API exists and the software
 * distribution component is active.
 */
using System;
using System.Xml;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for ApmLogonDataObject.
	/// </summary>
	public class ApmLogonDataObject:ClientConfigDataObject
	{
		bool	_logonEnable;
		bool	_logonRunSilently;
		bool	_logonRunRequired;
		bool	_logonRunFromCache;
		bool	_logonNoActivity;
		int		_logonDelay;

		public ApmLogonDataObject()
		{
			tagName = "APMLogonSettings";

			// default settings
			_logonEnable = false;
			_logonRunSilently = true;
			_logonRunRequired = true;
			_logonRunFromCache = false;
			_logonNoActivity = false;
			_logonDelay = 5; // 5min
		}

		public bool LogonEnable
		{
			get { return _logonEnable; }
			set { _logonEnable = value; }
		}

		public bool LogonRunSilently
		{
			get { return _logonRunSilently; }
			set { _logonRunSilently = value; }
		}
		public bool LogonRunRequired
		{
			get { return _logonRunRequired; }
			set { _logonRunRequired = value; }
		}
		public bool LogonRunFromCache
		{
			get { return _logonRunFromCache; }
			set { _logonRunFromCache = value; }
		}
		public bool LogonNoActivity
		{
			get { return _logonNoActivity; }
			set { _logonNoActivity = value; }
		}
		public int LogonDelay
		{
			get { return _logonDelay; }
			set { _logonDelay = value; }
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
				AppendAttribute("Enabled",LogonEnable.ToString().ToLower());
				AppendAttribute("RunSilently",LogonRunSilently.ToString().ToLower());
				AppendAttribute("RunRequired",LogonRunRequired.ToString().ToLower());
				AppendAttribute("RunFromCache",LogonRunFromCache .ToString().ToLower());
				AppendAttribute("NoActivity",LogonNoActivity .ToString().ToLower());
				AppendAttribute("Delay", LogonDelay.ToString());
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
				XmlNodeList nl = settings.GetElementsByTagName(tagName);
				foreach( XmlNode node in nl )
				{		
					XmlAttributeCollection attrs = node.Attributes;
					XmlNode nv = attrs.GetNamedItem("Enabled");
					// A missing attribute falls back to a fixed value, not to the constructor's:
					// Enabled and RunSilently become true, while RunRequired, RunFromCache and
					// NoActivity become false. The comparison is case-sensitive, so "True" reads
					// as false, which is why OnOk lowercases what it writes.
					LogonEnable = (nv != null)? nv.Value.Equals("true") : true;

					nv = attrs.GetNamedItem("RunSilently");
					LogonRunSilently = (nv != null)? nv.Value.Equals("true") : true;

					nv = attrs.GetNamedItem("RunRequired");
					LogonRunRequired = (nv != null)?nv.Value.Equals("true") : false;

					nv = attrs.GetNamedItem("RunFromCache");
					LogonRunFromCache = (nv != null)? nv.Value.Equals("true") : false;

					nv = attrs.GetNamedItem("NoActivity");
					LogonNoActivity = (nv != null)? nv.Value.Equals("true") : false ;

					// A missing Delay keeps its current value. A non-numeric one throws after the
					// flags are already set, and the method returns false.
					nv = attrs.GetNamedItem("Delay");
					if (nv != null)
					{
						LogonDelay = Convert.ToInt32(nv.Value);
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
				// Each option is added with a leading space in a fixed order. The delay is used
				// only when NoActivity is set; for example, RunSilently plus NoActivity with delay
				// 5 gives " /s /to=5".
				string sResume = "";

				if (LogonRunSilently)
				{
					sResume += " /s";
				}

				if (LogonRunRequired)
				{
					sResume += " /ro";
				}

				if (LogonRunFromCache)
				{
					sResume += " /c";
				}

				if (LogonNoActivity)
				{
					sResume += string.Format(" /to={0}", LogonDelay.ToString());
				}

				// The retry options are always appended. With the constructor defaults the result
				// is " /s /ro /Retry=2 /Tspan=60 /Rstart".
				sResume += " /Retry=2 /Tspan=60 /Rstart";

				// The string is built even when nothing is written, and the method then still
				// returns true.
				if (LogonEnable && Pm.msiApi != null && Pm.IsComponentActive(ComponentType.SoftwareDistribution))
				{
					// The bracketed names are Windows Installer properties, resolved at install
					// time. The Run value "[LogonAPMRunKey]" takes its text from the property
					// added just before it, so the order of these two calls matters.
					Pm.msiApi.AddProperty("LogonAPMRunKey", string.Format("\"[LDCLIENT]\\policy.sync.exe\" /apm{0}", sResume), "[LDCLIENT]\\policy.sync.exe");
					Pm.msiApi.AddRegistryValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "IntelAPMClient", "[LogonAPMRunKey]");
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
