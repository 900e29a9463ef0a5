/*
 * Keeps a database table of saved configuration file names and runs a native discovery library on
 * a background thread. IniFileTableApi adds, renames, deletes and lists rows in the IniFile table,
 * returning false instead of throwing on any error. Each CBADiscovery instance owns one worker
 * thread. When the previous instance is linked through pLast, the worker first waits for that
 * instance's event, which chains successive runs so that only one is active at a time. When a run
 * finishes, the worker raises cbadiscoveryOver and then signals its own event to release the next
 * instance.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using System.Data;

namespace _DiscDll
{
	/// <summary>
	/// Summary description for IniFileTableApi.
	/// </summary>
	public class IniFileTableApi
	{
		public IniFileTableApi()
		{
		}

		/// <summary>
		/// objId receives the new row's id. The call counts as successful only when that id is
		/// positive.
		/// </summary>
		public bool AddIniFileTable(string IniFileName, out int objId)
		{
			objId = 0;
			try
			{
				CyviViaDatabase db = CyviViaDatabase.Get();
				string[] colsNames = {"IniFileName", "Description"};
				object[] values = {IniFileName,""};
				objId = db.ExecuteInsert("IniFile", colsNames, values);
				if(objId > 0)
				{
					return true;
				}
				else
					return false;
			}
			catch
			{
				// -1 marks an exception, as distinct from the 0 or non-positive id of an insert
				// that was rejected.
				objId = -1;
				return false;
			}
		}

		/// <summary>
		/// Deletes every row with this name. It returns true even when no row matched, because only
		/// an exception yields false.
		/// </summary>
		public bool DelIniFileTable(string IniFileName)
		{
			try
			{
				CyviViaDatabase db = CyviViaDatabase.Get();
				string strSQL = "DELETE from IniFile where IniFileName = ?";
				db.ExecuteNonQueryP(strSQL, IniFileName);
			}
			catch
			{
				return false;
			}
			return true;

		}

		/// <summary>
		/// The row is found by its old name. Both columns are rewritten, so Description is reset to
		/// empty as well.
		/// </summary>
		public bool UpdateIniFileTable(string oldName, string newName)
		{
			try
			{
				string[] colsNames = {"IniFileName", "Description"};
				object[] values = {newName,""};
				string strSQL = "SELECT IniFile_IDN from IniFile where IniFileName =?";
				CyviViaDatabase db = CyviViaDatabase.Get();
				int objId = db.ExecuteScalarP(strSQL, oldName);
				if(objId > 0)
				{
					db.ExecuteUpdate("IniFile", colsNames, values, objId);
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The list is cleared before filling, and cleared again on failure, so the caller never
		/// sees a partial result. Each name is trimmed.
		/// </summary>
		public bool GetAllIniList(ref ArrayList IniFileList)
		{
			try
			{
				IniFileList.Clear();
				string strSQL = "SELECT IniFileName from IniFile";
				CyviViaDatabase db = CyviViaDatabase.Get();
				DataTable dtbl = db.ExecuteDataTable(strSQL);
				foreach (DataRow dr in dtbl.Rows)
				{
					IniFileList.Add(Convert.ToString(dr["IniFileName"]).Trim());
				}
			}
			catch
			{
				IniFileList.Clear();
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Summary description for CBADiscovery.
	/// </summary>
	public class CBADiscovery
	{
		/// <summary>
		/// subnetinfo
		/// </summary>
		public IPUtil.subnetInfo subnetinfo;

		/// <summary>
		/// ip
		/// </summary>
		public string ip;

		/// <summary>
		/// is need to do PDS2 discovery at the same time
		/// </summary>
		public bool bDoPDS2Discovery;

		/// <summary>
		/// before
		/// </summary>
		public CBADiscovery pLast;

		/// <summary>
		/// startRunEvent
		/// </summary>
		public AutoResetEvent startRunEvent = new AutoResetEvent(false);

		/// <summary>
		/// The exported DoCBADisc(uint) shares its name with the public parameterless DoCBADisc;
		/// overload resolution picks the right one by its parameters.
		/// </summary>
		[DllImport("_cbadisc.dll")]
		private static extern bool InitDll();

		[DllImport("_cbadisc.dll")]
		private static extern bool UnInitDll();

		[DllImport("_cbadisc.dll")]
		private static extern bool EnableDoPDS2();

		[DllImport("_cbadisc.dll")]
		private static extern bool DoCBADisc(uint subnetbroadcastaddress);

		[DllImport("_cbadisc.dll")]
		private static extern bool CancelDoCBADisc();

		[DllImport("_cbadisc.dll")]
		private static extern unsafe byte* GetNextMachineInfo();

		[DllImport("_cbadisc.dll")]
		private static extern bool SetDoPDS2Flag(bool bFlag);

		/// <summary>
		/// the thread in workdispatch which did dll method
		/// </summary>
		protected Thread workThread;

		/// <summary>
		/// the thread run flag
		/// </summary>
		protected bool bThreadruning = false;

		/// <summary>
		/// the result of DoThread
		/// </summary>
		private bool bSuccess;

		public CBADiscovery()
		{
			// ThreadStart binds to the parameterless DoCBADisc. A Thread can be started only once,
			// so each instance runs one discovery.
			workThread = new Thread(new ThreadStart(DoCBADisc));
			workThread.Name = String.Format("{0} main thread", this.GetType().ToString());
		}

		/// <summary>
		/// Start CBADiscover
		/// </summary>
		public void StartCBADiscover()
		{
			workThread.Start();
		}

		/// <summary>
		/// Do CBADiscover
		/// </summary>
		public void DoCBADisc()
		{
			//we need make sure the before CBADisc will don't do at the same time as this one
			if (pLast != null)
			{
				// AutoResetEvent releases a single waiter per Set, so each predecessor hands off
				// to exactly one successor. Clearing pLast drops the reference once the wait ends.
				pLast.startRunEvent.WaitOne();
				pLast = null;
			}
			startRunEvent.Reset();
			bThreadruning = true;
			Thread.Sleep(0);
			bSuccess = DoCBADiscovery();
			bThreadruning = false;
			// Handlers run on this worker thread, not the UI thread, and they run before
			// startRunEvent releases the next chained instance.
			FireEvent();
			startRunEvent.Set();
		}

		#region event
		public event cbadiscoveryEventHandler cbadiscoveryOver;
		private void FireEvent()
		{
			OnCBADiscOver(EventArgs.Empty);
		}
		protected virtual void OnCBADiscOver(EventArgs e)
		{
			// This instance is passed both as the sender and as the third argument.
			if(cbadiscoveryOver != null) cbadiscoveryOver(this, e, this);
		}
		#endregion event

		/// <summary>
		/// The library is uninitialised before it is initialised, so every run starts from a fresh
		/// init; the result of the uninit is only logged.
		/// </summary>
		private bool DoCBADiscovery()
		{
			///un init
			csUnInitDll();
			///initialize
			bool blnRet = csInitDll();
			if(!blnRet)
				return false;

			// The PDS2 flag must be set after InitDll and before the discovery call starts.
			csSetDoPDS2Flag(bDoPDS2Discovery);

			///considering some dodicks(EG: thinkpak notebook) have 2 NIC(one > 100mbps and one < 100mbps) 
			///so using predefined unicast address to do CBA.

			///comvert 
			long unicastAddress = IPUtil.IPv4Address.ConvertStringIpToLongIpN(ip);

			// Log the IP to be used for CBA Disc
			RollingLog.Log(String.Format("Using unicast address {0} in CBA Discovery",ip));

			///do CBA
			blnRet = DoCBADisc((uint)unicastAddress);
			if (!blnRet)
				return false;
			return blnRet;
		}

		/// <summary>
		/// csInitDll
		/// </summary>
		/// <returns></returns>
		private bool csInitDll()
		{
			bool blnRet = InitDll();
			
			RollingLog.Log(String.Format("{0} to initialize _cbadisc.dll",
				(blnRet==true)?"Succeeded":"Failed"));

			return blnRet;
		}
		
		/// <summary>
		/// csUnInitDll
		/// </summary>
		/// <returns></returns>
		private bool csUnInitDll()
		{
			bool blnRet = UnInitDll();
			if (!blnRet)
				RollingLog.Log("Could not uninitialize _cbadisc.dll");
			return blnRet;
		}

		/// <summary>
		/// csEnableDoPDS2
		/// </summary>
		/// <returns></returns>
		public bool csEnableDoPDS2()
		{
			bool blnRet = EnableDoPDS2();
			return blnRet;
		}

		/// <summary>
		/// csDoCBADisc
		/// </summary>
		/// <param name="subnetbroadcastaddress"></param>
		/// <returns></returns>
		private bool csDoCBADisc(uint subnetbroadcastaddress)
		{
			bool blnRet = DoCBADisc(subnetbroadcastaddress);
			return blnRet;
		}

		/// <summary>
		/// csCancelDoCBADisc
		/// </summary>
		/// <returns></returns>
		private bool csCancelDoCBADisc()
		{
			bool blnRet = CancelDoCBADisc();
			return blnRet;
		}

		/// <summary>
		/// Set pds2 flag so that dll layer can know
		/// </summary>
		/// <param name="flag"></param>
		/// <returns></returns>
		private bool csSetDoPDS2Flag(bool bFlag)
		{
			return SetDoPDS2Flag(bFlag);
		}

		/// <summary>
		/// csGetNextMachineInfo
		/// </summary>
		/// <returns></returns>
		public unsafe IPUtil.MachineInfoFromCBADiscovery csGetNextMachineInfo()
		{
			// A null pointer from the library means no further machine is available.
			byte* bfr = GetNextMachineInfo();
			if (bfr == (byte*)0)
			{
				return null;
			}

			IPUtil.MachineInfoFromCBADiscovery machineInfo = new IPUtil.MachineInfoFromCBADiscovery();

			// Only the first nHeaderLen bytes are copied from the native buffer into a managed
			// array, and machineInfo.unFormat then parses them.
			int headerLen = machineInfo.nHeaderLen;
			byte[] headerbfr = new byte[headerLen];
			for (int i=0; i<headerLen; i++)
			{
				headerbfr[i] = bfr[i];
			}

			machineInfo.unFormat(headerbfr);

			return machineInfo;
		}

	}
}
