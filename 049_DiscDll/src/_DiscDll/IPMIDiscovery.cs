/*
 * Finds IPMI controllers in an IPv4 range through a native library. The caller fills StartAddr and
 * EndAddr, for example with StringAddrToUint32, and then calls DoDiscover. DoDiscover loads
 * ndeIPMI.dll from the install path in the registry, asks it for a node count, copies that many
 * fixed-size native records into a buffer and converts each one to a NodeInfo holding capability
 * bits, BMC GUID and IP address. It then unloads the library. Results are read through
 * DiscoveredNodes and DiscoveredNodeCount, which report an empty set until a discovery returns
 * records.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using CyviVia.ManagementSuite.Database;
using Microsoft.Win32;

namespace _DiscDll
{
	/// <summary>
	/// Discovers IPMI devices in an address range through ndeIPMI.dll.
	/// </summary>
	public class IPMIDiscovery
	{
		#region Property_Members

        /// <summary>
        /// Wraps the raw capability bitmask of one node; each bool property tests a single bit. For
        /// example, raw bits 0x05 make WINBRIDGE and MANAGED true and all the others false.
        /// </summary>
        public class ndeHostCaps
        {
            public ndeHostCaps(uint RawBits)
            {
                rawBits = RawBits;
            }

            public ndeHostCaps()
            {
                rawBits = (uint)0x0;
            }

            protected uint               _ndeHostCaps;

            public uint rawBits
            {
                get { return _ndeHostCaps; }
                set
                {
                    _ndeHostCaps = value;
                }
            }
            public	bool    WINBRIDGE
            {
                get{ return (_ndeHostCaps & (uint)0x01) != 0;}
            }
            public	bool    LINBRIDGE
            {
                get{ return (_ndeHostCaps & (uint)0x02) != 0;}
            }
            public	bool    MANAGED
            {
                get{ return (_ndeHostCaps & (uint)0x04) != 0;}
            }
            public	bool    VALID_ID
            {
                get{ return (_ndeHostCaps & (uint)0x08) != 0;}
            }
            public	bool    UNAVAILABLE
            {
                get{ return (_ndeHostCaps & (uint)0x10) != 0;}
            }
            public	bool    MINIBMC
            {
                get{ return (_ndeHostCaps & (uint)0x20000000) != 0;}
            }
            public	bool    PROFESSIONAL
            {
                get{ return (_ndeHostCaps & (uint)0x40000000) != 0;}
            }
            public	bool    ADVANCEDSYSTEM
            {
                get{ return (_ndeHostCaps & (uint)0x80000000) != 0;}
            }
        }

        /// <summary>
        /// Managed copy of one native node record. hostCaps is created on first read, so it is
        /// never null even before DoDiscover sets its bits.
        /// </summary>
        public class NodeInfo
        {
            private ndeHostCaps         _ndeHostCaps;
            protected Guid    _guid = Guid.Empty;
            protected IPAddress _IPAddr;

            public ndeHostCaps hostCaps
            {
                get
                {
                    if (_ndeHostCaps == null)
                    {
                        _ndeHostCaps = new ndeHostCaps();
                    }
                    return _ndeHostCaps;
                }
            }
            public Guid guid
            {
                get{return _guid;}
                set{_guid = value;}
            }
            public IPAddress IPAddr
            {
                get{return _IPAddr;}
                set{_IPAddr = value;}
            }
            public NodeInfo()
            {
            }
        }

		protected umNetAddress		_startAddr;
		protected umNetAddress		_endAddr;

		protected NodeInfo[]		_discoveredNodes;
		public static Guid _sBadGUID = Guid.Empty;
		/// <summary>
		/// Built once on first read from sixteen 0xFF bytes and kept in _sBadGUID; later reads
		/// return the stored value.
		/// </summary>
		public static Guid BadGUID 
		{
			get 
			{
				if (_sBadGUID == Guid.Empty)
				{
					byte[] asBytes = new byte[16] {0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF,
													  0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF};
					_sBadGUID = new Guid(asBytes);
				}
				return _sBadGUID;
			}
		}
		/// <summary>
		/// Module handle returned by LoadLibrary; IntPtr.Zero means the library is not loaded,
		/// which LoadDiscoveryDLLz and UnloadDiscoveryDLLz both test.
		/// </summary>
		protected IntPtr               _ndeIPMIlib = IntPtr.Zero;

		#endregion // Property_Members

		#region dll_Interface_Declarations

		/// <summary>
		/// A class rather than a struct, so it is passed to DiscoverIPMI by reference. With
		/// sequential layout, the byte comes first and addrIP is aligned to offset 4.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public class umNetAddress
		{
			public byte addrType;
			public uint addrIP;

			public umNetAddress()
			{
			}
		};

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct umCIM_CyviVia_ISM_Info
		{
			public uint MajorVersion;
			public uint MinorVersion;
			public uint Revision;
			public uint Build;
			public uint OSType;
			public byte OSMajorVersion;
			public byte OSMinorVersion;

			public byte SPMajorVersion;
			public byte SPMinorVersion;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct umGUID
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
			public byte [] byGUID;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct umLDOSVersionInfo
		{		
			public const int MAX_OS_EXTRA_INFO_LENGTH	= 64;

			public uint OSFamily;				
			public uint OSName;	
			public uint OSVerMajor;
			public uint OSVerMinor;
			public uint OSVerBuild;
			public uint OSSuiteMask;			

			public uint OSType;

			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=MAX_OS_EXTRA_INFO_LENGTH)]
			public string OSVerExInfo;
		};

		/// <summary>
		/// This layout must match the native record exactly, because DoDiscover steps through the
		/// returned buffer in strides of Marshal.SizeOf of this struct.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct umNodeInfo
		{
			public uint					ndeIPAddress;
			public umGUID 				ndeBMCSysGUID;
			public uint					ndeHostCaps;
			public umCIM_CyviVia_ISM_Info	ISMInfo;
			public umLDOSVersionInfo OSInfo;
			public uint ProductID;
			public uint MfgID;
		};

		/// <summary>
		/// Returns the number of nodes found between the two addresses; DoDiscover treats zero as
		/// nothing to fetch.
		/// </summary>
		[DllImport("ndeIPMI.dll", CharSet = CharSet.Auto)]
		public static extern int DiscoverIPMI([In][MarshalAs(UnmanagedType.LPStruct)] umNetAddress startIPAddr,
												[In][MarshalAs(UnmanagedType.LPStruct)] umNetAddress endIPAddr);

		/// <summary>
		/// Fills a caller-allocated buffer with size records; DoDiscover treats a nonzero return as
		/// success.
		/// </summary>
		[DllImport("ndeIPMI.dll", CharSet = CharSet.Auto)]
		public static extern int GetIPMIInfo(IntPtr Nodes, int size);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr LoadLibrary(string lpFileName);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		public static extern bool FreeLibrary(IntPtr lib);

		#endregion //dll_Interface_Declarations
		#region Properties

		public umNetAddress StartAddr
		{
			get
			{
				if (_startAddr == null)
				{
					_startAddr = new umNetAddress();
				}
				return _startAddr;
			}
		}		
		
		public umNetAddress EndAddr 
		{
			get
			{
				if (_endAddr == null)
				{
					_endAddr = new umNetAddress();
				}
				return _endAddr;
			}
		}

		public int DiscoveredNodeCount
		{
			get
			{
				if (_discoveredNodes == null)
				{
					return 0;
				}
				return _discoveredNodes.GetLength(0);
			}
		}

		public NodeInfo[] DiscoveredNodes
		{
			get
			{
				if(_discoveredNodes == null)
				{
					_discoveredNodes = new NodeInfo[0];
				}
				return _discoveredNodes;
			}
		}

		#endregion //Properties
		#region General_Methods

		/// <summary>
		/// Repeated calls reuse the existing handle. The path is read from the first setup key, or
		/// from the second if the first is absent. The file name is appended directly to the
		/// LdmainPath value, so the value must end with a path separator. If the key or value is
		/// missing, nothing is loaded and false is returned.
		/// </summary>
		public bool LoadDiscoveryDLLz()
		{
			if(_ndeIPMIlib == IntPtr.Zero)
			{
				RegistryKey baseKey      = Registry.LocalMachine;
				RegistryKey SettingsKey  = baseKey.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup");

                if (SettingsKey == null)
                {
                    SettingsKey = baseKey.OpenSubKey(@"SOFTWARE\CyviVia\ServerManager\Setup");
                }

				
				if(SettingsKey != null)
				{
					object oValue = SettingsKey.GetValue("LdmainPath");
					SettingsKey.Close();
					if(oValue != null)
					{
						string LibLocation = oValue.ToString() + @"ndeIPMI.dll";
						_ndeIPMIlib = LoadLibrary(LibLocation);
					}				
				}
			}
			return _ndeIPMIlib != IntPtr.Zero;
		}

		/// <summary>
		/// Returns false when nothing is loaded. The handle is cleared only when FreeLibrary
		/// succeeds, so a failed unload leaves it set.
		/// </summary>
		public bool UnloadDiscoveryDLLz()
		{
			bool retVal = false;
			if(_ndeIPMIlib != IntPtr.Zero)
			{
				retVal = FreeLibrary(_ndeIPMIlib);
				if(retVal)
				{
					_ndeIPMIlib = IntPtr.Zero;
				}			
			}
			return retVal;
		}

		public void DoDiscover()
		{
			// Clears the results of any earlier run, then does nothing more unless both addresses
			// have been created through StartAddr and EndAddr and the library loads.
			_discoveredNodes = null;
			if((_startAddr != null)&&
				(_endAddr != null)&&
				LoadDiscoveryDLLz())
			{
				// Tell the dll to do the actual work
				int numOfNodes = DiscoverIPMI(_startAddr, _endAddr);

				// If zero nodes are found, or GetIPMIInfo below fails, no node is reported.
				if(numOfNodes !=0)
				{
					// allocate memory to hold the data being returned
					int nodeInfoSize = Marshal.SizeOf(typeof(umNodeInfo));
					// One block holds every record, for example 3 nodes use three record sizes; it
					// is freed only after all records are converted.
					IntPtr pNodes = Marshal.AllocCoTaskMem(nodeInfoSize * numOfNodes);

					if(GetIPMIInfo(pNodes, numOfNodes) !=0)
					{
						// convert the unmanaged blob to managed nodeinfo classes
						IntPtr pCurNode;
						umNodeInfo tmpNode = new umNodeInfo();
						NodeInfo nodeInfo = null;

						_discoveredNodes = new NodeInfo[numOfNodes];

						for (int i=0;i<numOfNodes;i++)
						{
							nodeInfo = new NodeInfo();
							// Record i starts i record sizes past the buffer start; for example,
							// the third record is at base plus two sizes.
							pCurNode = (IntPtr)(pNodes.ToInt64()+ ((long)nodeInfoSize * i));
							tmpNode = (umNodeInfo)Marshal.PtrToStructure(pCurNode,
								typeof(umNodeInfo));
							nodeInfo.hostCaps.rawBits=tmpNode.ndeHostCaps;

							nodeInfo.guid = new Guid(tmpNode.ndeBMCSysGUID.byGUID);

							nodeInfo.IPAddr = new IPAddress(tmpNode.ndeIPAddress);

							// save the node off in the NodeInfo array
							_discoveredNodes[i] = nodeInfo;
						}
					}
					// clean up
					Marshal.FreeCoTaskMem(pNodes);
				}
				// The library is unloaded after every attempt that loaded it, whether or not any
				// nodes were found.
				UnloadDiscoveryDLLz();
			}
		}

		#endregion // General_Methods

		public uint StringAddrToUint32(string strAddr)
		{
			uint retVal = (uint)0x0;
			string[] addrParts = strAddr.Split('.');
			if(addrParts.GetLength(0) != 4)
			{
				return 0;
			}

			try
			{
				retVal = Convert.ToByte(addrParts[3]);    
				retVal += (uint)Convert.ToByte(addrParts[2]) << 8;
				retVal += (uint)Convert.ToByte(addrParts[1]) << 16;
				retVal += (uint)Convert.ToByte(addrParts[0]) << 24;
			}
			catch{retVal = 0;}
			return retVal;
		}

		public IPMIDiscovery()
		{
		}
	}
}
