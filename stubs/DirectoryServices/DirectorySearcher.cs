// System.DirectoryServices.DirectorySearcher as the suite calls it: a subtree query under an
// entry, over the entry's own connection, with the properties asked for.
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
        }

        public DirectoryEntry SearchRoot { get; set; }
        public string Filter { get; set; }
        public StringCollection PropertiesToLoad { get; } = new StringCollection();

        /// <summary>The first match, or null when none.</summary>
        public SearchResult FindOne()
        {
            string[] properties = new string[PropertiesToLoad.Count];
            PropertiesToLoad.CopyTo(properties, 0);
            SearchResultEntryCollection entries = SearchRoot.Search(Filter, SearchScope.Subtree, 1, properties);
            return entries.Count == 0 ? null : new SearchResult(SearchRoot.PathOfEntry(entries[0].DistinguishedName), entries[0]);
        }

        public void Dispose() { }
    }

    public class SearchResult
    {
        internal SearchResult(string path, SearchResultEntry entry)
        {
            Path = path;
            Properties = new ResultPropertyCollection();
            // Every entry of an Active Directory server has its distinguishedName as a property.
            Properties.Add("distinguishedName", entry.DistinguishedName);
            foreach (DirectoryAttribute a in entry.Attributes.Values)
                foreach (object value in a.GetValues(typeof(string))) Properties.Add(a.Name, value);
        }

        public string Path { get; private set; }
        public ResultPropertyCollection Properties { get; private set; }
    }

    /// <summary>A search result's properties by name (any letter case); an absent one is empty.</summary>
    public class ResultPropertyCollection
    {
        private readonly Dictionary<string, ResultPropertyValueCollection> _values = new Dictionary<string, ResultPropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        public ResultPropertyValueCollection this[string name]
        {
            get
            {
                ResultPropertyValueCollection v;
                return _values.TryGetValue(name, out v) ? v : new ResultPropertyValueCollection();
            }
        }

        internal void Add(string name, object value)
        {
            ResultPropertyValueCollection v;
            if (!_values.TryGetValue(name, out v)) _values[name] = v = new ResultPropertyValueCollection();
            v.Add(value);
        }
    }

    public class ResultPropertyValueCollection : ReadOnlyCollectionBase
    {
        public object this[int index] { get { return InnerList[index]; } }

        internal void Add(object value) { InnerList.Add(value); }
    }
}
