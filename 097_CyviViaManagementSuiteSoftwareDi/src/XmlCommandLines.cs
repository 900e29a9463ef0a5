/*
 * Writes and reads version-keyed command line and return code tables as explicit XML through
 * IXmlSerializable. XmlCommandLines emits a cmdLines element with item, key and value children;
 * keys are written as SWDVersions names and parsed back with Enum.Parse. PushCommandLines writes
 * its ReturnCodes table right after the command lines, and its ReadXml consumes them in that same
 * order. ReturnCodes is an IDictionary wrapper over a Hashtable with its own codes layout.
 * PullCommandLines and MacintoshFileDownloadCommandLines add nothing but a distinct type.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
    [Serializable]
    public class XmlCommandLines : ApmCommandLines, IXmlSerializable
    {
        public virtual void WriteXml(XmlWriter w)
        {
            w.WriteStartElement("cmdLines");
            // Keys are written by enum name, not number, so reading relies on the names staying
            // the same while the numbers may change.
            foreach (SWDVersions key in this.Keys)
            {
                string val = this[key];
                w.WriteStartElement("item");
                w.WriteElementString("key", key.ToString());
                w.WriteElementString("value", val);
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }
        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader r)
        {
            // Read steps past the element the serializer is positioned on, after which a cmdLines
            // start tag must follow or ReadStartElement throws.
            r.Read();
            r.MoveToContent();
            bool isEmpty = r.IsEmptyElement;
            r.ReadStartElement("cmdLines");
            // Each pass consumes one item. MoveToContent skips whitespace so the NodeType test
            // sees either the next item or the closing cmdLines tag.
            while (!isEmpty && r.NodeType != XmlNodeType.EndElement)
            {
                r.ReadStartElement("item");
                string key = r.ReadElementString("key");
                string val = r.ReadElementString("value");
                r.ReadEndElement();
                // Enum.Parse throws ArgumentException for a name not in SWDVersions; it also
                // accepts a numeric string.
                SWDVersions version = (SWDVersions)Enum.Parse(typeof(SWDVersions), key);
                this.Add(version, val);
                r.MoveToContent();
            }
            if (!isEmpty)
                r.ReadEndElement();
            // The enclosing element's end tag is consumed here unless more content follows
            // cmdLines, as the return codes of a push object do.
            r.MoveToContent();
            if (r.NodeType == XmlNodeType.EndElement)
                r.ReadEndElement();
        }
    }

    [Serializable]
    public class PushCommandLines : XmlCommandLines
    {
        /// <summary>
        /// Created in the constructor and exposed without a setter, so RetCodes is never null and
        /// always refers to the same table.
        /// </summary>
        private ReturnCodes retCodes;
        public PushCommandLines()
        {
            retCodes = new ReturnCodes();
        }

        public ReturnCodes RetCodes
        {
            get { return retCodes; }
        }

        public override void WriteXml(XmlWriter w)
        {
            base.WriteXml(w);
            //
            //save the return code values
            //
            XmlSerializer retCodeSerializer = new XmlSerializer(typeof(ReturnCodes));
            // Serializing onto the same writer places the ReturnCodes element after cmdLines, and
            // ReadXml depends on that order.
            retCodeSerializer.Serialize(w, retCodes);
        }

        public override void ReadXml(XmlReader r)
        {
            // base.ReadXml must run first so the reader is past cmdLines before the return codes
            // are deserialized.
            base.ReadXml(r);
            //
            //read in the return codes
            //
            XmlSerializer retCodeSerializer = new XmlSerializer(typeof(ReturnCodes));
            ReturnCodes newRetCodes = (ReturnCodes)retCodeSerializer.Deserialize(r);
            r.ReadEndElement();
            // Entries are merged into the existing table with Add instead of replacing it, so
            // RetCodes keeps its instance; a version already present makes Hashtable.Add throw.
            foreach (SWDVersions key in newRetCodes.Keys)
            {
                int retCode = (int)newRetCodes[key];
                retCodes.Add(key, retCode);
            }
        }

        /// <summary>
        /// Version-to-int map that forwards every IDictionary member to an inner non-generic
        /// Hashtable, so values are stored boxed.
        /// </summary>
        public class ReturnCodes : IDictionary, IXmlSerializable
        {
            private IDictionary retCodes;

            public ReturnCodes()
            {
                retCodes = new Hashtable();
            }

            public int this[SWDVersions key]
            {
                get
                {
                    // A missing key returns null from the Hashtable, and unboxing null to int
                    // throws NullReferenceException.
                    return (int)retCodes[key];
                }
                set
                {
                    // The setter adds or overwrites, unlike Add, which throws when the key already
                    // exists.
                    retCodes[key] = value;
                }
            }

            #region ICollection Members

            public bool IsSynchronized
            {
                get
                {
                    return retCodes.IsSynchronized;
                }
            }

            public int Count
            {
                get
                {
                    return retCodes.Count;
                }
            }

            public void CopyTo(Array array, int index)
            {
                retCodes.CopyTo(array, index);
            }

            public object SyncRoot
            {
                get
                {
                    return retCodes.SyncRoot;
                }
            }

            #endregion

            #region IEnumerable Members

            IEnumerator IEnumerable.GetEnumerator()
            {
                return retCodes.GetEnumerator();
            }

            #endregion

            #region IDictionary Members

            public bool IsReadOnly
            {
                get
                {
                    return retCodes.IsReadOnly;
                }
            }

            IDictionaryEnumerator IDictionary.GetEnumerator()
            {
                return retCodes.GetEnumerator();
            }

            /// <summary>
            /// The object indexer accepts any key and value; a value that is not an int stored here
            /// makes the typed getter throw InvalidCastException.
            /// </summary>
            object IDictionary.this[object key]
            {
                get
                {
                    return retCodes[key];
                }
                set
                {
                    retCodes[key] = value;
                }
            }

            public void Remove(object key)
            {
                retCodes.Remove(key);
            }

            public bool Contains(object key)
            {
                return retCodes.Contains(key);
            }

            public void Clear()
            {
                retCodes.Clear();
            }

            public ICollection Values
            {
                get
                {
                    return retCodes.Values;
                }
            }

            public void Add(object key, object value)
            {
                retCodes.Add(key, value);
            }

            public ICollection Keys
            {
                get
                {
                    return retCodes.Keys;
                }
            }

            public bool IsFixedSize
            {
                get
                {
                    return retCodes.IsFixedSize;
                }
            }

            #endregion

            #region IXmlSerializable Members
            /// <summary>
            /// The command lines are serialized manually. This
            /// is done because when the .net serializer reads
            /// and writes hashtables, it doesn't preserve the schema, so
            /// when it tries to load again, the hashtable's xml tags
            /// inside the deliver instance
            /// file don't match what the system expects, and it fails to properly
            /// deserialize these cmdlines
            /// </summary>
            public void WriteXml(XmlWriter w)
            {
                w.WriteStartElement("codes");
                // The foreach casts each key to SWDVersions, so a key of another type added
                // through the object interface makes writing throw. Values are written with
                // ToString, so 3010 becomes "3010".
                foreach (SWDVersions key in retCodes.Keys)
                {
                    object val = retCodes[key];
                    w.WriteStartElement("item");
                    w.WriteElementString("key", key.ToString());
                    w.WriteElementString("value", val.ToString());
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            public XmlSchema GetSchema()
            {
                return null;
            }

            public void ReadXml(XmlReader r)
            {
                // Same layout as the command line reader, but with a codes element and int values.
                r.Read();
                r.MoveToContent();
                bool isEmpty = r.IsEmptyElement;
                r.ReadStartElement("codes");
                while (!isEmpty && r.NodeType != XmlNodeType.EndElement)
                {
                    r.ReadStartElement("item");
                    string key = r.ReadElementString("key");
                    string val = r.ReadElementString("value");
                    r.ReadEndElement();
                    SWDVersions version = (SWDVersions)Enum.Parse(typeof(SWDVersions), key);
                    // int.Parse throws FormatException when the value text is not a whole number.
                    int retCode = int.Parse(val);
                    retCodes.Add(version, retCode);
                    r.MoveToContent();
                }
                if (!isEmpty)
                    r.ReadEndElement();
                r.ReadEndElement();
            }
            #endregion
        }
    }

    /// <summary>
    /// Adds no members; pull command lines get their own type while keeping the cmdLines XML
    /// format.
    /// </summary>
    public class PullCommandLines : XmlCommandLines
    {
        public PullCommandLines() : base() { }
    }

    /// <summary>
    /// Adds no members; Macintosh file download lines get their own type with the same XML format.
    /// </summary>
    public class MacintoshFileDownloadCommandLines : XmlCommandLines
    {
        public MacintoshFileDownloadCommandLines() : base() { }
    }
}
