/*
 * Names the ConsoleUserScope table, which links a ConsoleUser_Idn to a Scope_Idn under its own
 * ConsoleUserScope_Idn key.
 */
namespace SLM.DAO.Tables
{
    public class ConsoleUserScopeTable {
        public ConsoleUserScopeTable() { }
        public static readonly string TableName = "ConsoleUserScope";
        public static readonly string ConsoleUserScope_Idn = "ConsoleUserScope_Idn";
        public static readonly string ConsoleUser_Idn = "ConsoleUser_Idn";
        public static readonly string Scope_Idn = "Scope_Idn";
    }
}
