// System.DirectoryServices.DirectorySearcher as the suite calls it: a query under an entry, over
// the entry's own connection, returning the properties asked for (all when none is asked for),
// with distinguishedname and adspath, as ADSI gives them. SearchScope is Protocols' (the same
// values as the framework's own); the page size and server time limit are kept, not sent.
using System.Collections;
using System.Collections.Specialized;
using System.DirectoryServices.Protocols;

namespace System.DirectoryServices
{
    public class DirectorySearcher : IDisposable
    {
        public DirectorySearcher(DirectoryEntry searchRoot)
        {
            SearchRoot = searchRoot;
            Filter = "(objectClass=*)";
            SearchScope = SearchScope.Subtree;
            PropertiesToLoad = new StringCollection();
        }

        public DirectoryEntry SearchRoot { get; set; }
        public string Filter { get; set; }
        public SearchScope SearchScope { get; set; }
        /// <summary>At most this many results (0: the server's limit).</summary>
        public int SizeLimit { get; set; }
        /// <summary>ADSI pages a search with a page size; here the results come in one reply.</summary>
        public int PageSize { get; set; }
        public TimeSpan ServerTimeLimit { get; set; }
        public StringCollection PropertiesToLoad { get; private set; }

        /// <summary>The first match, or null when none.</summary>
        public SearchResult FindOne()
        {
            SearchResultEntryCollection entries = SearchRoot.Search(Filter, SearchScope, 1, Attributes());
            return entries.Count == 0 ? null : Result(entries[0]);
        }

        /// <summary>Every match (at most SizeLimit when set), with the properties to load.</summary>
        public SearchResultCollection FindAll()
        {
            SearchResultCollection results = new SearchResultCollection();
            foreach (SearchResultEntry entry in SearchRoot.Search(Filter, SearchScope, SizeLimit, Attributes())) results.Add(Result(entry));
            return results;
        }

        private string[] Attributes()
        {
            if (PropertiesToLoad.Count == 0) return new[] { "*" };
            string[] attributes = new string[PropertiesToLoad.Count];
            PropertiesToLoad.CopyTo(attributes, 0);
            return attributes;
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

        public bool Contains(string propertyName) { return Dictionary.Contains(propertyName.ToLowerInvariant()); }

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
