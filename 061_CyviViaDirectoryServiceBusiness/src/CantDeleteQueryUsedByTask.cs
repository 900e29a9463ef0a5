/*
 * Builds the exception raised when a query cannot be deleted because tasks use it. The message is
 * either a fixed localized text, or a localized heading followed by the task names.
 */
using System.Text;
using CyviVia.DirectoryService.Business;

namespace CyviVia.DirectoryService.Business
{
	/// <summary>
	/// Summary description for CantDeleteQueryUsedByTask.
	/// </summary>
	public class CantDeleteQueryUsedByTask : System.ApplicationException
	{
		static private string MessageWithTaskList(string[] tasks)
		{
			string bodyText = BusinessResource.ResourceManager.GetString("CantDeleteQueryUsedByListedTasks") + System.Environment.NewLine;

			// Each task name goes on its own line, so an empty array gives only the heading line.
			foreach(string task in tasks){
				bodyText += task + System.Environment.NewLine;
			}

			return bodyText;
		}

		public CantDeleteQueryUsedByTask() : base(BusinessResource.ResourceManager.GetString("CantDeleteQueryUsedByTask"))
		{}
		
		
		public CantDeleteQueryUsedByTask(string[] tasks) : base(MessageWithTaskList(tasks))
		{}	
	}
}
