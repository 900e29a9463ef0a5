/*
 * Turns a task's numeric result code into a task status and a localized message, using
 * per-template lists of code ranges stored in the database. ReturnCodeMappingItem wraps one stored
 * row, and ReturnCodeTemplateItem wraps a template with its rows, where a row whose ReturnCode is
 * "Default" carries the fallback status and message. The static MapReturnCodeToMacStatus and
 * ReturnCodeMappingDescription look up the task's template, then try a per-package-type template,
 * then fall back to the sign of the code. Only codes whose bits 16–28 equal 3509 are mapped at
 * all, and only their low 16 bits are matched. ReturnCodeMappingCache keeps the last task's
 * template and the loaded template list, and reloads them when the task changes or the stored save
 * date differs.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using System.Data;
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    /// <summary>
    /// Wraps one stored mapping row: a ReturnCode text (a single code, a "n:m" range, a comma list
    /// of these, or the literal "Default") and the status code it maps to.
    /// </summary>
    public class ReturnCodeMappingItem
    {
        /// <summary>
        /// Every property reads or writes this row object directly, so changes made through the
        /// item are the row's changes.
        /// </summary>
        private DBReturnCodeMapping _dbRetCodeMapping;

        private ReturnCodeMappingItem()
        {
            _dbRetCodeMapping = new DBReturnCodeMapping();
        }

        private ReturnCodeMappingItem(DBReturnCodeMapping dbMapping)
        {
            _dbRetCodeMapping = dbMapping;
        }

        public int ID
        {
            get { return _dbRetCodeMapping.ID; }
            set { _dbRetCodeMapping.ID = value; }
        }

        public int TemplateID
        {
            get { return _dbRetCodeMapping.ReturnCodeTemplate_Idn; }
            set { _dbRetCodeMapping.ReturnCodeTemplate_Idn = value; }
        }

        public string ReturnCode
        {
            get { return _dbRetCodeMapping.ReturnCode; }
            set { _dbRetCodeMapping.ReturnCode = value; }
        }

        public int MapToCode
        {
            get { return _dbRetCodeMapping.MapToCode; }
            set { _dbRetCodeMapping.MapToCode = value; }
        }

        /// <summary>
        /// Picks the description column that matches the current UI culture's three-letter language
        /// code; any language not listed uses the ENU column.
        /// </summary>
        public string Description
        {
            get
            {
                // The uppercase three-letter name of the current culture selects the column. For
                // example a German culture gives "DEU", and a culture not in the list takes the
                // default branch.
                string sLang = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
                switch (sLang)
                {
                    case "ENU":
                        return _dbRetCodeMapping.EnuDescription;
                    case "DEU":
                        return _dbRetCodeMapping.DeuDescription;
                    case "FRA":
                        return _dbRetCodeMapping.FraDescription;
                    case "JPN":
                        return _dbRetCodeMapping.JpnDescription;
                    case "CHS":
                        return _dbRetCodeMapping.ChsDescription;
                    case "CHT":
                        return _dbRetCodeMapping.ChtDescription;
                    case "PTB":
                        return _dbRetCodeMapping.PtbDescription;
                    case "ESN":
                    case "ESP":
                        return _dbRetCodeMapping.EspDescription;
                    case "RUS":
                        return _dbRetCodeMapping.RusDescription;
                    case "KOR":
                        return _dbRetCodeMapping.KorDescription;
                    default:
                        return _dbRetCodeMapping.EnuDescription;
                }
            }
            // Writes only the column for the current culture, so text entered under one language
            // leaves the other languages' descriptions as they were.
            set
            {
                string sLang = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
                switch (sLang)
                {
                    case "ENU":
                        _dbRetCodeMapping.EnuDescription = value;
                        break;
                    case "DEU":
                        _dbRetCodeMapping.DeuDescription = value;
                        break;
                    case "FRA":
                        _dbRetCodeMapping.FraDescription = value;
                        break;
                    case "JPN":
                        _dbRetCodeMapping.JpnDescription = value;
                        break;
                    case "CHS":
                        _dbRetCodeMapping.ChsDescription = value;
                        break;
                    case "CHT":
                        _dbRetCodeMapping.ChtDescription = value;
                        break;
                    case "PTB":
                        _dbRetCodeMapping.PtbDescription = value;
                        break;
                    case "ESN":
                    case "ESP":
                        _dbRetCodeMapping.EspDescription = value;
                        break;
                    case "RUS":
                        _dbRetCodeMapping.RusDescription = value;
                        break;
                    case "KOR":
                        _dbRetCodeMapping.KorDescription = value;
                        break;
                    default:
                        _dbRetCodeMapping.EnuDescription = value;
                        break;
                }
            }
        }

        public DBReturnCodeMapping DBReturnCodeMapping
        {
            get { return _dbRetCodeMapping; }
        }

        /// <summary>
        /// Returns -1 without touching the database while the row has no positive template id;
        /// otherwise returns whatever the row's own Save returns.
        /// </summary>
        public int Save()
        {
            // A row must belong to a saved template before it can be stored, so a template id of
            // zero or less is refused here.
            if (_dbRetCodeMapping.ReturnCodeTemplate_Idn <= 0)
                return -1;

            return _dbRetCodeMapping.Save();
        }

        public static ReturnCodeMappingItem GetInstance()
        {
            return new ReturnCodeMappingItem();
        }

        public static ReturnCodeMappingItem GetInstance(DBReturnCodeMapping dbMapping)
        {
            return new ReturnCodeMappingItem(dbMapping);
        }

        public static void DeleteByReturnCodeTemplateId(int id)
        {
            DBReturnCodeMapping.DeleteByTemplateId(id);
        }

        /// <summary>
        /// Passes straight through to the row class's static lookup for the given template id.
        /// </summary>
        public static bool GetDefaultActionByReturnCodeTemplateId(int templateId)
        {
            return DBReturnCodeMapping.GetDefaultActionByTemplateId(templateId);
        }

        /// <summary>
        /// Stores the template's default status and message. The column for the message is chosen
        /// by name from the current culture, so the message lands in the same per-language column
        /// the Description property would read.
        /// </summary>
        public static void SetDefaultActionByReturnCodeTemplateId(int templateId, MACSTATUS status, string description)
        {
            string sDescription;
            // The switch yields a column name string such as "DeuDescription" rather than a value,
            // and unknown languages fall back to "EnuDescription".
            string sLang = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
            switch (sLang)
            {
                case "ENU":
                    sDescription = "EnuDescription";
                    break;
                case "DEU":
                    sDescription = "DeuDescription";
                    break;
                case "FRA":
                    sDescription = "FraDescription";
                    break;
                case "JPN":
                    sDescription = "JpnDescription";
                    break;
                case "CHS":
                    sDescription = "ChsDescription";
                    break;
                case "CHT":
                    sDescription = "ChtDescription";
                    break;
                case "PTB":
                    sDescription = "PtbDescription";
                    break;
                case "ESN":
                case "ESP":
                    sDescription = "EspDescription";
                    break;
                case "RUS":
                    sDescription = "RusDescription";
                    break;
                case "KOR":
                    sDescription = "KorDescription";
                    break;
                default:
                    sDescription = "EnuDescription";
                    break;
            }
            // The column name is passed with the status and text so the data layer can write the
            // message into that one language column.
            DBReturnCodeMapping.SetDefaultActionByTemplateId(templateId, status, description, sDescription);
        }
    }

    /// <summary>
    /// Wraps a template entity together with its mapping rows. The "Default" row is held apart in
    /// DefaultAction and DefaultActionMessage, and it is kept in the row list only when the
    /// template is built with bLoadDefault set.
    /// </summary>
    public class ReturnCodeTemplateItem
    {
        private EReturnCodeTemplate _eRetCodeTemplate;
        private List<ReturnCodeMappingItem> _mappings;
        /// <summary>
        /// A flag that callers set and read; nothing in this class changes it.
        /// </summary>
        private bool _bIsModified;
        public bool IsModified
        {
            get { return _bIsModified; }
            set { _bIsModified = value; }
        }

        /// <summary>
        /// These start as Cancelled and empty, and they keep those values when the template has no
        /// "Default" row.
        /// </summary>
        private MACSTATUS _defaultAction = MACSTATUS.Cancelled;
        private string _defaultMessage = string.Empty;

        private ReturnCodeTemplateItem()
        {
            _eRetCodeTemplate = new EReturnCodeTemplate();
        }

        /// <summary>
        /// Shared by the factory methods. bLoadDefault is false for the public GetInstance
        /// overloads and true for the private GetInstanceWithDefault ones used by the status
        /// mapping.
        /// </summary>
        private ReturnCodeTemplateItem(EReturnCodeTemplate template
                                       , bool bLoadDefault)
        {
            Setup(template, bLoadDefault);
        }

        private ReturnCodeTemplateItem(int id
                                       , bool bLoadDefault)
        {
            // The "as" cast yields null when the load result is not an EReturnCodeTemplate, and
            // Setup then leaves the row list empty.
            EReturnCodeTemplate template =
                Exportable.LoadFromDB(
                    typeof(EReturnCodeTemplate)
                    , id) as EReturnCodeTemplate;
            Setup(template, bLoadDefault);
        }

        /// <summary>
        /// Loads a template entity by id without changing this item. The result is null when the
        /// loaded object is not an EReturnCodeTemplate.
        /// </summary>
        public EReturnCodeTemplate getEReturnCodeTemplate(int id)
        {
            EReturnCodeTemplate template =
                Exportable.LoadFromDB(
                typeof(EReturnCodeTemplate)
                , id) as EReturnCodeTemplate;
            return template;
        }
        /// <summary>
        /// Looks the template up by its "name" column and uses the first match. When nothing
        /// matches, it starts from a new empty entity, so the item never wraps null here.
        /// </summary>
        private ReturnCodeTemplateItem(string name
                                       , bool bLoadDefault)
        {
            EReturnCodeTemplate template = null;
            List<Exportable> res = Exportable.LoadFromDBByColumn(
                typeof(EReturnCodeTemplate), "name", name);
            // When several templates share a name, only the first row returned is used.
            if (res.Count > 0)
                template = res[0] as EReturnCodeTemplate;
            else
                template = new EReturnCodeTemplate();
            Setup(template, bLoadDefault);
        }

        /// <summary>
        /// Reads the per-language name column for the current culture; languages outside the list
        /// read the entity's plain Name instead of the ENU column.
        /// </summary>
        public string Name
        {
            get
            {
                string sLang = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
                switch (sLang)
                {
                    case "ENU":
                        return _eRetCodeTemplate.EnuName;
                    case "DEU":
                        return _eRetCodeTemplate.DeuName;
                    case "FRA":
                        return _eRetCodeTemplate.FraName;
                    case "JPN":
                        return _eRetCodeTemplate.JpnName;
                    case "CHS":
                        return _eRetCodeTemplate.ChsName;
                    case "CHT":
                        return _eRetCodeTemplate.ChtName;
                    case "PTB":
                        return _eRetCodeTemplate.PtbName;
                    case "ESN":
                    case "ESP":
                        return _eRetCodeTemplate.EspName;
                    case "RUS":
                        return _eRetCodeTemplate.RusName;
                    case "KOR":
                        return _eRetCodeTemplate.KorName;
                    default:
                        return _eRetCodeTemplate.Name;
                }
            }
            set
            {
                // The plain Name is always overwritten before the per-language column, so it
                // always holds the last name set, whatever the culture.
                _eRetCodeTemplate.Name = value;
                string sLang = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
                switch (sLang)
                {
                    case "ENU":
                        _eRetCodeTemplate.EnuName = value;
                        break;
                    case "DEU":
                        _eRetCodeTemplate.DeuName = value;
                        break;
                    case "FRA":
                        _eRetCodeTemplate.FraName = value;
                        break;
                    case "JPN":
                        _eRetCodeTemplate.JpnName = value;
                        break;
                    case "CHS":
                        _eRetCodeTemplate.ChsName = value;
                        break;
                    case "CHT":
                        _eRetCodeTemplate.ChtName = value;
                        break;
                    case "PTB":
                        _eRetCodeTemplate.PtbName = value;
                        break;
                    case "ESN":
                    case "ESP":
                        _eRetCodeTemplate.EspName = value;
                        break;
                    case "RUS":
                        _eRetCodeTemplate.RusName = value;
                        break;
                    case "KOR":
                        _eRetCodeTemplate.KorName = value;
                        break;
                    default:
                        _eRetCodeTemplate.EnuName = value;
                        break;
                }
            }
        }

        public string Description
        {
            get
            {
                string sLang = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
                switch (sLang)
                {
                    case "ENU":
                        return _eRetCodeTemplate.EnuDescription;
                    case "DEU":
                        return _eRetCodeTemplate.DeuDescription;
                    case "FRA":
                        return _eRetCodeTemplate.FraDescription;
                    case "JPN":
                        return _eRetCodeTemplate.JpnDescription;
                    case "CHS":
                        return _eRetCodeTemplate.ChsDescription;
                    case "CHT":
                        return _eRetCodeTemplate.ChtDescription;
                    case "PTB":
                        return _eRetCodeTemplate.PtbDescription;
                    case "ESN":
                    case "ESP":
                        return _eRetCodeTemplate.EspDescription;
                    case "RUS":
                        return _eRetCodeTemplate.RusDescription;
                    case "KOR":
                        return _eRetCodeTemplate.KorDescription;
                    default:
                        return _eRetCodeTemplate.EnuDescription;
                }
            }
            set
            {
                string sLang = System.Globalization.CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName.ToUpper();
                switch (sLang)
                {
                    case "ENU":
                        _eRetCodeTemplate.EnuDescription = value;
                        break;
                    case "DEU":
                        _eRetCodeTemplate.DeuDescription = value;
                        break;
                    case "FRA":
                        _eRetCodeTemplate.FraDescription = value;
                        break;
                    case "JPN":
                        _eRetCodeTemplate.JpnDescription = value;
                        break;
                    case "CHS":
                        _eRetCodeTemplate.ChsDescription = value;
                        break;
                    case "CHT":
                        _eRetCodeTemplate.ChtDescription = value;
                        break;
                    case "PTB":
                        _eRetCodeTemplate.PtbDescription = value;
                        break;
                    case "ESN":
                    case "ESP":
                        _eRetCodeTemplate.EspDescription = value;
                        break;
                    case "RUS":
                        _eRetCodeTemplate.RusDescription = value;
                        break;
                    case "KOR":
                        _eRetCodeTemplate.KorDescription = value;
                        break;
                    default:
                        _eRetCodeTemplate.EnuDescription = value;
                        break;
                }
            }
        }

        public DateTime LastSavedDate
        {
            get { return _eRetCodeTemplate.LastSavedDate; }
            set
            {
                _eRetCodeTemplate.LastSavedDate = value;
            }
        }
        /// <summary>
        /// Stored as an int on the entity and cast to and from the TYPES enum; Save checks it to
        /// skip POLICY templates.
        /// </summary>
        public TYPES Type
        {
            get { return (TYPES)_eRetCodeTemplate.Type; }
            set
            { _eRetCodeTemplate.Type = (int)value; }
        }

        public int ID
        {
            get { return _eRetCodeTemplate.ID; }
            set { _eRetCodeTemplate.ID = value; }
        }

        public string Guid
        {
            get { return _eRetCodeTemplate.Guid; }
        }

        /// <summary>
        /// The setter rebuilds the entity's Mappings list from each item's DBReturnCodeMapping, so
        /// the entity and the item list describe the same set of rows.
        /// </summary>
        public List<ReturnCodeMappingItem> ReturnCodeMappings
        {
            get { return _mappings; }
            set
            {
                // A fresh list is built on every set, and setting null would fail in the foreach
                // because _mappings is enumerated.
                List<DBReturnCodeMapping> lst = new List<DBReturnCodeMapping>();
                _mappings = value;
                foreach (ReturnCodeMappingItem m in _mappings)
                {
                    lst.Add(m.DBReturnCodeMapping);
                }
                _eRetCodeTemplate.Mappings = lst;
            }
        }

        public MACSTATUS DefaultAction
        {
            get { return _defaultAction; }
            set { _defaultAction = value; }
        }

        public string DefaultActionMessage
        {
            get { return _defaultMessage; }
            set { _defaultMessage = value; }
        }

        /// <summary>
        /// Binds the entity and rebuilds _mappings from its stored rows. Any "Default" row sets
        /// DefaultAction and DefaultActionMessage, and it is added to the list only when
        /// bLoadDefault is true.
        /// </summary>
        void Setup(EReturnCodeTemplate template
                   , bool bLoadDefault)
        {
            _eRetCodeTemplate = template;
            // The list is reused and cleared rather than replaced, so a second Setup call does not
            // keep rows from the first.
            if (_mappings == null)
                _mappings = new List<ReturnCodeMappingItem>();
            else
                _mappings.Clear();

            if (_eRetCodeTemplate != null && template.Mappings != null)
            {
                foreach (DBReturnCodeMapping dbMapping in template.Mappings)
                {
                    // The "Default" row is matched by exact, case-sensitive text. If several
                    // exist, the last one sets the default status and message.
                    if (dbMapping.ReturnCode == "Default")
                    {
                        //Get the Default Action from the Default row
                        ReturnCodeMappingItem retCodeMapping = ReturnCodeMappingItem.GetInstance(dbMapping);
                        DefaultAction = (MACSTATUS)retCodeMapping.MapToCode;
                        DefaultActionMessage = retCodeMapping.Description;
                        // Status mapping walks _mappings looking for "Default", so the default row
                        // must be in the list for ReturnCodeToMacStatus to return it; edit views
                        // leave it out and use the two properties instead.
                        if (bLoadDefault)
                            _mappings.Add(ReturnCodeMappingItem.GetInstance(dbMapping));
                    }
                    else
                    {
                        _mappings.Add(ReturnCodeMappingItem.GetInstance(dbMapping));
                    }
                }
            }
        }

        /// <summary>
        /// Takes bits 16 through 28 of the code and reports whether they equal 3509; only such
        /// codes go through template mapping.
        /// </summary>
        public static bool HasMappingFacility(int code)
        {
            // Shift right by 16 and mask with 0x1fff (13 bits). For example, a code of (3509 <<
            // 16) | 7 gives 3509, so the check passes.
            int codeFacility = (code >> 16) & 0x1fff;
            return (codeFacility == 3509);
        }

        /// <summary>
        /// For codes with the 3509 field, returns the low 16 bits read as a signed short; other
        /// codes come back unchanged.
        /// </summary>
        public static int FilterMappingCode(int code)
        {
            int codeFacility = (code >> 16) & 0x1fff;
            // The short cast makes low bits of 0xFFFB come out as -5 rather than 65531, so
            // templates can list negative codes.
            if (codeFacility == 3509)
                return (short)(code & 0xffff);
            return code;
        }

        /// <summary>
        /// Tests one range term against a code, after the code is reduced to its low 16 bits by
        /// FilterMappingCode. A term that does not parse as a number at its start gives false.
        /// </summary>
        private bool IsInRange(string range, int retCode)
        {
            // One of the following:
            // n[:m]
            // n

            int codeStart;
            int colon = range.IndexOf(':');
            string sCode = colon >= 0 ? range.Substring(0, colon) : range;

            // Filtering happens per term, so every comparison below uses the reduced code. For
            // example, a code with the 3509 field and low bits 7 is compared as 7.
            retCode = FilterMappingCode(retCode);

            try
            {
                // Any parse failure of the start value, including an empty start as in ":5", is
                // caught and treated as no match.
                codeStart = Convert.ToInt32(sCode);
            }
            catch
            {
                return false;
            }

            // An exact match with the start value succeeds even for a bare "n" term with no colon.
            if (codeStart == retCode)
                return true;

            // Without a colon only the exact match above counts, and a code below the start can
            // never be in range.
            if (colon < 0 || retCode < codeStart)
                return false;

            // A term ending in a colon, such as "3:", has no upper bound and matches only its
            // start value.
            if (colon + 1 >= range.Length)
                return false;

            // For "3:10" and code 7: the start 3 is not 7, 7 is not below 3, the end is 10 and 7
            // <= 10, so the result is true. Both ends are inclusive.
            sCode = range.Substring(colon + 1);
            codeStart = Convert.ToInt32(sCode);
            if (retCode <= codeStart)
                return true;

            return false;
        }
        /// <summary>
        /// Walks the rows in list order. The first non-default row whose ranges contain the code
        /// decides the status. Otherwise the "Default" row's status is used, or -1 when the list
        /// holds no such row.
        /// </summary>
        private MACSTATUS ReturnCodeToMacStatus(int retCode)
        {
            // -1 is the "no match" marker that MapReturnCodeToMacStatus checks for before trying
            // the package-type template.
            MACSTATUS defResult = (MACSTATUS)(-1);
            foreach (ReturnCodeMappingItem retMap in _mappings)
            {
                // A default row does not end the loop, so a range row listed after it still wins
                // over the default.
                if (retMap.ReturnCode == "Default")
                {
                    defResult = (MACSTATUS)retMap.MapToCode;
                }
                else if (IsReturnCodeInMappingRange(retMap.ReturnCode, retCode))
                {
                    return (MACSTATUS)retMap.MapToCode;
                }
            }

            // Only reached when no range row matched, so this is the last default row seen, or -1.
            return defResult;
        }

        /// <summary>
        /// Same search order as ReturnCodeToMacStatus, but it returns the row's culture-specific
        /// description, and an empty string when there is neither a match nor a default row.
        /// </summary>
        private string ReturnCodeDescription(int retCode)
        {
            string defResult = string.Empty;

            if (_mappings != null)
                foreach (ReturnCodeMappingItem retMap in _mappings)
                {
                    if (retMap.ReturnCode == "Default")
                    {
                        defResult = retMap.Description;
                    }
                    else if (IsReturnCodeInMappingRange(retMap.ReturnCode, retCode))
                    {
                        return retMap.Description;
                    }
                }

            return defResult;
        }

        /// <summary>
        /// Splits a list such as "1,3:10,20:33" on commas and tests each term with IsInRange,
        /// stopping at the first match. Null or empty text matches nothing.
        /// </summary>
        public bool IsReturnCodeInMappingRange(string codeRange, int retCode)
        {
            // 1,3:10,20:33,...
            while (codeRange != null && codeRange.Length > 0)
            {
                string range;
                // Each pass cuts off the text before the first comma and keeps the rest. A
                // trailing comma leaves an empty rest, which ends the loop.
                int n = codeRange.IndexOf(',');
                if (n < 0)
                {
                    range = codeRange;
                    codeRange = string.Empty;
                }
                else
                {
                    range = codeRange.Substring(0, n);
                    // An empty term between two commas, as in "1,,5", reaches IsInRange as "" and
                    // fails to parse, so it simply does not match.
                    if (n + 1 < codeRange.Length)
                        codeRange = codeRange.Substring(n + 1);
                    else
                        codeRange = string.Empty;
                }

                if (IsInRange(range, retCode))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the template and then its default row, and returns the guid from the entity save.
        /// POLICY templates are not written at all and return an empty string.
        /// </summary>
        public string Save()
        {
            if (Type == TYPES.POLICY)
            {
                // no need to save non-existant template
                return string.Empty;
            }

            // The entity save runs first and the default status and message are written after it,
            // by template id, through the culture-selected column.
            string guid = _eRetCodeTemplate.SaveToDB();
            // DefaultAction and DefaultActionMessage are stored separately from the row list
            // because the public factories leave the "Default" row out of _mappings.
            ReturnCodeMappingItem.SetDefaultActionByReturnCodeTemplateId(ID, DefaultAction, DefaultActionMessage);
            return guid;
        }

        public void Delete()
        {
            _eRetCodeTemplate.Delete();
        }

        public static ReturnCodeTemplateItem GetInstance()
        {
            return new ReturnCodeTemplateItem();
        }

        /// <summary>
        /// Wraps an already-loaded entity without its "Default" row in the list, which suits
        /// editing rather than status mapping.
        /// </summary>
        public static ReturnCodeTemplateItem GetInstance(EReturnCodeTemplate template)
        {
            return new ReturnCodeTemplateItem(template, false);
        }

        public static ReturnCodeTemplateItem GetInstance(int id)
        {
            return new ReturnCodeTemplateItem(id, false);
        }

        public static ReturnCodeTemplateItem GetInstance(string name)
        {
            return new ReturnCodeTemplateItem(name, false);
        }

        /// <summary>
        /// Loads the template attached to the task and wraps it without the default row.
        /// </summary>
        public static ReturnCodeTemplateItem GetTemplateByTaskId(int taskId)
        {
            EReturnCodeTemplate template = EReturnCodeTemplate.LoadByTaskId(taskId);
            return GetInstance(template);
        }

        #region MacStatus Mapping

        /// <summary>
        /// Get the instance which includes default row
        /// </summary>
        static private ReturnCodeTemplateItem GetInstanceWithDefault(EReturnCodeTemplate template)
        {
            // Keeps the "Default" row in _mappings so ReturnCodeToMacStatus and
            // ReturnCodeDescription can fall back to it.
            return new ReturnCodeTemplateItem(template, true);
        }

        static private ReturnCodeTemplateItem GetInstanceWithDefault(int id)
        {
            return new ReturnCodeTemplateItem(id, true);
        }

        static private ReturnCodeTemplateItem GetTemplateWithDefaultByTaskId(int taskId)
        {
            EReturnCodeTemplate template = EReturnCodeTemplate.LoadByTaskId(taskId);
            return GetInstanceWithDefault(template);
        }

        /// <summary>
        /// Map return code for the given task
        /// </summary>
        static public int MapReturnCodeToMacStatus(int taskId, int retCode)
        {
            // Codes without the 3509 field skip all template work. The task's own template is
            // tried first, then the template id chosen by package type, and then a code of zero or
            // more means Completed while a negative code means Cancelled.
            if (HasMappingFacility(retCode))
            {
                MACSTATUS retStatus = (MACSTATUS)(-1);
                ReturnCodeTemplateItem item = GetTemplateWithDefaultByTaskId(taskId);

                if (item != null)
                    retStatus = item.ReturnCodeToMacStatus(retCode);

                if (retStatus == (MACSTATUS)(-1)) //try default module type
                {
                    // Reached only when the task's template gave no match and had no default row;
                    // the package type of the task picks a second template.
                    TYPES taskType = (TYPES)Data.TaskTable.GetTaskPackageType(CyviViaDatabase.Get().ConnectionString, taskId);

                    //Get Default item
                    int iEType;
                    // MSI packages use template id 1, POWERSHELL uses 3, and every other type uses
                    // 2. These ids are loaded from the database like any other template.
                    switch (taskType)
                    {
                        case TYPES.MSI:
                            iEType = 1;
                            break;

                        case TYPES.POWERSHELL:
                            iEType = 3;
                            break;

                        default:
                            iEType = 2;
                            break;
                    }

                    // Loaded by id with its default row, so a default row there also ends the
                    // search here.
                    item = GetInstanceWithDefault(iEType);

                    if (item != null)
                        retStatus = item.ReturnCodeToMacStatus(retCode);
                }

                if (retStatus != (MACSTATUS)(-1))
                    return (int)retStatus;
            }

            // This is the outcome both for unmapped codes and for mapped codes that neither
            // template resolved. For example, a plain code of 0 gives Completed and -1 gives
            // Cancelled.
            if (retCode >= 0)
                return (int)MACSTATUS.Completed;

            return (int)MACSTATUS.Cancelled;
        }
        /// <summary>
        /// Get the description which may be the mapped description for the return code
        /// </summary>
        /// <param name="taskId">The taskId for the return code</param>
        /// <param name="retCode">The original return code</param>
        /// <returns>Either the orginal return code description or the mapped description for the return code</returns>
        static public string ReturnCodeMappingDescription(int taskId, int retCode)
        {
            // Uses only the task's own template, with no package-type fallback, and returns an
            // empty string for codes without the 3509 field or without any matching or default
            // row.
            if (!HasMappingFacility(retCode))
                return string.Empty;

            string defResult = string.Empty;
            ReturnCodeTemplateItem item = GetTemplateWithDefaultByTaskId(taskId);
            if (item != null)
                defResult = item.ReturnCodeDescription(retCode);
            return defResult;
        }

        #endregion
    }

    /// <summary>
    /// Remembers the template for the last task asked about, and all templates of the three package
    /// types. Repeated Description calls for the same task therefore skip the database.
    /// </summary>
    public class ReturnCodeMappingCache
    {
        /// <summary>
        /// Holds the last save date read from the database; it is refreshed on each read of
        /// CurrentReturnCodeTemplateDateInDB.
        /// </summary>
        private DateTime _currentReturnCodeTemplateDateInDB;
        private ReturnCodeTemplateItem _currentTemplate;
        /// <summary>
        /// -1 in the two ids means nothing is cached yet, so the first Description call always
        /// resolves the task.
        /// </summary>
        private int _currentTemplateId = -1;
        private int _currentTaskId = -1;
        private ReturnCodeTemplateCollection _allTemplateTypes;

        public int CurrentTemplateId
        {
            get { return _currentTemplateId; }
            set { _currentTemplateId = value; }
        }
        public int CurrentTaskId
        {
            get { return _currentTaskId; }
            set { _currentTaskId = value; }
        }

        /// <summary>
        /// Reads the stored LastSavedDate of the current template's row, using the in-memory date
        /// when the column gives no value. When no row exists, it returns the current time.
        /// </summary>
        public DateTime CurrentReturnCodeTemplateDateInDB
        {
            get
            {
                // The row is found by the current template's ID, so CurrentTemplate must be set
                // before this is read or the access fails.
                string sql =
                    "SELECT * FROM ReturnCodeTemplate WHERE ReturnCodeTemplate_Idn = ?";
                DataRow row =
                    DB.db.ExecuteRowP(sql, CurrentTemplate.ID);

                if (row != null)
                {
                    _currentReturnCodeTemplateDateInDB =
                        RowHelper.GetDateTime(row, "LastSavedDate"
                                              , CurrentTemplate.LastSavedDate);
                    return _currentReturnCodeTemplateDateInDB;
                }

                // The current time will almost never equal the cached LastSavedDate, so a template
                // with no stored row makes HasTemplateChanged report true.
                return System.DateTime.Now;
            }
        }

        public ReturnCodeTemplateItem CurrentTemplate
        {
            get { return _currentTemplate; }
            set { _currentTemplate = value; }
        }

        /// <summary>
        /// Built on first read by merging the MSI, POWERSHELL and GENERIC_EXE collections into the
        /// MSI collection. Setting it to null makes the next read load all three again.
        /// </summary>
        public ReturnCodeTemplateCollection AllTemplateTypes
        {
            get
            {
                // Templates of other types, such as POLICY, are not in this list, so
                // SetTemplateFromId cannot find them.
                if (_allTemplateTypes == null)
                {
                    _allTemplateTypes = ReturnCodeTemplateCollection.GetInstance(TYPES.MSI);
                    ReturnCodeTemplateCollection tmpCollection = ReturnCodeTemplateCollection.GetInstance(TYPES.POWERSHELL);
                    ReturnCodeTemplateCollection tmpCollection2 = ReturnCodeTemplateCollection.GetInstance(TYPES.GENERIC_EXE);
                    foreach (ReturnCodeTemplateItem item in tmpCollection)
                    {
                        _allTemplateTypes.Add(item);
                    }
                    foreach (ReturnCodeTemplateItem item in tmpCollection2)
                    {
                        _allTemplateTypes.Add(item);
                    }
                }
                return _allTemplateTypes;
            }

            set { _allTemplateTypes = value; }
        }

        /// <summary>
        /// Compares the cached template's save date with the one in the database; every call runs a
        /// query.
        /// </summary>
        private bool HasTemplateChanged()
        {
            return (_currentTemplate.LastSavedDate != CurrentReturnCodeTemplateDateInDB);
        }

        /// <summary>
        /// Follows task to package to template by joining on the package and template ids, and
        /// returns the template id of the task's package.
        /// </summary>
        private int ReturnCodeTemplateIdFromTask(int iTaskId)
        {
            string sql =
                "SELECT RCT.ReturnCodeTemplate_Idn "
                + "FROM LD_TASK T, PACKAGE P, ReturnCodeTemplate RCT "
                + "WHERE T.LD_TASK_IDN = ? AND T.PACKAGE_IDN = P.PACKAGE_IDN AND P.ReturnCodeTemplate_Idn = RCT.ReturnCodeTemplate_Idn";
            int iRetemplIDn = DB.db.ExecuteScalarP(sql, iTaskId);
            return iRetemplIDn;
        }

        /// <summary>
        /// Picks the template with the given id from AllTemplateTypes, which may trigger its load.
        /// When none matches, it uses a new empty template, so _currentTemplate is never null
        /// afterwards.
        /// </summary>
        private void SetTemplateFromId(int iReturnCodeTemplateId)
        {
            _currentTemplate = null;
            foreach (ReturnCodeTemplateItem retemplItem in AllTemplateTypes)
            {
                if (retemplItem.ID == iReturnCodeTemplateId)
                {
                    _currentTemplate = retemplItem;
                    break;
                }
            }

            // The empty template has no mapping rows, and Description then returns its default
            // message.
            if (_currentTemplate == null)
                _currentTemplate = ReturnCodeTemplateItem.GetInstance();
        }

        private ReturnCodeMappingCache()
        {
            _currentTemplate = null;
        }

        /// <summary>
        /// Resets the cached task id so the next Description call looks the template up again and
        /// checks its save date.
        /// </summary>
        public void CheckForRTCTemplateChanges()
        {
            _currentTaskId = -1;
        }

        /// <summary>
        /// Returns an empty string for codes without the 3509 field. Otherwise it gives the
        /// description of the row whose text equals the filtered code, or the template's default
        /// message.
        /// </summary>
        public string Description(int iTaskId, int iRetCode)
        {
            if (!ReturnCodeTemplateItem.HasMappingFacility(iRetCode))
                return string.Empty;

            // The lookup runs only when the task differs from the last one, so a template edited
            // between two calls for the same task is seen only after CheckForRTCTemplateChanges.
            if (_currentTaskId != iTaskId)
            {
                _currentTaskId = iTaskId;
                _currentTemplateId = ReturnCodeTemplateIdFromTask(_currentTaskId);

                SetTemplateFromId(_currentTemplateId);

                // On a date mismatch the whole list is dropped and reloaded, and the id is looked
                // up again in the fresh list.
                if (HasTemplateChanged())
                {
                    AllTemplateTypes = null; //this will trigger a reload
                    SetTemplateFromId(_currentTemplateId);
                }
            }

            string desc = "";
            if (_currentTemplate != null && _currentTemplate.ReturnCodeMappings != null)
            {
                // Reduced to the low 16 bits as a signed value, so a code with low bits 0xFFFB is
                // compared as "-5".
                int iRtCode = ReturnCodeTemplateItem.FilterMappingCode(iRetCode);
                desc = _currentTemplate.DefaultActionMessage;

                foreach (ReturnCodeMappingItem retMapItem in _currentTemplate.ReturnCodeMappings)
                {
                    // Compares the row's ReturnCode text with the decimal string of the filtered
                    // code, and the first row that is equal wins.
                    if (retMapItem.ReturnCode == iRtCode.ToString())
                    {
                        desc = retMapItem.Description;
                        break;
                    }
                }
            }

            return desc;
        }

        /// <summary>
        /// The constructor is private, so instances come only from this factory, and each call
        /// returns a new, empty cache.
        /// </summary>
        public static ReturnCodeMappingCache GetInstance()
        {
            return new ReturnCodeMappingCache();
        }
    }
}
