/*
 * The data types of an RPM header's index entries (the numbers of the RPM file format).
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	partial class RPMHeaderSection
	{
		public enum RpmType
		{
			RPM_CHAR_TYPE = 1,
			RPM_INT8_TYPE = 2,
			RPM_INT16_TYPE = 3,
			RPM_INT32_TYPE = 4,
			RPM_STRING_ARRAY_TYPE = 8
		}
	}
}
