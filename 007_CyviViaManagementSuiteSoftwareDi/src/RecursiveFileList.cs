/*
 * Builds a sorted list of full paths to every file matching a filter under a directory and all of
 * its subdirectories. Both constructors go through CommonConstructor, which resets the
 * visited-directory table, runs RecursiveFileSearch to fill an ArrayList, then copies it into a
 * sorted string array that FilePaths exposes. Each directory level is listed by a FileList built
 * with the same filter, core and credentials, and its subdirectory and file names are joined onto
 * its BaseDirectory. All the work happens once, at construction, and FilePaths returns that same
 * array on every call.
 */
using System;
using System.Collections;
using System.Net;
using CyviVia.ManagementSuite.Queries;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{	
	/// <summary>
	/// This class adds the recursive file searching ability onto the FileList class
	/// </summary>
	/// <example>
	/// RecursiveFileList files = new RecursiveFileList(@"c:\windows", "*.ini", core);
	/// </example>
	public class RecursiveFileList
	{
		/// <summary>
		/// This this the actual recursive function that
		/// searches the directory and all sub directories
		/// </summary>
		/// <param name="directory">The name of the directory to search.</param>
		/// <param name="filter">Filter of the type of files you wish to retreive (IE *.ini)</param>
		/// <param name="consoleUserCredentials">Console user credentails a local IP/FQN, or a UNC path of the form \\[ip/fqn]\[share].</param>
		/// <param name="files">An list of all the files in the directories.</param>
		protected void RecursiveFileSearch(string directory, string filter, string core, ICredentials consoleUserCredentials, ref ArrayList files)
		{	
			//if we've visited this directory already, then we are done
			if (_visitedDirs.Contains(directory))
				return;
			// The directory is marked before descending, so a path that leads back to itself
			// through a subdirectory is listed only once and the repeat stops at the Contains
			// check above. The key is the exact path string, so two spellings of one directory
			// count as different directories.
			_visitedDirs.Add(directory, true);

			FileList fl = new FileList(directory, filter, core, consoleUserCredentials);
			
			//Iterate through all the directories
			//and call this function recursively with that directory
			foreach (string subdir in fl.Directories)
				RecursiveFileSearch(fl.BaseDirectory + subdir, filter, core, consoleUserCredentials, ref files);

			//Iterate through all the files in this directory
			//and add it into the list
			foreach (string file in fl.Files)
			{
				// Subdirectories are searched before this directory's own files are added, so the
				// list is in depth-first order until CommonConstructor sorts it.
				files.Add(fl.BaseDirectory + file);
			}			
		}

		protected string[] _files = new string[0];
		/// <summary>
		/// Keyed by directory path; only the keys matter, and the stored value is always true.
		/// </summary>
		protected Hashtable _visitedDirs = new Hashtable();

		/// <summary>
		/// Constructor for the class, takes the directory and filter 
		/// to retreive the file list.
		/// </summary>
		/// <param name="directory">The name of the directory to search.</param>
		/// <param name="filter">Filter of the type of files you wish to retreive (IE *.ini)</param>
		public RecursiveFileList(string directory, string filter, string core)
		{			
			CommonConstructor(directory, filter, core, null);						
		}

		/// <summary>
		/// Constructor for the class, takes the directory and filter 
		/// to retreive the file list.
		/// </summary>
		/// <param name="directory">The name of the directory to search.</param>
		/// <param name="filter">Filter of the type of files you wish to retreive (IE *.ini)</param>
		/// <param name="consoleUserCredentials">Console user credentails a local IP/FQN, or a UNC path of the form \\[ip/fqn]\[share].</param>
		public RecursiveFileList(string directory, string filter, string core, ICredentials consoleUserCredentials)
		{			
			CommonConstructor(directory, filter, core, consoleUserCredentials);						
		}
		
		/// <summary>
		/// This function holds code that is common
		/// amongst all constructors for this class.
		/// </summary>
		/// <param name="directory">The name of the directory to search.</param>
		/// <param name="filter">Filter of the type of files you wish to retreive (IE *.ini)</param>
		/// <param name="consoleUserCredentials">Console user credentails a local IP/FQN, or a UNC path of the form \\[ip/fqn]\[share].</param>
		protected void CommonConstructor(string directory, string filter, string core, ICredentials consoleUserCredentials)
		{
			//now call our recursive function.
			ArrayList files = new ArrayList();			
			// Cleared before each search so that no directory is skipped because an earlier search
			// on this instance already visited it.
			_visitedDirs.Clear();
			RecursiveFileSearch(directory, filter, core, consoleUserCredentials, ref files);
			// ToArray with a type gives a string[] of the collected paths; a search that finds
			// nothing gives an empty array.
			_files = (string[])files.ToArray(typeof(string));
			if (_files == null)
				_files = new string[0];
			// Sorts the full paths with the default culture-sensitive string comparison, so the
			// final order follows the paths and not the order in which they were found.
			Array.Sort(_files);			
		}

		/// <summary>
		/// Returns a string array of file paths.
		/// </summary>
		public string[] FilePaths
		{
			get
			{				
				return _files;
			}
		}
	}
}
