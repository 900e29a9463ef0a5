/*
 * Keeps three local-scheduler task definitions and a set of launcher display options, and moves
 * them between objects, XML attributes and installer steps. The three tasks are a main schedule,
 * an IP-address-change trigger and a user-login trigger. ScheduleDataObject writes each task as
 * attributes suffixed 0, 1 or 2 and reads them back, and it also accepts an older unsuffixed
 * single-task layout. ApmLocalSchedulerDataObject adds the launcher flags. Its OnOk writes
 * attributes between InitXmlDoc and FinalizeXmlDoc, OnLoad reads them along with legacy attribute
 * names, and BuildMsi turns the current state into steps that replace scheduler tasks and set
 * launcher options.
 */
using System;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using System.Xml;
using CyviVia.ManagementSuite.SimpleMsi;

//Scheduler Stuff
namespace ClientConfig
{
    /// <summary>
    /// The IP-change and login items are created once and have no setter. Only SchedulerItem can be
    /// replaced from outside.
    /// </summary>
    public class ScheduleDataObject : ClientConfigDataObject
    {
        /// <summary>
        /// Main task: suffix 0 in XML and task 600 in BuildMsi.
        /// </summary>
        private LocalSchedulerListItem _schedulerItem = null;
        /// <summary>
        /// Suffix 1 in XML and task 667 in BuildMsi.
        /// </summary>
        private LocalSchedulerListItem _ipChangeItem = null;
        /// <summary>
        /// Suffix 2 in XML and task 633 in BuildMsi.
        /// </summary>
        private LocalSchedulerListItem _userLoggedInItem = null;

        /// <summary>
        /// The IP and login items both get their event flag on, a 10-minute frequency and
        /// MachineLockedState None. The main item only gets a 1-hour random delay here.
        /// </summary>
        public ScheduleDataObject()
        {
            SchedulerItem = new LocalSchedulerListItem("", "");
            SchedulerItem.RandomDelayHours = 1;

            _ipChangeItem = new LocalSchedulerListItem("", "");
            _ipChangeItem.IPAddressChangedEnabled = true;
            _ipChangeItem.FrequencyEnabled = true;
            _ipChangeItem.FrequencyValue = 10;
            _ipChangeItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Minute;
            _ipChangeItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.None;

            _userLoggedInItem = new LocalSchedulerListItem("", "");
            _userLoggedInItem.UserLoginEvent = true;
            _userLoggedInItem.FrequencyEnabled = true;
            _userLoggedInItem.FrequencyValue = 10;
            _userLoggedInItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Minute;
            _userLoggedInItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.None;
        }
        public LocalSchedulerListItem SchedulerItem
        {
            get { return _schedulerItem; }
            set { _schedulerItem = value; }
        }
        public LocalSchedulerListItem IPChangeItem
        {
            get { return _ipChangeItem; }
        }
        /// <summary>
        /// IPCheck and UserLoggedIn act on the event flags of the separate IP and login items, not
        /// on SchedulerItem. BuildMsi uses them to decide whether tasks 667 and 633 are installed.
        /// </summary>
        public Boolean IPCheck
        {
            get { return _ipChangeItem.IPAddressChangedEnabled; }
            set { _ipChangeItem.IPAddressChangedEnabled = value; }
        }
        public Boolean UserLoggedIn
        {
            get { return _userLoggedInItem.UserLoginEvent; }
            set { _userLoggedInItem.UserLoginEvent = value; }
        }
        /// <summary>
        /// The delay is in whole hours, with 0 meaning none. Setting 0 clears the random-delay flag
        /// and the hours, and any other value enables the flag with that many hours. Both paths
        /// reset the minimum delay to 0. The getter returns 0 whenever the flag is off, even if the
        /// hours are nonzero.
        /// </summary>
        public int DelayAfterLogin
        {
            get { if (!_userLoggedInItem.RandomDelayChecked) return 0; ; return _userLoggedInItem.RandomDelayHours; }
            set
            {
                if (value == 0)
                {
                    _userLoggedInItem.RandomDelayChecked = false;
                    _userLoggedInItem.RandomDelayHours = 0;
                    _userLoggedInItem.MinDelayMinutes = 0;
                }
                else
                {
                    _userLoggedInItem.RandomDelayChecked = true;
                    _userLoggedInItem.RandomDelayHours = value;
                    _userLoggedInItem.MinDelayMinutes = 0;
                }
            }
        }
        /// <summary>
        /// Each Params property rebuilds its command line on every read, so it always reflects the
        /// item's current fields.
        /// </summary>
        public string IPChangeSchedulerParams
        {
            get { return GetLocalSchedulerCommandLine(_ipChangeItem); }
        }
        public string UserLoggedInSchedulerParams
        {
            get { return GetLocalSchedulerCommandLine(_userLoggedInItem); }
        }
        public string LocalSchedulerParams
        {
            get { return GetLocalSchedulerCommandLine(_schedulerItem); }
        }

