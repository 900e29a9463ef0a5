/*
 * Lists the extra files an MSI package needs by calling the native parsemsi.dll enumerator on a
 * background thread. A caller creates one instance, calls ParseMsiInit with the package path,
 * polls ParseMsiGetStatus until it leaves WORKING, then reads ParseMsiGetResults. The worker
 * thread writes the results list and the state field that those calls read. An instance runs only
 * once, because ParseMsiInit accepts only the INIT state.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class ParseMsi
	{
		public enum ParseMsiState 
		{
			INIT = 0, 
			WORKING, 
			COMPLETE, 
			FAILED,
			// 036's names of the two end states: the files were found (results are ready), or not.
			ParseMsiSuccess = COMPLETE,
			ParseMsiFindDone = COMPLETE,
			ParseMsiFailed = FAILED,
			ParseMsiAddDone = FAILED
		};

		private string srcPath;
		private volatile ParseMsiState _parseMsiState;
		private ArrayList additionalFiles;
        private string localPath;
        private bool mustDeleteLocalFile;

		/// <summary>
		/// GetMsiFilesInit returns a handle through msiHandle, and GetMsiFilesNext uses that handle
		/// to yield one path per call.
		/// </summary>
		[DllImport("parsemsi.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern int GetMsiFilesInit(string srcPath, string ignore, string localPath, out int msiHandle);

		[DllImport("parsemsi.dll", CallingConvention = CallingConvention.Cdecl)]
		static extern int GetMsiFilesNext(int msiHandle, StringBuilder srcPath, int srcPathSize, out int levelsInName);

		public ParseMsi()
		{
			_parseMsiState = ParseMsiState.INIT;
			additionalFiles = new ArrayList();
            mustDeleteLocalFile = false;
		}

		public bool ParseMsiInit(string inPath)
		{
			srcPath = inPath;
			// A second call, even after completion, returns false without starting any work.
			if(_parseMsiState != ParseMsiState.INIT) 
			{
				Trace.WriteLine("_parseMsiState should be set to INIT");
				return false;
			}

			_parseMsiState = ParseMsiState.WORKING;

			Thread workThread;
			ThreadStart workProc;
			workProc = new ThreadStart(DoWorkThread);
			workThread = new Thread(workProc);
			workThread.Start();

			return true;
		}

		public ParseMsiState ParseMsiGetStatus()
		{
			return _parseMsiState;
		}

		public ArrayList ParseMsiGetResults()
		{
			// Returns a shallow copy, so the caller's list does not change if the worker adds
			// entries later.
			return (ArrayList)additionalFiles.Clone();
		}

		public string GetShortFileName(string path, int levelsInName)
		{
			ArrayList pathSlashes = new ArrayList();

			var chars = @"\/".ToCharArray();
			int pos = 0;  //Where to start looking for the seperator
			int last = 0; //Last seperator position found
			while ((last = path.IndexOfAny(chars, pos)) >= 0)
			{
				pathSlashes.Add(last);
				pos = last + 1;  //ready for the next iteration
			}

			// levelsInName must be between 1 and the number of separators. Example: a\b\c.txt has
			// separators at positions 1 and 3, so levels 1 gives c.txt and levels 2 gives b\c.txt.
			int start = (int)pathSlashes[pathSlashes.Count - levelsInName] + 1;
			return path.Substring(start);

		}

		public void DoWorkThread()
		{
			additionalFiles = new ArrayList();
			try
			{
				string localTemp = "";
				int msiHandle = 0;
			
                // Only a path that starts with lowercase http: is downloaded. The download goes to
                // the temp directory under the same file name and is marked for deletion after
                // parsing.
                if (srcPath.IndexOf("http:") == 0)
                {
                    localPath = Path.GetTempPath();
                    localPath += Path.GetFileName(srcPath);
                    WebClient wc = new WebClient();
                    wc.DownloadFile(srcPath, localPath);
                    mustDeleteLocalFile = true;
                }
                else
                {
                    localPath = srcPath;
                }

				// A zero return means the package could not be read, and no handle was made.
				if (0 == GetMsiFilesInit(srcPath, localTemp, localPath, out msiHandle))
					throw new Exception("GetMsiFilesInit failed for " + srcPath);
				StringBuilder path = new StringBuilder(1024);
				int levels = 0;
				// A zero return ends the enumeration. Each path is read from a 1024-character
				// buffer, and levels is not used.
				while(0 != GetMsiFilesNext(msiHandle, path, 1024, out levels))
				{
					additionalFiles.Add(path.ToString());
				}
                if (mustDeleteLocalFile)
                {
                    File.Delete(localPath);
                }
				_parseMsiState = ParseMsiState.COMPLETE;
			}
			catch(Exception e)
			{
				Trace.WriteLine("Exception in parsemsi work thread" + e.Message);
				if (mustDeleteLocalFile)
				{
					try
					{
						File.Delete(localPath);
					}
					catch (Exception)
					{
					}
				}
				// On failure, additionalFiles keeps whatever entries were gathered before the
				// exception.
				_parseMsiState = ParseMsiState.FAILED;
			}
		}
	}
}
