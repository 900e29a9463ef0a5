/*
 * Hands unmanaged ids to UnManagedApi and returns, through the out array, the computer ids it
 * translates them into.
 */
using System.Data.OleDb;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class UnmanagedTable
	{
	     public void TranslateUnmanagedIds( int[] unmanagedIds, out int[] newComputerIds )
	     {
                UnManagedApi api = new UnManagedApi();
                api.TranslateUnManagedIds( unmanagedIds, out newComputerIds );
		}
	}
}
