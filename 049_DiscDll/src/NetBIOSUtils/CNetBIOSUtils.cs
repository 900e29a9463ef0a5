/*
 * Gathers one host's name, workgroup, user and MAC address on a dedicated thread, with one
 * instance per target. The caller fills netbiosparameter, may set pLast to the previous instance
 * so scans run one after another, subscribes to scanFinishedEventHandlers and calls StartScan.
 * ScanThreadProc waits for pLast, sends a fixed request to UDP port 137 and parses the reply into
 * machineinfo. Without a usable reply it falls back to the native GetHostMac lookup; it also takes
 * the name from reverse DNS when it is empty or the default, and fills a missing MAC the same way.
 * It then closes the socket, raises the finished event and sets startRunEvent to release the next
 * instance.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NetBIOSUtils
{
	public class CNetBIOSUtils
	{
		#region Static constant members
		[DllImport("_cbadisc.dll")]
		private static extern bool GetHostMac(string ip, System.Text.StringBuilder lpDefault, int nLen);

		[DllImport("_cbadisc.dll")]
		public static extern int GetListviewCol(System.IntPtr handle,int index, System.Text.StringBuilder lpDefault,int nLen);	
		[DllImport("_cbadisc.dll")]
		public static extern bool SetListviewCol(System.IntPtr handle,int index,int iOrder);
		[DllImport("_cbadisc.dll")]
		public static extern bool SetListviewCursor(System.IntPtr handle, bool bArrow);
		[DllImport("_cbadisc.dll")]
		public static extern bool _isVisible(System.IntPtr handle);//用于判断windows是否是隐藏的

		/// <summary>
		/// A device reporting this name (compared after ToUpper) gets its name replaced by the
		/// reverse-DNS name when one is found; otherwise the name stays.
		/// </summary>
		private const string DEFNETBIOSNAME = "INET~SERVICES";
		/// <summary>
		/// A MAC equal to this string is treated as missing and looked up again through GetHostMac.
		/// </summary>
		private const string INVALIDATE_AMC = "000000000000";

		private const int NETBIOS_UDP_PROT = 137;

		#endregion

		#region Non-static fields
		private Socket m_socket;
		private Thread workThread;
		/// <summary>
		/// When set, the worker blocks on that instance's startRunEvent before scanning and then
		/// drops the reference. It must be assigned before StartScan.
		/// </summary>
		public CNetBIOSUtils	pLast = null;
		public IPUtil.NetBIOSParameter netbiosparameter;

		private event ScanFinishedEventHandler z;
		public event ScanFinishedEventHandler scanFinishedEventHandlers
		{
			add { lock(this) z += value; }
			remove { lock(this) z -= value; }
		}
		#endregion

		#region Public Fields
		/// <summary>
		/// This event is reset when the worker starts and set when it finishes. As an
		/// AutoResetEvent, one WaitOne consumes the signal, so it releases only one following
		/// instance.
		/// </summary>
		public	System.Threading.AutoResetEvent startRunEvent = new System.Threading.AutoResetEvent(false);
		#endregion 
		
		#region Private Constant Fields
		/// <summary>
		/// Copies of the request are sent 10 ms apart, so about 60 ms pass before listening starts.
		/// </summary>
		private readonly int	MAX_SEND_RETRY = 6;
		/// <summary>
		/// Each try waits up to the Select timeout. A datagram from any other endpoint is discarded
		/// and still uses up a try.
		/// </summary>
		private readonly int	MAX_RECV_RETRY = 10;

		public	IPUtil._MachineInfo		machineinfo = new IPUtil._MachineInfo();

		protected	readonly	byte[]	byNETBIOS_REQUEST = new byte[]{
	/* 0000 */ 0xA2, 0x48, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x00,
	/* 000A */ 0x00, 0x00, 0x20, 0x43, 0x4B, 0x41, 0x41, 0x41, 0x41, 0x41,
	/* 0014 */ 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41,
	/* 001E */ 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41,
	/* 0028 */ 0x41, 0x41, 0x41, 0x41, 0x41, 0x00, 0x00, 0x21, 0x00, 0x01
	};
		#endregion

		/// <summary>
		/// The thread is created here but not started. ScanThreadProc closes the socket and a
		/// thread can start only once, so each instance scans a single target.
		/// </summary>
		public CNetBIOSUtils()
		{
			workThread = new Thread(new ThreadStart(ScanThreadProc));
			workThread.Name = string.Format("{0} thread", this.GetType().ToString());
			
			InitSocket();
		}

		#region Private Methods
		private void InitSocket()
		{
			m_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			m_socket.Blocking = true;
		}

		private void ScanThreadProc()
		{
			if (pLast != null)
			{
				pLast.startRunEvent.WaitOne(); //waiting untill last thread complete.
				pLast = null;
			}

			// The reset comes only after the previous instance has finished. The next instance in
			// the chain therefore waits for this instance's whole run.
			startRunEvent.Reset();	//start to run

			#region Use NetBIOS to retrieve information

			string szIP = netbiosparameter.target;
			int nWaitTimeout = netbiosparameter.nWaitTimeOut;
			bool bResolved = GetMachineInfo(szIP, nWaitTimeout);

			if (bResolved == true)
			{
				SetFoundDeviceGroupInfo(IPUtil._MachineInfo.strCOMP, IPUtil._MachineInfo.groupIdn_Comp);
			}
			else	//Can NOT be resolved via NetBIOS
			{
				// With no usable NetBIOS reply, only the MAC is tried and the device is grouped as
				// "other". The name may still come from DNS below.
				GetHostMacAddrBySendARP(szIP);
				SetFoundDeviceGroupInfo(IPUtil._MachineInfo.strOTHER, IPUtil._MachineInfo.groupIdn_Other);
			}

			if (machineinfo.strDeviceName == null
				|| machineinfo.strDeviceName.Length == 0)
			{
				GetMachineDeviceNameByDNS();
			}

			if (machineinfo.strDeviceName != null
				&& machineinfo.strDeviceName.Length > 0
				&& machineinfo.strDeviceName.ToUpper().Equals(DEFNETBIOSNAME))
			{
				GetMachineDeviceNameByDNS();
			}

			// Both an INVALIDATE_AMC value from a NetBIOS reply and an empty MAC left by the
			// earlier lookup lead here. After a failed NetBIOS query, GetHostMac can therefore run
			// twice.
			if (machineinfo.strMACAddress.Length == 0 ||
				machineinfo.strMACAddress.Equals(INVALIDATE_AMC))
			{
				GetHostMacAddrBySendARP(szIP);
			}

			//Remove non-sense MAC address for the limitation of the lower-level function.
			_DiscDll.ScanController.RemoveFakeMacAddress(ref machineinfo);

			machineinfo.strDeviceName = machineinfo.strDeviceName.ToUpper();
			#endregion

			// Handlers run after the socket is closed, so the instance they receive is finished.
			m_socket.Close();
			
			FireNetBIOSOverEvent();

			startRunEvent.Set();	//run completed.
		}

		private void GetHostMacAddrBySendARP(string pszHostName)
		{
			System.Text.StringBuilder strMac = new System.Text.StringBuilder(1024);
			bool bmac = GetHostMac(pszHostName, strMac, strMac.Capacity);

			if(bmac)
			{
				// A result equal to ScanController.fakeMacAddr00 is cleared rather than stored.
				// When GetHostMac returns false, the earlier MAC is kept.
				if (strMac.ToString().Equals(_DiscDll.ScanController.fakeMacAddr00))
				{
					machineinfo.strMACAddress = String.Empty;
					return;
				}

				machineinfo.strMACAddress = strMac.ToString();
			}
		}

		/// <summary>
		/// Set group information for the machineinfo of he instance.
		/// </summary>
		/// <param name="grouptype"></param>
		/// <param name="nDeviceTypeId"></param>
		private void SetFoundDeviceGroupInfo(string grouptype, int nDeviceTypeId)
		{
			// The type string is always overwritten, but a non-positive id leaves the previous
			// nDeviceTypeId in place.
			machineinfo.strDeviceType = grouptype;

			// there is no group for client
			if (nDeviceTypeId > 0)
			{ 
				machineinfo.nDeviceTypeId = nDeviceTypeId;
			}
		}
		private void GetMachineDeviceNameByDNS()
		{
			//获得IP 地址
			string addr = netbiosparameter.target;
			string hostname = string.Empty;
			
			//解析主机名
			if (GetHostByIP(addr, ref hostname) == true)
			{
				// Only the first label is kept, so "name.suffix" becomes "name"; a name without a
				// dot is used whole.
				int index = hostname.IndexOf('.');
				if (index >= 0)
				{
					hostname = hostname.Substring(0, index);
				}

				machineinfo.strDeviceName = hostname;
				// A DNS name marks the device as a computer, even after the fallback grouped it as
				// "other".
				machineinfo.strDeviceType = IPUtil._MachineInfo.strCOMP;

				int groupKey =  IPUtil._MachineInfo.groupIdn_Comp;
				if (groupKey > 0)
					machineinfo.nDeviceTypeId = groupKey;
			}
		}
		#endregion

		#region Public methods

		public void StartScan()
		{
			workThread.Start();
		}

		public int FireNetBIOSOverEvent()
		{
			// Copying the delegate first prevents a handler removed on another thread, between the
			// check and the call, from causing a null call. Handlers run on the scan thread, and
			// the return value is always 0.
			ScanFinishedEventHandler tmpDelegate = this.z;

			if (tmpDelegate != null)
			{
				tmpDelegate(this, System.EventArgs.Empty, this);
			}

			return 0;
		}
		#endregion

		#region Private Methods

		private int RetrieveData(string szIP, byte[] pBUF, int nWaitTimeout)
		{
			int			ret = 0;
						
			try 
			{
				//	Create a SOCKADDR_IN structure about the destination machine.

				int port = NETBIOS_UDP_PROT;
				// An unparsable address throws here and is caught below. RetrieveData then returns
				// 0 and GetMachineInfo reports failure.
				IPAddress remoteIp = IPAddress.Parse(szIP);
				IPEndPoint remoteEp = new IPEndPoint(remoteIp, port);

				int nBUF_Len = this.byNETBIOS_REQUEST.Length;

				bool bRet = true;
				
				//	发送广播包。
							
				for (int i=0; i<MAX_SEND_RETRY; i++)
				{
					int	nSents = this.m_socket.SendTo(this.byNETBIOS_REQUEST, nBUF_Len, 
						System.Net.Sockets.SocketFlags.None, remoteEp);
					
					// A short send stops the loop and skips receiving, so the result is 0.
					if (nSents != nBUF_Len)
					{
						bRet = false;
						break;
					}
					
					Thread.Sleep(10);
				}
					
				if (bRet == true)
				{
					// nWaitTimeout reaches Socket.Select, which counts in microseconds. A value of
					// 500000 allows up to half a second per try, about five seconds over all
					// tries.
					ret = this.RecvTimeout(pBUF, pBUF.Length, nWaitTimeout, szIP, remoteEp);
				}
			}
			catch
			{}
						
			return ret;
		}

		/// <summary>
		///  recvtimeout -  read a datagram from a remote machine with a specified waiting time.
		/// </summary>
		/// <param name="buf">the buffer for the received data</param>
		/// <param name="len"> the length of the buffer</param>
		/// <param name="microsec"> waiting time thau never return. unit us</param>
		/// <returns></returns>
		private int RecvTimeout(byte[] buf, int len, int microsec, 
			string fromAddr, IPEndPoint expectedEP)
		{
			try
			{
				ArrayList	readList = null;
				ArrayList	errorList = null;

				for (int i = 0; i< MAX_RECV_RETRY; ++i)
				{
					if (CancelScanning())
						break;

					ArrayList checkRead = new ArrayList();
					checkRead.Add(m_socket);

					// Only readability is checked. Select removes the socket from checkRead when
					// nothing arrives in time, which leaves Count at 0.
					Socket.Select(checkRead, readList, errorList, microsec);
					if (checkRead.Count > 0)
					{
						EndPoint recvEP = new IPEndPoint(IPAddress.Any, 0);
						
						int nRecvLen = m_socket.ReceiveFrom(buf, len, SocketFlags.None, ref recvEP);

						// IPEndPoint equality compares both address and port, so only a reply from
						// port 137 of the target ends the wait.
						if (recvEP.Equals(expectedEP))
						{
							return nRecvLen;
						}
					}
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("{1}::RecvTimeout {2} caught {0}", e.ToString(), this.GetType().Name, fromAddr);					
			}

			return 0;
		}

		/// <summary>
		/// Return true if scanning was canceled.
		/// </summary>
		/// <returns></returns>
		private bool CancelScanning()
		{
			try
			{
				// Any exception while reading the main window's flag counts as not cancelled.
				if (_DiscDll._DiscMainWnd.discMainWnd != null)
					return _DiscDll._DiscMainWnd.discMainWnd.bCancelScan;
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Convert the string by the default code page.
		/// <seealso>http://msdn.microsoft.com/en-us/library/system.text.encoding.aspx</seealso>
		/// 
		/// (Untest)
		/// </summary>
		/// <param name="str">the String to convert</param>
		/// <returns></returns>
		private string ToUnicodeByDefaultCodePage(string str)
		{
			//为每一个byte保留位置
			if(str.Length <= 0)
				return String.Empty;

			//该数组长度必须为复制的数字的长度。
			byte[] bs = new byte[str.Length];

			#region 复制字符到字节
			// Each char is cut to its low byte, so characters above 0xFF lose their upper byte.
			// Encoding.GetEncoding(0) then decodes the bytes with the system's default ANSI code
			// page.
			for(int i=0; i < str.Length; i++)
			{
				bs[i] = (byte)str[i];
			}
			#endregion

			return System.Text.Encoding.GetEncoding(0).GetString(bs);
		}

		/// <summary>
		/// FixForDoubleByteCharLanguage 
		/// </summary>
		private void FixForDoubleByteCharLanguage()
		{
			// The three text fields are converted only when a multibyte character set is in use;
			// otherwise they stay as read.
			if (IPUtil.MBCConvertor.IsMultiBytesCharSetUsed())
			{
				this.machineinfo.strDeviceName = IPUtil.MBCConvertor.ConvertUnicodeStringToDefaultEncodedString(this.machineinfo.strDeviceName);
				this.machineinfo.strJoinedGroup = IPUtil.MBCConvertor.ConvertUnicodeStringToDefaultEncodedString(this.machineinfo.strJoinedGroup);
				this.machineinfo.strUserName = IPUtil.MBCConvertor.ConvertUnicodeStringToDefaultEncodedString(this.machineinfo.strUserName);
			}
		}

		/// <summary>
		/// retrieve Info - send broadcast and wait result and then get result
		/// </summary>
		/// <param name="szIP">the target IP address</param>
		/// <param name="nWaitTimeout">wait time timeout</param>
		/// <returns> true if retrieved machine information.</returns>

		private bool GetMachineInfo(string szIP, int nWaitTimeout)
		{
			byte[]		pBUF = new Byte[1024];

			int ret = RetrieveData(szIP, pBUF, nWaitTimeout);

			if (ret == 0)
				return false;

			IPUtil.NS_RESP	pResp = new IPUtil.NS_RESP(0);

			// A non-zero result from unFormat means the reply was not usable, and machineinfo is
			// left untouched.
			int u = pResp.unFormat(pBUF);
			
			if (u != 0)
				return false;
			
			this.machineinfo.strIPAddress = szIP;
			this.machineinfo.strDeviceName = pResp.GetDeviceName();
			this.machineinfo.strJoinedGroup = pResp.GetDeviceGroupName();
			this.machineinfo.strUserName = pResp.GetUserName();
			this.machineinfo.strMACAddress = pResp.GetMACAddress();
			
			return true;
		}


		/// <summary>
		/// 根据IP 地址获得主机名
		/// </summary>
		/// <param name="IpAddressString">IpAddress</param>
		/// <param name="hostname"></param>
		/// <returns></returns>
		private	bool	GetHostByIP(string IpAddressString, ref string hostname)
		{
			//	初始化返回数据
			bool	retVal = false;

			try
			{
				//	将IP地址从字符串转为IP地址，
				//	并从IP 地址获得了 主机的Dns Entry
				IPAddress	ipTmp = IPAddress.Parse(IpAddressString);
				
				IPHostEntry	IpEntry = Dns.GetHostEntry(ipTmp);
				
				if (IpEntry.HostName != null
					&& IpEntry.HostName.Length > 0)
				{
					//非法的情况是返回的HostName是IP地址的形式字符串,比如XP返回了10.15.10.25
					try
					{
						// A reverse lookup that returns the address itself parses successfully
						// here and is rejected. Only a name that fails IPAddress.Parse is
						// accepted, through the catch.
						IPAddress.Parse(IpEntry.HostName);
					}
					catch
					{
						hostname = IpEntry.HostName;

						retVal = true;
					}
				}
			}
			catch
			{
			}
					
			return retVal;
		}
		#endregion
	}
}
