/*
 * Keeps an in-memory list of a task's files, each a source URI, destination path and hash, with
 * one entry per source URI. Load replaces the list from the table and AddFile replaces or appends
 * entries. Commit compares the list against freshly loaded rows, updating changed rows, inserting
 * new ones and deleting rows that are no longer listed. The table is written only in Commit.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Encapsulates all of the files associated with a 
	/// software distribution task.
	/// </summary>
	public class TaskFiles
	{
		/// <summary>
		/// Because this is a struct, the ArrayList holds boxed copies, so an entry is changed by
		/// replacing it, as AddFile does.
		/// </summary>
		protected struct TaskFileInformation
		{
			public string sourceUri;
			public string destinationPath;
			public string hash;
		}

		// All members
		protected int _taskId;
		protected ArrayList _files = new ArrayList();
		protected CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskFilesTable _table;

		// All construction methods
		public TaskFiles(string connectionString, int taskId)
		{
			_table = new TaskFilesTable(connectionString);
			_taskId = taskId;
		}

		// Properties
		protected int TaskId
		{
			get { return _taskId; }
		}

		protected ArrayList Files
		{
			get { return _files; }
			set { _files = value; }
		}

		protected TaskFilesTable Table
		{
			get { return _table; }
		}

		public int Count
		{
			get { return Files.Count; }
		}

		// All data access methods
		public void GetFile(int index, ref string sourceUri, ref string destinationPath, ref string hash)
		{
			// The index must be in the range 0 to Count-1.
			TaskFileInformation fileInfo = (TaskFileInformation)Files[index];
			sourceUri = fileInfo.sourceUri;
			destinationPath = fileInfo.destinationPath;
			hash = fileInfo.hash;
		}

		// All methods to handle loading and committing task files.
		public void Load()
		{
			Files = LoadTaskFiles();
		}

		protected ArrayList LoadTaskFiles()
		{
			ArrayList fileList = new ArrayList();

			DataTable fileTable = Table.Load(TaskId);
			// On null or empty results the list is empty, so Load clears the files and Commit
			// inserts every listed file.
			if(fileTable == null || fileTable.Rows == null || fileTable.Rows.Count == 0)
				return fileList;

			TaskFileInformation fileInfo;
			foreach (DataRow row in fileTable.Rows)
			{
				// Convert.ToString turns DBNull into an empty string, so null columns compare
				// equal to empty strings in Commit.
				fileInfo.sourceUri = System.Convert.ToString(row["SourceUri"]);
				fileInfo.destinationPath = System.Convert.ToString(row["DestinationPath"]);
				fileInfo.hash = System.Convert.ToString(row["Hash"]);
				fileList.Add(fileInfo);
			}
			return fileList;
		}

		public void Commit()
		{
			// Load all the files
			ArrayList oldFileList = LoadTaskFiles();

			// Create and/or update all the changed files
			TaskFileInformation fileInfo;
			foreach (TaskFileInformation element in Files)
			{
				fileInfo = element;
				bool matchedFile = false;
				foreach (TaskFileInformation oldFileInfo in oldFileList)
				{
					// Matching is exact and case-sensitive on sourceUri: stored (a, p, h1) against
					// listed (a, p, h2) gives one Update, while a listed b with no stored row
					// gives an Insert.
					if (oldFileInfo.sourceUri == fileInfo.sourceUri)
					{
						if ((oldFileInfo.destinationPath != fileInfo.destinationPath) || (oldFileInfo.hash != fileInfo.hash))
						{
							Table.Update(TaskId, fileInfo.sourceUri, fileInfo.destinationPath, fileInfo.hash);
						}

						// Removing the entry during the loop is safe only because of the break
						// that follows, and every entry left unmatched is deleted below.
						oldFileList.Remove(oldFileInfo);
						matchedFile = true;
						break;
					}
				}

				if(!matchedFile)
				{
					Table.Insert(TaskId, fileInfo.sourceUri, fileInfo.destinationPath, fileInfo.hash);
                }
			}

			// Delete all the files that didn't match something in the file list
			foreach (TaskFileInformation oldFileInfo in oldFileList)
			{
				Table.Delete(TaskId, oldFileInfo.sourceUri);
			}
		}
		
		// Methods to manipulate the task file list
		public void AddFile(string sourceUri, string destinationPath, string hash)
		{
			// Remove the task file with a matching source URI if there is one.
			foreach (TaskFileInformation fileInfo in Files)
			{
				// Each sourceUri has at most one entry, so stopping at the first match is enough,
				// and the replacement moves to the end of the list.
				if(fileInfo.sourceUri == sourceUri)
				{
					Files.Remove(fileInfo);
					break;
				}
			}

			TaskFileInformation newFileInfo = new TaskFileInformation();
			newFileInfo.sourceUri = sourceUri;
			newFileInfo.destinationPath = destinationPath;
			newFileInfo.hash = hash;
			Files.Add(newFileInfo);
		}
	}
}
