using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace Interop.DRMANAPILib
{
    /// <summary>
    /// The directory-manager API object. Credentials are set first (PutSourceType with the plain
    /// password, PutSourceTypeEx with one this class encrypted), then each call opens its own LDAP
    /// session to the server of the LDAP://host[:port]/dn path it is given. Arrays come back as
    /// [row, column]: one column per entry.
    /// </summary>
    public class drmanapiclassClass
    {
        /// <summary>Source type 1: bind with user name and password; 0: anonymous.</summary>
        private const int SourceUserPassword = 1;
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("drman-api/password");
        private static readonly string[] UserClasses = { "user", "person", "organizationalPerson", "inetOrgPerson" };
        private static readonly string[] MachineClasses = { "computer" };

        private int _sourceType;
        private string _userName = "";
        private string _password = "";

        /// <summary>Reversible encoding of the stored passwords: UTF-8 bytes XOR a key stream, in base64.</summary>
        public string EncryptPassword(string password)
        {
            return Convert.ToBase64String(Scramble(Encoding.UTF8.GetBytes(password ?? "")));
        }

        public string DecryptPassword(string encrypted)
        {
            return Encoding.UTF8.GetString(Scramble(Convert.FromBase64String(encrypted ?? "")));
        }

        public bool IsLdapUser(string ldapType)
        {
            return Array.Exists(UserClasses, c => string.Equals(c, ldapType, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsLdapMachine(string ldapType)
        {
            return Array.Exists(MachineClasses, c => string.Equals(c, ldapType, StringComparison.OrdinalIgnoreCase));
        }

        public void PutSourceType(int sourceType, string userName, string password)
        {
            _sourceType = sourceType;
            _userName = userName ?? "";
            _password = password ?? "";
        }

        public void PutSourceTypeEx(int sourceType, string userName, string encryptedPassword)
        {
            PutSourceType(sourceType, userName, DecryptPassword(encryptedPassword));
        }

        /// <summary>The path of the object the URL names, as the server spells its DN; empty when it does not exist.</summary>
        public string GetADSIName(string url)
        {
            string host, dn;
            using (LdapConnection conn = Open(url, out host, out dn))
            {
                try
                {
                    SearchResponse r = Search(conn, dn, "(objectClass=*)", SearchScope.Base);
                    return r.Entries.Count > 0 ? "LDAP://" + host + "/" + r.Entries[0].DistinguishedName : "";
                }
                catch (DirectoryOperationException e)
                {
                    if (e.Response.ResultCode == ResultCode.NoSuchObject) return "";
                    throw Failure(e);
                }
            }
        }

        /// <summary>The entries one level below the URL: rows path, name (RDN) and object class.</summary>
        public Array ListTables(string url)
        {
            string host, dn;
            List<SearchResultEntry> children = new List<SearchResultEntry>();
            using (LdapConnection conn = Open(url, out host, out dn))
            {
                if (dn.Length == 0)
                {
                    foreach (string nc in NamingContexts(conn))
                        children.AddRange(Entries(Search(conn, nc, "(objectClass=*)", SearchScope.Base, "objectClass")));
                }
                else
                {
                    children.AddRange(Entries(Search(conn, dn, "(objectClass=*)", SearchScope.OneLevel, "objectClass")));
                }
            }
            object[,] table = new object[3, children.Count];
            for (int i = 0; i < children.Count; i++)
            {
                string childDn = children[i].DistinguishedName;
                object[] classes = Values(children[i], "objectClass");
                table[0, i] = "LDAP://" + host + "/" + childDn;
                table[1, i] = childDn.Split(',')[0];
                table[2, i] = classes.Length > 0 ? classes[classes.Length - 1] : "";
            }
            return table;
        }

        /// <summary>The attribute names the entries under the root carry: rows name and number of entries.</summary>
        public Array ListOptionalColumns(string url, string queryRoot)
        {
            string host, dn;
            List<string> names = new List<string>();
            Dictionary<string, int> counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            using (LdapConnection conn = Open(queryRoot ?? url, out host, out dn))
            {
                foreach (string root in Roots(conn, dn))
                {
                    SearchRequest req = new SearchRequest(root, "(objectClass=*)", SearchScope.Subtree);
                    req.TypesOnly = true;
                    foreach (SearchResultEntry e in Entries(Send(conn, req)))
                    {
                        foreach (string name in e.Attributes.AttributeNames)
                        {
                            if (!counts.ContainsKey(name)) { counts[name] = 0; names.Add(name); }
                            counts[name]++;
                        }
                    }
                }
            }
            object[,] table = new object[2, names.Count];
            for (int i = 0; i < names.Count; i++)
            {
                table[0, i] = names[i];
                table[1, i] = counts[names[i]];
            }
            return table;
        }

        /// <summary>
        /// Runs an LDAP filter below the root: rows account name (sAMAccountName, null for entries
        /// without one) and the comma-separated object classes.
        /// </summary>
        public Array ShowQueryResults(string queryRoot, string query)
        {
            string host, dn;
            List<SearchResultEntry> found = new List<SearchResultEntry>();
            using (LdapConnection conn = Open(queryRoot, out host, out dn))
            {
                foreach (string root in Roots(conn, dn))
                    found.AddRange(Entries(Search(conn, root, query, SearchScope.Subtree, "sAMAccountName", "objectClass")));
            }
            object[,] table = new object[2, found.Count];
            for (int i = 0; i < found.Count; i++)
            {
                object[] account = Values(found[i], "sAMAccountName");
                table[0, i] = account.Length > 0 ? account[0] : null;
                table[1, i] = string.Join(",", Array.ConvertAll(Values(found[i], "objectClass"), Convert.ToString));
            }
            return table;
        }

        private static byte[] Scramble(byte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) result[i] = (byte)(data[i] ^ ((Key[i % Key.Length] + i) & 0xff));
            return result;
        }

        private LdapConnection Open(string url, out string host, out string dn)
        {
            string path = url ?? "";
            if (path.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
            int slash = path.IndexOf('/');
            host = slash >= 0 ? path.Substring(0, slash) : path;
            dn = slash >= 0 ? path.Substring(slash + 1) : "";
            bool anonymous = _sourceType != SourceUserPassword || _userName.Length == 0;
            LdapConnection conn = new LdapConnection(new LdapDirectoryIdentifier(host),
                anonymous ? null : new NetworkCredential(_userName, _password), anonymous ? AuthType.Anonymous : AuthType.Basic);
            try
            {
                conn.Bind();
            }
            catch (LdapException e)
            {
                conn.Dispose();
                throw Failure(e);
            }
            return conn;
        }

        private static SearchResponse Search(LdapConnection conn, string dn, string filter, SearchScope scope, params string[] attributes)
        {
            return Send(conn, new SearchRequest(dn, filter, scope, attributes));
        }

        private static SearchResponse Send(LdapConnection conn, SearchRequest req)
        {
            try
            {
                return (SearchResponse)conn.SendRequest(req);
            }
            catch (DirectoryOperationException e)
            {
                if (e.Response.ResultCode == ResultCode.NoSuchObject) throw;
                throw Failure(e);
            }
        }

        private static IEnumerable<SearchResultEntry> Entries(SearchResponse r)
        {
            foreach (SearchResultEntry e in r.Entries) yield return e;
        }

        private static string[] NamingContexts(LdapConnection conn)
        {
            SearchResponse r = Search(conn, "", "(objectClass=*)", SearchScope.Base, "namingContexts");
            DirectoryAttribute nc = r.Entries.Count > 0 ? r.Entries[0].Attributes["namingContexts"] : null;
            return nc == null ? new string[0] : (string[])nc.GetValues(typeof(string));
        }

        /// <summary>Where a search below a path starts: its DN, or for a path without one (LDAP://host) the server's naming contexts.</summary>
        private static string[] Roots(LdapConnection conn, string dn)
        {
            return dn.Length == 0 ? NamingContexts(conn) : new[] { dn };
        }

        private static object[] Values(SearchResultEntry e, string name)
        {
            DirectoryAttribute a = e.Attributes[name];
            return a == null ? new object[0] : a.GetValues(typeof(string));
        }

        /// <summary>A failed call surfaces as the COM error the interop layer would raise.</summary>
        private static COMException Failure(DirectoryException e)
        {
            LdapException le = e as LdapException;
            int hr = le != null && le.ErrorCode == 49 ? unchecked((int)0x8007052E)
                : le != null ? unchecked((int)0x8007203A) : unchecked((int)0x80072020);
            return new COMException(e.Message, hr);
        }
    }
}
