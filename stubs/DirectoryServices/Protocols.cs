// System.DirectoryServices.Protocols as the suite calls it: LdapConnection with synchronous and
// asynchronous search requests, controls (paged results), and the response classes.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading;

namespace System.DirectoryServices.Protocols
{
    public enum SearchScope { Base = 0, OneLevel = 1, Subtree = 2 }

    public enum DereferenceAlias { Never = 0, InSearching = 1, FindingBaseObject = 2, Always = 3 }

    public enum AuthType { Anonymous = 0, Basic = 1, Negotiate = 2, Ntlm = 3, Digest = 4, Sicily = 5, Dpa = 6, Msn = 7, External = 8, Kerberos = 9 }

    [Flags]
    public enum ReferralChasingOptions { None = 0, Subordinate = 0x20, External = 0x40, All = 0x60 }

    public enum PartialResultProcessing { NoPartialResultSupport, ReturnPartialResults, ReturnPartialResultsAndNotifyCallback }

    public enum ResultCode
    {
        Success = 0, OperationsError = 1, ProtocolError = 2, TimeLimitExceeded = 3, SizeLimitExceeded = 4,
        CompareFalse = 5, CompareTrue = 6, AuthMethodNotSupported = 7, StrongAuthRequired = 8, Referral = 10,
        AdminLimitExceeded = 11, UnavailableCriticalExtension = 12, NoSuchAttribute = 16, UndefinedAttributeType = 17,
        InappropriateMatching = 18, NoSuchObject = 32, InvalidDNSyntax = 34, InappropriateAuthentication = 48,
        InsufficientAccessRights = 50, Busy = 51, Unavailable = 52, UnwillingToPerform = 53, Other = 80
    }

    public class DirectoryException : Exception
    {
        public DirectoryException() { }
        public DirectoryException(string message) : base(message) { }
        public DirectoryException(string message, Exception inner) : base(message, inner) { }
    }

    public class LdapException : DirectoryException
    {
        public LdapException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public LdapException(int errorCode, string message, string serverErrorMessage) : base(message)
        {
            ErrorCode = errorCode;
            ServerErrorMessage = serverErrorMessage;
        }
        public int ErrorCode { get; private set; }
        public string ServerErrorMessage { get; private set; }
    }

    public class DirectoryOperationException : DirectoryException
    {
        public DirectoryOperationException(DirectoryResponse response, string message) : base(message) { Response = response; }
        public DirectoryResponse Response { get; private set; }
    }

    public abstract class DirectoryIdentifier { }

    public class LdapDirectoryIdentifier : DirectoryIdentifier
    {
        public LdapDirectoryIdentifier(string server) : this(server, 0) { }

        /// <summary>A server string "host" or "host:port"; port 0 means 389.</summary>
        public LdapDirectoryIdentifier(string server, int portNumber)
        {
            string host = server ?? "localhost";
            int colon = host.LastIndexOf(':');
            if (colon > 0 && host.IndexOf(']') < colon && int.TryParse(host.Substring(colon + 1), out int port))
            {
                portNumber = port;
                host = host.Substring(0, colon);
            }
            Servers = new[] { host.Length == 0 ? "localhost" : host };
            PortNumber = portNumber == 0 ? 389 : portNumber;
        }

        public string[] Servers { get; private set; }
        public int PortNumber { get; private set; }
    }

    public class DirectoryControl
    {
        private readonly byte[] _value;

        public DirectoryControl(string type, byte[] value, bool isCritical, bool serverSide)
        {
            Type = type;
            _value = value;
            IsCritical = isCritical;
            ServerSide = serverSide;
        }

        public string Type { get; private set; }
        public bool IsCritical { get; set; }
        public bool ServerSide { get; set; }

        public virtual byte[] GetValue() { return _value; }

        internal static DirectoryControl FromResponse(string type, byte[] value, bool critical)
        {
            if (type == PageResultRequestControl.Oid && value != null)
            {
                int pos = 0;
                BerNode seq = BerNode.Parse(value, ref pos);
                return new PageResultResponseControl((int)seq.Children[0].Integer, seq.Children[1].Data, critical, value);
            }
            return new DirectoryControl(type, value, critical, true);
        }
    }

