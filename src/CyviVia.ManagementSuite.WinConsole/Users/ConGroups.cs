using System;
using System.Collections.Generic;
using System.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.WinConsole.Users
{
    /// <summary>The console's group sources.</summary>
    public static class ConGroups
    {
        /// <summary>The directory servers users and groups come from, as LDAP:// URLs.</summary>
        public static List<string> ListAuthentications()
        {
            List<string> list = new List<string>();
            foreach (DataRow row in APMAPI.LoadServers(CyviViaDatabase.Get()).Rows)
            {
                string url = Convert.ToString(row["LDAP_SERVER_URL"]).Trim();
                list.Add(url.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase) ? url : "LDAP://" + url);
            }
            return list;
        }
    }
}
