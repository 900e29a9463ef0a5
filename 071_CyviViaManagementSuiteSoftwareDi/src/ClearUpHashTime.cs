/*
 * Lets COM clients record and read the last hash-clear time, stored as the integer that
 * CyviViaDatabase.DateTimeToTimeT produces. An instance made with the parameterless constructor
 * has no provider until SetConnectionString is called; the other constructor calls it itself. The
 * public methods catch exceptions, write them to the rolling log and report failure through their
 * return value instead of throwing.
 */
using System;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    #region IClearHashData Interface

    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IClearHashData
    {
        string ConnectionString{get;set;}

        bool SetLastHashClearTimeToNow();
        int GetLastHashClearTime();
    }

    #endregion
	
    #region ClearHashData Class

    [System.Runtime.InteropServices.Guid("3BC51E67-DB5A-4ae8-9135-27456326371E")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ClearHashData : IClearHashData
    {
        #region Data

        private DatabaseProvider _provider;

        #endregion

        #region Properties
        
        public string ConnectionString
        {
            get{ return _provider.ConnectionString;}
            set{ if( _provider == null ) SetConnectionString( value ); else _provider.ConnectionString = value; }
        }

        #endregion

        #region Constructors
        public ClearHashData()
        {
            _provider = null;
        }

        public ClearHashData( string connectionString )
        {
            SetConnectionString( connectionString );
        }

        #endregion

        #region ComVisible wrappers for the dynprops task code

        [MTAThread]
        public bool SetConnectionString( string connectionString )
        {
	        try
	        {
		        // Returns true once a provider is built. If the constructor throws, the exception
		        // is logged, false is returned and any earlier provider stays in place.
		        _provider = new DatabaseProvider(connectionString);
		
		        return true;
	        }
            catch(Exception e)
	        {
	            Diagnostics.RollingLog.Log("exception occured initializing the provider for the hash clear time methods : " + e.ToString());
	        }
            return false;
        }

        [MTAThread]
        public int GetLastHashClearTime()
        {
	        try
	        {
                using( CyviViaDatabase db = _provider.Database )
                {
                    // Any exception, including one from a missing provider, is logged and turned
                    // into -1.
                    return db.ExecuteScalar( SqlLibrary.Get( db, Sql.SelectLastHashClearTime ) );
                }
	        }
            catch(Exception e)
            {
                Diagnostics.RollingLog.Log("exception occured getting the hash clear time : " + e.ToString());
            }
            return -1;
        }

        protected void SetLastHashClearTime( int time )
        {
            using( CyviViaDatabase db = _provider.Database )
            {
                // This method does not catch, so a failure here reaches SetLastHashClearTimeToNow,
                // which logs it and returns false.
                db.ExecuteNonQueryP( SqlLibrary.Get( db, Sql.UpdateLastHashClearTime ), time.ToString() );
            }
        }

        [MTAThread]
        public bool SetLastHashClearTimeToNow()
        {
            try
            {
                // DateTime.Now is local clock time, and that is the value converted and stored.
                int timet = CyviViaDatabase.DateTimeToTimeT( DateTime.Now );
                SetLastHashClearTime( timet );
                return true;
            }
            catch(Exception e)
            {
                Diagnostics.RollingLog.Log("exception occured setting the hash clear time : " + e.ToString());
            }
            return false;
        }

        #endregion
	}

    #endregion
}
