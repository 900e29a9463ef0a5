/*
 * Holds one RPM package dependency, a library name, a version string and an integer comparison
 * type, all set only by the constructor.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// A dependency of an RPM package.
	/// </summary>
	class RPMDependency
	{
		string _version = string.Empty;
		int _compareType = 0;
		string _library = string.Empty;

		public string Version
		{
			get {return _version;}
		}

		public int CompareType
		{
			get {return _compareType;}
		}

		public string Library
		{
			get {return _library;}
		}

		public RPMDependency(string version, int compareType, string library)
		{
			_version = version;
			_compareType = compareType;
			_library = library;
		}
	}
}
