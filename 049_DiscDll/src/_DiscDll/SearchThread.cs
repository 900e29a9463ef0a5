/*
 * Base class for background searches. It owns one worker thread that runs the subclass's
 * SearchProc, a searcher holding a name-keyed table of found devices, and a pool of per-device DNS
 * threads. SyncForGetDetailedInfo starts one resolver thread per device, up to a set maximum, and
 * blocks until DnsCallBack has seen every thread report back. Resolved entries collect in
 * _listTemp, and CopySearcherList then replaces the table with them. _mut guards _listThreads and
 * _listTemp between the worker and the callbacks. Stop, called directly or by TimerTick after a
 * silence, aborts everything once and raises the search-over event.
 */
using System;
using System.Collections;
using System.Threading;
using System.Net.Sockets;

namespace _DiscDll
{
	public delegate void SearchThreadEventHandler(object sender, EventArgs e);

	public abstract class SearchThread:CancelableScanner
    {
		/**
		 * Temporary storage to allow childs to add to list after search finished
		 **/
		protected	ArrayList		_listThreads = new ArrayList();

		/**
		 * Temporary storage to allow the thread to finish up
		 *  calling the rest of the searching threads
		 **/
		protected	ArrayList		_listTemp = new ArrayList();

		/**
		 *	Search thread
		 **/
		protected	System.Threading.Thread		_workThread;


		protected	Searcher	 _searcher;


		/// <summary>
		/// Set only once, under lock(this), by Stop; the creation loop and DnsCallBack check it so
		/// they stop starting or handling work.
		/// </summary>
		protected	bool		_bStop;


		/// <summary>
		/// Counts devices that have not yet been given a resolver thread; DnsCallBack signals
		/// completion only when this is zero and no threads remain.
		/// </summary>
		protected	int			_nTotal;


		/**
		 *	We need a Mutex to make our code thread safe
		 */
		protected Mutex _mut = new Mutex();
		protected AutoResetEvent waitEvent = new AutoResetEvent(false);

		/// <summary>
		/// Signalled by DnsCallBack when all resolver threads are done; SyncForGetDetailedInfo
		/// resets it and waits on it.
		/// </summary>
		protected ManualResetEvent allDone = new ManualResetEvent(false);

		/**
		 * The tickCount for timing out
		 **/
		protected int tickCount = 0;

		/**
		 * The number of ticks before timeout
		 **/
		protected const int RESPONSE_TIMEOUT = 15;


		/**
		 * The maximum number of threads
		 **/
		protected const int max_threads = 32;


		public SearchThread()
		{
			// The thread is created here but not started; a Thread can be started only once, so
			// each instance runs a single search.
			CreateWorkThread();
		}

		private void CreateWorkThread()
		{
			_workThread=new Thread(new ThreadStart(SearchProc));
			_workThread.IsBackground=true;
			_workThread.Name=string.Format("{0} thread", this.GetType().ToString());
		}

		// 
		// Used by derived classed to start the search thread
		protected abstract void SearchProc();


		protected string Server
		{
			get
			{
				return _searcher.Server;
			}
			set
			{
				_searcher.Server=value;
			}
		}

		protected string User
		{
			get
			{
				return _searcher.User;
			}
			set
			{
				_searcher.User=value;
			}
		}

		protected string Password
		{
			get
			{
				return _searcher.Password;
			}
			set
			{
				_searcher.Password=value;
			}
		}


		// 
		//  Use this method to get the search result after triggered
		//    the  discoverOver event
		// 
		public Hashtable GetDeviceList()
		{
			return _searcher.GetDeviceList();
		}



		//
		//  Works like constructor, used to start the search thread
		public void Start(string server)
		{
			if (_workThread!=null)
			{
				Server=server;
				_workThread.Start();
			}
		}


		/**
		 *   Works like constructor, used to start the search thread
		 **/
		public void Start(string server, string user, string password)
		{
			if (_workThread!=null)
			{
				Server=server;
				User=user;
				Password=password;
				_workThread.Start();
			}
		}


		// reference on stop
		protected event SearchThreadEventHandler eventSearchOver;


