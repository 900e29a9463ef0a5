/*
 * Resolves a host name to an IP address on a background thread with below-normal priority. The
 * file also defines DomainEventArgs, a plain carrier for a domain type, name, address and count.
 * Start records the name, adds the handler and starts a new thread. ResolveAddressThreadProc tries
 * the full name, then its first label, stores the result in strIpAddr and invokes the handlers
 * with the instance as the last argument, so they can read strDnsName and strIpAddr. Stop aborts
 * and joins the thread, and the thread proc catches and resets the abort so the thread ends
 * quietly.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using CyviVia.ManagementSuite.Database;

namespace _DiscDll
{
	/// <summary>
	/// Summary description for DomainEventArgs.
	/// </summary>
	public class DomainEventArgs : EventArgs
	{
		public enum Type { NT, LDAP };
		public Type type;
		public string name;
		public string ip;
		public int count;

		public DomainEventArgs(Type type, string name, string ip, int count)
		{
			this.type = type;
			this.name = name;
			this.ip = ip;
			this.count = count;
		}
	}
}

namespace _DiscDll
{
	/// <summary>
	/// DnsResolve 根据IP 地址解析主机名
	/// </summary>
	public class DnsResolve
	{
		#region non-static fields
		private event dnsEventHandler	aa = null;
		
		private System.Threading.Thread _workThread = null;
		private string _strDnsName;
		private string _strIpAddr;

		#endregion

		/// <summary>
		/// This counter is shared by all instances and used only to number thread names: "Ip
		/// Resolve 0", "Ip Resolve 1" and so on.
		/// </summary>
		private static uint seq = 0;
		
		private event dnsEventHandler notificationHandler
		{
			add
			{
				lock (this)
					this.aa += value;
			}
			remove
			{ 
				lock (this)
					this.aa -= value;
			}
		}

		#region Public properties
		public Thread workThread
		{
			get { return _workThread; }
		}

		public string strDnsName
		{
			get { return _strDnsName; }
		}

		public string strIpAddr
		{
			get { return _strIpAddr; }
		}
		#endregion

		#region Create work thread
		private void CreateWorkThread()
		{
			this._workThread = new System.Threading.Thread(new ThreadStart(this.ResolveAddressThreadProc));
			this._workThread.Priority = System.Threading.ThreadPriority.BelowNormal;
			this._workThread.IsBackground = true;
			this._workThread.Name = "Ip Resolve " + DnsResolve.seq.ToString();
			DnsResolve.seq++;
		}
		#endregion
		
		#region Start thread
		/// <summary>
		/// start and return working thread
		/// </summary>
		/// <param name="dnsname"></param>
		/// <param name="handler"></param>
		/// <returns></returns>
		public System.Threading.Thread Start(string dnsname, dnsEventHandler handler)
		{
			// Each call builds a new thread and adds another handler without removing earlier
			// ones. Calling Start twice on one instance therefore delivers the second result to
			// both handlers.
			this.CreateWorkThread();

			if (this._workThread != null)
			{
				this._strDnsName = dnsname;
				this.notificationHandler += handler;
				this._workThread.Start();
			}

			return this._workThread;
		}
		#endregion
		
		#region Stop thread
		public void Stop()
		{
			if(this._workThread != null)
			{
				this._workThread.Abort();
				RollingLog.Log("Abort: " + _workThread.ToString());
				// Join blocks the caller until the thread proc has caught the abort and returned.
				this._workThread.Join();
			}
		}
		#endregion
		
		#region Public methods
		/// <summary>
		/// ResolveAddressThreadProc - 获得IP地址
		/// </summary>
		public void ResolveAddressThreadProc()
		{
			try
			{
				this._strIpAddr = GetIPAddressByHostName(this.strDnsName);

				// IndexOf('.') > 0 requires a dot after the first character. A failed
				// "name.suffix" is retried as "name", but ".name" is not retried.
				if (this.strIpAddr.Length == 0	// failed to resolve.
					&& this.strDnsName.IndexOf('.') > 0)
				{
					// It can be a domain name which discovery does NOT like.
					string[] hostNameComp = this.strDnsName.Split('.');
					string hostNameOnly = hostNameComp[0];

					this._strIpAddr = GetIPAddressByHostName(hostNameOnly);
				}

				// This call is reached only when no abort arrives first, so an aborted resolve
				// never notifies its handlers.
				this.FireEventHandler();
			}
			catch (ThreadAbortException exc)
			{
				RollingLog.Log("DnsResolve.ResolveAddressThreadProc caught ThreadAbortException; resetting. Exception message: {0}", exc.Message);
				// ResetAbort cancels the automatic rethrow of ThreadAbortException at the end of
				// the catch, so the thread finishes normally.
				Thread.ResetAbort();
			}
		}

		/// <summary>
		/// Fire DnsEventHandlers registered.
		/// </summary>
		private void FireEventHandler()
		{
			dnsEventHandler tmpDelegate = this.aa;
			if (tmpDelegate != null)
			{
				tmpDelegate(this, System.EventArgs.Empty, this);
			}
		}

		#endregion
		
		#region Private methods

		/// <summary>
		/// Resolves the first IP address of the host name; returns an empty string on failure.
		/// </summary>
		/// <param name="hostName"></param>
		/// <returns></returns>
		public static string GetIPAddressByHostName(string hostName)
		{
			//	初始化Dns实体

			try
			{
				///
				// If entered as a forward slash instead of backwards, IPHostEntry will throw a argument exception, 
				// which will swollow up the thrown exception when attempting to resolve the IPAddress,
				// which results in a timed-out handle on the window, and a 3 second delay before progressing.
				// In addition, an un-terminated resolveAddress thread will remain until the timelimit runs out.
				// by checking to see if the string is zero length, and thus not resolvable, we save ourselves the
				// time of a throw/catch exception.
				///
				if ((hostName != null) && (hostName.Length > 0))
				{
					// Only AddressList[0] is returned, in whichever address family the resolver
					// lists first.
					IPHostEntry	IpEntry = Dns.GetHostEntry(hostName);
			
					if ((IpEntry != null)
						&& (IpEntry.AddressList.Length > 0))
					{
						return IpEntry.AddressList[0].ToString();
					}

					// An entry with no addresses is logged and falls through to the empty-string
					// result, the same as a thrown exception.
					RollingLog.Log("Failed to resolve IP address for {0}", hostName);
				}
			}
			catch(Exception except) 
			{
				RollingLog.Log("Error resolve " + hostName + ": " + except.Message);
			}
	
			return "";
		}
		#endregion
	}
}
