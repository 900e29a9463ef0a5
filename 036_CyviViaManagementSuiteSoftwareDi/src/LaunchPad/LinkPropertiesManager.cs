/*
 * The property sheet of a launch pad link that starts a distribution package: the sheet's pages
 * (DistributionPackage) keep the chosen package's id here instead of in a scheduled task.
 */
using System.Collections;
using CyviVia.ManagementSuite.PanelObjectInterface;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.LaunchPad
{
	public class LinkPropertiesManager : PanelManager
	{
		/// <summary>The package the link starts; 0 for none.</summary>
		public int PackageIdn { get; set; }

		public bool OnLoad(Hashtable hashTable)
		{
			return true;
		}

		public bool OnOk(Hashtable hashTable)
		{
			return true;
		}

		public bool OnApply(Hashtable hashTable)
		{
			return true;
		}

		public bool OnCancel(Hashtable hashTable)
		{
			return true;
		}
	}
}
