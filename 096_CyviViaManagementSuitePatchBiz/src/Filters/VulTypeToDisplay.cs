/*
 * Pairs a display label with a vulnerability type, so a list shows the label through ToString
 * while the item keeps the type.
 */
using System;

namespace CyviVia.ManagementSuite.PatchBiz.Filters
{
	public class VulTypeToDisplay
	{
		string _name = "";
		public Vulnerability.VulnerabilityType Type;
		public VulTypeToDisplay(string name, Vulnerability.VulnerabilityType type)
		{
			_name = name;
			Type = type;
		}
		public override string ToString()
		{
			return _name;
		}
	}
}
