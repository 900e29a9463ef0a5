/*
 * Holds one component's schedule settings in memory and moves them between properties and the XML
 * settings document. OnLoad finds the first component element whose name attribute matches
 * ComponentName, ignoring case, and copies each recognised attribute into a property. OnOk finds
 * the same element and writes every property back through SetAttr. Subclasses pick their element
 * only by overriding ComponentName, so load and save always address the same element. The
 * properties do no validation, so whatever OnLoad parsed or a caller set is written back
 * unchanged.
 */
using System;
using System.Xml;
using ClientConfig;
namespace ClientConfig
{
    public class ServerScheduledDataObject : ServerDataObject
    {
        /// <summary>
        /// These attribute names are lowercase because OnLoad lowercases each attribute name before
        /// matching it in the switch. OnOk writes them in this same form.
        /// </summary>
        public const string csScanOnStartup = "scanonstartup";
        public const string csFrequencyUnit = "frequencyunit";
        public const string csBetweenHourFromNumber = "betweenhourfromnumber";
        public const string csBetweenHourToNumber = "betweenhourtonumber";
        public const string csStartTime = "starttime";
        public const string csFrequencyEnabled = "frequencyenabled";
        public const string csFrequencyValue = "frequencyvalue";
        public const string csFrequencyType = "frequencytype";
        public const string csTimeOfDayEnabled = "timeofdayenabled";
        public const string csDayOfWeekEnabled = "dayofweekenabled";
        public const string csDayOfMonthEnabled = "dayofmonthenabled";
        public const string csDayOfMonthStart = "dayofmonthstart";
        public const string csDayOfMonthEnd = "dayofmonthend";
        public const string csDayOfWeekStart = "dayofweekstart";
        public const string csDayOfWeekEnd = "dayofweekend";

        /// <summary>
        /// These defaults hold when the matching element lacks an attribute, or when no element
        /// matches, because OnLoad only assigns what it finds. The hour window defaults to 0
        /// through 23, the weekday window to 0 through 6 and the day-of-month window to 1 through
        /// 31.
        /// </summary>
        private bool _scan_at_startup = true;
        private string _frequency_unit = string.Empty;
        private int _to_hour = 23;
        /// <summary>
        /// DateTime.Today is read when each instance is created, so a fresh object's start time is
        /// midnight of that day in local time.
        /// </summary>
        private DateTime _startDate = DateTime.Today;
        private int _frequencyValue = 1;
        /// <summary>
        /// This value is stored and written as the enum's integer value, not its name.
        /// </summary>
        private CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm.FrequencyTypeEnum _frequencyType = CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm.FrequencyTypeEnum.Days;
        private int _from_hour = 0;
        private bool _frequencyEnabled = false;
        private bool _timeOfDayEnabled = false;
        private bool _dayOfWeekEnabled = false;
        private int _dayOfWeekEnd = 6;
        private int _dayOfWeekStart = 0;
        private bool _dayOfMonthEnabled = false;
        private int _dayOfMonthStart = 1;
        private int _dayOfMonthEnd = 31;

        public bool ScanAtStartup
        {
            get
            {
                return _scan_at_startup;
            }
            set
            {
                _scan_at_startup = value;
            }
        }
        public string FrequencyUnit
        {
            get
            {
                return _frequency_unit;
            }
            set
            {
                _frequency_unit = value;
            }
        }
        public int FromHour
        {
            get
            {
                return _from_hour;
            }
            set
            {
                _from_hour = value;
            }
        }
        public int ToHour
        {
            get
            {
                return _to_hour;
            }
            set
            {
                _to_hour = value;
            }
        }