        /// <summary>
        /// These suffixes must match the ones ReadScheduleItems reads, or a saved task loads into
        /// the wrong item.
        /// </summary>
        public void WriteScheduleItems()
        {
            WriteScheduleItems("0", _schedulerItem);
            WriteScheduleItems("1", _ipChangeItem);
            WriteScheduleItems("2", _userLoggedInItem);
        }

        /// <summary>
        /// Appends one attribute per field, named by the field plus the suffix, such as
        /// FrequencyValue1. Enums are written as integers, except MachineLockedState, which is
        /// written by name. Booleans are written in lower case, matching the exact "true"
        /// comparisons on read.
        /// </summary>
        public void WriteScheduleItems(string itemIdentifier, LocalSchedulerListItem schedulerItem)
        {
            // Both this write and the Convert.ToDateTime read are culture-sensitive, so the stored
            // text follows the current culture's date format.
            AppendAttribute("StartTime" + itemIdentifier, Convert.ToString(schedulerItem.StartTime));
            AppendAttribute("FrequencyType" + itemIdentifier, Convert.ToString((int)schedulerItem.FrequencyType));
            AppendAttribute("FrequencyValue" + itemIdentifier, Convert.ToString(schedulerItem.FrequencyValue));
            AppendAttribute("BandwidthType" + itemIdentifier, Convert.ToString((int)schedulerItem.BandwidthType));
            AppendAttribute("BandwidthMachine" + itemIdentifier, schedulerItem.BandwidthMachine);

            AppendAttribute("HourOfDayStart" + itemIdentifier, Convert.ToString(schedulerItem.HourOfDayStart));
            AppendAttribute("HourOfDayEnd" + itemIdentifier, Convert.ToString(schedulerItem.HourOfDayEnd));
            AppendAttribute("DayOfWeekStart" + itemIdentifier, Convert.ToString(schedulerItem.DayOfWeekStart));
            AppendAttribute("DayOfWeekEnd" + itemIdentifier, Convert.ToString(schedulerItem.DayOfWeekEnd));
            AppendAttribute("DayOfMonthStart" + itemIdentifier, Convert.ToString(schedulerItem.DayOfMonthStart));
            AppendAttribute("DayOfMonthEnd" + itemIdentifier, Convert.ToString(schedulerItem.DayOfMonthEnd));

            AppendAttribute("StartTimeEnabled" + itemIdentifier, schedulerItem.StartTimeEnabled.ToString().ToLower());
            AppendAttribute("FrequencyEnabled" + itemIdentifier, schedulerItem.FrequencyEnabled.ToString().ToLower());
            AppendAttribute("BandwidthEnabled" + itemIdentifier, schedulerItem.BandwidthEnabled.ToString().ToLower());
            AppendAttribute("TimeOfDayEnabled" + itemIdentifier, schedulerItem.TimeOfDayEnabled.ToString().ToLower());
            AppendAttribute("DayOfWeekEnabled" + itemIdentifier, schedulerItem.DayOfWeekEnabled.ToString().ToLower());
            AppendAttribute("DayOfMonthEnabled" + itemIdentifier, schedulerItem.DayOfMonthEnabled.ToString().ToLower());

            AppendAttribute("IPAddressChangedEnabled" + itemIdentifier, schedulerItem.IPAddressChangedEnabled.ToString().ToLower());
            // Because this is written by enum name, renaming a member stops older values from
            // parsing. The reader swallows that failure and keeps the earlier value.
            AppendAttribute("MachineLockedState" + itemIdentifier, schedulerItem.MachineLockedState.ToString());

            AppendAttribute("UserLoginEvent" + itemIdentifier, (schedulerItem.UserLoginEvent ? "true" : "false"));

            // The item holds hours but the attribute holds minutes. For example, 1 hour is written
            // as "60", and the reader divides by 60 to get 1 back.
            int minutes = schedulerItem.RandomDelayHours * 60;
            AppendAttribute("RandomDelayMinutes" +itemIdentifier, minutes.ToString());
            AppendAttribute("MinimumDelayMinutes" + itemIdentifier, schedulerItem.MinDelayMinutes.ToString());
        }
        

