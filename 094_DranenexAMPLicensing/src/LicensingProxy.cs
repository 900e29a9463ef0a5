/*
 * Wraps a remote licensing service in blocking method calls. Each public operation puts its
 * arguments into a request element, wraps that in a SOAP envelope, posts it over HTTP and returns
 * the text of the first "out" element in the reply. Authenticate or AuthenticateCert must run
 * first: they keep the credentials and the returned session id, and later licensing calls send
 * that id in a WS-Security header. When the service reports an expired session,
 * DoAMPLicensingRequest logs in again with the stored credentials and retries once. The instance
 * is the lock for every public call, and a shared flag tells SendSoapRequest when to use the long
 * activation timeout.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace Dranenex.AMP.Licensing
{
    /// <summary>
    /// Each public operation locks on this instance. A nested call made while recovering a session,
    /// such as Authenticate inside DoAMPLicensingRequest, takes the same monitor again. Monitors
    /// are reentrant, so that nested call does not deadlock.
    /// </summary>
    public class LicensingProxy : ILicensingProxy
    {
        public const int AllowOverAllocation = 1;

        /// <summary>
        /// Set by Authenticate before it sends anything, so a failed attempt still leaves these
        /// values behind. ReEstablishSession uses this pair first when both are non-null.
        /// </summary>
        private string authenUserName;
        private string authenPassword;
        /// <summary>
        /// Base64 certificate set by AuthenticateCert. ReEstablishSession falls back to it only
        /// when the user name or password is missing.
        /// </summary>
        private string authenCertificate;
        /// <summary>
        /// Session id taken from a successful authentication reply by GetSessionID and set back to
        /// null by an unsuccessful one. BuildSoapRequest adds the security header only while this
        /// value is non-null.
        /// </summary>
        private string authenToken;

        /// <summary>
        /// The default ends in a slash and the relative service paths below have none at the start.
        /// A replacement host value must therefore keep its trailing slash, or the joined endpoints
        /// run the host and the path together.
        /// </summary>
        private string _baseAmpHostURL = "https://localhost:8092/";
        /// <summary>
        /// There is no validation. Each endpoint property reads this value every time it is used,
        /// so a new value takes effect on the next request.
        /// </summary>
        public string baseAmpHostURL
        {
            get
            {
                return _baseAmpHostURL;
            }
            set
            {
                _baseAmpHostURL = value;
            }
        }

        private const string _authenticationServiceURL = "authenticate/";
        /// <summary>
        /// Built on each read from the current base URL. Authenticate, AuthenticateCert and
        /// callAuthenticateRecursively send to this endpoint.
        /// </summary>
        public string authenticationServiceURL
        {
            get
            {
                return baseAmpHostURL + _authenticationServiceURL;
            }
        }

        private const string _licensingServiceURL = "LicensingService/";
        /// <summary>
        /// Built on each read. DoSoapRequest sends all licensing operations to this endpoint.
        /// </summary>
        public string licensingServiceServiceURL
        {
            get
            {
                return baseAmpHostURL + _licensingServiceURL;
            }
        }

        private const string _registryServiceURL = "registry/";
        /// <summary>
        /// Built on each read. Only the isAMPReady probe in isAmpAvailable uses this endpoint.
        /// </summary>
        public string registryServiceURL
        {
            get
            {
                return baseAmpHostURL + _registryServiceURL;
            }
        }

        /// <summary>
        /// Logs in with a base64 certificate. It waits for the service through checkAmp, then sends
        /// authenticateCert with up to 26 retries through callAuthenticateRecursively. It returns
        /// false for a fault string in the reply; otherwise it returns GetSessionID's verdict,
        /// which also sets or clears authenToken.
        /// </summary>
        public bool AuthenticateCert(string base64Certificate)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "Certificate" };
                paramValues = new string[] { base64Certificate };

                // Stored before the attempt, so ReEstablishSession can reuse the certificate later
                // even if this login fails.
                authenCertificate = base64Certificate;

                // checkAmp throws if the probe never succeeds. With 10000 polls and a 50 ms sleep
                // before each probe, that wait can last about 500 seconds plus request time.
                checkAmp(10000);

                XmlDocument xmlRequest = BuildXMLRequest("authenticateCert", "http://service.authentication.amp.dranenex.com", "ser", paramNames, paramValues);
                // No security header is added, because no session exists yet at login time.
                XmlDocument soapRequest = BuildSoapRequest(xmlRequest, false);
                try
                {
                    // Any exception from the send is retried by callAuthenticateRecursively. Only
                    // exhausting the attempts, or an error from the final attempt's chain, reaches
                    // the handlers below.
                    XmlDocument soapResponse = callAuthenticateRecursively(soapRequest, authenticationServiceURL, 0);
                    if (soapResponse != null)
                    {
                        // This covers a fault carried in a reply that arrived without an HTTP
                        // error status. Faults sent with an error status are turned into
                        // exceptions inside SendSoapRequest instead.
                        XmlNodeList nodeList = soapResponse.GetElementsByTagName("faultstring");
                        if (nodeList.Count > 0)
                        {
                            string errString = nodeList[0].FirstChild.Value;
                            Logging.logMessageToFile("LicensingProxy.AuthenticateCert() " + errString);
                            return false;
                        }
                        else
                        {
                            return GetSessionID(soapResponse);
                        }
                    }
                }
                catch (ServiceNotAvailableException ex)
                {
                    Logging.logMessageToFile("LicensingProxy.AuthenticateCert() " + ex.Message);
                    throw ex;
                }
                catch (Exception ex)
                {
                    Logging.logMessageToFile("LicensingProxy.AuthenticateCert() " + ex.Message);
                    throw ex;
                }
                // Reached only when no response document came back.
                return false;
            }
        }

        /// <summary>
        /// Logs in with a user name and password. It waits for the service through checkAmp and
        /// makes a single attempt with no retry loop. The instance name "Internal" and the tenant
        /// id "1" are fixed.
        /// </summary>
        public bool Authenticate(string userName, string password)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                // Names and values are paired by index in BuildXMLRequest, so both arrays must
                // stay in the same order and have the same length.
                paramNames = new string[] { "userName", "password", "instanceName", "tenantID" };
                paramValues = new string[] { userName, password, "Internal", "1" };

                // Kept before the request so ReEstablishSession can repeat this login after a
                // session expires.
                authenUserName = userName;
                authenPassword = password;

                checkAmp(10000);

                XmlDocument xmlRequest = BuildXMLRequest("authenticate", "http://service.authentication.amp.dranenex.com", "ser", paramNames, paramValues);
                XmlDocument soapRequest = BuildSoapRequest(xmlRequest, false);
                try
                {
                    XmlDocument soapResponse = SendSoapRequest(soapRequest, authenticationServiceURL);
                    if (soapResponse != null)
                    {
                        XmlNodeList nodeList = soapResponse.GetElementsByTagName("faultstring");
                        if(nodeList.Count > 0)
                        {
                            string errString = nodeList[0].FirstChild.Value;
                            Logging.logMessageToFile("LicensingProxy.Authenticate() " + errString);
                            return false;
                        }
                        else
                        {
                            // Sets authenToken to the returned session id, or clears it when no
                            // RETURN_CODE entry equal to SUCCESS is present.
                            GetSessionID(soapResponse);
                        }
                    }
                }
                catch(ServiceNotAvailableException ex)
                {
                    Logging.logMessageToFile("LicensingProxy.Authenticate() " + ex.Message);
                    throw ex;
                }
                catch (Exception ex)
                {
                    Logging.logMessageToFile("LicensingProxy.Authenticate() " + ex.Message);
                    throw ex;
                }
                // Reached after a reply that has no fault string, or when SendSoapRequest returned
                // no document.
                return true;
            }
        }

        /// <summary>
        /// Retries the send on any exception by calling itself with the incremented count. Because
        /// the test uses the value before incrementing, calls with callCount 0 through 25 each make
        /// an attempt and the call with 26 throws. That gives at most 26 attempts, each preceded by
        /// a 2 ms sleep.
        /// </summary>
        private XmlDocument callAuthenticateRecursively(XmlDocument soapRequest, string authenticationServiceURL, int callCount)
        {
            if (callCount++ > 25)
            {
                throw new ServiceNotAvailableException("Lockout policy is null");
            }

            try
            {
                System.Threading.Thread.Sleep(2);

                return SendSoapRequest(soapRequest, authenticationServiceURL);

            }
            catch (Exception ex)
            {
                // This check only writes to the console. Every exception type is retried the same
                // way.
                if (ex.Message.Contains("Lockout Policy is null."))
                {
                    Console.Out.WriteLine("Lockout Policy is null.");
                }

                return callAuthenticateRecursively(soapRequest, authenticationServiceURL, callCount);
            }
        }

        /// <summary>
        /// Check AMP is availbale, at mostly "count" times.
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns> true if the AMP is available.
        private bool checkAmp(int count)
        {
            // Polls isAmpAvailable up to count times and stops at the first success. It throws a
            // plain Exception if every poll fails; otherwise it always returns true. Each poll
            // includes isAmpAvailable's 50 ms sleep.
            bool isAvaiable = false;
            int triesBeforeAvailable = 0;
            int i = 0;
            for (i = 0; i < count; i++)
            {
                isAvaiable = isAmpAvailable();

                if (isAvaiable)
                {
                    triesBeforeAvailable = i;
                    break;
                }
            }

            if (isAvaiable == false)
            {
                throw new Exception("The AMP ESB is not running. Please check the server logs.");
            }

            // The estimate multiplies the number of failed polls by the 50 ms sleep. Time spent on
            // the HTTP requests themselves is not counted.
            double sleepSeconds = (triesBeforeAvailable * 50) / 1000;
            Console.Out.WriteLine("Time took to check isAmpAvailable is " + sleepSeconds + " seconds.");

            return true;
        }

        /// <summary>
        /// Check AMP is availbale
        /// </summary>
        /// <returns></returns>
        public bool isAmpAvailable()
        {
            // Sends isAMPReady without a security header to the registry endpoint and parses the
            // first "out" text. Any exception, including a missing node or text that is not a
            // boolean, is logged and reported as false.
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };
                XmlDocument xmlRequest = BuildXMLRequest("isAMPReady", "http://amp.dranenex.com/serviceregistry", "ser", paramNames, paramValues);
                XmlDocument soapRequest = BuildSoapRequest(xmlRequest, false);

                // This pause runs before every probe and sets the pace of checkAmp's polling loop.
                System.Threading.Thread.Sleep(50);

                try
                {
                    XmlDocument soapResponse = SendSoapRequest(soapRequest, registryServiceURL);

                    if (soapResponse != null)
                    {
                        XmlNodeList nodeList = soapResponse.GetElementsByTagName("out");
                        // If the reply has no "out" element, nodeList[0] is null. The resulting
                        // NullReferenceException is caught below and the method returns false.
                        string result = nodeList[0].FirstChild.Value;

                        // Boolean.Parse accepts "true" or "false" in any letter case. Any other
                        // text throws and is turned into false by the catch.
                        return Boolean.Parse(result);
                    }
                }
                catch (ServiceNotAvailableException ex)
                {
                    Logging.logMessageToFile("LicensingProxy.isAmpAvailable() " + ex.Message);
                    return false;
                }
                catch (Exception ex)
                {
                    Logging.logMessageToFile("LicensingProxy.isAmpAvailable() " + ex.Message);
                    return false;
                }

                return false;
            }
        }

        /// <summary>
        /// Sends the activation request. The three values are passed as plain text, including
        /// showActivationFile, which is a string rather than a bool.
        /// </summary>
        public string ActivateLicense(string userName, string password, string showActivationFile)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "userID", "password", "showActivationFile" };
                paramValues = new string[] { userName, password, showActivationFile };
                useLicenseActivationTimeout = true;     // set flag so SendSoapRequest() uses longer timeout

                // DoAMPLicensingRequest clears the timeout flag in its finally block. The
                // four-minute timeout therefore covers only this request and its possible retry.
                string responseString = DoAMPLicensingRequest("activateLicense", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;
                return retString;
            }
        }

        /// <summary>
        /// Same long-timeout pattern as ActivateLicense, using the authorization file, contact name
        /// and password fields.
        /// </summary>
        public string ActivateNDALicense(string authorizationFile, string contactName, string password)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "authorizationFile", "contactName", "password" };
                paramValues = new string[] { authorizationFile, contactName, password };
                useLicenseActivationTimeout = true;     // set flag so SendSoapRequest() uses longer timeout

                string responseString = DoAMPLicensingRequest("activateNDALicense", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;
                return retString;
            }
        }

        /// <summary>
        /// Sends only the activation file name. Any file access happens on the service side.
        /// </summary>
        public string SendActivationFile(string activationFileName)
        {

            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "actFileName" };
                paramValues = new string[] { activationFileName };
                useLicenseActivationTimeout = true;     // set flag so SendSoapRequest() uses longer timeout

                string responseString = DoAMPLicensingRequest("sendActivationFile", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;
                return retString;
            }
        }

        /// <summary>
        /// The base64 content is sent as a text node, so its characters need no extra escaping in
        /// the envelope.
        /// </summary>
        public string processEmailAuthorizationFile(string base64emailContent)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "authorizationFileContent" };
                paramValues = new string[] { base64emailContent };
                useLicenseActivationTimeout = true;     // set flag so SendSoapRequest() uses longer timeout

                string responseString = DoAMPLicensingRequest("processEmailAuthorizationFile", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;
                return retString;
            }
        }

        

        /// <summary>
        /// Returns the raw text of the reply's "out" element. An empty element gives an empty
        /// string.
        /// </summary>
        public string GetLicenseInfo()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };
                string responseString = DoAMPLicensingRequest("getLicenseInfo", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// Returns the raw "out" text unchanged; no parsing is done here.
        /// </summary>
        public string GetAuthorizationInfo()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };
                string responseString = DoAMPLicensingRequest("getAuthorizationInfo", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// The service returns the document as base64 text inside "out". An empty reply decodes to
        /// an empty array, and text that is not valid base64 makes Convert.FromBase64String throw
        /// FormatException.
        /// </summary>
        public byte[] GetAuthorizationDocumentAsByteArray()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };
                string base64Xml = DoAMPLicensingRequest("getAuthorizationDocumentAsByteArray", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);

                // convert base64 string to byte array
                byte[] byteArray = Convert.FromBase64String(base64Xml);

                byte[] returnArray = byteArray;
                return returnArray;
            }
        }



        /// <summary>
        /// The response text is never inspected. The method returns true whenever the request
        /// completes without an exception. Any exception, including a licensing fault raised by
        /// HandleSoapFault or a failed session recovery, is logged and turned into false.
        /// </summary>
        public bool IsFeatureLicensed(string featureName, string featureVersion)
        {
            lock (this)
            {
                try
                {
                    string[] paramNames, paramValues;
                    paramNames = new string[] { "featureName", "featureVersion" };
                    paramValues = new string[] { featureName, featureVersion };

                    string responseString = DoAMPLicensingRequest("isFeatureLicensed", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                    return true;
                }
                catch (Exception ex)
                {
                    Logging.logMessageToFile("LicensingProxy.IsFeatureLicensed() " + ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// The usage XML travels as a text node, not as child elements. XmlDocument escapes its
        /// markup characters when the envelope is serialized.
        /// </summary>
        public string ReportUsageData(string usageInfo)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "usageXMLString" };
                paramValues = new string[] { usageInfo };

                string responseString = DoAMPLicensingRequest("reportUsageData", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// Both dates go to the service exactly as given; no date parsing or format check happens
        /// on this side.
        /// </summary>
        public string GetUsageReport(string fromDate, string toDate)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "fromDateString", "toDateString" };
                paramValues = new string[] { fromDate, toDate };

                string responseString = DoAMPLicensingRequest("getUsageReport", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// Uses the same two date fields as GetUsageReport, passed through unchanged.
        /// </summary>
        public string RemoveUsageReport(string fromDate, string toDate)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "fromDateString", "toDateString" };
                paramValues = new string[] { fromDate, toDate };

                string responseString = DoAMPLicensingRequest("removeUsageReport", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// All seven values are strings paired by index with the names above, so flags such as
        /// useProxy are sent as whatever text the caller supplies.
        /// </summary>
        public string SetProxyInfo(string address, string port, string useProxy, string requiresLogin, string userID, string password, string domain)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "address", "port", "useProxy", "requiresLogin", "userID", "password", "domain" };
                paramValues = new string[] { address, port, useProxy, requiresLogin, userID, password, domain };

                string responseString = DoAMPLicensingRequest("setProxyInfo", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        public string GetProxyInfo()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string responseString = DoAMPLicensingRequest("getProxyInfo", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// The integer flags are converted to their decimal text before sending. The reply text,
        /// which callers pass back to the refresh and release calls, is returned unchanged.
        /// </summary>
        public string GetConcurrentLicense(string featureName, string featureVersion, string refreshPeriod, int concurrentLicenseFlags)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "featureName", "featureVersion", "refreshPeriod", "concurrentLicenseFlags" };
                paramValues = new string[] { featureName, featureVersion, refreshPeriod, concurrentLicenseFlags.ToString() };

                string responseString = DoAMPLicensingRequest("getConcurrentLicense", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// Sends the handle text unchanged under the concurrentLicenseHandle field.
        /// </summary>
        public string RefreshConcurrentLicense(string licenseHandle)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "concurrentLicenseHandle" };
                paramValues = new string[] { licenseHandle };

                string responseString = DoAMPLicensingRequest("refreshConcurrentLicense", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// Sends the same single concurrentLicenseHandle field as the refresh call.
        /// </summary>
        public string ReleaseConcurrentLicense(string licenseHandle)
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { "concurrentLicenseHandle" };
                paramValues = new string[] { licenseHandle };

                string responseString = DoAMPLicensingRequest("releaseConcurrentLicense", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// Returns the reply text unchanged.
        /// </summary>
        public string GetRestrictions()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string responseString = DoAMPLicensingRequest("getRestrictions", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                string retString = responseString;

                return retString;
            }
        }

        /// <summary>
        /// The match is a case-sensitive substring search. A reply of "True" or an empty reply
        /// gives false.
        /// </summary>
        public bool IsDelinquent()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string ret = DoAMPLicensingRequest("isDelinquent", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                if (ret.Contains("true"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Convert.ToInt32 parses the "out" text. An empty element, which GetResponseOutValue
        /// returns as "", makes it throw FormatException to the caller.
        /// </summary>
        public int DaysTillDelinquent()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string ret = DoAMPLicensingRequest("daysTillDelinquent", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                int retVal = Convert.ToInt32(ret);

                return retVal;
            }
        }

        /// <summary>
        /// Same integer parsing as DaysTillDelinquent. Non-numeric or empty text throws
        /// FormatException.
        /// </summary>
        public int DaysTillUsageReportingDate()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string ret = DoAMPLicensingRequest("daysTillUsageReportingDate", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                int retVal = Convert.ToInt32(ret);

                return retVal;
            }
        }

        /// <summary>
        /// Same integer conversion of the "out" text as the other day counts.
        /// </summary>
        public int DaysTillExpiration()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string ret = DoAMPLicensingRequest("daysTillExpiration", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                int retVal = Convert.ToInt32(ret);

                return retVal;
            }
        }

        /// <summary>
        /// Uses the same case-sensitive "true" substring test as IsDelinquent.
        /// </summary>
        public bool IsTrial()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string ret = DoAMPLicensingRequest("isTrial", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);

                if (ret.Contains("true"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// The reply text is parsed with Convert.ToInt32, as in the other day counts.
        /// </summary>
        public int NonTrialDaysTillExpiration()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string ret = DoAMPLicensingRequest("nonTrialDaysTillExpiration", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                int retVal = Convert.ToInt32(ret);

                return retVal;
            }
        }


        /// <summary>
        /// Same pattern, for the trial period.
        /// </summary>
        public int TrialDaysTillExpiration()
        {
            lock (this)
            {
                string[] paramNames, paramValues;
                paramNames = new string[] { };
                paramValues = new string[] { };

                string ret = DoAMPLicensingRequest("trialDaysTillExpiration", "http://ws.licensing.amp.dranenex.com", "lic", paramNames, paramValues);
                int retVal = Convert.ToInt32(ret);

                return retVal;
            }
        }

        /// <summary>
        /// Performs one licensing exchange. It builds the body, adds the security header when a
        /// session token exists, posts to the licensing endpoint and extracts the "out" text. It
        /// does not catch anything, so faults raised by SendSoapRequest reach
        /// DoAMPLicensingRequest.
        /// </summary>
        private string DoSoapRequest(string APIName, string nameSpace, string nsPrefix, string[] paramNames, string[] paramValues)
        {
            XmlDocument xmlRequest = BuildXMLRequest(APIName, nameSpace, nsPrefix, paramNames, paramValues);
            XmlDocument soapRequest = BuildSoapRequest(xmlRequest, true);
            XmlDocument respDoc = SendSoapRequest(soapRequest, licensingServiceServiceURL);
            string retString = GetResponseOutValue(respDoc);
            return retString;
        }

        /// <summary>
        /// Prefers the stored user name and password, and uses the certificate only when either of
        /// those is null. It returns false when nothing is stored. Exceptions from the login path,
        /// such as checkAmp failing, pass straight out of it.
        /// </summary>
        private bool ReEstablishSession()
        {
            Logging.logMessageToFile("LicensingProxy.ReEstablishSession();");

            var authenticationSuccessful = false;

            if (authenPassword != null && authenUserName != null)
            {
                authenticationSuccessful = Authenticate(authenUserName, authenPassword);

                Logging.logMessageToFile(string.Format("LicensingProxy.ReEstablishSession(); Authenticate(); status = {0}", authenticationSuccessful));
            }
            else if (authenCertificate != null)
            {
                authenticationSuccessful = AuthenticateCert(authenCertificate);

                Logging.logMessageToFile(string.Format("LicensingProxy.ReEstablishSession(); AuthenticateCert(); status = {0}", authenticationSuccessful));
            }

            return authenticationSuccessful;
        }

        /// <summary>
        /// Runs a licensing request and retries it once after a session-expired fault, provided
        /// logging in again succeeds. A second SessionExpiredException during the retry is not
        /// caught and reaches the caller. Other exceptions pass through untouched.
        /// </summary>
        private string DoAMPLicensingRequest(string APIName, string nameSpace, string nsPrefix, string[] paramNames, string[] paramValues)
        {
            var responseString = string.Empty;

            try
            {
                try
                {
                    responseString = DoSoapRequest(APIName, nameSpace, nsPrefix, paramNames, paramValues);
                }
                catch (SessionExpiredException sessionException)
                {
                    // The flag is saved and cleared so the re-login requests use the default
                    // timeout. It is then restored so the retried request keeps the long timeout.
                    var currentUseLicenseActivationTimeout = useLicenseActivationTimeout;

                    useLicenseActivationTimeout = false;

                    if (ReEstablishSession())
                    {
                        useLicenseActivationTimeout = currentUseLicenseActivationTimeout;

                        responseString = DoSoapRequest(APIName, nameSpace, nsPrefix, paramNames, paramValues);
                    }
                    else
                    {
                        Logging.logMessageToFile(string.Format("LicensingProxy.DoAMPLicensingRequest(); APIName = {0}; ReEstablishSession() failed; SessionExpiredException message = {1}",
                                                                APIName, sessionException.Message));

                        // The original exception is rethrown when no stored credentials exist or
                        // the login fails.
                        throw sessionException;
                    }
                }
            }
            finally
            {
                // Clears the flag on every exit path, so a long timeout set by one activation call
                // never carries over to the next request.
                useLicenseActivationTimeout = false;
            }

            return responseString;
        }

        /// <summary>
        /// Set to true by the four activation methods and read by SendSoapRequest. It is shared by
        /// every request made through this instance, which is why the public methods hold the lock
        /// while using it.
        /// </summary>
        private bool useLicenseActivationTimeout = false;

        /// <summary>
        /// Builds a single root element with the given prefix and namespace. Each parameter becomes
        /// an unqualified child element whose value is a text node, so the values are escaped
        /// rather than parsed as XML. The loop runs over paramNames, so paramValues must be at
        /// least as long. Null arrays produce a root element with no children.
        /// </summary>
        private XmlDocument BuildXMLRequest(string APIName, string nameSpace, string nsPrefix, String[] paramNames, String[] paramValues)
        {
            XmlDocument xmlDoc = null;
            try
            {
                xmlDoc = new XmlDocument();
                XmlElement newElem = xmlDoc.CreateElement(nsPrefix, APIName, nameSpace);
                xmlDoc.AppendChild(newElem);
                if (paramNames != null && paramValues != null)  // compacted code
                {
                    for (int paramCount = paramNames.Length, i = 0; i < paramCount; i++)
                    {
                        XmlElement lowerElem = xmlDoc.CreateElement(paramNames[i]);
                        newElem.AppendChild(lowerElem);

                        XmlText textElem = xmlDoc.CreateTextNode(paramValues[i]);
                        lowerElem.AppendChild(textElem);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.logMessageToFile("LicensingProxy.BuildXMLRequest() APIName = " + APIName + ex.Message);
                throw ex;
            }
            return xmlDoc;
        }

        /// <summary>
        /// Wraps the request in an Envelope that always has a Header element, even an empty one,
        /// followed by the Body. The security block is added only when requested and a token
        /// exists; its mustUnderstand="1" attribute is in the envelope namespace.
        /// </summary>
        private XmlDocument BuildSoapRequest(XmlDocument request, bool bAddSecurityHeader)
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement soapEnvelopeElem = xmlDoc.CreateElement("soapenv", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlDoc.AppendChild(soapEnvelopeElem);

            XmlElement soapHeaderElem = xmlDoc.CreateElement("soapenv", "Header", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelopeElem.AppendChild(soapHeaderElem);

            if (bAddSecurityHeader && authenToken != null)
            {
                XmlElement secWSSecurityElem = xmlDoc.CreateElement("wsse", "Security", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                soapHeaderElem.AppendChild(secWSSecurityElem);
                secWSSecurityElem.SetAttribute("mustUnderstand", "http://schemas.xmlsoap.org/soap/envelope/", "1");

                XmlElement secSecurityContextTokenElem = xmlDoc.CreateElement("wsse", "SecurityContextToken", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                secWSSecurityElem.AppendChild(secSecurityContextTokenElem);

                XmlElement secIdentifierElem = xmlDoc.CreateElement("wsse", "Identifier", "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd");
                secSecurityContextTokenElem.AppendChild(secIdentifierElem);
                XmlText identifierText = xmlDoc.CreateTextNode(authenToken);
                secIdentifierElem.AppendChild(identifierText);
            }

            XmlElement soapBodyElem = xmlDoc.CreateElement("soapenv", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
            soapEnvelopeElem.AppendChild(soapBodyElem);
            // ImportNode with deep copy is required because the request root belongs to another
            // document and cannot be appended here directly.
            soapBodyElem.AppendChild(xmlDoc.ImportNode(request.DocumentElement, true));

            return xmlDoc;
        }

        /// <summary>
        /// Scans every "entry" element, reading the first child as the key and the second as the
        /// value, so the order of entries does not matter. For example, RETURN_CODE=SUCCESS and
        /// SESSION_ID=abc give authenToken "abc" and a return of true. If SUCCESS appears without a
        /// SESSION_ID, the token becomes null but the method still returns true.
        /// </summary>
        private bool GetSessionID(XmlDocument result)
        {
            bool session = false;
            string sessionID = null;

            XmlElement xmlElem = result.DocumentElement;

            XmlNodeList entries = result.GetElementsByTagName("entry");
            foreach (XmlNode entryNode in entries)
            {
                // An entry with fewer than two child nodes, or an empty key or value, throws a
                // NullReferenceException here. That exception passes to the calling authentication
                // method.
                string key = entryNode.ChildNodes[0].FirstChild.Value;
                string value = entryNode.ChildNodes[1].FirstChild.Value;
                if (key.Equals("RETURN_CODE") && value.Equals("SUCCESS"))
                {
                    session = true;
                }
                else if (key.Equals("SESSION_ID"))
                {
                    sessionID = value;
                }
            }

            if (session)
            {
                authenToken = sessionID;
            }
            else
            {
                authenToken = null;
            }

            return session;
        }

        /// <summary>
        /// Takes the first "out" element anywhere in the reply. A missing element makes bodyNode
        /// null; the NullReferenceException this causes is caught and the method returns "".
        /// </summary>
        private string GetResponseOutValue(XmlDocument responseDoc)
        {
            string byteArrayStr;
            XmlNodeList nodes = responseDoc.GetElementsByTagName("out");
            XmlNode bodyNode = nodes[0];

            //wsadmin API like like attributeInformation return NULL, so we cannot use InnerText or InnerHTML
            try
            {
                if (bodyNode.FirstChild == null)
                {
                    return "";
                }

                // If the first child is an element rather than text, its Value is null and null is
                // returned.
                byteArrayStr = bodyNode.FirstChild.Value;
            }
            catch (NullReferenceException ne)
            {
                Logging.logMessageToFile("LicensingProxy.GetResponseOutValue(): " + ne.Message);
                return "";
            }

            return byteArrayStr;
        }

        /// <summary>
        /// Posts the serialized envelope and parses the reply as XML. Only WebException is handled,
        /// so an XmlException from a non-XML body reaches the caller unchanged.
        /// </summary>
        private XmlDocument SendSoapRequest(XmlDocument soapRequest, string endpointURL)
        {
            string xmlString = soapRequest.InnerXml;

            ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;

            // Creating webrequest object and parameterized it
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(endpointURL);
            httpWebRequest.ContentType = "text/xml;charset=\"utf-8\"";
            httpWebRequest.Accept = "text/xml";
            httpWebRequest.Method = "POST";

            // Without the flag, HttpWebRequest keeps its default timeout of 100 seconds.
            if (useLicenseActivationTimeout)
            {
                // license activation may be long if offline, so adjust WebRequest timeout if needed
                httpWebRequest.Timeout = 240000;    // four minutes, 10,000 is 10 secs
            }

            String soapResponse;

            // Placing the soapEnvelopeXml object into webrequest object
            try
            {
                Stream stm = httpWebRequest.GetRequestStream();
                StreamWriter stmw = new StreamWriter(stm);
                stmw.Write(xmlString);
                // Closing the writer flushes the body and closes the request stream, which must
                // happen before GetResponse is called.
                stmw.Close();

                // Reference the WebResponse object  
                // Getting response from request
                HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // Getting the response stream into our own stream object
                Stream responseStream = webResponse.GetResponseStream();
                StreamReader rdr = new StreamReader(responseStream);

                // reading stream from the object
                soapResponse = rdr.ReadToEnd();

                XmlDocument myXmlDoc = new XmlDocument();
                myXmlDoc.LoadXml(soapResponse);
                return myXmlDoc;
            }
            catch (WebException ex)
            {
                Logging.logMessageToFile("LicensingProxy.SendSoapRequest() " + ex.Message);

                // A 404 or a refused connection becomes ServiceNotAvailableException, which
                // isAmpAvailable treats as "not ready". The match is done on the message text.
                if (ex.Message.Contains("(404) Not Found") || ex.Message.Contains("Unable to connect to the remote server"))
                {
                    throw new ServiceNotAvailableException(ex.Message, ex);
                }
                else if (ex.Response != null)
                {
                    Stream responseStream = ex.Response.GetResponseStream();
                    StreamReader rdr = new StreamReader(responseStream);
                    soapResponse = rdr.ReadToEnd();

                    XmlDocument myXmlDoc = new XmlDocument();
                    myXmlDoc.LoadXml(soapResponse);

                    HandleSoapFault(myXmlDoc);
                }
                else
                {
                    // Errors that carry no response, such as a timeout, become LicensingException.
                    throw new LicensingException(ex.Message, ex);
                }
            }

            // Only reachable if HandleSoapFault returned, which it does not, because every path
            // through it throws.
            return null;
        }

        /// <summary>
        /// Turns a SOAP fault into a typed exception and never returns normally. An expired
        /// session, detected by a case-insensitive match on two phrases, becomes
        /// SessionExpiredException, which DoAMPLicensingRequest catches to log in again. Otherwise
        /// the errorCode, shortError and longError texts choose among ActivationException,
        /// AuthenticationException and LicensingException. A reply with no faultstring also ends in
        /// LicensingException.
        /// </summary>
        private void HandleSoapFault(XmlDocument soapFault)
        {
            string faultString = null;

            XmlNodeList nodeList = soapFault.GetElementsByTagName("faultstring");
            if (nodeList.Count > 0)
            {
                try
                {
                    faultString = nodeList[0].InnerText;
                }
                catch (Exception ex)
                {
                    Logging.logMessageToFile(String.Format("LicensingProxy.HandleSoapFault(); Exception getting faultString; exception message = {0}", ex.Message));

                    throw new LicensingException("Can't parse SOAP fault");
                }

                if (faultString == null)
                {
                    Logging.logMessageToFile("LicensingProxy.HandleSoapFault(); faultString is null");
                    throw new LicensingException("Can't parse SOAP fault");
                }

                if (faultString.ToLower().Contains("session has expired") || faultString.ToLower().Contains("soap headers were not found in soap request"))
                {
                    Logging.logMessageToFile("LicensingProxy.HandleSoapFault(); AMP Session has expired");
                    throw new SessionExpiredException(faultString);
                }

                // wrapped exception, get AMP error codes from error message

                string error_code = "";
                // Fields missing from the fault stay as empty strings, so an absent errorCode
                // falls through to the plain LicensingException branch.
                string shortError = "";
                string longError = "";
                string additionalData = "";

                // error code:
                nodeList = soapFault.GetElementsByTagName("errorCode");
                if (nodeList.Count > 0)
                {
                    XmlNode nodeElem = nodeList[0];
                    error_code = nodeElem.FirstChild.Value;
                    Logging.logMessageToFile("LicensingProxy.HandleSoapFault(); errorCode = " + error_code);
                }
                // short error:
                nodeList = soapFault.GetElementsByTagName("shortError");
                if (nodeList.Count > 0)
                {
                    XmlNode nodeElem = nodeList[0];
                    shortError = nodeElem.FirstChild.Value;
                }
                // long error:
                nodeList = soapFault.GetElementsByTagName("longError");
                if (nodeList.Count > 0)
                {
                    XmlNode nodeElem = nodeList[0];
                    longError = nodeElem.FirstChild.Value;
                }

                // Only these two exact codes produce an ActivationException, which also carries
                // the text after the colon in shortError.
                if (error_code.Equals("errcode.licensing.error.activate.unknown.host") || 
                    error_code.Equals("errcode.licensing.error.activate.no.route.to.host"))
                {
                    // IndexOf returns -1 when there is no colon, so the start becomes 0 and the
                    // whole shortError is kept. For "Unknown host: example", the result is "
                    // example".
                    additionalData = shortError.Substring(shortError.IndexOf(":")+1);
                    additionalData.Trim();

                    ActivationException ex = new ActivationException(error_code);
                    ex.ErrorCode = error_code;
                    ex.ShortError = shortError;
                    ex.LongError = longError;
                    ex.AdditionalData = additionalData;
                    Logging.logMessageToFile("LicensingProxy.HandleSoapFault() - Activation Exception " + ex.Message);
                    throw ex;
                }
                else if (error_code.Contains("errcod.authn"))
                {
                    AuthenticationException ex = new AuthenticationException(error_code);
                    ex.ErrorCode = error_code;
                    ex.ShortError = shortError;
                    ex.LongError = longError;
                    Logging.logMessageToFile("LicensingProxy.HandleSoapFault() - Authentication Exception " + ex.Message);
                    throw ex;
                }
                else
                {
                    LicensingException ex = new LicensingException(error_code);
                    ex.ErrorCode = error_code;
                    ex.ShortError = shortError;
                    ex.LongError = longError;
                    Logging.logMessageToFile("LicensingProxy.HandleSoapFault() - Licensing Exception " + ex.Message);
                    throw ex;
                }
            }

            Logging.logMessageToFile("LicensingProxy.HandleSoapFault(): Can't parse SOAP fault");
            throw new LicensingException("Can't parse SOAP fault");
        }

        public Boolean ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }

    }
}
