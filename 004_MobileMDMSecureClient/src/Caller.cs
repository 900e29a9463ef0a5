/*
 * Asks a device-management server, over HTTPS, about a device's enrollment state, fetches its
 * profiles, enrollment settings and configuration payloads, and posts requests to release it from
 * management. Every call first reads the server host name from the registry through GetCoreName,
 * builds a URL under the MDMSecureWebService.svc path, and attaches client certificates. GET calls
 * go through GetHttpResponseStream and turn the JSON body into a typed object with
 * DataContractJsonSerializer. The one POST call writes a JSON body with WriteObjectToRequestStream
 * before reading the response. Server certificates are checked by a callback that the constructor
 * sets once for the whole process.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Runtime.Serialization.Json;
using System.IO;
using Microsoft.Win32;

using Mobile.SecureRESTClient;
using Mobile.MDMSecure;
using Mobile.Public.Profiles;
using Mobile.Public.Configurations;




namespace Mobile.MDMSecureClient
{
    /// <summary>
    /// The constructor is protected, so callers outside derived classes get an instance only from
    /// GetCaller. Every instance reads the registry afresh on each call, so a changed server name
    /// takes effect on the next request.
    /// </summary>
    public class Caller : IMDMSecureWebService 
    {
        ////////////////////////////////////////////////////////////////////////////////
        //
        //  Constructor
        //
        ////////////////////////////////////////////////////////////////////////////////
        #region Constructor
        protected Caller() {
            // ServicePointManager is static, so this callback applies to every HTTPS request in
            // the AppDomain, not only to this class, and each new Caller assigns it again.
            ServicePointManager.ServerCertificateValidationCallback =
               new System.Net.Security.RemoteCertificateValidationCallback(SecureRESTClient.SecureRESTClient.ValidateCert);
        }
        #endregion Constructor
        ////////////////////////////////////////////////////////////////////////////////
        //
        //  PRIVATE helper methods
        //
        ////////////////////////////////////////////////////////////////////////////////
        #region private helper methods

        #region Helper Methods
        /// <summary>
        /// Helper method.  Retrieve the server name on which the core resides
        /// </summary>
        protected string GetCoreName() {
            string returnValue;

            // open the registry entry HKEY_LOCAL_MACHINE(HKLM)\SOFTWARE\Wow6432Node\Intel\CyviVia\LDWM value (string) CoreServer

            RegistryKey localKey = Registry.LocalMachine;
            // The key is opened read-only. Only the CoreServer string value under it is used.
            RegistryKey subKey = localKey.OpenSubKey(@"SOFTWARE\Intel\CyviVia\LDWM");  // 32Bit, regardless of 32 or 64 bit OS
            if (null == subKey) {
                subKey = localKey.OpenSubKey(@"SOFTWARE\Wow6432Node\Intel\CyviVia\LDWM"); // un-redirected 64 bit reg access
            }
            if (null != subKey) {
                // retrieve the CoreServer value
                returnValue = (string)subKey.GetValue("CoreServer");
                subKey.Close();

                // A key that exists but has a missing or empty CoreServer value falls back to the
                // Wow6432Node path, as does a first key that cannot be opened at all.
                if (String.IsNullOrEmpty(returnValue)) {
                    subKey = localKey.OpenSubKey(@"SOFTWARE\Wow6432Node\Intel\CyviVia\LDWM"); // un-redirected 64 bit reg access
                    if (null != subKey) {
                        returnValue = (string)subKey.GetValue("CoreServer");
                        subKey.Close();
                    }
                    // Both registry views are exhausted here, so an empty host name never reaches
                    // a URL.
                    if (String.IsNullOrEmpty(returnValue)) {
                        throw new Exception("GetCoreName(): Unable to open key for core name");
                    }
                }

            }
            else {
                // Callers see a plain Exception, not a registry-specific type, whenever no host
                // name can be found.
                throw new Exception("GetCoreName(): Unable to open key for core name");
            }
            localKey.Close();

            return returnValue;
        }

        /// <summary>
        /// Helper method for GET method calls
        /// </summary>
        protected Stream GetHttpResponseStream(string verb, HttpWebRequest request, out HttpWebResponse response) {
            // The verb is set here rather than by callers, so every method that reads a response
            // uses this single entry point.
            request.Method = verb;
            // A fresh certificate collection is attached to each request, because HttpWebRequest
            // keeps no certificates between instances.
            request.ClientCertificates = ClientCertContainer.GetNewContainer().GetClientCerts();
            // GetResponse throws a WebException for non-success HTTP status codes, so the returned
            // stream always belongs to a successful response. The caller owns both the response
            // and the stream and must close them.
            response = (HttpWebResponse)request.GetResponse();
            return response.GetResponseStream();
        }
        /// <summary>
        /// Helper method write the request body, which happens to be in JSON format.
        /// If you pass in a string as obj, the client will serialize that, and simply pass that on through.
        ///  Otherwise, if you pass in an object, the client will serialize that to a JSON string first,
        /// and then pass that on through.
        /// </summary>
        protected void WriteObjectToRequestStream(object obj, ref HttpWebRequest request) {
            System.Web.Script.Serialization.JavaScriptSerializer Serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            // JavaScriptSerializer turns a string argument into a quoted, escaped JSON string
            // literal. For example, the token abc is sent as "abc", quotes included, not as raw
            // text.
            string postString = Serializer.Serialize(obj);
            request.ClientCertificates = ClientCertContainer.GetNewContainer().GetClientCerts();
            request.ContentType = "application/json; charset=utf-8";

            UTF8Encoding utf8encoding = new UTF8Encoding();
            byte[] postByteArray = utf8encoding.GetBytes(postString);

            // An unset ContentLength reads as -1, so it is clamped to 0 before the body length is
            // added. For example, -1 becomes 0, and a 12-byte body then gives 12.
            if (request.ContentLength < 0) {
                request.ContentLength = 0;
            }
            request.ContentLength += postByteArray.Length;

            // ContentLength and ContentType must be set before the request stream is opened,
            // because headers cannot change after this call.
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(postByteArray, 0, postByteArray.Length);

            // Closing the stream finishes the body. The caller still has to call GetResponse to
            // send the request and read the reply.
            requestStream.Close();
        }
        #endregion
        #endregion
        ////////////////////////////////////////////////////////////////////////////////
        //
        //  PUBLIC factory method
        //
        ////////////////////////////////////////////////////////////////////////////////
        #region PublicStaticMethods
        public static Caller GetCaller() {
            // Each call builds a new instance, and with it sets the certificate validation
            // callback again.
            return new Caller();
        }
        #endregion PublicStaticMethods

        ////////////////////////////////////////////////////////////////////////////////
        //
        //  PUBLIC MDMSecureWeb Service methods.
        //
        ////////////////////////////////////////////////////////////////////////////////
        #region PublicInstanceMethods
        #region private helper methods
        /// <summary>
        /// Helper method for all the Json methods that return bool results
        /// </summary>
        private bool GetJsonBoolResult(String requestOptionsString) {
            bool result = false;
            String requestString;

            // The option string is appended to the service path as given. Callers build the
            // operation name and the query, and no escaping is applied here.
            requestString = string.Format(@"https://{0}/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/{1}", GetCoreName(), requestOptionsString);
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestString);
            HttpWebResponse response;
            Stream output = GetHttpResponseStream("GET", request, out response);

            //  Extract the result from the JSON format
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(bool));
            // The server must return a bare JSON true or false. Any other body makes ReadObject
            // throw, and the response is then left unclosed.
            result = (bool)deserializer.ReadObject(output);

            response.Close();
            output.Close();

            return result;
        }

        #endregion private helper methods
        #region WebServices Methods
        public  bool DeviceHasEnrolled(string deviceIdentity)
        {
            bool result;
            string requestString;

            // Gives, for example, DeviceHasEnrolled?deviceId=ABC123. This and the three methods
            // below differ only in operation name and query key.
            requestString = string.Format(@"DeviceHasEnrolled?deviceId={0}", deviceIdentity);
            result = GetJsonBoolResult(requestString);
            return result;
        }

        public bool DeviceHasEnrolledIdn(int deviceIdentity)
        {
            bool result;
            string requestString;

            // The integer overload asks the server by ComputerIdn instead of the device identity
            // string.
            requestString = string.Format(@"DeviceHasEnrolledIdn?ComputerIdn={0}", deviceIdentity);
            result = GetJsonBoolResult(requestString);
            return result;
        }


        public bool DeviceHasUnEnrolled(string deviceIdentity)
        {
            bool result;
            string requestString;

            requestString = string.Format(@"DeviceHasUnEnrolled?deviceId={0}", deviceIdentity);
            result = GetJsonBoolResult(requestString);
            return result;
        }

        public bool DeviceHasUnEnrolledIdn(int deviceIdentity)
        {
            bool result;
            string requestString;

            requestString = string.Format(@"DeviceHasUnEnrolledIdn?ComputerIdn={0}", deviceIdentity);
            result = GetJsonBoolResult(requestString);
            return result;
        }

        public void DeviceEnrolled(string deviceIdentity)
        {
            
        }

        public GeneralDeviceProfileIDs MDMDeviceProfileIDs(String deviceIdentity)
        {
            // This and the GET methods below follow one pattern: build the URL, fetch the response
            // stream, deserialize it into a single type, then close the response and stream.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(String.Format("https://{0}/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/MDMDeviceProfileIDs?deviceIdentity={1}", GetCoreName(), deviceIdentity));
            HttpWebResponse response;
            Stream output = GetHttpResponseStream("GET", request, out response);

            //  Extract the return profiles from the JSON format
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(GeneralDeviceProfileIDs));
            GeneralDeviceProfileIDs returnProfiles = new GeneralDeviceProfileIDs();
            // The `as` cast replaces the instance created above, so the result is null if
            // ReadObject yields a different type. ReadObject itself throws on malformed JSON.
            returnProfiles = deserializer.ReadObject(output) as GeneralDeviceProfileIDs;

            response.Close();
            output.Close();

            return returnProfiles;
        }

        public GeneralDeviceProfile MDMDeviceProfile(int profileIdentity)
        {
            // The integer profile identity is formatted straight into the query string.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(String.Format("https://{0}/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/MDMDeviceProfile?profileIdentity={1}", GetCoreName(), profileIdentity));
            HttpWebResponse response;
            Stream output = GetHttpResponseStream("GET", request, out response);

            //  Extract the return profiles from the JSON format
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(GeneralDeviceProfile));
            GeneralDeviceProfile returnProfiles = new GeneralDeviceProfile();
            returnProfiles = deserializer.ReadObject(output) as GeneralDeviceProfile;

            response.Close();
            output.Close();

            return returnProfiles;
        }



        public GeneralDeviceProfiles MDMDeviceProfiles(String deviceIdentity)
        {
            // Unlike MDMDeviceProfileIDs, this asks for the full profiles of the device, not just
            // their identifiers.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(String.Format("https://{0}/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/MDMDeviceProfiles?deviceIdentity={1}", GetCoreName(), deviceIdentity));
            HttpWebResponse response;
            Stream output = GetHttpResponseStream("GET", request, out response);

            //  Extract the return profiles from the JSON format
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(GeneralDeviceProfiles));
            GeneralDeviceProfiles returnProfiles = new GeneralDeviceProfiles();
            returnProfiles = deserializer.ReadObject(output) as GeneralDeviceProfiles;

            response.Close();
            output.Close();

            return returnProfiles;
        }

        public iOSEnrollmentSettings MDMEnrollmentSettings(int enrollmentIdentity)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(String.Format("https://{0}/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/MDMEnrollmentSettings?enrollmentIdentity={1}", GetCoreName(), enrollmentIdentity));
            HttpWebResponse response;
            Stream output = GetHttpResponseStream("GET", request, out response);

            //  Extract the return profiles from the JSON format
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(iOSEnrollmentSettings));
            iOSEnrollmentSettings returnSettings = new iOSEnrollmentSettings();
            // The result is deserialized as iOSEnrollmentSettings, so the JSON field names must
            // match that data contract.
            returnSettings = deserializer.ReadObject(output) as iOSEnrollmentSettings;

            response.Close();
            output.Close();
            
            return returnSettings;
        }


        public GeneralDeviceConfigInfo  MDMGeneralPayload(string payloadIdentity)
        {
            // The payload identity string is placed into the query unchanged.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(String.Format("https://{0}/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/MDMGeneralPayload?payloadIdentity={1}", GetCoreName(), payloadIdentity));
            HttpWebResponse response;
            Stream output = GetHttpResponseStream("GET", request, out response);

            //  Extract the return profiles from the JSON format
            DataContractJsonSerializer deserializer = new DataContractJsonSerializer(typeof(GeneralDeviceConfigInfo));
            GeneralDeviceConfigInfo generalPayload = new GeneralDeviceConfigInfo();
            generalPayload = deserializer.ReadObject(output) as GeneralDeviceConfigInfo;

            response.Close();
            output.Close();
            
            return generalPayload;
        }

        public void UnManage(string mdmToken)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(String.Format("https://{0}/cyvivia/Mobile.MDMSecure/MDMSecureWebService.svc/UnManage", GetCoreName()));
            request.Method = "POST";
            // The request body is the token serialized as a JSON string. The method is set to POST
            // before this call, because a GET request cannot open a request stream.
            WriteObjectToRequestStream(mdmToken, ref request);
            // The response is closed without being read. A failing status surfaces only as the
            // WebException thrown by GetResponse.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            response.Close();
            return;
        }
        #endregion WebServices Methods
        #endregion PublicInstanceMethods



    }
}
