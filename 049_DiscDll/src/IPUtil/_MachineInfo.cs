/*
 * Holds one discovered device as display strings plus the raw fields copied from an agent
 * discovery reply. CopyDataFrom fills it from a parsed MachineInfoFromCBADiscovery. RemoveMoreLong
 * then cuts the strings to column limits, and CopyDataTo copies every field to another record. The
 * static group properties resolve device-type group ids in the database on first use and cache
 * them in shared static fields. GetExtendedGroupIDN creates a group when it is missing, so the
 * first read of a property may write to the database.
 */
using System;
using CyviVia.ManagementSuite.Database;

namespace IPUtil
{
	public class _MachineInfo
	{
        /// <summary>
        /// Group id keys looked up in the device group table; each pairs with the localized name on
        /// the matching str* field below when GetExtendedGroupIDN creates a missing group.
        /// </summary>
        public const string COMPID = "000000";
        public const string PRNTID = "000001";
        public const string NETGEARID = "000002";
        public const string OTHERID = "000003";
        public const string IPMIID = "000004";
        public const string CMMID = "000005";
        public const string AMTID = "000006";
        public const string VHID = "000008";
        public const string WAPID = "000009";
        public const string UNMANAGEDID = "000";

        public static readonly string strCOMP = _DiscDll.Resources.GetString("strCOMP");
        public static readonly string strPRNT = _DiscDll.Resources.GetString("strPRNT");
        public static readonly string strNETGEAR = _DiscDll.Resources.GetString("strNETGEAR");
        public static readonly string strOTHER = _DiscDll.Resources.GetString("strOTHER");
        public static readonly string strUNMANAGED = _DiscDll.Resources.GetString("strUNMANAGED");
        public static readonly string strIPMI = _DiscDll.Resources.GetString("strIPMI");
        public static readonly string strCMM = _DiscDll.Resources.GetString("strCMM");
        public static readonly string strAMT = _DiscDll.Resources.GetString("strAMT");
        public static readonly string strVH = _DiscDll.Resources.GetString("strVH");
        public static readonly string strWAP = _DiscDll.Resources.GetString("strWAP");

        /// <summary>
        /// OS type codes as carried in the reply's usOSType field; each code is also the index of
        /// its text in OSTYPEDESC.
        /// </summary>
        public const int OSTYPE_Unknown	=0;
        public const int OSTYPE_DOS = 1;
        public const int OSTYPE_LINIX = 2;
        public const int OSTYPE_MAC = 3;
        public const int OSTYPE_MP_RAS = 4;
        public const int OSTYPE_NetWare = 5;
        public const int OSTYPE_NFS = 6;
        public const int OSTYPE_OS2 = 7;
        public const int OSTYPE_OS2_WARP = 8;
        public const int OSTYPE_SCO = 9;
        public const int OSTYPE_ULTRIX = 10;
        public const int OSTYPE_UNIX = 11;
        public const int OSTYPE_UNIXWare = 12;
        public const int OSTYPE_VMS = 13;
        public const int OSTYPE_Windows = 14;
        public const int OSTYPE_WindowsNT = 15;
        public const int OSTYPE_Windows95 = 16;
        public const int OSTYPE_VxWroks = 17;
        public const int OSTYPE_MACX = 18;
        public const int OSTYPE_last = OSTYPE_MACX;  // KEEP "last" UP-TO-DATE WITH LAST OSTYPE_* !!!

		/// <summary>
		/// Sentinel for "no device type group resolved yet"; nDeviceTypeId keeps it until
		/// CopyDataFrom finds a positive group id.
		/// </summary>
		public const int DB_UNKNOWN_IDN = -1;

		/// <summary>
		/// Builds a new 19-entry array on every read, one entry per code 0 through OSTYPE_last
		/// (18), so callers index it directly by usOSType; adding a code means adding an entry here
		/// at the same position.
		/// </summary>
		public static string[] OSTYPEDESC
		{
	         get{
                return new string[19]
                    {
                        _DiscDll.OsTypes.Unknown
                        , "DOS"
                        , "LINUX"
                        , "MAC"
                        , "MP_RAS"
                        , "NetWare"
                        , "NFS"
                        , "OS2"
                        , "OS2_WARP"
                        , "SCO"
                        , "ULTRIX"
                        , "UNIX"
                        , "UNIXWare"
                        , "VMS"
                        , "Windows"
                        , "WindowsNT"
                        , "Windows95"
                        , "VxWorks"
                        , "MAC OS X"
                    };
              }
		}

