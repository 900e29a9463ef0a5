/*
 * Runs a directory search on the inherited worker thread: each queued organizational-unit setting
 * is searched with its own credentials, or one default search runs when none were given. The names
 * found are then resolved to addresses by up to 32 DNS threads before the search-over event fires.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using INIReaderAPI;

namespace _DiscDll
{
	public class AdSearch : SearchThread
    {
        private List<LDAPSettings> _listOU = new List<LDAPSettings>();

		public AdSearch()
			:base()
		{
			_searcher=new AdSearcher();
		}


        public void Start(List<LDAPSettings> list)
        {

			if (_workThread!=null)
			{
				// The list must be stored before the thread starts, because SearchProc reads it on
				// the new thread.
				_listOU = list;
				_workThread.Start();
			}

        }

		protected override void SearchProc()
		{
			try
			{
				if (_listOU.Count > 0)
				{
					foreach (LDAPSettings ldl in _listOU)
					{
						CyviVia.ManagementSuite.Database.RollingLog.Log("Searching: {0}", ldl.orgainzeunit);
						_searcher.Search(ldl.orgainzeunit, ldl.username, ldl.password);
					}
				}
				else
				{
					_searcher.Search();
				}
		
				if (_searcher.Count > 0)
				{
					SyncForGetDetailedInfo(true, 32);
					CopySearcherList();
				}

				SendSearchOverMessage();
			}
			catch (ThreadAbortException tae)
			{
				CyviVia.ManagementSuite.Database.RollingLog.Log("Thread - caught ThreadAbortException - resetting.");
				CyviVia.ManagementSuite.Database.RollingLog.Log("Exception message: {0}", tae.Message);
				// Resetting the abort lets the worker end normally when Stop aborts it, instead of
				// the abort being raised again when the catch ends.
				Thread.ResetAbort();
			}
		}

    }
}
