/*
 * Declares a dual COM interface for reading the inventory schema: the child classes and attributes
 * of a class, translation of internal names, per-attribute change notification, and IDs and
 * image-list entries keyed by bnf strings.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for IInventorySchema.
	/// </summary>
	[Guid("311827E8-753E-4fcc-BFE1-56BAF453AAE2")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IInventorySchema
	{
		IntPtr GetInventoryImageList();

		int GetInventoryImageIndex(string bnf);

		/// <summary>
		/// Child names come back in a COM SAFEARRAY through the out parameter, and the bool reports
		/// whether the call succeeded.
		/// </summary>
		bool GetChildClasses(
			string className,
			[MarshalAs(UnmanagedType.SafeArray)]out Array subClasses);

		bool GetChildAttributes(
			string className,
			[MarshalAs(UnmanagedType.SafeArray)] out Array attributes);

		string TranslateInternalName(
			string componentName,
			string attributeName);

		bool SetClassAttributeNotifyOnChange(
			string componentBnf,
			string attributeBnf,
			long lNotify);

		long GetBnfIDFromBnf(
			string componentBnf,
			string attributeName);

	}
}
