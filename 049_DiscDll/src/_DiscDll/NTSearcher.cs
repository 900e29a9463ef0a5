using System;
using System.DirectoryServices;

namespace _DiscDll
{
    /// <summary>
    /// Searcher for NT domain use WinNT:// as ServerPath,
    /// the server name must be the domain name, and account is different with AD
    /// </summary>
    public class NTSearcher : Searcher
    {
        /// <summary>
        /// Public and static, so changing it changes the path that every NTSearcher binds to.
        /// </summary>
        public static string schemeName = "WinNT";

        #region Constructors

        public NTSearcher()
        {
            this.Server = "exampledomain";
        }

        public NTSearcher(string server)
        {
            this.Server = server;
        }
        #endregion

        #region Searcher Override

        /// <summary>
        /// public NTSearcher.Search
        /// 
        /// Search Domain.
        /// </summary>
        public bool Search(string server)
        {
            // Replaces only the server; any user and password set earlier stay in use.
            this.Server = server;
            return Search();

        }
        #endregion
        #region NTDomain info equire utilities

        /// <summary>
        /// protected NTSearcher.EnumEntry
        /// 
        /// Enumerate the children of a DirectoryEntry.
        /// </summary>
        /// <param name="entry">a DirectoryEntry</param>
        protected void EnumEntry(DirectoryEntry entry)
        {
            System.Console.WriteLine(entry.SchemaClassName + ":  " + entry.Name);
            try
            {
                // Only direct children of the domain entry are visited, not nested containers.
                foreach (DirectoryEntry child in entry.Children)
                using (child)
                {
                    if (child.SchemaClassName == "Computer")
                    {
                        string netbiosName = String.Empty;
                        try
                        {
                            // If reading the name fails, the computer is still added, with empty
                            // names.
                            netbiosName = child.Name;
                        }
                        #region Catalog Exception
                        catch
                        {
                        } 
                        #endregion

                        Add(new SearchInfo(netbiosName, netbiosName, this.Server, string.Empty, string.Empty, "computer"));

                    }
                    else if (child.SchemaClassName == "PrintQueue")
                    {
                        try
                        {
                            Add(new SearchInfo(child.Name, child.Name, this.Server, string.Empty, string.Empty, "printer"));

                        }
                        catch
                        {

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while enumerating ends the loop but keeps the entries already
                // added, and Search still returns true because it never sees the exception.
                System.Console.Write("Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// protected NTSearcher.EnumEntryWithPath
        /// 
        /// Recursive Function to Enumerate a DirectoryEntry.
        /// </summary>
        /// <param name="entry">a DirectoryEntry object</param>
        /// <param name="prefix">hierarchical path</param>
        protected void EnumEntryWithPath(DirectoryEntry entry, string prefix)
        {
            string path = prefix;
            // Joins names with dots, so a child "PC1" under "DOM" prints as "DOM.PC1".
            path += (prefix.Length == 0 ? string.Empty : @".");
            path += entry.Name;
            System.Console.WriteLine(entry.SchemaClassName + ":  " + path);
            try
            {
                foreach (DirectoryEntry child in entry.Children)
                    EnumEntryWithPath(child, path);
            }
            catch (Exception ex)
            {
                System.Console.Write("Exception: " + ex.Message);
            }
        } 
        #endregion

        #region Virtual Functions 
        /// <summary>
        /// Search
        /// Enumerates the computers and print queues of the NT domain.
        /// </summary>
        /// <returns></returns>
        public override bool Search()
        {
            string scheme = BuildServerPath(NTSearcher.schemeName, Server);

            DirectoryEntry root;
            // With an empty user name, the bind runs under the caller's own security context;
            // otherwise User and Password are passed.
            root = User.Length == 0 ? new DirectoryEntry(scheme): new DirectoryEntry(scheme, User, Password);
            try
            {
                EnumEntry(root);
                return true;
            }
            catch (Exception ex)
            {
                // Only exceptions that escape EnumEntry reach this catch, since EnumEntry handles
                // failures during enumeration itself.
                this.Error = ex.Message;
                return false;
            }
            finally
            {
                // Runs on both the success and the failure path, so the bound entry is always
                // released before the forced collection.
                root.Close();
                root.Dispose();
                root = null;

                GC.Collect();
            }
            
        } 
        #endregion

    }

}
