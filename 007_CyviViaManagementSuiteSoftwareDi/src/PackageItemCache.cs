/*
 * Keeps package listing entries in memory and answers lookups by group, or by group and package
 * type, with linear scans. The backing list is created on first access and dropped by ClearCache,
 * so the next access starts empty. Lookups return new lists that hold the same item objects as the
 * cache.
 */
using System;
using System.Data.SqlClient;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
public class PackageItemCache
    {
        private List<PackageCacheItem> _cache = null;
        /// <summary>
        /// The setter accepts any list or null; null is replaced by a new empty list on the next
        /// read.
        /// </summary>
        public List<PackageCacheItem> Cache
        {
            get
            {
                if (_cache == null)
                {
                    _cache = new List<PackageCacheItem>();
                }
                return _cache;
            }
            set
            {
                _cache = value;
            }
        }

        /// <summary>
        /// Entries are appended with no duplicate check, so adding the same package twice makes it
        /// show up twice in every lookup.
        /// </summary>
        public void AddCacheEntry(PackageCacheItem entry)
        {
            Cache.Add(entry);
        }

        public List<PackageCacheItem> GetByGroupFromCache(Int32 group)
        {
            List<PackageCacheItem> foundItems = new List<PackageCacheItem>();
            foreach (PackageCacheItem item in Cache)
            {
                if (item.Group == group)
                {
                    foundItems.Add(item);
                }
            }
            return foundItems;
        }

        public List<PackageCacheItem> GetByTypeAndGroupFromCache(Int32 group, TYPES packageType)
        {
            List<PackageCacheItem> foundItems = new List<PackageCacheItem>();
            // TYPES.ALL works as a wildcard here. If group 5 holds one MSI and one BATCH_FILE
            // item, (5, MSI) returns one item and (5, ALL) returns both. An item stored with type
            // ALL matches only ALL queries.
            if (packageType == TYPES.ALL)
            {
                //Returns all package types in the group
                foreach (PackageCacheItem item in Cache)
                {
                    if (item.Group == group)
                    {
                        foundItems.Add(item);
                    }
                }
            }
            else
            {
                //Returns only packages of the passed type in the group 
                foreach (PackageCacheItem item in Cache)
                {
                    if (item.PackageType == packageType && item.Group == group)
                    {
                        foundItems.Add(item);
                    }
                }
            }
            return foundItems;
        }

        public void ClearCache()
        {
            Cache = null;
        }
    }

    public class PackageCacheItem
    {
        private String _packageName = String.Empty;
        private Int32 _packageID;
        /// <summary>
        /// Defaults to TYPES.ALL, though the only constructor always sets every field.
        /// </summary>
        private TYPES _packageType = TYPES.ALL;
        private Int32 _group;
        /// <summary>
        /// Stored, but no lookup filters on it.
        /// </summary>
        private Int32 _user;

        public String PackageName
        {
            get { return _packageName; }
            set { _packageName = value; }
        }
        public Int32 PackageID
        {
            get { return _packageID; }
            set { _packageID = value; }
        }
        public TYPES PackageType
        {
            get { return _packageType; }
            set { _packageType = value; }
        }
        public Int32 Group
        {
            get { return _group; }
            set { _group = value; }
        }
        public Int32 User
        {
            get { return _user; }
            set { _user = value; }
        }

        public PackageCacheItem(String name, Int32 id, TYPES type, Int32 group, Int32 user)
        {
            this.PackageName = name;
            this.PackageID = id;
            this.PackageType = type;
            this.Group = group;
            this.User = user;
        }
    }
}
