/*
 * Names the Scope table, where ParentScope_Idn points to another Scope_Idn so that scopes can
 * nest. BNF and LastResolution are further columns beside Name, Description and ScopeType.
 */
using System;

namespace SLM.DAO.Tables
{
    public class ScopeTable
    {
        public ScopeTable() { }
        public static readonly string TableName = "Scope";
        public static readonly string Scope_Idn = "Scope_Idn";
        public static readonly string ParentScope_Idn = "ParentScope_Idn";
        public static readonly string Directory_Idn = "Directory_Idn";
        public static readonly string Name = "Name";
        public static readonly string Description = "Description";
        /// <summary>
        /// Type of scope can be filter, device, user etc.
        /// </summary>
        public static readonly string ScopeType = "ScopeType";
        public static readonly string BNF = "BNF";
        public static readonly string LastResolution = "LastResolution";
    }
}
