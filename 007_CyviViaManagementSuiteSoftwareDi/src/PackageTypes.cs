/*
 * Describes package types and loads the packages of one type from the package data layer. Static
 * helpers turn a TYPES value into a localized name, a definition XML file name, a file-dialog
 * filter and a compatibility group. GetTypes builds one PackageTypes object per supported type and
 * can sort them by name through CompareTo. Each instance wraps a Package data table for one
 * connection string and caches an EPackage array. The Filter, ConsoleUserIdn and CustomGroupIdn
 * setters and Refresh mark that cache stale, and GetPackageCount, GetPackage, GetPackageTurbo and
 * GetPackages reload it through LoadIfNeeded on their next call.
 */
using System;
using System.Collections;
using System.Data;

using CyviVia.SWD.Package.Data;
using L10n = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	//
	// PackageType
	//
	//	Sorted list of package types with associated helper methods.
	//
	public class PackageTypes : System.IComparable
	{
		//
		// CompareTo
		//
		public int CompareTo( object obj )
		{
			// Orders by the localized display name, so the order that GetTypesSorted returns
			// depends on the current language; comparing with anything that is not a PackageTypes
			// throws.
			if ( obj is PackageTypes )
			{
				PackageTypes pt = (PackageTypes) obj;
            
				return Name.CompareTo( pt.Name );
			}
			else throw new ArgumentException( "object is not a PackageTypes class" );
		}

		//
		// PackageTypeName
		//
		public static string PackageTypeName( TYPES type )
		{
			switch ( type )
			{
				// ALL and ALL_LDSM share one label, so objects built for the two show the same
				// name and compare as equal.
				case TYPES.ALL:
				case TYPES.ALL_LDSM:
					return L10n.GetString("Package.All");
				
				case TYPES.MACINTOSH:
					return L10n.GetString("Package.Macintosh");
				
				case TYPES.LINUX:
					return L10n.GetString("Package.Linux");
				
				case TYPES.MSI:
					return L10n.GetString("Package.MSI");
				
				case TYPES.ESWD:
					return L10n.GetString("Package.ESWD");
				
				case TYPES.GENERIC_EXE:
					return L10n.GetString("Package.GenericExe");
				case TYPES.BATCH_FILE:
					return L10n.GetString("TreeNode.BatchFile");
				case TYPES.THINSTALL:
					return L10n.GetString("Package.Thinstall");
				case TYPES.WINDOWS_SCRIPT:
					return L10n.GetString("Package.WindowsScript");
				case TYPES.POWERSHELL:
					return L10n.GetString("Package.PowerShell");
				// Types without a case, such as UNKNOWN, get an empty name, and that empty name
				// also flows into PackagePropertiesTitle.
				default:
					return "";

			}
		}

		public static string PackageTypeXMLFile( TYPES type )
		{
			switch ( type )
			{
				case TYPES.LINUX:
					return "SWD.Package.Linux.xml";
						
				case TYPES.MACINTOSH:
					return "SWD.Package.Macintosh.xml";

				case TYPES.MSI:
					return "SWD.Package.MSI.xml";
				
				case TYPES.ESWD:
					return "SWD.Package.ESWD.xml";
				
				case TYPES.GENERIC_EXE:
					return "SWD.Package.GenericExe.xml";
				case TYPES.BATCH_FILE:
					return "SWD.Package.BATFile.xml";
				case TYPES.THINSTALL:
					return "SWD.Package.Virtual.xml";
				case TYPES.WINDOWS_SCRIPT:
					return "SWD.Package.WindowsScript.xml";
				case TYPES.POWERSHELL:
					return "SWD.Package.PowerShell.xml";
				// ALL, ALL_LDSM and UNKNOWN have no definition file and get an empty string.
				default:
					return "";

			}

		}

		public static string PackageFileFilter( TYPES type )
		{
			switch ( type )
			{
				case TYPES.MACINTOSH:
					return "*.dmg;*.hqx;*.tar;*.gz;*.zip;*.arc;*.uu;*.z;*.bin;*.sit;*.bzip;*.sitx;*.img;*.smi;*.sea;*.sh;*.workflow;*.app;*.osd;*.ldd;*.ldpatch";
						
				case TYPES.LINUX:
					return "*.rpm";

				case TYPES.MSI:
					return "*.msi";
				
				// ESWD and GENERIC_EXE fall through to the same filter; THINSTALL returns the same
				// pattern from its own case.
				case TYPES.ESWD:
				case TYPES.GENERIC_EXE:
					return "*.exe";
				case TYPES.BATCH_FILE:
					return "*.bat;*.cmd";
				case TYPES.THINSTALL:
					return "*.exe";
				case TYPES.WINDOWS_SCRIPT:
					return "*.vbs;*.js";
				case TYPES.POWERSHELL:
					return "*.ps1";
				default:
					return "";

			}

		}

		// An [OR-able] array of types supported as packages in managementsuite
		protected static TYPES[] _managementSuiteSupportedTypes = new TYPES[] {
			TYPES.MSI,
			TYPES.ESWD,
			TYPES.GENERIC_EXE,
			TYPES.BATCH_FILE,
			TYPES.MACINTOSH,
			TYPES.LINUX,
			TYPES.THINSTALL,
			TYPES.WINDOWS_SCRIPT,
			TYPES.POWERSHELL
		};

		/// <summary>
		/// Holds the management suite list without MACINTOSH and WINDOWS_SCRIPT; the ALL_LDSM
		/// queries in LoadUnfilteredPackages and LoadUserPackages also use it.
		/// </summary>
		protected static TYPES[] _serverManagerSupportedTypes = new TYPES[] {
			TYPES.MSI,
			TYPES.ESWD,
			TYPES.GENERIC_EXE,
			TYPES.BATCH_FILE,
			TYPES.LINUX,
			TYPES.THINSTALL,
			TYPES.POWERSHELL
		};
		
		/// <summary>
		/// Picks the server manager list when serverManager is true, builds one instance per type,
		/// each with its own data table, and sorts through CompareTo only when sorted is true;
		/// every public overload routes here.
		/// </summary>
		protected static PackageTypes[] GetTypes( string connectionString, bool serverManager, bool sorted )
		{
			TYPES[] useTypes = _managementSuiteSupportedTypes;
			if (serverManager)
				useTypes = _serverManagerSupportedTypes;

			ArrayList list = new ArrayList();

			foreach( TYPES type in useTypes )
				list.Add( new PackageTypes( connectionString, type ) );

			if ( sorted )
				list.Sort();

			return (PackageTypes[])list.ToArray( typeof(PackageTypes) );

		}

		//
		// GetTypes
		//
		public static PackageTypes[] GetTypes( string connectionString, bool serverManager )
		{
			return GetTypes( connectionString, serverManager, false );
		}

		public static PackageTypes[] GetTypes( string connectionString )
		{
			return GetTypes( connectionString, false, false );
		}

		//
		// GetTypesSorted
		//
		public static PackageTypes[] GetTypesSorted( string connectionString, bool serverManager)
		{
			return GetTypes( connectionString, serverManager, true );
		}

		public static PackageTypes[] GetTypesSorted( string connectionString )
		{
			return GetTypes( connectionString, false, true );
		}

		// Types have been divided into classes of compatibility.  A package of one type can just be
		// exchanged with another type in that 'group'.  
		private static System.Collections.ArrayList windowsPkgTypes = new System.Collections.ArrayList(new TYPES[] {
				TYPES.BATCH_FILE, 
				TYPES.ESWD, 
				TYPES.GENERIC_EXE, 
				TYPES.MSI,
				TYPES.THINSTALL,
				TYPES.WINDOWS_SCRIPT,
				TYPES.POWERSHELL
		});

		private static System.Collections.ArrayList linuxPkgTypes = new System.Collections.ArrayList(new TYPES[] { TYPES.LINUX });
		private static System.Collections.ArrayList macintoshPkgTypes = new System.Collections.ArrayList(new TYPES[] { TYPES.MACINTOSH });
		
		// Actual wrapped types for compatible packages
		public static System.Collections.ArrayList WindowsTypes
		{
			get { return windowsPkgTypes; }
		}
		public static System.Collections.ArrayList LinuxTypes
		{
			get { return linuxPkgTypes; }
		}
		public static System.Collections.ArrayList MacintoshTypes
		{
			get { return macintoshPkgTypes; }
		}
		
		// Function to determine if two types are compatible.
		public static bool AreTypesCompatible(TYPES first, TYPES second)
		{
			// The group is chosen by first; a type that is in no group, such as ALL or UNKNOWN, is
			// compatible with nothing, not even with itself.
			if(WindowsTypes.Contains(first)) return WindowsTypes.Contains(second);
			if(LinuxTypes.Contains(first)) return LinuxTypes.Contains(second);
			if(MacintoshTypes.Contains(first)) return MacintoshTypes.Contains(second);
			return false;
		}

		public static string PackagePropertiesTitle( TYPES type )
		{
			// The localized format string gets the type's display name as its single argument.
			return String.Format(L10n.GetString("Package.Properties.TitleFormat"), PackageTypeName( type ) );
		}

		// Private comparer class for sorting purposes.
		private class PkgNameComparer : System.Collections.IComparer
		{
			int System.Collections.IComparer.Compare(object x, object y)
			{
				Package pkgx = x as Package;
				Package pkgy = y as Package;
				// Both items must be Package objects; GetPackages puts only Package objects into
				// the list it sorts with this comparer.
				return pkgx.Name.CompareTo(pkgy.Name);
			}
		}

		/// <summary>
		/// Starts true so that the first access loads. The filter setters and Refresh set it back
		/// to true, and LoadIfNeeded clears it.
		/// </summary>
		private bool _bReload = true;
		private CyviVia.SWD.Package.Data.Package	_packageTable;
		private CyviVia.SWD.Package.Data.EPackage[] _packages;

		private string	_name;
		private TYPES	_type;

		private VIEW_FILTERS _filter;
		private int	_customGroupIdn;
		private int	_consoleUserIdn;

		//
		// Constructor
		// 
		public PackageTypes( string connectionString, TYPES type )
		{
			_packageTable = new CyviVia.SWD.Package.Data.Package( connectionString );
			_name = PackageTypeName( type );
			_type = type;

		}

		public PackageTypes( string connectionString )
		{
			_packageTable = new CyviVia.SWD.Package.Data.Package( connectionString );
			_name = "";
			// An instance built this way has type UNKNOWN and an empty name, so an unfiltered load
			// queries LoadPackages with the number of UNKNOWN.
			_type = TYPES.UNKNOWN;
		}

		//
		// Name ( read-only )
		//
		public string Name
		{
			get { return _name; }
		}

		//
		// Type ( read-only )
		//
		public TYPES Type
		{
			get { return _type; }
		}

		public VIEW_FILTERS Filter
		{
			get { return _filter; }
			set
			{
				// Changing a filter input only marks the cache stale; the query runs on the next
				// call that goes through LoadIfNeeded.
				_filter = value;
				_bReload = true;
			}
		}

		public int ConsoleUserIdn
		{
			get {  return _consoleUserIdn; }
			set
			{
				_consoleUserIdn = value;
				_bReload = true;
			}
		}

		public int CustomGroupIdn
		{
			get { return _customGroupIdn; }
			set
			{
				_customGroupIdn = value;
				_bReload = true;

			}
		}

		private int[] ConvertTypeArrayToIntArray(TYPES[] types)
		{
			// Converts enum values to their underlying integers for the data layer; null stays
			// null.
			if(types == null) return null;
			int[] retVal = new int[types.Length];
			for(int i=0;i<types.Length;++i)
			{
				retVal[i] = (int) types[i];
			}
			return retVal;
		}

		private EPackage[] LoadUnfilteredPackages()
		{
			// ALL asks for every package, ALL_LDSM asks only for the server manager types, and any
			// other value asks for packages of exactly that type.
			if (TYPES.ALL == Type)
			{
				return _packageTable.LoadAllPackages();
			}
			else if (TYPES.ALL_LDSM == Type)
			{
				return _packageTable.LoadPackagesByType (ConvertTypeArrayToIntArray(_serverManagerSupportedTypes));
			}
			else
			{
				return _packageTable.LoadPackages((int)Type);
			}
		}

		private EPackage[] LoadUserPackages(int[] userIds)
		{
			// A CustomGroupIdn of 0 means no group restriction; any other value is passed on to
			// each query as an extra argument.
			if (0 == CustomGroupIdn)
			{
				switch (Type)
				{
					case TYPES.ALL:
						return _packageTable.LoadAllPackages(userIds);
					case TYPES.ALL_LDSM:
						return _packageTable.LoadPackagesByType (userIds, ConvertTypeArrayToIntArray(_serverManagerSupportedTypes));
					default:
						return _packageTable.LoadPackages(userIds, (int)Type);
				}
			}
			else
			{
				switch (Type)
				{
					case TYPES.ALL:
						return _packageTable.LoadAllPackages(userIds, CustomGroupIdn);
					case TYPES.ALL_LDSM:
						return _packageTable.LoadPackagesByType (userIds, ConvertTypeArrayToIntArray(_serverManagerSupportedTypes), CustomGroupIdn);
					default:
						return _packageTable.LoadPackages(userIds, (int)Type, CustomGroupIdn);
				}
			}
		}

		private void LoadIfNeeded()
		{
			if (!_bReload)
				return;

			// The flag is cleared before the query runs. The catch block below sets it back and
			// rethrows, so a failed load is tried again on the next access instead of being
			// treated as loaded.
			_bReload = false;

			try
			{
			switch (Filter)
			{
				case VIEW_FILTERS.Unfiltered:
					_packages = LoadUnfilteredPackages();
					break;

				case VIEW_FILTERS.My:
				case VIEW_FILTERS.User:
					// My and User both load by the console user's id, so ConsoleUserIdn must be
					// set before either filter is used.
					_packages = LoadUserPackages(new int [] { ConsoleUserIdn });
					break;

				case VIEW_FILTERS.Public:
					_packages = LoadUserPackages(new int [] { 1 });
					break;

				case VIEW_FILTERS.All:
					// All combines the console user's id with the same fixed id 1 that the Public
					// filter passes.
					_packages = LoadUserPackages(new int [] { ConsoleUserIdn, 1 });
					break;

				case VIEW_FILTERS.NonPublished:
					// NonPublished ignores Type and CustomGroupIdn and loads every non-published
					// package.
					_packages = _packageTable.GetAllNonPublishedPackages();
					break;

				default:
					// An unrecognized filter loads nothing and leaves the cache stale, so
					// _packages keeps whatever it held and the next call tries again.
					_bReload = true;
					break;
			}
			}
			catch
			{
				_bReload = true;
				throw;
			}
		}
		
		protected Package[] FromPackageDataTurbo( EPackage[] packageDatas )
		{
			// Converts each data row with the table's own connection string and keeps the input
			// order; FromPackageData below does the same with the full conversion instead of the
			// Turbo one.
			Package[] packages = new Package[packageDatas.Length];
			
			for ( int index=0; index < packageDatas.Length; index++ )
				packages[index] = Package.FromPackageDataTurbo( _packageTable.ConnectionString, packageDatas[index] );
	
			return packages;
		}


		protected Package[] FromPackageData( EPackage[] packageDatas )
		{
			Package[] packages = new Package[packageDatas.Length];
			
			for ( int index=0; index < packageDatas.Length; index++ )
				packages[index] = Package.FromPackageData( _packageTable.ConnectionString, packageDatas[index] );
	
			return packages;
		}


		
		//
		// LoadPackages
		//
		public Package[] LoadPackages()
		{
			try
			{
				// Queries by Type directly without the cache, so Filter, ConsoleUserIdn and
				// CustomGroupIdn have no effect here.
				return FromPackageData( _packageTable.LoadPackages( (int) Type ) );
			}
			catch{ throw; }
		}

		//
		// LoadPackages
		//
		public Package[] LoadPackages( int userIdn )
		{
			try
			{
				return FromPackageData( _packageTable.LoadPackages( new int[] { userIdn }, (int) Type ) );
			}
			catch{ throw; }
		}

		public Package[] LoadAllPackagesTurbo()
		{
			// The Turbo loaders also bypass the cache, and they ignore Type as well.
			return FromPackageDataTurbo( _packageTable.LoadAllPackagesTurbo() );
		}

		public Package[] LoadPublicPackagesTurbo()
		{
			return FromPackageDataTurbo( _packageTable.LoadPackagesTurboByUser(1) );
		}

		//
		// LoadAllPackages
		//
		public Package[] LoadAllPackages()
		{
			try
			{
				return FromPackageData( _packageTable.LoadAllPackages() );
			}
			catch{ throw; }
		}

		public int GetPublishingRootGroupIdn()
		{	
			try
			{
				// Any exception from the query is swallowed and 0 is returned, so a caller cannot
				// tell a failure from a root id of 0.
				return _packageTable.GetPublishingRootGroupIdn();
			}
			catch{}

			return 0;
		}


		public int GetPackageCount()
		{
			LoadIfNeeded();
			// A load that returned null, or an unrecognized filter with nothing loaded yet, counts
			// as zero packages.
			return _packages == null ? 0 : _packages.Length;
		}

		public Package GetPackage(int index)
		{
			LoadIfNeeded();
			// An index out of range returns null instead of throwing; indexes follow the order
			// that the data layer returned.
			if ((index < 0) || (index >= GetPackageCount())) return null;
			return Package.FromPackageData(_packageTable.ConnectionString,_packages[index]);
		}

		public Package GetPackageTurbo(int index)
		{
			LoadIfNeeded();
			if ((index < 0) || (index >= GetPackageCount())) return null;
			return Package.FromPackageDataTurbo(_packageTable.ConnectionString,_packages[index]);
		}

		public ArrayList GetPackages(string connectionString)
		{
			ArrayList pkgList = new ArrayList();
			LoadIfNeeded();
			// Converts with the connectionString argument rather than the table's, then sorts by
			// package name with PkgNameComparer, so the order can differ from the index order that
			// GetPackage uses.
			foreach (EPackage gPkg in _packages)
			{
				pkgList.Add(Package.FromPackageDataTurbo(connectionString,gPkg));
			}

			IComparer comparer = new PkgNameComparer();
			pkgList.Sort(comparer);
			
			return pkgList;
		}
		
		//
		// Refresh
		//
		public void Refresh()
		{
			// Only marks the cache stale; nothing is queried until a count or a package is next
			// asked for.
			_bReload = true;
		}

		//
		// ToString
		//
		public override string ToString()
		{
			return Name;
		}

		public static int[] GetUnhashedPackageIds(string connectionString)
		{
			// Passes straight through to the static data-layer call, so it needs no instance or
			// type.
			return CyviVia.SWD.Package.Data.Package.GetUnhashedPackageIds(connectionString);
		}

	}
}
