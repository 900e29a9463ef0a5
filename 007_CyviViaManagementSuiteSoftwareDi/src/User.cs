/*
 * Describes console users and checks their rights. UserInfo holds a user's id, name, combined
 * rights and core name, and splits "CORE\name" style names. User wraps one console user id and
 * answers rights questions by passing that id with fixed numeric codes to
 * LDConsoleUser.CheckUserPermission. It also lists users visible to that id, leaving out three
 * special ids from the data layer, and looks users up by name or id.
 */
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using SweDataUser = CyviVia.ManagementSuite.SoftwareDistribution.Data.User;
using CyviVia.ManagementSuite.UserManagement.Business;
using System;
using System.Collections;
using System.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business 
{
	public struct UserInfo
	{
		public int ConsoleUserIdn;
		public string UserName;
		public int Rights;
        public string CoreName;

        public override string ToString()
        {
            return UserName;
        }

        public string[] Parts
        {
            get
            {
                // Parts comes back only when the name has exactly two segments: "CORE\bob" gives
                // {"CORE","bob"}, while "bob", "a\b\c" or an empty name give null.
                if(!String.IsNullOrEmpty(UserName))
                {
                    string[] username = UserName.Split(new char[] { '\\' });
                    if(username.Length == 2)
                        return username;
                }
                return null;
            }
        }

        public string UserWithoutCoreName
        {
            get
            {
                // For a "CORE\bob" name this returns "bob"; a name without a backslash, or an
                // empty name, gives String.Empty.
                if (!String.IsNullOrEmpty(UserName) && UserName.Contains("\\") && Parts != null)
                    return Parts[1];
                return String.Empty;
            }
        }
    }

	/// <summary>
    /// Business object for SoftwareDistribution User
	/// Summary description for User.
	/// </summary>
    public class User
	{
        /// <summary>
        /// Left at 0 by the parameterless constructor, so permission checks on such an instance run
        /// for id 0.
        /// </summary>
        int _consoleUserId;
        public static int GetPublicUserId()
        {
            return SweDataUser.GetPublicUserId();
        }

        public static int GetTemplateUserId()
        {
            return SweDataUser.GetTemplateUserId();
        }

        public int ConsoleUserIdn
        {
            get
            {
                return _consoleUserId;
            }
        }

        public User()
		{
		}

        public User(int consoleUserId)
        {
            _consoleUserId = consoleUserId;
        }

        public bool HasOSDRights()
        {
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 27, 1, false);
        }

        public bool HasInventoryOnlyRights()
        {
            return false;
        }

        public bool HasDeviceDiscoveryRights()
        {
            //device config....
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 7, 1, false);
        }


        public bool HasPatchRights()
        {
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 14, 1, false);
        }

        // True if the user either has distribution rights or distribution configuration rights.
        // We need this as a special case when displaying the task udid scripts for modification, 
        // as a distribution configuration right user needs to see the script in order to modify it.
        // A distribution user doesn't need the rights to edit, but its not appropriate to 
        // prevent them from viewing it in progress dialogs, etc.
        public bool HasDistributionOrDistributionConfigurationRight()
        {
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 18, 0, false) ||
                   LDConsoleUser.CheckUserPermission(_consoleUserId, 18, 1, false);
        }

        public bool HasDistributionConfigurationRight()
        {
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 18, 0, false);
        }

        public bool HasDistributionRight()
		{
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 18, 1, false);
		}

        public bool HasDistributionConfigurationPublicRight()
		{
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 18, 1, false);
		}

        public bool HasAdminRights()
        {
            return LDConsoleUser.CheckUserPermission(_consoleUserId, 1, 4, false);
        }

        /// <summary>
        /// Compares the argument, not this instance's id, with the public user id.
        /// </summary>
        public bool IsPublicUser(int consoleUserId)
        {
            return consoleUserId == SweDataUser.GetPublicUserId();
        }

        public ArrayList GetUsers()
		{
			ArrayList arrayList = new ArrayList();
            
            int templateUserId = SweDataUser.GetTemplateUserId();
            int cyviviaComPlusUserId = SweDataUser.GetCyviviaComPlusUserId();
            int cyviviaCoreAdminUserId = SweDataUser.GetCyviviaCoreAdminUserId();
            SweDataUser.GetPublicUserId();

			// The data layer is given this instance's id, so the list returned depends on which
			// user is asking.
			foreach( DataRow row in SweDataUser.GetUsers(_consoleUserId).Rows )
			{
				UserInfo userInfo = new UserInfo();
				userInfo.ConsoleUserIdn = Convert.ToInt32(row["ConsoleUser_Idn"]);
				userInfo.UserName = row["UserName"].ToString();
                // Rights is the bitwise OR of the Rights and ADRights columns; for example, 5 | 2
                // gives 7, so a right granted by either source counts.
                userInfo.Rights = Convert.ToInt32(row["Rights"]) | Convert.ToInt32(row["ADRights"]);
                // The template user and the two other special ids fetched above are left out of
                // the list; all other rows are kept.
                if (templateUserId != userInfo.ConsoleUserIdn &&
                    cyviviaComPlusUserId != userInfo.ConsoleUserIdn &&
                    cyviviaCoreAdminUserId != userInfo.ConsoleUserIdn)
                {
                    arrayList.Add(userInfo);
                }
			}
			return arrayList;
		}

        public int GetUserByName(string username)
        {
            return SweDataUser.GetUserIdFromName(username);
        }

		public UserInfo GetUserById(int consoleUserId)
		{
			UserInfo userInfo = new UserInfo();
			// Columns are read by position (0 id, 1 name, 2 rights), so ADRights is not merged
			// here, unlike in GetUsers.
			DataRow row = SweDataUser.GetUsersById(consoleUserId);
			userInfo.ConsoleUserIdn	= Convert.ToInt32(row[0]);
			userInfo.UserName		= row[1].ToString();
            userInfo.Rights         = Convert.ToInt32(row[2]);
            // CoreName comes from the shared DB.db object, which must already be set up for the
            // current connection.
            userInfo.CoreName       = CyviVia.ManagementSuite.Data.DB.db.CoreName;

			return userInfo;
		}

        public static bool UserExists(int consoleUserId)
        {
            // A null row from GetUsersById is taken to mean there is no user with that id.
            return (null != SweDataUser.GetUsersById(consoleUserId));
        }
	}
}
