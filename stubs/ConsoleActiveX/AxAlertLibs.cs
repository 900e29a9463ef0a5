using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using Microsoft.Win32;

namespace AxAlertHistoryLib
{
    /// <summary>
    /// Alert history control: lists the alerts stored in the core's AlertLog table, newest first,
    /// as the alert filter's settings select them; Refresh reads them again.
    /// </summary>
    public class AxAlertHistory : ConsoleActiveX.AxControl
    {
        private readonly ListView _alerts = new ListView();

        public AxAlertHistory() : base("Alert history")
        {
            caption.Dock = DockStyle.Top;
            _alerts.Name = "alerts";
            _alerts.Dock = DockStyle.Fill;
            _alerts.View = View.Details;
            _alerts.FullRowSelect = true;
            foreach (string column in new[] { "Time", "Alert", "Severity", "Device", "Core", "Details" })
                _alerts.Columns.Add(column, column == "Alert" || column == "Details" ? 220 : 110);
            Button refresh = new Button();
            refresh.Text = "Refresh";
            refresh.Dock = DockStyle.Bottom;
            refresh.Click += delegate { LoadAlerts(); };
            Controls.Add(_alerts);
            Controls.Add(refresh);
            _alerts.BringToFront();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            LoadAlerts();
        }

        private void LoadAlerts()
        {
            AxAlertFilterLib.AxAlertFilter.Settings filter = AxAlertFilterLib.AxAlertFilter.Load();
            List<object> args = new List<object>();
            string sql = "SELECT AlertTime, AlertName, Severity, DeviceName, CoreName, Pairs FROM AlertLog";
            if (filter.AlertName.Length > 0)
            {
                sql += " WHERE UPPER(AlertName) LIKE ?";
                args.Add("%" + filter.AlertName.ToUpperInvariant() + "%");
            }
            if (filter.Days > 0)
            {
                sql += args.Count == 0 ? " WHERE" : " AND";
                sql += " AlertTime >= ?";
                args.Add(DateTime.Now.AddDays(-filter.Days));
            }
            _alerts.Items.Clear();
            try
            {
                foreach (DataRow row in CyviViaDatabase.Get().ExecuteDataTableP(sql + " ORDER BY AlertTime DESC", args.ToArray()).Rows)
                {
                    ListViewItem item = _alerts.Items.Add(Convert.ToDateTime(row["AlertTime"]).ToString("g"));
                    for (int i = 1; i < 6; i++)
                        item.SubItems.Add(Convert.ToString(row[i]));
                }
                Status = string.Format("Alert history: {0} alerts", _alerts.Items.Count);
            }
            catch (Exception ex)
            {
                Status = "Alert history: " + ex.Message;
            }
        }
    }
}

namespace AxAlertFilterLib
{
    /// <summary>
    /// Alert filter control: its settings dialog chooses which alerts the alert history lists (a
    /// part of the alert's name, the last days only) and keeps them in the console user's registry.
    /// </summary>
    public class AxAlertFilter : ConsoleActiveX.AxControl
    {
        internal const string SettingsKey = @"Software\CyviVia\ManagementSuite\AlertFilter";

        public AxAlertFilter() : base("Alert filter") { }

        internal struct Settings
        {
            public string AlertName;
            public int Days;
        }

        internal static Settings Load()
        {
            Settings settings = new Settings { AlertName = "" };
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey))
            {
                if (key != null)
                {
                    settings.AlertName = Convert.ToString(key.GetValue("AlertName", ""));
                    settings.Days = Convert.ToInt32(key.GetValue("Days", 0));
                }
            }
            return settings;
        }

        /// <summary>Shows the dialog modally; OK saves the settings and answers IDOK (1), Cancel IDCANCEL (2).</summary>
        public int DisplaySettingsDialog(string appName, string caption)
        {
            Settings settings = Load();
            using (Form dialog = new Form())
            {
                dialog.Text = caption;
                dialog.Name = "AlertFilterSettingsDialog";
                Label label = new Label();
                label.Text = appName + ": list the alerts whose name holds the text, of the last days (0: all)";
                label.Dock = DockStyle.Top;
                label.Height = 36;
                TextBox name = new TextBox();
                name.Name = "alertName";
                name.Text = settings.AlertName;
                name.Dock = DockStyle.Top;
                NumericUpDown days = new NumericUpDown();
                days.Name = "days";
                days.Maximum = 3650;
                days.Value = Math.Min(Math.Max(settings.Days, 0), 3650);
                days.Dock = DockStyle.Top;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.Dock = DockStyle.Bottom;
                dialog.Controls.AddRange(new Control[] { days, name, label, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return (int)DialogResult.Cancel;
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    key.SetValue("AlertName", name.Text.Trim());
                    key.SetValue("Days", (int)days.Value);
                }
                return (int)DialogResult.OK;
            }
        }
    }
}
