/*
 * Holds a file's path, its hash and a nullable size, set through the constructor or directly.
 */
namespace CyviVia.SWD.Package.Data
{
	public class PackageFileInfo
	{
		public PackageFileInfo( string path, string hash, long? size )
		{
			this.Path = path;
			this.Hash = hash;
			this.Size = size;
		}

		public PackageFileInfo()
		{
		}

		public string Path;
		public string Hash;
		public long? Size;

	}
}