		/** 
		 * Used to stop search threads
		 **/
		public void Stop(ref CancelScanHandler theCancelEvent)
		{
			RemoveCancelHandler(ref theCancelEvent, new CancelScanHandler(this.Stop));
            
			Stop();
		}

        
		/**
		 * Stop the search thread and the child threads generated to
		 *  do other tasks.
		 **/
		public void Stop()
		{
			CyviVia.ManagementSuite.Database.RollingLog.Log("Stop called.");

			lock(this)
			{
				// The lock ensures that only the first call runs the shutdown, even if the timer
				// and a cancel request arrive together; later calls return at once.
				if (_bStop) return;
				_bStop=true;
			}
			
			CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: waiting on mutex");
			// Taking _mut waits for any callback or thread-creation step in progress, so
			// _listThreads does not change while it is walked.
			_mut.WaitOne();
			
			CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: got mutex; aborting threads...");
			try
			{
				//Abort threads
				foreach (Thread t in _listThreads)
				{
					t.Abort();
				}
			}
			catch
			{
				CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: caught exception while aborting threads");
			}

			CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: threads aborted; joining worker thread");
			// Abort and join _workThread
			if (_workThread!=null)
			{
				CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: aborting and joining worker thread");
				_workThread.Abort();
				// Waits at most one minute; a derived SearchProc may catch and reset the abort so
				// it can end on its own.
				if ((_workThread.ThreadState & ThreadState.Unstarted) == 0)
					_workThread.Join(new TimeSpan(0, 1, 0)); // yield 1 minutes to thread finish up
				CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: _workThread either aborted or timeed-out");
			}

			CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: releasing mutex");
			_mut.ReleaseMutex();

			Thread.Sleep(2000);

			CyviVia.ManagementSuite.Database.RollingLog.Log("Stop: firing search over event");
			SendSearchOverMessage();
		}

		/**
		 * This is a timer service which is controlled outside of this class.
		 *   This allows us to use the same mechanism to do the tasks in the discovery
		 *   as is done in the deeper discovery.
		 *  THis function is called every 1 second.
		 **/
		public void TimerTick(object obj, EventArgs e)
		{
			// The post-increment compares the old count: with RESPONSE_TIMEOUT 15, the 17th tick
			// with no TimerReset sees 16 > 15 and calls Stop. Later ticks reach Stop again, but it
			// returns early.
			if (tickCount++ > RESPONSE_TIMEOUT)
			{
				CyviVia.ManagementSuite.Database.RollingLog.Log("TimerTick: timeout; calling Stop ...");
				Stop();
				CyviVia.ManagementSuite.Database.RollingLog.Log("TimerTick: returned from Stop");
			}
		}

		/**
		 * Called every time there is more information returned from
		 *   a machine.
		 **/
		protected void TimerReset()
		{
			// Each DNS reply restarts the countdown, so the timeout measures silence, not total
			// search time.
			tickCount = 0;
		}

		//
		// Progress notification; subscribe to it by calling AddNotifyHandler
		// 
		protected event DomainEventHandler eventNofity;

		// 
		//  Subscribe to the progress notification.
		//
		public void AddNotifyHandler(DomainEventHandler handler)
		{
			eventNofity+=handler;
		}

		// 
		// Subscribe to the SEARCH OVER notification
		// 
		public void AddSearchOverHandler(SearchThreadEventHandler handler)
		{
			eventSearchOver+=handler;
		}

		// 
		//  Tell all subscribers that the search has finished.
		protected void SendSearchOverMessage()
		{
			// Copying the delegate to a local means a subscriber removed between the null check
			// and the call cannot cause a null call.
			SearchThreadEventHandler  handler=eventSearchOver;
			if (handler!=null) 
				handler(this, EventArgs.Empty);
		}

		// Send update of search to all subscribers
		protected void SendEventNofity(DomainEventArgs args)
		{
			DomainEventHandler handler=eventNofity;
			if (handler!=null) 
				handler(this, args);
		}

