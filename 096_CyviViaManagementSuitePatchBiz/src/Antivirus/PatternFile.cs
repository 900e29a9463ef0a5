/*
 * Declares an internal PatternFile class that has no fields or behavior.
 */
namespace CyviVia.ManagementSuite.PatchBiz.Antivirus
{
	internal class PatternFile
	{
		public PatternFile()
		{
			
		}

	}
}
