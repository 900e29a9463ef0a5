using System;
using System.Data;
using System.IO;
using System.Web;
using System.Net;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography.X509Certificates;
using ICSharpCode.SharpZipLib.Zip;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    /// <summary>
    /// An entry in a table of contents.
    /// </summary>
    public class TOCEntry
    {
        /// <summary>
        /// Maps name attribute.
        /// </summary>
        [XmlAttribute]
        public string       Name;

        /// <summary>
        /// Maps rev attribute.
        /// </summary>
        [XmlAttribute]
        public Int32        Revision;

        /// <summary>
        /// Maps status attribute
        /// </summary>
        [XmlAttribute]
        public string       Status;

        /// <summary>
        /// Maps lang attribute
        /// </summary>
        [XmlAttribute]
        public string       Lang;

        /// <summary>
        /// Maps SHA256 attribute
        /// </summary>
        [XmlAttribute]
        public string SHA256;

        /// <summary>
        /// A return of SHA256 that doesn't return null
        /// </summary>
        public string SHA256_dontReturnNull
        {
            get
            {
                return SHA256 != null ? SHA256 : "";
            }
        }
    }

    /// <summary>
    /// provide helpers for reading, hashing, copying and deleting local or web files
    /// </summary>
    public class StreamHelper
    {
        static bool _shouldCopy = false;
        public static bool ShouldCopy
        {
            set
            {
                _shouldCopy = value;
            }
            get
            {
                return _shouldCopy;
            }
        }

        static string _sCredentials = "";
        public static string Credentials
        {
            get
            {
                return _sCredentials;
            }
        }

        static string _sLastErrorString = "";
        public static string LastError
        {
            get
            {
                return _sLastErrorString;
            }
        }

        /// <summary>
        /// Return true if a path will succesfully open.  False otherwise
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>True if the specified filename exists, otherwise false</returns>
        public static bool PathExists(string path)
        {
            bool retval = false;
            try
            {
                using(Stream s = GetStreamForPath(path))
                {
                    if (s != null)
                    {
                        retval = true;
                    }
                }
            }
            catch
            {
            }
            return retval;
        }

        /// <summary>
        /// Calculate MD5 hash on the specified buffer.
        /// </summary>
        /// <param name="buffer">Buffer to Hash</param>
        /// <returns>String containing Base-64 encoded MD5 hash of entire buffer.</returns>
        public static string CalculateHash(byte[] buffer)
        {
            MD5     _crypto = new MD5CryptoServiceProvider();
            byte[]  HashString = _crypto.ComputeHash(buffer);

            return Convert.ToBase64String(HashString);
        }

        /// <summary>
        /// Calculate MD5 hash on the specified stream.
        /// </summary>
        /// <param name="stream">Stream to Hash</param>
        /// <returns>String containing Base-64 encoded MD5 hash of entire stream.</returns>
        public static string CalculateHash(Stream stream)
        {
            string  retval;
            MD5     _crypto = new MD5CryptoServiceProvider();
            byte[]  HashString = _crypto.ComputeHash(stream);

            retval = Convert.ToBase64String(HashString);
            return retval;
        }

        /// <summary>
        /// Calculate SHA256 hash on the specified stream.
        /// </summary>
        /// <param name="stream">Stream to Hash</param>
        /// <returns>String containing Base-64 encoded SHA256 hash of entire stream.</returns>
        public static string CalculateSHA256Hash(Stream stream)
        {
            string retval;
            SHA256 _crypto = new SHA256CryptoServiceProvider();
            byte[] HashString = _crypto.ComputeHash(stream);

            retval = Convert.ToBase64String(HashString);
            return retval;
        }

        /// <summary>
        /// Calculate MD5 hash on a specified file (locally or on the Internet).
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>May return empty string if filename is invalid or if exception thrown</returns>
        public static string CalculateHash(string filename)
        {           
            string retval = "";

            try
            {
                using (Stream s = GetStreamForPath(filename))
                {
                    return CalculateHash(s);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("CalculateHash failed on {0} with exception {1}", filename, e.Message);
            }

            return retval;
        }

        /// <summary>
        /// Calculate SHA256 hash on a specified file (locally or on the Internet).
        /// </summary>
        /// <param name="filename"></param>
        /// <returns>May return empty string if filename is invalid or if exception thrown</returns>
        public static string CalculateSHA256Hash(string filename)
        {           
            string retval = "";

            try
            {
                using (Stream s = GetStreamForPath(filename))
                {
                    return CalculateSHA256Hash(s);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("CalculateSHA256Hash failed on {0} with exception {1}", filename, e.Message);
            }

            return retval;
        }

        /// <summary>
        /// Retrieve the parent path/url from a given string
        /// </summary>
        /// <param name="path">Path or URL to act on</param>
        /// <returns>Parent of supplied path</returns>
        public static string GetParent(string path)
        {
            int n;

            path = path.TrimEnd(new char[]{'\\','/'});
            
            try
            {
                n = path.LastIndexOfAny(new char[]{'\\', '/'});
                if (n > 0)
                {
                    path = path.Substring(0, n);
                }
            }
            catch
            {
            }

            return path;
        }

        /// <summary>
        /// Retrieve the filename on a given string.
        /// </summary>
        /// <param name="path">Path or URL</param>
        /// <returns>Filename, fully qualified.</returns>
        public static string GetFilename(string path)
        {
            int n;

            path = path.TrimEnd(new char[]{'\\','/'});
            
            try
            {
                n = path.LastIndexOfAny(new char[]{'\\', '/'});
                if (n > 0)
                {
                    path = path.Substring(n + 1);
                }
            }
            catch
            {
            }

            return path;
        }

        /// <summary>
        /// Ensure that a given path has a '/' or '\\' suffix.
        /// </summary>
        /// <param name="path">Path or URL</param>
        /// <returns>Return same path, but ensure trailing / or \</returns>
        public static string AddSlash(string path)
        {
            if (IsURL(path))
            {
                return path.TrimEnd(new char[1] { '/' }) + "/";
            }
            else
            {
                return path.TrimEnd(new char[1] { '\\' }) + "\\";
            }

        }

        public static bool IsURL(string path)
        {
            return path.ToLower().StartsWith("http:")
                || path.ToLower().StartsWith("https:")
                || path.ToLower().StartsWith("ftp:");
        }

        /// <summary>
        /// Helper method to branch based on whether or not we've got a local or a URL-based source path.
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>May return null if unable to retrieve stream.</returns>
        public static Stream GetStreamForPath(string path)
        {
            long length;
            DateTime lastModifiedDate;
            return GetStreamForPath(path, out length, out lastModifiedDate);
        }

        /// <summary>
        /// Helper method to branch based on whether or not we've got a local or a URL-based source path.
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="lastModifiedDate">our best guess at the last mod date of the returned object...</param>
        /// <returns>May return null if unable to retrieve stream.</returns>
        public static Stream GetStreamForPath(string path, out long length, out DateTime lastModifiedDate)
        {
            return GetStreamForPath(path, out length, "GET", null, out lastModifiedDate);
        }

        /// <summary>
        /// Helper method to branch based on whether or not we've got a local or a URL-based source path.
        /// </summary>
        /// <param name="path">Path</param>
        /// <returns>May return null if unable to retrieve stream.</returns>
        public static Stream GetStreamForPath(string inpath, out long length, string method, byte[] requestBody)
        {
            DateTime lastModifiedDate;
            return GetStreamForPath(inpath, out length, method, requestBody, out lastModifiedDate);
        }


        /// <summary>
        /// Helper method to branch based on whether or not we've got a local or a URL-based source path.
        /// </summary>
        /// <param name="path">Path</param>
        /// <param name="lastModified">our best guess at the last mod date of the returned object...</param>
        /// <returns>May return null if unable to retrieve stream.</returns>
        public static Stream GetStreamForPath(string inpath, out long length, string method, byte[] requestBody, out DateTime lastModifiedDate)
        {
            lastModifiedDate = DateTime.MinValue;

            _sLastErrorString = "";
            length = -1;
            if (inpath.ToLower().StartsWith("ftp:"))
            {
                // An ftp request is not an HttpWebRequest: the file is read whole through the FTP
                // client, whose transfer then ends whatever the caller reads.
                try
                {
                    using (WebResponse response = WebRequest.Create(inpath).GetResponse())
                    using (Stream s = response.GetResponseStream())
                    {
                        MemoryStream m = new MemoryStream();
                        s.CopyTo(m);
                        m.Position = 0;
                        length = m.Length;
                        return m;
                    }
                }
                catch (Exception e)
                {
                    _sLastErrorString = string.Format(PatchResources.GetStringNoMessage("Patch.WebConnectionFailed"), inpath, e.Message);
                    RollingLog.Log("GetStreamForPath {0} failed {1}", inpath, e.Message);
                    return null;
                }
            }
            if(IsURL(inpath))
            {
                int i, nError;
                string path;
                HttpWebResponse response;
                
                for(i = 0; i < 2; i++)
                {
                    path = inpath;

                    // we might need authorization.  Pass our credentials if necessary
                    if (path.IndexOf("%Credentials%") >= 0)
                    {
                        if (Credentials.Length == 0)
                        {
                            i++;
                            SubmitLicenseInformation(path);
                        }
                        path = path.Replace("%Credentials%", Credentials);
                    }
                    else
                    {
                        i++;
                    }

                    HttpWebRequest  req = null;
                    try
                    {

                        req = (HttpWebRequest)HttpWebRequest.Create(path);
                        req.Method = method;
                        req.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.0; .NET CLR 1.0.3705; .NET CLR 1.1.4322)";
                        if (PatchSources.Sources.UseProxyServer)
                        {
                            try
                            {
                                string proxyString = "http://" + PatchSources.Sources.ProxyServerAddress + ":" + PatchSources.Sources.ProxyServerPort;

                                WebProxy    proxy = new WebProxy(proxyString, true);
                                proxy.BypassProxyOnLocal = true;
					    
                                if (PatchSources.Sources.RequiresLogin)
                                {
                                    proxy.Credentials = new NetworkCredential(PatchSources.Sources.ProxyServerUserName, PatchSources.Sources.ProxyServerPassword);
                                }
                                else
                                {
                                    proxy.Credentials = CredentialCache.DefaultCredentials;
                                }
                                req.Proxy = proxy;
                            }
                            catch (Exception)
                            {
                                // no address is no proxy, as for the definition updater
                                if (!string.IsNullOrEmpty(PatchSources.Sources.ProxyServerAddress))
                                    throw;
                            }
                        }
                        else
                        {
                            req.Proxy = null;
                        }

                        if (requestBody != null)
                        {
                            req.ContentLength = requestBody.Length;
                            req.ContentType = "application/x-www-form-urlencoded";
                            
                            Stream requestStream = req.GetRequestStream();
                            requestStream.Write(requestBody, 0, requestBody.Length);
                            requestStream.Close();
                        }

                        System.Net.ServicePointManager.DefaultConnectionLimit = 20;
                        req.Timeout = 30 * 1000;   // 30 seconds
                        response = (HttpWebResponse)req.GetResponse();

                        length = response.ContentLength;

                        DateTime.TryParse(response.Headers[HttpResponseHeader.LastModified], out lastModifiedDate);
                        if (length >= 0)
                        {
                            return response.GetResponseStream();
                        }
                        else
                        {
                            string[] serverStatus = response.Headers.GetValues("LD-HOST-Status");
                            if (serverStatus != null)
                            {
                                _sLastErrorString = PatchResources.GetString("LastError.ServerReturnedNoContent");
                            }
                            response.Close();
                            return null;
                        }
                    }
                    catch (Exception e)
                    {
                        WebException we = e as WebException;
                        if (we != null && we.Response != null)
                        {
                            HttpStatusCode statusCode = ((HttpWebResponse)we.Response).StatusCode;
                            we.Response.Close();
                            if (statusCode == HttpStatusCode.Forbidden
                                || statusCode == HttpStatusCode.Unauthorized)
                            {
                                if (i == 0)
                                {
                                    SubmitLicenseInformation(inpath);
                                    continue;
                                }
                                else
                                {
                                    string hostname = PatchResources.GetString("hostname.unknown");
                                    try
                                    {
                                        if (req != null && req.RequestUri.Host != null)
                                        {
                                            hostname = req.RequestUri.Host;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    _sLastErrorString = string.Format(PatchResources.GetString("Subscription.Expired"), hostname);
                                    return null;
                                }
                            }
                            else if (statusCode == HttpStatusCode.NotFound)
                            {
                                _sLastErrorString = string.Format(PatchResources.GetStringNoMessage("Patch.Error404"), path);
                                RollingLog.Log(_sLastErrorString);
                                return null;
                            }
                        }

                        RollingLog.Log("GetStreamForPath {0} failed {1}", path, e.Message);

                        nError = path.IndexOf("?");
                        string pathDeQuerry = path;
                        if(nError > 0)
                            pathDeQuerry = path.Substring(0, nError);

                        if (e.InnerException != null)
                            e = e.InnerException;
                        _sLastErrorString = string.Format(PatchResources.GetStringNoMessage("Patch.WebConnectionFailed"),                            
                            pathDeQuerry, e.Message);
                        return null;
                    }
                }
            }
            else
            {
                // if it's a a file, do it the easy way.

                if(File.Exists(inpath))   
                {
                    lastModifiedDate = File.GetLastWriteTime(inpath);
                    Stream retVal = new FileStream(inpath, FileMode.Open, FileAccess.Read);
                    length = retVal.Length;
                    return retVal;
                }
            }

            return null;
        }

        public static void SubmitLicenseInformation(string url)
        {
            _sCredentials = "VERIFYME=NoLicenseInformation&";
            try
            {
                int urlQuerrySeperatorIndex = url.IndexOf("?");
                if (urlQuerrySeperatorIndex < 0)
                    return;

                string path = url.Substring(0, urlQuerrySeperatorIndex);
                byte[] prefix = System.Text.ASCIIEncoding.ASCII.GetBytes("VERIFYME=");
                byte[] token = GlobalBiz.LicenseManager.GetAuthorizationDocumentAsByteArray();

                if (token == null)
                {
                    ProgressEvent.TriggerEvent(ProgressEventTypes.PETActionFailed, PatchResources.GetString("ProgressEvent.NoPatchSubscriptionLicenseFound"));
                    RollingLog.Log("SubmitLicenseInformation couldn't get authorization document");
                    return;
                }

                // base-64 encoding is not neccessary.  Now we URLEncode the whole thing
                // and base-64 encoding actually can break sometimes...

                //UrlEncode it...

                string encodedToken = HttpUtility.UrlEncode(token);

                token = System.Text.Encoding.UTF8.GetBytes(encodedToken);
                byte[] body = null;

                body = new byte[prefix.Length + token.Length];
                prefix.CopyTo(body, 0);
                token.CopyTo(body, prefix.Length);

                long length = 0;

                Stream  response = GetStreamForPath(path, out length, "POST", body);
                if (response == null)
                {
                    RollingLog.Log("SubmitLicenseInformation couldn't get response from {0}.  {1}", path, LastError);
                    return;
                }
                byte[] buffy = new byte[length];
                response.Read(buffy, 0, (int)length);
                _sCredentials = System.Text.Encoding.UTF8.GetString(buffy);
                if (_sCredentials.Length == 0)
                {
                    _sCredentials = "VERIFYME=NoLicenseInformation&";
                }
                else if (!_sCredentials.EndsWith("&"))
                {
                    _sCredentials = _sCredentials + "&";
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("SubmitLicenseInformation exception: " + e.ToString());
            }
        }

        /// <summary>
        /// copy mirroring the path.
        /// </summary>
        /// <param name="src">Path to file</param>
        /// <returns></returns>
        public static bool CopyFile(string src)
        {
            return CopyFile(src, null);
        }


        /// <summary>
        /// Location in the cache directory that mirrors the path.
        /// </summary>
        /// <param name="src">Path to file</param>
        /// <returns></returns>
        public static string GetFileCopyLocation(string src)
        {
            string patchDir = PatchSources.Sources.PatchDir;
            string destdir = "", subdir = "";

            string filename = GetFilename(src);
            string oldest = src.Substring(0, src.Length - filename.Length - 1);
            int n = oldest.LastIndexOfAny(new char[] { '\\', '/', '=' });
            if (n >= 0)
            {
                oldest = oldest.Substring(n + 1);
            }
            subdir = oldest;
            destdir = AddSlash(patchDir) + subdir;
            try
            {
                if (!Directory.Exists(destdir))
                {
                    Directory.CreateDirectory(destdir);
                }
            }
            catch
            {
            }

            destdir = destdir + @"\" + filename;
            return destdir;
        }

        /// <summary>
        /// copy a file to the cache directory and seek it back to the start.
        /// </summary>
        /// <param name="src">Path of file to be copied (local or URL)</param>
        /// <param name="alreadyOpen">If non-null, then this stream will be used instead of opening the file from the src param</param>
        /// <returns></returns>
        public static bool CopyFile(string src, Stream alreadyOpen)
        {
            if (!_shouldCopy)
            {
                return false;
            }
            Stream reader = alreadyOpen;
            string patchDir = PatchSources.Sources.PatchDir;

            string destdir = GetFileCopyLocation(src);

            if(String.Compare(src, destdir, true) == 0)
            {
                return false;
            }
            
            try
            {
                long length;
                DateTime lastModifiedDateTime = DateTime.MinValue;
                if (reader == null)
                {
                    reader = GetStreamForPath(src, out length, out lastModifiedDateTime);
                    if (reader == null)
                    {
                        RollingLog.Log("Error copying {0} to {1}: {2}", src, destdir, LastError);
                        return false;
                    }
                }
                using (BinaryWriter writer = new BinaryWriter(File.Create(destdir)))
                {
                    byte[]  buffy = new byte[16384];
                    while (true)
                    {
                        int     n = reader.Read(buffy, 0, buffy.Length);
                        if (n <= 0)
                        {
                            break;
                        }
                        writer.Write(buffy, 0, n);
                    }
                }
                // set the file time to whatever source is...
                if (lastModifiedDateTime != DateTime.MinValue)
                {
                    File.SetLastWriteTime(destdir, lastModifiedDateTime); 
                }
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("Error copying {0} to {1}: {2}", src, destdir, e.ToString());
                return false;
            }
            finally
            {
                if (reader != null && reader != alreadyOpen)
                {
                    reader.Close();
                }
                if (alreadyOpen != null)
                {
                    alreadyOpen.Seek(0, System.IO.SeekOrigin.Begin);
                }
            }
        }

        public static bool MoveFile(string src, string dest)
        {
            bool retVal = false;

            DeleteFile(dest);    //make this copy always overwrite...
            try
            {
                if(!File.Exists(src))
                {
                    RollingLog.Log("MoveFile error:  Source file {0} does not exist", src);
                    return false;
                }

                File.Move(src, dest);
                retVal = true;
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// This should delete a file... might fail when the file is in use, in which case,
        /// we're still OK because we rename the file to a random-numbered .deleteme name, and
        /// DeleteOldFiles later deletes the .deleteme files.
        /// </summary>
        /// <param name="dest"></param>
        public static bool DeleteFile(string dest)
        {
            try
            {
                DeleteOldFiles(Path.GetDirectoryName(dest), "*.deleteme", 1);   //one minute...
            }
            catch (Exception e)
            {
                RollingLog.Log("DeleteFile Warning: could not clean old files for {0}.  Error {1}", dest, e.Message);
            }

            string  sDeleteMeFilename = "";
            if (!File.Exists(dest))
            {
                return true;
            }
            try
            {
                File.Delete(dest);
            }
            catch
            {
                // need to go the "rename and delete later" route...
                Random  rand = new Random();
                int     i;

                for (i = 0; i < 10; i++)
                {
                    sDeleteMeFilename = dest + rand.Next().ToString() + ".deleteme";
                    if (!File.Exists(sDeleteMeFilename))
                    {
                        break;
                    }
                }

                if (i == 10)
                {
                    // we don't know what to do...  :(
                    RollingLog.Log("DeleteFile ERROR: Unable to delete or rename in-use file {0}.  No unique filename could be found.", dest);
                    return false;
                }

                try
                {
                    File.Move(dest, sDeleteMeFilename);
                }
                // just give up if this exception is thrown...
                catch (Exception e)
                {
                    RollingLog.Log(e.ToString());
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Delete the old .deleteme files.  All that NEED to be deleted are those that were in-use when the last ACT session was running.  This
        /// has no consequences on its own.
        /// </summary>
        /// <param name="p"></param>
        public static void DeleteOldFiles(string p, string wildcard, int ageInMinutes)
        {
            DeleteOldFilesExcept(p, wildcard, ageInMinutes, null);
        }

        /// <summary>
        /// Delete the old .deleteme files.  All that NEED to be deleted are those that were in-use when the last ACT session was running.  This
        /// has no consequences on its own.
        /// </summary>
        /// <param name="p"></param>
        public static void DeleteOldFilesExcept(string p, string wildcard, int ageInMinutes, params string[] filesToIgnore)
        {
            string[] otherFiles = Directory.GetFiles(p, wildcard);
            TimeSpan MustBeOlderThan = new TimeSpan(0, ageInMinutes, 0);
            foreach (string filename in otherFiles)
            {
                if (File.Exists(filename))
                {
                    try
                    {
                        DateTime lastModifiedTime = File.GetLastWriteTime(filename);
                        DateTime lastAccessTime = File.GetLastAccessTime(filename);
                        if (DateTime.Now - lastModifiedTime > MustBeOlderThan &&
                           DateTime.Now - lastAccessTime > MustBeOlderThan)
                        {
                            if (filesToIgnore != null)
                            {
                                bool miss = false;
                                foreach (string toIgnore in filesToIgnore)
                                {
                                    if (String.Compare(toIgnore, Path.GetFileName(filename), true)==0)
                                    {
                                        miss = true;
                                        break;
                                    }
                                }
                                if (miss)
                                {
                                    continue;
                                }
                            }
                            RollingLog.Log("Deleting old file: {0}", filename);
                            File.Delete(filename);
                        }
                    }
                    catch (Exception e)
                    {
                        RollingLog.Log("DeleteOldFiles Warning: failed to delete file {0}.  Error {1}", filename, e.Message);
                    }                    
                }
            }
        }

        /// <summary>
        /// Work around bug in UserTaskManager -> this usually means FileStream doesn't like the seek.  Catch it and handle explicitly here.
        /// </summary>
        /// <param name="reader">MemoryStream to read</param>
        /// <returns>A _seekable_ MemoryStream</returns>
        internal static MemoryStream SuckIntoSeekableMemoryStream(Stream reader)
        {
            if (reader == null)
            {
                return null;
            }
            MemoryStream    retVal = new MemoryStream();
            byte[]          buffy = new byte[4096];
            while (true)
            {
                int     n = reader.Read(buffy, 0, buffy.Length);
                if (n <= 0)
                {
                    break;
                }
                retVal.Write(buffy, 0, n);
            }
            retVal.Seek(0, System.IO.SeekOrigin.Begin);
            return retVal;
        }

        public static string FallBackDirectory(string defPath, ref bool reallyFellBack)
        {
            int     separatorIndex = defPath.LastIndexOfAny(new char[] { '\\', '/' });

            char    seperator = defPath[separatorIndex];
            string  firstPart = defPath.Substring(0, separatorIndex);
            string  secondPart = defPath.Substring(separatorIndex + 1);
            string  firstPartMinusEndingNumericChar = firstPart.TrimEnd(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });

            reallyFellBack = (firstPartMinusEndingNumericChar != firstPart);
            defPath = firstPartMinusEndingNumericChar + seperator + secondPart;
            return defPath;
        }

        /// <summary>
        /// Ensure that we understand what we just read...
        /// </summary>
        /// <returns></returns>
        static internal bool VerifySignature(MemoryStream memoryStream)
        {
            bool bHashingIsEnabled = !(PatchSettings.GetIntValue("VerifyDefinitionHashes") == 0);
            bool retVal = false;

            if (!bHashingIsEnabled)
            {
                return true;
            }

            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

            XmlDocument     xmlDoc = new XmlDocument();
            try
            {            
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(memoryStream);

                SignedXml       signedXml = new SignedXml(xmlDoc);
                XmlNodeList     nodeList = xmlDoc.GetElementsByTagName("Signature");

                if (nodeList.Count > 0)
                {
                    signedXml.LoadXml((XmlElement)nodeList[0]);

                    XmlElement  keyInfoXmlElt = signedXml.KeyInfo.GetXml();
                    XmlNodeList nodeListOfCertificates = keyInfoXmlElt.GetElementsByTagName("X509Certificate");

                    if (nodeListOfCertificates.Count > 0)
                    {
                        byte[]  buffer = System.Convert.FromBase64String(nodeListOfCertificates[0].FirstChild.Value);

                        X509Certificate2    cert = new X509Certificate2(buffer);
                        if (!cert.Verify())
                        {                                     
                            ProgressEvent.TriggerEvent(ProgressEventTypes.PETActionFailed, string.Format(PatchResources.GetString("Event.SignatureNotValid")));
                            RollingLog.Log("Certificate fail chain of trust validation.");

                            retVal = false;
                        }
                        else if (signedXml.CheckSignature(cert, true))
                        {               
                            ProgressEvent.TriggerEvent(ProgressEventTypes.PETVerbose, string.Format(PatchResources.GetString("Event.SignatureValid")));
                            RollingLog.Log("Signature valid.");

                            retVal = true;
                        }
                        else
                        {                                    
                            ProgressEvent.TriggerEvent(ProgressEventTypes.PETActionFailed, string.Format(PatchResources.GetString("Event.SignatureNotValid")));
                            RollingLog.Log("Signature is invalid.");
                           
                            retVal = false;
                        }
                    }
                    else
                    {
                        ProgressEvent.TriggerEvent(ProgressEventTypes.PETActionFailed, string.Format(PatchResources.GetString("Event.SignatureNotValid")));
                    }
                }
                else
                {
                    ProgressEvent.TriggerEvent(ProgressEventTypes.PETActionFailed, string.Format(PatchResources.GetString("Event.SignatureNotValid")));
                }    
            }
            catch (Exception e)
            {
                RollingLog.Log("XML signature verification failure: {0}", e.Message);
            }            
            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);

            return retVal;
        }
    }
}
