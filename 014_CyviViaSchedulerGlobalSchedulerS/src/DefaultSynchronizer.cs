/*
 * Supplies no-op DoWork overrides that return true, so a subclass overrides only the overload it
 * needs. The task-id Synchronize on the two subclasses shown does nothing per link and returns
 * true.
 */
using System.Data;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	public abstract class DefaultSynchronizer:Synchronizer
	{
		protected DefaultSynchronizer()
		{
		}

		protected override bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter){
			return true;
		}
		protected override bool DoWork(DataRow linkInfoRow, CyviViaDatabase rollupDatabase, IQueryFormatter queryFormatter, int[] taskIds){
			return true;
		}
	}
}
