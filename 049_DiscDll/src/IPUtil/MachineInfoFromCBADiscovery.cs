/*
 * Parses an agent discovery reply into fields at fixed offsets. It then derives the OS text, the
 * dotted IP string and the MAC string from them. _MachineInfo.CopyDataFrom takes its data from
 * here and uses GetDeviceName, GetMACAddress and osDescription.
 */
using System;


namespace IPUtil
{
	public class MachineInfoFromCBADiscovery
	{
		#region "public variables"
		public int appID;		
		public int protocols;
		public UInt32 ipAddr;
		public UInt32 ipIRMCAddr;
		public bool bHasLDSM;
		public bool bHasLDSMLegacy;
		public bool bHasMacAddress;
		/// <summary>
		/// Read at offset 157, right after discMethod; nothing else in this class uses it.
		/// </summary>
		public UInt32 pNxt;
		public UInt16 usOSType;
		public byte discMethod;
		public CBA_IPX ipx;
		public byte[] nbName;
		public byte[] macAddress;
		public char[] deviceID;
		public char[] machineName;
		public ushort[] usPort;	
		public byte [] pBUF;
		public int nBufLen = 168;
		public int nParaNum = 16;
		public int nHeaderLen = 168;
		public int nbNameLen = 16;
		public int macAddressLen = 6;
		public int deviceIDLen = 40;
		public int machineNameLen = 48;
		public int usPortLen = 3;
		public string stripAddr = "";
		public string osDescription = "";
		public ushort osMajorVersion;
		public ushort osMinorVersion;
		public string strMACAddress;

		/// <summary>
		/// Same values as _MachineInfo.OSTYPE_WindowsNT and OSTYPE_Windows95; GetOsDescription only
		/// refines these two types.
		/// </summary>
		private enum OSType	{WindowsNT=15,Windows95=16};

		#endregion

		public MachineInfoFromCBADiscovery()
		{
			nbName = new byte[nbNameLen];
			macAddress = new byte [macAddressLen];
			deviceID = new char [deviceIDLen];
			machineName = new char [machineNameLen];
			usPort = new ushort[usPortLen];
			ipx = new CBA_IPX();
		}
		/// <summary>
		/// Reads the fields in this order: appID and protocols at 0, the name at 8, the ports at
		/// 56, the IPs at 62 and 66, the LDSM flags at 70 and 74, IPX at 78, nbName at 88 and the
		/// MAC flag at 104. After those come the MAC at 108, the OS type at 114, the device id at
		/// 116, the method at 156, pNxt at 157 and the versions at 161 and 163.
		/// </summary>
		public void unFormat(byte [] buf)
		{
			this.CloneBuffer(buf);
			int nOffset=0;
			this.appID = (int)this.BitConverterToUInt32(pBUF,ref nOffset);
			this.protocols = (int)this.BitConverterToUInt32(pBUF,ref nOffset);
			// Each byte is widened to one char, so a multibyte name keeps its raw bytes one per
			// char here.
			Array.Copy(pBUF,nOffset,machineName,0,machineNameLen);
			nOffset += machineNameLen;
			for(int i=0;i<usPortLen;i++)
				this.usPort[i] = this.BitConverterToUInt16(pBUF,ref nOffset);
			this.ipAddr = this.BitConverterToUInt32(pBUF,ref nOffset);
			this.ipIRMCAddr = this.BitConverterToUInt32(pBUF,ref nOffset);
			bHasLDSM = (this.BitConverterToUInt32(pBUF,ref nOffset)!=0);
			bHasLDSMLegacy = (this.BitConverterToUInt32(pBUF,ref nOffset)!=0);
			this.ipx.UnFormat(pBUF);
			nOffset+= this.ipx.nHeaderLen;
			Array.Copy(pBUF,nOffset,nbName,0,nbNameLen);
			nOffset+= nbNameLen;
			bHasMacAddress = ( this.BitConverterToUInt32(pBUF,ref nOffset) !=0);
			Array.Copy(pBUF,nOffset,macAddress,0,macAddressLen);
			nOffset+= macAddressLen;
			this.usOSType = BitConverterToUInt16(pBUF,ref nOffset);
			Array.Copy(pBUF,nOffset,deviceID,0,deviceIDLen);
			nOffset+= deviceIDLen;
			discMethod = pBUF[nOffset];
			nOffset++;
			pNxt = BitConverterToUInt32(pBUF,ref nOffset);
			osMajorVersion = BitConverterToUInt16(pBUF,ref nOffset);
			osMinorVersion = BitConverterToUInt16(pBUF,ref nOffset);
			GetOsDescription();
			stripAddr = IPv4Address.ConvertLongIpToStringIpN( ipAddr );
			strMACAddress = GetMACAddress();
		}
		/// <summary>
		/// Pads the copy to at least 168 bytes, so a short reply yields zeros for the trailing
		/// fields rather than failing the fixed-offset reads.
		/// </summary>
		private void CloneBuffer(byte [] buf)
		{
			this.nBufLen = buf.Length;
			pBUF = new byte[Math.Max(nBufLen, nHeaderLen)];
			buf.CopyTo(pBUF,0);
		}

