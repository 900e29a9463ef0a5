/*
 * Lazily creates a COM compliance object and a database connection string, then hands the string
 * to that object before asking it to recalculate compliance. The connection string is resolved on
 * its first read and cached. CalculateCompliance relies on SetConnection running before
 * CalculateAllCompliance.
 */
using System;
using System.Runtime.InteropServices;


namespace CyviVia.DataServices.SLM
{
	/// <summary>
	/// Summary description for SLM.
	/// </summary>
    public class SLM : ISLM, IDisposable
	{
		#region Attributes

        private SLMComplianceLib.ISLMComplianceClass _slmCOM = null;
        private IDatabase _database = null;
		#endregion

		#region Idispose stuff

		/// <summary>
		/// use in the Dispose method finalize(false)
		/// </summary>
		private void Dispose(bool disposing) 
		{
			lock(this) 
			{
				// Only from Dispose(); the finalizer leaves both to their own finalizers.
				if (disposing)
				{
					if (_database != null)
					{
						_database.Dispose();
						_database = null;
					}
					// An engine supplied through the setter may be a plain object, which is only
					// dropped.
					if (_slmCOM != null && Marshal.IsComObject(_slmCOM))
					{
						Marshal.ReleaseComObject(_slmCOM);
					}
					_slmCOM = null;
				}
			}
		}

		/// <summary>
		/// Dispose obj  <see cref="Dispose"/>
		/// </summary>
		public void Dispose() 
		{
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Finalize private  <see cref="Dispose"/>
		/// </summary>
		~SLM() 
		{
			Dispose(false);
		}
		#endregion

        #region members

        private string _connectionString = "";

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public SLM()
		{
		}
        #endregion
        #region properties


        public SLMComplianceLib.ISLMComplianceClass SLMCOM
        {
            get 
            {
                if (_slmCOM == null)
                {
                    // Assigns through the setter, so the object is created on the first read. The
                    // setter can also supply another instance in advance.
                    this.SLMCOM = new SLMComplianceLib.SLMComplianceClassClass();
                }
                return _slmCOM;
            }
            set { _slmCOM = value; }
        }

        private string ConnectionString
        {
            get 
            {
                // Runs only while both fields are unset. Once _database is assigned, later reads
                // return the cached string as-is, even if it is empty, without reconnecting.
                if(string.IsNullOrEmpty(_connectionString) && (_database == null))
                {
                    _database = DBProvider.GetDatabaseInstance();
                    try
                    {
                        _database.Connect(Environment.MachineName);
                        // The cast throws InvalidCastException if the database instance does not
                        // implement ITemporary.
                        _connectionString = ((ITemporary)_database).ConnectionString;
                    }
                    catch
                    {
                        _database = null;
                        throw;
                    }
                }
                return _connectionString; 
            }
        }
        #endregion

        #region public methods


        public void CalculateCompliance(bool forceCompliance)
        {
            this.SLMCOM.SetConnection(this.ConnectionString); 
            // The COM call takes an integer flag: true becomes 1 and false becomes 0.
            this.SLMCOM.CalculateAllCompliance(forceCompliance == true ? 1 : 0);
        }

        public void ResolveComputerGroupRelationships(bool forceCalculation)
        {
            this.SLMCOM.SetConnection(this.ConnectionString);
            this.SLMCOM.ResolveComputerGroupRelationships(forceCalculation == true ? 1 : 0);
        }
        #endregion

        #region internal Methods
        #endregion
    }
}
