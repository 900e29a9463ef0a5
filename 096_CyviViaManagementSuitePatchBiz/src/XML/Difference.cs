/*
 * Classifies report items by difference as none, minor, repair or scan, numbered implicitly 0 to
 * 3; the default is NoDifference.
 */
using System;
using System.Security.Principal;
using System.Xml.Serialization;
using LDPatch = CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	/// <summary>
	/// Enum for item types in reports
	/// </summary>
	public enum Difference {
	NoDifference,
	MinorDifference,
	RepairDifference,
	ScanDifference
	};

}
