/*
 * Resolves one node's operating system string on a background thread running at below-normal
 * priority. Start stores the search info, credentials, detection mode and callback, then starts
 * the thread. The thread builds a directory path from the node's domain and name, resolves the OS,
 * writes the result into Info.Os and invokes every subscribed handler. Resolve tries a directory
 * lookup first and falls back to fingerprinting the node's IP, depending on the mode flags. Stop
 * aborts the thread and waits for it to end.
 */
using System;
using System.Threading;
using System.DirectoryServices;

namespace _DiscDll
{
	/// <summary>
	/// Resolves the operating system of a node on a worker thread.
	/// </summary>
	public class OsDetection
	{
		/// <summary>
		/// Shared by all instances: each constructor takes the next value as its thread-name
		/// suffix, so the first instance's thread name ends in 0.
		/// </summary>
		static uint	seq;
		private osEventHandler 	g;
		private Thread 				_workThread; 
		private SearchInfo 		_info;
		private string			_user;
		private string			_password;
		private OsDetectionType scanType = OsDetectionType.DomainBased;

		private event osEventHandler deleHandler
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { g += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { g -= value; }
		}

		public Thread workThread
		{
			get 	{ return _workThread; }
		}

		public SearchInfo Info
		{
			get{ return _info; }
		}


		public OsDetection()
		{
			// Each instance owns exactly one thread, and a thread can be started only once, so
			// Start works once per instance.
			_workThread = new Thread(new ThreadStart(Resolvex));
			_workThread.Name = String.Format("{0} thread {1}", GetType().ToString(), seq++);
			_workThread.Priority = ThreadPriority.BelowNormal;
			_workThread.IsBackground = true;
		}

		[Obsolete("use Start(SearchInfo info, string user, string password, OsDetectionType type, osEventHandler handler)")]
		public Thread Start(SearchInfo info, string user, string password, int type, osEventHandler handler)
		{
			return Start(info, user, password, (OsDetectionType)type, handler);
		}
		
		public Thread Start(SearchInfo info, string user, string password, OsDetectionType type, osEventHandler handler)
		{
			_info 		= info;
			_user		= user;
			_password	= password; 
			scanType	= type; 
			g += handler;
			_workThread.Start();
			return _workThread;
		}

		public void Stop()
		{
			if (null != _workThread)
			{
				// Abort raises ThreadAbortException inside Resolvex, and the Join that follows
				// waits until the thread has finished.
				_workThread.Abort();
				Console.WriteLine("Abort: " + _workThread.ToString());
				_workThread.Join();
			}
		}

		protected void Resolvex()
		{
			try
			{
					string	rootPath = Searcher.BuildServerPath(NTSearcher.schemeName, _info.Domain);
					_info.Os = Resolve(rootPath + @"/" + _info.Name);
					FireEventHandler();
			}
			catch (ThreadAbortException threadException)
			{
				Console.WriteLine("Thread - caught ThreadAbortException - resetting."); 
				Console.WriteLine("Exception message: {0}", threadException.Message); 
				// ResetAbort lets the thread end normally once this handler returns, instead of
				// having the abort rethrown.
				Thread.ResetAbort();
			}
		}

		private void FireEventHandler()
		{
			if(g != null)
			{
				// The detector is passed both as sender and as the third argument, so handlers can
				// read Info.Os from it.
				g(this, EventArgs.Empty, this);
			}
		}

		public static bool IsDomainBased(OsDetectionType type)
		{
			return (type & OsDetectionType.DomainBased) != 0;
		}

		public static bool IsFingerprintBased(OsDetectionType type)
		{
			return (type & OsDetectionType.FingerprintBased) != 0;
		}

		protected string Resolve(string path)
		{
			string result = string.Empty;

			if (IsDomainBased(scanType))
			{
				DirectoryEntry entry = new DirectoryEntry(path, _user, _password);
				entry.UsePropertyCache = false;
				try 
				{
					// If either property is absent, its Value is null and ToString throws. The
					// catch then leaves result empty, which lets the fingerprint branch run.
					result = entry.Properties["OperatingSystem"].Value.ToString() + " " +
						entry.Properties["OperatingSystemVersion"].Value.ToString();
				}
				catch (Exception e) 
				{
					Console.WriteLine(e.Message);
				}
				entry.Close();
				entry.Dispose();
				entry = null;
			}

			// The flags combine. With both set, fingerprinting runs only when the directory lookup
			// produced nothing. With only FingerprintBased set, it always runs.
			if ((result.Length == 0) && IsFingerprintBased(scanType))
			{
				result = UnManagedNodesApi.QuickAndDirtyFingerprint(_info.Ip);
				Console.WriteLine("Ip fingerprint result: " + result);
			}

			return result;
		}
	}
}
