/*
 * Holds one task file entry as plain get/set properties with no checks. It carries the delegated
 * and delegating task ids, the delegating core's name, source URI, destination path and hash, as
 * filled from a row by SynchronizeFileHash.GetTaskFiles.
 */
namespace CyviVia.Scheduler.GlobalScheduler.Synchronization
{
	/// <summary>
	/// Summary description for ClientFile.
	/// </summary>
	public class TaskFile
	{
		#region VARIABLES

		private int _delegatedTaskId;
		private int _delegatingTaskId;
		private string _delegatingCoreName;
		private string _sourceUri;
		private string _destinationPath;
		private string _hash;

		#endregion

		#region PROPERTIES

		public int DelegatedTaskId
		{
			get
			{
				return _delegatedTaskId;
			}
			set
			{
				_delegatedTaskId = value;
			}
		}

		public int DelegatingTaskId
		{
			get
			{
				return _delegatingTaskId;
			}
			set
			{
				_delegatingTaskId = value;
			}
		}

		public string DelegatingCoreName
		{
			get
			{
				return _delegatingCoreName;
			}
			set
			{
				_delegatingCoreName = value;
			}
		}

		public string SourceUri
		{
			get
			{
				return _sourceUri;
			}
			set
			{
				_sourceUri = value;
			}
		}

		public string DestinationPath
		{
			get
			{
				return _destinationPath;
			}
			set
			{
				_destinationPath = value;
			}
		}

		/// <summary>
		/// Kept as the text of the HASH column. Nothing here computes or checks it.
		/// </summary>
		public string Hash
		{
			get
			{
				return _hash;
			}
			set
			{
				_hash = value;
			}
		}
		#endregion
	}
}
