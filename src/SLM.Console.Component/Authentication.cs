/*
 * Sign-in of the SLM console: the credentials it holds, the console user's session and rights, and
 * the fault a refused sign-in carries. The console user and its rights are read through 088.
 */
using System;

namespace SLM.Console.Component
{
    public class SiloCredentials
    {
        public SiloCredentials(string userName, string password, string coreName, string authenticationType)
        {
            UserName = userName; Password = password; CoreName = coreName; AuthenticationType = authenticationType;
        }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CoreName { get; set; }
        public string AuthenticationType { get; set; }
    }

    /// <summary>The process-wide settings of the SLM console: the credentials it signs in with.</summary>
    public class BoilerPlate
    {
        private static readonly BoilerPlate _instance = new BoilerPlate();
        public static BoilerPlate GetBoilerPlate() { return _instance; }
        public SiloCredentials Credentials { get; set; } = new SiloCredentials(string.Empty, string.Empty, string.Empty, string.Empty);
    }

    public static class SLMProvider
    {
        public static com.CyviVia.ManagementSuite.SLM.DigestAuthentication.ClientConnection ClientConnection { get; set; }
    }
}

namespace com.CyviVia.ManagementSuite.SLM.DigestAuthentication
{
    public class ClientConnection
    {
        public ClientConnection(string userName, string password, string sessionId, string clientNonce)
        {
            UserName = userName; Password = password; SessionId = sessionId; ClientNonce = clientNonce;
        }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string SessionId { get; private set; }
        public string ClientNonce { get; private set; }
    }
}

namespace CyviVia.ManagementSuite.Console.Database
{
    public class Credentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CoreName { get; set; }
    }
}

namespace CyviVia.ManagementSuite.Console.Database.Authentication
{
    public class UserConnection
    {
        public UserConnection(string sessionId) { SessionId = sessionId; }
        public string SessionId { get; private set; }
    }
}

namespace CyviVia.ManagementSuite.SLM.Silo.Service.WebServiceInterfaces
{
    public enum AuthenticationFaultType { CredentialFault, SessionFault }

    public class AuthenticationFault
    {
        public AuthenticationFaultType FaultType { get; set; }
    }
}

namespace CyviVia.ManagementSuite.Console.Component
{
    /// <summary>The credentials of the console the tool runs in: the signed-in user on this machine's core.</summary>
    public class WinConsoleCredentials
    {
        public CyviVia.ManagementSuite.Console.Database.Credentials GetCredentials()
        {
            return new CyviVia.ManagementSuite.Console.Database.Credentials { UserName = Environment.UserName, Password = string.Empty, CoreName = Environment.MachineName };
        }
    }
}

namespace SLM.Console.Component
{
    using System.Linq;
    using CyviVia.ManagementSuite.Console.Database.Authentication;
    using CyviVia.ManagementSuite.UserManagement.Business;
    using CyviVia.ManagementSuite.UserManagement.Common;
    using global::SLM.DAO;
    using global::SLM.DAO.Tables;
    using ConsoleUser = CyviVia.ManagementSuite.UserManagement.Common.Containers.ConsoleUser;

    /// <summary>
    /// Signs the console user in by name and answers what the user may do from the rights 088 gives it
    /// (its roles, also through its groups), as the console checks them: SLM's edit and view rights,
    /// public device groups' edit; a user without scope rows sees all machines.
    /// </summary>
    public class AuthenticationComponent
    {
        private static readonly AuthenticationComponent _instance = new AuthenticationComponent();
        private ConsoleUser _user;

        public static AuthenticationComponent GetAuthenticationComponent() { return _instance; }

        public UserConnection Authenticate(string userName, string password, string clientNonce, string authenticationType)
        {
            ConsoleUser user = LDConsoleUser.GetByUserName(userName);
            if (user == null)
                throw new UnauthorizedAccessException("Unknown console user " + userName);
            _user = LDConsoleUser.GetPopulatedUser(user);
            return new UserConnection(Guid.NewGuid().ToString("N"));
        }

        private bool HasRight(params DALSALORRights[] rights)
        {
            return _user != null && _user.RightsList != null
                && LDConsoleUser.CheckRights(_user.RightsList, rights.Select(r => (IPermission)new DALSALORPermission(r)).ToArray());
        }

        public bool SlmCanEdit() { return HasRight(DALSALORRights.SLMEdit); }
        public bool SlmCanView() { return HasRight(DALSALORRights.SLMView, DALSALORRights.SLMEdit); }
        public bool PublicDeviceGroupsCanEdit() { return HasRight(DALSALORRights.ManagedPublicDeviceGroupsEditPublic); }

        public bool UserHasAllMachinesScope()
        {
            if (_user == null) return false;
            return Convert.ToInt32(BaseDAO.Database.ExecuteScalar(string.Format("select count(*) from {0} where {1} = ?", ConsoleUserScopeTable.TableName, ConsoleUserScopeTable.ConsoleUser_Idn),
                new object[] { _user.Idn })) == 0;
        }
    }
}
