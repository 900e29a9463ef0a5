// System.DirectoryServices.DirectorySearcher as the suite calls it: a subtree query under an
// entry, over the entry's own connection.
using System.DirectoryServices.Protocols;

namespace System.DirectoryServices
{
    public class DirectorySearcher : IDisposable
    {
        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            SearchRoot = searchRoot;
            Filter = "(objectClass=*)";
        }

        public DirectoryEntry SearchRoot { get; set; }
        public string Filter { get; set; }

        /// <summary>The first match, or null when none.</summary>
        public SearchResult FindOne()
        {
            SearchResultEntryCollection entries = SearchRoot.Search(Filter, SearchScope.Subtree, 1);
            return entries.Count == 0 ? null : new SearchResult(SearchRoot.PathOfEntry(entries[0].DistinguishedName));
        }

        public void Dispose() { }
    }

    public class SearchResult
    {
        internal SearchResult(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }
}
