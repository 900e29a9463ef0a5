/*
 * A COM-visible class that resolves the prerequisites of every prerequisite query targeted by a
 * task, one query at a time.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.Queries;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
	[Guid("F0BD6CEC-E9BD-47b3-A6BD-F1EC69BC9B07")]
	public class PreReqQueryResolver : IPreReqQueryResolver
	{
		[MTAThread]
		public void ResolveAllPreReqQueries(string connectionString)
		{
			// Each query is resolved in its own try block, so a failing query does not end the pass. The
			// exception is written to the rolling log and is never passed back to the COM caller.
			try
			{
				Data.TaskTable taskTable = new Data.TaskTable(connectionString);
				int[] preReqQueryIds = taskTable.GetAllTargetedPreReqQueryIds();
				foreach(int preReqQueryId in preReqQueryIds)
				{
					try
					{
						Query preReqQuery = new Query(connectionString, preReqQueryId);

						preReqQuery.ResolvePrerequisites();
					}
					catch (Exception ex)
					{
						RollingLog.Log("Exception resolving pre req query " + preReqQueryId + ": " + ex.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("Exception resolving pre req queries: " + ex.ToString());
			}
		}
	}

}
