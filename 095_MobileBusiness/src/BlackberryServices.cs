/*
 * Wraps the SOAP clients of a smartphone management server reached over HTTPS at a given host
 * name. The core client is built on first use with basic authentication. Its password is sent as
 * given, but its user name is first encoded through the utility client after looking up the
 * matching authenticator. Constructors switch off Expect: 100-continue process-wide, and building
 * the core client registers a certificate check on the process-wide validation callback, so both
 * settings reach every HTTP connection in the process. VerifyCredentials exercises this whole
 * chain with one test call.
 */
namespace Mobile.Business {
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Security;
    using BES5API.BAA;
    using BES5API.BAA_util;
    using Mobile.Diagnostics;
    using Mobile.Public;
    using Mobile.Public.Configurations;
    using Mobile.Public.Profiles;
    
    public class BlackberryServices {
        private BAACoreClient _coreClient;
        private BAAUtilClient _utilityClient;
        private Credentials _credentials;
        private string _hostname;

        /// <summary>
        /// Read only when Core first builds its binding, so a change after that has no effect on an
        /// existing client.
        /// </summary>
        public int maxMessageSize = Int32.MaxValue; // arbitrarily big number for proof-of-concept

        public BlackberryServices(string hostname, Credentials credentials) {
            _hostname = hostname;
            _credentials = credentials;
            ServicePointManager.Expect100Continue = false;
        }

        /// <summary>
        /// Copies host and credentials but not the clients, so the new instance builds its own
        /// clients and encodes the user name again on first use.
        /// </summary>
        public BlackberryServices(BlackberryServices existingService) {
            _hostname = existingService._hostname;
            _credentials = existingService._credentials;
            ServicePointManager.Expect100Continue = false;
        }

        private static bool ValidateCertificate(
          object sender,
          X509Certificate certificate,
          X509Chain chain,
          SslPolicyErrors sslPolicyErrors) {
            // Accepts a server certificate only when the platform reported no policy errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        public BAACoreClient Core {
            get {
                if (_coreClient == null) {
                    // The callback is static, so this check is registered for the whole process,
                    // and only once however many core clients are built.
                    ServicePointManager.ServerCertificateValidationCallback = ((ServicePointManager.ServerCertificateValidationCallback - new RemoteCertificateValidationCallback(ValidateCertificate))
                                                                               + new RemoteCertificateValidationCallback(ValidateCertificate));
                    var wsHTTPBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
                    wsHTTPBinding.Security.Mode = BasicHttpSecurityMode.Transport;
                    wsHTTPBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                    wsHTTPBinding.MaxBufferSize = maxMessageSize;
                    wsHTTPBinding.MaxBufferPoolSize = maxMessageSize;
                    wsHTTPBinding.MaxReceivedMessageSize = maxMessageSize;
                    wsHTTPBinding.ReaderQuotas.MaxNameTableCharCount = 300000000;
                    _coreClient = new BAACoreClient(wsHTTPBinding, new EndpointAddress(string.Format("https://{0}/baaws/core/ws?wsdl", this._hostname)));
                    // The first read of Core makes utility service calls here, so network or
                    // authenticator errors from those calls surface on that first access.
                    _coreClient.ClientCredentials.UserName.UserName = GetEncodedUserName();
                    _coreClient.ClientCredentials.UserName.Password = _credentials.Password;
                }

                return _coreClient;
            }
        }

        public BAAUtilClient Utility {
            get {
                if (_utilityClient == null) {
                    // This binding uses transport security with default sizes and sets no client
                    // credentials.
                    _utilityClient = new BAAUtilClient(new BasicHttpBinding(BasicHttpSecurityMode.Transport), new EndpointAddress(String.Format("https://{0}/baaws/core/wsutil?wsdl", _hostname)));
                }

                return _utilityClient;
            }
        }
        
        /// <summary>
        /// Scans every authenticator returned for the en_US locale; when several share typeName,
        /// the last one wins. If none matches, it throws with the same message whatever name was
        /// requested.
        /// </summary>
        private Authenticator getAuthenticator(string typeName) {
            // Similar to the sample authenticationSample() function in the ServicesDemo MDM 5 samples, this function
            // uses the BAAUtilClient utility service's findAuthenticators function to find 
            // an authenticator matching the typeName.
            var authenticator = (Authenticator)null;
            findAuthenticators parameters = new findAuthenticators();
            parameters.locale = "en_US";
            var authenticators = Utility.findAuthenticators(parameters);
            for (int i = 0; i < authenticators.Length; i++) {
                if (authenticators[i].name.Equals(typeName)) {
                    authenticator = authenticators[i];
                }
            }

            if (authenticator == null) {
                throw new Exception("Could not find the AUTHENTICATOR_TYPE_PLUG_IN authenticator");
            }

            return authenticator;
        }

        private string GetEncodedUserName() {
            encodeUsername request = new encodeUsername();
            string userName = _credentials.UserName;
            Authenticator authenticator;
            var splitUsername = userName.Split(new char[] { '\\' });
            ExternalAuthenticatorTypesEnum domainType = new ExternalAuthenticatorTypesEnum();
            if (splitUsername.Count() == 2) {
                request.username = splitUsername[1]; // function bombs on strings of form DOMAIN\username
                request.domain = splitUsername[0];
                domainType.@enum = ExternalAuthenticatorTypesEnumType.AD;
                authenticator = getAuthenticator("Active Directory");
            } else {
                request.username = _credentials.UserName;
                domainType.@enum = ExternalAuthenticatorTypesEnumType.BAA;
                authenticator = getAuthenticator("BlackBerry Administration Service");
            }
           
            domainType.enumSpecified = true;
            request.type = domainType;
            request.type = authenticator.authenticatorType;
            request.identifier = authenticator.id;
            request.credentialType = "0"; // this is the password, as opposed to a private key, "1"
            encodeUsernameResponse response = Utility.encodeUsername(request);
            return response.returnValue;
        }

        /// <summary>
        /// The credentials' Domain field is used as the host name. Only endpoint-not-found and
        /// message security failures are logged and turned into false; other exceptions, including
        /// a missing authenticator, reach the caller.
        /// </summary>
        public static bool VerifyCredentials(Credentials credentials) {
            bool retVal = false;
            RollingLog.Log("BES5Handler:verifyCredentials: enter");
            var service = new BlackberryServices(credentials.Domain, credentials);
            var testResults = new test(); // Required dummy value

            try {
                service.Core.test(testResults);
                retVal = true;
            } catch (EndpointNotFoundException enfe) {
                RollingLog.Log("BES5Handler:verifyCredentials: \n{0}\n{1}", enfe.ToString(), enfe.Message);
            } catch (MessageSecurityException mse) {
                RollingLog.Log("BES5Handler:verifyCredentials: \n{0}\n{1}", mse.ToString(), mse.Message);
            } finally {
                CloseClient(service._coreClient);
                CloseClient(service._utilityClient);
            }

            RollingLog.Log("BES5Handler:verifyCredentials: end");
            return retVal;
        }

        private static void CloseClient(ICommunicationObject client) {
            if (client == null) {
                return;
            }

            try {
                if (client.State == CommunicationState.Faulted) {
                    client.Abort();
                } else {
                    client.Close();
                }
            } catch (Exception) {
                client.Abort();
            }
        }
    }
}
