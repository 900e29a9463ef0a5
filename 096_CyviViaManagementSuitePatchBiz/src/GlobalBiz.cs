/*
 * Gathers static helpers that the console's other code calls directly: native compression, raw
 * byte file I/O, XML serialization to streams, memory and files, and database, registry and
 * license lookups. XML loading goes through DeserializeObjectFromStream, which buffers the input
 * into a seekable MemoryStream and deserializes it. For vulnerability and product documents, or
 * when a hash is given, it also computes a SHA-256 that is stored on the object or compared with
 * the expected value. The file-level serialize and deserialize methods wrap the stream methods in
 * a ten-pass retry loop for files that are briefly in use. Initialize must run before the license
 * flags mean anything: it resets the cached core name, fills every IsLicensed flag and then makes
 * sure the default agent behaviors exist. Spyware counts, the core name and the filter set are
 * held in static fields shared by all callers for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.PatchBiz.Filters;
using CyviVia.ManagementSuite.PatchBiz.XML;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class GlobalBiz
    {
        /// <summary>
        /// Read once when the class is first used; Initialize passes it as the version for every
        /// license lookup.
        /// </summary>
        public static readonly string ProductVersion = LicenseManager.CurrentDatabaseDLLVersionStatic;

        /// <summary>
        /// The native entry points below return buffers owned by the library; each buffer must be
        /// copied into managed memory and then released with FreeResult.
        /// </summary>
        [DllImport("ldzip.dll", EntryPoint = "DecompressData", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr DecompressData(byte[] data, ref int size);

        [DllImport("ldzip.dll", EntryPoint = "CompressData", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr CompressData(byte[] data, ref int size);

        [DllImport("ldzip.dll", EntryPoint = "LDCompressFile", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern uint LDCompressFile(string fileIn, string fileOut);

        [DllImport("ldzip.dll", EntryPoint = "FreeResult", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void FreeResult(IntPtr result);

        /// <summary>
        /// Any nonzero return from the native call counts as success; the library itself reads the
        /// input file and writes the compressed output file.
        /// </summary>
        public static bool CompressFile(string input, string output)
        {
            return (LDCompressFile(input, output) != 0);
        }
        /// <summary>
        /// resultSize goes in as the input length and comes back from the native call as the
        /// compressed length, which sizes the managed array. The native buffer is freed only after
        /// Marshal.Copy has finished, because reading it after FreeResult would touch released
        /// memory.
        /// </summary>
        public static byte[] CompressBytes(byte[] input)
        {
            GC.Collect();

            int resultSize = input.Length;
            IntPtr result = CompressData(input, ref resultSize);

            byte[] compressedBytes = new byte[resultSize];
            Marshal.Copy(result, compressedBytes, 0, resultSize);

            FreeResult(result);
            return compressedBytes;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so afterwards the file holds exactly
        /// fileContents. Any failure, such as a locked file or a missing directory, is logged and
        /// reported as false rather than thrown.
        /// </summary>
        public static bool PutFileContents(string fullPath, byte[] fileContents)
        {
            try
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(File.Open(fullPath, System.IO.FileMode.Create)))
                {
                    binaryWriter.Write(fileContents);
                    return true;
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("PutFileContents failed writing to file '{0}'.  {1}", fullPath, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads the whole file in one call, so its length must fit in an int. An empty file is
        /// treated as an error and yields null, while open failures such as a missing file are not
        /// caught and reach the caller.
        /// </summary>
        public static byte[] GetFileContents(string fullPath)
        {
            byte[] fileContents;
            int fileLength = 0;
            using (FileStream fs = File.OpenRead(fullPath))
            {
                using (BinaryReader binReader = new BinaryReader(fs))
                {
                    fileLength = (int)fs.Length;
                    fileContents = binReader.ReadBytes(fileLength);
                }
            }
            if (fileLength <= 0)
            {
                RollingLog.Log("GetFileContents error: File size was 0 for {0}", fullPath);
                return null;
            }
            return fileContents;
        }

        /// <summary>
        /// Mirrors CompressBytes: resultSize goes in as the compressed length and comes back as the
        /// decompressed length, and the native buffer is copied before FreeResult releases it.
        /// </summary>
        public static byte[] DecompressBytes(byte[] input)
        {
            int resultSize = input.Length;

            IntPtr result = DecompressData(input, ref resultSize);

            byte[] decompressedBytes = new byte[resultSize];
            Marshal.Copy(result, decompressedBytes, 0, resultSize);

            FreeResult(result);
            return decompressedBytes;
        }
       
        /// <summary>
        /// The serializer is built from the runtime type of o, so a derived object is written with
        /// its own members. Any failure, including a null o, is logged and turned into false. The
        /// stream is left open.
        /// </summary>
        public static bool SerializeObjectToStream(Stream writer, Object o)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(o.GetType());
                serializer.Serialize(writer, o);
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Serializes through SerializeObjectToMemory and decodes the bytes as UTF-8, which is the
        /// encoding XmlSerializer writes to a stream by default.
        /// </summary>
        public static string SerializeObjectToString(Object o)
        {
            byte[] value = SerializeObjectToMemory(o);
            return UTF8Encoding.UTF8.GetString(value);
        }


        /// <summary>
        /// Stored per console user: the current UserID is appended to the setting key, so each user
        /// keeps their own choice. A missing setting reads as 1, meaning warn.
        /// </summary>
        public static bool ShouldWarnForOldBases
        {
            get
            {
                return (PatchSettings.GetIntValue("WarnIfOldBases." + UserID, 1) != 0);
            }
            set
            {
                PatchSettings.SetIntValue("WarnIfOldBases." + UserID, value ? 1 : 0);
            }
        }

        /// <summary>
        /// The warning about old gather history data is stored once for all users, not per user.
        /// </summary>
        public static int ShouldWarnForOldGatherHistoryData
        {
            // A missing setting reads as 1; unlike ShouldWarnForOldBases, the raw integer is
            // exposed rather than converted to bool.
            get
            {
                return PatchSettings.GetIntValue("WarnIfOldGatherHistory", 1);
            }
            set
            {
                PatchSettings.SetIntValue("WarnIfOldGatherHistory", value);
            }
        }

        /// <summary>
        /// Up to ten attempts are made. Missing-file, missing-directory and path-too-long errors
        /// stop at once, because retrying cannot help. The handlers for these three must stay above
        /// the IOException handler, since all three derive from IOException. Any other IOException
        /// is taken as the file being in use and is retried after 50 ms. Errors that are not IO
        /// errors are logged and end the loop with false.
        /// </summary>
        public static bool SerializeObjectToFile(object o, string filename)
        {
            for (int pass = 0; pass < 10; pass++)
            {
                try
                {
                    // Make sure the target directory exists before creating the file.
                    string dir = Path.GetDirectoryName(filename);
                    // Directory.CreateDirectory also creates any missing parent folders, so a deep
                    // output path needs no extra setup.
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }

                    // File.Create overwrites an existing file, so each pass starts from an empty
                    // file.
                    using (FileStream fs = File.Create(filename))
                    {
                        return SerializeObjectToStream(fs, o);
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                    RollingLog.Log("File '{0}' not found", filename);
                    break;
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    RollingLog.Log("Directory '{0}' not found", filename);
                    break;
                }
                catch (System.IO.PathTooLongException)
                {
                    RollingLog.Log("Path '{0}' too long", filename);
                    break;
                }
                catch (System.IO.IOException e)
                {
                    // Passes 0 to 8 log the error and sleep; pass 9 is the last one, so there the
                    // exception is rethrown instead of the loop giving up silently.
                    if (pass >= 9)
                    {
                        throw e;
                    }
                    RollingLog.Log("Info: File '{0}' in use on pass {1} in SerializeObjectToFile", filename, pass);
                    Thread.Sleep(50);
                }
                catch (Exception e)
                {
                    RollingLog.Log("SerializeObjectToFile error:  Couldn't serialize to <{0}>.  {1}", filename, e.Message);
                    break;
                }     
            }
            return false;
        }

        /// <summary>
        /// Serializes into a growable MemoryStream and copies its bytes into an exactly sized
        /// array. Returns null when serialization reports failure or any exception occurs; the
        /// exception text goes to the console, not to RollingLog.
        /// </summary>
        public static byte[] SerializeObjectToMemory(object o)
        {
            try
            {
                
                using (MemoryStream stream = new MemoryStream())
                {
                    if (!SerializeObjectToStream(stream, o))
                        return null;
                    byte[] ret = new byte[stream.Length];
                    stream.Seek(0, SeekOrigin.Begin); // Return to beginning of stream for reading.
                    stream.Read(ret, 0, (int)stream.Length);
                    return ret;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("SerializeObjectToMemory failed: " + e.ToString());
            }
            return null;
        }

        /// <summary>
        /// The array is wrapped in a MemoryStream, so DeserializeObjectFromStream uses it directly,
        /// without copying or closing it. No expected hash is passed, so no verification happens;
        /// only the Hash on vulnerability and product objects is filled.
        /// </summary>
        public static object DeserializeObjectFromMemory(byte[] memory, Type type)
        {
            using (MemoryStream stream = new MemoryStream(memory))
            {
                return DeserializeObjectFromStream(stream, type, null);
            }
        }

        /// <summary>
        /// Joins at most maxItems entries with commas and appends an ellipsis when entries were
        /// left out. For example, ["a","b","c"] with maxItems 2 builds "a,b,", the trim gives
        /// "a,b", and because i stopped at 2 while Count is 3 the result is "a,b...". An empty list
        /// gives an empty string, and maxItems 0 with a non-empty list gives just "...".
        /// </summary>
        public static string ToCommaDelimitedString(List<string> strings, int maxItems)
        {
            string retVal = "";
            int i = 0;
            for (; i < strings.Count && i < maxItems; i++)
            {
                retVal += strings[i] + ",";
            }
            // TrimEnd removes the final separator, but it also strips any trailing commas or
            // spaces that belonged to the last item itself.
            retVal = retVal.TrimEnd(new char[] { ',', ' ' });
            if (i < strings.Count)
            {
                retVal += "...";
            }
            return retVal;
        }

        /// <summary>
        /// hash 3rd param results are outputs only.  If sha256 is specified and the hash of the deserialized object doesn't match, the result will be null.
        /// </summary>
        public static object DeserializeObjectFromStream(Stream input, Type type, string sha256)
        {
            // A null stream yields null without throwing.
            if (input == null)
            {
                return null;
            }

            // Any other kind of stream is copied into a seekable MemoryStream, because the code
            // seeks back to the start twice: once to deserialize and once to hash the same bytes.
            // A MemoryStream passed by the caller is used as is, so its position is changed.
            MemoryStream memoryStream = input as MemoryStream;
            if (memoryStream == null)
            {
                memoryStream = CyviVia.ManagementSuite.PatchBiz.XML.StreamHelper.SuckIntoSeekableMemoryStream(input);
            }

            try
            {
                XmlSerializer serializer = new XmlSerializer(type);
                memoryStream.Seek(0, SeekOrigin.Begin);
                object ret = serializer.Deserialize(memoryStream);
                // Rewinds after deserializing so the hash covers the whole document, not just what
                // follows the point where the reader stopped.
                memoryStream.Seek(0, SeekOrigin.Begin);

                string calcSha = "";
                // Vulnerability and product documents are hashed even when no expected hash is
                // given, so their Hash property is filled from the bytes that were read.
                if (ret is VulnerabilityXML || ret is PatchProductXML || !string.IsNullOrEmpty(sha256))
                {
                    try
                    {
                        calcSha = StreamHelper.CalculateSHA256Hash(memoryStream);
                    }
                    catch
                    {
                        // A hashing failure stores this marker instead of throwing, so
                        // deserialization still succeeds when no expected hash was supplied.
                        calcSha = "failed to calculate";
                    }

                    if (ret is VulnerabilityXML)
                    {
                        ((VulnerabilityXML)ret).Hash = calcSha;
                    }
                    else if (ret is PatchProductXML)
                    {
                        ((PatchProductXML)ret).Hash = calcSha;
                    }
                }

                if (sha256 == null) // user doesn't care
                {
                    return ret;
                }

                // On a mismatch the caller gets null even though the XML deserialized. A warning
                // progress event names the expected hash, and for the vulnerability and product
                // types an alert records both hashes together with the object's ToString text.
                if (calcSha != sha256)
                {
                    ProgressEvent.TriggerEvent(ProgressEventTypes.Warning, string.Format(PatchResources.GetString("Sha256DoesntMatch"), sha256));
                    if (type == typeof(VulnerabilityXML) || type == typeof(PatchProductXML))
                    {
                        HashesDidntMatchAlert.AddInstance(ret.ToString(), sha256, calcSha);
                    }
                    return null;
                }

                return ret;
            }
            finally
            {
                // Only the copy made above is closed; a MemoryStream passed in by the caller stays
                // open and remains the caller's to dispose.
                if (memoryStream != input && memoryStream != null)
                {
                    memoryStream.Close();
                }
            }
        }

        /// <summary>
        /// Uses the same ten-pass retry scheme as SerializeObjectToFile, plus a rule for memory. An
        /// OutOfMemoryException on the first pass waits five seconds and retries, while one on a
        /// later pass is logged and returns null. A missing file, a missing directory or a path
        /// that is too long returns null after logging. Exceptions that are neither IO nor
        /// out-of-memory errors are not caught and reach the caller.
        /// </summary>
        public static object DeserializeObjectFromFile(string filename, Type type)
        {
            for (int pass = 0; pass < 10; pass++)
            {
                try
                {
                    using (FileStream fs = File.OpenRead(filename))
                    {
                        try
                        {

                            // Collecting before each attempt frees memory ahead of the full
                            // in-memory copy that DeserializeObjectFromStream builds for a file
                            // stream.
                            GC.Collect();
                            return DeserializeObjectFromStream(fs, type, null);
                        }
                        catch (OutOfMemoryException)
                        {
                            if (pass == 0)
                            {
                                Thread.Sleep(5000);
                                // continue leaves the using block, so the file handle is closed
                                // before the next pass reopens the file.
                                continue;
                            }
                            RollingLog.Log("DeserializeFromFile failed reading '{0}'.  Out of memory exception.", filename);
                            return null;
                        }
                    }
                }
                catch (System.IO.FileNotFoundException)
                {
                    RollingLog.Log("File '{0}' not found", filename);
                    break;
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    RollingLog.Log("Directory '{0}' not found", filename);
                    break;
                }
                catch (System.IO.PathTooLongException)
                {
                    RollingLog.Log("Path '{0}' too long", filename);
                    break;
                }
                catch (System.IO.IOException e)
                {
                    // Pass 9 is the last attempt, so the in-use error is rethrown instead of
                    // returning null.
                    if (pass >= 9)
                    {
                        throw e;
                    }
                    RollingLog.Log("Info: File '{0}' in use on pass {1} in DeserializeObjectFromFile", filename, pass);
                    Thread.Sleep(50);
                }
            }
            return null;
        }

        /// <summary>
        /// Both user properties read the current console user on every access, so they follow a
        /// change of user without any reset.
        /// </summary>
        public static string UserName
        {
            get
            {
                return DBConsoleUser.CurrentUser.UserName;
            }
        }

        public static int UserID
        {
            get
            {
                return DBConsoleUser.CurrentUser.ID;
            }
        }

        /// <summary>
        /// Loaded lazily on first read and then kept; assigning null makes the next read
        /// deserialize the saved filters again.
        /// </summary>
        private static Filters.Filters _filters = null;
        public static Filters.Filters filters
        {
            get
            {
                if (_filters == null)
                {
                    _filters = Filters.Filters.Deserialize();
                }
                return _filters;
            }
            set
            {
                _filters = value;
            }
        }

        public static Filter CurrentActiveFilter = null;

        /// <summary>
        /// This is a temporary solution to check whether or not we have spyware signature information initialized when browsing the Spyware definitions UI
        /// </summary>
        public static bool SpywareCountsNeedInitialization
        {
            // Only the family and signature counts are checked. If InitializeSpywareDefInfo fails
            // before it sets these two, they stay null and this stays true.
            get
            {
                return (SpywareFamilyCount == null || SpywareSignatureCount == null);
            }
        }

        // These are set in InitializeSpywareDefInfo which may be called by different entry points
        public static string SpywareFamilyCount = null;
        /// <summary>
        /// Counts are kept as display strings, and are set to "0" when no signature file exists.
        /// </summary>
        public static string SpywareSignatureCount = null;
        public static string SpywareRegistryCount = null;
        public static string SpywareFileHashCount = null;
        public static string SpywareFileNameCount = null;
        public static string SpywareDeepRegistryCount = null;
        public static string SpywareFolderCount = null;
        public static string SpywareHostCount = null;
        public static string SpywareProcessCount = null;

        /// <summary>
        /// All license flags stay false until Initialize has queried the license manager.
        /// </summary>
        public static bool PatchManagerIsLicensed = false;
        public static bool SecurityManagerIsLicensed = false;
        public static bool BlockerIsLicensed = false;
        public static bool SpywareIsLicensed = false;
        public static bool SoftwareIsLicensed = false;
        public static bool DriversIsLicensed = false;
        public static bool AVIsLicensed = false;
        public static bool CyviViaAVIsLicensed = false;
        public static bool CyviViaAVSubscriptionIsLicensed = false;
        public static bool HipsIsLicensed = false;
        public static bool CyviViaFirewallIsLicensed = false;
        public static bool DeviceControlIsLicensed = false;
        public static bool CustomDefinitionIsLicensed = false;
        public static bool WindowsFirewallIsLicensed = false;
        public static bool SLMIsLicensed = false;

        /// <summary>
        /// Looks up the ID of the console user named "Public User". -1 is returned on any database
        /// error, and it is also the fallback argument given to ExecuteScalarP.
        /// </summary>
        public static int GetAUserID()
        {
            try{
                    return DB.db.ExecuteScalarP("SELECT ConsoleUser_Idn from ConsoleUser where Username = ?", -1, "Public User");
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return -1;
            }
        }


        /// <summary>
        /// Reads the signature file from the core's ldlogon share by UNC path, so that share must
        /// be reachable from this machine. A missing file counts as no definitions installed and
        /// sets every count to "0". A read or parse failure is only logged, and any count not yet
        /// assigned keeps its earlier value, which may still be null.
        /// </summary>
        public static void InitializeSpywareDefInfo(string corename)
        {
            // For corename "core1" this gives \\core1\ldlogon\spyware\signatures.xml.
            string filePath = string.Format("\\\\{0}\\ldlogon\\spyware\\signatures.xml", corename);

            // first check if we even have some initial SPL installed
            if (!File.Exists(filePath))
            {
                SpywareFamilyCount = "0";
                SpywareSignatureCount = "0";
                SpywareRegistryCount = "0";
                SpywareFileHashCount = "0";
                SpywareFileNameCount = "0";
                SpywareDeepRegistryCount = "0";
                SpywareFolderCount = "0";
                SpywareHostCount = "0";
                SpywareProcessCount = "0";
            }
            else
            {
                // sniff out the information for counting signatures/families
                try
                {
                    SignatureXML signatures = SignatureXML.Deserialize(filePath);

                    // display the spyware info
                    SpywareFamilyCount = signatures.family.ToString();
                    SpywareSignatureCount = signatures.SignaturesCount.ToString();
                    SpywareRegistryCount = signatures.registry.ToString();
                    SpywareFileHashCount = signatures.filehash.ToString();
                    SpywareFileNameCount = signatures.filename.ToString();
                    SpywareDeepRegistryCount = signatures.deepregistry.ToString();
                    SpywareFolderCount = signatures.folder.ToString();
                    SpywareHostCount = signatures.host.ToString();
                    SpywareProcessCount = signatures.process.ToString();
                }
                catch (Exception e)
                {
                    RollingLog.Log("InitializeSpywareDefInfo ERROR: " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Returns a core name like "coreone", NOT "\\coreone\LDLogon"
        /// </summary>
        private static string _corename = null;
        /// <summary>
        /// Cached after the first database read; Initialize clears the cache so that a new login
        /// reads the core name again.
        /// </summary>
        public static string CoreName
        {
            get
            {
                if (_corename == null)
                {
                    _corename = DB.db.CoreName;
                }
                return _corename;
            }
        }

        /// <summary>
        /// This can return null for a variety of reasons.  If the LDLogon doesn't exist and this is 
        /// run on a node you can't get LDLogon.
        /// </summary>
        public static string LDLogon
        {
            // Tries the core's LDLogon share first; for core "core1" that is \\core1\LDLogon\. The
            // local path from DB.LDLogonPath is used only when that share is not reachable and
            // this machine is itself the core. On any other machine the share path is returned
            // even if it does not exist.
            get
            {
                string retVal;
                retVal = string.Format(@"\\{0}\LDLogon\", CoreName);
                if (!Directory.Exists(retVal) && IsCoreServer())
                {
                    retVal = DB.LDLogonPath + @"\";
                }
                return retVal;
            }
        }

        /// <summary>
        /// Can return null if it can't find the ldmain.
        /// </summary>
        public static string LDMain
        {
            // Follows the same rule as LDLogon, using the LDMain share and DB.LDMainPath; both
            // results end with a backslash so callers can append file names.
            get
            {
                string retVal;
                retVal = string.Format(@"\\{0}\LDMain\", CoreName);
                if (!Directory.Exists(retVal) && IsCoreServer())
                {
                    retVal = DB.LDMainPath + @"\";
                }
                return retVal;
            }
        }

        public static bool IsCoreServer()
        {
            return DB.db.IsCore;
        }

        public static LicenseManager LicenseManager = null;

        /// <summary>
        /// A core counts as a rollup only when the Rollup value under the local connection key
        /// converts to 1. A missing key means not a rollup, and a missing value defaults to 0.
        /// </summary>
        public static bool IsRollupCore()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Core\Connections\Local"))
            {
                if (key != null)
                {
                    object val = key.GetValue("Rollup", 0);
                    if (Convert.ToInt32(val) == 1)
                    {
                        //this is a rollup core
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null if not found, and also checks for DBNull.Value
        /// </summary>
        /// <param name="row"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        static object GetOptionalRowValue(DataRow row, string name)
        {
            // Lets callers read columns that a given query may not return: a missing column and a
            // database null both become null instead of throwing.
            if (!row.Table.Columns.Contains(name))
            {
                return null;
            }
            if (row[name] == null || row[name] == DBNull.Value)
            {
                return null;
            }
            return row[name];
        }

        /// <summary>
        /// Trims surrounding whitespace from the value's string form; a missing column or a null
        /// value gives null, not an empty string.
        /// </summary>
        public static string GetOptionalRowStringValue(DataRow row, string name)
        {
            object val = GetOptionalRowValue(row, name);
            if (val == null) 
            {
                return null;
            }
            return val.ToString().Trim();
        }

        /// <summary>
        /// Any exception from RowHelper.GetInt is swallowed and defaultValue is returned instead.
        /// </summary>
        public static int GetOptionalRowIntValue(DataRow row, string columnName, int defaultValue)
        {
            try
            {
                return RowHelper.GetInt(row, columnName, defaultValue);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Must run after a console login and before any IsLicensed flag is read. Each flag comes
        /// from a license lookup by product name at ProductVersion. The default agent behaviors are
        /// checked last, after all the flags are set.
        /// </summary>
        public static void Initialize(bool vaminer)
        {
            // Reset corename when the login screen is up and we go back in time
            _corename = null;
            
            // Built only once; later Initialize calls reuse the same license manager.
            if (LicenseManager == null)
            {
                LicenseManager = new LicenseManager();
            }

            License patchLicense = LicenseManager.GetLicense("Patch Management", ProductVersion);
            PatchManagerIsLicensed = patchLicense.IsAuthorized;
            SLMIsLicensed = LicenseManager.IsSLMAuthorized();

            License securityLicense = LicenseManager.GetLicense("Security Management", ProductVersion);
            SecurityManagerIsLicensed = securityLicense.IsAuthorized;

            License spywareLicense = LicenseManager.GetLicense("Spyware", ProductVersion);
            SpywareIsLicensed = spywareLicense.IsAuthorized;

            License blockerLicense = LicenseManager.GetLicense("ApplicationBlocker", ProductVersion);
            BlockerIsLicensed = blockerLicense.IsAuthorized;

            License softwareLicense = LicenseManager.GetLicense("PatchSoftware", ProductVersion);                        
            SoftwareIsLicensed = softwareLicense.IsAuthorized;

            License avbasicLicense = LicenseManager.GetLicense("PatchAV", ProductVersion);
            AVIsLicensed = avbasicLicense.IsAuthorized;

            License cyviviaAvLicense = LicenseManager.GetLicense("CyviViaAV", ProductVersion);
            CyviViaAVIsLicensed = cyviviaAvLicense.IsAuthorized;

            // Without the CyviViaAV license, the AVAlertMask setting is forced to 0 on every
            // initialization.
            if (!CyviViaAVIsLicensed)
            {
                PatchSettings.SetIntValue("AVAlertMask", 0);
            }

            License cyviviaAvSubLicense = LicenseManager.GetLicense("CyviViaAVSubscription", ProductVersion);
            CyviViaAVSubscriptionIsLicensed = cyviviaAvSubLicense.IsAuthorized;

            License customDefLicense = LicenseManager.GetLicense("DALSALORPatchCustomDefinitions", ProductVersion);
            CustomDefinitionIsLicensed = customDefLicense.IsAuthorized;

            License driversLicense = LicenseManager.GetLicense("PatchDrivers", ProductVersion);
            DriversIsLicensed = driversLicense.IsAuthorized;

            License hipsLicense = LicenseManager.GetLicense("HIPS", ProductVersion);
            HipsIsLicensed = hipsLicense.IsAuthorized;

            License cyviviaFirewallLicense = LicenseManager.GetLicense("CyviViaFirewall", ProductVersion);
            CyviViaFirewallIsLicensed = cyviviaFirewallLicense.IsAuthorized;

            License deviceControlLicense = LicenseManager.GetLicense("DeviceControl", ProductVersion);
            DeviceControlIsLicensed = deviceControlLicense.IsAuthorized;

            License windowsFirewallLicense = LicenseManager.GetLicense("WindowsFirewall", ProductVersion);
            WindowsFirewallIsLicensed = windowsFirewallLicense.IsAuthorized;

            EnsureDefaultAgentBehaviorsExist();
        }

        /// <summary>
        /// For each of the four behavior types, the default behavior ID is first looked up as a
        /// GUID. If that fails and the ID parses as an integer, it is tried as a numeric ID, and if
        /// both fail a new behavior of that type is created. Only behaviors that were not found by
        /// GUID are changed: they get owner 1 and are saved. Rollup cores skip the whole check.
        /// </summary>
        private static void EnsureDefaultAgentBehaviorsExist()
        {
            if (IsRollupCore())
            {
                return;
            }

            BehaviorTypeEnum[] behaviorTypesForDefaultGuids = { BehaviorTypeEnum.IsPatch, BehaviorTypeEnum.IsSpyware, BehaviorTypeEnum.IsAV, BehaviorTypeEnum.IsSecurity };
            foreach (BehaviorTypeEnum behaviorType in behaviorTypesForDefaultGuids)
            {
                string defaultBehaviorGuid = AgentBehaviors.AgentBehavior.GetDefaultBehaviorID(behaviorType);
                AgentBehaviors.AgentBehavior behaviorWithDefaultID = AgentBehaviors.AgentBehavior.FindWithGuid(behaviorType, defaultBehaviorGuid);

                if (behaviorWithDefaultID == null)
                {
                    int id = 0;
                    if (int.TryParse(defaultBehaviorGuid, out id))
                    {
                        // guessing that guid is an id
                        behaviorWithDefaultID = AgentBehaviors.AgentBehavior.Find(id, behaviorType);
                    }

                    if (behaviorWithDefaultID == null)
                    {
                        behaviorWithDefaultID = AgentBehaviors.AgentBehavior.GetNewBehavior(behaviorType);
                    }

                    // The numeric and string owner fields are both set to the same value, whether
                    // the behavior was found by numeric ID or newly created.
                    behaviorWithDefaultID.OwnerID = 1;
                    behaviorWithDefaultID.Owner = "1";
                    behaviorWithDefaultID.Save(true);
                }
            }
        }

        /// <summary>
        /// returns DateTime.MinValue if the column doesn't exist
        /// </summary>
        internal static DateTime GetOptionalRowDateValue(DataRow row, string name)
        {
            // Every failure path, including a value that Convert.ToDateTime cannot convert,
            // returns DateTime.MinValue, so a caller cannot tell a missing column from a bad
            // value.
            try
            {
                if (!row.Table.Columns.Contains(name))
                {
                    return DateTime.MinValue;
                }
                if (row[name] == null || row[name] == DBNull.Value)
                {
                    return DateTime.MinValue;
                }
                return Convert.ToDateTime(row[name]);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Works as an upsert keyed on computer and task: an existing row has its log text
        /// replaced, and otherwise a new row is inserted. Only the insert traps OleDb errors, which
        /// it logs; errors from the lookup or the update reach the caller.
        /// </summary>
        public static void SetDistributionTaskLog(int computerIdn, int taskIdn, string log)
        {
            string query = "select DistributionTaskLog_Idn from distributionTaskLog where computer_idn = ? AND ld_task_idn = ?";

            // -1 is the fallback argument for this scalar query; any result that is not positive
            // leads to an insert.
            int dlIdn = DB.db.ExecuteScalarP(query, -1, computerIdn, taskIdn);

            if (dlIdn > 0)
            {
                DB.db.ExecuteNonQueryP("update distributiontasklog set logdata = ? where DistributionTaskLog_Idn = ?",
                                       log, dlIdn);
                return;
            }

            try
            {
                DB.db.ExecuteNonQueryP("insert into distributiontasklog (logdata, computer_idn, ld_task_idn) values (?, ?, ?)",
                                       log, computerIdn, taskIdn);
            }
            catch (System.Data.OleDb.OleDbException oe)
            {
                RollingLog.Log("Error: Unable to add log message for computer: {0}, task {1}.  OleDB error: {2}", computerIdn, taskIdn, oe.Message);
            }
        }
        
        /// <summary>
        /// An unknown query GUID logs a warning and returns false. When the stored results were
        /// last resolved more than an hour ago, the query is resolved again before counting, so old
        /// results are refreshed first.
        /// </summary>
        public static bool IsComputerInQueryResult(string queryGuid, int computerIdn)
        {
            EQuery q = (EQuery) EQuery.LoadFromDB(typeof(EQuery), DBLoadSaveLevel.Standard, queryGuid);
            if (q == null)
            {
                RollingLog.Log("IsComputerInQueryResult WARNING: query '{0}' not found", queryGuid);
                return false;
            }

            // See if it's outdated
            if (DateTime.Now - q.LastResolvedDate > new TimeSpan(1, 0, 0))
            {
                ScheduledQueryResolution resolver = new ScheduledQueryResolution();
                resolver.ResolveDalQuery(q.ID);
            }

            // Counts the rows in ScheduledQueriesTemp for this query and computer with Query_Type
            // 1; any positive count means the computer is in the result.
            int rows = DB.db.ExecuteScalarP("Select count(Target_Idn) from ScheduledQueriesTemp where Query_Type = 1 and Query_Idn = ? and Target_Idn = ?", -1, q.ID, computerIdn);
            return (rows > 0);
        }

        /// <summary>
        /// Builds a short caller description from the current thread's stack. Element 0 is skipped,
        /// then up to two following entries are joined with spaces; for a stack of five lines, i
        /// takes the values 1 and 2.
        /// </summary>
        public static string CyviViaStackTrace
        {
            get
            {
                string ret = "";
                StackTrace frame = new StackTrace();

                // Line endings are normalized to a single newline before splitting, so that each
                // frame ends up in its own element.
                string[] stk = frame.ToString().Replace("\r\n", "\n").Split('\n');
                for (int i = 1; i < Math.Min(stk.Length, 3); i++)
                {
                    ret += stk[i].Trim() + " ";
                }
                return ret;
            }
        }
    }
}
