/*
 * Records and reads Linux RPM data: RPM names with their hash codes, dependency rows, library
 * provider lookups and a list of excluded libraries. The constructor keeps one provider. Each
 * method takes that provider's Database in a using block, runs one insert or stored query and
 * disposes it before returning. Returned DataTables are handed back after the block has ended.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.SWD.Package.Data
{
	public class RPMPackageMethods 
	{
       protected DatabaseProvider _provider; 		
       public RPMPackageMethods( string connectionString)
       {
            _provider = new DatabaseProvider( connectionString);
       }

        /// <summary>
        /// The values are sent to queries as ints, PROVIDES as 1 and REQUIRES as 2, so changing
        /// them changes which stored rows match.
        /// </summary>
        public enum LIBRARYTYPES
        {
            PROVIDES =1,
            REQUIRES = 2
        }


        /// <summary>
        /// Passes the PROVIDES code (1) before the library name, in the query's parameter order.
        /// </summary>
        public System.Data.DataTable GetRPMLibraryProviders( string library )
        {
            System.Data.DataTable dt;
            using (CyviViaDatabase database = _provider.Database)
            {
                dt = database.ExecuteDataTableP(
                    SqlLibrary.Get(database, Sql.GetRPMLibraries),
                    (int)LIBRARYTYPES.PROVIDES, library);
            }

            return dt;
        }

        public System.Data.DataTable GetRPMDependencies(string hashCode)
        {
            System.Data.DataTable dt;
            using (CyviViaDatabase database = _provider.Database)
            {
                dt = database.ExecuteDataTableP(
                  SqlLibrary.Get(database, Sql.GetRPMDependencies), hashCode);
            }

            return dt;
        }

        /// <summary>
        /// Returns the id that ExecuteInsertP reports for the new PACKAGE_RPM_INFO row.
        /// </summary>
        public int AddRPMInfo(String rpmName, String hashCode)
        {
            int idn;
            using (CyviViaDatabase database = _provider.Database)
            {
               idn = database.ExecuteInsertP("PACKAGE_RPM_INFO", new String[] { "RPMName", "HashCode" },
                        new object[]{rpmName, hashCode});
            }
            return idn;
        }

        /// <summary>
        /// columns and data are paired by position and passed on unchanged, so they must be the
        /// same length and in matching order.
        /// </summary>
        public int AddRPMDependency(String[] columns, Object[] data)
        {
            int idn;
            using (CyviViaDatabase database = _provider.Database)
            {
               idn = database.ExecuteInsertP("PACKAGE_RPM_DEPENDENCIES", columns, data);
            }
            return idn;
        }

        public DataTable GetExcludedLibrary(string libraryName)
        {
            DataTable dt;
            using (CyviViaDatabase database = _provider.Database)
            {
                dt = database.ExecuteDataTableP(
                     SqlLibrary.Get(database, Sql.GetExcludedLibrary),  libraryName);

            }
            return dt;
        }

        /// <summary>
        /// Same insert-and-return-id pattern as AddRPMInfo, for the PACKAGE_RPM_LIB_EX table.
        /// </summary>
        public int AddExcludedLibrary( string libraryName )
        {
                        int idn;
            using (CyviViaDatabase database = _provider.Database)
            {
               idn = database.ExecuteInsertP("PACKAGE_RPM_LIB_EX", new String[] { "LibraryName"},
                        new object[]{libraryName });
            }
            return idn;
        }


	}
}