        /// <summary>
        /// Raw values copied as-is from the discovery reply by CopyDataFrom and passed on by
        /// CopyDataTo.
        /// </summary>
        public bool amtEnabled;
        public int appID;		
		public int protocols;		
		public uint ipAddr;	
		public uint ipIRMCAddr;
		public bool bHasLDSM;
		public bool bHasLDSMLegacy;		
		public bool bHasMacAddress;
		public ushort usOSType;		
		public byte discMethod;		
		public int nId;		
		public uint uIPAddress;	
		public uint uSubnetMask;		
		public int nOSDescrId;
		public bool bCBApresent;
		public bool bHasInventoryScan;		
		public string strId   = "";
		public string strDeviceName  = "";
		public string strIPAddress  = "";
		public string strSubnetMask  = "";
		public string strOSDescr  = "";
		public string strJoinedGroup  = "";
		public string strDeviceType  = "";
		/// <summary>
		/// Single-letter flags, "Y" or "N"; CopyDataFrom sets strCBApresent to "Y" and
		/// RemoveMoreLong caps it at 10 characters.
		/// </summary>
		public string strCBApresent  = "N";
		public string strHasInventoryScan  = "N";
		public string strUserName  = "";
		public string strMACAddress  = "";
        public string strIPMIGUID = "";
        public string strCMMGUID = "";
        public int cmmSnmpPort = -1;
        public int cmmSlimPort = -1;
		
		/// <summary>
		/// Fixed sizes match the field lengths in the reply (16, 6, 40, 48 and 3); CopyDataTo and
		/// CopyDataFrom copy exactly these lengths, so a smaller array would make Array.Copy throw.
		/// </summary>
		public byte[] nbName = new byte[16];
		public byte[] macAddress = new byte[6];
		public char[] deviceID = new char[40];
		public char[] machineName = new char[48];		
		public ushort[] usPort = new ushort[3];
		public int nDeviceTypeId=DB_UNKNOWN_IDN;

		/// <summary>
		/// Per-process cache shared by all instances; -1 means not resolved yet, so a lookup that
		/// also returns -1 is retried on the next read.
		/// </summary>
		private static int _groupIdn_Comp = -1;
		public static int groupIdn_Comp
		{
			get
			{
				if(_groupIdn_Comp==-1)
					_groupIdn_Comp=GetExtendedGroupIDN(COMPID,strCOMP);
				return _groupIdn_Comp;
			}
		}

		private static int _groupIdn_Printer = -1;
		public static int groupIdn_Printer
		{
			get
			{
				if(_groupIdn_Printer==-1)
					_groupIdn_Printer=GetExtendedGroupIDN(PRNTID,strPRNT);
				return _groupIdn_Printer;
			}
		}

		private static int _groupIdn_NetworkInfrastructure = -1;
		public static int groupIdn_NetworkInfrastructure
		{
			get
			{
				if(_groupIdn_NetworkInfrastructure==-1)
					_groupIdn_NetworkInfrastructure=GetExtendedGroupIDN(NETGEARID,strNETGEAR);
				return _groupIdn_NetworkInfrastructure;
			}
		}
 
		private static int _groupIdn_Other = -1;
		public static int groupIdn_Other
		{
			get
			{
				if(_groupIdn_Other==-1)
					_groupIdn_Other=GetExtendedGroupIDN(OTHERID,strOTHER);
				return _groupIdn_Other;
			}
		}

        /// <summary>
        /// These getters test for any negative value rather than exactly -1; either test leaves a
        /// failed lookup retried on the next read.
        /// </summary>
        private static int _groupIdn_IPMI = -1;
        public static int groupIdn_IPMI
        {
            get
            {
                if(_groupIdn_IPMI<0)
                    _groupIdn_IPMI=GetExtendedGroupIDN(IPMIID,strIPMI);
                return _groupIdn_IPMI;
            }
        }

        private static int _groupIdn_CMM = -1;
        public static int groupIdn_CMM
        {
            get
            {
                if(_groupIdn_CMM<0)
                    _groupIdn_CMM=GetExtendedGroupIDN(CMMID,strCMM);
                return _groupIdn_CMM;
            }
        }

        private static int _groupIdn_AMT = -1;
        public static int groupIdn_AMT
        {
            get
            {
                if(_groupIdn_AMT<0)
                    _groupIdn_AMT=GetExtendedGroupIDN(AMTID,strAMT);
                return _groupIdn_AMT;
            }
        }

        private static int _groupIdn_VH = -1;
        public static int groupIdn_VH
        {
            get
            {
                if(_groupIdn_VH<0)
                    _groupIdn_VH=GetExtendedGroupIDN(VHID,strVH);
                return _groupIdn_VH;
            }
        }
        
