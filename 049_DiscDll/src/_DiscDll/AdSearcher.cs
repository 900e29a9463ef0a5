/*
 * Queries a directory server over LDAP for computer and print-queue objects and records each one
 * found as a SearchInfo through the base class's Add. Search builds the server path and opens a
 * directory entry, using the stored credentials only when a user name is set. It runs the computer
 * search and then, only if that succeeded, the printer search. Each search gets a fresh
 * DirectorySearcher with shared defaults, a class filter and a short property list. Failures are
 * recorded in Error and reported as false.
 */
using System;
using System.DirectoryServices;
using System.Text;
using CyviVia.ManagementSuite.Database;


namespace _DiscDll
{
    #region class AdSearcher
    /***********************************
     * Summary - class AdSearcher
     * 
     * 
     * Requirements
     * 
     * 1) The Searcher class contains a helper function
     *    used by this class and the Snmp class to build URI's
     *    called BuildServerPath
     *    
     * 2) there is more documentation in the source code
     *    documentation project:
     *    
     *    source/devices/searcher/documentation.cs
     ***********************************/
    public class AdSearcher : Searcher
    {

        #region static variables
        /// <summary>
        /// This scheme name is passed to BuildServerPath to form the path for every search.
        /// </summary>
        public static string schemeName = "LDAP";
        #endregion static variables

        #region constructors
        public AdSearcher()
        {
            Server = "directory.example";
        }

        public AdSearcher(string server)
        {
            Server = server;
        }

        #endregion constructors

        #region Search Methods
        /// <summary>
        /// Returns true only when both the computer and printer searches succeed. Any exception is
        /// swallowed and gives false, and the entry is always closed and disposed.
        /// </summary>
        public override bool Search()
        {
            DirectoryEntry entry = null;
            string adPath = GetLdapPathForServer();
            bool success = false;

            try
            {
                entry = CreateDefaultDirectoryEntry(adPath);

                if (entry != null)
                {
                    success = AddComputers(entry);
                    // Printers are searched only after the computer search succeeds. Computers
                    // already added stay added even if the printer search then fails.
                    if (success) success =AddPrinters(entry);
                }

            }
            catch { }
            finally
            {
                if (entry != null)
                {
                    entry.Close();
                    entry.Dispose();
                }

                GC.Collect();
            }

            return success;
        }

        #endregion Search Methods

        #region helper methods
        private string GetLdapPathForServer()
        {
            return BuildServerPath(schemeName, Server);
        }

        // create precursor to final searcher object

        /// <summary>
        /// This function create a DirectoryEntry based on the supplied LDAP path
        /// </summary>
        /// <param name="path">the scope of the search - on MS-AD this can be (server:port/string) where string is the DSN format identifier for the domain</param>
        private DirectoryEntry CreateDefaultDirectoryEntry(string path)
        {
            DirectoryEntry entry;

            // These flags apply only to the branch with credentials below.
            AuthenticationTypes authType = AuthenticationTypes.None;
            // this fetches server name but not the faster cached search results
            authType |= AuthenticationTypes.ReadonlyServer;

            // With no user name, the path-only constructor is used, which binds with the current
            // process's security context.
            if (User.Length > 0)
            {
               entry = new DirectoryEntry(path, User, Password, authType);
            }
            else
                entry = new DirectoryEntry(path);

            return entry;
        }

