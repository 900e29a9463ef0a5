/*
 * Keeps a single LocalSchedulerListItem that holds schedule settings, filled with defaults when
 * the helper is created. GetLocalSchedulerSettings opens LocalSchedulerCommandForm on that item
 * and copies the dialog's values back only when the user clicks OK. FormatScheduleSettingsCaption
 * reports the current item's description without its name.
 */
using System;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;
using Logger = CyviVia.ManagementSuite.Diagnostics.Logger;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;

namespace CyviVia.ManagementSuite.FileReplUI
{
	/// <summary>
	/// Holds local scheduler time settings and edits them through the scheduler dialog.
	/// </summary>
	public class LocalSchedulerHelper
	{
		/// <summary>
		/// Starts with empty strings; the constructor then fills in the timing defaults.
		/// </summary>
		private LocalSchedulerListItem _timeSettings = new LocalSchedulerListItem("","");

        public LocalSchedulerListItem TimeSettings
        {
            get { return _timeSettings; }
            set { _timeSettings = value; }
        }
		
		/// <summary>
		/// constructor
		/// </summary>
		internal LocalSchedulerHelper()
		{
            //	set some default values
			SetDefaultStartTimeAndFrequency();
		}

		
		/// <summary>
		/// Formats a schedule settings text value.
		/// </summary>
		/// <returns></returns>
		internal string FormatScheduleSettingsCaption()
		{
            return _timeSettings.DescriptionNoName;
		}

		/// <summary>
		/// A helper method to set default start time and frequency
		/// </summary>
		internal void SetDefaultStartTimeAndFrequency()
		{
			//	Default start time should be current system date and time.
            _timeSettings.StartTime = DateTime.Now;
            // The start time is enabled so that the default is used instead of being ignored.
            _timeSettings.StartTimeEnabled = true;

            //	Default repeat count should be 1.
            _timeSettings.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Hours;
            _timeSettings.FrequencyValue = 1;
            _timeSettings.FrequencyEnabled = true;

            // A random delay is enabled by default, with the hours value set to 1.
            _timeSettings.RandomDelayChecked = true;
            _timeSettings.RandomDelayHours = 1;
		}

		/// <summary>
		/// Use the scheduler UI (leverages the console one) and retrieve the results into the calling UI.
		/// </summary>
		internal void GetLocalSchedulerSettings(Form parent, string caption, HelpIDs helpID)
		{
			// The dialog works on the current settings item, so it opens showing the present
			// schedule.
			LocalSchedulerCommandForm schedulerDialog = new LocalSchedulerCommandForm(_timeSettings, false);
			schedulerDialog.CustomizeForPatternFileUpdates(caption, helpID);
			DialogResult dr = schedulerDialog.ShowDialog(parent);
			if (dr == DialogResult.OK)
			{
                // The item is passed by ref so SaveItemParameters can replace it; on Cancel the
                // settings stay as they were.
                LocalSchedulerConfigWizard.SaveItemParameters(schedulerDialog, ref _timeSettings);
			}
		}

		internal void WriteScheduleDataToBehavior(string suffix, EAgentBehavior ab)
		{
			switch (_timeSettings.FrequencyType)
			{
				case LocalSchedulerCommandForm.FrequencyTypeEnum.Minutes:
					break;
				case LocalSchedulerCommandForm.FrequencyTypeEnum.Hours:
					break;
				case LocalSchedulerCommandForm.FrequencyTypeEnum.Days:
					break;
				default:
					break;
			}
		}

		internal void ReadScheduleDataFromBehavior(string suffix, EAgentBehavior ab)
		{
		}
	}
}
