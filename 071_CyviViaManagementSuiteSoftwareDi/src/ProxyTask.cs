/*
 * Plain data holder for a task id with a pmf URL and hash. It is filled through the properties or
 * all at once by the three-argument constructor, and does no database work itself.
 */
using CyviVia.ManagementSuite.Data;
using System.Data.OleDb;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class ProxyTask
	{
		public int TaskId { get { return this.taskId; } set { this.taskId = value; } }
		public string PmfUrl { get { return this.pmfUrl; } set { this.pmfUrl = value; } }
		public string PmfHash { get { return this.pmfHash; } set { this.pmfHash = value; } }
		private int taskId;
		private string pmfUrl;
		private string pmfHash;


		public ProxyTask()
		{
		}

		public ProxyTask(int taskId, string pmfUrl, string pmfHash)
		{
			this.TaskId = taskId;
			this.PmfUrl = pmfUrl;
			this.PmfHash = pmfHash;
		}



	}
}
