/*
 * Finds CMM nodes in an IP range through a native library that is loaded from an install path
 * stored in the registry, and copies each result into a managed NodeInfo array. Callers fill
 * StartAddr and EndAddr, which also creates them, and then call DoDiscover. DoDiscover loads the
 * library, runs the native scan with a uniquely named event, reads each node's native record one
 * index at a time, releases the native results and unloads the library. Results are read through
 * DiscoveredNodes and DiscoveredNodeCount, and StringAddrToUint32 turns dotted text into a 32-bit
 * value.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace _DiscDll
{
	public class CMMDiscovery
	{
		/// <summary>
		/// Created on first access. DoDiscover does nothing until both StartAddr and EndAddr have
		/// been read at least once.
		/// </summary>
		public umNetAddress StartAddr
		{
			get
			{
				if ( _startAddr == null )
				{
					_startAddr = new umNetAddress ();
				}
				return _startAddr;
			}
		}
		public umNetAddress EndAddr
		{
			get
			{
				if ( _endAddr == null )
				{
					_endAddr = new umNetAddress ();
				}
				return _endAddr;
			}
		}
		/// <summary>
		/// Returns 0 before any discovery without allocating anything, whereas DiscoveredNodes
		/// allocates an empty array in that case.
		/// </summary>
		public int DiscoveredNodeCount
		{
			get
			{
				if ( _discoveredNodes == null )
				{
					return 0;
				}
				return _discoveredNodes.GetLength( 0 );
			}
		}
		public NodeInfo[] DiscoveredNodes
		{
			get
			{
				if ( _discoveredNodes == null )
				{
					_discoveredNodes = new NodeInfo[0];
				}
				return _discoveredNodes;
			}
		}

		protected umNetAddress _startAddr;
		protected umNetAddress _endAddr;
		/// <summary>
		/// Holds one slot for each node the native scan reports, and a slot stays null when its
		/// record could not be read.
		/// </summary>
		protected NodeInfo[] _discoveredNodes;

		#region DLL STUFF
		/// <summary>
		/// These entry points name the library without a path. LoadDiscoveryDLL loads it from the
		/// install folder first, so Windows binds them to that already loaded module.
		/// </summary>
		[DllImport( "ndeCMM.dll", CharSet = CharSet.Auto )]
		public static extern int DiscoverCMM( [MarshalAs( UnmanagedType.LPStruct ), In] umNetAddress startIPAddr, [MarshalAs( UnmanagedType.LPStruct ), In] umNetAddress endIPAddr, IntPtr hObject );
		
		[DllImport( "ndeCMM.dll", CharSet = CharSet.Auto )]
		public static extern bool GetCMMInfo( IntPtr NodeData, int index );

		[DllImport( "ndeCMM.dll", CharSet = CharSet.Auto )]
		public static extern void ExitCMMInfo();

		[DllImport( "kernel32.dll", CharSet = CharSet.Auto )]
		public static extern IntPtr LoadLibrary( string lpFileName );

		[DllImport( "kernel32.dll", CharSet = CharSet.Auto )]
		public static extern bool FreeLibrary( IntPtr lib );

		[DllImport( "Kernel32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr CreateEvent( IntPtr lpEventAttributes, 
													   [MarshalAs(UnmanagedType.Bool)] bool bManualReset,
														[MarshalAs(UnmanagedType.Bool)] bool bInitialState, 
														string lpName );

		[DllImport( "Kernel32.dll", CharSet = CharSet.Auto)]
		private static extern bool CloseHandle( IntPtr hObject );
		#endregion

		public CMMDiscovery()
		{
		}
		/// <summary>
		/// Marshaled as a pointer to a sequential structure: one address-type byte, then three
		/// padding bytes under 4-byte packing, then the 32-bit address, for 8 bytes in all.
		/// </summary>
		[ StructLayout( LayoutKind.Sequential, Pack = 4) ] 
		public class umNetAddress
		{
			public umNetAddress()
			{
			}
			public byte addrType;
			public UInt32 addrIP;
		}
		/// <summary>
		/// Must match the native record byte for byte. The strings are fixed-size in-place
		/// character buffers whose SizeConst counts the terminator, and sEID is exactly the 16
		/// bytes the Guid constructor requires.
		/// </summary>
		[ StructLayout( LayoutKind.Sequential, Pack = 8) ] 
		public struct umNDECMMINFO
		{			
			[MarshalAs( UnmanagedType.ByValArray, SizeConst = 16 )]
			public byte[] sEID;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 64 )]
			public string szEModel;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 128 )]
			public string szEFRU;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 128 )]
			public string szEType;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
			public string szESerialNumber;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 128 )]
			public string szFRU;
			/// <summary>
			/// A formatted class used as a field is embedded in place rather than stored as a
			/// pointer.
			/// </summary>
			public umNetAddress naIPAddr;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 33 )]
			public string szName;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 32 )]
			public string SerialNumber;
			public UInt16 usSLIMPort;
			public byte bySlot;
			public UInt16 usSNMPPort;
			public UInt16 usTelnetPort;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 128 )]
			public string szType;
			[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 256 )]
			public string szWebURL;
		}
		public class NodeInfo
		{
			public System.Net.IPAddress IPAddr
			{
				get { return _ipAddr; }
				set { _ipAddr = value; }
			}

			public int SNMPPort
			{
				get { return _snmpPort; }
				set { _snmpPort = value; }
			}
			public string Name
			{
				get { return _name; }
				set { _name = value; }
			}
			public Guid guid
			{
				get { return _guid; }
				set { _guid = value; }
			}
			public string SerialNumber
			{
				get { return _serialNumber; }
				set { _serialNumber = value; }
			}
			public string Type
			{
				get { return _type; }
				set { _type = value; }
			}
			public string eType
			{
				get { return _eType; }
				set { _eType = value; }
			}
			public string eModel
			{
				get { return _eModel; }
				set { _eModel = value; }
			}

			public int SLIMPort
			{
				get { return _slimPort; }
				set { _slimPort = value; }
			}

			protected System.Net.IPAddress _ipAddr;
			/// <summary>
			/// Ports default to -1 and strings to empty, so a node whose record was never filled
			/// has no null strings.
			/// </summary>
			protected int _snmpPort = -1;
			protected int _slimPort = -1;
			protected string _name = "";
			protected Guid _guid = Guid.Empty;
			protected string _serialNumber = "";
			protected string _type = "";
			protected string _eType = "";
			protected string _eModel = "";
		}
		/// <summary>
		/// Loads the native library once and keeps the handle. The install folder is read from one
		/// registry key, falling back to an older one, and the file name is appended directly, so
		/// the stored path must end with a separator. Returns false when either key, the value or
		/// the load is missing.
		/// </summary>
		public bool LoadDiscoveryDLL()
		{
			if ( _ndeCMMlib == IntPtr.Zero )
			{
				RegistryKey ldmgmt = Registry.LocalMachine;
				RegistryKey ldmSetup = ldmgmt.OpenSubKey( @"SOFTWARE\CyviVia\ManagementSuite\Setup");
				if ( ldmSetup == null ) // Could be old Ldiscan so try the old path
					ldmSetup = ldmgmt.OpenSubKey( @"SOFTWARE\CyviVia\ServerManager\Setup" );
				if ( ldmSetup != null )
				{
					Object path = ldmSetup.GetValue("LdmainPath");
					ldmSetup.Close();
					if ( path != null )
					{
						string dll = path.ToString() + "ndeCMM.dll";
						_ndeCMMlib = LoadLibrary( dll );
					}
				}
			}
			return _ndeCMMlib != IntPtr.Zero;
		}

		public bool UnloadDiscoveryDLL()
		{
			bool freed = false;
			if ( _ndeCMMlib != IntPtr.Zero )
			{
				freed = FreeLibrary( _ndeCMMlib );
				// The handle is cleared only when the free succeeds, so a failed free can be tried
				// again.
				if ( freed )
				{
					_ndeCMMlib = IntPtr.Zero;
				}
			}
			return freed;
		}

		protected IntPtr _ndeCMMlib = IntPtr.Zero;

		public void DoDiscover()
		{
			if ( _startAddr == null || _endAddr == null )
			{
				return;
			}
			_discoveredNodes = null;
			if ( LoadDiscoveryDLL() )
			{
				// A GUID in the name makes each run's event unique; the event is manual-reset,
				// starts unsignaled, and its handle is closed as soon as the scan returns its node
				// count.
				string objName = "CYVIVIA.CMMDISCOVERY." + Guid.NewGuid().ToString( "N" );
				IntPtr hDiscover = CreateEvent( IntPtr.Zero, true, false, objName );
				int nodeCount = 0;
				if ( hDiscover != IntPtr.Zero )
				{
					nodeCount = DiscoverCMM( _startAddr, _endAddr, hDiscover );
					CloseHandle( hDiscover );
				}

				if ( nodeCount > 0 )
				{
					_discoveredNodes = new NodeInfo[nodeCount];
                    // One zeroed, pointer-sized slot, into which GetCMMInfo writes the address of
                    // the native record for the requested index.
                    IntPtr resultArray = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(IntPtr)));
					Marshal.WriteIntPtr( resultArray, IntPtr.Zero );
				
					for ( int i = 0; i < nodeCount; i++ )
					{
						if ( GetCMMInfo( resultArray, i ) )
						{
							IntPtr realResultPtr = Marshal.ReadIntPtr( resultArray );
							if ( realResultPtr != IntPtr.Zero )
							{
								// PtrToStructure copies the record into managed memory, so the
								// native buffer is no longer needed once ExitCMMInfo runs.
								umNDECMMINFO realResult = (umNDECMMINFO)Marshal.PtrToStructure( realResultPtr, typeof( umNDECMMINFO ) );
								_discoveredNodes[i] = new NodeInfo();
								_discoveredNodes[i].guid = new System.Guid( realResult.sEID );
								_discoveredNodes[i].Name = realResult.szName;
								_discoveredNodes[i].SerialNumber = realResult.szESerialNumber;
								_discoveredNodes[i].SNMPPort = realResult.usSNMPPort;
								_discoveredNodes[i].SLIMPort = realResult.usSLIMPort;
								_discoveredNodes[i].IPAddr = new System.Net.IPAddress( realResult.naIPAddr.addrIP );
								_discoveredNodes[i].Type = realResult.szType;
								_discoveredNodes[i].eType = realResult.szEType;
								_discoveredNodes[i].eModel = realResult.szEModel;
							}
						}
					}
					Marshal.FreeCoTaskMem( resultArray );
					// Called once after every index has been read, since the copied records no
					// longer depend on native memory.
					ExitCMMInfo();
				}
				// The library is unloaded after every run, so each DoDiscover call loads it again.
				UnloadDiscoveryDLL();
			}
		}
		public UInt32 StringAddrToUint32( string strAddr )
		{
			UInt32 addr = 0;
			string[] addrBits = strAddr.Split(new char[]{'.'});
			if ( addrBits.GetLength( 0 ) != 4 )
			{
				return 0;
			}
			try
			{
				addr = Convert.ToByte( addrBits[3] );
				addr += (UInt32)( Convert.ToByte( addrBits[2] ) << 8 );
				addr += (UInt32)( Convert.ToByte( addrBits[1] ) << 16 );
				addr += (UInt32)( Convert.ToByte( addrBits[0] ) << 24 );
			}
			catch
			{
				return 0;
			}
			return addr;
		}
	}

}
