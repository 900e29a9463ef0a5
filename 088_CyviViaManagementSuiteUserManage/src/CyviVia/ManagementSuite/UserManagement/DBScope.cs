/*
 * Maps one row of the Scope table: the EColumn fields are the stored columns, ID reads and writes
 * the private Scope_Idn, and IDColumnName names that key column.
 */
using System;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.UserManagement
{
    public class DBScope : DBSaveable
    {
        #region IDColumn
        [EColumn]
        [XmlIgnore]
        public int ParentScope_Idn;
        int Scope_Idn;

        #endregion

        [EColumn]
        public int Directory_Idn;

        [EColumn]
        public string Name;

        [EColumn]
        public string Description;

        [EColumn]
        public int ScopeType;

        [EColumn]
        public string BNF;

        [EColumn]
        public DateTime LastResolution;


        /// <summary>
        /// XmlSerializer skips the private Scope_Idn field and this property is ignored too, so the
        /// id is not written to XML.
        /// </summary>
        [XmlIgnore()]
        public int ID { get { return Scope_Idn; } set { Scope_Idn = value; } }
        public string IDColumnName { get { return "Scope_Idn"; } }
        public void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad) { }
        public string TableName { get { return "Scope"; } }
    }
}
