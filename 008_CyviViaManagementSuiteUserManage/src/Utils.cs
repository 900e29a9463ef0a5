/*
 * Helpers shared by the row readers: named role constants, a first-occurrence string replace and
 * typed getters for DataRow cells. The getters differ in failure handling: GetIntOrNullFromRow
 * turns every problem into null, while the int, string and DateTime getters rethrow any error as a
 * new Exception whose message holds the column name, the original message and its stack trace,
 * without attaching the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common
{
    /// <summary>
    /// This class is a bunch of functions and constants that may be useful
    /// for the usage of many classes in the library.
    /// </summary>
    public class Utils
    {
        public static readonly string CyviviaAdministrators = "CyviVia Administrators";
        public static readonly string CyviviaMGMT = "CyviVia Management Suite";
        public static readonly string CyviviaScriptWriters = "CyviVia Script Writers";

        /// <summary>
        /// String method that replaces the first occurance of search in string source
        /// with the string argument replace.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="search"></param>
        /// <param name="replace"></param>
        /// <returns></returns>
        public static string ReplaceFirst(string source, string search, string replace)
        {
            string output;

            // Example: ReplaceFirst("a-b-c", "-", "+") finds index 1, removes one character to get
            // "ab-c", then inserts at 1 to give "a+b-c". With no match the source comes back
            // unchanged.
            int start = source.IndexOf(search);
            if (start >= 0)
            {
                output = source.Remove(start, search.Length);
                output = output.Insert(start, replace);
            }
            else
            {
                output = source;
            }

            return output;
        }

        public static int? GetIntOrNullFromRow(System.Data.DataRow row, string column)
        {
            int? value;

            try
            {
                if (row != null)
                {
                    // A DBNull cell prints as an empty string, which is how a database NULL
                    // becomes null here.
                    string s = row[column].ToString();
                    if (s.Length == 0)
                    {
                        value = null;
                    }
                    else
                    {
                        int ivalue = Int32.Parse(s);
                        value = ivalue;
                    }
                }
                else
                {
                    throw new Exception("Error in Utility.GetIntOrNullFromRow: Null row from DB. column = " + column);
                }
            }
            catch (Exception)
            {
                // This also catches the null-row exception thrown above, a missing column and an
                // unparsable or out-of-range number such as "abc" or "9999999999", so all of them
                // yield null.
                value = null;
            }

            return value;
        }

        public static int GetIntFromRow(System.Data.DataRow row, string column)
        {
            try
            {
                if (row != null)
                {
                    // Example: a cell holding 42 gives "42" and then 42; a DBNull cell gives "",
                    // which Int32.Parse rejects, so the catch below rethrows.
                    int value = Int32.Parse(row[column].ToString());
                    return value;
                }
                else
                {
                    throw new Exception("Error in Utility.GetIntFromRow: Null row from DB. column = " + column);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error in Utility.GetIntFromRow: column = " + column + Environment.NewLine +
                "Message: " + e.Message + Environment.NewLine + "StackTrace: " + e.StackTrace);
            }
        }

        public static string GetStringFromRow(System.Data.DataRow row, string column)
        {
            try
            {
                if (row != null)
                {
                    // A DBNull cell comes back as an empty string.
                    string value = row[column].ToString();
                    return value;
                }
                else
                {
                    throw new Exception("Error in Utility.GetStringFromRow: Null row from DB. column = " + column);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error in Utility.GetStringFromRow: column = " + column + Environment.NewLine +
                "Message: " + e.Message + Environment.NewLine + "StackTrace: " + e.StackTrace);
            }
        }

        public static DateTime? GetDateTimeFromRow(System.Data.DataRow row, string column)
        {
            try
            {
                if (row != null)
                {
                    // The cast unboxes, so the cell must hold a DateTime; any other stored type
                    // throws and is wrapped below.
                    DateTime? value = (row[column] == null || row[column] == System.DBNull.Value) ? (DateTime?)null : (DateTime?)row[column];
                    return value;
                }
                else
                {
                    throw new Exception("Error in Utility.GetDateTimeFromRow: Null row from DB. column = " + column);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error in Utility.GetDateTimeFromRow: column = " + column + Environment.NewLine +
                "Message: " + e.Message + Environment.NewLine + "StackTrace: " + e.StackTrace);
            }
        }
    }
}
