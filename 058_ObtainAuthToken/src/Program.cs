/*
 * Signs in to a push-messaging account and stores the token it gets back in the machine registry.
 * The process exits with 0 on success and -1 on the first failed step. Main checks the argument
 * count and the e-mail shape, then GetAuthToken builds a form body with GetPostStringFrom, posts
 * it, and extracts the token with ParseForAuthTokenKey. CreateRegistryKey then normalizes the path
 * with CleanRegCommandLineArg and writes the values under HKEY_LOCAL_MACHINE. Every helper reports
 * failure through its return value rather than by throwing, so Main's order of checks decides
 * which message appears.
 */
using System;
using System.Text;
using System.Net;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using NLog;

namespace ObtainAuthToken
{    
    /// <summary>
    /// Holds only static members, so no state is shared between calls: arguments carry all data,
    /// and each method fetches its own logger.
    /// </summary>
    class Program
    {
        #region "C2DM global vars"
        private const String C2DM_URL = "https://android.apis.google.com/c2dm/send";
        private static readonly string GoogleAuthUrl = ConfigurationManager.AppSettings["GoogleAuthUrl"] ?? "https://www.google.com/accounts/ClientLogin";
        private const string PostWebRequest = "POST";
        /// <summary>
        /// ParseForAuthTokenKey searches the sign-in reply for this marker and adds its length to
        /// the marker's index to land on the token's first character.
        /// </summary>
        private const string AuthTokenHeader = "Auth=";
        private const string UpdateClientAuth = "Update-Client-Auth";
        private const string GOOGLE_AUTH = "";
        #endregion

