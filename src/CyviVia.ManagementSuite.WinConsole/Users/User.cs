using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.WinConsole.Users
{
    /// <summary>A console user (or team) as a tree node: its record, rights and scopes.</summary>
    public class User : TreeListNodeEx
    {
        /// <summary>Console user 1 owns the public items.</summary>
        public const int PublicUserIdn = 1;

        private readonly ConsoleUser _user;

        /// <summary>The signed-in user.</summary>
        public User()
            : this(Global.MainForm != null && Global.MainForm.User != null ? Global.MainForm.User._user : null)
        {
        }

        /// <summary>A user by id; an id no user has (-1: everyone's items) stands for itself.</summary>
        public User(int consoleUserIdn)
            : this(UserExists(consoleUserIdn) ? LDConsoleUser.GetPopulatedUser(new ConsoleUser { Idn = consoleUserIdn })
                : new ConsoleUser { Idn = consoleUserIdn })
        {
        }

        public User(ConsoleUser user)
        {
            _user = user ?? new ConsoleUser();
            Text = _user.Username;
        }

        public override int ID
        {
            get { return _user.Idn; }
        }

        public static bool UserExists(int consoleUserIdn)
        {
            return LDConsoleUser.Get(new ConsoleUser { Idn = consoleUserIdn }) != null;
        }

        /// <summary>The owner of public items.</summary>
        public static User GetPublicUser()
        {
            ConsoleUser user = LDConsoleUser.Get(new ConsoleUser { Idn = PublicUserIdn });
            return new User(user ?? new ConsoleUser { Idn = PublicUserIdn });
        }

        /// <summary>True when the user's rights hold the suite administrator right.</summary>
        public override bool IsAdmin
        {
            get
            {
                return _user.RightsList != null
                    && LDConsoleUser.CheckRights(_user.RightsList, new DALSALORPermission(DALSALORRights.Administrator));
            }
        }

        public override UserScopes Scopes
        {
            get { return new UserScopes(_user.ScopesList); }
        }
    }

    /// <summary>The device scopes a console user sees; scope 1 is the default scope of all devices.</summary>
    public class UserScopes
    {
        private readonly List<Scope> _scopes;

        public UserScopes(List<Scope> scopes)
        {
            _scopes = scopes ?? new List<Scope>();
        }

        public bool HasAll
        {
            get { return _scopes.Exists(s => s.Idn == 1); }
        }

        /// <summary>Restricts a device query to the devices of the user's scopes.</summary>
        public string Filter(string bnf)
        {
            List<string> parts = new List<string>();
            foreach (Scope scope in _scopes)
            {
                if (!string.IsNullOrEmpty(scope.Bnf))
                    parts.Add("(" + scope.Bnf + ")");
            }
            if (parts.Count == 0)
                return bnf;
            return "(" + bnf + ") AND (" + string.Join(" OR ", parts.ToArray()) + ")";
        }
    }
}
