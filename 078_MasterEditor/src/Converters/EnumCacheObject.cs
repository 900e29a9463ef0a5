using System.Collections.Generic;

namespace Converters
{
    /// <summary>
    /// One enum type's cache entry: its display strings in member order, and each member name's
    /// display string. A value type, so an entry can be filled in before it is stored.
    /// </summary>
    internal struct EnumCacheObject
    {
        public object[] ObjectArray;
        public Dictionary<string, string> Lookup;
    }
}
