/*
 * Builds a shared ImageList of inventory bitmaps and a lookup from item type names to those
 * bitmaps. Get lazily constructs the instance, which finds the bitmap folder and loads every .bmp
 * into the list, keyed by upper-case file name. It then loads type-to-file pairs from the database
 * and adds fixed entries. GetImageIndex chains both tables, from type name to file name to list
 * index, and returns -1 when either step misses. ClearImageList only drops the shared instance, so
 * the next Get rebuilds everything from disk and database.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Reflection;

namespace CyviVia.ManagementSuite.Database.Inventory
{
	/// <summary>
	/// Summary description for BNFImages.
	/// Wraps the BNF Images used to display inventory in the right view.
	/// </summary>
	public class BnfImages
	{
		private static BnfImages bnfImages = null;
		public static BnfImages Get()
		{
			if( bnfImages == null ) bnfImages = new BnfImages();
			return bnfImages;
		}

		/// <summary>
		/// Clear the ImageList to make it refresh from disk.
		/// </summary>
		public void ClearImageList()
		{
			// Instances already handed out keep their old lists; only later Get calls see a
			// rebuilt one.
			bnfImages = null;
		}

		/// <summary>
		/// .NET ImageList holding the images. Fed into a TreeView.
		/// </summary>
		ImageList imageList = new ImageList();

		/// <summary>
		/// Maps a BNF name (e.g. COMPUTER.DRIVE) to the index in our image list.
		/// </summary>
		private Hashtable imageTable = new Hashtable();

		/// <summary>
		/// HashTable with BNF (uppercase) as the key and gives back the image name (trim the bmp)
		/// as the result.
		/// </summary>
		private Hashtable bnfTable = new Hashtable();

		/// <summary>
		/// Loads the bitmaps from disk, putting them in the image list. 
		/// Creates the bnf-to-image table by loading it from the database.
		/// </summary>
		private BnfImages()
		{
			// Any exception during loading is swallowed. The instance then keeps whatever was
			// loaded before the failure, and lookups against missing data return -1.
			try
			{
				// First of all try the debug path for this config.
				string imagePath = Application.StartupPath + "\\resources\\inventory\\bmps";
				// Tries the startup path, the current directory, the application base directory
				// and this assembly's folder in turn. The first folder that exists is kept; if
				// none exists, the last candidate is used unchecked, and GetFiles then throws into
				// the catch below.
				if( Directory.Exists(imagePath) == false )
					imagePath = System.Environment.CurrentDirectory + "\\resources\\inventory\\bmps";
				if( Directory.Exists(imagePath) == false )
					imagePath = System.AppDomain.CurrentDomain.BaseDirectory + "\\resources\\inventory\\bmps";
				if( Directory.Exists(imagePath) == false )
					imagePath = Path.GetDirectoryName( System.Reflection.Assembly.GetAssembly( typeof(BnfImages) ).Location ) + "\\resources\\inventory\\bmps";

				// relative to the Bin folder to share with the server.
				Initialize( imagePath, CyviViaDatabase.Get().ConnectionString );
			}
			catch( Exception )
			{
			}
		}

		/// <summary>
		/// Loads the bitmaps from disk, putting them in the image list. 
		/// Creates the bnf-to-image table by loading it from the database.
		/// INTERNAL VERSION (FOR TESTING) SEVER MUST READ THE BITMAPS FROM THE DISK AS WELL.
		/// </summary>
		public BnfImages( string path, string connectionString )
		{
			// Unlike the private constructor, this constructor lets loading exceptions reach the
			// caller.
			Initialize( path, connectionString );
		}

		/// <summary>
		/// Loads the bitmaps and creates the BNFToImages Table.
		/// </summary>
		private void Initialize( string path, string connectionString )
		{
			// Every bitmap is scaled to 26 by 18 pixels in the list.
			imageList.ImageSize = new Size(26,18);
			ReadBitmapsFromDisk( path );
			bnfTable = GetBnfImages( connectionString );
			AddSpecialBnfs();
		}

		/// <summary>
		/// Helper function that reads in the bitmaps one at a time
		/// </summary>
		private void ReadBitmapsFromDisk( string path )
		{
			string [] filesInFolder = Directory.GetFiles( path, "*.bmp");
			foreach( string filePath in filesInFolder )
			{
				// Magenta pixels become transparent. The file name keeps its .BMP extension and is
				// upper-cased so it matches the upper-cased values from the database.
				int index;
				using( System.Drawing.Image image = System.Drawing.Image.FromFile( filePath ) )
					index = imageList.Images.Add( new Bitmap( image ), Color.Magenta );
				string fileName = Path.GetFileName( filePath ).ToUpper();
				imageTable.Add( fileName, index );
			}
		}

		/// <summary>
		/// Helper function that loads the BNFToImageNameTable
		/// </summary>
		public static Hashtable GetBnfImages( string connectionString )
		{
			Hashtable result = new Hashtable();
			CyviViaDatabase database = CyviViaDatabase.Get();
			System.Array data = database.IDal.GetObjectBitmapArray( connectionString );
			// The array holds type names in row 0 and bitmap file names in row 1, one pair per
			// column; columns with a null name are skipped.
			for( int i = 0; i < data.GetLength(1); i++ )
			{
				if( data.GetValue(0, i) != null )
				{
					// Dots become %, so "Computer.Drive" is stored as "COMPUTER%DRIVE". When two
					// names produce the same key, the first pair wins.
					string key = data.GetValue(0, i).ToString().Replace(".", "%").ToUpper();
					string value = data.GetValue(1, i).ToString().ToUpper();
					if( result.ContainsKey( key ) == false )
					{
						result.Add( key, value );
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Gets the index for the image of the specified BNF.
		/// </summary>
		/// <returns></returns>
		public int GetImageIndex( string key )
		{
			// The bitmap type is an alias for the real key for the bitmap lookup.
			string strKey = key.ToUpper();
			// A quoted key such as "Computer"."Drive" misses the direct lookup. It has its quoted
			// dot separator replaced by %, loses its outer quotes, and is tried again as
			// COMPUTER%DRIVE.
			if( bnfTable.Contains( strKey ) == false )
			{
				// Because can't replace \".\" with a ".", we used a wild card % for NT
				// So, if there is no straight lookup there may be a % lookup.
				strKey = strKey.Replace( "\".\"", "%" );
				// Each of these two lines drops one character, the surrounding quotes; the length
				// checks keep Substring from throwing on an empty key.
				strKey = strKey.Length > 0 ? strKey.Substring(1) : strKey;
				strKey = strKey.Length > 0 ? strKey.Substring(0,strKey.Length-1) : strKey;
				strKey = strKey.Replace( ".", "%" );

				if( bnfTable.Contains( strKey ) == false )
					return -1;
			}

			string value = bnfTable[strKey].ToString().ToUpper();
			// A mapping whose bitmap file was not found on disk also yields -1.
			if( imageTable.ContainsKey( value ) )
				return Convert.ToInt32( imageTable[value] );
			
			return -1;
		}

		/// <summary>
		/// Add on hard coded BNFs.
		/// </summary>
		private void AddSpecialBnfs()
		{
			// Hashtable.Add throws on an existing key, so the database must not supply these
			// names. The coprocessor key is removed first, so this entry always replaces whatever
			// the database mapped it to.
			bnfTable.Add( "INT", "BINARY.BMP" );
			bnfTable.Add( "CHAR", "TEXT.BMP" );
			bnfTable.Add( "NCHAR", "TEXT.BMP" );
			bnfTable.Add( "VARCHAR", "TEXT.BMP" );
			bnfTable.Add( "NVARCHAR", "TEXT.BMP" );
			bnfTable.Add( "DATETIME", "DATE.BMP" );
			bnfTable.Add( "OBJECT", "OBJECT.BMP" );
			bnfTable.Remove( "COMPUTER%COPROCESSOR" );
			bnfTable.Add( "COMPUTER%COPROCESSOR", "COPROC.BMP" );
		}

		/// <summary>
		/// Returns the ImageList so the callee can use this as the UI Image Source.
		/// </summary>
		public ImageList Images
		{
			get
			{
				return imageList;
			}
		}

	}
}
