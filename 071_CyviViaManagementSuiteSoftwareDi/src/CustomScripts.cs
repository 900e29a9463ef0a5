/*
 * Returns the executable id of the snap-in named by SnapinName, registering it with ExeUNC and
 * ClassId first when none is found.
 */
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class CustomScripts
	{
		static protected string SnapinName{
			get{
				return "Execute INI Script";
			}
		}

		static protected string ExeUNC{
			get{
				return "CustJob.exe";
			}
		}

		static protected string ClassId{
			get{
				return "";
			}
		}

		static public int SnapinExeId( string connectionString )
		{
			DatabaseProvider _provider = new DatabaseProvider( connectionString );
			int exeId = 0;
			using (CyviViaDatabase database = _provider.Database)
			{
				SNAPIN_DATA snapin = Schedule.FindSnapin(database, SnapinName);
				// An exeid of zero means not found here; after registering, the lookup runs again
				// so that the returned id comes from the database.
				if (snapin.exeid == 0)
				{
					Schedule.RegisterTaskSnapin(database, SnapinName, ExeUNC, ClassId);
					snapin = Schedule.FindSnapin(database, SnapinName);
				}

				exeId = snapin.exeid;
			}
			return exeId;
		}
	}
}
