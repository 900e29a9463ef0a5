/*
 * Forwards unmanaged device ids to the data-layer table of the same name, which fills
 * newComputerIds; this class adds no logic of its own.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class UnmanagedTable
	{
		private CyviVia.ManagementSuite.SoftwareDistribution.Data.UnmanagedTable _unmanagedTable = new CyviVia.ManagementSuite.SoftwareDistribution.Data.UnmanagedTable();

		public void TranslateUnmanagedIds(int[] unmanagedIds, out int[] newComputerIds)
		{
			_unmanagedTable.TranslateUnmanagedIds(unmanagedIds, out newComputerIds);
		}
	}
}
