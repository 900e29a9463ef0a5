/*
 * Names the CustomGroupComputer table, whose rows link a CustomGroup_Idn to a Member_Idn, with
 * CustomGroupComputer_Idn as the row key.
 */
namespace SLM.DAO.Tables
{
    /// <summary>
    /// DALSALOR: Computer and account in compliance custom group
    /// </summary>
    public class CustomGroupComputerTable
    {
        public static readonly string TableName = "CustomGroupComputer";
        public static readonly string CustomGroupComputer_Idn = "CustomGroupComputer_Idn";
        public static readonly string CustomGroup_Idn = "CustomGroup_Idn";
        public static readonly string Member_Idn = "Member_Idn";
        public CustomGroupComputerTable() { }
    }
}
