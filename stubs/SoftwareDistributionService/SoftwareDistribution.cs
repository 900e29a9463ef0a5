// Stand-in for the core's anonymous software distribution web service (SOAP, namespace http://tempuri.org/): the
// custom scripts a console user may schedule, read from the core's Script table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Services;
using CyviVia.ManagementSuite.Data;

namespace SoftwareDistributionService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(Name = "SoftwareDistributionSoap", Namespace = "http://tempuri.org/")]
    public class SoftwareDistribution : WebService
    {
        /// <summary>Script type of the OS deployment scripts, listed only for users who may deploy them.</summary>
        private const int OsdScript = 1;

        /// <summary>Public items are owned by console user 1.</summary>
        private const int PublicUser = 1;

        /// <summary>
        /// The names (script file names without their extension) of the user's own and the public scripts, by name;
        /// OS deployment scripts only when showOsd.
        /// </summary>
        [WebMethod]
        public string[] ListAvailableScripts(int consoleUserIdn, bool showOsd)
        {
            DataTable scripts = DB.db.ExecuteDataTableP(
                "SELECT FileName FROM Script WHERE ConsoleUser_Idn IN (?, ?) AND COALESCE(ScriptType, 0) <> ? ORDER BY FileName",
                consoleUserIdn, PublicUser, showOsd ? -1 : OsdScript);
            List<string> names = new List<string>();
            foreach (DataRow row in scripts.Rows)
                names.Add(Convert.ToString(row["FileName"]));
            return names.ToArray();
        }
    }
}