    /// <summary>Simple paged results (RFC 2696).</summary>
    public class PageResultRequestControl : DirectoryControl
    {
        internal const string Oid = "1.2.840.113556.1.4.319";

        public PageResultRequestControl() : this(512) { }
        public PageResultRequestControl(int pageSize) : base(Oid, null, true, true) { PageSize = pageSize; Cookie = new byte[0]; }
        public PageResultRequestControl(byte[] cookie) : this(512) { Cookie = cookie ?? new byte[0]; }

        public int PageSize { get; set; }
        public byte[] Cookie { get; set; }

        public override byte[] GetValue()
        {
            return Ber.Seq(0x30, Ber.Int(PageSize), Ber.Tlv(0x04, Cookie ?? new byte[0]));
        }
    }

    public class PageResultResponseControl : DirectoryControl
    {
        internal PageResultResponseControl(int count, byte[] cookie, bool critical, byte[] value)
            : base(PageResultRequestControl.Oid, value, critical, true)
        {
            TotalCount = count;
            Cookie = cookie;
        }

        public byte[] Cookie { get; private set; }
        public int TotalCount { get; private set; }
    }

    public class DirectoryControlCollection : Collection<DirectoryControl> { }

    public abstract class DirectoryRequest
    {
        protected DirectoryRequest() { Controls = new DirectoryControlCollection(); }
        public string RequestId { get; set; }
        public DirectoryControlCollection Controls { get; private set; }
    }

    public class SearchRequest : DirectoryRequest
    {
        public SearchRequest()
        {
            Attributes = new StringCollection();
            Scope = SearchScope.Subtree;
            Aliases = DereferenceAlias.Never;
        }

        public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList) : this()
        {
            DistinguishedName = distinguishedName;
            Filter = ldapFilter;
            Scope = searchScope;
            if (attributeList != null) Attributes.AddRange(attributeList);
        }

