/*
 * Names the CustomGroup table, whose ParentCustomGroup_Idn points back to CustomGroup_Idn so that
 * groups form a tree of folders (Type 0) and leaf groups (Type 1). The CustomGroup_Idn name is
 * shared with CustomGroupComputer, SLM_LicenseGroupingREF and SLM_ProductGroupingREF, which hang
 * members, licences and products off a group.
 */
using System;

namespace SLM.DAO.Tables
{
    /// <summary>
    /// Software License Management compliance custom groups
    /// </summary>
    public class CustomGroupTable
    {
        public CustomGroupTable() { }
        /// <summary>
        /// Used as the {n} table placeholder in group queries.
        /// </summary>
        public static readonly string TableName = "CustomGroup";
        /// <summary>
        /// CustomGroup_Idn is primary key
        /// </summary>
        public static readonly string CustomGroup_Idn = "CustomGroup_Idn";
        
        /// <summary>
        /// ParentCustomGroup_idn is foreign key of CustomGroup_idn, to show the hierarchy
        /// </summary>
        public static readonly string ParentCustomGroup_Idn = "ParentCustomGroup_Idn";
        
        //CustomGroup Name field has limit 256
        public static readonly string Name = "Name";
        
        //This is for Shared Scope as a special Group
        public static readonly string AliasGroupName = "AliasGroupName";
        
        /// <summary>
        /// 0 represents folder, 1 represents leaf group
        /// </summary>
        public static readonly string Type = "Type";

        /// <summary>
        /// who creates it
        /// </summary>
        public static readonly string ConsoleUser_Idn = "ConsoleUser_Idn";

        /// <summary>
        /// 0 is read/write
        /// 1 is read-only
        /// </summary>
        public static readonly string ReadOnly = "ReadOnly";
        
    }
}