        /// <summary>
        /// The layout is chosen by whether an unsuffixed StartTime exists. In the old layout, the
        /// main item's IP and login flags are moved onto the dedicated items and cleared on the
        /// main one. Otherwise the suffixed sets are read. By then the first pass has already reset
        /// the main item's flags, and the suffix-0 pass overwrites them.
        /// </summary>
        public void ReadScheduleItems(XmlAttributeCollection attributes)
        {
            if (ReadScheduleItems(attributes,"",ref _schedulerItem))
            {
                _ipChangeItem.IPAddressChangedEnabled = _schedulerItem.IPAddressChangedEnabled;
                _userLoggedInItem.UserLoginEvent = _schedulerItem.UserLoginEvent;
                _schedulerItem.IPAddressChangedEnabled = false;
                _schedulerItem.UserLoginEvent = false;
            }
            else
            {
                ReadScheduleItems(attributes, "0", ref _schedulerItem);
                ReadScheduleItems(attributes, "1", ref _ipChangeItem);
                ReadScheduleItems(attributes, "2", ref _userLoggedInItem);
            }
        }

        /// <summary>
        /// Returns true only when StartTime plus the suffix exists. A missing numeric or text
        /// attribute keeps the item's current value, while the enabled flags and
        /// IPAddressChangedEnabled become false. A malformed number in most fields throws out of
        /// this method.
        /// </summary>
        public bool ReadScheduleItems(XmlAttributeCollection attributes, string itemIdentifier, ref LocalSchedulerListItem schedulerItem)
        {
            bool found = false;
            XmlNode attribute = attributes.GetNamedItem("StartTime" + itemIdentifier);
            if (attribute != null)
            {
                found = true;
                schedulerItem.StartTime = Convert.ToDateTime(attribute.Value);
            }
            attribute = attributes.GetNamedItem("FrequencyType" + itemIdentifier);
            if (attribute != null)
                schedulerItem.FrequencyType = (LocalSchedulerCommandForm.FrequencyTypeEnum)Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("FrequencyValue" + itemIdentifier);
            if (attribute != null)
                schedulerItem.FrequencyValue = Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("BandwidthType" + itemIdentifier);
            if (attribute != null)
                schedulerItem.BandwidthType = (LocalSchedulerCommandForm.BandwidthTypeEnum)Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("BandwidthMachine" + itemIdentifier);
            if (attribute != null)
                schedulerItem.BandwidthMachine = attribute.Value;

            attribute = attributes.GetNamedItem("HourOfDayStart" + itemIdentifier);
            if (attribute != null)
                schedulerItem.HourOfDayStart = Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("HourOfDayEnd" + itemIdentifier);
            if (attribute != null)
                schedulerItem.HourOfDayEnd = Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("DayOfWeekStart" + itemIdentifier);
            if (attribute != null)
                schedulerItem.DayOfWeekStart = Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("DayOfWeekEnd" + itemIdentifier);
            if (attribute != null)
                schedulerItem.DayOfWeekEnd = Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("DayOfMonthStart" + itemIdentifier);
            if (attribute != null)
                schedulerItem.DayOfMonthStart = Convert.ToInt32(attribute.Value);
            attribute = attributes.GetNamedItem("DayOfMonthEnd" + itemIdentifier);
            if (attribute != null)
                schedulerItem.DayOfMonthEnd = Convert.ToInt32(attribute.Value);

            attribute = attributes.GetNamedItem("StartTimeEnabled" + itemIdentifier);
            schedulerItem.StartTimeEnabled = attribute != null ? attribute.Value.Equals("true") : false;

            attribute = attributes.GetNamedItem("FrequencyEnabled" + itemIdentifier);
            schedulerItem.FrequencyEnabled = attribute != null ? attribute.Value.Equals("true") : false;
            
            // Later attributes that are present override earlier ones, in this order: None by
            // default, then UserEnabled="true" gives UserLoggedOn, then LoggedInState, then
            // MachineLockedState. An unparsable name keeps the previous value.
            schedulerItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.None;
            attribute = attributes.GetNamedItem("UserEnabled" + itemIdentifier);
            if (attribute != null && attribute.Value.Equals("true"))
                schedulerItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.UserLoggedOn;

            attribute = attributes.GetNamedItem("LoggedInState" + itemIdentifier);
            try
            {
                if (attribute != null)
                    schedulerItem.MachineLockedState = (LocalSchedulerListItem.MachineLockedStateEnum)Enum.Parse(typeof(LocalSchedulerListItem.MachineLockedStateEnum), attribute.Value);
            }
            catch
            {}

            attribute = attributes.GetNamedItem("BandwidthEnabled" + itemIdentifier);
            schedulerItem.BandwidthEnabled = attribute != null ? attribute.Value.Equals("true") : false;
            attribute = attributes.GetNamedItem("TimeOfDayEnabled" + itemIdentifier);
            schedulerItem.TimeOfDayEnabled = attribute != null ? attribute.Value.Equals("true") : false;
            attribute = attributes.GetNamedItem("DayOfWeekEnabled" + itemIdentifier);
            schedulerItem.DayOfWeekEnabled = attribute != null ? attribute.Value.Equals("true") : false;
            attribute = attributes.GetNamedItem("DayOfMonthEnabled" + itemIdentifier);
            schedulerItem.DayOfMonthEnabled = attribute != null ? attribute.Value.Equals("true") : false;

            attribute = attributes.GetNamedItem("IPAddressChangedEnabled" + itemIdentifier);
            schedulerItem.IPAddressChangedEnabled = attribute != null ? attribute.Value.Equals("true") : false;

            attribute = attributes.GetNamedItem("MachineLockedState" + itemIdentifier);
            if (attribute != null)
            {
                try
                {
                    schedulerItem.MachineLockedState = (LocalSchedulerListItem.MachineLockedStateEnum)Enum.Parse(typeof(LocalSchedulerListItem.MachineLockedStateEnum), attribute.Value);
                }
                catch { }
            }

            // Unlike the other flags, UserLoginEvent is left unchanged when its attribute is
            // missing.
            attribute = attributes.GetNamedItem("UserLoginEvent" + itemIdentifier);
            if (attribute != null)
            {
                schedulerItem.UserLoginEvent = attribute.Value.Equals("true");
            }

            attribute = attributes.GetNamedItem("RandomDelayMinutes" + itemIdentifier);
            if (attribute != null)
            {
                try
                {
                    // Integer division means 90 minutes reads back as 1 hour, and 59 as 0, which
                    // then turns the random delay off below.
                    int minutes = Convert.ToInt32(attribute.Value);
                    schedulerItem.RandomDelayHours = minutes / 60;
                }
                catch
                { };
            }
            attribute = attributes.GetNamedItem("MinimumDelayMinutes" + itemIdentifier);
            if (attribute != null)
            {
                schedulerItem.MinDelayMinutes = Convert.ToInt32(attribute.Value);
            }
            // The random-delay flag is never read from XML. It is derived here, so any positive
            // hour count enables it.
            schedulerItem.RandomDelayChecked = schedulerItem.RandomDelayHours > 0;

            return found;
        }

