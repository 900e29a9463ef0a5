/*
 * Shared base for the data-access classes. Each instance takes a database from the pool when it is
 * built and uses it for every query. Static helpers turn column values that may be missing into
 * defaults, join items for IN lists, and escape LIKE patterns. Failed conversions are logged and
 * give a default instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlTypes;
using CyviVia.DataServices;

namespace SLM.DAO
{
  public class BaseDAO
  {
    protected IDatabase _database = SLMDBPool.GetPoolInstance().GetDatabase();

    public static IDatabase Database
    {
      get { return SLMDBPool.GetPoolInstance().GetDatabase(); }
    }

    public string WithNoLockSql
    {
        get
        {
            // SQL Server gets the nolock table hint with a leading space, so it can follow a table
            // name directly; Oracle gets nothing.
            if(!this._database.IsOracle)
                return " (nolock)";
            return String.Empty;
        }
    }

    public static int OptionalInt( object o ) 
    {
        try
        {
            // Null or DBNull gives 0; text such as "abc" makes Convert throw, and that is logged
            // and also gives 0.
            return (o == null || Convert.IsDBNull(o)) ? 0 : Convert.ToInt32(o);
        }
        catch (Exception e)
        {
           SLMLog.ErrLog("BaseDAO.OptionalInt: error {0}",e.Message);
           return 0;
        }    
    }
    
    public static String OptionalString( object o ) 
    {
        try
        {
            return (o == null || System.Convert.IsDBNull(o)) ? String.Empty : Convert.ToString(o);
        }
        catch (Exception e)
        {
            SLMLog.ErrLog("BaseDAO.OptionalString: error {0}",e.Message);
            return String.Empty;
        }
    }

    public static DateTime? OptionalDateTime( object o )
    {
        try
        {
            return (o== null || Convert.IsDBNull(o)) ? (DateTime?)null : Convert.ToDateTime(o);
        }
        catch (Exception e)
        {
            SLMLog.ErrLog("BaseDAO.OptionalDateTime: error {0}",e.Message);
            return null;
        }
    }
    /// <summary>
    /// Creates the contact string for the sql query that uses 'in'
    /// </summary>
    /// <param name="objectList">List of objects that you want to add into the 'in' statement</param>
    /// <returns></returns>
    public static string GetContactSqlString(IEnumerable objectList)
    {
        StringBuilder sqlString = new StringBuilder();
        foreach (object name in objectList)
        {
            if (sqlString.Length > 0)
            {
                sqlString.Append(',');
            }
            // Items are joined as their ToString text with no quoting, so {3, 7, 9} gives "3,7,9".
            sqlString.Append(name.ToString());
        }
        return sqlString.ToString();
    }
    public string EscapeSpecialChars4SQLLike(string stringValue)
    {
        string result = stringValue;
        List<string> specialChars = new List<string> { "\\", "_", "%" };
        List<string> newchars = new List<string> { "\\\\", "\\_", "\\%" };
        if (!_database.IsOracle)
        {
            specialChars.Add("[");
            newchars.Add("\\[");
        }

        // Backslash is replaced first so that the backslashes added later for "_", "%" and "[" are
        // not doubled; "a_b*" becomes "a\_b%".
        for (int i = 0; i < specialChars.Count; i++)
        {
            result = result.Replace(specialChars[i], newchars[i]);
        }
        // Stars become live wildcards only after "%" was escaped, so stars match anything while
        // literal percent signs stay literal.
        return result.Replace('*', '%');
    }

  }
}