		/// <summary>
		/// Both readers return 0 on an out-of-range read and leave the offset unchanged, so later
		/// fields would be read from the wrong place.
		/// </summary>
		private UInt16 BitConverterToUInt16(byte[] buf,ref int offset)
		{
			UInt16 n=0;
			try
			{
				n= BitConverter.ToUInt16(buf,offset);
				offset= offset+2;
			}
				catch{}
			return n;
		}

		private UInt32 BitConverterToUInt32(byte[] buf,ref int offset)
		{
			UInt32 n=0;
			try
			{
				n= BitConverter.ToUInt32(buf,offset);
				offset= offset+4;
			}
				catch{}
			return n;
		}

		/// <summary>
		/// Builds the text from the OS type and version numbers; combinations not listed leave it
		/// empty. For example, WindowsNT with version 4.0 gives "Microsoft Windows NT 4.0", and
		/// version 2.x gives just "Microsoft Windows NT".
		/// </summary>
		private void GetOsDescription()
		{
			if(usOSType == (ushort)OSType.WindowsNT)
			{
				if(osMajorVersion == 5)
				{
					if(osMinorVersion == 2)
					{
						this.osDescription += "Microsoft Windows Server 2003 family ";
					}
					else if(osMinorVersion == 1)
					{
						this.osDescription += "Microsoft Windows XP ";
					}
					else if(osMinorVersion == 0)
					{
						this.osDescription += "Microsoft Windows 2000 ";
					}
				}
				else if(osMajorVersion  <= 0x0004)
				{
					if(osMajorVersion >= 3)
					{
						this.osDescription = "Microsoft Windows NT " +osMajorVersion.ToString()+"."+osMinorVersion.ToString();
					}
					else
					{
						this.osDescription = "Microsoft Windows NT";
					}
				}
			}
			else if(usOSType == (ushort)OSType.Windows95)
			{
				if(osMajorVersion == 4)
				{
					if(osMinorVersion == 0)
					{
						this.osDescription += "Microsoft Windows 95 ";
					}
					else if(osMinorVersion == 10)
					{
						this.osDescription += "Microsoft Windows 98 ";
					}
					else if(osMinorVersion == 90)
					{
						this.osDescription += "Microsoft Windows Millennium Edition ";
					}
				}
			}
		}
		/// <summary>
		/// Reads characters up to the first NUL or all 48 when none is found.
		/// </summary>
		public string GetDeviceName()
		{
			string strResult = "";
			for(int i=0; i < this.machineNameLen; i++)
			{
				if(this.machineName[i] == 0)
					break;
				else 
					strResult += this.machineName[i].ToString();
			}
			return strResult;
		}

		/// <summary>
		/// Returns an empty string when the reply's MAC flag is zero. Otherwise it returns 12
		/// uppercase hex digits, e.g. bytes 00 1A ... give "001A...".
		/// </summary>
		public string GetMACAddress()
		{
			string strResult = "";
			if(bHasMacAddress)
			{
				string strTemp = "";
				int splen = 2;
				for(int i = 0;i < macAddressLen;i++)
				{  
					strTemp = Convert.ToString(this.macAddress[i],16).ToUpper();
					while (strTemp.Length < splen)
						strTemp="0"+strTemp;
					strResult += strTemp;
				}
			}
			return strResult;
		}

	}
}
