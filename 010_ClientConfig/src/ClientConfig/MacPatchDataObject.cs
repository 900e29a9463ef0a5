/*
 * Holds the patch-scan schedule for Mac agents under a "MacPatch" element, reusing the scheduling
 * attributes from ScheduleDataObject. The constructor seeds a default schedule, OnOk writes it
 * through WriteScheduleItems, and OnLoad restores it from every matching element. Any exception
 * makes either call return false.
 */
using System;
using System.Xml;
using DALSALOR = CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;

namespace ClientConfig
{
	#region MacPatchDataObject
	/// <summary>
	/// Summary description for MacPatchDataObject.
	/// </summary>
	public class MacPatchDataObject : ScheduleDataObject
	{
		public MacPatchDataObject()
		{
			tagName = "MacPatch";
            SchedulerItem = new LocalSchedulerListItem("", "");
			SchedulerItem.FrequencyEnabled = true;
			// Together with the Day frequency type, this defaults the schedule to once every seven
			// days.
			SchedulerItem.FrequencyValue = 7;
            SchedulerItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Day;
			// In the C# literal, "\\ " becomes a backslash followed by a space, escaping the space
			// inside the command path.
			SchedulerItem.Command = "/Library/Application\\ Support/CyviVia/bin/ldpatch";
		}

		#region Standard Functions
		/// <summary>
		/// Writes the settings to XmlDocument
		/// </summary>
		/// <param name="settings">XmlDocument to write to</param>
		/// <returns>True if settings were saved otherwise, false</returns>
		public override bool OnOk(XmlDocument settings)
		{
			bool bSuccess = false;
			if (!InitXmlDoc(settings))
			{
				return bSuccess;
			}

			try
			{
				WriteScheduleItems();
				FinalizeXmlDoc();
				bSuccess = true;
			}
			catch (System.Exception)
			{
			}

			return bSuccess;
		}

		/// <summary>
		/// Loads settings from an XmlDocument
		/// </summary>
		/// <param name="settings">XmlDocument to load from</param>
		/// <returns>True if settings were loaded otherwise, false</returns>
		public override bool OnLoad(XmlDocument settings)
		{
			bool bSuccess = false;
			try
			{
				XmlNodeList list = settings.GetElementsByTagName(tagName);
				foreach (XmlNode node in list)
				{
					XmlAttributeCollection attribList = node.Attributes;
					// Later matching elements overwrite schedule values read from earlier ones.
					ReadScheduleItems(attribList);
				}
				bSuccess = true;
			}
			catch (System.Exception)
			{
			}
			return bSuccess;
		}
		#endregion
	}
	#endregion MacPatchDataObject
}
