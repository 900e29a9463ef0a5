/*
 * Reads the four-part version of an executable or library through the Windows version API. The
 * size query sizes a buffer, the info call fills it, and the root query returns a pointer into
 * that buffer. Any failed step or any exception returns false with all four parts left at zero.
 */
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class FileVersion
	{
		[DllImport("version.dll")]
		public static extern bool GetFileVersionInfo ( string sFileName, int handle, int size, byte[] infoBuffer	);
		[DllImport("version.dll")]
		public static extern int GetFileVersionInfoSize ( string sFileName, out int handle );
		[DllImport("version.dll")]
		public static extern unsafe bool VerQueryValue	( byte[] pBlock, string pSubBlock, out uint* pValue, out uint len );

		public FileVersion()
		{
		}


		public unsafe static bool  GetFileVersion( string path, out uint[] verArray )
		{
			verArray = new uint[4];
			for ( int i = 0; i < 4; i++ )
			{
				verArray[i] = 0;
			}

			try
			{
				int handle = 0;
				int size = FileVersion.GetFileVersionInfoSize( path, out handle );
				if ( size == 0 )
					return false;

				byte[] buffer = new byte[size];

				if ( !(FileVersion.GetFileVersionInfo( path, handle, size, buffer ) ) )
					return false;

				uint nLen = 0;
				uint* pBuf;

				fixed ( byte* pinned = buffer )
				{
					if ( !( VerQueryValue( buffer, "\\", out pBuf, out nLen ) ) )
						return false; 

					// Entries 2 and 3 of the fixed version block hold the high and low 32-bit halves,
					// each split into two 16-bit parts; for example, 0x00010002 becomes 1 and 2.
					verArray[0] = *(pBuf+2) >> 16;
					verArray[1] = *(pBuf+2) & ((uint)0x0000FFFF);
					verArray[2] = *(pBuf+3) >> 16;
					verArray [3] = *(pBuf+3) & ((uint)0x0000FFFF);
				}
			}

			catch
			{
				return false;
			}

			return true;
		}
	}
}
