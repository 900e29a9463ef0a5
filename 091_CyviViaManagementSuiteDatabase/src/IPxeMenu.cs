/*
 * Declares a dual COM interface for boot menu items. Adding an item returns an int, deleting one
 * takes an idn, and FindFirstItem and FindNextItem walk the items. PxeMenuItem carries the ids
 * plus the BSTR name and guid strings that these calls pass.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Interface for exposing Preboot eXecution Environment (PXE) menus to the core.
	/// The implementation is hidden from the core as we could de-couple it
	/// and make it extensible through this interface alone.
	/// </summary>
	[Guid("12E2C586-82F0-4d26-9A3E-C680592A0272")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPxeMenu
	{
		int AddItem(PxeMenuItem item);
		bool DeleteItem(int idn);
		bool FindFirstItem(out PxeMenuItem item);
		/// <summary>
		/// FindNextItem takes no position argument, so the walk state lives in the implementing
		/// object and FindFirstItem must be called first.
		/// </summary>
		bool FindNextItem(out PxeMenuItem item);
	}

	/// <summary>
	/// PxeMenuItem
	/// </summary>
	[ComVisible(true)]
	public struct PxeMenuItem
	{
		public int idn; // the database ID number of the menu
		public int parentIdn; // a menu or sub menu can have a parent which is a menu or sub menu
		[MarshalAs(UnmanagedType.BStr)]
		public string name; // display name of the menu
		[MarshalAs(UnmanagedType.BStr)]
		public string guid; // a corrolation between this database object and an on-disk entity
	};

}