		/**
		 *  Copy the temp search devices to the global hash table.
		 **/
		protected void CopySearcherList()
		{
			// The table is emptied before it is refilled, so devices whose names did not resolve
			// to an address drop out of the result.
			_searcher.GetDeviceList().Clear();
			foreach(SearchInfo info in _listTemp)
			{
				_searcher.Add(info);
			}
			_listTemp.Clear();
		}


		//
		// This function create the scan threads that will find the IP addresses using DNS
		//    Derived classes of this need to override the phases for more
		//    detailed scan threads.
		// 
		protected virtual Thread GetTempThread(bool bForDNS, SearchInfo info)
		{
			DnsResolve dns = new DnsResolve();
			Thread thread = null;

			// bForDNS is not used here. The returned thread is tracked in _listThreads and removed
			// by DnsCallBack when the lookup reports back.
			thread = dns.Start(info.DnsName, new dnsEventHandler(DnsCallBack));
			return thread;
		}






		/**
		 *  Called as a callback function for when DnsResolve finds an IP address from DNS name.
		 **/
		public void DnsCallBack(object sender, EventArgs e, DnsResolve dnsResolve)
		{
			// After Stop, late callbacks return before touching the shared lists.
			if (_bStop) return;
			_mut.WaitOne();

			if (dnsResolve.strIpAddr.Length > 0)
			{
				try
				{
					Hashtable dansList = _searcher.GetDeviceList();
					if(dansList.ContainsKey(dnsResolve.strDnsName))
					{
						SearchInfo info=(SearchInfo)dansList[dnsResolve.strDnsName];
						info.Ip=dnsResolve.strIpAddr;
						_listTemp.Add(info);
					}
				}
				catch {}
			}
			// The thread is removed whether or not the name resolved, which lowers the count that
			// the creation loop in SyncForGetDetailedInfo waits on.
			_listThreads.Remove(dnsResolve.workThread);
			_mut.ReleaseMutex();
			waitEvent.Set();

			// mark that information has been returned
			TimerReset();

			// Progress reports the host part before the first dot (pc1.example.local gives pc1)
			// and the running count of resolved devices.
			DomainEventArgs args = new DomainEventArgs(DomainEventArgs.Type.LDAP, dnsResolve.strDnsName.Split('.')[0],
				dnsResolve.strIpAddr, _listTemp.Count);

			SendEventNofity(args);

			//if all threads finished OR we got ALL the ip addresses (for ADSearcher)
			// then set the event to allow the searcher to continue
			if(_listThreads.Count == 0 && _nTotal == 0)
			{
				// Both counts must be zero: the thread list can be empty between starts while
				// devices are still waiting for a thread.
				allDone.Set();
			}
		}


		
		/** 
		 * Syncronize the original search thread
		 **/
		protected void SyncForGetDetailedInfo(bool bForDNS, int iMaxThreads)
		{
			// Resetting first keeps a signal left over from an earlier round from releasing the
			// wait too early.
			allDone.Reset();

			//Temporary storage of thread
			Thread tempThread;

			_nTotal = _searcher.Count;

			_listTemp.Clear();

			foreach(DictionaryEntry s in _searcher.GetDeviceList())
			{
				//check if we should be stopped
				if(_bStop) break;

				_mut.WaitOne();
				//if to many threads are running, then wait internal to allow threads to complete
				while(_listThreads.Count >= iMaxThreads)
				{
					// The mutex is released while sleeping so that DnsCallBack can remove finished
					// threads; holding it would stall the count forever.
					_mut.ReleaseMutex();
					Thread.Sleep(200);
					_mut.WaitOne();
				}

				//create a temp thread
				tempThread = GetTempThread(bForDNS,((SearchInfo)s.Value));
				// The list add and the _nTotal decrement happen together under _mut, so a callback
				// never sees one updated without the other.
				_listThreads.Add(tempThread);
				_nTotal--;

				_mut.ReleaseMutex();
			}

			// Blocks until the last callback signals, or passes at once when no thread was started.
			// On Stop, this thread is aborted instead of being released here.
			if (_listThreads.Count == 0 && _nTotal == 0)
				allDone.Set();
			allDone.WaitOne();
		}
		
    }
}
