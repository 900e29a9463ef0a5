/*
 * Checks whether a package or delivery-method name is still free in the database. The enum passed
 * to the constructor picks the set of three lookup statements, and each IsNameUnique overload runs
 * one of them: by name alone, by name excluding one item, or by name, item and console user. Each
 * result is the COLUMN_COUNT value of the returned row, and zero means unique.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    using System;
    using CyviVia.ManagementSuite.Data;
    using CyviVia.ManagementSuite.Database;
    using System.Collections;
    using CyviVia.ManagementSuite.Diagnostics;
    using System.Data;
    using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

    public class NameHelper
    {
        public enum NameTypes
        {
            Package,
            DeliveryMethod
        }

        private DatabaseProvider _provider;

        private Sql _uniqueQueryId;

        private Sql _uniqueForItemQueryId;

        private Sql _uniqueForItemAndUser;

        /// <summary>
        /// Stores the statement ids the three overloads will use. A value outside the two cases
        /// leaves all three fields at their default.
        /// </summary>
        private void SetType(NameTypes type)
        {
            switch (type)
            {
                case NameTypes.Package:
                    _uniqueQueryId = Sql.UniquePackageName;
                    _uniqueForItemQueryId = Sql.UniquePackageNameExceptItem;
                    _uniqueForItemAndUser = Sql.UniquePackageNameForUser;
                    break;

                case NameTypes.DeliveryMethod:
                    _uniqueQueryId = Sql.UniqueMethodName;
                    _uniqueForItemQueryId = Sql.UniqueMethodNameExceptItem;
                    _uniqueForItemAndUser = Sql.UniqueMethodNameForUser;
                    break;
            }
        }

        public NameHelper(string connectionString, NameTypes type)
        {
            _provider = new DatabaseProvider(connectionString);
            SetType(type);
        }

        /// <summary>
        /// Returns true when no row comes back or COLUMN_COUNT is 0. Example: a count of 2 gives
        /// false.
        /// </summary>
        public bool IsNameUnique(string name)
        {
            try
            {
                using (CyviViaDatabase database = _provider.Database)
                {
                    String query = SqlLibrary.Get(database, _uniqueQueryId);

                    ArrayList parameters = new ArrayList(new String[] { name });
                    DataRow row = database.ExecuteRowParameters(query, parameters);
                    if (null == row) return (true);

                    return (0 == Convert.ToInt32(row["COLUMN_COUNT"]));
                }
            }
            catch (Exception exception)
            {
                RollingLog.Log("Exception: {0}\n", exception.ToString());
            }

            return (true);
        }

        public bool IsNameUnique(string name, int id)
        {
            try
            {
                using (CyviViaDatabase database = _provider.Database)
                {
                    String query = SqlLibrary.Get(database, _uniqueForItemQueryId);
                    // The name comes first and the id second, both as strings, matching the order
                    // the statement expects.
                    ArrayList parameters = new ArrayList(new String[] { name, id.ToString() });
                    DataRow row = database.ExecuteRowParameters(query, parameters);
                    if (null == row) return (true);

                    return (0 == Convert.ToInt32(row["COLUMN_COUNT"]));
                }
            }
            catch (Exception exception)
            {
                RollingLog.Log("Exception: {0}\n", exception.ToString());
            }

            return (false);
        }

        public bool IsNameUnique(string name, int id, int consoleUserId)
        {
            try
            {
                using (CyviViaDatabase database = _provider.Database)
                {
                    String query = SqlLibrary.Get(database, _uniqueForItemAndUser);
                    // The parameter order is name, item id, then console user id.
                    ArrayList parameters = new ArrayList(new String[] { name, 
						id.ToString(), consoleUserId.ToString() });
                    DataRow row = database.ExecuteRowParameters(query, parameters);
                    if (null == row) return (true);

                    return (0 == Convert.ToInt32(row["COLUMN_COUNT"]));
                }
            }
            catch (Exception exception)
            {
                RollingLog.Log("Exception: {0}\n", exception.ToString());
            }

            return (false);
        }
    }
}
