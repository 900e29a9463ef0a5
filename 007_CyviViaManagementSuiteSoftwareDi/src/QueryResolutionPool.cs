/*
 * Resolves a batch of task queries in parallel on the thread pool and blocks the caller until all
 * have finished. ResolveQueries queues one work item per query. Each worker waits for a slot on a
 * counting semaphore sized by MaxResolutions, opens its own database connection, and holds the
 * query's mutex while the resolver's OnResolveQuery runs. It then reports through
 * ProcessingComplete, and the last report sets the event that ResolveQueries waits on.
 */
using System;
using System.Collections;
using System.Threading;

using Microsoft.Win32;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using System.Security.Permissions;
using System.Security;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for QueryResolutionPool.
	/// </summary>
	public class QueryResolutionPool
	{
		#region Private Methods / Members

		/// <summary>
		/// Carries the query, pool, connection string and table into ThreadWorkCallback through its
		/// single state object.
		/// </summary>
		private class ThreadWorkItem {

			#region Private Properties
			TaskQuery _query;
			QueryResolutionPool _pool;
			ScheduledQueriesTempTable _table;
            string _connectionString = "";
			#endregion

            #region Constructor

            public ThreadWorkItem(TaskQuery query, QueryResolutionPool pool, String connectionString, ScheduledQueriesTempTable table)
			{
				_query = query;
				_pool = pool;
                _connectionString = connectionString;
				_table = table;
			}
			#endregion

            #region Properties
			public TaskQuery Query
			{
				get
				{
					return _query;
				}
			}

			public QueryResolutionPool Pool
			{
				get
				{
					return _pool;
				}
			}

            public String ConnectionString
			{
				get
				{
					return _connectionString;
				}
			}

			public ScheduledQueriesTempTable Table
			{
				get
				{
					return _table;
				}
			}
			#endregion
		}
		#endregion
		#region Properties
		TaskQuery[] _queries;
		ScheduledQueriesTempTable _table;
		ScheduledQueryResolution _resolver;
		ArrayList _processedQueries = new ArrayList();
		AutoResetEvent _processingComplete = new AutoResetEvent(false);
        string _connectionString = "";
		#endregion
		#region Constructor

		public QueryResolutionPool(ScheduledQueryResolution resolver, TaskQuery[] queries, ScheduledQueriesTempTable table, String connectionString, Int32 maxResolutions)
		{
			_queries = queries;
			_table = table;
			_connectionString = connectionString;
			_resolver = resolver;
			// The setter clamps the value to 1 through 60, so 0 becomes 1 and 100 becomes 60.
			MaxResolutions = maxResolutions;
		}
		#endregion

		#region Query Resolution

		public void ResolveQuery(CyviViaDatabase database, ScheduledQueriesTempTable table, TaskQuery query)
		{
			_resolver.OnResolveQuery(database, table, query);
		}

		private Win32Semaphore _semaphore;
		public void ResolveQueries()
		{
			// Created on each call; WaitForSemaphore and ReleaseSemaphore do nothing while it is
			// null.
			_semaphore = Win32Semaphore.GetInstance(MaxResolutions);

			// Resetting the event and the list lets the same pool run ResolveQueries again.
			_processingComplete.Reset();
			_processedQueries.Clear();
			// ProcessingComplete takes the same lock, so workers that finish early are not counted
			// until every item is queued.
			lock(this)
			{
				for(Int32 i=0;i<_queries.Length;i++)
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadWorkCallback), new ThreadWorkItem(_queries[i], this,_connectionString,_table));
				}
			}
			// With no queries nothing would ever set the event, so the wait is skipped.
			if(_queries.Length > 0)
			{
				// Wait for the query resolution threads to complete
				_processingComplete.WaitOne();
			}
			_semaphore.Close();
			_semaphore = null;

			CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(System.Diagnostics.Process.GetCurrentProcess().Id.ToString()+", Query resolution complete");
		}

		public void ProcessingComplete(TaskQuery query)
		{
			lock(this)
			{
				_processedQueries.Add(query);
				// With three queries, the third report brings the count to 3 and releases the
				// waiting caller.
				if(_processedQueries.Count >= _queries.Length)
				{
					// We are all done
					_processingComplete.Set();
				}
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(System.Diagnostics.Process.GetCurrentProcess().Id.ToString()+", "+_processedQueries.Count+" of "+_queries.Length+" queries have been completed.");
			}			
		}

        private static void ThreadWorkCallback(Object stateInfo)
		{
			ThreadWorkItem item = stateInfo as ThreadWorkItem;
			if(item == null)
			{
				return;
			}
            // Blocks until a slot is free, so at most MaxResolutions queries resolve at once while
            // the other workers wait here.
            item.Pool.WaitForSemaphore();
			// A failure, such as a database that cannot be opened, is logged as the resolver logs
			// its own, so the mutex and the slot are still released and completion is reported.
			try
			{
				DatabaseProvider dp = new DatabaseProvider(item.ConnectionString);
				using(CyviViaDatabase database = dp.Database)
				{
					Mutex mutex = item.Query.Lock();
					try
					{
						item.Pool.ResolveQuery(database, item.Table, item.Query);
					}
					finally
					{
						mutex.ReleaseMutex();
					}
				}
			}
			catch(Exception ex)
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(System.Diagnostics.Process.GetCurrentProcess().Id.ToString()+", Exception resolving query: "+ex.ToString());
			}
			// The slot is released before completion is reported, so the waiting caller closes
			// the semaphore only after every worker has released it.
            item.Pool.ReleaseSemaphore();
			item.Pool.ProcessingComplete(item.Query);
		}
		#endregion

		#region Private Utility Methods / Members
		private Int32 _maxResolutions = 1;
		private Int32 _minAllowedResolutions = 1;
		private Int32 _maxAllowedResolutions = 60;
		protected Int32 MaxResolutions
		{
			get
			{
				return _maxResolutions;
			}
			set
			{
				if(value < _minAllowedResolutions)
				{
					_maxResolutions = _minAllowedResolutions;
				}
				else if(value > _maxAllowedResolutions)
				{
					_maxResolutions = _maxAllowedResolutions;
				}
				else
				{
					_maxResolutions = value;
				}
			}
		}

        public void WaitForSemaphore()
        {
            if (_semaphore != null)
            {
                _semaphore.Wait();
            }
        }

        public void ReleaseSemaphore()
        {
            if (_semaphore != null)
            {
                _semaphore.Release();
            }
        }

		#endregion


	}
}
