/*
 * Declares P/Invoke entry points in a native helper library: file extraction and section key
 * reads, scheduler notification, process launching, package GUID and product code lookups, and a
 * counting semaphore. Each call goes straight to the native export.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	using System;
	using System.Runtime.InteropServices;

	public partial class Win32
	{
		/// <summary>
		/// CharSet.Ansi marshals the string arguments as ANSI, so characters outside the system
		/// code page do not survive.
		/// </summary>
		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Ansi)]
		public static extern bool ExtractFileFromCAB(
			string pszFullCABPathname, 
			string pszFileName, 
			string pszOutputPath);

		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Unicode)] [Obsolete("There is a RtlHeapFree exception when using this method, please use GetSectionKeyNames instead")]
		public static extern string GetKeyNamesForSection (
			string filename,
			string sectionname);
  
		/// <summary>
		/// The native side writes into the StringBuilder. returnedSectionsSize tells it the buffer
		/// size, so the builder's capacity should match it.
		/// </summary>
		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Ansi)]
		public static extern bool GetSectionKeyNames (
			string filename,
			string sectionname,
			System.Text.StringBuilder returnedSections,
			int returnedSectionsSize);

		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Ansi)]
		public static extern int NotifyScheduler (
			string coreServerName);

		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Ansi)]
		public static extern bool CreateDesktopInteractProcessNoWait (
			string commandLine);

		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Ansi)]
		public static extern bool CreateDetachedProcessNoWait (
			string commandLine);

		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Ansi)]
		public static extern bool GetAiGuid (
			string srcFile,
			System.Text.StringBuilder guid);
  
     
		/// <summary>
		/// length tells the native side how large the guid buffer is.
		/// </summary>
		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll", CharSet = CharSet.Ansi)]
		public static extern bool GetMsiProductCode (
			string srcFile,
			System.Text.StringBuilder guid, 
			int length);


		//* Semaphores for concurrent distribution jobs.
		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll")]
		public static extern long SemaphoreCreate(int slots);

		/// <summary>
		/// The int result of the wait is returned to the caller unchanged.
		/// </summary>
		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll")]
		public static extern int SemaphoreWait(long semaphore);

		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll")]
		public static extern void SemaphoreRelease(long semaphore);

		[DllImport("CyviVia.ManagementSuite.SoftwareDistribution.Win32.dll")]
		public static extern void SemaphoreClose(long semaphore);

	}
}