		/// <summary>
		/// Returns the group's id, adding a row with an empty comment when groupid is not in the
		/// table. If the add also yields -1, it falls back to the computer group's id. Any
		/// exception is swallowed and -1 is returned, which the cached properties then retry.
		/// </summary>
		public static int GetExtendedGroupIDN(string groupid,string grouptype)
		{
			int retVal=-1;
			try
			{
				_DiscDll.DeviceGroupInfo info=new _DiscDll.DeviceGroupInfo(null);
				retVal=info.GroupExistGroupIDInTable(groupid);  
				if(retVal==-1)
				{
					_DiscDll.DEVICEGROUPINFO_DATA info1=new _DiscDll.DEVICEGROUPINFO_DATA();
					info1.szGROUPID=groupid;
					info1.szGROUPNAME=grouptype;
					info1.szCOMMENT="";
					retVal=info.AddRecorder(info1);
				}
				if(retVal==-1)
				{
					retVal=info.GroupExistGroupIDInTable(COMPID);
				}
			}
			catch
			{}
			return retVal;
		}
		
		/// <summary>
		/// Truncates each string to its column limit in place. The IP and mask limits come from
		/// OSTYPE_WindowsNT (15) and the CBA flag limit from OSTYPE_ULTRIX (10). For example, a
		/// 300-character device name keeps its first 255 characters. Shorter strings are left as
		/// they are.
		/// </summary>
		public void RemoveMoreLong()
		{
			int nlen = 255;
			int ilen = _MachineInfo.OSTYPE_WindowsNT;
			int slen = _MachineInfo.OSTYPE_WindowsNT;
			int mlen = 90;
			int olen = 60;
			int clen = _MachineInfo.OSTYPE_ULTRIX;
			
			int ulen = 255;
			int gLen = 255;

			if (this.strDeviceName.Length > nlen)
			{
				this.strDeviceName = this.strDeviceName.Substring(0, nlen);
			}
			
			if (this.strIPAddress.Length > ilen)
			{
				this.strIPAddress = this.strIPAddress.Substring(0, ilen);
			}
			
			if (this.strSubnetMask.Length > slen)
			{
				this.strSubnetMask = this.strSubnetMask.Substring(0, slen);
			}
			
			if (this.strMACAddress.Length > mlen)
			{
				this.strMACAddress = this.strMACAddress.Substring(0, mlen);
			}
			
			if (this.strOSDescr.Length > olen)
			{
				this.strOSDescr = this.strOSDescr.Substring(0, olen);
			}
			
			if (this.strCBApresent.Length > clen)
			{
				this.strCBApresent = this.strCBApresent.Substring(0, clen);
			}
			
			if (this.strUserName.Length > ulen)
			{
				this.strUserName = this.strUserName.Substring(0, ulen);
			}
			if (this.strJoinedGroup.Length > gLen)
			{
				this.strJoinedGroup = this.strJoinedGroup.Substring(0, gLen);
			}
		}
		
		/// <summary>
		/// Copies every field into dest. The strings share references, while the four byte and char
		/// buffers and the ports are copied element by element into dest's own arrays, so dest must
		/// already hold arrays of at least 16, 6, 40 and 48 entries. The nbName length comes from
		/// OSTYPE_Windows95, which is 16.
		/// </summary>
		public void CopyDataTo(ref _MachineInfo dest)
		{
			dest.strId = this.strId;
			dest.strDeviceName = this.strDeviceName;
			dest.strIPAddress = this.strIPAddress;
			dest.strSubnetMask = this.strSubnetMask;
			dest.strOSDescr = this.strOSDescr;
			dest.strJoinedGroup = this.strJoinedGroup;
			dest.strDeviceType = this.strDeviceType;
			dest.strCBApresent = this.strCBApresent;
			dest.strHasInventoryScan = this.strHasInventoryScan;
			dest.strUserName = this.strUserName;
			dest.strMACAddress = this.strMACAddress;
            dest.strIPMIGUID = this.strIPMIGUID;
            dest.strCMMGUID = this.strCMMGUID;
            dest.amtEnabled = this.amtEnabled;
            dest.cmmSnmpPort = this.cmmSnmpPort;
            dest.cmmSlimPort = this.cmmSlimPort;
			dest.nDeviceTypeId = this.nDeviceTypeId;

            
            dest.appID = this.appID;
            dest.protocols = this.protocols;
            dest.ipAddr = this.ipAddr;
            dest.ipIRMCAddr = this.ipIRMCAddr;
            dest.bHasLDSM = this.bHasLDSM;
            dest.bHasLDSMLegacy = this.bHasLDSMLegacy;
            dest.bHasMacAddress = this.bHasMacAddress;
            dest.usOSType = this.usOSType;
            dest.discMethod = this.discMethod;

            Array.Copy(this.nbName,0,dest.nbName,0,_MachineInfo.OSTYPE_Windows95);
            Array.Copy(this.macAddress,0,dest.macAddress,0,6);
            Array.Copy(this.deviceID,0,dest.deviceID,0,40);
            Array.Copy(this.machineName,0,dest.machineName,0,48);
            dest.usPort[0] = this.usPort[0];
            dest.usPort[1] = this.usPort[1];
            dest.usPort[2] = this.usPort[2];

            dest.nId = this.nId;
            dest.uIPAddress = this.uIPAddress;
            dest.uSubnetMask = this.uSubnetMask;
            dest.nOSDescrId = this.nOSDescrId;          
            dest.nDeviceTypeId = this.nDeviceTypeId;
            dest.bCBApresent = this.bCBApresent;
            dest.bHasInventoryScan = this.bHasInventoryScan;
		}

