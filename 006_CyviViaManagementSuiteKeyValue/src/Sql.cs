/*
 * Holds the SQL text used by Values as static strings. The ? placeholders are positional
 * parameters that the OleDb calls fill in order, and {0} is filled by string.Format with the text
 * from GetTimeStamp. The Oracle and SQL Server variants differ in the current-date function
 * (SYSDATE or GETDATE()), in date-literal syntax and in how a new row's id is read back. The
 * generic statements serve both databases. Name matches apply UPPER() on both sides, so
 * application and key names compare without regard to case.
 */
namespace CyviVia.ManagementSuite.KeyValue
{
	/// <summary>
	/// SQL statements used by the key/value store.
	/// </summary>
	public class Sql
	{
		public Sql()
		{
		}

		#region Oracle Sql
		/// <summary>
		/// The yyyy-MM-dd HH:mm:ss text from GetTimeStamp is parsed by TO_DATE with the matching
		/// HH24:MI:SS mask.
		/// </summary>
		internal static string checkTimeStampOracle = 
			"SELECT COUNT(KEYVALUE_IDN) FROM KEYVALUE WHERE TIMESTAMP > TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";
			

		internal static string insertByteArrayValueOracle = 
			"INSERT INTO KEYVALUE (KEYTYPE, BYTEVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,?,SYSDATE)";
			
		internal static string insertIntValueOracle = 
			"INSERT INTO KEYVALUE (KEYTYPE, INTVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,?,SYSDATE)";

		/// <summary>
		/// A string-array header has no value column; its elements live in KEYVALUESTRINGARRAY.
		/// </summary>
		internal static string insertStringArrayValueOracle = 
			"INSERT INTO KEYVALUE (KEYTYPE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,SYSDATE)";
			
		internal static string insertStringValueOracle = 
			"INSERT INTO KEYVALUE (KEYTYPE, STRINGVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,?,SYSDATE)";

		/// <summary>
		/// Selects every value column regardless of type; LoadCache picks the relevant one by
		/// KEYTYPE.
		/// </summary>
		internal static string loadCacheOracle =
			"SELECT APPLICATIONNAME, KEYNAME, KEYTYPE, INTVALUE, STRINGVALUE, BYTEVALUE FROM KEYVALUE WHERE TIMESTAMP > TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')";

		internal static string loadTimeStampOracle = 
			"SELECT SYSDATE AS TIMESTAMP FROM DUAL";

		/// <summary>
		/// CURRVAL returns the value this session last drew from keyvalueseq, so it is valid only
		/// after such a draw on the same connection.
		/// </summary>
		internal static string selectCurvalOracle = 
			"SELECT keyvalueseq.CURRVAL FROM DUAL";

		internal static string updateByteArrayValueOracle = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, BYTEVALUE = ?, TIMESTAMP = SYSDATE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string updateIntValueOracle = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, INTVALUE = ?, TIMESTAMP = SYSDATE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string updateStringArrayValueOracle = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, TIMESTAMP = SYSDATE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string updateStringValueOracle = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, STRINGVALUE = ?, TIMESTAMP = SYSDATE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		#endregion

		#region Sql Server SQL
		internal static string checkTimeStampSql = 
			"SELECT COUNT(KEYVALUE_IDN) FROM KEYVALUE WHERE TIMESTAMP > {{ts '{0}'}}";

		internal static string insertByteArrayValueSql = 
			"INSERT INTO KEYVALUE (KEYTYPE, BYTEVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,?,GETDATE())";

		internal static string insertIntValueSql = 
			"INSERT INTO KEYVALUE (KEYTYPE, INTVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,?,GETDATE())";

		internal static string insertStringArrayValueSql = 
			"INSERT INTO KEYVALUE (KEYTYPE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,GETDATE())";

		internal static string insertStringValueSql = 
			"INSERT INTO KEYVALUE (KEYTYPE, STRINGVALUE, APPLICATIONNAME, KEYNAME, TIMESTAMP) VALUES(?,?,?,?,GETDATE())";

		internal static string loadCacheSql =
			"SELECT APPLICATIONNAME, KEYNAME, KEYTYPE, INTVALUE, STRINGVALUE, BYTEVALUE FROM KEYVALUE WHERE TIMESTAMP > {{ts '{0}'}}";

		internal static string loadTimeStampSql = 
			"SELECT GETDATE() AS TIMESTAMP";

		internal static string selectIdentitySql = 
			"SELECT @@IDENTITY";

		internal static string updateByteArrayValueSql = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, BYTEVALUE = ?, TIMESTAMP = GETDATE() WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string updateIntValueSql = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, INTVALUE = ?, TIMESTAMP = GETDATE() WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string updateStringArrayValueSql = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, TIMESTAMP = GETDATE() WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string updateStringValueSql = 
			"UPDATE KEYVALUE SET KEYTYPE = ?, STRINGVALUE = ?, TIMESTAMP = GETDATE() WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		#endregion

		#region Generic


		/// <summary>
		/// Returns the id and type so callers can choose insert or update, find child rows and tell
		/// array keys apart.
		/// </summary>
		internal static string checkIfExists =
			"SELECT KEYVALUE_IDN, KEYTYPE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string deleteStringArrayValues = 
			"DELETE FROM KEYVALUESTRINGARRAY WHERE KEYVALUE_IDN = ?";
			
		/// <summary>
		/// Case-insensitive element match, used by DeleteStringArrayValues.
		/// </summary>
		internal static string deleteKeyValueStringArray = 
			"DELETE FROM KEYVALUESTRINGARRAY WHERE KEYVALUE_IDN = ? AND UPPER(STRINGVALUE) = UPPER(?)";

		internal static string deleteValue = 
			"DELETE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
			
		internal static string getIntValue = 
			"SELECT INTVALUE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string getByteValue = 
			"SELECT BYTEVALUE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";

		internal static string getStringValue = 
			"SELECT STRINGVALUE FROM KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?)";
	
		/// <summary>
		/// Joins the header to its children by KEYVALUE_IDN and orders by child id, which fixes the
		/// order of the returned list.
		/// </summary>
		internal static string getStringArrayValue =
			"SELECT KEYVALUESTRINGARRAY.STRINGVALUE FROM KEYVALUESTRINGARRAY, KEYVALUE WHERE UPPER(APPLICATIONNAME) = UPPER(?) AND UPPER(KEYNAME) = UPPER(?) AND KEYVALUE.KEYVALUE_IDN = KEYVALUESTRINGARRAY.KEYVALUE_IDN ORDER BY KEYVALUESTRINGARRAY_IDN";

		internal static string insertKeyValueStringArray = 
			"INSERT INTO KEYVALUESTRINGARRAY (KEYVALUE_IDN, STRINGVALUE) VALUES (?, ?)";

		/// <summary>
		/// Matches the old element without UPPER(), unlike the delete statement above.
		/// </summary>
		internal static string updateKeyVauleStringArray = 
			"UPDATE KEYVALUESTRINGARRAY SET STRINGVALUE = ? WHERE KEYVALUE_IDN = ? AND STRINGVALUE = ?";

		#endregion

	}
}
