using System;
using System.Security;
using Mobile.Public;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;

namespace Mobile.Business
{
    public class Exchange2010Credentials
    {
        /// <summary>
        /// This function will retrieve the Exchange credentials from a supportingData Dictionary
        /// and return an object containing these credentials.
        /// </summary>
        /// <param name="supportingData">Is a Dictionary containing Exchange Credential keys</param>
        /// <returns>An object containing the credentials</returns>
        public static Credentials GetExchangeCredentials(Dictionary<string, string> supportingData)
        {
            IMobileFactory factory = MobileFactory.Get();
            return GetExchangeCredentials(supportingData, factory.SecurityProvider);
        }

        /// <summary>
        /// This function will retrieve the Exchange credentials from a supportingData Dictionary
        /// and return an object containing these credentials.
        /// </summary>
        /// <param name="supportingData">Is a Dictionary containing Exchange Credential keys</param>
        /// <param name="securityProvider">Use an optional Security Provider</param>
        /// <returns>An object containing the credentials</returns>
        public static Credentials GetExchangeCredentials(Dictionary<string, string> supportingData, ISecurityProvider securityProvider)
        {
            Credentials retVal = new Credentials("", "", "", new SecureString());         

            if (supportingData.ContainsKey("Ex2010_ServerName"))
            {
                retVal.ServerName = supportingData["Ex2010_ServerName"];
            }

            if (supportingData.ContainsKey("Ex2010_UserDomain"))
            {
                retVal.Domain = supportingData["Ex2010_UserDomain"];
            }

            if (supportingData.ContainsKey("Ex2010_UserName"))
            {
                retVal.UserName = supportingData["Ex2010_UserName"];
            }

            if (supportingData.ContainsKey("Ex2010_Password"))
            {
                try
                {
                    retVal.SecurePassword = securityProvider.DecryptString(supportingData["Ex2010_Password"]);
                }
                catch (Exception)
                {
                    // Don't want to barf if we can't decrypt the password
                    // so catch everything here.
                }
            }

            return retVal;
        }

        /// <summary>
        /// This estabishes a standard way to retrieve the Exchange 2010 credentials from the SupportingData
        /// table in the Command Database.  This function retrieves the data from the table then returns an
        /// object containing all of these fields.
        /// </summary>
        /// <returns>An object containing the credentials</returns>
        public static Credentials GetExchangeCredentials()
        {            
            IMobileFactory factory = MobileFactory.Get();
            return GetExchangeCredentials(factory.SecurityProvider);
        }

        /// <summary>
        /// This estabishes a standard way to retrieve the Exchange 2010 credentials from the SupportingData
        /// table in the Command Database.  This function retrieves the data from the table then returns an
        /// object containing all of these fields.
        /// </summary>
        /// <param name="securityProvider">Use an optional Security Provider</param>
        /// <returns>An object containing the credentials</returns>
        public static Credentials GetExchangeCredentials(ISecurityProvider securityProvider)
        {
            IMobileFactory factory = MobileFactory.Get();
            Dictionary<string, string> supportingData = factory.CommandDb.GetSupportingData();

            return GetExchangeCredentials(supportingData, securityProvider);
        }

        /// <summary>
        /// This function is used to split the UserName and UserDomain.
        /// </summary>
        /// <param name="userNamePlusDomain">Is the userName with the domain.</param>
        /// <param name="userName">contains the userName without the domain.</param>
        /// <param name="domain">contains the domain.</param>
        /// <remarks>Local account are usually just 'Administrator'</remarks>
        /// <remarks>Domain accounts are usually 'MyDomain\MyUser'</remarks>
        private static void SplitUserName(string userNamePlusDomain, out string userName, out string domain)
        {
            string[] parsedInput = userNamePlusDomain.Split('\\');

            if (parsedInput.Length == 2)
            {
                domain = parsedInput[0];
                userName = parsedInput[1];
            }
            else
            {
                domain = "";
                userName = userNamePlusDomain;
            }
        }

        /// <summary>
        /// This function is used to store the Exchange 2010 credentials in the Command Database.
        /// It will strip the userName and Userdomain then proceed to store them in the Command Database.
        /// </summary>
        /// <param name="serverName">The name of the CAS server that contains the powershell used to
        /// communicate to the rest of Exchange 2010.</param>
        /// <param name="userName">The Exchange 2010 user must have privileges to WipeMobilDevice and
        /// GetMobileDeviceStatistics on the organization.</param>
        /// <param name="password">The AD user password.</param>
        /// <remarks>Local account are usually just 'Administrator'</remarks>
        /// <remarks>Domain accounts are usually 'MyDomain\MyUser'</remarks>
        /// <remarks>If the userName is supplied without the domain, the domain is stored empty.</remarks>
        public static void StoreExchangeCredentials(string serverName, string userName, string password)
        {
            IMobileFactory factory = MobileFactory.Get();
            StoreExchangeCredentials(serverName, userName, password, factory.SecurityProvider);
        }

