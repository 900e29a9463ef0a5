using System;
using CyviVia.ManagementSuite.Database;


namespace CyviVia.ManagementSuite.Database
{
    public class TaskScope
    {
        private int _taskScopeUserID = 0; //scope for the current user

        [ThreadStatic] static IDALLib.IDALRecordsetClass _iDal = null;
        [ThreadStatic] static int _cachedownerId = 0;

        private CyviViaDatabase _database;
        private int _taskID = 0; // ID of the CI task being tested

        [ThreadStatic]
        static public int CurrentUserID = 0; //scope for the current user

        public int TaskScopeUserID
        {
            get
            {
                if (_taskScopeUserID == 0)
                {
                    string sql = "select ScopeUser_Idn from ld_task where ld_task_idn = ?";
                    this._taskScopeUserID = this.DB.ExecuteScalarP(sql, this.TaskID);
                }

                return _taskScopeUserID;
            }
        }

        /// <summary>
        /// Accessor to the DB instance
        /// </summary>
        public CyviViaDatabase DB { get { return this._database; } set { this._database = value; } }

        /// <summary>
        /// Caches the ownerId reference. So in case the thread ownerId reference changes, we can detect
        /// it on accessing the property IDAL, since we are only using the ownerId for data access. So
        /// we should update the IDAL scope based on the current ownerId in the thread.  If you don't 
        /// change the scope of the IDAL object (used by all scoping in this class) when the user changes,
        /// then the scoping wont' reflect that the context of the task job differs from the core UI user.
        /// </summary>
        public static int CachedOwnerId
		{
			get{ return _cachedownerId; }
			set{ _cachedownerId = value; }
		}

        /// <summary>
        /// Exposes returning the thread's static IDAL for the user's (task's) scope.
        /// This is pulled from the CyviViaDatabase thread singleton for convienance, so the class user doesn't have to have 
        /// many methods take an IDAL when its only use is for scoping.
        /// </summary>
        public static IDALLib.IDALRecordsetClass IDAL
        {
            get 
            {
                if ((_iDal == null) || (CachedOwnerId != TaskScope.CurrentUserID))
                {
                    _iDal = CyviViaDatabase.GetFresh().IDal;
                    _iDal.UserID = CachedOwnerId = TaskScope.CurrentUserID;
                }

                return _iDal;
            }
        }

        public string UserScope { get { return IDAL.UserScopeIDs; } }

        public int TaskID { get { return _taskID; } set { _taskID = value; } }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="database">the database instance</param>
        /// <param name="taskID">the task id</param>
        public TaskScope(CyviViaDatabase database, int taskID)
        {
            this.DB = database;
            this.TaskID = taskID;

            // since the user could run someone else's task
            TaskScope.CurrentUserID = this.TaskScopeUserID;           
        }


        private string _userScope = String.Empty;

        /// <summary>
        /// Returns a sub query selecting the computers in the user's scope, or an empty string if the user has all scope.
        /// </summary>
        public string GetScopeComputerSubQuery()
        {
            string sqlComputerSubQuery = string.Empty;
            if (false == this.HasAllScope)
            {
                sqlComputerSubQuery = String.Format( "select COMPUTER_IDN from ScopeComputer where Scope_Idn in ({0})", this.UserScope);
            }

            return sqlComputerSubQuery;           
        }

        /// <summary>
        /// If there is any scope qualification then false is returned
        /// </summary>
        public bool HasAllScope { get { return String.IsNullOrEmpty(this.UserScope); } }

        /// <summary>
        /// Uses the current user's scope selections to provide ScopeIDSet, but 
        /// note their for inverse then use = since user's currently have no additive scope capability.
        /// </summary>
        public string ScopeIdSet { get { return this.UserScope; } }
        public string ZoneIdSet { get { return String.Empty; } }
    }

}
