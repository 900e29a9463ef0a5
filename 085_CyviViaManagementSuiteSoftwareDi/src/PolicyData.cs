/*
 * Holds one policy row as public fields; because the constructor is protected, callers outside
 * subclasses get an instance only through GetInstance. GetInstance copies the columns out of a
 * DataRow and turns null string columns into empty strings. It reads the directory-object id only
 * when that column was selected, while the required integer columns are converted directly.
 * PolicyGuid gives a stable key even for packages with no legacy guid.
 */
using System.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
    public class PolicyData
    {
        /// <summary>
        /// 0 when the query did not select APM_POLICY_USERS_IDN.
        /// </summary>
        public int ldapObjectIdn;

        public string policyName;
        public string policyDescription;

        public int pacakgeIdn;
        public int packageType;
        public string legacyApmGuid;
        public string legacyApmCmdLine;
        public string packagePath;
        public string packageHash;
        
        public int apmType;
        public int apmFrequency;
        public int apmPeriodicPeriod;
		public int taskId;
        public string RemoteObjectHash;
        public string RemoteObjectName;

        protected PolicyData()
        {
        }

        /// <summary>
        /// Example: an empty legacyApmGuid with pacakgeIdn 42 gives "{Package-42}"; a stored legacy
        /// guid is returned unchanged.
        /// </summary>
        public string PolicyGuid
        {
            get 
            {
                if(string.IsNullOrEmpty(legacyApmGuid))
                {
                    return "{Package-" + pacakgeIdn.ToString() + "}";
                }
                else
                {
                    return legacyApmGuid;
                }
            }
        }
		
        public static PolicyData GetInstance(DataRow row)
        {
            PolicyData data = new PolicyData();
         
            data.ldapObjectIdn = GetOptionalInt(row, "APM_POLICY_USERS_IDN");
            data.policyName = GetString(row,"NAME");
            data.policyDescription = GetString(row,"DESCRIPTION");
            // Convert.ToInt32 throws on DBNull, so PACKAGE_IDN, TYPE, APMType, APMFrequency,
            // APMPeriodicPeriod and LD_TASK_IDN must be present and non-null in every row.
            data.pacakgeIdn = System.Convert.ToInt32(row["PACKAGE_IDN"]);
            data.packageType = System.Convert.ToInt32(row["TYPE"]);
            data.legacyApmGuid = GetString(row,"LegacyApmGuid");
            data.legacyApmCmdLine = GetString(row,"LegacyApmCmdLine");
            data.packagePath =  GetString(row,"FULL_PATH");
            data.packageHash = GetString(row,"HASH");
            data.apmType = System.Convert.ToInt32(row["APMType"]);
            data.apmFrequency= System.Convert.ToInt32(row["APMFrequency"]);
            data.apmPeriodicPeriod = System.Convert.ToInt32(row["APMPeriodicPeriod"]);
			data.taskId = System.Convert.ToInt32(row["LD_TASK_IDN"]);
            data.RemoteObjectHash = GetString(row, "REMOTE_OBJECT_HASH");
            data.RemoteObjectName = GetString(row, "REMOTE_OBJECT_NAME");
            return data;
        }
		
		// Grabs an optional row element, returns 0 if the (unselected) optional element isn't there
        private static int GetOptionalInt(DataRow row, string columnName)
        {
            int value = 0;
            if (row.Table.Columns.Contains(columnName))
            {
                // A column that is present but holds DBNull still throws here.
                value = System.Convert.ToInt32(row[columnName]);
            }
            return value;
        }

		// Sets an empty string instead of handling a DBNUll exception, which can be a problem when trying to AddWithValue( null) to a 
		// SqlParameter object.
        private static string GetString(DataRow row, string columnName)
        {
            // The column is looked up by name, so a column missing from the table throws even
            // though null values do not.
            return(System.DBNull.Value == row[columnName])?"":System.Convert.ToString(row[columnName]);
        }
    }
}