        /// <summary>
        /// This function is used to store the Exchange 2010 credentials in the Command Database.
        /// It will strip the userName and Userdomain then proceed to store them in the Command Database.
        /// </summary>
        /// <param name="serverName">The name of the CAS server that contains the powershell used to
        /// communicate to the rest of Exchange 2010.</param>
        /// <param name="userName">The Exchange 2010 user must have privileges to WipeMobilDevice and
        /// GetMobileDeviceStatistics on the organization.</param>
        /// <param name="password">The AD user password.</param>
        /// <param name="securityProvider">Use an optional Security Provider</param>
        /// <remarks>Local account are usually just 'Administrator'</remarks>
        /// <remarks>Domain accounts are usually 'MyDomain\MyUser'</remarks>
        /// <remarks>If the userName is supplied without the domain, the domain is stored empty.</remarks>
        public static void StoreExchangeCredentials(string serverName, string userName, string password, ISecurityProvider securityProvider)
        {
            IMobileFactory factory = MobileFactory.Get();
            factory.CommandDb.InsertSupportingData("Ex2010_ServerName", serverName);

            string userNameNoDomain;
            string userDomain;
            SplitUserName(userName, out userNameNoDomain, out userDomain);
                        
            factory.CommandDb.InsertSupportingData("Ex2010_UserName", userNameNoDomain);
            factory.CommandDb.InsertSupportingData("Ex2010_UserDomain", userDomain);

            SecureString securePasswrod = password.ToSecureString();            
            string encPassword = securityProvider.EncryptSecureString(securePasswrod);

            factory.CommandDb.InsertSupportingData("Ex2010_Password", encPassword);
        }

        /// <summary>
        /// This function will try to authenticate to the Exchange 2010 PowerShell on the CAS server
        /// using the credentials supplied.  If the authentication is successful, then the function
        /// returns true.  Otherwise the function returns false.
        /// </summary>
        /// <param name="credentials">The credential is an object containing all of the necessary
        /// settings required to authenticate.</param>
        /// <returns>true for success otherwise false.</returns>
        public static bool ValidateExchangeCredentials(Credentials credentials)
        {
            return ValidateExchangeCredentials(credentials.ServerName, credentials.CombinedUserName, credentials.SecurePassword);
        }

        /// <summary>
        /// This function will try to authenticate to the Exchange 2010 PowerShell on the CAS server
        /// using the credentials supplied.  If the authentication is successful, then the function
        /// returns true.  Otherwise the function returns false.
        /// </summary>
        /// <param name="serverName">The name of the CAS server that contains the powershell used to
        /// communicate to the rest of Exchange 2010.</param>
        /// <param name="userName">The Exchange 2010 user must have privileges to WipeMobilDevice and
        /// GetMobileDeviceStatistics on the organization.</param>
        /// <param name="password">The AD user password.</param>
        /// <returns>true for success otherwise false.</returns>
        public static bool ValidateExchangeCredentials(string serverName, string userName, SecureString password)
        {
            try
            {
                string connectionUrl = string.Format("http://{0}/powershell?serializationLevel=Full", serverName);
                Uri connectionUri = new Uri(connectionUrl);

                bool isHttps = (connectionUri.HostNameType == UriHostNameType.IPv4) || (connectionUri.HostNameType == UriHostNameType.IPv6);

                if (isHttps)
                {
                    // overwrite http with https
                    connectionUrl = string.Format("https://{0}/powershell?serializationLevel=Full", serverName);
                    connectionUri = new Uri(connectionUrl);
                }

                PSCredential pscreds = new PSCredential(userName, password);

                Runspace runspace = null;

                try
                {
                    WSManConnectionInfo connectionInfo = new WSManConnectionInfo(connectionUri, "http://schemas.microsoft.com/powershell/Microsoft.Exchange", pscreds);

                    connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Kerberos;

                    if (isHttps)
                        connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Negotiate;

                    runspace = RunspaceFactory.CreateRunspace(connectionInfo);
                    runspace.Open();
                    runspace.Close();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    if (runspace != null)
                        runspace.Dispose();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
