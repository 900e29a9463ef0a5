/*
 * Names the ScopeComputer table, which links a Scope_Idn to a Computer_Idn.
 */
namespace SLM.DAO.Tables
{
    public class ScopeComputerTable {
        public ScopeComputerTable(){ }
        public static readonly string TableName = "ScopeComputer";
        public static readonly string Scope_Idn = "Scope_Idn";
        public static readonly string Computer_Idn = "Computer_Idn";        
    }
}