        /// <summary>
        /// All three Params properties go through this one helper, so every task's command line is
        /// built the same way.
        /// </summary>
        public string GetLocalSchedulerCommandLine(LocalSchedulerListItem listItem)
        {
            return LocalSchedulerConfigWizard.GetCommandScriptData(listItem,false,true);
        }


        /// <summary>
        /// The matched index is cast straight to the enum, so the array order must match the enum's
        /// numeric values. Matching is exact and case-sensitive, so "Week", "Month", "minute" or
        /// any other text gives index 2, which is Day.
        /// </summary>
        public LocalSchedulerCommandForm.FrequencyTypeEnum ConvertFrequencyType(string FrequencyUnit)
        {
            string[] freqNamesArray = new string[3] { "Minute", "Hour", "Day" };
            int arrayIndex = Array.IndexOf(freqNamesArray, FrequencyUnit);
            if (arrayIndex == -1)
                arrayIndex =2;
            return (LocalSchedulerCommandForm.FrequencyTypeEnum)arrayIndex;
        }
    }

    /// <summary>
    /// Adds the launcher options on top of the inherited tasks and implements the save, load and
    /// installer hooks for the element named by tagName.
    /// </summary>
    public class ApmLocalSchedulerDataObject : ScheduleDataObject
    {
        private Boolean _softwareDistributionEnabled;
        private Boolean _launchpadAllowSizing;
        private Boolean _launchpadAllowDocking;
        private Boolean _lauhchpadShowFavorites;
        private Boolean _launchpadShowOneTab;
        private Boolean _launchpadShowDefaultCategory;
        private string _launchpadDefaultCategory;

