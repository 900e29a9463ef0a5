/*
 * Base for directory searches that collect found devices into a hashtable keyed by DNS name.
 * Callers set the server, credentials and URI scheme, then call Search, which each subclass
 * implements; it fills the list through Add and reports failures through Error. BuildServerPath
 * joins a scheme and a server name into a directory path.
 */
using System;
using System.Xml.XPath;
using System.Collections;
using System.DirectoryServices;


namespace _DiscDll
{
    /// <summary>
    /// virtual base class for Search operations
    /// </summary>
    public abstract class Searcher
    {
        #region Private Fields
        /// <summary>
        /// Keyed by SearchInfo.DnsName, holding one entry per name; GetDeviceList returns this
        /// table itself, so callers see and change the live list.
        /// </summary>
        protected Hashtable _deviceList = new Hashtable();
        private string _errorString = "";

        private string _scheme;
        private string _server = "";
        private string _user = "";
        private string _password = "";
        #endregion

        #region Class Constructors
        public Searcher()
        {

        }
        #endregion

        #region Public Properties
        public string Error
        {
            get
            {
                return this._errorString;
            }
            set
            {
                this._errorString = value;
            }
        }
     
        public string Server
        {
            get { return _server; }
            set { _server = value; }
        }

        public string UriScheme
        {

            get
            {
                return _scheme;
            }
            set
            {
                _scheme = value;
            }

        }

        /// <summary>
        /// UriScheme has no default value, so reading this before it is set throws inside
        /// BuildServerPath.
        /// </summary>
        public string ServerPath
        {
            get
            {
                //Example: WinNT://domain
                return BuildServerPath(UriScheme, Server);
            }
        }
        public static string BuildServerPath(string uriScheme, string serverName)
        {
            string scheme;
            string server;
            if (uriScheme.Contains("://"))
            {
                scheme = uriScheme.Substring(0, uriScheme.IndexOf("://"));
            }
            else
            {
                scheme = uriScheme;
            }

            if (serverName.Contains("://"))
            {
                server = serverName.Substring(serverName.IndexOf("://")+"://".Length);
            }
            else
            {
                server = serverName;
            }
            
             
            string result=scheme + "://" + server;

            return result;
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Number of distinct names collected; Add has already dropped any duplicates.
        /// </summary>
        public int Count
        {
            get
            {
                return _deviceList.Count;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// @params server: LDAP server address
        /// @params user: user name user@domain, 域\用户名
        /// @params password: password
        /// </summary>
        /// <param name="server">String: LDAP server address</param>
        /// <param name="user">String: user name user@domain, 域\用户名</param>
        /// <param name="password">String: password</param>
        public bool Search(string server, string user, string password)
        {
            // Writes the backing fields directly, so the new values replace the Server, User and
            // Password properties before the subclass search runs.
            this._server = server;
            this._user = user;
            this._password = password;
            return this.Search();
        }

        /// <summary>
        /// public Searcher.Add
        /// 
        /// Add an entry to the list 
        /// </summary>
        /// <param name="info">SearchInfo dns information</param>
        public void Add(SearchInfo info)
        {
            try
            {
                // Hashtable.Add throws on a duplicate or null key; the catch writes the message to
                // the console and keeps the first entry.
                this._deviceList.Add(info.DnsName, info);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// public Searcher.Delete
        /// 
        /// Delete an entry from the list
        /// </summary>
        /// <param name="name">string which is key to the list</param>
        public void Delete( string name )
        {
            try
            {
                // Removing a key that is not present does nothing; a null key throws and the
                // exception is swallowed.
                this._deviceList.Remove(name);
            }
            catch
            {
            }
        }

        public Hashtable GetDeviceList()
        {
            return this._deviceList;
        }

        #endregion

        #region Virtual Functions
        public abstract bool Search();

        #endregion
    }
}
