/*
 * Keeps BlackBerry server credentials in the command database's supporting-data table and checks
 * credentials against a server. Each server gets one XML entry under a key that starts with
 * BESCredentials. Storing encrypts each SecureString password into the Password text with a
 * security provider, serializes the Credentials with XmlStringizer and writes it under a key built
 * from the server name. Reading walks every supporting-data key that holds the prefix, tries the
 * current XML format, falls back to an older Credentials/Domain/UserName/Password layout, and
 * decrypts the password back into a SecureString. The shorter overloads get the factory from
 * MobileFactory.Get and pass on to the overloads that take data and a provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Xml;
using System.Security;
using System.Net.NetworkInformation;
using Mobile.Public;
using Mobile.Business;
using Mobile.Business.Database;
using System.Management.Automation;                                         
using System.Management.Automation.Runspaces;

namespace Mobile.Business
{
    // These are accessor methods to get the credential used to 
    // authenticate with BES in the middle tier.
    public static class BESCredentials
    {

        #region Private Variables

        /// <summary>
        /// Prefix shared by every stored key: GetBESKey prepends it and IsBESCredentialKey searches
        /// for it. Changing it means entries already saved under the old prefix are no longer read
        /// or matched.
        /// </summary>
        private const string BESCredentialKeyId = "BESCredentials";

        #endregion Private Variables

        #region Private Methods

        /// <summary>
        /// Builds the supporting-data key for one server: name "bes01" gives
        /// "BESCredentials_bes01". A null name is formatted as empty and gives "BESCredentials_".
        /// </summary>
        private static string GetBESKey(string name)
        {
            string bes_key = string.Empty;
            bes_key = string.Format("{0}_{1}", BESCredentialKeyId, name);

            return bes_key;
        }

        /// <summary>
        /// Matches a key that holds the prefix anywhere, using a case-sensitive ordinal search:
        /// "BESCredentials_bes01" matches and "bescredentials_bes01" does not. A null key throws
        /// NullReferenceException.
        /// </summary>
        private static bool IsBESCredentialKey(string key)
        {
            bool isBESKey = false;

            if (key.Contains(BESCredentialKeyId))
            {
                isBESKey = true;
            }
            return (isBESKey);
        }

        #endregion Private Methods
       
        /// <summary>
        /// Reads every entry from the configured command database and decrypts with the factory's
        /// security provider.
        /// </summary>
        public static Credentials[] GetBESCredentials()
        {
            IMobileFactory factory = MobileFactory.Get();
            return GetBESCredentials(factory.SecurityProvider);
        }

        /// <summary>
        /// Parses supporting data the caller has already loaded, so no database read happens here;
        /// decryption still uses the factory's provider.
        /// </summary>
        public static Credentials[] GetBESCredentials(Dictionary<string, string> supportingData)
        {
            IMobileFactory factory = MobileFactory.Get();
            return GetBESCredentials(supportingData, factory.SecurityProvider);
        }          

        /*
        This method is used for backwards compatibility with config Store DB,
        where a different type of credential string was supplied and stored 
        by the UI and the backend Config Store.
        */
        private static Credentials deserializeOldCredentials(string document, ISecurityProvider securityProvider)
        {
            Credentials cred = null;
            if (document != null)
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops LoadXml from fetching any external DTD or entity the
                // text refers to. Malformed text makes LoadXml throw, and this method does not
                // catch that exception.
                doc.XmlResolver = null;
                doc.LoadXml(document);

                string domain = string.Empty;
                string userName = string.Empty;
                string password = string.Empty;
                // Enumerating the document visits only its top-level nodes. Fields are therefore
                // read only when the root element is named Credentials and they are its direct
                // children, and a repeated child overwrites the earlier value.
                foreach (XmlNode node in doc)
                {
                    if (node.Name == "Credentials")
                    {
                        foreach (XmlNode childNode in node)
                        {
                            if (childNode.Name == "Domain")
                            {
                                domain = childNode.InnerText;
                            }
                            else if (childNode.Name == "UserName")
                            {
                                userName = childNode.InnerText;
                            }
                            else if (childNode.Name == "Password")
                            {
                                password = childNode.InnerText;
                            }
                        }
                    }
                }

                // All three fields must be non-empty; an entry that lacks any of them yields null,
                // and the caller leaves it out.
                if (domain != null && domain != string.Empty &&
                               userName != null && userName != string.Empty &&
                               password != null && password != string.Empty)
                {
                    var securePassword = new SecureString();
                    // The domain is passed as both of the first two constructor arguments, and the
                    // password starts as an empty SecureString.
                    cred = new Credentials(domain, domain, userName, securePassword);
                    try
                    {
                        // The Password element holds encrypted text. If decryption throws, the
                        // credential is still returned, holding the empty SecureString.
                        cred.SecurePassword = securityProvider.DecryptString(password);
                    }
                    catch (Exception) { }
                }
            }

            return cred;
        }

        /// <summary>
        /// Retrieves all credentials stored as supporting data in the command database
        /// </summary>
        /// <param name="supportingData">Dictionary of data retrieved from the supporting data command db in configstore</param>
        /// <param name="securityProvider">Security provider used to decrypt and encrypt the password within the credentials</param>
        /// <returns></returns>
        public static Credentials[] GetBESCredentials(Dictionary<string, string> supportingData, ISecurityProvider securityProvider)
        {
            // each of these strings is a serialized credential
            var result = new List<Credentials>();

            // Iterates a copy of the keys. A null dictionary throws here, and an empty one yields
            // an empty array.
            foreach (string key in supportingData.Keys.ToArray())
            {
                if (IsBESCredentialKey(key))
                {
                    string document = supportingData[key];
                    if (document != null)
                    {
                        // fall-back mechanism for backwards compatibility with the old
                        // configstore db
                        Credentials credentials = null;
                        try
                        {
                            // Entries in the current format are whole serialized Credentials. An
                            // entry whose ServerName is null or empty is parsed again as the old
                            // layout, and so is any text the serializer rejects.
                            credentials = XmlStringizer.Deserialize<Mobile.Public.Credentials>(document);
                            if (credentials.ServerName == null || credentials.ServerName == string.Empty)
                            {
                                credentials = deserializeOldCredentials(document, securityProvider);
                            }
                        }
                        catch (Exception)
                        {
                            // If the old-format parser throws inside this handler, that exception
                            // is not caught and leaves the method.
                            credentials = deserializeOldCredentials(document, securityProvider);
                        }

                        // Null here means the old-format parse found an entry with a missing or
                        // empty field, so that entry is skipped.
                        if (credentials != null)
                        {
                            try
                            {
                                // Decrypts the stored Password text into SecurePassword for
                                // entries of both formats. A failure is ignored, and the
                                // credential is still added with whatever SecurePassword it
                                // already had.
                                credentials.SecurePassword = securityProvider.DecryptString(credentials.Password);
                            }
                            catch (Exception) { }

                            result.Add(credentials);
                        }
                    }
                }
            }

            return result.ToArray();
        }
            
        /// <summary>
        /// Loads every supporting-data entry, BES or not, and leaves it to the shared overload to
        /// filter by key.
        /// </summary>
        public static Credentials[] GetBESCredentials(ISecurityProvider securityProvider)
        {
            IMobileFactory factory = MobileFactory.Get();

            // Get the serialized cedential string array stored in the db.            
            Dictionary<string, string> supportingData = factory.CommandDb.GetSupportingData();
            // The caller's provider is used for decryption; the factory is used only to reach the
            // command database.
            return GetBESCredentials(supportingData, securityProvider); 
 
        } // GetBESCredentials()                                       

        /// <summary>
        /// Stores the credentials as supporting data in the database
        /// </summary>
        /// <param name="Creds">The credentials to save in the database</param>
        public static void StoreBESCredentials(Credentials[] Creds)
        {
            // Uses a new Mobile.Business.SecurityProvider instead of the factory's
            // SecurityProvider property, which the read overloads use.
            StoreBESCredentials(Creds, new Mobile.Business.SecurityProvider());
        }

        /// <summary>
        /// Store the credentials to the local database as supporting data.
        /// </summary>
        /// <param name="Creds">The credentials to save in the database</param>
        public static void StoreBESCredentials(Credentials[] Creds, ISecurityProvider securityProvider)
        {
            // Store the credentials
            if (Creds != null && securityProvider != null)
            {
                // When either the array or the provider is null, the call does nothing and raises
                // no error.
                IMobileFactory factory = MobileFactory.Get();
                
                // Each credential is changed in place: its Password is overwritten with the
                // encrypted form of SecurePassword before serializing, so the caller's objects
                // hold the encrypted text afterward. A null array element throws.
                foreach (var cred in Creds)            
                {                  
                    cred.Password = securityProvider.EncryptSecureString(cred.SecurePassword);
                    var serializedString = XmlStringizer.Serialize<Credentials>(cred);
                    if (serializedString != null)
                    {
                        // Entries are keyed by ServerName, so two credentials with the same server
                        // name, such as "bes01", both write to "BESCredentials_bes01".
                        factory.CommandDb.InsertSupportingData(GetBESKey(cred.ServerName), serializedString);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the current credentials through the parameterless GetBESCredentials, then deletes
        /// one key per credential, building each key from its ServerName with GetBESKey.
        /// </summary>
        public static void DeleteAllBESCredentials()
        {
            IMobileFactory factory = MobileFactory.Get();

            // Get the serialized cedential string array stored in the db            
            Credentials[] credentials = GetBESCredentials();

            foreach (var cred in credentials)
            {
                factory.CommandDb.DeleteSupportingData(GetBESKey(cred.ServerName));
            }
        }

        // Validate BES5 credentials
        public static bool ValidateCredentials(Credentials credentials)
        {
            bool bValidCreds = false;
            
            // Passes the check to BlackberryServices.VerifyCredentials and returns its answer
            // unchanged.
            bValidCreds = Mobile.Business.BlackberryServices.VerifyCredentials(credentials);

            return bValidCreds;
                
        }
    
        // Validate BES5 credentials
        public static bool ValidateCredentials(string serverName, string userName, SecureString password)
        {           
            var uri = string.Format("https://{0}/baaws/core/ws?wsdl", serverName);
            HttpWebRequest request;                     

            try
            {
                // The request only checks that the server answers; the response is not read. Any
                // exception returns false before the user is checked. This includes the
                // WebException that GetResponse throws for an HTTP error status such as 401.
                request = (HttpWebRequest)WebRequest.Create(uri);    
                HttpWebResponse response =
                    (HttpWebResponse)request.GetResponse();
                response.Close();
            }
            catch (Exception)
            {   
                // Get a 401 response from the BES server.
                return false;
            }  

            // The password is converted with ToUnsecureString only after the probe has succeeded.
            string unsecurePass = password.ToUnsecureString();

            // The result depends only on Exchange2007Credentials.ValidateLogonUser for this user
            // name and password; the server takes no part beyond the probe.
            if (Exchange2007Credentials.ValidateLogonUser(userName, unsecurePass))
                return true;
            return false;
        }

    } // End Class
} // End Namespace
