/*
 * Runs one AdditionalFiles operation (add, remove or auto-detect) on a new thread started by
 * StartWork, then calls OnWorkDone on that same worker thread. OnWorkDone must be set before
 * StartWork because it is called without a null check. A handler that touches Windows Forms
 * controls has to marshal back to the UI thread.
 */
using System.Threading;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	/// <summary>
	///	Class is responsible for managing additional files work
	/// </summary>
	public class AdditionalFilesDoWork
	{
		private AdditionalFiles _additionalFiles;
		private WorkDoneHandler _workDoneHandler;
		public delegate void WorkDoneHandler();

		public WorkDoneHandler OnWorkDone
		{
			get{ return _workDoneHandler; }
			set{ _workDoneHandler = value; }
		}

		public AdditionalFilesDoWork( AdditionalFiles afs )
		{
			_additionalFiles = afs;
		}

		private void DoAddWork()
		{
            _additionalFiles.DoAddWork();
            
            OnWorkDone();
		}

		private void DoRemoveWork()
		{
			_additionalFiles.DoRemoveWork();			

			OnWorkDone();
		}

		private void DoAutoDetectWork()
		{
            _additionalFiles.DoAutoDetectWork();
                    
            OnWorkDone();
		}

		/// <summary>
		/// A WorkType not listed here leaves the thread start null, and the Thread constructor then
		/// throws ArgumentNullException.
		/// </summary>
		public void StartWork( WorkType type )
		{
			ThreadStart AdditionalFilesThreadStart = null;

			switch( type )
			{
				case WorkType.AddFiles:
					AdditionalFilesThreadStart = new ThreadStart( DoAddWork );
					break;

				case WorkType.RemoveFiles:
					AdditionalFilesThreadStart = new ThreadStart( DoRemoveWork );
					break;

				case WorkType.AutoDetect:
					AdditionalFilesThreadStart = new ThreadStart( DoAutoDetectWork );
					break;
			}

			// A new foreground thread is used for each call, so the process stays alive until the
			// work and the OnWorkDone callback finish.
			Thread AdditionalFilesThread = new Thread( AdditionalFilesThreadStart );			
			AdditionalFilesThread.Start();
		}
	}
}
