// System.DirectoryServices.DirectorySearcher as the suite calls it: a subtree query under an
// entry, over the entry's own connection. A result's properties are the entry's attributes under
// lower-case names, with distinguishedname and adspath, as ADSI gives them.
using System.Collections;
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
        /// <summary>At most this many results (0: the server's limit).</summary>
        public int SizeLimit { get; set; }
        /// <summary>ADSI pages a search with a page size; here the results come in one reply.</summary>
        public int PageSize { get; set; }

        /// <summary>The first match, or null when none.</summary>
        public SearchResult FindOne()
        {
            SearchResultEntryCollection entries = SearchRoot.Search(Filter, SearchScope.Subtree, 1, "*");
            return entries.Count == 0 ? null : Result(entries[0]);
        }

        public SearchResultCollection FindAll()
        {
            SearchResultCollection results = new SearchResultCollection();
            foreach (SearchResultEntry entry in SearchRoot.Search(Filter, SearchScope.Subtree, SizeLimit, "*")) results.Add(Result(entry));
            return results;
        }

        private SearchResult Result(SearchResultEntry entry)
        {
            SearchResult result = new SearchResult(SearchRoot.PathOfEntry(entry.DistinguishedName));
            foreach (DirectoryAttribute a in entry.Attributes.Values) result.Properties.Add(a.Name, DirectoryEntry.ValuesOf(a));
            result.Properties.Add("distinguishedname", new object[] { entry.DistinguishedName });
            result.Properties.Add("adspath", new object[] { result.Path });
            return result;
        }

        public void Dispose() { }
    }

    public class SearchResult
    {
        internal SearchResult(string path)
        {
            Path = path;
            Properties = new ResultPropertyCollection();
        }

        public string Path { get; private set; }
        public ResultPropertyCollection Properties { get; private set; }
    }

    public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
    {
        internal void Add(SearchResult result) { InnerList.Add(result); }
        public SearchResult this[int index] { get { return (SearchResult)InnerList[index]; } }
        public void Dispose() { }
    }

    /// <summary>Values by property name (any case); a name without values gives an empty collection.</summary>
    public class ResultPropertyCollection : DictionaryBase
    {
        internal void Add(string name, object[] values) { Dictionary[name.ToLowerInvariant()] = new ResultPropertyValueCollection(values); }

        public ResultPropertyValueCollection this[string name]
        {
            get { return (ResultPropertyValueCollection)Dictionary[name.ToLowerInvariant()] ?? new ResultPropertyValueCollection(new object[0]); }
        }

        public ICollection PropertyNames { get { return Dictionary.Keys; } }
    }

    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        internal ResultPropertyValueCollection(object[] values) { InnerList.AddRange(values); }
        public object this[int index] { get { return InnerList[index]; } }
    }
}