        /// <summary>
        /// Arguments are positional: e-mail, password, registry path. retVal is never changed, so 0
        /// is returned only when the registry write succeeds.
        /// </summary>
        static int Main(string[] args)
        {
            int retVal = 0;
            Logger logger = LogManager.GetCurrentClassLogger();
            logger.Debug("****Starting****");
            logger.Debug("Number of arguments passed into the utility: " + args.Length);

            // Exactly three arguments are required, so a registry path containing spaces must be
            // quoted to arrive as a single argument.
            if (args.Length != 3)
            {
                logger.Error("Number of arguments != , usage: [emailAddress] [password] [regPathToKey]");
                Console.WriteLine("Number of arguments != 3, usage: [emailAddress] [password] [regPath]");
                Console.WriteLine("Email address is a white listed account");
                Console.WriteLine("Password is the password for this account");
                Console.WriteLine("RegPath is the location to store the AuthToken once obtained");
                logger.Debug("****Ending****");
                return -1;
            }//end check length

            //Check for valid email address
            if (!IsValidEmail(args[0]))
            {
                logger.Error("The email address " + args[0] + " failed our email validation test, please verify that this is a valid email address");
                Console.WriteLine("The email address " + args[0] + " failed our email validation test, please verify that this is a valid email address");
                logger.Debug("****Ending****");
                return -1;
            }
            logger.Debug("Valid email address received");

            //Obtain the auth token
            logger.Debug("Start of obtaining auth token...");
            // GetAuthToken never returns null because it starts from String.Empty and catches
            // every exception, so an empty string is the only failure signal to test here.
            String authToken = GetAuthToken(args[0], args[1]);
            if (authToken.Length > 0)
            {
                logger.Debug("Received auth token successfully");
                logger.Debug("Auth token length = " + authToken.Length);
            }
            else
            {
                Console.WriteLine("Error receiving auth token, exiting");
                logger.Error("Error receiving auth token, exiting");
                logger.Debug("****Ending****");
                return -1;
            }

            //Create registry key
            if (CreateRegistryKey(args[2], args[0], authToken))
            {
                Console.WriteLine("Registry successfully created, program will now exit");
                logger.Debug("Registry successfully created, program will now exit");
            }//end success
            else
            {
                Console.WriteLine("Registry creation unsuccessfuly, utility will now exit");
                logger.Error("Registry creation unsuccessfuly, utility will now exit");
                logger.Debug("****Ending****");
                return -1;
            }//end failure of registry
            logger.Debug("****Ending****");
            return retVal;
        }//end main
        private static Boolean IsValidEmail(String Email)
        {
            String regexString = "^([a-zA-Z0-9_\\-\\.]+)@((\\[[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.)|(([a-zA-Z0-9\\-]+\\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\\]?)$";
            Regex compiledRegex = new Regex(regexString);

            if (compiledRegex.IsMatch(Email))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns false rather than throwing. Any exception, including lacking rights to write
        /// under HKEY_LOCAL_MACHINE, is caught and logged. CreateSubKey opens the key if it already
        /// exists, so running again for the same account overwrites both values.
        /// </summary>
        private static Boolean CreateRegistryKey(String regkey, String emailAddress, String authToken)
        {
            Boolean retVal = true;

            Logger logger = LogManager.GetCurrentClassLogger();

            // The path must be normalized first because Registry.LocalMachine already supplies the
            // hive. A leading HKLM or HKEY_LOCAL_MACHINE segment would otherwise become a literal
            // subkey name.
            regkey = CleanRegCommandLineArg(regkey);
            try
            {
                //create local machine key
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(regkey, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                // The value is named after the e-mail address, so storing a second account under
                // the same path keeps the first account's token. The default value then switches
                // to the newer address.
                key.SetValue(emailAddress, authToken, RegistryValueKind.String);
                
                //set the default value to the username that we're connecting with
                key.SetValue("", emailAddress, RegistryValueKind.String);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error created registry: " + ex.Message);
                logger.Error("Error created registry: " + ex.Message);
                retVal = false;
            }//end try/catch
            return retVal;
        }
        /// <summary>
        /// Returns the token, or String.Empty when the request fails or the reply holds no "Auth="
        /// line. Errors are written to the console and the log and are never passed to the caller.
        /// </summary>
        private static String GetAuthToken(String emailAddress, String password)
        {
            String authToken = String.Empty;
            Logger logger = LogManager.GetCurrentClassLogger();
            try
            {                
                #region "Get Auth Token"
                //Setup web request & specify we are calling from
                WebRequest wrGoogleAuth = WebRequest.Create(GoogleAuthUrl);
                wrGoogleAuth.Method = PostWebRequest; //Specify call is POST

                //Create .NET collection out of our passed in parms
                //there is probably an easier way to do this, but I'm not aware of it at this time
                NameValueCollection googleAuthCollection = new NameValueCollection();
                // Field order here sets the order of pairs in the posted body, since
                // GetPostStringFrom walks the collection by index.
                googleAuthCollection.Add("Email", emailAddress);
                googleAuthCollection.Add("Passwd", password);
                googleAuthCollection.Add("accountType", "GOOGLE");
                googleAuthCollection.Add("source", "Google-cURL-Example");
                googleAuthCollection.Add("service", "ac2dm");

                //Create the post string and turned it into a byte[] for transport
                String postStringPostAuth = GetPostStringFrom(googleAuthCollection);
                Byte[] googleAuthToken = Encoding.UTF8.GetBytes(postStringPostAuth);

                //Post our data across the http req
                wrGoogleAuth.ContentType = "application/x-www-form-urlencoded"; //tell google they are getting special chars
                // ContentLength must equal the number of bytes written and must be set before
                // GetRequestStream, because the headers are fixed once the body stream is opened.
                wrGoogleAuth.ContentLength = googleAuthToken.Length; //set the length of our params

                //Get the post stream and write the GoogleAuthToken byte[]
                Stream googleAuthStream = wrGoogleAuth.GetRequestStream(); //Create stream object to hold request
                googleAuthStream.Write(googleAuthToken, 0, googleAuthToken.Length); //write the data passed to the google auth server
                // Closing the request stream completes the body. GetResponse below then waits for
                // the server's reply.
                googleAuthStream.Close();

                //Get the response from Google for the Auth Token Request POST
                using (WebResponse wrResponse = wrGoogleAuth.GetResponse()) //this is the status from google on our auth token request...
                {

                //If the response for the auth token request was good(200), download response stream
                if (((HttpWebResponse)wrResponse).StatusCode.Equals(HttpStatusCode.OK))
                {
                    //Create a stream object from the wrAuth response for everything that was returned back from Google servers
                    googleAuthStream = wrResponse.GetResponseStream(); //Google POST response - this is all the info that google returned back on our auth token request, it will include our new auth token as well as some other stuff

                    //Create stream reader to go through the strem object we created above
                    StreamReader srReader = new StreamReader(googleAuthStream);


                    //Ok, we know we have our auth token when we see "Auth=" in the string
                    //Next we read the entire String response from the POST and look for that string
                    //We then parse out the auth token that is returned from google

                    //get all the text that was response from the above ServerResponse object...
                    String responseFromServer = srReader.ReadToEnd(); //this is all "possible" content comming out of the auth token request

                    // The reply is a set of name=value lines, and only the text after "Auth=" up
                    // to the end of its line is kept.
                    authToken = ParseForAuthTokenKey(responseFromServer); //isolate just the auth token for our google device using simple parcer
                    srReader.Close();
                    googleAuthStream.Close();
                }
                else
                {
                    // Reached only for non-error statuses other than 200, because HttpWebRequest
                    // raises a WebException for 4xx and 5xx replies, which goes to the catch
                    // below. authToken stays empty on this path.
                    Console.Write("Reponse from the Google server indicates an issue:  " + ((HttpWebResponse)wrResponse).StatusDescription);
                    logger.Error("Reponse from the Google server indicates an issue:  " + ((HttpWebResponse)wrResponse).StatusDescription);
                }

                //Close the WebResponses
                wrResponse.Close();
                }

                #endregion
            }//end try
            catch (Exception ex)
            {
                // Network failures, rejected credentials and stream errors all end here. They are
                // reported but not rethrown, so the caller sees only an empty token.
                Console.Write("Reponse from the Google server indicates an issue:  " + ex.Message);
                logger.Error("Reponse from the Google server indicates an issue:  " + ex.Message);
            }//end try/catch
            return authToken;
        }//end GetAuthToken
        private static String GetPostStringFrom(NameValueCollection nameValuePair)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < nameValuePair.Count; i++)
            {
                builder.Append(nameValuePair.GetKey(i));
                builder.Append("=");
                builder.Append(Uri.EscapeDataString(nameValuePair[i]));
                if ((i + 1) != nameValuePair.Count)
                {
                    builder.Append("&");
                }
            }
            return builder.ToString();
        }//end getPostStringFrom   
        /// <summary>
        /// For "SID=s\r\nAuth=xyz\r\n", the substring after "Auth=" is "xyz\r\n", which is cut at
        /// Environment.NewLine to "xyz". Trim then removes any whitespace left at either end. A
        /// reply without the marker yields an empty string.
        /// </summary>
        private static String ParseForAuthTokenKey(String webResponse)
        {
            String authToken = String.Empty;
            if (webResponse.Contains(AuthTokenHeader))
            {
                authToken = webResponse.Substring(webResponse.IndexOf(AuthTokenHeader) + AuthTokenHeader.Length);
                if (authToken.Contains(Environment.NewLine))
                {
                    authToken = authToken.Substring(0, authToken.IndexOf(Environment.NewLine));
                }
            }
            return authToken.Trim();
        }//end ParseForAuthTokenKey
        /// <summary>
        /// Strips backslashes at both ends, and if the path names the local machine hive in any
        /// letter case, it drops everything up to the first backslash. For example,
        /// "HKLM:\Software\Foo\" becomes "Software\Foo".
        /// </summary>
        private static String CleanRegCommandLineArg(String regKey)
        {
            Logger logger = LogManager.GetCurrentClassLogger();
            try
            {
                //clean up regkey for PowerShell
                regKey = regKey.Trim(@"\".ToCharArray());
                string hive = regKey.Split('\\')[0].ToLower();
                if (hive.Contains("hklm") || hive.Contains("hkey_local_machine"))
                {
                    int idx = regKey.IndexOf('\\');
                    // When the hive name has no backslash after it, as in "HKLM", IndexOf gives -1
                    // and Substring throws. The catch below then returns the path as it stood
                    // after the first trim.
                    regKey = regKey.Substring(idx, regKey.Length - idx);
                    regKey = regKey.Trim('\\');
                }//end checking if this contains the hive name
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error cleaning registry key: " + ex.Message);
                logger.Error("Error cleaning registry key " + ex.Message);
            }
            return regKey;
        }//end clean reg key
    }//end class
}//end namespace
