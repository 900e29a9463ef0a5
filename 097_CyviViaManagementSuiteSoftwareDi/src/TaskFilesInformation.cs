/*
 * Holds a delegated task id and a file name as public fields set by the constructor.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class TaskFilesInformation
	{
		public int delegatedTaskId;
		public string filename;

		public TaskFilesInformation(int delegatedTaskId, string filename)
		{
			this.delegatedTaskId = delegatedTaskId;
			this.filename = filename;
		}
	}
}
