/*
 * A named list of trusted files that HIPS and the firewall configurations point at by GUID, and the
 * files in it: path, hash and the rights granted.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    public class TrustedFileList : AgentBehavior
    {
        public List<TrustedFile> Files = new List<TrustedFile>();

        public TrustedFileList() { BehaviorType = BehaviorTypeEnum.TrustedFileList; }

        /// <summary>Adds a file, or merges its rights into the entry with the same hash.</summary>
        public void Add(TrustedFile file)
        {
            foreach (TrustedFile f in Files)
            {
                if (string.Equals(f.Hash, file.Hash, StringComparison.OrdinalIgnoreCase))
                {
                    f.Rights |= file.Rights;
                    return;
                }
            }
            Files.Add(file);
        }

        public bool Contains(HipsAction action) { return Find(action.Hash) != null; }
        public bool Contains(CyviViaFirewallAction action) { return Find(action.Hash) != null; }

        /// <summary>Records a file a computer reported while learning: allowed to run from then on.</summary>
        public void Add(HipsAction action, int computerIdn) { AddLearned(action.Hash, action.Application, action.FileSize); }
        public void Add(CyviViaFirewallAction action, int computerIdn) { AddLearned(action.Hash, action.Application, action.FileSize); }

        void AddLearned(string hash, string path, long size)
        {
            TrustedFile f = new TrustedFile();
            f.Hash = hash;
            f.Details.MD5 = hash;
            f.Rights = FileRights.AllowExecution;
            f.TrustDate = DateTime.Now;
            f.Details.Path = path;
            f.Details.Size = size;
            Add(f);
        }

        TrustedFile Find(string hash)
        {
            return Files.Find(f => string.Equals(f.Hash, hash, StringComparison.OrdinalIgnoreCase));
        }

        public static TrustedFileList GetNewBehavior()
        {
            TrustedFileList list = new TrustedFileList();
            list.Name = String.Format(PatchResources.GetString("TrustedFileList.DefaultName"), AgentBehavior.GetNextID());
            return list;
        }

        public static TrustedFileList GetDefaultBehavior()
        {
            string guid = AgentBehavior.GetDefaultBehaviorID(BehaviorTypeEnum.TrustedFileList);
            if (!String.IsNullOrEmpty(guid))
            {
                TrustedFileList item = AgentBehavior.FindWithGuid(BehaviorTypeEnum.TrustedFileList, guid) as TrustedFileList;
                if (item != null)
                    return item;
            }
            TrustedFileList list = GetNewBehavior();
            list.Owner = null;
            list.OwnerID = 1;
            list.Save(true);
            AgentBehavior.SetDefaultBehaviorID(BehaviorTypeEnum.TrustedFileList, list.Guid);
            return list;
        }
    }

    public class TrustedFileDetails
    {
        [XmlAttribute] public string Path;
        [XmlAttribute] public long Size;
        [XmlAttribute] public string MD5;

        /// <summary>The MD5 hash as its 16 bytes (hex text in MD5).</summary>
        [XmlIgnore]
        public byte[] MD5Array
        {
            get
            {
                byte[] b = new byte[16];
                for (int i = 0; MD5 != null && i < 16 && 2 * i + 1 < MD5.Length; i++)
                    b[i] = Convert.ToByte(MD5.Substring(2 * i, 2), 16);
                return b;
            }
        }
    }

    public class TrustedFile
    {
        [XmlAttribute] public string Hash;
        [XmlAttribute] public FileRights Rights;
        [XmlAttribute] public DateTime TrustDate;
        public TrustedFileDetails Details = new TrustedFileDetails();

        public bool HasRight(FileRights right)
        {
            return (Rights & right) == right;
        }
    }

    /// <summary>
    /// A file of the older certified-file lists, read only to be upgraded into a TrustedFile.
    /// </summary>
    public class FileEntry
    {
        [XmlAttribute] public string Path;
        [XmlAttribute] public string Hash;
        [XmlAttribute] public long Size;
        [XmlAttribute] public FileRights Rights;

        public TrustedFile UpgradeFileEntry()
        {
            TrustedFile f = new TrustedFile();
            f.Hash = Hash;
            f.Rights = Rights;
            f.Details.Path = Path;
            f.Details.Size = Size;
            return f;
        }
    }
}
