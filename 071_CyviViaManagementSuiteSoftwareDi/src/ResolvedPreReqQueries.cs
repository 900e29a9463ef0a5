/*
 * Reads the ids of the computers resolved for one prerequisite query and returns them as an int
 * array. Each call opens its own database from the connection string and disposes it when done.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class ResolvedPreReqQueries
	{
        public static int[] GetResolvedComputers( string connectionString, int preReqQueryIdn )
        {
            DatabaseProvider provider = new DatabaseProvider( connectionString );
            using( CyviViaDatabase db = provider.Database )
            {
                DataTable dt = db.ExecuteDataTableP( SqlLibrary.Get( db, Sql.PreReqResolvedComputers ), preReqQueryIdn.ToString() );
                // No table or no rows yields an empty array rather than null, so callers can loop
                // over the result without a null check.
                if( dt == null || dt.Rows == null || dt.Rows.Count == 0 )
                    return new int[0];

                ArrayList aryList = new ArrayList();
                foreach( DataRow row in dt.Rows )
                {
                    aryList.Add( Convert.ToInt32( row[ "Computer_Idn" ] ) );
                }
                return (int[]) aryList.ToArray( typeof( int ) );
            }
        }
	}
}
