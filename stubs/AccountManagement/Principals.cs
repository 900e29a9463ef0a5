using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Authentication;
using System.Security.Principal;
using System.Text;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine = 0, Domain = 1, ApplicationDirectory = 2 }

    public enum IdentityType { SamAccountName = 0, Name = 1, UserPrincipalName = 2, DistinguishedName = 3, Sid = 4, Guid = 5 }

    public class PrincipalException : Exception
    {
        public PrincipalException(string message) : base(message) { }
    }

    public class PrincipalServerDownException : PrincipalException
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class MultipleMatchesException : PrincipalException
    {
        public MultipleMatchesException(string message) : base(message) { }
    }

    /// <summary>
    /// Where principals are looked up. A Domain context names an LDAP server as
    /// "host[:port][/base dn]" (without a base, the server's default naming context) and binds to
    /// it at once with the given user (a DN) and password. This machine keeps no local account
    /// store, so a Machine context finds no principals.
    /// </summary>
    public class PrincipalContext : IDisposable
    {
        private readonly string _user;
        private readonly string _password;
        private LdapConnection _conn;

        public PrincipalContext(ContextType contextType) : this(contextType, Environment.MachineName) { }
        public PrincipalContext(ContextType contextType, string name) : this(contextType, name, null, null) { }

        public PrincipalContext(ContextType contextType, string name, string userName, string password)
        {
            ContextType = contextType;
            Name = name;
            _user = userName;
            _password = password;
            if (contextType == ContextType.Machine) return;

            string[] parts = (name ?? "").Split(new[] { '/' }, 2);
            Host = parts[0];
            NetworkCredential cred = string.IsNullOrEmpty(userName) ? null : new NetworkCredential(userName, password);
            _conn = new LdapConnection(new LdapDirectoryIdentifier(Host), cred, cred == null ? AuthType.Anonymous : AuthType.Basic);
            try
            {
                _conn.Bind();
                Container = parts.Length > 1 && parts[1].Length > 0 ? parts[1] : DefaultNamingContext();
            }
            catch (LdapException e)
            {
                _conn.Dispose();
                if (e.ErrorCode == 49) throw new AuthenticationException(e.Message, e);
                throw new PrincipalServerDownException("The server could not be contacted.");
            }
        }

        public ContextType ContextType { get; private set; }
        public string Name { get; private set; }
        public string Container { get; private set; }
        public string UserName { get { return _user; } }
        internal string Host { get; private set; }

        internal SearchResponse Search(string filter)
        {
            SearchRequest req = new SearchRequest(Container, filter, SearchScope.Subtree,
                "objectClass", "objectSid", "sAMAccountName", "cn", "displayName", "mail", "userPrincipalName");
            return (SearchResponse)_conn.SendRequest(req);
        }

        internal DirectoryEntry Entry(string dn)
        {
            return new DirectoryEntry("LDAP://" + Host + "/" + dn, _user, _password);
        }

        private string DefaultNamingContext()
        {
            SearchRequest req = new SearchRequest("", "(objectClass=*)", SearchScope.Base, "defaultNamingContext", "namingContexts");
            SearchResultEntry root = ((SearchResponse)_conn.SendRequest(req)).Entries[0];
            DirectoryAttribute nc = root.Attributes["defaultNamingContext"] ?? root.Attributes["namingContexts"];
            return nc == null ? "" : (string)nc.GetValues(typeof(string))[0];
        }

        public void Dispose()
        {
            if (_conn != null) _conn.Dispose();
            _conn = null;
        }
    }

    public abstract class Principal : IDisposable
    {
        private SearchResultEntry _entry;

        public PrincipalContext Context { get; private set; }
        public string DistinguishedName { get { return _entry.DistinguishedName; } }
        public string SamAccountName { get { return Text("sAMAccountName"); } }
        public string Name { get { return Text("cn"); } }
        public string DisplayName { get { return Text("displayName"); } }
        public string UserPrincipalName { get { return Text("userPrincipalName"); } }

        public SecurityIdentifier Sid
        {
            get
            {
                DirectoryAttribute a = _entry.Attributes["objectSid"];
                return a == null || a.Count == 0 ? null : new SecurityIdentifier((byte[])a.GetValues(typeof(byte[]))[0], 0);
            }
        }

        /// <summary>The principal's directory entry, bound with the context's credentials.</summary>
        public object GetUnderlyingObject()
        {
            return Context.Entry(DistinguishedName);
        }

        /// <summary>
        /// The one principal (user, group or computer) with this identity, or null. A Name is the
        /// entry's cn; a Sid may be given in its S-1-... form.
        /// </summary>
        public static Principal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            if (context == null) throw new ArgumentNullException("context");
            if (context.ContextType == ContextType.Machine) return null;
            string match;
            switch (identityType)
            {
                case IdentityType.Sid:
                    SecurityIdentifier sid = new SecurityIdentifier(identityValue);
                    byte[] bytes = new byte[sid.BinaryLength];
                    sid.GetBinaryForm(bytes, 0);
                    match = "objectSid=" + Escape(bytes);
                    break;
                case IdentityType.Name: match = "cn=" + Escape(identityValue); break;
                case IdentityType.UserPrincipalName: match = "userPrincipalName=" + Escape(identityValue); break;
                case IdentityType.DistinguishedName: match = "entryDN=" + Escape(identityValue); break;
                case IdentityType.Guid: match = "objectGUID=" + Escape(new Guid(identityValue).ToByteArray()); break;
                default: match = "sAMAccountName=" + Escape(identityValue); break;
            }
            SearchResponse r = context.Search("(&(|(objectClass=user)(objectClass=group)(objectClass=computer))(" + match + "))");
            if (r.Entries.Count > 1) throw new MultipleMatchesException("Multiple principals contain a matching Identity.");
            if (r.Entries.Count == 0) return null;

            SearchResultEntry entry = r.Entries[0];
            Principal p = HasClass(entry, "group") ? new GroupPrincipal() : HasClass(entry, "computer") ? (Principal)new ComputerPrincipal() : new UserPrincipal();
            p.Context = context;
            p._entry = entry;
            return p;
        }

        public void Dispose() { }

        public override string ToString() { return Name; }

        protected string Text(string attribute)
        {
            DirectoryAttribute a = _entry.Attributes[attribute];
            return a == null || a.Count == 0 ? null : (string)a.GetValues(typeof(string))[0];
        }

        private static bool HasClass(SearchResultEntry e, string objectClass)
        {
            DirectoryAttribute a = e.Attributes["objectClass"];
            return a != null && Array.Exists((string[])a.GetValues(typeof(string)), c => string.Equals(c, objectClass, StringComparison.OrdinalIgnoreCase));
        }

        private static string Escape(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? "")
            {
                if (c == '*' || c == '(' || c == ')' || c == '\\' || c == '\0') sb.AppendFormat("\\{0:x2}", (int)c);
                else sb.Append(c);
            }
            return sb.ToString();
        }

        private static string Escape(byte[] value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in value) sb.AppendFormat("\\{0:x2}", b);
            return sb.ToString();
        }
    }

    public class UserPrincipal : Principal
    {
        public string EmailAddress { get { return Text("mail"); } }
    }

    public class GroupPrincipal : Principal { }

    public class ComputerPrincipal : Principal { }
}
