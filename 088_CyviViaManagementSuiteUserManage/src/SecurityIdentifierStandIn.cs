// Under Mono, SecurityIdentifier.Translate names only well-known SIDs and throws
// IdentityNotMappedException for every other, where Windows asks the domain. This part's
// SecurityIdentifier (a global alias, as OleDbStandIn.cs does for OleDb) asks the directories the
// console knows (061's DirectoryManager, loaded as LDConsoleUser loads it) for the others.
global using SecurityIdentifier = CyviVia.ManagementSuite.UserManagement.Business.DirectorySecurityIdentifier;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    public sealed class DirectorySecurityIdentifier
    {
        private readonly System.Security.Principal.SecurityIdentifier _sid;

        public DirectorySecurityIdentifier(string sddlForm)
        {
            _sid = new System.Security.Principal.SecurityIdentifier(sddlForm);
        }

        private DirectorySecurityIdentifier(System.Security.Principal.SecurityIdentifier sid)
        {
            _sid = sid;
        }

        public static implicit operator DirectorySecurityIdentifier(System.Security.Principal.SecurityIdentifier sid)
        {
            return sid == null ? null : new DirectorySecurityIdentifier(sid);
        }

        public string Value { get { return _sid.Value; } }

        public override string ToString() { return _sid.ToString(); }

        /// <summary>
        /// The framework's answer where it has one; else, for an account name, the directory's:
        /// DOMAIN\account, the NetBIOS name of the directory that holds the SID and its SAM
        /// account name.
        /// </summary>
        public IdentityReference Translate(Type targetType)
        {
            try
            {
                return _sid.Translate(targetType);
            }
            catch (IdentityNotMappedException) when (targetType == typeof(NTAccount))
            {
                string name = DirectoryAccountName(_sid.Value);
                if (name == null) throw;
                return new NTAccount(name);
            }
        }

        private static string DirectoryAccountName(string sid)
        {
            Assembly business = Assembly.LoadFile(Path.Combine(DB.SetupPath, "directorymanager.Business.dll"));
            Type managerType = business.GetType("CyviVia.DirectoryService.Business.DirectoryManager");
            MethodInfo find = managerType.GetMethods().First(m => m.Name == "GetPrincipal" && m.GetParameters().Length == 3
                && m.GetParameters()[2].ParameterType == typeof(bool));
            using (IDisposable manager = (IDisposable)Activator.CreateInstance(managerType))
            {
                object principal = find.Invoke(manager, new object[] { sid, Enum.Parse(find.GetParameters()[1].ParameterType, "Sid"), false });
                if (principal == null) return null;
                string account = (string)principal.GetType().GetProperty("SamAccountName").GetValue(principal, null);
                object context = principal.GetType().GetProperty("Context").GetValue(principal, null);
                string server = (string)context.GetType().GetProperty("Name").GetValue(context, null);
                string domain = (string)managerType.GetMethod("GetDomainNetBIOSName").Invoke(manager, new object[] { "LDAP://" + server });
                return string.IsNullOrEmpty(domain) ? account : domain + "\\" + account;
            }
        }
    }
}
