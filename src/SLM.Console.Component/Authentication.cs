/*
 * Sign-in of the SLM console: the credentials it holds, the console user's session and rights, and
 * the fault a refused sign-in carries. The console user and rights are read through 027's data.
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
    using System.Data;
    using CyviVia.ManagementSuite.Console.Database.Authentication;
    using global::SLM.DAO;
    using global::SLM.DAO.Tables;

    /// <summary>
    /// Signs the console user in against the ConsoleUser table and answers what the user may do:
    /// the administrator rights (all bits) edit, any known user views; a user without scope rows sees all machines.
    /// </summary>
    public class AuthenticationComponent
    {
        private const int AdminRights = 2147483647;
        private static readonly AuthenticationComponent _instance = new AuthenticationComponent();
        private DataRow _user;

        public static AuthenticationComponent GetAuthenticationComponent() { return _instance; }

        public UserConnection Authenticate(string userName, string password, string clientNonce, string authenticationType)
        {
            _user = BaseDAO.Database.ExecuteRow(string.Format("select {0}, {1} from {2} where {3} = ?", ConsoleUserTable.ConsoleUser_Idn, ConsoleUserTable.Rights,
                ConsoleUserTable.TableName, ConsoleUserTable.UserName), new object[] { userName });
            if (_user == null)
                throw new UnauthorizedAccessException("Unknown console user " + userName);
            return new UserConnection(Guid.NewGuid().ToString("N"));
        }

        private bool IsAdministrator
        {
            get { return _user != null && BaseDAO.OptionalInt(_user[ConsoleUserTable.Rights]) == AdminRights; }
        }

        public bool SlmCanEdit() { return IsAdministrator; }
        public bool SlmCanView() { return _user != null; }
        public bool PublicDeviceGroupsCanEdit() { return IsAdministrator; }

        public bool UserHasAllMachinesScope()
        {
            if (_user == null) return false;
            return Convert.ToInt32(BaseDAO.Database.ExecuteScalar(string.Format("select count(*) from {0} where {1} = ?", ConsoleUserScopeTable.TableName, ConsoleUserScopeTable.ConsoleUser_Idn),
                new object[] { _user[ConsoleUserTable.ConsoleUser_Idn] })) == 0;
        }
    }
}
