/*
 * Exposes the native scan library's cancel flag to managed callers.
 */
using System.Runtime.InteropServices;

namespace _DiscDll
{
	public class CbaDiscDll
	{		
		[DllImport("_cbadisc.dll")]
		public static extern void SetCancelScanFlag(bool bFlag);
	}
}
