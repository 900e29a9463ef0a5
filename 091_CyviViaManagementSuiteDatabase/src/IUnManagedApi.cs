/*
 * Declares one dual COM call that maps an array of unmanaged ids to computer ids, returned through
 * an out array, with a bool for success.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for IUnManagedApi.
	/// </summary>
	[Guid("D11EA047-6722-4404-8D80-563A04A80BEC")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IUnManagedApi
	{
		bool TranslateUnManagedIds(
			int[] unManagedIds,
			out int[] computerIds);
	}
}
