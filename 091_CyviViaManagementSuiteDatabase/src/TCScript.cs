/*
 * Declares TCScript, a COM-visible record of one script with integer ids and flags, and with
 * FileName and Description marshaled as BSTRs.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{
    [ComVisible(true)]
	public struct TCScript 
	{
		public int				Script_Idn;
		public int				ScriptType;
		[MarshalAs(UnmanagedType.BStr)]
		public string			FileName;
		[MarshalAs(UnmanagedType.BStr)]
		public string			Description;
		public int				ConsoleUser_Idn;
		public int				Private;
	}
}
