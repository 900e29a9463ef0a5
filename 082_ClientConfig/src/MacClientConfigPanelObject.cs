/*
 * Holds a local-scheduler item for a Mac client-configuration panel and moves schedule settings
 * into it. Data arrives either from another item, through the property setter, or from a
 * LocalSchedulerCommandForm after the user edits a schedule. Both paths copy field by field into
 * the one instance created with the panel, so that instance lasts for the panel's whole lifetime.
 * Derived panels such as MacPatch pass this instance to the dialog and to their data objects.
 */
using System.Windows.Forms;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.WinConsole.Help;
using System.Resources;

namespace ClientConfig
{
    public class MacClientConfigPanelObject : CustomClientCfgPanelObject
    {
        #region Private Members
        /// <summary>
        /// It starts with an empty command and parameter. MacPatch treats that pair as "no schedule
        /// yet" and fills in its defaults.
        /// </summary>
        protected LocalSchedulerListItem _schedulerItem = new LocalSchedulerListItem("", "");

        #endregion

        public MacClientConfigPanelObject()
        {
        }

        /// <summary>
        /// Gets or sets SchedulerItem
        /// </summary>
        public LocalSchedulerListItem SchedulerItem
        {
            // This returns the live instance, so callers that change its fields change the panel's
            // schedule directly.
            get { return _schedulerItem; }
            // Assigning copies each field into the existing item rather than replacing the
            // reference. Whatever already holds _schedulerItem therefore sees the new values, and
            // a null value throws on the first read.
            set { _schedulerItem.Command = value.Command;
                  _schedulerItem.Parameter = value.Parameter; 
                _schedulerItem.StartTime = value.StartTime; 
                _schedulerItem.FrequencyType = value.FrequencyType; 
                _schedulerItem.FrequencyValue = value.FrequencyValue; 
                _schedulerItem.BandwidthType = value.BandwidthType; 
                _schedulerItem.BandwidthMachine = value.BandwidthMachine; 
                _schedulerItem.HourOfDayStart = value.HourOfDayStart; 
                _schedulerItem.HourOfDayEnd = value.HourOfDayEnd; 
                _schedulerItem.DayOfWeekStart = value.DayOfWeekStart; 
                _schedulerItem.DayOfWeekEnd = value.DayOfWeekEnd; 
                _schedulerItem.DayOfMonthStart = value.DayOfMonthStart; 
                _schedulerItem.DayOfMonthEnd = value.DayOfMonthEnd; 
                _schedulerItem.StartTimeEnabled = value.StartTimeEnabled; 
                _schedulerItem.FrequencyEnabled = value.FrequencyEnabled; 
                _schedulerItem.BandwidthEnabled = value.BandwidthEnabled; 
                _schedulerItem.TimeOfDayEnabled = value.TimeOfDayEnabled; 
                _schedulerItem.DayOfWeekEnabled = value.DayOfWeekEnabled; 
                _schedulerItem.DayOfMonthEnabled = value.DayOfMonthEnabled;
                _schedulerItem.IPAddressChangedEnabled = value.IPAddressChangedEnabled;
                _schedulerItem.MachineLockedState = value.MachineLockedState;
                _schedulerItem.RandomDelayChecked = value.RandomDelayChecked;
                _schedulerItem.MinDelayMinutes = value.MinDelayMinutes;
                _schedulerItem.RandomDelayHours = value.RandomDelayHours;
                _schedulerItem.UserLoginEvent = value.UserLoginEvent;
            }
        }
        /// <summary>
        /// Copies the edited schedule from the dialog back into the panel's item. Command,
        /// parameter, times, frequency, bandwidth, day ranges, enable flags and delay settings are
        /// all written in place.
        /// </summary>
        public void GetLocalSchedulerCommandFormData(LocalSchedulerCommandForm commandForm)
        {
            this.SchedulerItem.Command = commandForm.Command;
            this.SchedulerItem.Parameter = commandForm.Parameter;
            this.SchedulerItem.StartTime = commandForm.StartTime;
            this.SchedulerItem.FrequencyType = commandForm.FrequencyType;
            this.SchedulerItem.FrequencyValue = commandForm.FrequencyValue;
            this.SchedulerItem.BandwidthType = commandForm.BandwidthType;
            this.SchedulerItem.BandwidthMachine = commandForm.BandwidthMachine;
            this.SchedulerItem.HourOfDayStart = commandForm.HourOfDayStart;
            this.SchedulerItem.HourOfDayEnd = commandForm.HourOfDayEnd;
            this.SchedulerItem.DayOfWeekStart = commandForm.DayOfWeekStart;
            this.SchedulerItem.DayOfWeekEnd = commandForm.DayOfWeekEnd;
            this.SchedulerItem.DayOfMonthStart = commandForm.DayOfMonthStart;
            this.SchedulerItem.DayOfMonthEnd = commandForm.DayOfMonthEnd;
            this.SchedulerItem.StartTimeEnabled = commandForm.StartTimeEnabled;
            this.SchedulerItem.FrequencyEnabled = commandForm.FrequencyEnabled;
            this.SchedulerItem.BandwidthEnabled = commandForm.BandwidthEnabled;
            this.SchedulerItem.TimeOfDayEnabled = commandForm.TimeOfDayEnabled;
            this.SchedulerItem.DayOfWeekEnabled = commandForm.DayOfWeekEnabled;
            this.SchedulerItem.DayOfMonthEnabled = commandForm.DayOfMonthEnabled;

            
            this.SchedulerItem.MachineLockedState = commandForm.MachineLockedState;
            this.SchedulerItem.RandomDelayChecked = commandForm.RandomDelayChecked;
            this.SchedulerItem.RandomDelayHours = commandForm.RandomDelayHours;
            this.SchedulerItem.MinDelayMinutes = commandForm.MinDelayMinutes;
            this.SchedulerItem.UserLoginEvent = commandForm.UserLoginEvent;
            // The form's IPAddressEnabled corresponds to the item's IPAddressChangedEnabled.
            this.SchedulerItem.IPAddressChangedEnabled = commandForm.IPAddressEnabled;
        }
    }
}
