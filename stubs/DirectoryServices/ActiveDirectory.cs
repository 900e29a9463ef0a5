// System.DirectoryServices.ActiveDirectory as the suite calls it: Domain.GetDomain asks the
// server named by the context for its root entry; an Active Directory domain controller answers
// with its host name and domain functionality, any other LDAP server is "not a domain".
using System.Collections;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Security.Authentication;

namespace System.DirectoryServices.ActiveDirectory
{
    public enum DirectoryContextType { Domain = 0, Forest = 1, DirectoryServer = 2, ConfigurationSet = 3, ApplicationPartition = 4 }

    public class DirectoryContext
    {
        public DirectoryContext(DirectoryContextType contextType, string name) : this(contextType, name, null, null) { }

        public DirectoryContext(DirectoryContextType contextType, string name, string username, string password)
        {
            ContextType = contextType;
            Name = name;
            UserName = username;
            Password = password;
        }

        public DirectoryContextType ContextType { get; private set; }
        public string Name { get; private set; }
        public string UserName { get; private set; }
        internal string Password { get; private set; }
    }

    public class ActiveDirectoryObjectNotFoundException : Exception
    {
        public ActiveDirectoryObjectNotFoundException(string message, Type type, string name) : base(message)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; private set; }
        public string Name { get; private set; }
    }

    public abstract class DirectoryServer
    {
        public string Name { get; protected set; }
    }

    public class DomainController : DirectoryServer
    {
        internal DomainController(string name) { Name = name; }
    }

    public class DomainControllerCollection : ReadOnlyCollectionBase
    {
        internal DomainControllerCollection(params DomainController[] controllers) { InnerList.AddRange(controllers); }
        public DomainController this[int index] { get { return (DomainController)InnerList[index]; } }
    }

    public class Domain
    {
        private Domain(string name, DomainControllerCollection controllers)
        {
            Name = name;
            DomainControllers = controllers;
        }

        public string Name { get; private set; }
        public DomainControllerCollection DomainControllers { get; private set; }

        /// <summary>
        /// The context's name is the server ("host[:port]", optionally followed by "/dn"). Bad
        /// credentials raise AuthenticationException; a server that cannot be reached or is not an
        /// Active Directory domain controller raises ActiveDirectoryObjectNotFoundException.
        /// </summary>
        public static Domain GetDomain(DirectoryContext context)
        {
            string server = (context.Name ?? "").Split('/')[0];
            NetworkCredential cred = string.IsNullOrEmpty(context.UserName) ? null : new NetworkCredential(context.UserName, context.Password);
            SearchResultEntry root;
            using (LdapConnection conn = new LdapConnection(new LdapDirectoryIdentifier(server), cred, cred == null ? AuthType.Anonymous : AuthType.Basic))
            {
                try
                {
                    conn.Bind();
                    SearchRequest req = new SearchRequest("", "(objectClass=*)", SearchScope.Base, "dnsHostName", "defaultNamingContext", "domainControllerFunctionality");
                    root = ((SearchResponse)conn.SendRequest(req)).Entries[0];
                }
                catch (LdapException e)
                {
                    if (e.ErrorCode == 49) throw new AuthenticationException(e.Message, e);
                    throw NotFound(context);
                }
            }
            DirectoryAttribute host = root.Attributes["dnsHostName"];
            DirectoryAttribute nc = root.Attributes["defaultNamingContext"];
            if (host == null || nc == null || root.Attributes["domainControllerFunctionality"] == null) throw NotFound(context);
            string dn = (string)nc.GetValues(typeof(string))[0];
            string name = dn.Replace("DC=", "").Replace("dc=", "").Replace(",", ".");
            return new Domain(name, new DomainControllerCollection(new DomainController((string)host.GetValues(typeof(string))[0])));
        }

        private static Exception NotFound(DirectoryContext context)
        {
            return new ActiveDirectoryObjectNotFoundException("The specified domain does not exist or cannot be contacted.", typeof(Domain), context.Name);
        }
    }
}