        public string DistinguishedName { get; set; }
        public object Filter { get; set; }
        public SearchScope Scope { get; set; }
        public StringCollection Attributes { get; private set; }
        public DereferenceAlias Aliases { get; set; }
        public int SizeLimit { get; set; }
        public TimeSpan TimeLimit { get; set; }
        public bool TypesOnly { get; set; }
    }

    public abstract class DirectoryResponse
    {
        internal DirectoryResponse(WireResult r)
        {
            ResultCode = (ResultCode)r.Code;
            ErrorMessage = r.Message;
            MatchedDN = r.MatchedDN;
            Controls = r.Controls.ToArray();
            List<Uri> referrals = new List<Uri>();
            foreach (string u in r.Referrals)
            {
                if (Uri.TryCreate(u, UriKind.Absolute, out Uri uri)) referrals.Add(uri);
            }
            Referral = referrals.ToArray();
        }

        public virtual DirectoryControl[] Controls { get; private set; }
        public virtual string ErrorMessage { get; private set; }
        public virtual string MatchedDN { get; private set; }
        public virtual Uri[] Referral { get; private set; }
        public string RequestId { get; internal set; }
        public virtual ResultCode ResultCode { get; private set; }
    }

    public class SearchResponse : DirectoryResponse
    {
        internal SearchResponse(WireResult r) : base(r)
        {
            Entries = new SearchResultEntryCollection();
            foreach (SearchResultEntry e in r.Entries) Entries.Add(e);
            References = r.References.ToArray();
        }

        public SearchResultEntryCollection Entries { get; private set; }

        /// <summary>The URLs of each continuation reference the server sent.</summary>
        public string[][] References { get; private set; }
    }

    public class SearchResultEntryCollection : ReadOnlyCollectionBase
    {
        internal void Add(SearchResultEntry e) { InnerList.Add(e); }
        public SearchResultEntry this[int index] { get { return (SearchResultEntry)InnerList[index]; } }
    }

    public class SearchResultEntry
    {
        internal SearchResultEntry(string dn, SearchResultAttributeCollection attributes, DirectoryControl[] controls)
        {
            DistinguishedName = dn;
            Attributes = attributes;
            Controls = controls;
        }

        public string DistinguishedName { get; private set; }
        public SearchResultAttributeCollection Attributes { get; private set; }
        public DirectoryControl[] Controls { get; private set; }
    }

    /// <summary>The attributes of one entry by name (names compare case-insensitively).</summary>
    public class SearchResultAttributeCollection : IEnumerable
    {
        private readonly Dictionary<string, DirectoryAttribute> _byName = new Dictionary<string, DirectoryAttribute>(StringComparer.OrdinalIgnoreCase);
        private readonly List<DirectoryAttribute> _ordered = new List<DirectoryAttribute>();

        internal void Add(DirectoryAttribute a)
        {
            _byName[a.Name] = a;
            _ordered.Add(a);
        }

        public DirectoryAttribute this[string attributeName]
        {
            get
            {
                DirectoryAttribute a;
                return _byName.TryGetValue(attributeName, out a) ? a : null;
            }
        }

        public ICollection AttributeNames
        {
            get
            {
                List<string> names = new List<string>();
                foreach (DirectoryAttribute a in _ordered) names.Add(a.Name);
                return names;
            }
        }

        public ICollection Values { get { return _ordered; } }
        public int Count { get { return _ordered.Count; } }
        public bool Contains(string attributeName) { return _byName.ContainsKey(attributeName); }
        public IEnumerator GetEnumerator() { return _byName.GetEnumerator(); }
    }

    /// <summary>
    /// One attribute's values as the server sent them. A value reads as a string when it is valid
    /// UTF-8 and as a byte array otherwise, as in the framework's class.
    /// </summary>
    public class DirectoryAttribute : IEnumerable
    {
        private static readonly UTF8Encoding Strict = new UTF8Encoding(false, true);
        private readonly List<byte[]> _raw = new List<byte[]>();

        public DirectoryAttribute() { }

        public DirectoryAttribute(string name, params object[] values)
        {
            Name = name;
            foreach (object v in values) AddRaw(v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v)));
        }

        public string Name { get; set; }
        public int Count { get { return _raw.Count; } }

        internal void AddRaw(byte[] value) { _raw.Add(value); }

        public object this[int index]
        {
            get
            {
                byte[] v = _raw[index];
                try { return Strict.GetString(v); }
                catch (ArgumentException) { return v; }
            }
        }

        public object[] GetValues(Type valuesType)
        {
            if (valuesType == typeof(byte[]))
            {
                return _raw.ToArray();
            }
            if (valuesType == typeof(string))
            {
                string[] s = new string[_raw.Count];
                for (int i = 0; i < s.Length; i++) s[i] = Encoding.UTF8.GetString(_raw[i]);
                return s;
            }
            throw new ArgumentException("Only string and byte[] values are supported.", "valuesType");
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _raw.Count; i++) yield return this[i];
        }
    }

    public class LdapSessionOptions
    {
        internal LdapSessionOptions() { ProtocolVersion = 3; ReferralChasing = ReferralChasingOptions.All; }
        public int ProtocolVersion { get; set; }
        public bool AutoReconnect { get; set; }
        public ReferralChasingOptions ReferralChasing { get; set; }
    }

    public abstract class DirectoryConnection
    {
        protected DirectoryConnection() { Timeout = TimeSpan.FromSeconds(30); }
        public virtual NetworkCredential Credential { protected get; set; }
        public virtual DirectoryIdentifier Directory { get; protected set; }
        public virtual TimeSpan Timeout { get; set; }
        public abstract DirectoryResponse SendRequest(DirectoryRequest request);
    }

    /// <summary>
    /// An LDAP session with one server. Every bind is a simple bind with the credential's user name
    /// (a DN, or DOMAIN\user when a domain is given; DOMAIN\dn binds as the dn) and password,
    /// whatever AuthType says: that is what an LDAP server without a Windows security layer takes.
    /// </summary>
    public class LdapConnection : DirectoryConnection, IDisposable
    {
        private LdapWire _wire;
        private bool _bound;
        private NetworkCredential _credential;

        public LdapConnection(string server) : this(new LdapDirectoryIdentifier(server)) { }
        public LdapConnection(LdapDirectoryIdentifier identifier) : this(identifier, null) { }
        public LdapConnection(LdapDirectoryIdentifier identifier, NetworkCredential credential)
            : this(identifier, credential, AuthType.Negotiate) { }

        public LdapConnection(LdapDirectoryIdentifier identifier, NetworkCredential credential, AuthType authType)
        {
            Directory = identifier;
            _credential = credential;
            AuthType = authType;
            AutoBind = true;
            SessionOptions = new LdapSessionOptions();
        }

        public AuthType AuthType { get; set; }
        public bool AutoBind { get; set; }
        public LdapSessionOptions SessionOptions { get; private set; }

        public override NetworkCredential Credential
        {
            set { _credential = value; _bound = false; }
        }

        public void Bind() { Bind(_credential); }

        public void Bind(NetworkCredential newCredential)
        {
            if (SessionOptions.ProtocolVersion != 3)
                throw new LdapException(2, "Only LDAP version 3 is supported.");
            _credential = newCredential;
            string user = "", password = "";
            if (newCredential != null && AuthType != AuthType.Anonymous)
            {
                user = string.IsNullOrEmpty(newCredential.Domain) ? newCredential.UserName ?? "" : newCredential.Domain + "\\" + newCredential.UserName;
                password = newCredential.Password ?? "";
                // DOMAIN\<dn>: the domain is what a Windows domain controller reads; this server takes the DN.
                int slash = user.IndexOf('\\');
                if (slash >= 0 && user.IndexOf('=') > slash) user = user.Substring(slash + 1);
            }
            WireResult r = Wire().Wait(Wire().SendBind(user, password), Timeout);
            if (r.Code != 0)
                throw new LdapException(r.Code, r.Code == 49 ? "The supplied credential is invalid." : "The bind failed: " + (ResultCode)r.Code, r.Message);
            _bound = true;
        }

        public override DirectoryResponse SendRequest(DirectoryRequest request)
        {
            return Complete(Start(request));
        }

        public DirectoryResponse SendRequest(DirectoryRequest request, TimeSpan requestTimeout)
        {
            TimeSpan saved = Timeout;
            Timeout = requestTimeout;
            try { return SendRequest(request); }
            finally { Timeout = saved; }
        }

        public IAsyncResult BeginSendRequest(DirectoryRequest request, PartialResultProcessing partialMode, AsyncCallback callback, object state)
        {
            if (partialMode != PartialResultProcessing.NoPartialResultSupport)
                throw new NotSupportedException("Partial results are not supported.");
            LdapAsyncResult ar = new LdapAsyncResult(state, callback) { Op = Start(request) };
            ThreadPool.RegisterWaitForSingleObject(ar.Op.Done, (s, timedOut) => ar.Finish(), null, Timeout, true);
            return ar;
        }

        public DirectoryResponse EndSendRequest(IAsyncResult asyncResult)
        {
            LdapAsyncResult ar = asyncResult as LdapAsyncResult;
            if (ar == null) throw new ArgumentException("The result was not returned by this connection.", "asyncResult");
            return Complete(ar.Op);
        }

        /// <summary>Abandons a request that has not completed yet.</summary>
        public void Abort(IAsyncResult asyncResult)
        {
            LdapAsyncResult ar = asyncResult as LdapAsyncResult;
            if (ar == null) throw new ArgumentException("The result was not returned by this connection.", "asyncResult");
            _wire.Abandon(ar.Op);
        }

        private PendingOp Start(DirectoryRequest request)
        {
            SearchRequest search = request as SearchRequest;
            if (search == null) throw new NotSupportedException("Only search requests are supported.");
            if (!_bound)
            {
                if (!AutoBind) throw new LdapException(1, "The connection is not bound.");
                Bind();
            }
            string[] attrs = new string[search.Attributes.Count];
            search.Attributes.CopyTo(attrs, 0);
            return Wire().SendSearch(search.DistinguishedName ?? "", search.Scope, search.Aliases, search.SizeLimit,
                (int)search.TimeLimit.TotalSeconds, search.TypesOnly, Convert.ToString(search.Filter), attrs, search.Controls);
        }

        private DirectoryResponse Complete(PendingOp op)
        {
            WireResult r = _wire.Wait(op, Timeout);
            SearchResponse response = new SearchResponse(r);
            if (r.Code != 0)
                throw new DirectoryOperationException(response, "The search failed: " + (ResultCode)r.Code + (r.Message.Length > 0 ? " (" + r.Message + ")" : ""));
            return response;
        }

        private LdapWire Wire()
        {
            if (_wire != null && _wire.IsBroken && SessionOptions.AutoReconnect)
            {
                _wire.Dispose();
                _wire = null;
                if (_bound)
                {
                    _bound = false;
                    Bind();
                }
            }
            if (_wire == null)
            {
                LdapDirectoryIdentifier id = (LdapDirectoryIdentifier)Directory;
                try
                {
                    _wire = new LdapWire(DomainController(id.Servers[0], id.PortNumber), id.PortNumber, Timeout);
                }
                catch (System.Net.Sockets.SocketException e)
                {
                    throw new LdapException(81, "The LDAP server is unavailable.", e.Message);
                }
            }
            return _wire;
        }

        private static readonly Dictionary<string, string> DomainControllers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The host to reach for a server name, looked up once a process (each connection of a lookup opens one).</summary>
        private static string DomainController(string server, int port)
        {
            string key = server + ":" + port, host;
            lock (DomainControllers)
            {
                if (DomainControllers.TryGetValue(key, out host)) return host;
            }
            host = LocateDomainController(server, port);
            lock (DomainControllers) DomainControllers[key] = host;
            return host;
        }

        /// <summary>
        /// A domain's DNS name that no host answers to (suite.test) names a domain controller of that
        /// domain, which Windows finds through DNS: here this machine's directory when it holds the
        /// domain's naming context (DC=suite,DC=test). Any other name is the host itself.
        /// </summary>
        private static string LocateDomainController(string server, int port)
        {
            IPAddress address;
            if (server.IndexOf('.') < 0 || IPAddress.TryParse(server, out address)) return server;
            try
            {
                Dns.GetHostAddresses(server);
                return server;
            }
            catch (System.Net.Sockets.SocketException) { }
            string domain = "DC=" + server.TrimEnd('.').Replace(".", ",DC=");
            using (LdapConnection local = new LdapConnection(new LdapDirectoryIdentifier("localhost", port), null, AuthType.Anonymous))
            {
                SearchResponse root = (SearchResponse)local.SendRequest(new SearchRequest("", "(objectClass=*)", SearchScope.Base, "namingContexts"));
                DirectoryAttribute contexts = root.Entries.Count > 0 ? root.Entries[0].Attributes["namingContexts"] : null;
                foreach (string nc in contexts == null ? new object[0] : contexts.GetValues(typeof(string)))
                {
                    if (string.Equals(nc.Replace(" ", ""), domain, StringComparison.OrdinalIgnoreCase)) return "localhost";
                }
            }
            return server;
        }

        public void Dispose()
        {
            if (_wire != null) _wire.Dispose();
            _wire = null;
            _bound = false;
        }

        private sealed class LdapAsyncResult : IAsyncResult
        {
            private readonly AsyncCallback _callback;

            public LdapAsyncResult(object state, AsyncCallback callback)
            {
                AsyncState = state;
                _callback = callback;
            }

            public PendingOp Op;
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return Op.Done; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return Op.Done.WaitOne(0); } }

            public void Finish()
            {
                if (_callback != null) _callback(this);
            }
        }
    }
}
