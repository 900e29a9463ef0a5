/*
 * Carries one console user record, loaded column by column from a consoleusers row: account name,
 * email, rights values, a weekly time window, directory identifiers and user type. It also holds
 * in-memory state that loading never fills: related rights, roles, teams, groups, members and
 * scopes, the directory Principal, the DBCon value, and the rollup and time-restriction flags.
 * Equals compares Idn and every row-backed field but none of that extra state. ToString and
 * StringCompare rest on Username alone. ServerName and ShortName split Username at a single
 * backslash; both, along with Principal, are skipped by XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
    [Serializable]
    public class ConsoleUser : Container
    {
        private string _username = "";
        /// <summary>
        /// Rights and Adrights are plain integers taken from the RIGHTS and ADRIGHTS columns; this
        /// class stores them without interpreting them.
        /// </summary>
        private int _rights = 0;
        private string _email = "";
        private int _adrights = 0;
        /// <summary>
        /// The time filter and the seven day flags are ints rather than bools, matching their
        /// integer columns; Equals compares them as numbers, so 1 and 2 differ.
        /// </summary>
        private int _usetimefilter = 0;
        /// <summary>
        /// Start and stop hours are full nullable DateTime values. Equals uses lifted ==, so two
        /// nulls match while a null and a value do not, and the date part counts as well as the
        /// time.
        /// </summary>
        private DateTime? _starthour = null;
        private DateTime? _stophour = null;
        private int _onsunday = 0;
        private int _onmonday = 0;
        private int _ontuesday = 0;
        private int _onwednesday = 0;
        private int _onthursday = 0;
        private int _onfriday = 0;
        private int _onsaturday = 0;
        private int _zoned = 0;
        private int? _usertype = null;
        private DateTime? _lastlogin = null;
        private string _groups = "";
        private string _objectsid = "";
        /// <summary>
        /// Starts at 0 rather than null, but PopulateFromRow replaces it with the int? that
        /// GetIntOrNullFromRow returns.
        /// </summary>
        private int? _apmLdapServerIdn = 0;
        private string _displayname = "";
        private System.DirectoryServices.AccountManagement.Principal _principal = null;
        /// <summary>
        /// _dbCon and _coreIsRollup start as empty and false and change only through DBCon and
        /// IsRollup.
        /// </summary>
        private string _dbCon = "";
        private bool _coreIsRollup = false;
        /// <summary>
        /// Nullable, so an unset value (null) is distinct from an explicit false.
        /// </summary>
        private bool? _enforceTimeRestrictions = null;


        /// <summary>
        /// All relation lists start null and stay null until a caller assigns them, so code that
        /// reads them must handle null.
        /// </summary>
        private List<PermissionDefinition> _rightsList = null;
        private List<Role> _rolesList = null;

        private List<ConsoleUser> _teams = null;
        private List<ConsoleUser> _groupsList = null;
        private List<ConsoleUser> _membersList = null;
        private List<Scope> _scopesList = null;



        #region Accessors & Mutators
        public string Username
        {
            get { return _username; }
            set 
            {
                _username = value;
            }
        }
        public string Displayname
        {
            get { return _displayname; }
            set
            {
                _displayname = value;
            }
        }

        public int Rights
        {
            get { return _rights; }
            set { _rights = value; }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        public int Adrights
        {
            get { return _adrights; }
            set { _adrights = value; }
        }

        public int Usetimefilter
        {
            get { return _usetimefilter; }
            set { _usetimefilter = value; }
        }

        public DateTime? Starthour
        {
            get { return _starthour; }
            set { _starthour = value; }
        }

        public DateTime? Stophour
        {
            get { return _stophour; }
            set { _stophour = value; }
        }

        public int Onsunday
        {
            get { return _onsunday; }
            set { _onsunday = value; }
        }

        public int Onmonday
        {
            get { return _onmonday; }
            set { _onmonday = value; }
        }

        public int Ontuesday
        {
            get { return _ontuesday; }
            set { _ontuesday = value; }
        }

        public int Onwednesday
        {
            get { return _onwednesday; }
            set { _onwednesday = value; }
        }

        public int Onthursday
        {
            get { return _onthursday; }
            set { _onthursday = value; }
        }

        public int Onfriday
        {
            get { return _onfriday; }
            set { _onfriday = value; }
        }

        public int Onsaturday
        {
            get { return _onsaturday; }
            set { _onsaturday = value; }
        }

        public int Zoned
        {
            get { return _zoned; }
            set { _zoned = value; }
        }

        public int? Usertype
        {
            get { return _usertype; }
            set { _usertype = value; }
        }

        public DateTime? Lastlogin
        {
            get { return _lastlogin; }
            set { _lastlogin = value; }
        }

        /// <summary>
        /// A single string column, separate from the GroupsList of ConsoleUser objects; this class
        /// does not keep the two in step.
        /// </summary>
        public string Groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        public string Objectsid
        {
            get { return _objectsid; }
            set { _objectsid = value; }
        }

        public int? ApmLdapServerIdn
        {
            get { return _apmLdapServerIdn; }
            set { _apmLdapServerIdn = value; }
        }

        public bool? EnforceTimeRestrictions
        {
            get { return _enforceTimeRestrictions; }
            set { _enforceTimeRestrictions = value; }
        }

        public List<PermissionDefinition> RightsList
        {
            get { return _rightsList; }
            set { _rightsList = value; }
        }

        public List<Role> RolesList
        {
            get { return _rolesList; }
            set { _rolesList = value; }
        }

        /// <summary>
        /// A list of teams that this user is a part of
        /// </summary>
        public List<ConsoleUser> Teams
        {
            get { return _teams; }
            set { _teams = value; }
        }

        /// <summary>
        /// When type==2, this contains an this console user (user) + any users in this group 
        /// when type==1, a list of the groups this user (console user) is in 
        /// </summary>
        public List<ConsoleUser> GroupsList
        {
            get { return _groupsList; }
            set { _groupsList = value; }
        }

        /// <summary>
        /// When type==3, a list of users that are a member of this team
        /// </summary>
        public List<ConsoleUser> MembersList
        {
            get { return _membersList; }
            set { _membersList = value; }
        }

        /// <summary>
        /// Istances of scopes this user is associated with (can be used in lieu of scopeIdns)
        /// </summary>
        public List<Scope> ScopesList
        {
            get { return _scopesList; }
            set { _scopesList = value; }
        }

        /// <summary>
        /// Name of Database mirror server (only used for MSSQL 2005 DBMirror) servername,1234 or servername\instance:port
        /// </summary>
        public string DBCon
        {
            get { return _dbCon; }
            set { _dbCon = value; }
        }

        public bool IsRollup
        {
            get { return _coreIsRollup; }
            set { _coreIsRollup = value; }
        }

        /// <summary>
        /// Get the server name portion of the user name.  ie returns "Acme" for Acme\IT.  No backslash is returned.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string ServerName
        {
            get
            {
                // A null or empty Username yields an empty string, so callers never get null here.
                if (String.IsNullOrEmpty(this.Username))
                {
                    return String.Empty;
                }
                String[] args = this.Username.Split('\\');
                // Exactly one backslash gives two parts, so "Acme\IT" returns "Acme". With no
                // backslash, or with more than one ("A\B\C" splits into three), the whole Username
                // comes back unchanged.
                if (args.Length == 2)
                {
                    return args[0];
                }
                else
                {
                    return this.Username;
                }
            }
        }

        /// <summary>
        /// Get the short name (without server) ie returns "IT" for Acme\IT.   returns "" if string is null or empty.
        /// </summary>
        [XmlIgnoreAttribute()]
        public string ShortName
        {
            get
            {
                if (String.IsNullOrEmpty(this.Username))
                {
                    return String.Empty;
                }
                String[] args = this.Username.Split('\\');
                // Mirrors ServerName: "Acme\IT" returns "IT", while "IT" alone or "A\B\C" returns
                // the full Username. For a name without a backslash, ServerName and ShortName are
                // therefore equal.
                if (args.Length == 2)
                {
                    return args[1];
                }
                else
                {
                    return this.Username;
                }
            }
        }

        /// <summary>
        /// Principal that this user was retrieved as
        /// </summary>
        [XmlIgnoreAttribute()]
        public System.DirectoryServices.AccountManagement.Principal Principal
        {
            get { return _principal; }
            set { _principal = value; }
        }
        #endregion

        #region Overrides
        public override int GetHashCode()
        {
            return Idn.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            ConsoleUser c = obj as ConsoleUser;
            if (c == null)
                return false;

            // Lists, Principal, DBCon, IsRollup and EnforceTimeRestrictions are left out, so two
            // users loaded from the same row compare equal whatever has been attached since.
            // Strings use ordinal, case-sensitive ==.
            if (this.Idn == c.Idn
                && _username == c._username
                && _rights == c._rights
                && _email == c._email
                && _adrights == c._adrights
                && _usetimefilter == c._usetimefilter
                && _starthour == c._starthour
                && _stophour == c._stophour
                && _onsunday == c._onsunday
                && _onmonday == c._onmonday
                && _ontuesday == c._ontuesday
                && _onwednesday == c._onwednesday
                && _onthursday == c._onthursday
                && _onfriday == c._onfriday
                && _onsaturday == c._onsaturday
                && _zoned == c._zoned
                && _usertype == c._usertype
                && _lastlogin == c._lastlogin
                && _groups == c._groups
                && _objectsid == c._objectsid
                && _apmLdapServerIdn == c._apmLdapServerIdn
                && _displayname == c._displayname )
            {
                return true;
            }
            return false;
        }
        #endregion

        #region DataObject Methods

        /// <summary>
        /// Given a datarow, returns an instance of ConsoleUser
        /// </summary>
        /// <typeparam name="T">ConsoleUser</typeparam>
        /// <param name="row">the datarow populated from a select * from consoleusers</param>
        /// <returns></returns>
        public override T PopulateFromRow<T>(DataRow row)
        {
            // A null row returns default(T) before any column is read.
            if (row == null)
            {
                return default(T);
            }
            // Creates a new T rather than filling this instance, so T needs a public parameterless
            // constructor and the caller's object is unchanged.
            T retItem = Activator.CreateInstance<T>();

            // Every row-backed field that Equals compares is set here, one column each. The
            // nullable ones (hours, Usertype, Lastlogin, ApmLdapServerIdn) go through the helpers
            // that return nullable values.
            retItem.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "CONSOLEUSER_IDN"));
            retItem.SetPropertyValue<string>("Username", Utils.GetStringFromRow(row, "USERNAME"));
            retItem.SetPropertyValue<int>("Rights", Utils.GetIntFromRow(row, "RIGHTS"));
            retItem.SetPropertyValue<string>("Email", Utils.GetStringFromRow(row, "EMAIL"));
            retItem.SetPropertyValue<int>("Adrights", Utils.GetIntFromRow(row, "ADRIGHTS"));
            retItem.SetPropertyValue<int>("Usetimefilter", Utils.GetIntFromRow(row, "USETIMEFILTER"));
            retItem.SetPropertyValue<DateTime?>("Starthour", Utils.GetDateTimeFromRow(row, "STARTHOUR"));
            retItem.SetPropertyValue<DateTime?>("Stophour", Utils.GetDateTimeFromRow(row, "STOPHOUR"));
            retItem.SetPropertyValue<int>("Onsunday", Utils.GetIntFromRow(row, "ONSUNDAY"));
            retItem.SetPropertyValue<int>("Onmonday", Utils.GetIntFromRow(row, "ONMONDAY"));
            retItem.SetPropertyValue<int>("Ontuesday", Utils.GetIntFromRow(row, "ONTUESDAY"));
            retItem.SetPropertyValue<int>("Onwednesday", Utils.GetIntFromRow(row, "ONWEDNESDAY"));
            retItem.SetPropertyValue<int>("Onthursday", Utils.GetIntFromRow(row, "ONTHURSDAY"));
            retItem.SetPropertyValue<int>("Onfriday", Utils.GetIntFromRow(row, "ONFRIDAY"));
            retItem.SetPropertyValue<int>("Onsaturday", Utils.GetIntFromRow(row, "ONSATURDAY"));
            retItem.SetPropertyValue<int>("Zoned", Utils.GetIntFromRow(row, "ZONED"));
            retItem.SetPropertyValue<int?>("Usertype", Utils.GetIntOrNullFromRow(row, "USERTYPE"));
            retItem.SetPropertyValue<DateTime?>("Lastlogin", Utils.GetDateTimeFromRow(row, "LASTLOGIN"));
            retItem.SetPropertyValue<string>("Groups", Utils.GetStringFromRow(row, "GROUPS"));
            retItem.SetPropertyValue<string>("Objectsid", Utils.GetStringFromRow(row, "OBJECTSID"));
            retItem.SetPropertyValue<int?>("ApmLdapServerIdn", Utils.GetIntOrNullFromRow(row, "APM_LDAP_SERVER_IDN"));
            retItem.SetPropertyValue<String>("Displayname", Utils.GetStringFromRow(row, "DISPLAYNAME"));
            
            return retItem;
        }

        public override string ToString()
        {
            // Returns Username, which starts as an empty string but is whatever the last
            // assignment or row load put there.
            return this.Username;
        }

        public bool StringCompare(ConsoleUser value)
        {
            // Compares usernames with culture-aware, case-sensitive CompareTo, so "Acme\IT" and
            // "acme\it" differ. value must not be null, and a null Username on this side throws.
            string source = this.ToString();
            string compare = value.ToString();
            if (source.CompareTo(compare) == 0)
                return true;
            return false;
        }
        #endregion
    }
}
