/*
 * Orders task summaries by name, then by ascending Id when the names are equal.
 */
using System.Collections;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class TaskCompare : IComparer
	{
		int IComparer.Compare(object x,object y)
		{
			int r = string.Compare(((TaskSummary)x).Name,((TaskSummary)y).Name);
			if(r==0)r=((TaskSummary)x).Id - ((TaskSummary)y).Id;
			return r;
		}
	}
}