        public DateTime StartTime
        {
            get
            {
                return _startDate;
            }
            set
            {
                _startDate = value;
            }
        }
        public bool FrequencyEnabled
        {
            get
            {
                return _frequencyEnabled;
            }
            set
            {
                _frequencyEnabled = value;
            }
        }
        public int FrequencyValue
        {
            get
            {
                return _frequencyValue;
            }
            set
            {
                _frequencyValue = value;
            }
        }
        public CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm.FrequencyTypeEnum FrequencyType
        {
            get
            {
                return _frequencyType;
            }
            set
            {
                _frequencyType = value;
            }
        }
        public bool TimeOfDayEnabled
        {
            get
            {
                return _timeOfDayEnabled;
            }
            set
            {
                _timeOfDayEnabled = value;
            }
        }
        public bool DayOfWeekEnabled
        {
            get
            {
                return _dayOfWeekEnabled;
            }
            set
            {
                _dayOfWeekEnabled = value;
            }
        }
        public int DayOfWeekStart
        {
            get
            {
                return _dayOfWeekStart;
            }
            set
            {
                _dayOfWeekStart = value;
            }
        }
        public int DayOfWeekEnd
        {
            get
            {
                return _dayOfWeekEnd;
            }
            set
            {
                _dayOfWeekEnd = value;
            }
        }
        public bool DayOfMonthEnabled
        {
            get
            {
                return _dayOfMonthEnabled;
            }
            set
            {
                _dayOfMonthEnabled = value;
            }
        }
        public int DayOfMonthStart
        {
            get
            {
                return _dayOfMonthStart;
            }
            set
            {
                _dayOfMonthStart = value;
            }
        }
        public int DayOfMonthEnd
        {
            get
            {
                return _dayOfMonthEnd;
            }
            set
            {
                _dayOfMonthEnd = value;
            }
        }

