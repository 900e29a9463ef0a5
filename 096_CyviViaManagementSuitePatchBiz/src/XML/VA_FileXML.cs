/*
 * Wraps a VA_File so its path, date, size, checksum, version, command and flags can be written to
 * and read from XML as plain properties, each getter and setter passing straight through to the
 * wrapped instance. Compare tests two wrappers field by field for equality, and Clone builds an
 * independent wrapper around a cloned VA_File.
 */
#region

using System;

#endregion

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    public class VA_FileXML
    {
        /// <summary>
        /// Kept out of the XML so only the pass-through properties are serialized. The wrapped
        /// object is the single store for all values, so replacing it changes every property at
        /// once.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public VA_File _f; //is public for Im/Export.  Do not change it to private without care!!!!

        #region Properties
        public string Path
        {
            get
            {
                return _f.Path;
            }
            set
            {
                _f.Path = value;
            }
        }

        public DateTime FileDate
        {
            get
            {
                return _f.FileDate;
            }
            set
            {
                _f.FileDate = value;
            }
        }

        public int FileSize
        {
            get
            {
                return _f.FileSize;
            }
            set
            {
                _f.FileSize = value;
            }
        }

        public string Checksum
        {
            get
            {
                return _f.Checksum;
            }
            set
            {
                _f.Checksum = value;
            }
        }

        public string Version
        {
            get
            {
                return _f.Version;
            }
            set
            {
                _f.Version = value;
            }
        }

        public string CommandID
        {
            get
            {
                return _f.CommandID;
            }
            set
            {
                _f.CommandID = value;
            }
        }

        public string Flags
        {
            get
            {
                return _f.Flags;
            }
            set
            {
                _f.Flags = value;
            }
        }

        #endregion

        #region Comparing

        /// <summary>
        /// Orders null before any non-null string and treats two nulls as equal. Only when both are
        /// non-null does it fall back to string.CompareTo.
        /// </summary>
        protected int CompareStringsThatCanBeNull(string first, string second)
        {
            if (first == null && second != null)
            {
                return -1;
            }
            if (second == null && first != null)
            {
                return 1;
            }
            if (first == null && second == null)
            {
                return 0;
            }
            return first.CompareTo(second);
        }

        /// <summary>
        /// An equality test, not an ordering: it returns 0 when every field matches and -1 on the
        /// first difference or a null argument, never 1. The checksum uses the null-aware
        /// comparison; the other strings use ==.
        /// </summary>
        public int Compare(VA_FileXML f)
        {
            if (f == null)
            {
                return -1;
            }
            if (CompareStringsThatCanBeNull(Checksum, f.Checksum) != 0)
            {
                return -1;
            }
            if (CommandID != f.CommandID)
            {
                return -1;
            }
            if (Flags != f.Flags)
            {
                return -1;
            }
            // Only the calendar day counts, so 10:00 and 18:00 on the same day compare as equal.
            if (FileDate.Year != f.FileDate.Year || FileDate.Month != f.FileDate.Month || FileDate.Day != f.FileDate.Day)
            {
                return -1;
            }
            if (FileSize != f.FileSize)
            {
                return -1;
            }
            if (Path != f.Path)
            {                
                return -1;
            }
            if (Version != f.Version)
            {                
                return -1;
            }
            return 0;
        }
        #endregion

        #region ctor
        public VA_FileXML()
        {
            // Creating an empty VA_File keeps the properties from dereferencing null when the
            // serializer fills a new wrapper.
            _f = new VA_File();
        }

        /// <summary>
        /// Wraps the given instance without copying it, so the setters here change the caller's
        /// VA_File.
        /// </summary>
        public VA_FileXML(VA_File f)
        {
            _f = f;
        }

        public VA_FileXML Clone()
        {
            VA_File f = (VA_File)_f.Clone();
            VA_FileXML clone = new VA_FileXML(f);
            return clone;
        }
        #endregion
    }
}
