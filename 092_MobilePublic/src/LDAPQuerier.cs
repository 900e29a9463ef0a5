/*
 * Reads a directory user's group memberships and certificate over LDAP through DirectoryEntry, and
 * parses distinguished names and LDAP paths. Groups seeds an empty set and passes it to
 * AttributeValuesMultiString, which binds to a distinguished name, adds its parent container and
 * memberOf values, and recurses into each newly added value so that one shared set gathers nested
 * results. Each bind uses the given account when adUserName is set and the process identity
 * otherwise, against the named server, or serverless when domain is empty.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Security.Cryptography.X509Certificates;

namespace Mobile.Public
{
    public class LDAPQuerier
    {
        /// <summary>
        /// This is not a directory attribute. AttributeValuesMultiString recognizes this name,
        /// queries memberOf instead, and also collects each object's parent container.
        /// </summary>
        private const string OurSpecialMemberOfAttribute = "CyviVia.Mobility.MemberOfIncludingParent";

        /// <summary>
        /// Adds to valuesCollection and returns it. The set doubles as the visited list: only
        /// values that Add accepts are recursed into, which stops endless loops when groups are
        /// nested in each other.
        /// </summary>
        private static HashSet<string> AttributeValuesMultiString(
            string domain,
            string adUserName,
            string adPassword,
            string attributeName,
            string distinguishedName,
            HashSet<string> valuesCollection,
            bool recursive)
        {
            // Domain roots are neither looked up nor added. Recursive callers ignore the new empty
            // set returned here and keep using the shared collection.
            if (distinguishedName.StartsWith("DC="))
            {
                return new HashSet<string>();
            }

            bool isOurSpecialMemberOfAttribute = attributeName == OurSpecialMemberOfAttribute;

            string nativeAttributeName = isOurSpecialMemberOfAttribute ? "memberOf" : attributeName;

            string path = string.IsNullOrEmpty(domain) ?
                "LDAP://" + distinguishedName :
                string.Format("LDAP://{0}/{1}", domain, distinguishedName);

            DirectoryEntry entry = string.IsNullOrEmpty(adUserName) ?
                new DirectoryEntry(path) :
                new DirectoryEntry(path, adUserName, adPassword, AuthenticationTypes.Secure);

            DirectoryEntry parentEntry = null;

            // On the one matched error code, this call ends with a new empty set; at deeper levels
            // the caller ignores it, and the shared collection keeps everything gathered so far.
            // Any other error propagates.
            try
            {
                parentEntry = entry.Parent;
            }
            catch (DirectoryServicesCOMException dsComEx)
            {
                // Specifically skip and return empty when we get UnknownDirectoryServicesError on Entry.Parent
                if (dsComEx.ErrorCode == -2147016656)
                {
                    entry.Dispose();
                    return new HashSet<string>();
                }

                throw;
            }

            if (parentEntry != null)
            {
                if (isOurSpecialMemberOfAttribute)
                {
                    // The parent's ADsPath may carry a server prefix, so it is reduced to a bare
                    // distinguished name before it is stored or bound again.
                    string parentDN = DistinguishedNameFromLDAPPath(parentEntry.Path);

                    // A domain-root parent is skipped, so the climb stops there. For
                    // CN=U1,OU=Sales,DC=corp,DC=local the set gains OU=Sales,DC=corp,DC=local, and
                    // the recursion adds nothing above it.
                    if (!parentDN.StartsWith("DC="))
                    {
                        if (valuesCollection.Add(parentDN))
                        {
                            if (recursive)
                            {
                                AttributeValuesMultiString(
                                    domain,
                                    adUserName,
                                    adPassword,
                                    attributeName,
                                    parentDN,
                                    valuesCollection,
                                    true);
                            }
                        }
                    }
                }

                parentEntry.Close();
                parentEntry.Dispose();
            }

            PropertyValueCollection pvc = entry.Properties[nativeAttributeName];

            var enumerator = pvc.GetEnumerator();

            while (enumerator.MoveNext())
            {
                if (enumerator.Current != null)
                {
                    // Forward slashes are escaped with a backslash because the value is spliced
                    // into an LDAP path on recursion; the results therefore hold the escaped form.
                    string value = enumerator.Current.ToString().Replace("/", "\\/");
                    if (valuesCollection.Add(value))
                    {
                        // With recursive false, only the entry's parent container and direct
                        // values are collected.
                        if (recursive)
                        {
                            AttributeValuesMultiString(
                                domain,
                                adUserName, 
                                adPassword,
                                attributeName, 
                                value, 
                                valuesCollection, 
                                true);
                        }
                    }
                }
            }

            entry.Close();
            entry.Dispose();

            return valuesCollection;
        }

        /// <summary>
        /// Returns parent containers as well as memberOf groups, as escaped distinguished names;
        /// with recursive true, both are followed upward through nesting.
        /// </summary>
        public static HashSet<string> Groups(
            string domain,
            string adUserName,
            string adPassword,
            string distinguishedName,
            bool recursive)
        {
            HashSet<string> valuesCollection = new HashSet<string>();

            return AttributeValuesMultiString(
                domain,
                adUserName,
                adPassword,
                OurSpecialMemberOfAttribute,
                distinguishedName,
                valuesCollection,
                recursive);
        }

        public static string DistinguishedNameFromLDAPPath(string ldapPath)
        {
            string distinguishedName = null;

            if (ldapPath.StartsWith("LDAP://"))
            {
                const string ldapPrefix = "LDAP://";

                for (int i = ldapPrefix.Length; i < ldapPath.Length; i++)
                {
                    if (ldapPath[i] == '/')
                    {
                        // An escaped slash is part of the distinguished name
                        if (ldapPath[i - 1] == '\\')
                        {
                            distinguishedName = ldapPath.Substring(ldapPrefix.Length);
                        }
                        else
                        {
                            distinguishedName = ldapPath.Substring(i + 1);
                        }

                        break;
                    }
                    else if (ldapPath[i] == '=')
                    {
                        // AD did not specify a domain server, just the distinguished name.
                        distinguishedName = ldapPath.Substring(ldapPrefix.Length);
                        break;
                    }
                }

                // Neither character was found, so everything after the prefix is taken.
                if (distinguishedName == null)
                {
                    distinguishedName = ldapPath.Substring(ldapPrefix.Length);
                }
            }
            else
            {
                distinguishedName = ldapPath;
            }

            return distinguishedName;
        }

        /// <summary>
        /// Joins the values from the first ",DC=" onward with dots, so
        /// "CN=U1,OU=Sales,DC=corp,DC=local" gives "corp.local". Returns null when no ",DC="
        /// appears, or when any later component lacks a value after its equals sign.
        /// </summary>
        public static string DomainNameFromDistinguishedName(string distinguishedName)
        {
            int indexOfDC = distinguishedName.IndexOf(",DC=");

            if (indexOfDC == -1)
            {
                return null;
            }

            // The +1 skips the leading comma, so the split yields "DC=corp" and "DC=local".
            string dc = distinguishedName.Substring(indexOfDC + 1);

            string[] dcValues = dc.Split(new char[] { ',' });

            StringBuilder domain = new StringBuilder();

            foreach (string value in dcValues)
            {
                int equalsPosition = value.IndexOf('=');

                if (equalsPosition == -1 || equalsPosition == value.Length - 1)
                {
                    return null;
                }

                domain.Append(value.Substring(equalsPosition + 1));
                domain.Append('.');
            }

            if (domain.Length > 0)
            {
                domain.Remove(domain.Length - 1, 1);
            }

            if (domain.Length == 0)
            {
                return null;
            }

            return domain.ToString();
        }

        /// <summary>
        /// Returns the first userCertificate value as the hex string from
        /// X509Certificate2.GetRawCertDataString, or null when the attribute is missing or holds no
        /// bytes. Bytes that do not parse as a certificate throw from the X509Certificate2
        /// constructor.
        /// </summary>
        public static string CertDataAsStringForUser(
            string domain,
            string adUserName,
            string adPassword,
            string distinguishedName)
        {
            string path = string.IsNullOrEmpty(domain) ?
                "LDAP://" + distinguishedName :
                string.Format("LDAP://{0}/{1}", domain, distinguishedName);

            DirectoryEntry entry = string.IsNullOrEmpty(adUserName) ?
                new DirectoryEntry(path) :
                new DirectoryEntry(path, adUserName, adPassword, AuthenticationTypes.Secure);

            byte[] certificateData = null;

            try
            {
                if (entry.Properties.Contains("userCertificate"))
                {
                    // A single stored value comes back as byte[], several come back as object[],
                    // and only the first of those is used.
                    certificateData = entry.Properties["userCertificate"].Value as byte[];

                    if (certificateData == null)
                    {
                        object[] values = entry.Properties["userCertificate"].Value as object[];

                        if (values != null && values.Count() > 0)
                        {
                            certificateData = values[0] as byte[];
                        }
                    }

                    if (certificateData != null)
                    {
                        X509Certificate2 cert = new X509Certificate2(certificateData);
                        return cert.GetRawCertDataString();
                    }
                }
                return null;

            }
            catch (DirectoryServicesCOMException dsComEx)
            {
                // Specifically return null when we get UnknownDirectoryServicesError
                if (dsComEx.ErrorCode == -2147016656)
                {
                    return null;
                }

                throw;
            }
            finally
            {
                entry.Dispose();
            }
        }
    }
}