		/// <summary>
		/// Takes the raw fields from a parsed agent reply. The MAC and device name strings are only
		/// filled when they are still empty, so values already set by an earlier source win. The
		/// record is then marked as a computer with an agent present.
		/// </summary>
		public void CopyDataFrom(MachineInfoFromCBADiscovery machobj)
		{
			this.appID = machobj.appID;
			this.protocols = machobj.protocols;
			this.ipAddr = machobj.ipAddr;
			this.ipIRMCAddr = machobj.ipIRMCAddr;
			this.bHasLDSM = machobj.bHasLDSM;
			this.bHasLDSMLegacy = machobj.bHasLDSMLegacy;
			this.bHasMacAddress = machobj.bHasMacAddress;
			this.usOSType = machobj.usOSType;
			this.discMethod = machobj.discMethod;
			Array.Copy(machobj.nbName,0,this.nbName,0,_MachineInfo.OSTYPE_Windows95);
			Array.Copy(machobj.macAddress,0,this.macAddress,0,6);
			Array.Copy(machobj.deviceID,0,this.deviceID,0,40);
			Array.Copy(machobj.machineName,0,this.machineName,0,48);
			this.usPort[0] = machobj.usPort[0];
			this.usPort[1] = machobj.usPort[1];
			this.usPort[2] = machobj.usPort[2];
			if(this.strMACAddress==string.Empty)
				this.strMACAddress = machobj.GetMACAddress();
			if(this.strDeviceName==string.Empty)
				this.strDeviceName = machobj.GetDeviceName();
			this.strCBApresent = "Y";
			this.strDeviceType = strCOMP;
			_DiscDll.DeviceGroupInfo info=new _DiscDll.DeviceGroupInfo(null);
			// Looks up the group without creating it, unlike groupIdn_Comp; when the id is not
			// positive, nDeviceTypeId keeps its previous value.
			int groupId = info.GroupExistGroupIDInTable(COMPID);
			if(groupId > 0)
			{
				this.nDeviceTypeId = groupId;
			}
			// An empty packet description falls back to the generic type name; e.g. a WindowsNT
			// type with major version 6 gets no text from GetOsDescription, so OSTYPEDESC[15]
			// gives "WindowsNT". usOSType is unsigned, so the lower bound check always holds.
			if(machobj.osDescription.Length>0)
				this.strOSDescr = machobj.osDescription;
			else
			{
				if(machobj.usOSType >= OSTYPE_Unknown && machobj.usOSType <= OSTYPE_MACX)
					this.strOSDescr = OSTYPEDESC[machobj.usOSType];
			}
		}

        /// <summary>
        /// Two records match on MAC address, ignoring case, when both have one. Otherwise they
        /// match when their IP strings agree after UnpadIPAddress, so a record without a MAC is
        /// matched on IP even if the other record has one.
        /// </summary>
        public bool isEqual(_MachineInfo that)
        {
            if (
                !string.IsNullOrEmpty(this.strMACAddress) && 
                !string.IsNullOrEmpty(that.strMACAddress)
            ) {
                return this.strMACAddress.ToUpper() == that.strMACAddress.ToUpper();
            } else {
                return (
                    _DiscDll.UnManagedNodesApi.TaskApiUtility.UnpadIPAddress(this.strIPAddress) == 
                        _DiscDll.UnManagedNodesApi.TaskApiUtility.UnpadIPAddress(that.strIPAddress)
                );
            }
        }

        /// <summary>
        /// Uses IpAddressString.Unpad, a different helper from the one isEqual calls.
        /// </summary>
        public string GetUnpaddedIp ()
        {
            return IpAddressString.Unpad(this.strIPAddress);
        }
	}
}
