/*
 * Wraps a database provider for policy lookups. AddObjectsToDb stores names taken from log entries
 * and returns their ids, and GetQueryName reads a query's name. ConnectionString reads and writes
 * the provider's value, while ConsoleUserIdn is only stored here. Each method opens its own
 * database and disposes it.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    /// <summary>
    /// This class holds all APM-centric functions, as well as a Database Provider
    /// that can be used to get the APM Data
    /// </summary>
    public class ApmTable
    {
        protected int _consoleUserIdn;
        protected DatabaseProvider _provider;

        public ApmTable( string connectionString )
        {
            _provider = new DatabaseProvider( connectionString );
        }

        //The connection String
        public string ConnectionString
        {
            get{return _provider.ConnectionString;}
            set{_provider.ConnectionString = value;}
        }

        //The Console user Idn
        public int ConsoleUserIdn
        {
            get{return _consoleUserIdn;}
            set{_consoleUserIdn = value;}
        }

        /// <summary>
        /// Adds a list of objects, sent from the APM log, to the DB, so that they can be used with drilldown methods
        /// </summary>
        /// <param name="apmObjects">list of Objects</param>
        /// <returns>A list of ids corresponding to the objects (indexed the same way) that were listed</returns>
        public int[] AddObjectsToDb( USER_APM_DATA[] apmObjects )
        {
            using( CyviViaDatabase db = _provider.Database )
            {
                // ids[i] belongs to apmObjects[i], so callers can match each log entry to its id
                // by position. All the adds share one open database.
                int[] ids = new int[ apmObjects.Length ];
                for( int i = 0; i < ids.Length; i++ )
                {
                    ids[i] = ApmPolicyUsers.Add(db,  apmObjects[i].szUserName, apmObjects[i].objectType );
                }
                return ids;
            }
        }
        
        /// <summary>
        /// Gets the Query Name based on a query ID
        /// </summary>
        /// <param name="apmPolicyQueryIdn">QueryId</param>
        /// <returns>QueryName</returns>
        public string GetQueryName( int apmPolicyQueryIdn )
        {
            using( CyviViaDatabase db = _provider.Database )
            {
                DataRow row = db.ExecuteRowP(string.Format("SELECT QUERY_NAME FROM APM_POLICY_QUERY WHERE APM_POLICY_QUERY_IDN = ?"), apmPolicyQueryIdn );
                // A missing query yields an empty string, never null, and a name that is found is
                // trimmed of surrounding spaces.
                if( row == null )
                    return ""; //blank
                return Convert.ToString( row[ "QUERY_NAME" ] ).Trim();
            }
		}
    }
}
