/*
 * Writes a zip archive to a newly created file: each AddFile call buffers a whole stream in memory
 * and stores it as the next entry, and Dispose closes the zip output stream once all entries are
 * added.
 */
using System;
using System.IO;
using CyviVia.ManagementSuite.Database;
using ICSharpCode.SharpZipLib.Zip;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class ZipFile : IDisposable
	{
		private ZipOutputStream zipStream;
		private bool disposed;

		public ZipFile( string fileName )
		{
			zipStream = new ZipOutputStream( File.Create( fileName ) );
		}

		~ZipFile()
		{
			try
			{
				Dispose( false );
			}
			catch ( Exception e )
			{
				RollingLog.Log( e.ToString() );
			}
		}

		public void AddFile( Stream fileStream, string fileName )
		{
			// Put the file in the zip archive:
			fileStream.Position = 0;
			int count = (int) fileStream.Length;
			byte[] content = new byte[count];

			int read;
			int offset = 0;
			// Read may return fewer bytes than asked, so reading continues until it returns 0; the
			// stream must be seekable and its Length must fit in an int.
			while ((read = fileStream.Read( content, offset, count - offset)) > 0)
			{
				offset += read;
			}

			ZipEntry ze = new ZipEntry( fileName );
			this.zipStream.PutNextEntry( ze );
			this.zipStream.Write( content, 0, count );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		private void Dispose( bool disposing )
		{
			if ( !disposed )
			{
				if( disposing )
				{
					// Only an explicit Dispose closes the zip stream; the finalizer path leaves
					// managed objects alone and just sets the flag.
					zipStream.Dispose();
				}
				disposed = true;
			}
		}
	}
}
