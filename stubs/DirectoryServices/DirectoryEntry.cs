// System.DirectoryServices.DirectoryEntry as the suite calls it, for LDAP:// paths, over the
// stand-in's LdapConnection. Values keep their type (binary attributes stay byte arrays), a
// group's "Members" method lists its member entries, and tokenGroups and memberOf are worked out
// from group membership when the server does not compute them.
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace System.DirectoryServices
{
    public class DirectoryEntry : IDisposable
    {
        private static readonly string[] BinaryAttributes = { "objectSid", "objectGUID", "tokenGroups", "jpegPhoto", "userCertificate", "thumbnailPhoto" };
        private PropertyCollection _properties;
        private string _host;
        private int _port;
        private string _dn;

        public DirectoryEntry() : this("LDAP://localhost") { }
        public DirectoryEntry(string path) : this(path, null, null) { }

        public DirectoryEntry(string path, string username, string password)
        {
            Path = path;
            Username = username;
            Password = password;
        }

        /// <summary>The bind is a simple bind with the given account whatever the authentication type.</summary>
        public DirectoryEntry(string path, string username, string password, AuthenticationTypes authenticationType) : this(path, username, password) { }

        /// <summary>Wraps an entry handed out by Invoke("Members").</summary>
        public DirectoryEntry(object adsObject)
        {
            DirectoryEntry other = adsObject as DirectoryEntry;
            if (other == null) throw new ArgumentException("Not a directory object.", "adsObject");
            Path = other.Path;
            Username = other.Username;
            Password = other.Password;
        }

        /// <summary>LDAP://host[:port][/dn]; a path without a host names the local server.</summary>
        public string Path { get; set; }
        public string Username { get; set; }
        public string Password { set; internal get; }

        public string Name
        {
            get
            {
                Parse();
                return _dn.Split(',')[0];
            }
        }

        public string SchemaClassName
        {
            get
            {
                PropertyValueCollection classes = Properties["objectClass"];
                return classes.Count > 0 ? Convert.ToString(classes[classes.Count - 1]) : "";
            }
        }

        /// <summary>The objectGUID (or the server's entryUUID) as 32 hex digits.</summary>
        public string NativeGuid
        {
            get
            {
                SearchResultEntry e = Fetch("objectGUID", "entryUUID");
                DirectoryAttribute guid = e.Attributes["objectGUID"];
                if (guid != null && guid.Count > 0) return Hex((byte[])guid.GetValues(typeof(byte[]))[0]);
                DirectoryAttribute uuid = e.Attributes["entryUUID"];
                return uuid != null && uuid.Count > 0 ? ((string)uuid.GetValues(typeof(string))[0]).Replace("-", "") : null;
            }
        }

        /// <summary>The bound object, as ADSI binds to it: the entry must exist and the account be accepted.</summary>
        public object NativeObject
        {
            get
            {
                Fetch("1.1");
                return this;
            }
        }

        /// <summary>The container one level up; the entry itself must exist on the server.</summary>
        public DirectoryEntry Parent
        {
            get
            {
                Fetch("1.1");
                int comma = _dn.IndexOf(',');
                return new DirectoryEntry(PathOf(comma < 0 ? "" : _dn.Substring(comma + 1)), Username, Password);
            }
        }

        public PropertyCollection Properties
        {
            get
            {
                if (_properties == null) RefreshCache();
                return _properties;
            }
        }

        public void RefreshCache()
        {
            _properties = new PropertyCollection();
            Load(Fetch("*"));
            if (_dn.Length > 0 && _properties["memberOf"].Count == 0)
            {
                using (LdapConnection conn = Connect())
                {
                    SearchRequest req = new SearchRequest(NamingContext(conn), "(member=" + EscapeFilter(_dn) + ")", SearchScope.Subtree, "1.1");
                    foreach (SearchResultEntry g in ((SearchResponse)conn.SendRequest(req)).Entries) _properties["memberOf"].Add(g.DistinguishedName);
                }
            }
        }

        public void RefreshCache(string[] propertyNames)
        {
            if (_properties == null) _properties = new PropertyCollection();
            Load(Fetch(propertyNames));
            foreach (string name in propertyNames)
            {
                if (string.Equals(name, "tokenGroups", StringComparison.OrdinalIgnoreCase) && _properties["tokenGroups"].Count == 0)
                {
                    foreach (byte[] sid in TokenGroups()) _properties["tokenGroups"].Add(sid);
                }
            }
        }

        /// <summary>ADSI methods: "Members" lists a group's members as entries.</summary>
        public object Invoke(string methodName, params object[] args)
        {
            if (string.Equals(methodName, "Members", StringComparison.OrdinalIgnoreCase))
            {
                List<DirectoryEntry> members = new List<DirectoryEntry>();
                foreach (object dn in Properties["member"])
                    members.Add(new DirectoryEntry(PathOf(Convert.ToString(dn)), Username, Password));
                return members;
            }
            throw new COMException("Unknown name: " + methodName, unchecked((int)0x80020006));
        }

        public void Close() { }
        public void Dispose() { }

        /// <summary>The entries one level under this one.</summary>
        public DirectoryEntries Children
        {
            get { return new DirectoryEntries(this); }
        }

        /// <summary>Properties are read from the server when first asked for, whatever this says.</summary>
        public bool UsePropertyCache { get; set; }

        /// <summary>DirectorySearcher's query: the entries under this one that match the filter.</summary>
        internal SearchResultEntryCollection Search(string filter, SearchScope scope, int sizeLimit, params string[] attributes)
        {
            using (LdapConnection conn = Connect())
            {
                SearchRequest req = new SearchRequest(_dn, filter, scope, attributes.Length == 0 ? new[] { "1.1" } : attributes);
                req.SizeLimit = sizeLimit;
                try
                {
                    return ((SearchResponse)conn.SendRequest(req)).Entries;
                }
                catch (DirectoryOperationException e)
                {
                    if (e.Response is SearchResponse && ((SearchResponse)e.Response).Entries.Count > 0) return ((SearchResponse)e.Response).Entries;
                    throw;
                }
            }
        }

        internal string PathOfEntry(string dn)
        {
            return PathOf(dn);
        }

        /// <summary>SIDs of every group this entry belongs to, directly or through other groups.</summary>
        private List<byte[]> TokenGroups()
        {
            List<byte[]> sids = new List<byte[]>();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Queue<string> todo = new Queue<string>();
            todo.Enqueue(_dn);
            using (LdapConnection conn = Connect())
            {
                string root = NamingContext(conn);
                while (todo.Count > 0)
                {
                    string dn = todo.Dequeue();
                    SearchRequest req = new SearchRequest(root, "(member=" + EscapeFilter(dn) + ")", SearchScope.Subtree, "objectSid");
                    foreach (SearchResultEntry g in ((SearchResponse)conn.SendRequest(req)).Entries)
                    {
                        if (!seen.Add(g.DistinguishedName)) continue;
                        DirectoryAttribute sid = g.Attributes["objectSid"];
                        if (sid != null && sid.Count > 0) sids.Add((byte[])sid.GetValues(typeof(byte[]))[0]);
                        todo.Enqueue(g.DistinguishedName);
                    }
                }
            }
            return sids;
        }

        private string NamingContext(LdapConnection conn)
        {
            SearchRequest req = new SearchRequest("", "(objectClass=*)", SearchScope.Base, "namingContexts");
            SearchResponse rootDse = (SearchResponse)conn.SendRequest(req);
            if (rootDse.Entries.Count > 0 && rootDse.Entries[0].Attributes["namingContexts"] != null)
            {
                foreach (string nc in rootDse.Entries[0].Attributes["namingContexts"].GetValues(typeof(string)))
                {
                    if (_dn.EndsWith(nc, StringComparison.OrdinalIgnoreCase)) return nc;
                }
            }
            return _dn;
        }

        private void Load(SearchResultEntry entry)
        {
            foreach (DirectoryAttribute a in entry.Attributes.Values)
            {
                PropertyValueCollection values = _properties[a.Name];
                values.Clear();
                foreach (object v in ValuesOf(a)) values.Add(v);
            }
        }

        /// <summary>An attribute's values: byte arrays for binary attributes, else as read.</summary>
        internal static object[] ValuesOf(DirectoryAttribute a)
        {
            bool binary = Array.Exists(BinaryAttributes, b => string.Equals(b, a.Name, StringComparison.OrdinalIgnoreCase));
            if (binary) return a.GetValues(typeof(byte[]));
            object[] values = new object[a.Count];
            for (int i = 0; i < a.Count; i++) values[i] = a[i];
            return values;
        }

        private SearchResultEntry Fetch(params string[] attributes)
        {
            using (LdapConnection conn = Connect())
            {
                try
                {
                    return ((SearchResponse)conn.SendRequest(new SearchRequest(_dn, "(objectClass=*)", SearchScope.Base, attributes))).Entries[0];
                }
                catch (DirectoryOperationException e)
                {
                    throw new DirectoryServicesCOMException("There is no such object on the server. " + e.Message, unchecked((int)0x80072030));
                }
            }
        }

        private LdapConnection Connect()
        {
            Parse();
            NetworkCredential cred = string.IsNullOrEmpty(Username) ? null : new NetworkCredential(AccountDn(Username), Password);
            LdapConnection conn = new LdapConnection(new LdapDirectoryIdentifier(_host, _port), cred, cred == null ? AuthType.Anonymous : AuthType.Basic);
            try
            {
                conn.Bind();
            }
            catch (LdapException e)
            {
                conn.Dispose();
                if (e.ErrorCode == 49) throw new COMException("The user name or password is incorrect.", unchecked((int)0x8007052E));
                throw new COMException("The server is not operational.", unchecked((int)0x8007203A));
            }
            // A path without a DN (LDAP://suite.test) binds, as ADSI does, to the server's default naming context.
            if (_dn.Length == 0)
            {
                SearchResponse root = (SearchResponse)conn.SendRequest(new SearchRequest("", "(objectClass=*)", SearchScope.Base, "defaultNamingContext", "namingContexts"));
                DirectoryAttribute nc = root.Entries.Count == 0 ? null : root.Entries[0].Attributes["defaultNamingContext"] ?? root.Entries[0].Attributes["namingContexts"];
                if (nc != null) _dn = (string)nc.GetValues(typeof(string))[0];
            }
            return conn;
        }

        /// <summary>
        /// The DN to bind with for a logon name that is none (user@domain, DOMAIN\user or a bare
        /// name, which a Windows domain controller takes): the account of that user principal or
        /// account name, found anonymously; the name itself when none is found.
        /// </summary>
        private string AccountDn(string name)
        {
            if (name.IndexOf('=') >= 0) return name;
            string account = name.Substring(name.IndexOf('\\') + 1);
            using (LdapConnection conn = new LdapConnection(new LdapDirectoryIdentifier(_host, _port), null, AuthType.Anonymous))
            {
                SearchRequest req = new SearchRequest(NamingContext(conn), "(|(userPrincipalName=" + EscapeFilter(account) + ")(sAMAccountName=" + EscapeFilter(account) + "))", SearchScope.Subtree, "1.1");
                SearchResultEntryCollection found = ((SearchResponse)conn.SendRequest(req)).Entries;
                return found.Count == 1 ? found[0].DistinguishedName : name;
            }
        }

        private void Parse()
        {
            string p = Path ?? "";
            if (!p.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase))
                throw new COMException("Unknown error (0x80005000): only LDAP:// paths are supported.", unchecked((int)0x80005000));
            string rest = p.Substring(7);
            int slash = rest.IndexOf('/');
            string server = slash >= 0 ? rest.Substring(0, slash) : rest;
            _dn = slash >= 0 ? rest.Substring(slash + 1) : "";
            if (slash < 0 && server.Contains("="))
            {
                _dn = server;
                server = "localhost";
            }
            LdapDirectoryIdentifier id = new LdapDirectoryIdentifier(server);
            _host = id.Servers[0];
            _port = id.PortNumber;
        }

        private string PathOf(string dn)
        {
            Parse();
            return "LDAP://" + _host + (_port == 389 ? "" : ":" + _port) + "/" + dn;
        }

        internal static string EscapeFilter(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '(' || c == ')' || c == '\\' || c == '\0') sb.AppendFormat("\\{0:x2}", (int)c);
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static string Hex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in bytes) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }

    public enum AuthenticationTypes { None = 0, Secure = 1, ReadonlyServer = 4 }

    /// <summary>An entry's children: enumerating them asks the server for the entries one level under it.</summary>
    public class DirectoryEntries : IEnumerable
    {
        private readonly DirectoryEntry _parent;

        internal DirectoryEntries(DirectoryEntry parent) { _parent = parent; }

        public IEnumerator GetEnumerator()
        {
            List<DirectoryEntry> children = new List<DirectoryEntry>();
            foreach (SearchResultEntry e in _parent.Search("(objectClass=*)", SearchScope.OneLevel, 0))
                children.Add(new DirectoryEntry(_parent.PathOfEntry(e.DistinguishedName), _parent.Username, _parent.Password));
            return children.GetEnumerator();
        }
    }

    public class DirectoryServicesCOMException : COMException
    {
        public DirectoryServicesCOMException(string message, int errorCode) : base(message, errorCode) { }
    }

    public class PropertyCollection : IEnumerable
    {
        private readonly Dictionary<string, PropertyValueCollection> _values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>An absent property gives an empty collection.</summary>
        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection v;
                if (!_values.TryGetValue(propertyName, out v)) _values[propertyName] = v = new PropertyValueCollection(propertyName);
                return v;
            }
        }

        public bool Contains(string propertyName)
        {
            PropertyValueCollection v;
            return _values.TryGetValue(propertyName, out v) && v.Count > 0;
        }

        public ICollection PropertyNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (PropertyValueCollection v in _values.Values) if (v.Count > 0) names.Add(v.PropertyName);
                return names;
            }
        }

        public int Count { get { return PropertyNames.Count; } }
        public IEnumerator GetEnumerator() { return _values.Values.GetEnumerator(); }
    }

    public class PropertyValueCollection : CollectionBase
    {
        internal PropertyValueCollection(string name) { PropertyName = name; }

        public string PropertyName { get; private set; }

        public object this[int index] { get { return InnerList[index]; } set { InnerList[index] = value; } }

        public int Add(object value) { return InnerList.Add(value); }

        /// <summary>Null without values, the value itself for one, an array for several.</summary>
        public object Value
        {
            get { return Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.ToArray(); }
            set
            {
                InnerList.Clear();
                if (value != null) InnerList.Add(value);
            }
        }
    }
}
