/*
 * Declares a dual COM interface for scopes: it resolves them all, lists their ids in an out array,
 * and tests whether a computer belongs to a given scope.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for IScopeApi.
	/// </summary>
	[Guid("4CE06886-7AFC-45ca-90F3-9F644EC526BB")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IScopeApi
	{
		bool ResolveAllScopes();
		bool GetAllScopes(out int[] scopeIds);
		bool IsMachineInScope(int scopeId, int computerIdn);
	}
}
