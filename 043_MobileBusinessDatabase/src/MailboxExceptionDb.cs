/*
 * Manages mailbox device-access exceptions in MobileMailboxException, one row per exception,
 * looked up by case-insensitive name. A reserved default exception is created the first time its
 * identity is requested. It is left out of the name list and is never deleted, and an update whose
 * new name is a default name is ignored. The names "default" and "<<DEFAULT>>", in any case,
 * resolve to it. Deleting a named exception first clears its device rules through
 * MailboxRuleListDb, then removes the exception row. AddMailboxException does not add a second row
 * for a name that already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyviVia.DataServices;
using System.Data;



namespace Mobile.Business.Database
{
	public class MailboxExceptionDb : IMailboxExceptionDb
	{
		#region IMailboxExceptionDb Members
		/// <summary>
		/// Stored name of the reserved default row; GetExceptionNames filters it out by this exact
		/// value.
		/// </summary>
		const String _defaultExceptionName = "<<DEFAULT>>";

		public static IMailboxExceptionDb GetInstance()
		{
			return new MailboxExceptionDb();
		}

        /// <summary>
        /// If no row has the reserved name, one is inserted and its new identity returned, so
        /// callers always get a valid identity.
        /// </summary>
        public int GetDefaultExceptionIdentity() 
        {
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                DataRow row = database.ExecuteRow(
                    @"select MobileMailboxException_Idn from MobileMailboxException where ExceptionName = ?", _defaultExceptionName);

                if (row == null)
                {
                    return AddDefaultException();
                }

                DataRowHelper helper = new DataRowHelper(row);
                return helper.GetInt("MobileMailboxException_Idn", 0);
            }
        }

        public int GetIdentityByName(String name)
        {
            // A request for either default name goes to the reserved row, which may create it.
            if (IsDefaultException(name))
            {
                return GetDefaultExceptionIdentity();
            }

            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                // Matches case-insensitively by comparing upper-cased stored names with the
                // upper-cased argument. Returns -1 when nothing matches.
                DataRow row = database.ExecuteRow(
                    @"select MobileMailboxException_Idn from MobileMailboxException where upper(ExceptionName) = ?", name.ToUpper());

                if (row == null)
                {
                    return -1;
                }

                DataRowHelper helper = new DataRowHelper(row);
                return helper.GetInt("MobileMailboxException_Idn", 0);
            }
        }

        /// <summary>
        /// Throws for an unknown identity. Null text columns become empty strings and a null
        /// ExceptionType becomes 0.
        /// </summary>
        public Mobile.Public.MailboxException GetMailboxException(int identity)
        {
            Mobile.Public.MailboxException entry = new Mobile.Public.MailboxException();
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                String sqlExceptionQuery = @"select * from MobileMailboxException where MobileMailboxException_Idn = ?";
                DataRow row = database.ExecuteRow(sqlExceptionQuery, identity);

                if (row == null)
                {
                    throw new System.Exception(String.Format("Identity {0} not found in database.", identity));
                }

                DataRowHelper helper = new DataRowHelper(row);
                entry.ExceptionName = helper.GetString("ExceptionName", "");
                entry.ServerType = helper.GetString("ServerType", "");
                entry.ExceptionType = helper.GetInt("ExceptionType", 0);
            }

            return entry;
        }

        public String[] GetExceptionNames()
        {
            List<String> exceptionNames = new List<String>();
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                // The default row is excluded here, so DeleteExceptions never reaches it through
                // this list.
                String query = @"SELECT ExceptionName FROM MobileMailboxException where ExceptionName <> ?";
                DataTable table = database.ExecuteDataTable(query, _defaultExceptionName);

                foreach (DataRow row in table.Rows)
                {
                    DataRowHelper helper = new DataRowHelper(row);
                    exceptionNames.Add(helper.GetString("ExceptionName"));
                }
            }

            return exceptionNames.ToArray();
        }

        /// <summary>
        /// The default row is marked with ExceptionType 0 and an empty ServerType. Rows added
        /// through AddMailboxException get type 1.
        /// </summary>
        private int AddDefaultException()
        {
            Mobile.Public.MailboxException data = new Mobile.Public.MailboxException();
            data.ExceptionName = _defaultExceptionName;
            data.ServerType = "";
            data.ExceptionType = 0;
            return AddExceptionImpl(data);
        }

        /// <summary>
        /// Returns the identity of an existing exception with the same name, ignoring case, and
        /// does not change its serverType. For example, adding "Sales" when "SALES" exists returns
        /// the SALES identity. Passing "default" returns, and may create, the reserved row.
        /// </summary>
        public int AddMailboxException(String exceptionName, String serverType)
        {
            Mobile.Public.MailboxException data = new Mobile.Public.MailboxException();
            data.ExceptionName = exceptionName;
            data.ServerType = serverType;
            data.ExceptionType = 1;

            int identity = GetIdentityByName(data.ExceptionName);
            if (identity != -1)
                return identity;

            return AddExceptionImpl(data);
        }

        private int AddExceptionImpl(Mobile.Public.MailboxException data)
        {
            int identity;
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                identity = database.ExecuteInsert("MobileMailboxException",
                    new string[] { "ExceptionName", "ServerType", "ExceptionType" },
                    new object[] { data.ExceptionName, data.ServerType, data.ExceptionType });
            }
            return identity;
        }

        public void DeleteExceptions()
        {
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                // Deletes every non-default exception together with its rules; each delete runs
                // through DeleteMailboxException.
                String[] names = GetExceptionNames();
                foreach (String name in names)
                {
                    DeleteMailboxException(name);
                }
            }
        }

        /// <summary>
        /// Delete the Exception from the database, if it exists.
        /// </summary>
        /// <param name="name">Name of exception to delete.</param>
        public void DeleteMailboxException(String name)
        {
            if (IsDefaultException(name))
            {
                // we won't delete the default 
                return;
            }

            // -1 means the name is unknown, so there is nothing to remove.
            int identityToDelete = GetIdentityByName(name);
            if( identityToDelete == -1 )
            {
                return;
            }

            // The rule rows for this identity are removed before the exception row, so none are
            // left referring to a deleted identity.
            IMailboxRuleListDb mailboxRuleListDb = MailboxRuleListDb.GetInstance();
            mailboxRuleListDb.ClearMailboxRuleList(identityToDelete);

            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                database.ExecuteNonQuery(@"delete from MobileMailboxException where MobileMailboxException_Idn = ?", identityToDelete);
            }
        }

        public void UpdateMailboxException(int identity, Mobile.Public.MailboxException data)
        {
            // The guard checks the new name in data, not the identity, so a rename to "default" or
            // "<<DEFAULT>>" is dropped without error.
            if (IsDefaultException(data.ExceptionName))
            {
                // we won't update the default 
                return;
            }

            String sqlUpdate = @"Update MobileMailboxException set ExceptionName = ?, ServerType = ?, ExceptionType = ? where MobileMailboxException_Idn = ?";
            using (IDatabase database = DBProvider.GetDatabaseInstance())
            {
                database.ExecuteNonQuery(sqlUpdate, data.ExceptionName, data.ServerType, data.ExceptionType, identity);
            }
        }

        private Boolean IsDefaultException(String name)
        {
            // The comparison ignores case under the current culture. A null name throws, because
            // Equals is called on it.
            return name.Equals(_defaultExceptionName, StringComparison.CurrentCultureIgnoreCase) ||
                    name.Equals("default", StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion
    }
}
