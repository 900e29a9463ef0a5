/*
 * Gives table-specific adapters a common way to insert, read, update and delete rows for a
 * container object through one static database connection shared by every adapter. A subclass
 * supplies its table name, key column and column list, and flattens its container with ToArray in
 * the same order as that list. Add and Update drop the first entry of both arrays, so the key must
 * come first. Every call locks the shared connection object. Most calls sit inside a loop that
 * tries up to ten times, sleeping 500 to 999 ms after each failure, then logs and rethrows.
 * Results come back as a DataTable or DataRow and are turned into containers by calling
 * PopulateFromTable or PopulateFromRow on a fresh T.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

using CyviVia.ManagementSuite.Database;

using message = CyviVia.ManagementSuite.UserManagement.Common.UMException;

namespace CyviVia.ManagementSuite.UserManagement.Data.Containers
{
    /// <summary>
    /// Each adapter instance holds one container. ToArray, Add and Update work on that instance,
    /// while the getters build new containers and leave it as it was.
    /// </summary>
    public abstract class ContainerDataAdapter : IContainerDataAdapter
    {
        /// <summary>
        /// Set once by the constructor. Each subclass's ToArray casts it to its own container type,
        /// and Add writes the newly assigned key back into its Idn.
        /// </summary>
        protected CyviVia.ManagementSuite.UserManagement.Common.Containers.Container _container;


        /// <summary>
        /// Abstract fields for derivatives.
        /// </summary>
        protected abstract string TableName
        {
            // Formatted directly into the SQL text by the select strings and GetAllOrderBy, and
            // passed to the insert, update and delete calls, so it has to be a bare table name.
            get;
        }

        // This is only used for the Get, GetAll, GetNonDefualts and Update which assumes the PK == FK.  Consider overriding Update and overloading
        // Get and GetAll if this is not the case.
        protected abstract string IdnColumnName
        {
            get;
        }

        /// <summary>
        /// The first entry must be the key column, because Add and Update copy from index 1 and
        /// pair column i with element i of ToArray. Example: columns {IDN, A, B} with values {5, x,
        /// y} send A and B with x and y, and leave the key to the database.
        /// </summary>
        protected abstract string[] Columns
        {
            get;
        }

        /// <summary>
        /// Derivatives are to use this method to map their fields into an object array and order their arrays to match the column order.
        /// 
        ///   Example:
        ///   
        ///    string[] cols = {"val1", "fk_val2", "val3"};
        ///    string con = string.Format("DELETE FROM {0} where {1}", tableName, cols[1]);
        ///    Database.ExecuteDelete(con, new object[]{container.val1, container.FkVal2, container.val3});
        /// </summary>
        /// <returns></returns>
        public abstract object[] ToArray<T>() where T: CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer;

        /// <summary>
        /// Static, so every adapter instance of every subclass shares this one connection. Each
        /// method locks on it so only one call runs on it at a time.
        /// </summary>
        private static CyviViaDatabase _database = null;
        private static object _lock = new object();

        /// <summary>
        /// DB Access.  This is to be left singleton.  
        /// </summary>
        private static CyviViaDatabase Database
        {
            // Created on the first read while null. Because ClearDB sets it back to null, the next
            // read calls GetFresh again and starts a new connection.
            get
            {
                if (_database == null)
                {
                    if (_lock == null)
                        _lock = new object();
                    lock (_lock)
                    {
                        if (_database == null)
                        {
                            RollingLog.LogDebug("ContainerDataAdapter created new database object");
                            _database = CyviViaDatabase.GetFresh();
                        }
                    }
                }
                return _database;
            }

            set
            {
                if (_lock == null)
                    _lock = new object();
                lock (_lock)
                {
                    // Used by ClearDB to drop the shared connection; the next getter call replaces
                    // the null.
                    _database = value;
                }
            }
        }

        // retry management params
        private int retryMax = 10;		// max retries after a failed action
        /// <summary>
        /// Random.Next excludes its upper bound, so each pause is 500 to 999 ms. A call that fails
        /// all ten tries sleeps ten times, roughly 5 to 10 seconds, before its error reaches the
        /// caller.
        /// </summary>
        private int minWait = 500;		// ms min delay after a failure before retry
        private int maxWait = 1000;		// max delay


        /// <summary>
        /// Constuctor pattern for prepared statements.
        /// </summary>
        protected static string selectAllSql = "SELECT * FROM {0}";
        /// <summary>
        /// The ? is a positional parameter filled from the argument array given to the P-suffixed
        /// Database calls; {0} and {1} take the table and key column names.
        /// </summary>
        protected static string selectByIdnSql = "SELECT * FROM {0} WHERE {1} = ?";
        /// <summary>
        /// Used by GetNonDefaults with the value 1, so it returns every row whose key is anything
        /// other than 1.
        /// </summary>
        protected static string selectNonDefaultIdnSql = "SELECT * FROM {0} WHERE {1} <> ?";


        /// <summary>
        /// Subclasses pass their own container type here; the adapter keeps this reference rather
        /// than a copy of its values.
        /// </summary>
        public ContainerDataAdapter(CyviVia.ManagementSuite.UserManagement.Common.Containers.Container ctr)
        {
            _container = ctr;

        }

        /// <summary>
        /// Derivatives should call Add<T> to insert themselves as a new row into the database.
        /// Carefull that T is the subclass of LdapContainer
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>A container of the specific child type (LdapContainer)</returns>
        public T Add<T>() where T: CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer, new()
        {
            // Stays 0 unless the insert returns a key. A result of 0 or less after a call that did
            // not throw is still treated as a failed insert below.
            int newIdn = 0;
            // ToArray and Columns are both key-first, and dropping index 0 from each leaves the
            // key to the database. Example: Scope's 8 columns and 8 values become 7 of each.
            object[] ary = ToArray<T>();

            // skip the idn subset
            object[] aryNoIdn = new object[ary.Length - 1];
            Array.Copy(ary, 1, aryNoIdn, 0, aryNoIdn.Length);

            string[] aryCols = new string[Columns.Length - 1];
            Array.Copy(Columns, 1, aryCols, 0, aryCols.Length);
            // add retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    // Reading Database here may create the connection on first use. The lock keeps
                    // other threads off it for the duration of the insert.
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        newIdn = db.ExecuteInsertP(TableName, aryCols, aryNoIdn);
                    }

                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    // The pause comes before the retry check, so it also happens after the tenth
                    // failure, just before the exception is thrown.
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter Add<T> failure: " + e.Message + " retry " + r);
                    // r counts from 0, so failures at r = 0 to 8 retry and the failure at r = 9
                    // gives up, for ten attempts in all.
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        // Unlike the other methods, Add wraps the final error in
                        // DataInsertException carrying the table name instead of rethrowing it as
                        // is.
                        RollingLog.Log("ContainerDataAdapter Add<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                    throw new CyviVia.ManagementSuite.UserManagement.Common.UMException.DataInsertException(TableName, e);

                    }
                }
            }

            // Catches an insert that raised no error but returned no usable key; no inner
            // exception is attached in that case.
            if (newIdn <= 0)
            {
                throw new CyviVia.ManagementSuite.UserManagement.Common.UMException.DataInsertException(TableName, null);
            }

            // The adapter's own container gets its new key before the row is read back, so later
            // Update calls on it can use that key.
            _container.Idn = newIdn;

            // Reads the inserted row back by its new key so the returned T reflects what was
            // stored. This read has its own retry loop, separate from the insert's.
            return Get<T>(newIdn);
        }

        /// <summary>
        /// Return all the rows associated with this table
        /// </summary>
        /// <typeparam name="T">Same as Add</typeparam>
        /// <returns>generic list of type LdapContainer</returns>
        public List<T> GetAll<T>() where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer, new()
        {
            // The empty table is replaced by the query result. The query takes no parameters; only
            // the table name is formatted in.
            System.Data.DataTable dt = new DataTable();
            // add retry management
            for (int r=0; ;r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        // Returns every column of every row, in whatever order the database gives.
                        dt = db.ExecuteDataTable(string.Format(selectAllSql, TableName));
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter GetAll<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter GetAll<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }

            // A throwaway T exists only to call PopulateFromTable, which builds the list of T from
            // the rows.
            return new T().PopulateFromTable<T>(dt);
        }


        /// <summary>
        /// Return all the rows, but one with the idn of 1.  This is generally used to remove lables from the table.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> GetNonDefaults<T>() where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer, new()
        {
            System.Data.DataTable dt = new DataTable();
            // Runs once, without the retry loop the other methods use, so any database error goes
            // straight to the caller.
            CyviViaDatabase db = Database;
            lock (db)
            {
                // The value 1 fills the placeholder, so only the row whose key is 1 is left out.
                dt = db.ExecuteDataTableP(string.Format(selectNonDefaultIdnSql, TableName, IdnColumnName), new object[] { 1 });
            }

            return new T().PopulateFromTable<T>(dt);
        }

        public T Get<T>(int idn) where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer, new()
        {
            System.Data.DataRow dr = null;
            // add retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        // The key is sent as its text form, for example 42 as "42", while the
                        // other calls pass object arguments.
                        dr = db.ExecuteRowP(string.Format(selectByIdnSql, TableName, IdnColumnName), new string[] { idn.ToString() });
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter Get<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter Get<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }

            // Builds a new T from the single row read above.
            return new T().PopulateFromRow<T>(dr);
        }

        public void Delete<T>(params int[] idns) where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer
        {
            // add retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        // IdnColumnName is not passed here, so which column the keys are matched
                        // against is decided inside ExecuteDelete.
                        db.ExecuteDelete(TableName, idns);
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter Delete<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter Delete<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Writes every non-key column from the adapter's container into the row whose
        /// IdnColumnName equals idn. The idn argument, not the container's own Idn, selects the
        /// row.
        /// </summary>
        public void Update<T>(int idn) where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer
        {
            object[] ary = ToArray<T>();
            object[] aryNoIdn = new object[ary.Length - 1];
            // Same key-first stripping as Add: element 0 of ToArray and of Columns stays out of
            // the SET list.
            Array.Copy(ary, 1, aryNoIdn, 0, aryNoIdn.Length);

            string[] aryCols = new string[Columns.Length - 1];
            Array.Copy(Columns, 1, aryCols, 0, aryCols.Length);
            // add retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        db.ExecuteUpdateP(TableName, aryCols, aryNoIdn, idn, IdnColumnName);
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter Update<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter Update<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }
        }

        // order by 'COLUMN_NAME' DESC|ASC, if other than PK
        public List<T> GetAllOrderBy<T>(string orderBy) where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer, new()
        {
            // Lists the columns explicitly, so only Columns come back, in their order. For LDRIGHT
            // this builds "SELECT LDRIGHT_IDN, NAME, ID  FROM LDRIGHT".
            StringBuilder getAll = new StringBuilder("SELECT ");
            for (int i = 0; i < Columns.Length; i++)
            {
                string column = Columns[i];
                if (i == Columns.Length - 1)
                {
                    getAll.Append(column + " ");
                }
                else
                {
                    getAll.Append(column + ", ");
                }
            }
            getAll.Append(" FROM " + TableName);

            // only column names, commas and sort directions are allowed in the clause
            if (!Regex.IsMatch(orderBy, @"^[A-Za-z0-9_\s,\.\[\]]*$"))
            {
                // Letters, digits, underscore, whitespace, commas, dots and square brackets pass.
                // Anything else, such as quotes, semicolons or parentheses, is rejected before the
                // clause is joined into the SQL text.
                throw new ArgumentException("Invalid ORDER BY clause.", "orderBy");
            }

            // The check is done in upper case, so a clause that already reads "order by name" is
            // appended as given. Otherwise the keywords are added, so "NAME DESC" becomes " ORDER
            // BY NAME DESC".
            if (orderBy.ToUpper().Contains("ORDER BY"))
            {
                getAll.Append(" " + orderBy);
            }
            else
            {
                getAll.Append(" ORDER BY " + orderBy);
            }

            System.Data.DataTable dt = new DataTable();
            // add retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        // Runs the assembled text without parameters; the clause was checked above
                        // only by its allowed characters.
                        dt = db.ExecuteDataTable(getAll.ToString());
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter GetAllOrderBy<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter GetAllOrderBy<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }

            return new T().PopulateFromTable<T>(dt);
        }

        /// <summary>
        /// Generic Update of a column for a row.  Idn and column name are qualified, the value is not.
        /// All values are converted to string and are assumed min required.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="idn"></param>
        /// <param name="column"></param>
        /// <param name="value"></param>
        public void UpdateColumn<T>(int idn, string column, object value) where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer
        {
            // retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        // Only this one column is written, and the row is chosen by IdnColumnName
                        // = idn. The column name is not checked against Columns here; value is
                        // passed as a parameter.
                        db.ExecuteUpdateP(TableName, new string[] { column }, new object[] { value }, idn, IdnColumnName);
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter UpdateColumn<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter UpdateColumn<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the table and columns that the current derived Adapter is linked to and populates a new container of type T
        /// from the result of the SQL statement.
        /// 
        /// We want to preserve Database and Prepared Statement encapsulation, use this method as a last resort if not available exists in the Adapter yet.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public List<T> ExecuteTableP<T>(string sql, object[] args) where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer, new()
        {
            System.Data.DataTable dt = new DataTable();
            // add retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        // sql and args go to the database unchanged; TableName and Columns are not
                        // applied. The selected columns have to be ones that T's PopulateFromTable
                        // can read.
                        dt = db.ExecuteDataTableP(sql, args);
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter ExecuteTableP<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter ExecuteTableP<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }

            return new T().PopulateFromTable<T>(dt);
        }

        /// <summary>
        /// Single-row version of ExecuteTableP, used by the subclasses for lookups by name, ID or
        /// key, with the same retry loop.
        /// </summary>
        public T ExecuteRowP<T>(string sql, object[] args) where T : CyviVia.ManagementSuite.UserManagement.Common.Containers.IContainer, new()
        {
            System.Data.DataRow dr = null;
            // add retry management
            for (int r = 0; ; r++)
            {
                try
                {
                    CyviViaDatabase db = Database;
                    lock (db)
                    {
                        // Same lock and retry pattern as ExecuteTableP, but only one DataRow is
                        // kept.
                        dr = db.ExecuteRowP(sql, args);
                    }
                    break;		// success
                }
                catch (Exception e)
                {
                    // possibly retry
                    int rand = new Random().Next(minWait, maxWait);
                    System.Threading.Thread.Sleep(rand);

                    RollingLog.LogDebug("ContainerDataAdapter ExecuteRowP<T> failure: " + e.Message + " retry " + r);
                    if (r + 1 < retryMax)
                    {
                        continue;		// possibly retry
                    }
                    else
                    {
                        RollingLog.Log("ContainerDataAdapter ExecuteRowP<T> failure: " + e.Message + " retry count exceeded(" + retryMax + ")");
                        // retry count exceeded
                        throw e;
                    }
                }
            }
            
            return new T().PopulateFromRow<T>(dr);
        }

        /// <summary>
        /// Static, so it can be called without an adapter instance. The local clock is only a
        /// starting value that the database's current time overwrites under the shared lock.
        /// </summary>
        public static DateTime GetDBDate()
        {
            DateTime time = DateTime.Now;
            CyviViaDatabase db = Database;
            lock (db)
            {
                time = db.DatabaseDateNow;
            }
            return time;
        }

        /// <summary>
        /// Drops the shared connection for every adapter at once; the next access to Database
        /// creates a new one through GetFresh.
        /// </summary>
        public static void ClearDB()
        {
            Database = null;
        }

    }
}