        public Boolean SoftwareDistributionEnabled
        {
            get { return _softwareDistributionEnabled; }
            set { _softwareDistributionEnabled = value; }
        }
        public Boolean LaunchPadAllowSizing
        {
            get { return _launchpadAllowSizing; }
            set { _launchpadAllowSizing = value; }
        }
        public Boolean LaunchPadAllowDocking
        {
            get { return _launchpadAllowDocking; }
            set { _launchpadAllowDocking = value; }
        }
        public Boolean LaunchPadShowFavorites
        {
            get { return _lauhchpadShowFavorites; }
            set { _lauhchpadShowFavorites = value; }
        }
        public Boolean LaunchPadShowOneTab
        {
            get { return _launchpadShowOneTab; }
            set { _launchpadShowOneTab = value; }
        }
        public Boolean LaunchPadShowDefaultCategory
        {
            get { return _launchpadShowDefaultCategory; }
            set { _launchpadShowDefaultCategory = value; }
        }
        public string LaunchPadDefaultCategory
        {
            get { return _launchpadDefaultCategory; }
            set { _launchpadDefaultCategory = value; }
        }

        /// <summary>
        /// The base constructor runs first, so these values override its values. The main task gets
        /// frequency 1 Day, a 1-hour random delay and no machine-state condition. The login and IP
        /// tasks are off, but a 1-hour login delay is prepared. Launcher sizing is allowed and the
        /// other launcher options are off.
        /// </summary>
        public ApmLocalSchedulerDataObject()
        {
            // OnLoad finds its element by this name, so changing it stops existing settings from
            // loading.
            tagName = "APMLocalSchedulerSettings";
            _launchpadAllowSizing = true;
            _launchpadAllowDocking = false;
            _lauhchpadShowFavorites = false;
            _launchpadShowOneTab = false;
            _launchpadShowDefaultCategory = false;

            _softwareDistributionEnabled = true;
            UserLoggedIn = false;
            SchedulerItem.IPAddressChangedEnabled = false;
            SchedulerItem.FrequencyValue = 1;
            SchedulerItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Day;
            SchedulerItem.FrequencyEnabled = true;
            SchedulerItem.MachineLockedState = LocalSchedulerListItem.MachineLockedStateEnum.None;
            SchedulerItem.Command = "policy.sync.exe";
            SchedulerItem.RandomDelayHours = 1;
            SchedulerItem.RandomDelayChecked = true;
            DelayAfterLogin = 1;
            IPCheck = false;
        }