        private bool AddComputers(DirectoryEntry entry)
        {
            DirectorySearcher searcher = null;
            SearchResultCollection entries = null;
            try
            {
                searcher = new DirectorySearcher(entry);
                entries = FetchComputerEntries(searcher);
                // Every result is turned into an item before the method returns true. An exception
                // part-way through keeps the items already added and records the message in Error.
                ProcessComputerResults(entries);
                return true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            finally
            {
                // SearchResultCollection holds unmanaged resources, so it is disposed here whether
                // the search succeeded or failed.
                if (entries != null)
                    entries.Dispose();

                if (searcher != null)
                    searcher.Dispose();
            }
            return false;
        }

        private bool AddPrinters(DirectoryEntry entry)
        {
            DirectorySearcher searcher = null;
            SearchResultCollection entries = null;
            try
            {
                searcher = new DirectorySearcher(entry);
                entries = FetchPrinterEntries(searcher);
                ProcessPrinterResults(entries);
                return true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }
            finally
            {
                if (entries != null)
                    entries.Dispose();

                if (searcher != null)
                    searcher.Dispose();
            }
            return false;

        }

        #region --- ComputerType ---
        private SearchResultCollection FetchComputerEntries(DirectorySearcher search)
        {
            // name and cn feed the item name, dNSHostName the DNS name, and the three
            // operatingSystem fields the combined description.
            string[] properties = { "cn", "name", "dNSHostName", "operatingSystem", "operatingSystemVersion", "operatingSystemServicePack" };
            return FetchEntries(search, "computer", properties);
        }
        #endregion ComputerType

        #region PrinterType
        private SearchResultCollection FetchPrinterEntries(DirectorySearcher search)
        {
            // Printers are defined with DN attributes; these
            // attributes can contain the string "DNS Host Name", but this
            // is document as being not viable for Extrranet - DNS resolution.
            // go ahead and ask for this value, but basically be prepared to
            // receive nothing for the DNS name.
            string[] properties = { "cn", "name", "printerName"};
            // Printers are matched by the printQueue object class.
            SearchResultCollection collection =
                FetchEntries(search, "printQueue", properties);
            RollingLog.Log("LDAP Count({0}) : {1}", "printQueue", collection.Count);
            return collection;
        }
        #endregion PrinterType

        /// <summary>
        /// Common code containing parameters for LDAP search for any object class
        /// </summary>
        /// <param name="search"></param>
        /// <param name="objectClass"></param>
        private static SearchResultCollection FetchEntries(DirectorySearcher search,
                                                           string objectClass,
                                                           string[] parametersToLoad)
        {
            // Each call receives a new searcher, so property lists from an earlier search do not
            // build up in PropertiesToLoad.
            SetSearchDefaults(search);
            SetSearchFilter(search, objectClass);
            SetSearchSelections(search, parametersToLoad);
            // FindAll runs the query at this point; SizeLimit and PageSize from the defaults
            // govern how many entries come back and how they are fetched.
            SearchResultCollection ret = search.FindAll();
            RollingLog.Log("LDAP Count({0}) : {1}", objectClass, ret.Count);
            return ret;
        }

        private static void SetSearchFilter(DirectorySearcher search, string objectClass)
        {
            // set the object classes to return
            search.Filter = string.Format("(objectClass={0})", objectClass);
        }

        private static void SetSearchSelections(DirectorySearcher search, params string[] propertiesToLoad)
        {
            // search for all computers, with a limited property set
            foreach (string s in propertiesToLoad)
                search.PropertiesToLoad.Add(s);
        }

        private static void SetSearchDefaults(DirectorySearcher search)
        {

            // Set the scope of the search - all domain adjacent subtrees
            search.SearchScope = SearchScope.Subtree;
            // better not need to make this any larger
            search.SizeLimit = 10000;
            // A nonzero page size makes the results come back in pages of 500, while SizeLimit
            // caps the total at 10000 entries.
            search.PageSize = 500;
            search.ServerTimeLimit = TimeSpan.FromSeconds(300);

        }

        /************************************
         * Parsing methods
         * 
         * For the purposes of discovery,
         * The MSAD server will parse for 4 different properties:
         * 1) General Information
         *      - Computer Name
         *      - Description
         *      - DNS Host Name (Dn Name)
         * 2) Operating System
         *      - Operating System (Os Description)
         * 3) General Information
         *      - Description
         * 4) Location
         *      - Location
         * 
         * *********************************/
        // These routines are used to process the ldap results form the server
        private void ProcessComputerResults(SearchResultCollection collection)
        {
            // Name and DNS name fill in for each other. For example, name "WS01" with no
            // dNSHostName records "WS01" for both. When both are empty, the item is still added
            // with empty strings.
            foreach (SearchResult res in collection)
            {
                    string strName = GetComputerName(res);
                    string strOSDescription = GetOSDescription(res);
                    string strDnsNname = GetDnsName(res);
                    if (strName.Length == 0)
                        strName = strDnsNname;
                    if (strDnsNname.Length == 0)
                        strDnsNname = strName;

                    // Add the item
                    AddNewItem(strName, strDnsNname, strOSDescription, "computer");
            }
        }

        private void ProcessPrinterResults(SearchResultCollection collection)
        {
            // Print queues carry no operating system data here, so every printer gets an empty
            // description.
            string strOSDescription = string.Empty;
            string strPrinter;
            foreach (SearchResult res in collection)
            {
                // printerName supplies both the name and the DNS name, and both are empty when the
                // attribute is missing.
                strPrinter = GetPrinterName(res);
                AddNewItem(strPrinter, strPrinter, strOSDescription, "printer");
            }

        }

        private void AddNewItem(string name, string dnsname, string os, string type)
        {
            string description = string.Empty;
            // The server that answered is recorded with each item, and the description is always
            // empty.
            SearchInfo info = new SearchInfo(name, dnsname, Server, description, os, type);

            Add(info);
        }
        #endregion helper methods

        #region parsing methods
        /// <summary>
        /// Returns only the first value of a property. A missing property or any exception gives an
        /// empty string, never null, so callers can test Length directly.
        /// </summary>
        private static string SafeGetValue(SearchResult res, string propertyName)
        {
            string text = string.Empty;
            try
            {
                if (res.Properties.Contains(propertyName))
                {
                    text = res.Properties[propertyName][0].ToString();
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
            }

            return text;
        }
        private static string GetComputerName(SearchResult res)
        {
            // The name attribute is preferred, with cn as the fallback when it is empty.
            string computerName = SafeGetValue(res, "name");
            if (computerName.Length <= 0 )
              computerName = SafeGetValue(res, "cn");
            return computerName;
        }
        private static string GetOSDescription(SearchResult res)
        {
            StringBuilder bldr = new StringBuilder();

            // The version and service pack are appended, each after a space, only when
            // operatingSystem is present. For example "OSName", "6.1" and "SP1" give "OSName 6.1
            // SP1", while a missing operatingSystem gives an empty string even if a version
            // exists.
            string version = SafeGetValue(res, "operatingSystem");
            if (version.Length > 0)
            {
                bldr.Append(version);
                version = SafeGetValue(res, "operatingSystemVersion");
                if (version.Length > 0)
                {
                    bldr.AppendFormat(" {0}", version);
                }

                version = SafeGetValue(res, "operatingSystemServicePack");
                if (version.Length > 0)
                {
                    bldr.AppendFormat(" {0}", version);
                }
            }

            return bldr.ToString();
        }

        private static string GetDnsName(SearchResult res)
        {
            string dnsName = SafeGetValue(res, "dNSHostName");
            return dnsName;
        }
        private static string GetPrinterName(SearchResult res)
        {
            string printerName = SafeGetValue(res, "printerName");
            return printerName;
        }
        #endregion parsing methods

    }
    #endregion Class AdSearcher
}