        /// <summary>
        /// It returns empty here, so a plain instance only matches a component whose name attribute
        /// is empty. Subclasses override it to select their element.
        /// </summary>
        public virtual string ComponentName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Elements are visited in document order and the loop stops at the first match, so a later
        /// element with the same name is never read. A component element without a name attribute
        /// makes GetNamedItem return null, and the Value access then throws. The method returns
        /// true whether or not an element matched.
        /// </summary>
        public override bool OnLoad(XmlDocument settings)
        {
            XmlNodeList components = settings.GetElementsByTagName(csComponent);

            foreach (XmlElement component in components)
            {
                XmlAttributeCollection attr = component.Attributes;
                string componentName = attr.GetNamedItem(csName).Value;
                if (componentName.ToLower() == this.ComponentName.ToLower() )
                {
                    foreach (XmlAttribute a in attr)
                    {
                        // Attribute names are lowered so that a stored FrequencyValue still
                        // matches csFrequencyValue. Attributes not listed fall through and are
                        // ignored.
                        switch (a.Name.ToLower())
                        {
                            case csScanOnStartup:
                                // A boolean attribute is true only when its lowered value equals
                                // csTrue. Any other text, including an empty value, loads as
                                // false.
                                ScanAtStartup = (a.Value.ToLower().ToString() == csTrue);
                                break;
                            case csFrequencyUnit:
                                FrequencyUnit = a.Value;
                                break;
                            case csBetweenHourFromNumber:
                                // Convert.ToInt32 throws FormatException on non-numeric or empty
                                // text and OverflowException on values outside Int32. Either one
                                // stops the loop, so the attributes after it stay unread.
                                FromHour = Convert.ToInt32(a.Value);
                                break;
                            case csBetweenHourToNumber:
                                ToHour = Convert.ToInt32(a.Value);
                                break;
                            case csStartTime:
                                // Parsing with the en-US culture matches the culture OnOk uses to
                                // write the month abbreviation, so the round trip does not depend
                                // on the machine's regional settings.
                                System.Globalization.CultureInfo en = new System.Globalization.CultureInfo("en-US");
                                StartTime = Convert.ToDateTime(a.Value, en);
                                break;
                            case csFrequencyEnabled:
                                FrequencyEnabled = (a.Value.ToLower().ToString() == csTrue);
                                break;
                            case csFrequencyValue:
                                FrequencyValue = Convert.ToInt32(a.Value);
                                break;
                            case csFrequencyType:
                                // The integer is cast straight to the enum. C# accepts any integer
                                // in such a cast, so a number with no named member loads without
                                // error.
                                FrequencyType = (CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm.FrequencyTypeEnum)Convert.ToInt32(a.Value);
                                break;
                            case csTimeOfDayEnabled:
                                TimeOfDayEnabled = (a.Value.ToLower().ToString() == csTrue);
                                break;
                            case csDayOfWeekEnabled:
                                DayOfWeekEnabled = (a.Value.ToLower().ToString() == csTrue);
                                break;
                            case csDayOfWeekStart:
                                DayOfWeekStart = Convert.ToInt32(a.Value);
                                break;
                            case csDayOfWeekEnd:
                                DayOfWeekEnd = Convert.ToInt32(a.Value);
                                break;
                            case csDayOfMonthEnabled:
                                DayOfMonthEnabled = (a.Value.ToLower().ToString() == csTrue);
                                break;
                            case csDayOfMonthStart:
                                DayOfMonthStart = Convert.ToInt32(a.Value);
                                break;
                            case csDayOfMonthEnd:
                                DayOfMonthEnd = Convert.ToInt32(a.Value);
                                break;
                        }
                    }
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes every property, not only the changed ones, to the first element whose name
        /// matches ComponentName. If no element matches, nothing is written and true is still
        /// returned. Booleans are written as csTrue or csFalse, which mirrors the comparison in
        /// OnLoad.
        /// </summary>
        public override bool OnOk(XmlDocument settings)
        {
            XmlNodeList components = settings.GetElementsByTagName(csComponent);

            foreach (XmlElement component in components)
            {
                XmlAttributeCollection attr = component.Attributes;
                string componentName = attr.GetNamedItem(csName).Value;
                if (componentName.ToLower() == this.ComponentName.ToLower() )
                {
                    SetAttr(settings, attr, csScanOnStartup, ScanAtStartup ? csTrue : csFalse);
                    SetAttr(settings, attr, csFrequencyUnit, FrequencyUnit);
                    SetAttr(settings, attr, csBetweenHourFromNumber, Convert.ToString(FromHour));
                    SetAttr(settings, attr, csBetweenHourToNumber, Convert.ToString(ToHour));
                    System.Globalization.CultureInfo en = new System.Globalization.CultureInfo("en-US");
                    // The format gives a two-digit day, the English abbreviated month, a
                    // four-digit year and 24-hour time to the second. Milliseconds are dropped, so
                    // a reloaded StartTime can differ from the one saved by less than a second.
                    string startTime = StartTime.ToString("dd MMM yyyy HH:mm:ss", en);
                    SetAttr(settings, attr, csStartTime, startTime);
                    SetAttr(settings, attr, csFrequencyEnabled, FrequencyEnabled ? csTrue : csFalse);
                    SetAttr(settings, attr, csFrequencyValue, Convert.ToString(FrequencyValue));
                    // Converting through Convert.ToInt32 stores the enum's numeric value, which
                    // OnLoad casts back.
                    SetAttr(settings, attr, csFrequencyType, Convert.ToString(Convert.ToInt32(FrequencyType)));
                    SetAttr(settings, attr, csTimeOfDayEnabled, TimeOfDayEnabled ? csTrue : csFalse);
                    SetAttr(settings, attr, csDayOfWeekEnabled, DayOfWeekEnabled ? csTrue : csFalse);
                    SetAttr(settings, attr, csDayOfWeekStart, Convert.ToString(DayOfWeekStart));
                    SetAttr(settings, attr, csDayOfWeekEnd, Convert.ToString(DayOfWeekEnd));
                    SetAttr(settings, attr, csDayOfMonthEnabled, DayOfMonthEnabled ? csTrue : csFalse);
                    SetAttr(settings, attr, csDayOfMonthStart, Convert.ToString(DayOfMonthStart));
                    SetAttr(settings, attr, csDayOfMonthEnd, Convert.ToString(DayOfMonthEnd));
                    break;
                }
            }
            return true;
        }
    }
}
