/*
 * The console's local scheduler task: a program with its parameters and the schedule the agent's
 * local scheduler (LOCALSCH.EXE) runs it by. LocalSchedulerCommandForm edits one, and
 * LocalSchedulerConfigWizard turns one into the scheduler's command-line switches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.WinConsole.Tools.Scripts
{
	public class LocalSchedulerListItem
	{
		/// <summary>When the task may run with respect to the user at the machine.</summary>
		public enum MachineLockedStateEnum
		{
			None,
			Unlocked,
			UserLoggedIn,
			UserLoggedOn,
			LockedOutNoUnscheduledScript,
			LockedOutNoUserLoggedIn
		}

		public string Command;
		public string Parameter;
		public DateTime StartTime = DateTime.Now;
		public LocalSchedulerCommandForm.FrequencyTypeEnum FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Day;
		public int FrequencyValue = 1;
		public LocalSchedulerCommandForm.BandwidthTypeEnum BandwidthType;
		public string BandwidthMachine = "";
		public int HourOfDayStart;
		public int HourOfDayEnd = 23;
		public int DayOfWeekStart;
		public int DayOfWeekEnd = 6;
		public int DayOfMonthStart = 1;
		public int DayOfMonthEnd = 31;
		public bool StartTimeEnabled;
		public bool FrequencyEnabled;
		public bool BandwidthEnabled;
		public bool TimeOfDayEnabled;
		public bool DayOfWeekEnabled;
		public bool DayOfMonthEnabled;
		public bool IPAddressChangedEnabled;
		public MachineLockedStateEnum MachineLockedState;
		public bool RandomDelayChecked;
		public int RandomDelayHours;
		public int MinDelayMinutes;
		public bool UserLoginEvent;

		public LocalSchedulerListItem(string command, string parameter)
		{
			Command = command;
			Parameter = parameter;
		}

		/// <summary>The schedule in words, without the program (empty when nothing triggers it).</summary>
		public string DescriptionNoName
		{
			get
			{
				StringBuilder text = new StringBuilder();
				if (StartTimeEnabled)
					Append(text, "Start at " + StartTime.ToString("g", CultureInfo.CurrentCulture));
				if (FrequencyEnabled)
					Append(text, String.Format("Every {0} {1}", FrequencyValue, FrequencyType.ToString().ToLower()));
				if (TimeOfDayEnabled)
					Append(text, String.Format("Between {0}:00 and {1}:00", HourOfDayStart, HourOfDayEnd));
				if (DayOfWeekEnabled)
					Append(text, String.Format("From {0} to {1}", (DayOfWeek)DayOfWeekStart, (DayOfWeek)DayOfWeekEnd));
				if (DayOfMonthEnabled)
					Append(text, String.Format("Between day {0} and {1} of the month", DayOfMonthStart, DayOfMonthEnd));
				if (BandwidthEnabled)
					Append(text, String.Format("Bandwidth {0} {1}", BandwidthType, BandwidthMachine).Trim());
				if (IPAddressChangedEnabled)
					Append(text, "When the IP address changes");
				if (UserLoginEvent)
					Append(text, "When a user logs in");
				if (MachineLockedState != MachineLockedStateEnum.None)
					Append(text, "Machine state " + MachineLockedState);
				if (RandomDelayChecked && text.Length > 0)
					Append(text, String.Format("Random delay up to {0} hours", RandomDelayHours));
				return text.ToString();
			}
		}

		/// <summary>The program and its schedule in words.</summary>
		public string Description
		{
			get
			{
				string schedule = DescriptionNoName;
				string program = String.IsNullOrEmpty(Parameter) ? Command : Command + " " + Parameter;
				return String.IsNullOrEmpty(program) ? schedule : (schedule.Length == 0 ? program : program + ": " + schedule);
			}
		}

		/// <summary>How often the task repeats ("Every 2 hour"), empty when it does not.</summary>
		public string FrequencyAsString
		{
			get { return FrequencyEnabled ? String.Format("Every {0} {1}", FrequencyValue, FrequencyType.ToString().ToLower()) : ""; }
		}

		/// <summary>The weekdays the task may run on ("Monday - Friday"), empty when any.</summary>
		public string DayOfWeekAsString
		{
			get { return DayOfWeekEnabled ? String.Format("{0} - {1}", (DayOfWeek)DayOfWeekStart, (DayOfWeek)DayOfWeekEnd) : ""; }
		}

		/// <summary>The days of the month the task may run on ("1 - 15"), empty when any.</summary>
		public string DayOfMonthAsString
		{
			get { return DayOfMonthEnabled ? String.Format("{0} - {1}", DayOfMonthStart, DayOfMonthEnd) : ""; }
		}

		private static void Append(StringBuilder text, string part)
		{
			if (text.Length > 0)
				text.Append("; ");
			text.Append(part);
		}
	}

	/// <summary>Edits a local scheduler task: its program and its schedule.</summary>
	public class LocalSchedulerCommandForm : Form
	{
		public enum FrequencyTypeEnum
		{
			Minute = 0,
			Minutes = Minute,
			Hour = 1,
			Hours = Hour,
			Hourly = Hour,
			Day = 2,
			Daily = Day,
			Days = Day,
			Week = 3,
			Weekly = Week,
			Month = 4
		}

		/// <summary>The network the task waits for: any but dial-up, or a minimum speed to a machine.</summary>
		public enum BandwidthTypeEnum
		{
			NonRAS = 0,
			HighToMachine = 1
		}

		private readonly TextBox _command = new TextBox();
		private readonly TextBox _parameter = new TextBox();
		private readonly CheckBox _startEnabled = new CheckBox();
		private readonly DateTimePicker _start = new DateTimePicker();
		private readonly CheckBox _frequencyEnabled = new CheckBox();
		private readonly NumericUpDown _frequencyValue = new NumericUpDown();
		private readonly ComboBox _frequencyType = new ComboBox();
		private readonly CheckBox _ipAddress = new CheckBox();
		private readonly CheckBox _userLogin = new CheckBox();
		private readonly NumericUpDown _randomDelay = new NumericUpDown();
		private readonly LocalSchedulerListItem _item;
		/// <summary>The controls of each row, top to bottom.</summary>
		private readonly List<Control[]> _rows = new List<Control[]>();
		private HelpIDs _helpID;

		public LocalSchedulerCommandForm(LocalSchedulerListItem item)
			: this(item, true)
		{
		}

		/// <summary>commandlineEnabled: whether the task's program and parameters may be edited.</summary>
		public LocalSchedulerCommandForm(LocalSchedulerListItem item, bool commandlineEnabled)
		{
			_item = item ?? new LocalSchedulerListItem("", "");
			Text = "Local scheduler";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ClientSize = new Size(420, 250);
			int y = 10;
			AddRow("Program", _command, ref y);
			AddRow("Parameters", _parameter, ref y);
			_startEnabled.Text = "Start at";
			_start.Format = DateTimePickerFormat.Custom;
			_start.CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
			AddRow(_startEnabled, _start, ref y);
			_frequencyEnabled.Text = "Repeat every";
			_frequencyValue.Maximum = 100000;
			_frequencyType.DropDownStyle = ComboBoxStyle.DropDownList;
			_frequencyType.Items.AddRange(new object[] { FrequencyTypeEnum.Minute, FrequencyTypeEnum.Hour, FrequencyTypeEnum.Day, FrequencyTypeEnum.Week, FrequencyTypeEnum.Month });
			AddRow(_frequencyEnabled, _frequencyValue, ref y);
			_frequencyValue.Width = 80;
			_frequencyType.SetBounds(230, _frequencyValue.Top, 120, 20);
			Controls.Add(_frequencyType);
			_ipAddress.Text = "When the IP address changes";
			_ipAddress.SetBounds(10, y, 300, 22);
			Controls.Add(_ipAddress);
			_rows.Add(new Control[] { _ipAddress });
			y += 26;
			_userLogin.Text = "When a user logs in";
			_userLogin.SetBounds(10, y, 300, 22);
			Controls.Add(_userLogin);
			_rows.Add(new Control[] { _userLogin });
			y += 26;
			_randomDelay.Maximum = 24;
			AddRow("Random delay (hours)", _randomDelay, ref y);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(250, y + 4, 75, 24);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(335, y + 4, 75, 24);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;

			Command = _item.Command ?? "";
			Parameter = _item.Parameter ?? "";
			_startEnabled.Checked = _item.StartTimeEnabled;
			_start.Value = _item.StartTime < _start.MinDate ? DateTime.Now : _item.StartTime;
			_frequencyEnabled.Checked = _item.FrequencyEnabled;
			_frequencyValue.Value = Math.Max(0, Math.Min(100000, _item.FrequencyValue));
			_frequencyType.SelectedItem = _item.FrequencyType;
			_ipAddress.Checked = _item.IPAddressChangedEnabled;
			_userLogin.Checked = _item.UserLoginEvent;
			_randomDelay.Value = Math.Max(0, Math.Min(24, _item.RandomDelayHours));
			CommandlineEnabled = commandlineEnabled;
		}

		/// <summary>
		/// For a content-replication schedule: its caption, no program and no login or IP triggers.
		/// That window titles its first line, heads the repeat rows with a label on line 7 and has its
		/// groups from line 17 on (lines of its text's height): the program and start rows go between
		/// the title and that label, the repeat rows after it, OK and Cancel at the bottom of its size.
		/// </summary>
		public void FileReplicationView(string caption)
		{
			Text = caption;
			CommandlineEnabled = false;
			EnableForMACClientConfig();
			int line = TextRenderer.MeasureText(caption, Font).Height;
			for (int i = 0; i < _rows.Count; i++)
			{
				foreach (Control control in _rows[i])
					control.Top = (i < 3 ? 3 + 4 * i : 18 + 4 * (i - 3)) * line / 2;
			}
			_frequencyType.Top = _frequencyValue.Top;
			((Button)AcceptButton).Location = new Point(ClientSize.Width - 170, ClientSize.Height - 34);
			((Button)CancelButton).Location = new Point(ClientSize.Width - 85, ClientSize.Height - 34);
		}

		/// <summary>For a schedule of its own (such as pattern-file updates): its caption and help topic.</summary>
		public void CustomizeForPatternFileUpdates(string caption, HelpIDs helpID)
		{
			Text = caption;
			_helpID = helpID;
			HelpRequested += delegate { HelpApi.Help.ShowHelp(_helpID); };
		}

		private void AddRow(string label, Control control, ref int y)
		{
			Label text = new Label();
			text.Text = label;
			AddRow(text, control, ref y);
		}

		private void AddRow(Control label, Control control, ref int y)
		{
			label.SetBounds(10, y, 130, 22);
			control.SetBounds(145, y, 265, 22);
			Controls.Add(label);
			Controls.Add(control);
			_rows.Add(new Control[] { label, control });
			y += 28;
		}

		/// <summary>Whether the program and its parameters may be edited.</summary>
		public bool CommandlineEnabled
		{
			get { return _command.Enabled; }
			set { _command.Enabled = _parameter.Enabled = value; }
		}

		/// <summary>For an agent configuration: the task's program is the configuration's own.</summary>
		public void EnableForClientConfig()
		{
			_ipAddress.Enabled = true;
			_userLogin.Enabled = true;
		}

		/// <summary>For a Macintosh agent configuration, whose scheduler has no login or IP triggers.</summary>
		public void EnableForMACClientConfig()
		{
			_ipAddress.Enabled = false;
			_userLogin.Enabled = false;
			_ipAddress.Checked = false;
			_userLogin.Checked = false;
		}

		public string Command { get { return _command.Text; } set { _command.Text = value; } }
		public string Parameter { get { return _parameter.Text; } set { _parameter.Text = value; } }
		public DateTime StartTime { get { return _start.Value; } }
		public bool StartTimeEnabled { get { return _startEnabled.Checked; } }
		public bool FrequencyEnabled { get { return _frequencyEnabled.Checked; } }
		public int FrequencyValue { get { return (int)_frequencyValue.Value; } }
		public FrequencyTypeEnum FrequencyType
		{
			get { return _frequencyType.SelectedItem == null ? _item.FrequencyType : (FrequencyTypeEnum)_frequencyType.SelectedItem; }
		}
		public bool IPAddressEnabled { get { return _ipAddress.Checked; } }
		public bool UserLoginEvent { get { return _userLogin.Checked; } }
		public int RandomDelayHours { get { return (int)_randomDelay.Value; } }
		public bool RandomDelayChecked { get { return _randomDelay.Value > 0; } }
		public int MinDelayMinutes { get { return _item.MinDelayMinutes; } }
		public BandwidthTypeEnum BandwidthType { get { return _item.BandwidthType; } }
		public string BandwidthMachine { get { return _item.BandwidthMachine; } }
		public bool BandwidthEnabled { get { return _item.BandwidthEnabled; } }
		public int HourOfDayStart { get { return _item.HourOfDayStart; } }
		public int HourOfDayEnd { get { return _item.HourOfDayEnd; } }
		public bool TimeOfDayEnabled { get { return _item.TimeOfDayEnabled; } }
		public int DayOfWeekStart { get { return _item.DayOfWeekStart; } }
		public int DayOfWeekEnd { get { return _item.DayOfWeekEnd; } }
		public bool DayOfWeekEnabled { get { return _item.DayOfWeekEnabled; } }
		public int DayOfMonthStart { get { return _item.DayOfMonthStart; } }
		public int DayOfMonthEnd { get { return _item.DayOfMonthEnd; } }
		public bool DayOfMonthEnabled { get { return _item.DayOfMonthEnabled; } }
		public LocalSchedulerListItem.MachineLockedStateEnum MachineLockedState { get { return _item.MachineLockedState; } }
	}

	public static class LocalSchedulerConfigWizard
	{
		private static readonly int[] FrequencySeconds = { 60, 3600, 86400, 604800, 2592000 };

		/// <summary>Copies the edited task from the form into the item.</summary>
		public static void SaveItemParameters(LocalSchedulerCommandForm form, ref LocalSchedulerListItem item)
		{
			item.Command = form.Command;
			item.Parameter = form.Parameter;
			item.StartTime = form.StartTime;
			item.StartTimeEnabled = form.StartTimeEnabled;
			item.FrequencyEnabled = form.FrequencyEnabled;
			item.FrequencyValue = form.FrequencyValue;
			item.FrequencyType = form.FrequencyType;
			item.BandwidthType = form.BandwidthType;
			item.BandwidthMachine = form.BandwidthMachine;
			item.BandwidthEnabled = form.BandwidthEnabled;
			item.HourOfDayStart = form.HourOfDayStart;
			item.HourOfDayEnd = form.HourOfDayEnd;
			item.TimeOfDayEnabled = form.TimeOfDayEnabled;
			item.DayOfWeekStart = form.DayOfWeekStart;
			item.DayOfWeekEnd = form.DayOfWeekEnd;
			item.DayOfWeekEnabled = form.DayOfWeekEnabled;
			item.DayOfMonthStart = form.DayOfMonthStart;
			item.DayOfMonthEnd = form.DayOfMonthEnd;
			item.DayOfMonthEnabled = form.DayOfMonthEnabled;
			item.IPAddressChangedEnabled = form.IPAddressEnabled;
			item.UserLoginEvent = form.UserLoginEvent;
			item.MachineLockedState = form.MachineLockedState;
			item.RandomDelayHours = form.RandomDelayHours;
			item.RandomDelayChecked = form.RandomDelayChecked;
			item.MinDelayMinutes = form.MinDelayMinutes;
		}

		/// <summary>
		/// The scheduler's switches for the task: with withCommand its program and parameters
		/// (/exe=, /cmd=) first, then its triggers (/start=, /freq= in seconds, /ipaddr, /userlogin),
		/// its filters (/hours=, /weekdays=, /monthdays=, /bw=, /state=) and the random delay (/rand=,
		/// /mindelay= in seconds). quoteTime quotes the start time.
		/// </summary>
		public static string GetCommandScriptData(LocalSchedulerListItem item, bool withCommand, bool quoteTime)
		{
			StringBuilder args = new StringBuilder();
			if (withCommand && !String.IsNullOrEmpty(item.Command))
			{
				Add(args, String.Format("/exe=\"{0}\"", item.Command));
				if (!String.IsNullOrEmpty(item.Parameter))
					Add(args, String.Format("/cmd=\"{0}\"", item.Parameter.Replace("\"", "")));
			}
			if (item.StartTimeEnabled)
			{
				string time = item.StartTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
				Add(args, "/start=" + (quoteTime ? "\"" + time + "\"" : time.Replace(' ', 'T')));
			}
			if (item.FrequencyEnabled)
			{
				int unit = Math.Max(0, Math.Min(FrequencySeconds.Length - 1, (int)item.FrequencyType));
				Add(args, "/freq=" + (item.FrequencyValue * FrequencySeconds[unit]));
			}
			if (item.IPAddressChangedEnabled)
				Add(args, "/ipaddr");
			if (item.UserLoginEvent)
				Add(args, "/userlogin");
			if (item.TimeOfDayEnabled)
				Add(args, String.Format("/hours={0}|{1}", item.HourOfDayStart, item.HourOfDayEnd));
			if (item.DayOfWeekEnabled)
				Add(args, String.Format("/weekdays={0}|{1}", item.DayOfWeekStart, item.DayOfWeekEnd));
			if (item.DayOfMonthEnabled)
				Add(args, String.Format("/monthdays={0}|{1}", item.DayOfMonthStart, item.DayOfMonthEnd));
			if (item.BandwidthEnabled)
				Add(args, String.IsNullOrEmpty(item.BandwidthMachine) ? "/bw=" + (int)item.BandwidthType : String.Format("/bw={0}|{1}", (int)item.BandwidthType, item.BandwidthMachine));
			if (item.MachineLockedState != LocalSchedulerListItem.MachineLockedStateEnum.None)
				Add(args, "/state=" + item.MachineLockedState);
			if (item.RandomDelayChecked && item.RandomDelayHours > 0)
				Add(args, "/rand=" + item.RandomDelayHours * 3600);
			if (item.MinDelayMinutes > 0)
				Add(args, "/mindelay=" + item.MinDelayMinutes * 60);
			return args.ToString();
		}

		private static void Add(StringBuilder args, string part)
		{
			if (args.Length > 0)
				args.Append(' ');
			args.Append(part);
		}
	}
}
