/*
 * Names the ConsoleUser table, holding user name, rights, email and a per-user time filter made of
 * start and stop hours and one flag column per weekday. ConsoleUser_Idn is the name
 * ConsoleUserScope and CustomGroup use to point at a user.
 */
namespace SLM.DAO.Tables
{
    public class ConsoleUserTable {
        public ConsoleUserTable() { }
        public static readonly string TableName = "ConsoleUser";
        /// <summary>
        /// This is the primary key of the console user.
        /// </summary>
        public static readonly string ConsoleUser_Idn = "ConsoleUser_Idn";
        /// <summary>
        /// the user name
        /// </summary>
        public static readonly string UserName = "UserName";
        /// <summary>
        /// Rights and ADRights are two separate columns.
        /// </summary>
        public static readonly string Rights = "Rights";
        public static readonly string Email = "Email";
        public static readonly string ADRights = "ADRights";
        /// <summary>
        /// UseTimeFilter, StartHour and StopHour are separate columns, so a query reading the time
        /// window must read all three.
        /// </summary>
        public static readonly string UseTimeFilter = "UseTimeFilter";
        public static readonly string StartHour = "StartHour";
        public static readonly string StopHour = "StopHour";
        /// <summary>
        /// There is one column per weekday, Sunday to Saturday, rather than a single day mask.
        /// </summary>
        public static readonly string OnSunday = "OnSunday";
        public static readonly string OnMonday = "OnMonday";
        public static readonly string OnTuesday = "OnTuesday";
        public static readonly string OnWednesday = "OnWednesday";
        public static readonly string OnThursday = "OnThursday";
        public static readonly string OnFriday = "OnFriday";
        public static readonly string OnSaturday = "OnSaturday";
        public static readonly string Zoned = "Zoned";
        /// <summary>
        /// UserType, LastLogin and Groups are the last columns named here.
        /// </summary>
        public static readonly string UserType = "UserType";
        public static readonly string LastLogin = "LastLogin";
        public static readonly string Groups = "Groups";

    }
}
