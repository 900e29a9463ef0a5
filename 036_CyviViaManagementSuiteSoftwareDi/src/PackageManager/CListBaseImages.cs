/*
 * Maps package types, view filters and toolbar actions to icon positions, and loads the package
 * icons into one shared image list. The PackageImages constants are positions in the bitmaps
 * array. ImageIndexFromType and ImageIndexFromFilter therefore return indices into the list that
 * LoadTreeViewImageList fills. That list is static and filled by the first call that finds it
 * empty; every caller then gets the same instance.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	/// <summary>
	/// Icon positions for file list entries: 0 for a folder, 1 for a file.
	/// </summary>
	public class FileListImages
	{
		public const int Directory =	0;
		public const int File =		1;
	}
	
	
	
	
	public class PackageImages 
	{
		public const int AllPackages = 0;
		public const int Macintosh = 1;
		public const int Batch = 4;
		public const int ESWD = 3;
		public const int GenericExe = 2;
		public const int MSI = 5;
		public const int MyPackagesGroup = 6;
		public const int PublicPackagesGroup = 7;
		public const int AllPackagesGroup = 8;
		public const int Linux = 9;
		public const int UserPackagesGroup= 10;
		public const int VirtualApplication= 11;
		public const int WindowsScriptApp = 12;
		public const int PowerShell = 13;

		/// <summary>
		/// A package group shown in a package tree takes the user packages group image.
		/// </summary>
		public enum ImageIndex
		{
			FolderIcon = UserPackagesGroup
		}

		/// <summary>
		/// Types with no case of their own get the All Packages icon at 0.
		/// </summary>
		internal static int ImageIndexFromType(TYPES type)
		{
			switch(type)
			{
				case TYPES.Linux:
					return PackageImages.Linux;
				case TYPES.Macintosh:
					return PackageImages.Macintosh;
				case TYPES.Batch:
					return PackageImages.Batch;
				case TYPES.ESWD:
					return PackageImages.ESWD;
				case TYPES.MSI:
					return PackageImages.MSI;
				case TYPES.GenericPC:
					return PackageImages.GenericExe;
				case TYPES.LDVirtualApp:
					return PackageImages.VirtualApplication;
				case TYPES.WindowsScript: 
					return PackageImages.WindowsScriptApp;
				case TYPES.PowerShellScript:
					return PackageImages.PowerShell;
				default:
					return PackageImages.AllPackages;
			}
		}

		internal static int ImageIndexFromType(int type)
		{
			return ImageIndexFromType((TYPES)type);
		}

		/// <summary>
		/// UserPackages shares the MyPackagesGroup icon at 6, not UserPackagesGroup at 10;
		/// unmatched filters get 0.
		/// </summary>
		internal static int ImageIndexFromFilter(VIEW_FILTERS filter)
		{
			switch(filter)
			{
				case VIEW_FILTERS.MyPackages:
					return PackageImages.MyPackagesGroup;
				case VIEW_FILTERS.PublicPackages:
					return PackageImages.PublicPackagesGroup;
				case VIEW_FILTERS.AllPackages:
					return PackageImages.AllPackagesGroup;
				case VIEW_FILTERS.UserPackages:
					return PackageImages.MyPackagesGroup;
				default:
					return PackageImages.AllPackages;
			}
		}

		// Load the the image list and return
		public static ImageList LoadTreeViewImageList()
		{
			// Returns the filled list as is; if every bitmap failed, the count stays 0 and the
			// next call tries loading again.
			if(viewImageList.Images.Count > 0)
				return viewImageList;

			// Fuchsia pixels are drawn transparent, and each image is scaled to 18 by 18 pixels.
			viewImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			viewImageList.TransparentColor = System.Drawing.Color.Fuchsia;
			viewImageList.ImageSize = new Size(18, 18);

			// Bitmaps are read from resources\softwaredistribution under the program's startup
			// folder.
			string path = Application.StartupPath+@"\resources\softwaredistribution\";
			
			// Images are added in array order, so an entry's position must equal its constant. A
			// file that fails to load is logged and skipped, and every later image then sits one
			// position below its constant.
			foreach(string bitmap in bitmaps)
				if (bitmap != "")
				{
                    try
                    {
                        using(Bitmap image = new Bitmap(path + bitmap)) viewImageList.Images.Add(new Bitmap(image));
                    }
                    catch (Exception ex)
                    {
                        RollingLog.Log(string.Format("Error loading bitmap {0}, {1}", path + bitmap, ex.ToString()));
                    }
				}

			return viewImageList;
		}

		// Bitmaps to be loaded into the imagelist for the package manager tree and list views.
		static readonly string[] bitmaps = new string[]
		{
			"swdAllPackages.bmp", 		// All packages for a core 0
			"swdApplePackage.bmp", 		// Macintosh Scripted package 1
			"swdExePackage.bmp", 		// Generic .exe file package 2
			"swdESWDPackage.bmp", 		// Enhanced .exe file package 3
			"swdBatchFilePackage.bmp",	// Batch file package 4
			"swdMSIPackage.bmp", 		// MSI package 5
			"MyPackages.bmp",			// Icon for MyPackages and the like 6
			"PublicPackages.bmp",			//7
			"AllPackages.bmp",			//8
			"swdLinuxPackage.bmp",		//9
			"AllPackages.bmp",			//10
			"virtualapp.bmp",			//11
			"swdWSHPkg.bmp",		//12
			"swdPowerShellPackage.bmp"	//13
		};

		// Used for all DALSALOR images
		static ImageList viewImageList = new ImageList();
	}

	/// <summary>
	/// Fixed positions of the toolbar button images; 8 has no constant here.
	/// </summary>
	public class ToolBarImages 
	{
		public const int DeleteButton =		0;
		public const int RefreshButton =	1;
		public const int NewButton =		2;
		public const int NewMacintosh =		3;
		public const int NewBatch =			4;
		public const int NewESWD =			5;
		public const int NewGenericExe =	6;
		public const int NewMSI =			7;
		public const int NewPowerShell = 9;
	}
}
