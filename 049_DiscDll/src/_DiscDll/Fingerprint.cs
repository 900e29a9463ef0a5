/*
 * Guesses one host's operating system through the native library on a worker thread, optionally
 * with SNMP. Instances can be chained through pLast. Each worker first waits for the previous
 * instance's startRunEvent, so the guesses run one after another. A worker writes its result into
 * machinfo only when no OS description exists yet. It then raises fingerprintOver and sets its own
 * event to release the next worker. FingerPrintIP runs the same lookup synchronously.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text;


namespace _DiscDll  
{
	/// <summary>
	/// This class will run as a thread for OS fingerprinting
	/// </summary>
#pragma warning disable 618
	[Obsolete("should only use NmapFingerprinter now")]
	public class FingerPrint
	{
#pragma warning restore 618

		//------------------------------------------------------------------------------
		// DLL imports
		//------------------------------------------------------------------------------
		protected const int MAX_OS_STRING_LEN = 1024;
 
		/// <summary>
		/// The StringBuilder is marshalled as an output buffer, and nLen passes its capacity.
		/// </summary>
		[DllImport("_cbadisc.dll")]
		private static extern bool GetHostMaybeOS( string ip, [Out] StringBuilder lpDefault, int nLen);

		

		/// <summary>
		/// GetPossibleHostOS calls this before every lookup, so the SNMP choice applies to the call
		/// that follows.
		/// </summary>
		[DllImport("_cbadisc.dll")]
		private static extern void SetSnmpParameter(bool bUseSnmp, string szCommunityName); 

		#region member variable and function

		protected Thread		workThread;
		protected bool			bThreadruning;

		/// <summary>
		/// The instance whose completion this worker waits for; it is cleared once that wait
		/// returns.
		/// </summary>
		public	FingerPrint pLast=null;

		public IPUtil._MachineInfo  machinfo;
				
		//---------------------------------
		// Delegate definition
		public delegate void FingerPrintEventHandler(
			FingerPrint sender,
			EventArgs   e,
			FingerPrint tp);

		//---------------------------------
		// Event definition
		public event  FingerPrintEventHandler fingerprintOver;
		
		/// <summary>
		/// Set when this worker finishes; because it auto-resets, one WaitOne consumes the signal.
		/// </summary>
		public AutoResetEvent startRunEvent=new AutoResetEvent(false);
		

		//---------------------------------
		// Constructor

		public FingerPrint()
		{
			// The thread is created once per instance, and a Thread can be started only once, so
			// StartCBADiscover or StartScan may run once per object.
			workThread = new Thread( new ThreadStart(this.FingerPrintThreadProc) );
			workThread.Name = String.Format("{0} thread", this.GetType().ToString());

		}

		
		/// <summary>
		/// This method will start a thread.
		/// </summary>
		public void StartCBADiscover()
		{
  
			workThread.Start();
		}


	   	
		

		public void QuitFingerPrintThread()
		{
			bThreadruning = false;
		}

		public StringBuilder m_maybeOS = new StringBuilder(MAX_OS_STRING_LEN);

		/// <summary>
		/// this method runs as a separate thread.
		/// </summary>
		protected void FingerPrintThreadProc()
		{
	
#pragma warning disable 618, 168 //swallowing all errors from dll
			try
			{

				if(pLast!=null)
				{
					// Blocks until the previous instance has fired its event, which keeps the
					// chained lookups serial.
					pLast.startRunEvent.WaitOne();
					pLast=null;
				}
				
				
				startRunEvent.Reset();
		
				bThreadruning = true;
				// Restores the full 1024-character capacity before the native call fills the
				// buffer.
				m_maybeOS.Capacity = MAX_OS_STRING_LEN;

				GetPossibleHostOS(machinfo.GetUnpaddedIp(), bUseSnmp, strCommunityName, m_maybeOS);

				string maybeOS = m_maybeOS.ToString();
				
				// An existing description wins; the guess fills strOSDescr only when it is empty.
				if (machinfo.strOSDescr.Length==0)
					machinfo.strOSDescr += maybeOS;

					
				
		
			}
			catch
			{

			}

   
			// Reached whether or not the lookup threw, so the event fires and the next instance is
			// released even on failure.
			bThreadruning = false;

			FireEvent();

			// Signalled last, after the fingerprintOver handlers have returned.
			startRunEvent.Set();  
		}

		//*********************************************************
		//*
		//  these functions are not in the thread
		//*
		//**********************************************************
		public bool bUseSnmp;
		public string strCommunityName;

		[Obsolete("use CbaDiscDll.SetCancelScanFlag(bool)")]
		public static bool SetFingerPrintFlag(bool bFlag)
		{
			CbaDiscDll.SetCancelScanFlag(bFlag);
			return true;
		}

		/// <summary>
		/// When the call succeeds with a result beginning "UNKNOWN", the buffer is cleared, so
		/// callers see an empty string.
		/// </summary>
		private static bool GetPossibleHostOS(string ip, bool bUseSnmp, string szCommunityName, StringBuilder sb)
		{
            SetSnmpParameter(bUseSnmp, szCommunityName);
            bool bSucceed = GetHostMaybeOS(ip, sb, sb.Capacity);
            if (bSucceed && sb.ToString().StartsWith("UNKNOWN"))
            {
                // This is UNKNOWN, leave as empty
                sb.Remove(0, sb.Length);
            }

		    return bSucceed;
		} // static bool GetPossibleHostOS


		public string FingerPrintIP(string targetIP)
		{
			string strMaybeOS = string.Empty;

			// Shares m_maybeOS with the worker thread's lookup.
			m_maybeOS.Capacity = MAX_OS_STRING_LEN;
			GetPossibleHostOS(targetIP, bUseSnmp, strCommunityName, m_maybeOS);
			strMaybeOS += m_maybeOS;
			// An empty guess, including a cleared "UNKNOWN" result, is returned as
			// OsTypes.Unknown.
			if(string.IsNullOrEmpty(strMaybeOS))
			{
				strMaybeOS = OsTypes.Unknown;
			}

			return strMaybeOS;
		}

		private void FireEvent()
		{
			// Copying the event into a local keeps an unsubscribe between the check and the call
			// from causing a null invocation.
			FingerPrintEventHandler handler = fingerprintOver;
			if (handler != null)
				handler(this, EventArgs.Empty, this);
		}

		public void StartScan()
		{
			workThread.Start();
		}
		#endregion

	}

#pragma warning restore 618

}
