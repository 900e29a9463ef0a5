/*
 * XML pieces of patch and product definitions that the blobs and content files hold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    /// <summary>A file delivered with a patch beside the main one.</summary>
    public class AdditionalFile : IComparable<AdditionalFile>
    {
        [XmlAttribute] public string URL;
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Hash;
        [XmlAttribute] public long Size;

        public AdditionalFile Clone() { return (AdditionalFile)MemberwiseClone(); }

        public int CompareTo(AdditionalFile other)
        {
            int c = string.CompareOrdinal(Name, other.Name);
            if (c == 0) c = string.CompareOrdinal(URL, other.URL);
            if (c == 0) c = string.CompareOrdinal(Hash, other.Hash);
            return c != 0 ? c : Size.CompareTo(other.Size);
        }
    }

    /// <summary>How a patch is taken off again.</summary>
    public class PatchUninstallXML
    {
        [XmlAttribute] public bool canBeUninstalled;
        [XmlAttribute] public bool requiresOriginalPatch;

        [XmlArray("Cmds"), XmlArrayItem("Cmd", typeof(PatchCommand))]
        public ArrayList Commands = new ArrayList();

        public object Clone()
        {
            PatchUninstallXML u = (PatchUninstallXML)MemberwiseClone();
            if (Commands != null)
            {
                u.Commands = new ArrayList();
                foreach (PatchCommand c in Commands)
                    u.Commands.Add(c.Clone());
            }
            return u;
        }

        /// <summary>Any change in the uninstall data only needs the repair data sent again.</summary>
        public Difference Compare(PatchUninstallXML other)
        {
            if (other == null || canBeUninstalled != other.canBeUninstalled || requiresOriginalPatch != other.requiresOriginalPatch)
                return Difference.RepairDifference;
            int n = Commands == null ? 0 : Commands.Count, m = other.Commands == null ? 0 : other.Commands.Count;
            if (n != m)
                return Difference.RepairDifference;
            for (int i = 0; i < n; i++)
            {
                PatchCommand a = (PatchCommand)Commands[i], b = (PatchCommand)other.Commands[i];
                if (a.Type != b.Type || a.Arguments.Count != b.Arguments.Count)
                    return Difference.RepairDifference;
                for (int k = 0; k < a.Arguments.Count; k++)
                {
                    PatchCommandArg x = (PatchCommandArg)a.Arguments[k], y = (PatchCommandArg)b.Arguments[k];
                    if (x.Name != y.Name || x.ValueSerialized != y.ValueSerialized)
                        return Difference.RepairDifference;
                }
            }
            return Difference.NoDifference;
        }
    }

    /// <summary>The definition that replaces a patch.</summary>
    public class SupercededByXML
    {
        [XmlAttribute] public string VulId;
    }

    public class PatchProductFileXML
    {
        [XmlIgnore] public PatchProductFile _f;

        public string filename { get { return _f.filename; } set { _f.filename = value; } }
        public string minVersion { get { return _f.minVersion; } set { _f.minVersion = value; } }
        public string maxVersion { get { return _f.maxVersion; } set { _f.maxVersion = value; } }

        public PatchProductFileXML() { _f = new PatchProductFile(); }
        public PatchProductFileXML(PatchProductFile f) { _f = f; }

        public bool HasChanged(PatchProductFileXML other)
        {
            return other == null || filename != other.filename || minVersion != other.minVersion || maxVersion != other.maxVersion;
        }

        public PatchProductFileXML Clone() { return new PatchProductFileXML((PatchProductFile)_f.Clone()); }
    }

    public class PatchProductBundleXML
    {
        [XmlIgnore] public PatchProductBundle _b;

        public string name { get { return _b._name; } set { _b._name = value; } }
        public string minVersion { get { return _b._minVersion; } set { _b._minVersion = value; } }
        public string maxVersion { get { return _b._maxVersion; } set { _b._maxVersion = value; } }
        public int fileSize { get { return _b._fileSize; } set { _b._fileSize = value; } }

        public PatchProductBundleXML() { _b = new PatchProductBundle(); }
        public PatchProductBundleXML(PatchProductBundle b) { _b = b; }

        public bool HasChanged(PatchProductBundleXML other)
        {
            return other == null || name != other.name || minVersion != other.minVersion || maxVersion != other.maxVersion || fileSize != other.fileSize;
        }

        public PatchProductBundleXML Clone()
        {
            return new PatchProductBundleXML(new PatchProductBundle(name, minVersion, maxVersion, fileSize));
        }
    }

    /// <summary>An RPM package a Linux product is detected by.</summary>
    public class PatchProductRPM
    {
        public string filename, minVersion, maxVersion, minRelease, maxRelease, architecture;

        public object Clone() { return MemberwiseClone(); }
    }

    /// <summary>A platform of the platform list content file.</summary>
    public class PlatformXML
    {
        [XmlAttribute] public string Name;
        [XmlAttribute] public string Prefix;

        /// <summary>Adds the platform when no platform with that file prefix exists yet.</summary>
        public bool SaveToDB()
        {
            if (Platform.Find(Prefix) != null)
                return true;
            return new Platform(Name, Prefix).Save();
        }
    }

    /// <summary>The spyware definitions one import added or changed, by severity.</summary>
    public class VulnerabilityTOC
    {
        [XmlArray("Entries"), XmlArrayItem("E")]
        public List<string> Entries = new List<string>();
        [XmlIgnore]
        public List<string>[] NewVulnerabilitiesBySeverity;

        public VulnerabilityTOC()
        {
            NewVulnerabilitiesBySeverity = new List<string>[(int)Vulnerability.SeverityEnum.NumSeverities + 1];
            for (int i = 0; i < NewVulnerabilitiesBySeverity.Length; i++)
                NewVulnerabilitiesBySeverity[i] = new List<string>();
        }
    }

    /// <summary>A detection file of a patch (a VA_File row).</summary>
    public class VA_File
    {
        public string Path, Checksum, Version, CommandID, Flags;
        public DateTime FileDate;
        public int FileSize;
        public int Patch_Idn = -1;

        public VA_File() { }

        public VA_File(DataRow row)
        {
            Path = Convert.ToString(row["Path"]);
            Checksum = Data.RowHelper.GetString(row, "Checksum");
            Version = Data.RowHelper.GetString(row, "Version");
            CommandID = Data.RowHelper.GetString(row, "CommandID");
            Flags = Data.RowHelper.GetString(row, "Flags");
            FileDate = Data.RowHelper.GetDateTime(row, "FileDate", DateTime.MinValue);
            FileSize = Data.RowHelper.GetInt(row, "FileSize", 0);
            Patch_Idn = Data.RowHelper.GetInt(row, "Patch_Idn", -1);
        }

        public object Clone() { return MemberwiseClone(); }
    }

    /// <summary>One file of an agent or antivirus update list.</summary>
    public class FileUpdate
    {
        [XmlAttribute("N")] public string Name;
        [XmlAttribute("T")] public string TargetName;
        [XmlAttribute("H")] public string Hash;
        [XmlAttribute("V")] public string Version;
    }

    /// <summary>One event a scan reports (an install result or a security event).</summary>
    public class Action
    {
        [XmlAttribute] public string name;
        [XmlAttribute] public string status;
        [XmlAttribute] public int code;
        [XmlAttribute] public int date;
        [XmlAttribute] public string user;
        [XmlAttribute] public int type;
        [XmlAttribute] public string configguid;
    }

    /// <summary>
    /// A full vulnerability definition as content files carry it: the lean fields plus title and
    /// description, type, severity, category and the patches, and its save into the database.
    /// </summary>
    [XmlRoot("Vulnerability")]
    public class VulnerabilityXML : VulnerabilityLeanXML
    {
        public enum PromptCallbackResult { Yes, No, Cancel }
        /// <summary>Asked, with the definition's ID, whether an existing definition is overwritten.</summary>
        public delegate PromptCallbackResult PromptCallback(string id);

        public VulnerabilityXML() { _associatedEnabledPatches = new ArrayList(); }

        public VulnerabilityXML(Vulnerability v) : base(v)
        {
            if (_associatedEnabledPatches == null)
                _associatedEnabledPatches = new ArrayList();
        }

        [XmlIgnore] public Vulnerability.VulnerabilityType Type { get { return _v.Type; } set { _v.Type = value; } }
        [XmlAttribute] public int Severity { get { return _v.SeverityCode; } set { _v.SeverityCode = value; } }
        [XmlAttribute] public string Category { get { return _v.Category; } set { _v.Category = value; } }
        [XmlAttribute] public string Hash { get { return _v.Hash; } set { _v.Hash = value; } }

        /// <summary>The patches (PatchXML) of the definition.</summary>
        [XmlIgnore] public ArrayList AssociatedPatches { get { return AssociatedEnabledPatches; } }

        /// <summary>Whether any patch runs on one of the given platform prefixes.</summary>
        public bool ContainsPlatform(IList platforms)
        {
            foreach (PatchXML px in AssociatedPatches)
                if (px.AssociatedPlatforms != null)
                    foreach (string prefix in px.AssociatedPlatforms)
                        foreach (string p in platforms)
                            if (string.Equals(prefix, p, StringComparison.OrdinalIgnoreCase))
                                return true;
            return false;
        }

        public bool SaveToDB() { return SaveToDB(-1); }

        /// <summary>
        /// Saves the definition, then each patch under its ID; an update of a stored definition
        /// replaces its patches with these. The ID argument is not used.
        /// </summary>
        public bool SaveToDB(int vulnerability_Idn)
        {
            if (_v.ID <= 0)
            {
                Vulnerability existing = Vulnerability.Find(_v.Vul_ID, _v.Lang);
                if (existing != null)
                {
                    _v.ID = existing.ID;
                    foreach (Patch p in existing.GetAssociatedPatches())
                        if (!p.RemoveFromDB())
                            return false;
                }
            }
            if (!_v.Save())
                return false;
            foreach (PatchXML px in AssociatedPatches)
                if (!px.SaveToDB(_v.ID))
                    return false;
            return true;
        }

        public void SetStatusAndAutofixBasedOnDefinitionFilter()
        {
            DefinitionFilter f = DefinitionFilter.FindMatch(_v);
            if (f != null)
            {
                _v.Status = f.Status;
                _v.AutoFix = f.AutoFix;
            }
        }

        /// <summary>Puts the saved definition into the matching filter's group, if it names one.</summary>
        public void SetGroupMembershipAndDisableReplacedBasedOnDefinitionFilter()
        {
            DefinitionFilter f = DefinitionFilter.FindMatch(_v);
            if (f != null && !string.IsNullOrEmpty(f.GroupName))
            {
                CustomVulnerabilityGroup g = CustomVulnerabilityGroup.Find(f.GroupName);
                if (g != null)
                    g.NewMember(_v);
            }
        }
    }

    /// <summary>
    /// A rule for newly downloaded definitions (DefinitionFilter rows): definitions of its type and
    /// severity (-1 for any) get its status and autofix and join its group.
    /// </summary>
    public class DefinitionFilter
    {
        public int Type = -1, Severity = -1;
        public Vulnerability.Statuses Status;
        public bool AutoFix;
        public string GroupName;

        static List<DefinitionFilter> _filters = new List<DefinitionFilter>();

        public static void LoadAllFilters()
        {
            List<DefinitionFilter> list = new List<DefinitionFilter>();
            try
            {
                foreach (DataRow row in Data.DB.db.ExecuteDataTable("SELECT Type, Severity, Status, AutoFix, GroupName FROM DefinitionFilter ORDER BY DefinitionFilter_Idn").Rows)
                {
                    list.Add(new DefinitionFilter
                    {
                        Type = Data.RowHelper.GetInt(row, "Type", -1),
                        Severity = Data.RowHelper.GetInt(row, "Severity", -1),
                        Status = (Vulnerability.Statuses)Data.RowHelper.GetInt(row, "Status", 0),
                        AutoFix = Data.RowHelper.GetInt(row, "AutoFix", 0) != 0,
                        GroupName = Data.RowHelper.GetString(row, "GroupName")
                    });
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("DefinitionFilter.LoadAllFilters: " + e.Message);
            }
            _filters = list;
        }

        public static DefinitionFilter FindMatch(Vulnerability v)
        {
            foreach (DefinitionFilter f in _filters)
                if ((f.Type < 0 || f.Type == (int)v.Type) && (f.Severity < 0 || f.Severity == v.SeverityCode))
                    return f;
            return null;
        }
    }
}
