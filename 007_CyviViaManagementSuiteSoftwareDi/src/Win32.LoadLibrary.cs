/*
 * Flags of kernel32's LoadLibraryEx that the package code passes (Windows' numbers).
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public partial class Win32
	{
		public enum LOAD_LIBRARY : uint
		{
			LOAD_LIBRARY_AS_DATAFILE = 0x2
		}
	}
}
