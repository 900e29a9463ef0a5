/*
 * Resolves an array of directory names to the matching APM_POLICY_USERS rows, turning each row
 * into a USER_APM_DATA with its id, trimmed name and object type. GetInstance builds an instance
 * and calls Initialize, and it returns null when the input is empty or nothing matches.
 * LookupLdapObjects builds one OR-chained parameterized query for up to 64 names and recurses on
 * the rest. For example, 150 names become queries of 64, 64 and 22, and the last batch's rows come
 * first in the result.
 */
using System;

using System.Collections.Generic;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.APMClientRequest;
using System.Collections;
using System.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
    public class LdapObjectLookupHelper
    {
        #region Fields (1) 

        /// <summary>
        /// Filled by Initialize; GetInstance never returns an instance whose list is empty.
        /// </summary>
        private List<USER_APM_DATA> _selectedObjects;

        #endregion Fields 

        #region Constructors (1) 

        protected LdapObjectLookupHelper()
        {
        }

        #endregion Constructors 

        #region Properties (2) 

        public List<USER_APM_DATA> SelectedObjects 
        {
            get { return _selectedObjects; }
            set { _selectedObjects = value; }
        }

        protected int MaximumLdapObject 
        {
            // Batch size: one query never carries more than this many ? placeholders.
            get { return 64; }
        }

        #endregion Properties 

        #region Methods (5) 

        // Public Methods (1) 

        public static LdapObjectLookupHelper GetInstance(Database.Database database, string[] ldapObjects)
        {
            LdapObjectLookupHelper instance = new LdapObjectLookupHelper();
            if (!instance.Initialize(database, ldapObjects))
            {
                return null;
            }
            return instance;
        }

        // Protected Methods (1) 

        protected bool Initialize(Database.Database database, string[] ldapObjects)
        {
            // Rejecting empty input here matters, because an empty array would build a query with
            // no where clause and return every row.
            if (null == ldapObjects || 0 == ldapObjects.Length)
            {
                return false;
            }

            _selectedObjects = LookupLdapObjects(database, ldapObjects);
            return 0 != _selectedObjects.Count;
        }

        // Private Methods (3) 

        private List<USER_APM_DATA> LookupLdapObjects(Database.Database database, string[] ldapObjects)
        {
            string sql = "select * from APM_POLICY_USERS";
            ArrayList parameters = new ArrayList();
            List<USER_APM_DATA> selectedLdapObjects = new List<USER_APM_DATA>();

            for (int i = 0; i < ldapObjects.Length; i++)
            {
                // At index 64 the remaining names go to a recursive call. Its results become the
                // list that this batch's rows are later appended to.
                if (MaximumLdapObject == i)
                {
                    selectedLdapObjects = LookupRemainingObjects(database, ldapObjects, i);
                    break;
                }

                if (0 == i)
                {
                    sql = sql + " where USER_NAME = ?";
                }
                else
                {
                    sql = sql + " or USER_NAME = ?";
                }
                // Parameters are added in the same order as the ? placeholders, which is how
                // positional binding pairs them.
                parameters.Add(ldapObjects[i]);
            }

            selectedLdapObjects.AddRange(LoadLdapObjects(database, sql, parameters));
            return selectedLdapObjects;
        }

        private List<USER_APM_DATA> LoadLdapObjects(Database.Database database, string sql, ArrayList parameters)
        {
            List<USER_APM_DATA> selectedLdapObjects = new List<USER_APM_DATA>();

            DataTable dt = database.ExecuteDataTableParameters(sql, parameters);
            foreach (DataRow dataRow in dt.Rows)
            {            
                USER_APM_DATA ldapObject = new USER_APM_DATA();
        
                ldapObject.user_dbid = Convert.ToInt32(dataRow["APM_POLICY_USERS_IDN"]);
                // Trailing whitespace from the column is removed before the name is stored.
                ldapObject.szUserName = Convert.ToString(dataRow["USER_NAME"]).TrimEnd();
                // The stored integer is cast straight to the enum, with no range check.
                ldapObject.objectType = (LDAP_OBJECT_TYPE)Convert.ToInt32(dataRow["OBJECT_TYPE"]);

                selectedLdapObjects.Add(ldapObject);            
            }

            return selectedLdapObjects;            
        }

        private List<USER_APM_DATA> LookupRemainingObjects(Database.Database database, string[] ldapObjects, int index)
        {
            // This is only reached when index is 64 and less than Length, so length is always at
            // least 1.
            int length = ldapObjects.Length - index;
            string[] remainingObjects = new string[length];

            for (int i = 0; i < length; i++)
            {
                remainingObjects[i] = ldapObjects[index + i];
            }

            return LookupLdapObjects(database, remainingObjects);
        }

        #endregion Methods 
    }
}
