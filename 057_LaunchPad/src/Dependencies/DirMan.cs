/*
 * Finds the current Windows user in the directory servers configured in the console and collects
 * every group they belong to. The groups include nested groups and the containers above the user.
 * GetUserInformation splits the principal name, then tries each configured server in turn, binding
 * with that server's stored account after decrypting its password; the first server that finds the
 * account name wins. Groups then walks upward recursively through AttributeValuesMultiString,
 * sharing one HashSet that both gathers the results and stops repeat visits. A failure on one
 * server is logged at Debug level and the next server is tried; null is returned when no server
 * matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.Threading;
using Interop.DRMANAPILib;
using CyviVia.DirectoryService.Business;
using LaunchPad.Business.Dependencies;

namespace LaunchPad.Dependencies
{
    public class DirMan : IDirMan
    {

        // This is the prefix used on ldap queries
        private const string LdapPrefix = "LDAP://";

        /// <summary>
        /// The shared default logger from Logging.GetDefault.
        /// </summary>
        private ILogging _log;

        public DirMan()
        {
            _log = Logging.GetDefault();
            _log.Debug("DirMan Created");
        }

        // this is our special memberof attr that is set on the attribute collection
        // we get from ad
        // expected syntax is DOMAIN\samaccontname
        private const string OurSpecialMemberOfAttribute = "CyviVia.Mobility.MemberOfIncludingParent";

        // Gets information about the user who is conencted with the current principal
        // using thread.CurrentPrincipal
        // Note - this has nothing to do with impersonation
        public LDAPUser GetUserInformation()
        {
            // The outer try turns any failure, including the ArgumentNullException below, into a
            // Debug log and a null return, so callers never receive an exception.
            try
            {
                if (Thread.CurrentPrincipal == null || Thread.CurrentPrincipal.Identity == null || String.IsNullOrEmpty(Thread.CurrentPrincipal.Identity.Name))
                {
                    throw new ArgumentNullException("Could not get user from the current principal identity from the thread");
                }
                string identity = Thread.CurrentPrincipal.Identity.Name;
                _log.DebugFormat("DirMan identity: {0} ", identity);

                string[] identityParts = identity.Split('\\');

                string username = identityParts[1];
                string domain = identityParts[0];

                _log.DebugFormat("DirMan - Username: {0} Domain: {1}", username, domain);
                // Find ldap paths based upon our directory servers
                DirectoryManager dirman = new DirectoryManager();

                ArrayList servers = dirman.LoadLDAPServers();

                if (servers.Count < 1)
                {
                    _log.Info("DirMan - No servers found in directory manager.");
                    return null;
                }

                foreach (DirectoryManager.LDAPServerInfo server in servers)
                {
                    var fullServerPath = server.LDAPServer.Substring(LdapPrefix.Length);
                    var serverDomain = fullServerPath.Contains(".")
                        ? fullServerPath.Substring(0, fullServerPath.IndexOf(".")) : fullServerPath;
                    // The inner try keeps a failure on one server from stopping the loop.
                    try
                    {
                        _log.DebugFormat("DirMan - LDAPDomain: {0} Domain: {1}",fullServerPath, serverDomain);
                        _log.Debug("DirMan - Found users domain, continuing search");

                        string adUserName = server.userName;

                        drmanapiclassClass drMan = new drmanapiclassClass();


                        // The server's stored password is decrypted for each server before
                        // binding.
                        string adPassword = drMan.DecryptPassword(server.password);

                        StringBuilder searchPath = new StringBuilder();
                        searchPath.Append(LdapPrefix);

                        // turns foo.bar.sieve into DC=foo,DC=bar,DC=sieve
                        foreach (string part in fullServerPath.Split('.'))
                        {
                            if (!String.IsNullOrEmpty(part.Trim()))
                                searchPath.Append(String.Format("DC={0},", part));
                        }
                        // Removes the trailing comma left by the loop.
                        searchPath.Remove(searchPath.Length - 1, 1);
                        _log.DebugFormat("DirMan - Using path: {0}", searchPath.ToString());
                        DirectoryEntry ldapServer = new DirectoryEntry(searchPath.ToString(), adUserName,
                                                                       adPassword);

                        // The username is escaped so that *, ( and ) match literally. The
                        // objectCategory and objectClass terms limit matches to user accounts.
                        string filter = string.Format("(&(objectCategory=person)(objectClass=user)(sAMAccountName={0}))", EscapeLdapFilterValue(username));
                        DirectorySearcher searcher = new DirectorySearcher(ldapServer) { Filter = filter };
                        // FindOne returns the first match or null; null falls through to the next
                        // server.
                        SearchResult result;
                        try
                        {
                            result = searcher.FindOne();
                        }
                        finally
                        {
                            searcher.Dispose();
                            ldapServer.Dispose();
                        }
                        if (result != null)
                        {
                            var distinguishedName = (string)result.Properties["distinguishedname"][0];
                            
                            // serverDomain is passed as the domain argument. recursive is true, so
                            // nested groups and their parent containers are all collected.
                            var hashSetGroups = this.Groups(serverDomain, adUserName, adPassword, distinguishedName,
                                             true);

                            _log.DebugFormat("DirMan - Found user: {0}", distinguishedName);

                            // The set is copied to a list; its order carries no meaning.
                            return new LDAPUser(){ DistinguishedName = distinguishedName, Groups =  hashSetGroups.ToList()}; 
                        }
                    }
                    catch (Exception e)
                    {
                        _log.DebugFormat("DirMan - Exception while searching domain {0} - {1}", serverDomain, e.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                _log.Debug("DirMan - Exception: ", e);
            }
            _log.Debug("DirMan - Did not find any matching users");
            return null;
        }

        /// <summary>
        /// Escapes the characters that have special meaning in an LDAP filter value as a backslash
        /// and two hex digits. For example, "a*b" becomes "a\2ab". All other characters pass
        /// through unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }


        /// <summary>
        /// A function that emulates the same functionality as the PRTGGetAttributeValuesMultiString 
        /// stored procedure except using ldap and some c# specific stuff
        /// </summary>
        /// <param name="domain">The users domain</param>
        /// <param name="adUserName">The directory manager username to use while connecting to the directory service</param>
        /// <param name="adPassword">The directory manager password to use while connecting to the directory service</param>
        /// <param name="attributeName">The attribute to examine</param>
        /// <param name="distinguishedName">The users dn</param>
        /// <param name="valuesCollection"> </param>
        /// <param name="recursive"> </param>
        /// <returns></returns>
        private HashSet<string> AttributeValuesMultiString(string domain, string adUserName, string adPassword, string attributeName, string distinguishedName, HashSet<string> valuesCollection, bool recursive)
        {
            // if we are already at the top of the tree we are done
            if (distinguishedName.StartsWith("DC="))
            {
                // A DN starting with DC= is the domain root. A new empty set is returned, and
                // recursive calls ignore return values, so the shared set is unaffected.
                return new HashSet<string>();
            }


            // Our memberof attribute is special because it includes additoinal information
            bool isMemberOf = attributeName == OurSpecialMemberOfAttribute;

            // The special attribute name reads the real memberOf attribute; any other name is read
            // as given.
            string lookupAttribute = isMemberOf ? "memberOf" : attributeName;

            string userLDAPPath;
            if (string.IsNullOrEmpty(domain))
                userLDAPPath = LdapPrefix + distinguishedName;
            else
                userLDAPPath =
                    String.Format("LDAP://{0}",
                      distinguishedName);

            // With no adUserName, the entry binds as the current security context; otherwise it
            // uses the given credentials with Secure authentication.
            DirectoryEntry userDirectoryEntry = string.IsNullOrEmpty(adUserName) ? new DirectoryEntry(userLDAPPath) : new DirectoryEntry(userLDAPPath, adUserName, adPassword, AuthenticationTypes.Secure);

            DirectoryEntry userDirectoryEntryParent = null;
            // get the parent of this node, for the special memberof attribute we do a different check than usual
            try
            {
                // Reading Parent can contact the directory. The error code checked below skips
                // this entry with an empty set; any other error is rethrown and ends the attempt
                // on the current server.
                userDirectoryEntryParent = userDirectoryEntry.Parent;

            }
            catch (DirectoryServicesCOMException e)
            {
                userDirectoryEntry.Close();
                userDirectoryEntry.Dispose();
                // Bad chars in the user account, go to the next one
                if (e.ErrorCode == unchecked((int)0x80072030))
                {
                    return new HashSet<string>();
                }
                throw;
            }


            if (userDirectoryEntryParent != null)
            {
                if (isMemberOf)
                {
                    // For a user "CN=u,OU=Staff,DC=corp,DC=local", the parent is
                    // "OU=Staff,DC=corp,DC=local". That DN is added, and recursion then adds each
                    // container above it until the domain root is reached.
                    string ldapParentDN = DistinguishedNameFromLDAPPath(userDirectoryEntryParent.Path);
                    // is this a domain?
                    if (ldapParentDN.StartsWith("DC=") == false)
                    {
                        // Add returns false for a DN already seen, so each DN is expanded only
                        // once; this also ends loops in cyclic group membership.
                        if (valuesCollection.Add(ldapParentDN))
                        {
                            if (recursive)
                            {
                                this.AttributeValuesMultiString(domain, adUserName, adPassword, attributeName, ldapParentDN, valuesCollection, true);
                            }
                        }
                    }
                }


                // The parent entry is released here; the entry itself is released after its
                // attribute values are read.
                userDirectoryEntryParent.Close();
                userDirectoryEntryParent.Dispose();
            }

            // Get the collection of attributes
            PropertyValueCollection properties = userDirectoryEntry.Properties[lookupAttribute];

            foreach (var v in properties)
            {
                if (v != null)
                {
                    string ldapDarn = v.ToString().Replace("/", "\\/");
                    if (valuesCollection.Add(ldapDarn))
                    {
                        if (recursive)
                        {
                            this.AttributeValuesMultiString(domain, adUserName, adPassword, attributeName, ldapDarn, valuesCollection, true);
                        }
                    }
                }
            }

            userDirectoryEntry.Close();
            userDirectoryEntry.Dispose();
            // Returns the shared set, so the top-level call gets every DN collected by all
            // recursive calls.
            return valuesCollection;
        }

        public string DistinguishedNameFromLDAPPath(string ldapPath)
        {
            string responseString = null;

            if (ldapPath.StartsWith(LdapPrefix))
            {
                for (int i = LdapPrefix.Length; i < ldapPath.Length; i++)
                {
                    if (ldapPath[i] == '/')
                    {
                        // this is an embedded '/'
                        if (ldapPath[i - 1] == '\\')
                        {
                            responseString = ldapPath.Substring(LdapPrefix.Length);
                            break;
                        }
                        responseString = ldapPath.Substring(i + 1);
                        break;
                    }

                    if (ldapPath[i] == '=')
                    {
                        responseString = ldapPath.Substring(LdapPrefix.Length);
                        break;
                    }
                }
                if (responseString == null)
                {
                    responseString = ldapPath.Substring(LdapPrefix.Length);
                }
            }
            else
            {
                responseString = ldapPath;
            }

            return responseString;
        }


        /// <summary>
        /// Returns the dns path from the passed in distinguished name
        /// Ex. would turn DC=foo,DC=blah.sat into
        /// foo.blah.sat
        /// </summary>
        /// <param name="distinguishedName">A distinguished name for the user or group</param>
        /// <returns>The dns path</returns>
        public string DomainNameFromDistinguishedName(string distinguishedName)
        {

            // The search starts at the first ",DC=", dropping the leading components:
            // "CN=u,OU=Staff,DC=corp,DC=local" gives "corp.local". A DN with no ",DC=" returns
            // null.
            int domainIndex = distinguishedName.IndexOf(",DC=");
            if (domainIndex == -1)
                return null;

            var domainPath = distinguishedName.Substring(domainIndex + 1);
            var parts = domainPath.Split(',');
            StringBuilder builder = new StringBuilder();


            // grabs the right side of the equals for all 
            // DC=foo.DC=blah
            foreach (var enteprise in parts)
            {
                int idx = enteprise.IndexOf('=');

                // A component with no '=', or with nothing after it, makes the whole result null.
                if (idx == -1 || (idx == (enteprise.Length - 1)))
                    return null;

                builder.Append(enteprise.Substring(idx + 1));
                builder.Append('.');
            }

            // kill the last dot
            if (builder.Length > 0)
                builder.Remove(builder.Length - 1, 1);


            // Failed to build
            if (builder.Length == 0)
            {
                return null;
            }
            return builder.ToString();
        }


        /// <summary>
        ///  A function that emulates the same functionality as the PRTGGetUsersGroups 
        ///  stored proceedure except using ldap/c#
        /// </summary>
        /// <param name="domain">The users domain</param>
        /// <param name="adUserName">A Directory manager username to use</param>
        /// <param name="adPassword">A Directory manager password to use</param>
        /// <param name="distinguishedName">The users dn</param>
        /// <param name="recursive">Should we get the groups recursively</param>
        /// <returns></returns>
        private HashSet<string> Groups(string domain, string adUserName, string adPassword, string distinguishedName, bool recursive)
        {

            // A fresh set is made per lookup, so results from separate calls never mix; it serves
            // as both the result and the visited set.
            var hashSet = new HashSet<string>();
            return AttributeValuesMultiString(domain, adUserName, adPassword, OurSpecialMemberOfAttribute, distinguishedName, hashSet, recursive);
        }
    }
}
