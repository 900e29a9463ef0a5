#region using
using System;
using Mobile.Public;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
#endregion

namespace Mobile.Business
{
    public class Exchange2007Credentials
    {
        public enum LogonProvider
        {
            LOGON32_PROVIDER_DEFAULT = 0
        }

        public enum LogonType
        {
            LOGON32_LOGON_INTERACTIVE = 2,
            LOGON32_LOGON_NETWORK = 3,
            LOGON32_LOGON_BATCH = 4,
            LOGON32_LOGON_SERVICE = 5,
            LOGON32_LOGON_UNLOCK = 7,
            LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
            LOGON32_LOGON_NEW_CREDENTIALS = 9
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, Int32 dwLogonType, Int32 dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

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
            Credentials retVal = new Credentials("", "", "", new System.Security.SecureString());

            if (supportingData.ContainsKey("Ex2007_RunAsDomain"))
            {
                retVal.Domain = supportingData["Ex2007_RunAsDomain"];
            }

            if (supportingData.ContainsKey("Ex2007_RunAsUserName"))
            {
                retVal.UserName = supportingData["Ex2007_RunAsUserName"];

                //Verify that the user name returned is empty so that there is no need to continue.
                if (retVal.UserName.CompareTo("") == 0)
                {
                    return retVal;
                }
            }

            if (supportingData.ContainsKey("Ex2007_RunAsPassword"))
            {
              try
              {
                  retVal.SecurePassword = securityProvider.DecryptString(supportingData["Ex2007_RunAsPassword"]);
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
        /// This estabishes a standard way to retrieve the Exchange 2007 credentials from the SupportingData
        /// table in the Command Database.  This function retrieves the data from the table then returns an
        /// object containing all of these fields.
        /// </summary>
        /// <returns>An object containing the credentials</returns>
        public static Credentials GetExchangeCredentials()
        {
            IMobileFactory factory = MobileFactory.Get();
            Dictionary<string, string> supportingData = factory.CommandDb.GetSupportingData();

            return GetExchangeCredentials(supportingData, factory.SecurityProvider);
        }

        /// <summary>
        /// This function is used to split the UserName and UserDomain.
        /// </summary>
        /// <param name="userNamePlusDomain">Is the userName with the domain.</param>
        /// <param name="userName">contains the userName without the domain.</param>
        /// <param name="domain">contains the domain.</param>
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
        /// This function is used to store the Exchange 2007 credentials in the Command Database.
        /// It will strip the userName and Userdomain then proceed to store them in the Command Database.
        /// </summary>
        /// <param name="userName">Is the Exchange Admin userName it can be stored as userName only for
        /// local system accounts or domain\userName.</param>
        /// <param name="password">Is the password associated with the Exchange Admin user.</param>
        /// <remarks>Local account are usually just 'Administrator'</remarks>
        /// <remarks>Domain accounts are usually 'MyDomain\MyUser'</remarks>
        public static void StoreExchangeCredentials(string userName, string password)
        {
            IMobileFactory factory = MobileFactory.Get();

            string user;
            string domain;
            SplitUserName(userName, out user, out domain);
            factory.CommandDb.InsertSupportingData("Ex2007_RunAsUserName", user);
            factory.CommandDb.InsertSupportingData("Ex2007_RunAsDomain", domain);

            System.Security.SecureString secureString = password.ToSecureString();
            string encryptedPassword = factory.SecurityProvider.EncryptSecureString(secureString);
            factory.CommandDb.InsertSupportingData("Ex2007_RunAsPassword", encryptedPassword);
        }

        /// <summary>
        /// This function will try to authenticate with the credentials supplied.
        /// If the authentication is successful, then the function returns true.
        /// Otherwise the function returns false.
        /// </summary>
        /// <param name="userName">Is the user name password to validate.</param>
        /// <param name="password">Is the password for the user name.</param>
        /// <returns>true for success otherwise false.</returns>
        public static bool ValidateLogonUser(string userName, string password)
        {
            IntPtr phToken = IntPtr.Zero;

            string user;
            string domain;
            SplitUserName(userName, out user, out domain);
            if (LogonUser(user, domain, password, 2, 0, out phToken) != true)
            {
                return false;
            }

            CloseHandle(phToken);
            return true;
        }

        /// <summary>
        /// This function will try to authenticate with the credentials supplied.
        /// If the authentication is successful, then the function returns true.
        /// Otherwise the function returns false.
        /// </summary>
        /// <param name="credentials">The credential is an object containing all of the necessary
        /// settings required to authenticate.</param>
        /// <returns>true for success otherwise false.</returns>
        public static bool ValidateExchangeCredentials(Credentials credentials)
        {
            bool retVal = false;

            retVal = ValidateExchangeCredentials(credentials.CombinedUserName, credentials.Password);

            return retVal;
        }

        /// <summary>
        /// This function will try to authenticate with the credentials supplied.
        /// If the authentication is successful, then the function returns true.
        /// Otherwise the function returns false.
        /// </summary>
        /// <param name="userName">Is the user name password to validate.</param>
        /// <param name="password">Is the password for the user name.</param>
        /// <returns>true for success otherwise false.</returns>
        public static bool ValidateExchangeCredentials(string userName, string password)
        {
            if (!ValidateLogonUser(userName, password))
            {
                return false;
            }

            return true;
        }
    }
}