        /// <summary>
        /// InitXmlDoc must succeed before any AppendAttribute call, and FinalizeXmlDoc follows the
        /// last one. Any exception in between returns false. A null default category is left out
        /// rather than written.
        /// </summary>
        public override bool OnOk(System.Xml.XmlDocument settings)
        {
            bool success = false;

            if (!InitXmlDoc(settings))
                return false;

            try
            {
                AppendAttribute("LaunchPadAllowSizing", LaunchPadAllowSizing.ToString().ToLower());
                AppendAttribute("LaunchPadAllowDocking", LaunchPadAllowDocking.ToString().ToLower());
                AppendAttribute("LaunchPadShowFavorites", LaunchPadShowFavorites.ToString().ToLower());
                AppendAttribute("LaunchPadShowOneTab", LaunchPadShowOneTab.ToString().ToLower());
                AppendAttribute("LaunchPadShowDefaultCategory", LaunchPadShowDefaultCategory.ToString().ToLower());
                if (LaunchPadDefaultCategory != null)
                    AppendAttribute("LaunchPadDefaultCategory", LaunchPadDefaultCategory.ToString());
                WriteScheduleItems();
                FinalizeXmlDoc();
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns true whenever no exception occurs, including when no element matches, in which
        /// case the constructor defaults stay. An exception, such as a bad LoggedInState name,
        /// returns false and keeps whatever was already set. Each matching element is processed in
        /// turn, so a later element overrides an earlier one.
        /// </summary>
        public override bool OnLoad(System.Xml.XmlDocument settings)
        {
            bool success = false;
            try
            {
                //verify if logon agent is activated
                XmlNodeList logonAgentSettingsNodeList = settings.GetElementsByTagName("APMLogonSettings");
                // This pass can only switch the login task on: UserLoggedIn is set when Enabled
                // and RunSilently are both "true", and nothing here sets it false.
                foreach (XmlNode node in logonAgentSettingsNodeList)
                {
                    XmlAttributeCollection attributes = node.Attributes;
                    XmlNode attribute = attributes.GetNamedItem("Enabled");
                    if (attribute != null && attribute.Value.Equals("true"))
                    {
                        attribute = attributes.GetNamedItem("RunSilently");
                        if (attribute != null)
                        {
                            if (attribute.Value.Equals("true"))
                                UserLoggedIn = true;
                        }
                    }
                }
                //map the values to the attributes

                XmlNodeList nodelist = settings.GetElementsByTagName(tagName);
                foreach (XmlNode node in nodelist)
                {
                    XmlAttributeCollection attributes = node.Attributes;
                    // RunSilently and RunSyncAtLogon can likewise only turn the login trigger on.
                    XmlNode attribute = attributes.GetNamedItem("RunSilently");
                    if (attribute != null)
                    {
                        if (attribute.Value.Equals("true"))
                            UserLoggedIn = true;
                    }

                    attribute = attributes.GetNamedItem("RunSyncAtLogon");
                    if (attribute != null)
                    {
                        UserLoggedIn |= attribute.Value.Equals("true");
                    }

                    attribute = attributes.GetNamedItem("LaunchPadAllowSizing");
                    // A missing LaunchPadAllowSizing keeps the current value, which is true from
                    // the constructor. The other launcher flags fall back to false, and the
                    // category falls back to an empty string.
                    LaunchPadAllowSizing = attribute != null ? attribute.Value.Equals("true") : LaunchPadAllowSizing;

                    attribute = attributes.GetNamedItem("LaunchPadAllowDocking");
                    LaunchPadAllowDocking = attribute != null ? attribute.Value.Equals("true") : false;

                    attribute = attributes.GetNamedItem("LaunchPadShowFavorites");
                    LaunchPadShowFavorites = attribute != null ? attribute.Value.Equals("true") : false;

                    attribute = attributes.GetNamedItem("LaunchPadShowOneTab");
                    LaunchPadShowOneTab = attribute != null ? attribute.Value.Equals("true") : false;

                    attribute = attributes.GetNamedItem("LaunchPadShowDefaultCategory");
                    LaunchPadShowDefaultCategory = attribute != null ? attribute.Value.Equals("true") : false;

                    attribute = attributes.GetNamedItem("LaunchPadDefaultCategory");
                    LaunchPadDefaultCategory = attribute != null ? attribute.Value : "";

                    // The new layout can overwrite UserLoggedIn as set above when UserLoginEvent2
                    // exists. The old layout copies the main item's login flag onto the login
                    // item, but a login flag already set stays on. The legacy attributes read
                    // below then override the main item.
                    bool userLoggedInBefore = UserLoggedIn;
                    ReadScheduleItems(attributes);
                    if (attributes.GetNamedItem("StartTime") != null)
                        UserLoggedIn |= userLoggedInBefore;

                    // This sets the flag on the IP-change item that IPCheck reads.
                    attribute = attributes.GetNamedItem("OnIpChange");
                    if (attribute != null)
                    {
                        IPCheck = attribute.Value.Equals("true");
                    }

                    attribute = attributes.GetNamedItem("Frequency");
                    if (attribute != null)
                    {
                        SchedulerItem.FrequencyValue = Convert.ToInt32(attribute.Value);
                        SchedulerItem.FrequencyEnabled = true;
                    }

                    // An unknown name here throws and ends the load with false.
                    attribute = attributes.GetNamedItem("LoggedInState");
                    if (attribute != null)
                    {
                        SchedulerItem.MachineLockedState = (LocalSchedulerListItem.MachineLockedStateEnum)Enum.Parse(typeof(LocalSchedulerListItem.MachineLockedStateEnum), attribute.Value);
                    }

                    // Frequency is read before this so it can be rescaled. For example, Frequency
                    // 2 with Week gives 14 and with Month gives 60, and both then map to Day.
                    // Without a Frequency attribute, the value left by ReadScheduleItems is scaled
                    // instead.
                    attribute = attributes.GetNamedItem("FrequencyTimeUnit");
                    if (attribute != null)
                    {
                        if (attribute.Value == "Week")
                        {
                            SchedulerItem.FrequencyValue *= 7;
                        }
                        else if (attribute.Value == "Month")
                        {
                            SchedulerItem.FrequencyValue *= 30;
                        }
                        SchedulerItem.FrequencyType = ConvertFrequencyType(attribute.Value);
                    }

                    try
                    {
                        // Only a positive whole number replaces the hours. Zero, negative or
                        // unparsable values keep the current ones.
                        attribute = attributes.GetNamedItem("RandomDelayHours");
                        if (attribute != null)
                        {
                            int hours = Convert.ToInt32(attribute.Value);
                            if (hours > 0)
                                SchedulerItem.RandomDelayHours = hours;
                        }
                    }
                    catch
                    { }
                }
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Returns false without adding steps unless IsComponentActive reports
        /// SoftwareDistribution, and also returns false on any exception. When msiApi is null, no
        /// steps are added but the method returns true. Each task's id is deleted before the task
        /// is added, so installing again replaces it rather than duplicating it.
        /// </summary>
        public override bool BuildMsi()
        {
            bool success = false;
            if (Pm.IsComponentActive(ComponentType.SoftwareDistribution))
            {
                try
                {
                    //Platform Software Distribution
                    if (Pm.msiApi != null)
                    {
                        string cmdLine = "";

                        // Task 633 runs the main item's command with the login item's schedule
                        // parameters.
                        if (UserLoggedIn)
                        {
                            cmdLine = String.Format("/taskid=633 /exe=\"[LDCLIENT]\\{0}\" {1}", SchedulerItem.Command, UserLoggedInSchedulerParams);
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", @"/del /taskid=633", RunType.HIDDEN, true);
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", cmdLine, RunType.SHOWN, true);
                        }
                        // Task 600 is added only if some trigger on the main item is active. The
                        // main item's IP and login flags are not part of this test.
                        if ((SchedulerItem.StartTimeEnabled) || (SchedulerItem.FrequencyEnabled) || (SchedulerItem.MachineLockedState == LocalSchedulerListItem.MachineLockedStateEnum.UserLoggedOn) || (SchedulerItem.BandwidthEnabled) || (SchedulerItem.TimeOfDayEnabled) || (SchedulerItem.DayOfWeekEnabled) || (SchedulerItem.DayOfMonthEnabled))
                        {
                            cmdLine = String.Format("/taskid=600 /exe=\"[LDCLIENT]\\{0}\" {1}", SchedulerItem.Command, LocalSchedulerParams);
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", @"/del /taskid=600", RunType.HIDDEN, true);
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", cmdLine, RunType.SHOWN, true);
                        }

                        if (IPCheck)
                        {
                            // Task 667 uses a fixed executable name rather than
                            // SchedulerItem.Command, together with the IP-change item's
                            // parameters.
                            cmdLine = "/taskid=667 /exe=\"[LDCLIENT]\\policy.sync.exe\" " + IPChangeSchedulerParams;
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", @"/del /taskid=667", RunType.HIDDEN, true);
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\LOCALSCH.EXE", cmdLine, RunType.SHOWN, true);
                        }

                        // Each enabled flag adds a switch followed by a space, so sizing plus
                        // category Tools gives: /AllowSizing /ShowDefaultCategory "Tools". When no
                        // flag is set, /ResetOptions is sent instead.
                        if (LaunchPadAllowSizing || LaunchPadAllowDocking || LaunchPadShowFavorites || LaunchPadShowOneTab || LaunchPadShowDefaultCategory)
                        {
                            string launchpadcmdLine = "";

                            if (LaunchPadAllowSizing)
                            {
                                launchpadcmdLine += "/AllowSizing ";
                            }

                            if (LaunchPadAllowDocking)
                            {
                                launchpadcmdLine += "/AllowUnDock ";
                            }

                            if (LaunchPadShowFavorites)
                            {
                                launchpadcmdLine += "/ShowFavorites ";
                            }
                            if (LaunchPadShowOneTab)
                            {
                                launchpadcmdLine += "/ShowOneTab ";
                            }
                            if (LaunchPadShowDefaultCategory)
                            {
                                // Quotes are stripped so the category stays one quoted argument,
                                // and a null category becomes an empty quoted string.
                                launchpadcmdLine += "/ShowDefaultCategory \"" + (LaunchPadDefaultCategory ?? "").Replace("\"", "") + "\" ";
                            }

                            Pm.msiApi.RunApplication(@"[LDCLIENT]\policy.client.launchpad.exe", launchpadcmdLine, RunType.SHOWN, true);
                        }
                        else
                        {
                            Pm.msiApi.RunApplication(@"[LDCLIENT]\policy.client.launchpad.exe", @"/ResetOptions", RunType.SHOWN, true);
                        }
                    }

                    success = true;
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            return success;
        }
    }

}
