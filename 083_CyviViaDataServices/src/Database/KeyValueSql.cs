/*
 * Supplies fixed parameterized SQL and matching positional parameter arrays for a KEYVALUE table
 * that stores byte, int or string values per application name and key name, plus a delete for
 * KEYVALUESTRINGARRAY rows. Lookups, updates and deletes compare both names case-insensitively by
 * applying UPPER on both sides. Each statement is meant to run with its matching array: insert
 * arrays go type, value, application, key, timestamp, and update arrays go type, value, timestamp,
 * application, key, following where each ? sits.
 */
namespace CyviVia.DataServices.Database
{
	using System;

    public class KeyValueSql
    {
        private bool _dbms_is_oracle = false;

		public bool IsOracle 
        {
            get
            {
                return _dbms_is_oracle;
            }
            set
            {
                _dbms_is_oracle = value;
            }
        }

        public KeyValueSql()
        {
        }

        #region SQL Statements

        public string checkIfExists()
        {
            // Returns the matching row's KEYVALUE_IDN and KEYTYPE; the first ? takes the
            // application and the second the key.
            return "SELECT KEYVALUE_IDN, KEYTYPE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        public string deleteStringArrayValues()
        {
            // Matches by KEYVALUE_IDN, such as the id returned by checkIfExists, rather than by
            // names.
            return "DELETE FROM KEYVALUESTRINGARRAY WHERE KEYVALUE_IDN = ?";
        }

        public string deleteValue()
        {
            // Removes only the KEYVALUE row; rows keyed to it in KEYVALUESTRINGARRAY need
            // deleteStringArrayValues.
            return "DELETE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        public string getByteArrayValue()
        {
			return "SELECT BYTEVALUE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        public string insertByteArrayValue()
        {
			return "INSERT INTO KEYVALUE (KEYTYPE, BYTEVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?, ?, ?, ?, ?)";
        }

        public System.Object[] insertByteArrayParameters(
            string KeyType,
            byte[] val,
            string Application,
            string Key)
        {
            // The order follows the column list of insertByteArrayValue: type, value, application,
            // key, then the timestamp.
            object [] parameters = new object[5];

            parameters[0] = KeyType;
            parameters[1] = val;
            parameters[2] = Application;
            parameters[3] = Key;
            // The timestamp is local DateTime.Now, taken when the array is built rather than when
            // it is run.
            parameters[4] = System.DateTime.Now;

            return parameters;
        }

        public string updateByteArrayValue()
        {
            // The three SET placeholders come before the two WHERE ones, so the matching array
            // puts the timestamp third and the names last.
            return "UPDATE KEYVALUE SET KEYTYPE = ?, BYTEVALUE = ?, TIMESTAMP = ? WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        public System.Object[] updateByteArrayParameters(
            string KeyType, 
            byte[] val, 
            string Application,
            string Key)
        {
            object [] parameters = new object[5];

            parameters[0] = KeyType;
            parameters[1] = val;
			// The timestamp is third here, unlike the insert arrays where it comes last.
			parameters[2] = System.DateTime.Now;
            parameters[3] = Application;
            parameters[4] = Key;

            return parameters;
        }

        public string getIntValue()
        {
            return "SELECT INTVALUE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        public string insertIntValue()
        {
			return "INSERT INTO KEYVALUE (KEYTYPE, INTVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?, ?, ?, ?, ?)";
        }

        /// <summary>
        /// Same layout as insertByteArrayParameters, with the int boxed as the value.
        /// </summary>
        public System.Object[] insertIntParameters(
            string KeyType,
            int val,
            string Application,
            string Key)
        {
            object [] parameters = new object[5];
            
            parameters[0] = KeyType;
            parameters[1] = val;
            parameters[2] = Application;
            parameters[3] = Key;
            parameters[4] = System.DateTime.Now;

            return parameters;
        }

        public string updateIntValue()
        {
			return "UPDATE KEYVALUE SET KEYTYPE = ?, INTVALUE = ?, TIMESTAMP = ? WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        /// <summary>
        /// Same layout as updateByteArrayParameters, for updateIntValue.
        /// </summary>
        public System.Object[] updateIntParameters(
            string KeyType,
            int val,
            string Application,
            string Key)
        {
            object [] parameters = new object[5];

            parameters[0] = KeyType;
            parameters[1] = val;
			parameters[2] = System.DateTime.Now;
            parameters[3] = Application;
            parameters[4] = Key;

            return parameters;
        }

        public string getStringValue()
        {
            return "SELECT STRINGVALUE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        public string insertStringValue()
        {
			return "INSERT INTO KEYVALUE (KEYTYPE, STRINGVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?, ?, ?, ?, ?)";
        }

        /// <summary>
        /// Same layout as the other insert arrays, with a null val passed through as null.
        /// </summary>
        public System.Object[] insertStringParameters(
            string KeyType,
            string val,
            string Application,
            string Key)
        {
            object [] parameters = new object[5];

            parameters[0] = KeyType;
            parameters[1] = val;
            parameters[2] = Application;
            parameters[3] = Key;
            parameters[4] = System.DateTime.Now;

            return parameters;
        }

        public string updateStringValue()
        {
            return "UPDATE KEYVALUE SET KEYTYPE = ?, STRINGVALUE = ?, TIMESTAMP = ? WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
        }

        /// <summary>
        /// Same layout as the other update arrays, for updateStringValue.
        /// </summary>
        public System.Object[] updateStringParameters(
            string KeyType,
            string val,
            string Application,
            string Key)
        {
            object [] parameters = new object[5];

            parameters[0] = KeyType;
            parameters[1] = val;
			parameters[2] = System.DateTime.Now;
            parameters[3] = Application;
            parameters[4] = Key;

            return parameters;
        }
        #endregion SQL Statements
    }
}
