/*
 * Holds a vulnerability type, two column names and the latest scan date seen for them. The copy
 * constructor copies the type and column names but not ScanDate, so a copy starts at
 * DateTime.MinValue. Update only moves ScanDate forward and reports whether it changed, while Set
 * overwrites it unconditionally.
 */
using System;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Summary description for DateDictionaryEntry.
	/// </summary>
	public class DateDictionaryEntry
	{
		public DateDictionaryEntry(DateDictionaryEntry copyFrom)
			:this(copyFrom.Type,copyFrom.DBColumnName,copyFrom.DalColumnName)
		{
			
		}
		public Vulnerability.VulnerabilityType Type = Vulnerability.VulnerabilityType.AllTypes;
		public string DBColumnName;
		public string DalColumnName;
		public DateTime ScanDate;
		
		public DateDictionaryEntry(Vulnerability.VulnerabilityType type, string columName,string dalColumnName)
		{
			Type = type;
			DBColumnName = columName;
			ScanDate = DateTime.MinValue;
			DalColumnName = dalColumnName;
		}
		
		
		public bool Update(DateTime newDate)
		{
			if(ScanDate == DateTime.MinValue || ScanDate < newDate)
			{
				ScanDate = newDate;
				return true;
			}
				
			return false;
		}

		public void Set(DateTime newDate)
		{
			try
			{
				ScanDate = newDate;
			}
			catch
			{
				ScanDate = DateTime.MinValue;
			}
		}

	}
}
