/*
 * Static lookups of console users through the shared DB.db database and GenericSql text.
 * GetUserIdFromName upper-cases the name, so the helper methods pass upper-case literals, and a
 * lookup that finds no row returns 0. GetPublicUserId replaces that 0 with 1.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// <para>This is an object representation of a user.</para>
	/// </summary>
	public class User
	{
		/// <summary>
		/// Returns a DataTable containing all of the users currently registered
		/// in the system.
		/// </summary>
		/// <returns></returns>
        public static DataTable GetUsers( int viewingUserIdn )
        {
            return DB.db.ExecuteDataTable( GenericSql.GetConsoleUsers );
        }

        public static DataRow GetUsersById( int consoleUserIdn )
        {
            string sql = string.Format(GenericSql.GetConsoleUserById);
            object [] p = {consoleUserIdn};

            return DB.db.ExecuteRowP( sql, p );
        }

        ///<summary>
        ///<para>This method will retrieve a ConsoleUserIDN from the ConsoleUser table.</para>
        ///<param name="userName">This is the username for the ConsoleUser you want to get</param>
        ///<returns>Returns the userIdn if it is found.
        ///Returns 0 if not found.</returns>
        ///</summary>
        public static int GetUserIdFromName( string userName )
        {
            // Upper-casing happens here, so a null userName throws before any query runs.
            object[] parameters = {userName.ToUpper()};
            return DB.db.ExecuteScalarP( string.Format( GenericSql.GetUserIdFromName ), parameters );
        }
		
        public static int GetPublicUserId()
		{
			int publicId = GetUserIdFromName("PUBLIC USER");
			if (publicId == 0)
				publicId = 1;
			return publicId;
		}

		public static int GetTemplateUserId()
		{
			return GetUserIdFromName("DEFAULT TEMPLATE USER");
		}
        public static int GetCyviviaComPlusUserId()
        {
            // The leading % matches any prefix in a LIKE pattern, so any account ending in
            // \CYVIVIACOMPLUS matches, whatever comes before the backslash.
            object[] parameters = {"%\\CYVIVIACOMPLUS"};
            return DB.db.ExecuteScalarP( GenericSql.GetCyviViaComPlusUser, parameters );
        }

        public static int GetCyviviaCoreAdminUserId()
        {
            object[] parameters = {"%\\CYVIVIACOREADMIN"};
            return DB.db.ExecuteScalarP( GenericSql.GetCyviViaCoreAdminUser, parameters );
        }

	}
}
