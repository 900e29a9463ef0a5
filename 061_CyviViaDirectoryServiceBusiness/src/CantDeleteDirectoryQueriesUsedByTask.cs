/*
 * Builds the exception raised when a directory cannot be deleted because tasks use its queries.
 * Its message is a localized heading followed by each query on its own line.
 */
using System;

namespace CyviVia.DirectoryService.Business
{
	/// <summary>
	/// Summary description for CantDeleteDirectoryQueriesUsedByTask.
	/// </summary>
	public class CantDeleteDirectoryQueriesUsedByTask : System.ApplicationException
	{
		private static string MessageWithQueryList(System.Collections.ArrayList queries)
		{
			string bodyText = BusinessResource.ResourceManager.GetString("Directory.CantDeleteDirectory") + System.Environment.NewLine;
			// Each ArrayList item is cast to string, so an element that is not a string throws
			// InvalidCastException.
			foreach(string query in queries)
			{
				bodyText += query + System.Environment.NewLine;
			}

			return bodyText;
		}

		public CantDeleteDirectoryQueriesUsedByTask(System.Collections.ArrayList queries) : base(MessageWithQueryList(queries))
		{
		}
	}
}
