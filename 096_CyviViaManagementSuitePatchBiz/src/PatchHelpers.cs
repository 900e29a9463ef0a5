/*
 * Small helpers the patch library calls: XML text escaping, a CRC-32 hash, the
 * dashboard result cache, security event dispatch, and the antivirus bases folders and backups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.PatchBiz.Antivirus;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public static class XmlHelper
    {
        public static string EscapeText(string s)
        {
            return s == null ? null : System.Security.SecurityElement.Escape(s);
        }

        public static string UnescapeText(string s)
        {
            if (s == null)
                return null;
            return s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }
    }

    /// <summary>CRC-32 (IEEE 802.3 polynomial) as a 4-byte big-endian hash.</summary>
    public class CRC32 : HashAlgorithm
    {
        static readonly uint[] Table = MakeTable();
        uint _crc = 0xFFFFFFFF;

        static uint[] MakeTable()
        {
            uint[] t = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                t[i] = c;
            }
            return t;
        }

        public CRC32() { HashSizeValue = 32; }

        public override void Initialize() { _crc = 0xFFFFFFFF; }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (int i = ibStart; i < ibStart + cbSize; i++)
                _crc = Table[(_crc ^ array[i]) & 0xFF] ^ (_crc >> 8);
        }

        protected override byte[] HashFinal()
        {
            uint v = ~_crc;
            _crc = 0xFFFFFFFF;
            return new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }
    }

    /// <summary>
    /// Dashboard results kept per result-set name so that a later call without getFresh
    /// answers from the last computed table.
    /// </summary>
    public static class PatchCache
    {
        static Dictionary<string, DataTable> _tables = new Dictionary<string, DataTable>();

        public static void Save(string name, DataTable table)
        {
            lock (_tables)
                _tables[name] = table;
        }

        public static DataTable Load(CyviViaDatabase database, string name)
        {
            lock (_tables)
            {
                DataTable t;
                return _tables.TryGetValue(name, out t) ? t : null;
            }
        }
    }

    /// <summary>Hands the security events of a scan to the class that records each kind.</summary>
    public static class SecurityAction
    {
        public static bool IsSecurityActionType(int type)
        {
            return Enum.IsDefined(typeof(SecurityActionType), type);
        }

        static bool IsFirewallCode(int code)
        {
            return code == (int)SecurityActionCode.VIGMODE_ALERT_NET_CONNECT || code == (int)SecurityActionCode.VIGMODE_ALERT_NET_BIND
                || code == (int)SecurityActionCode.VIGMODE_ALERT_NET_SMTP;
        }

        static bool IsDeviceControlCode(int code)
        {
            return code == (int)SecurityActionCode.VIGMODE_ALERT_STORAGE_WRITE_BLOCKED || (code >= (int)SecurityActionCode.VIGMODE_ALERT_VOLUME_BLOCKED && code <= (int)SecurityActionCode.VIGMODE_ALERT_DCM_TEMP_BYPASS)
                || code == (int)SecurityActionCode.VIGMODE_ALERT_SHADOWCOPY_ENCRYPTED;
        }

        public static void RecordActions(CyviViaDatabase db, int computerIdn, List<XML.Action> actions)
        {
            List<XML.Action> hips = new List<XML.Action>(), firewall = new List<XML.Action>();
            foreach (XML.Action a in actions)
            {
                if (IsDeviceControlCode(a.code))
                    DeviceControlAction.AddDeviceControlAction(db, computerIdn, a);
                else if (IsFirewallCode(a.code))
                    firewall.Add(a);
                else
                    hips.Add(a);
            }
            if (hips.Count > 0)
                HipsAction.RecordActions(db, computerIdn, hips);
            if (firewall.Count > 0)
                CyviViaFirewallAction.RecordActions(db, computerIdn, firewall);
        }

        public static string GetActionCodeAsString(SecurityActionCode code)
        {
            string key = "SecurityActionCode." + code;
            string s = PatchResources.GetStringNoMessage(key);
            return s == key ? code.ToString() : s;
        }
    }

    /// <summary>The type codes the trend tables store (the Vulnerability.Type numbers).</summary>
    public enum VulnerabilityTypes
    {
        Vulnerability = 0, Spyware = 1, Configuration = 2, Update = 3, Custom = 4, Blocker = 5, Software = 6, Drivers = 7, AV = 8, Compliance = 98
    }

    /// <summary>
    /// Used around a run that rewrites many ComputerVulnerability rows: Disable takes the table's
    /// indexes off (those not behind a key or constraint), and Dispose builds them again. The
    /// database here is PostgreSQL, which cannot switch an index off: each is dropped and made
    /// again from its definition.
    /// </summary>
    public class ComputerVulnerabilityIndexDisabler : IDisposable
    {
        List<string> _disabled = new List<string>();

        public void Disable()
        {
            foreach (DataRow row in DB.db.ExecuteDataTable(@"SELECT indexname, indexdef FROM pg_indexes WHERE schemaname = current_schema() AND tablename = 'computervulnerability'
                AND indexname NOT IN (SELECT conname FROM pg_constraint)").Rows)
            {
                DB.db.ExecuteNonQuery("DROP INDEX " + row["indexname"]);
                _disabled.Add(row["indexdef"].ToString());
            }
        }

        public void Dispose()
        {
            foreach (string index in _disabled)
                DB.db.ExecuteNonQuery(index);
            _disabled.Clear();
        }
    }

    /// <summary>
    /// Critical and high definitions scanned for and detected, counted per core: one row per core
    /// of MetaSystems, this core first, holding the counts in the column order
    /// Dashboard.ConvertVulnerabilitiesByCore reads. Each computer counts for the core that its
    /// Computer_Idn names.
    /// </summary>
    public class VulnerabilitiesByCore
    {
        CyviViaDatabase _db;

        public VulnerabilitiesByCore(CyviViaDatabase db) { _db = db; }

        public DataTable GetResultsAsTable()
        {
            DataTable t = new DataTable();
            t.Columns.Add("coreserver", typeof(string));
            foreach (string column in new[] { "CriticalScannedCount", "CriticalDetectedCount", "HighScannedCount", "HighDetectedCount" })
                t.Columns.Add(column, typeof(int));
            MetaSystemsHelper helper = new MetaSystemsHelper(_db);
            Hashtable rows = new Hashtable();
            foreach (string core in helper.GetCoreNames())
                rows[core] = t.Rows.Add(core, 0, 0, 0, 0);
            DataTable definitions = _db.ExecuteDataTable("SELECT DISTINCT Vul_ID, Severity FROM Vulnerability WHERE Status = 1 AND Severity IN (1, 2)");
            foreach (int idn in CVResults.GetAllComputerIdnsFromCVResults())
            {
                string core = helper.GetCorenameFromComputerIdn((uint)idn);
                CVResults results = core == null ? null : CVResults.Find(idn);
                if (results == null || rows[core] == null)
                    continue;
                DataRow row = (DataRow)rows[core];
                foreach (DataRow definition in definitions.Rows)
                {
                    bool detected, patchDetected;
                    if (!results.GetScanInfo(definition["Vul_ID"].ToString().Trim(), out detected, out patchDetected))
                        continue;
                    int column = Convert.ToInt32(definition["Severity"]) == (int)Vulnerability.SeverityEnum.SeverityCritical ? 1 : 3;
                    row[column] = (int)row[column] + 1;
                    if (detected)
                        row[column + 1] = (int)row[column + 1] + 1;
                }
            }
            return t;
        }
    }

    /// <summary>When set, saved behaviors keep the GUIDs they were imported with and follow the referencing owner.</summary>
    public static class GuidMapper
    {
        public static bool Enabled;
    }

    /// <summary>A Vulnerability already stored, and whether this import has saved it again.</summary>
    public class VulnerabilitySaveInfo
    {
        public Vulnerability v;
        public bool saved;

        public VulnerabilitySaveInfo(Vulnerability vul) { v = vul; }
    }

    /// <summary>One antivirus bases folder of the core (ldlogon\antivirus8\type\bases8).</summary>
    public class AVBases
    {
        public BasesType BasesType;

        public static string GetBasesTypeSubFolderName(BasesType type)
        {
            return type.ToString().ToLowerInvariant();
        }

        public static string GetBasesFolder(BasesType type)
        {
            return Path.Combine(Path.Combine(Path.Combine(GlobalBiz.LDLogon, "antivirus8"), GetBasesTypeSubFolderName(type)), "bases8");
        }

        public static ArrayList GetAllExistingBasesTypes()
        {
            ArrayList list = new ArrayList();
            foreach (BasesType t in Enum.GetValues(typeof(BasesType)))
                if (Directory.Exists(Path.GetDirectoryName(GetBasesFolder(t))))
                    list.Add(new AVBases { BasesType = t });
            return list;
        }
    }

    /// <summary>A copy of a bases folder (bases8.backup.N), dated by its newest file.</summary>
    public class AVBackup
    {
        public string Folder;
        public DateTime KavUpdateDate;

        public AVBackup(string folder)
        {
            Folder = folder;
            KavUpdateDate = DateTime.MinValue;
            if (Directory.Exists(folder))
                foreach (string f in Directory.GetFiles(folder))
                    if (File.GetLastWriteTime(f) > KavUpdateDate)
                        KavUpdateDate = File.GetLastWriteTime(f);
        }

        static string Parent(BasesType type) { return Path.GetDirectoryName(AVBases.GetBasesFolder(type)); }

        /// <summary>The backups of a bases type, newest first.</summary>
        public static ArrayList GetAVBackups(BasesType type)
        {
            List<AVBackup> list = new List<AVBackup>();
            if (Directory.Exists(Parent(type)))
                foreach (string d in Directory.GetDirectories(Parent(type), "bases8.backup.*"))
                    list.Add(new AVBackup(d));
            list.Sort((a, b) => b.KavUpdateDate.CompareTo(a.KavUpdateDate));
            return new ArrayList(list);
        }

        public static string MakeNewBackupFolder(BasesType type)
        {
            int n = 1;
            while (Directory.Exists(Path.Combine(Parent(type), "bases8.backup." + n)))
                n++;
            return Directory.CreateDirectory(Path.Combine(Parent(type), "bases8.backup." + n)).FullName;
        }
    }
}

namespace CyviVia.ManagementSuite.PatchBiz.CAB
{
    /// <summary>Packs a folder's files into one archive beside them, so agents fetch one file.</summary>
    public class CabifyFolderContents
    {
        public static string GetCabFileName(string folder)
        {
            return Path.GetFileName(folder.TrimEnd('\\', '/')) + ".cab";
        }

        public bool Go(string folder)
        {
            try
            {
                string cab = Path.Combine(folder, GetCabFileName(folder));
                using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(cab + ".tmp")))
                {
                    foreach (string f in Directory.GetFiles(folder))
                    {
                        if (f == cab)
                            continue;
                        zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(Path.GetFileName(f)));
                        byte[] data = File.ReadAllBytes(f);
                        zip.Write(data, 0, data.Length);
                    }
                }
                if (File.Exists(cab))
                    File.Delete(cab);
                File.Move(cab + ".tmp", cab);
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("CabifyFolderContents.Go {0}: {1}", folder, e.Message);
                return false;
            }
        }
    }
}

namespace CyviVia.ManagementSuite.PatchBiz.Antivirus
{
    public static class ZipBuilder
    {
        /// <summary>Files of the bases folders that are never hashed or packed.</summary>
        public static readonly string[] extensionsToSkip = { ".tmp", ".bak" };
    }
}

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    /// <summary>802.1x agent profiles: an agent behavior of type Agent8021x.</summary>
    public class Lta8021xBehavior : AgentBehavior
    {
        public Lta8021xBehavior() { BehaviorType = BehaviorTypeEnum.Agent8021x; }

        public static BehaviorType GetInstance()
        {
            return new Lta8021xBehavior();
        }
    }
}
