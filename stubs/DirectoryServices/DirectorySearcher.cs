// System.DirectoryServices.DirectorySearcher as the suite calls it: a query under an entry, over
// the entry's own connection, returning the properties asked for. SearchScope is Protocols' (the
// same values as the framework's own); the page size and server time limit are kept, not sent.
using System.Collections;
using System.Collections.Generic;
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
        public int SizeLimit { get; set; }
        public int PageSize { get; set; }
        public TimeSpan ServerTimeLimit { get; set; }
        public StringCollection PropertiesToLoad { get; private set; }

        /// <summary>The first match, or null when none.</summary>
        public SearchResult FindOne()
        {
            SearchResultEntryCollection entries = SearchRoot.Search(Filter, SearchScope.Subtree, 1);
            return entries.Count == 0 ? null : new SearchResult(SearchRoot.PathOfEntry(entries[0].DistinguishedName));
        }

        /// <summary>Every match (at most SizeLimit when set), with the properties to load.</summary>
        public SearchResultCollection FindAll()
        {
            string[] attributes = new string[PropertiesToLoad.Count];
            PropertiesToLoad.CopyTo(attributes, 0);
            SearchResultCollection results = new SearchResultCollection();
            foreach (SearchResultEntry e in SearchRoot.Search(Filter, SearchScope, SizeLimit, attributes))
            {
                SearchResult r = new SearchResult(SearchRoot.PathOfEntry(e.DistinguishedName));
                foreach (DirectoryAttribute a in e.Attributes.Values)
                    r.Properties.Add(a.Name, a.GetValues(typeof(string)));
                results.Add(r);
            }
            return results;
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
        internal void Add(SearchResult r) { InnerList.Add(r); }
        public SearchResult this[int index] { get { return (SearchResult)InnerList[index]; } }
        public void Dispose() { }
    }

    /// <summary>A result's properties by name (names compare case-insensitively).</summary>
    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, ResultPropertyValueCollection> _values = new Dictionary<string, ResultPropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        internal void Add(string name, object[] values) { _values[name] = new ResultPropertyValueCollection(values); }

        public bool Contains(string propertyName) { return _values.ContainsKey(propertyName); }

        public ResultPropertyValueCollection this[string name]
        {
            get
            {
                ResultPropertyValueCollection v;
                return _values.TryGetValue(name, out v) ? v : new ResultPropertyValueCollection(new object[0]);
            }
        }
    }

    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        internal ResultPropertyValueCollection(object[] values) { InnerList.AddRange(values); }
        public object this[int index] { get { return InnerList[index]; } }
    }
}
