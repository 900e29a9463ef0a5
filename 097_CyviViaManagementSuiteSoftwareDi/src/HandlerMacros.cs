/*
 * Substitutes handler-level macros in command lines. SetTaskId and SetDependencyCabHash must be
 * called before Replace, which swaps in the task id, the core's name and address, and one hash for
 * each recorded version. Task_Name, Pkg_Name and Pkg_Description are only exposed as macro strings
 * here; Replace does not substitute them.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class HandlerMacros
	{
		protected int _taskId;
		public void SetTaskId(int taskId)
		{
			_taskId = taskId;
		}

		public void SetDependencyCabHash(SWDVersions version, string hash)
		{
			// Stores one hash per version, replacing any hash set earlier for that version.
			_dependencyCabHash[version] = hash;
		}

		public static String TaskIdMacro
		{
			get { return "$(Task_Idn)"; }
		}

		public static String TaskNameMacro
		{
			get { return "$(Task_Name)"; }
		}

		public static String PkgNameMacro
		{
			get { return "$(Pkg_Name)"; }
		}

		public static String PkgDescriptionMacro
		{
			get { return "$(Pkg_Description)"; }
		}

		public static String CoreNameAndIpAddressMacro
		{
			get { return "$(CoreServerNameAndAddress)"; }
		}

		public static String TemplatedDepFileExtension(SWDVersions version)
		{
			return ".dependencytemplate-" + SWDVersion.ShortVersionString(version) + ".cab";
		}

		/// <summary>
		/// The macro embeds the short version string, so each version has its own placeholder that
		/// Replace fills separately.
		/// </summary>
		public static String DependencyCabFileHashMacro(SWDVersions version)
		{
			return "$(DependencyCabHash-" + SWDVersion.ShortVersionString(version) + ")";
		}

		protected String CoreNameAndAddress
		{
			get
			{
				// The name and address are looked up from settings on first use and then kept; an
				// empty result from the lookup means it is tried again on the next read.
				if (_coreNameAndAddress.Length == 0)
				{  _coreNameAndAddress = Settings.CoreNameAndIPAddress(SoftwareDistributionTaskHandler.ConnectionString);  }
				return _coreNameAndAddress;
			}
		}

		public String Replace(String cmdLine)
		{
			// A null input returns null instead of throwing.
			if (cmdLine == null)
			{  return null;  }
			// If SetTaskId was never called, the macro becomes "0", the default int value.
			cmdLine = cmdLine.Replace(HandlerMacros.TaskIdMacro, _taskId.ToString());
			cmdLine = cmdLine.Replace(HandlerMacros.CoreNameAndIpAddressMacro, CoreNameAndAddress);
			// Only versions with a recorded hash are substituted; hash macros for any other
			// version stay in the output as literal text.
			foreach (SWDVersions version in _dependencyCabHash.Keys)
			{  cmdLine = cmdLine.Replace(HandlerMacros.DependencyCabFileHashMacro(version), Convert.ToString(_dependencyCabHash[version]));  }
			return cmdLine;
		}

		protected Hashtable _dependencyCabHash = new Hashtable();
		protected String _coreNameAndAddress = "";
	}
}
