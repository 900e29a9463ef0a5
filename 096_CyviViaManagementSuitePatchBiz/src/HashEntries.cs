using System;

namespace CyviVia.ManagementSuite.PatchBiz
{
    /// <summary>A file name and its hash, as HashCalculator returns them.</summary>
    public class NameAndHash
    {
        public string filename;
        public string hash;
    }

    /// <summary>A file's hash and the change time it was computed for (the hash cache entry).</summary>
    public class DateAndHash
    {
        public DateTime LastChanged;
        public string Hash;
    }
}
