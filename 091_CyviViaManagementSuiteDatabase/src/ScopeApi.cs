/*
 * Gives COM callers scope queries over the SCOPE and SCOPECOMPUTER tables and a way to resolve
 * every scope through the IDAL object of the shared CyviViaDatabase. ResolveAllScopes builds on
 * GetAllScopes, and all three scope methods log failures and return false instead of throwing.
 * RollingLog forwards to the Diagnostics rolling log after recording which assembly called it.
 */
using System;
using System.Runtime.InteropServices;
using System.Data;

namespace CyviVia.ManagementSuite.Database
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("C2A4653D-22F1-4aa2-B94E-D9CF039DAF17")]
    public class ScopeApi : IScopeApi
    {

#region IScopeApi Members

        public bool GetAllScopes(out int[] scopeIds)
        {
            try
            {
                string sql = "select SCOPE_IDN from SCOPE";
                DataTable dt = CyviViaDatabase.Get().ExecuteDataTable(sql);
                // The array is sized to the row count, so an empty SCOPE table gives an empty
                // array and true; after an exception scopeIds is null.
                scopeIds = new int[dt.Rows.Count];

                for (int scope = 0; scope < dt.Rows.Count; ++scope)
                {
                    scopeIds[scope] = Convert.ToInt32(dt.Rows[scope][0]);
                }

                return true;
            }
            catch(Exception ex)
            {
                RollingLog.Log("GetAllScopes had unexpected failure: " + ex.Message);
            }

            scopeIds = null;

            return false;
        }

        /// <summary>
        /// This probably should have come from the IDAL, but we need direct manipulation
        /// </summary>
        public bool ResolveAllScopes()
        {
            try
            {
                int[] scopeIds = null;

                if (false == this.GetAllScopes(out scopeIds))
                {
                    return false;
                }
                              
                // Scopes are resolved one at a time; an exception stops the loop, leaving the
                // earlier scopes resolved and returning false.
                for (int scope = 0; scope < scopeIds.Length; ++scope)
                {
                    String connectionString = CyviViaDatabase.Get().ConnectionString;
                    CyviViaDatabase.Get().IDal.ResolveScope(connectionString, scopeIds[scope]);
                }
                return true;
            } catch (Exception ex)
            {
                RollingLog.Log("ResolveAllScopes had unexpected failure: " + ex.Message);
            }

            return false;
        }


        /// <summary>
        /// if scopes don't appear to have been resolved clients would enumerate in a failover fashion.  Such scenarios happen in gled deployment.
        /// </summary>
        public bool IsMachineInScope(int scopeId, int computerIdn)
        {
            try
            {
                // Counts one row only when the scope exists with SCOPETYPE not 0 and either
                // SCOPETYPE 1 or a SCOPECOMPUTER link to the computer; for example scope 5 of type
                // 1 gives 1 for any computer, while a type 0 scope gives 0.
                string sql = "select count(SCOPE_IDN) from SCOPE where SCOPE_IDN = ? AND SCOPETYPE <> 0 AND (SCOPETYPE = 1 OR SCOPE_IDN IN (select SCOPE_IDN from SCOPECOMPUTER where SCOPE_IDN = ? AND COMPUTER_IDN = ?))";
                // scopeId is passed twice because the query has two placeholders for it, filled in
                // order with computerIdn last.
                return 0 != CyviViaDatabase.Get().ExecuteScalarP(sql, scopeId, scopeId, computerIdn);
            } catch (Exception ex)
            {
                RollingLog.Log("IsMachineInScope had unexpected failure: " + ex.Message);
            }

            return false;
        }

#endregion
    }

    public class RollingLog
    {
        public static int RollOverSize { get { return CyviVia.ManagementSuite.Diagnostics.RollingLog.RollOverSize; } set { CyviVia.ManagementSuite.Diagnostics.RollingLog.RollOverSize = value; } }

        public static string LogPath { get { return CyviVia.ManagementSuite.Diagnostics.RollingLog.LogPath; } set { CyviVia.ManagementSuite.Diagnostics.RollingLog.LogPath = value; } }

        public static void Log(string fmt, params object[] args)
        {
            // GetCallingAssembly here yields the assembly that called this wrapper, recorded
            // before the message is forwarded.
            CyviVia.ManagementSuite.Diagnostics.CallingAssembly.Assembly = System.Reflection.Assembly.GetCallingAssembly();
            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(fmt, args);
        }

        public static void LogDebug(string fmt, params object[] args)
        {
            CyviVia.ManagementSuite.Diagnostics.CallingAssembly.Assembly = System.Reflection.Assembly.GetCallingAssembly();
            CyviVia.ManagementSuite.Diagnostics.RollingLog.LogDebug(fmt, args);
        }
    }
}
