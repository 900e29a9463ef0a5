/*
 * Names the Operating_System table, which stores OS type and version per Computer_Idn, so joining
 * on that column adds OS details to computer queries.
 */
using System;

namespace SLM.DAO.Tables
{
    public class Operating_SystemTable
    {
        public Operating_SystemTable() { }

        public static readonly string TableName = "Operating_System";
        public static readonly string Computer_Idn = "Computer_Idn";
        public static readonly string Operating_System_Idn = "Operating_System_Idn";
        public static readonly string OSType = "OSType";
        public static readonly string Version = "Version";
        /// By default this field is empty, not recorded anywhere now.
        public static readonly string LastStartUpTime = "LastStartUpTime";             
    }
}
