/*
 * The tags of an RPM header's index entries that a package's dependencies are read from (the
 * numbers of the RPM file format).
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	enum RPMIndexEntryType
	{
		RPMTAG_PROVIDES = 1047,
		RPMTAG_REQUIREFLAGS = 1048,
		RPMTAG_REQUIRENAME = 1049,
		RPMTAG_REQUIREVERSION = 1050,
		RPMTAG_PROVIDEFLAGS = 1112,
		RPMTAG_PROVIDEVERSION = 1113
	}
}
