/*
 * Named settings of the agents' extended device discovery: ARP discovery and wireless access point
 * discovery. Each named configuration is one file <application>_<name>.xml in the core's
 * ldlogon/xddfiles folder (the file the agents download), holding its values as
 * <XDD-Settings><Setting Name=".." Value=".."/></XDD-Settings>. The forms list the configurations
 * of one kind, add, edit and delete them, and answer the one chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.XDD.WinConsole
{
	public abstract class DiscoverySettings
	{
		private readonly SortedDictionary<string, string> _values = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string Name { get; set; }

		/// <summary>The prefix of this kind's files.</summary>
		public abstract string ApplicationName { get; }

		public IDictionary<string, string> Values { get { return _values; } }

		public string this[string key]
		{
			get { string value; return _values.TryGetValue(key, out value) ? value : ""; }
			set { _values[key] = value ?? ""; }
		}

		public string FileName
		{
			get { return Path.Combine(DiscoverySettingsUtil.GetConfigPath(), ApplicationName + "_" + Name + ".xml"); }
		}

		/// <summary>Reads the named configuration; false when it is not saved.</summary>
		public bool Load(string name)
		{
			Name = name;
			_values.Clear();
			if (!File.Exists(FileName))
				return false;
			XmlDocument doc = new XmlDocument();
			doc.Load(FileName);
			foreach (XmlElement setting in doc.SelectNodes("/XDD-Settings/Setting"))
				_values[setting.GetAttribute("Name")] = setting.GetAttribute("Value");
			return true;
		}

		protected static ArrayList Names(string application)
		{
			ArrayList names = new ArrayList();
			string dir = DiscoverySettingsUtil.GetConfigPath();
			if (Directory.Exists(dir))
				foreach (string file in Directory.GetFiles(dir, application + "_*.xml"))
					names.Add(Path.GetFileNameWithoutExtension(file).Substring(application.Length + 1));
			names.Sort(StringComparer.OrdinalIgnoreCase);
			return names;
		}
	}

	public class ARPDiscoverySettings : DiscoverySettings
	{
		public const string KeyValueApplicationName = "ARPDiscovery";

		public override string ApplicationName { get { return KeyValueApplicationName; } }

		public static ArrayList ConfigurationNames { get { return Names(KeyValueApplicationName); } }
	}

	public class WAPDiscoverySettings : DiscoverySettings
	{
		public const string KeyValueApplicationName = "WAPDiscovery";

		public override string ApplicationName { get { return KeyValueApplicationName; } }

		public static ArrayList ConfigurationNames { get { return Names(KeyValueApplicationName); } }
	}

	/// <summary>Saves and deletes discovery settings.</summary>
	public class DiscoverySettingsUtil
	{
		private readonly DiscoverySettings _settings;

		public DiscoverySettingsUtil(DiscoverySettings settings)
		{
			_settings = settings;
		}

		/// <summary>The folder of the settings files, made when missing.</summary>
		public static string GetConfigPath()
		{
			string dir = Path.Combine(DB.LDLogonPath, "xddfiles");
			Directory.CreateDirectory(dir);
			return dir;
		}

		public void Save()
		{
			if (_settings == null || string.IsNullOrEmpty(_settings.Name))
				throw new InvalidOperationException("No discovery settings to save.");
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("XDD-Settings");
			doc.AppendChild(root);
			foreach (KeyValuePair<string, string> value in _settings.Values)
			{
				XmlElement setting = doc.CreateElement("Setting");
				setting.SetAttribute("Name", value.Key);
				setting.SetAttribute("Value", value.Value);
				root.AppendChild(setting);
			}
			doc.Save(_settings.FileName);
		}

		public void Delete()
		{
			File.Delete(_settings.FileName);
		}
	}

	/// <summary>Lists one kind's configurations; Edit and New edit a configuration's values as name=value lines.</summary>
	public abstract class DiscoverySettingsForm : Form
	{
		private readonly ListBox _names = new ListBox();

		protected DiscoverySettingsForm(string title)
		{
			Text = title;
			ClientSize = new Size(380, 260);
			_names.SetBounds(10, 10, 270, 240);
			Controls.Add(_names);
			AddButton("New...", 10, delegate { Edit(null); });
			AddButton("Edit...", 40, delegate { if (_names.SelectedItem != null) Edit(_names.SelectedItem.ToString()); });
			AddButton("Delete", 70, delegate
			{
				if (_names.SelectedItem == null)
					return;
				DiscoverySettings settings = Create();
				settings.Name = _names.SelectedItem.ToString();
				new DiscoverySettingsUtil(settings).Delete();
				Fill(null);
			});
			Button ok = AddButton("OK", 196, null);
			ok.DialogResult = DialogResult.OK;
			Button cancel = AddButton("Cancel", 226, null);
			cancel.DialogResult = DialogResult.Cancel;
			AcceptButton = ok;
			CancelButton = cancel;
			Fill(null);
		}

		/// <summary>Opened from the agent configuration's page (not from the console's tool).</summary>
		public bool FromPanel { get; set; }

		/// <summary>The configuration chosen (empty when none).</summary>
		public string UseConfigName
		{
			get { return _names.SelectedItem == null ? string.Empty : _names.SelectedItem.ToString(); }
		}

		protected abstract DiscoverySettings Create();

		protected abstract ArrayList ConfigurationNames { get; }

		private Button AddButton(string text, int top, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.SetBounds(290, top, 80, 24);
			if (click != null)
				button.Click += click;
			Controls.Add(button);
			return button;
		}

		private void Fill(string select)
		{
			_names.Items.Clear();
			foreach (string name in ConfigurationNames)
				_names.Items.Add(name);
			if (select != null)
				_names.SelectedItem = select;
		}

		private void Edit(string name)
		{
			DiscoverySettings settings = Create();
			if (name != null)
				settings.Load(name);
			using (Form editor = new Form())
			{
				TextBox nameBox = new TextBox();
				nameBox.Text = name ?? "";
				nameBox.SetBounds(10, 10, 300, 20);
				TextBox values = new TextBox();
				values.Multiline = true;
				values.SetBounds(10, 36, 300, 150);
				List<string> lines = new List<string>();
				foreach (KeyValuePair<string, string> value in settings.Values)
					lines.Add(value.Key + "=" + value.Value);
				values.Text = string.Join(Environment.NewLine, lines.ToArray());
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.SetBounds(235, 194, 75, 24);
				editor.Text = Text;
				editor.ClientSize = new Size(320, 226);
				editor.Controls.AddRange(new Control[] { nameBox, values, ok });
				editor.AcceptButton = ok;
				if (editor.ShowDialog(this) != DialogResult.OK || nameBox.Text.Trim().Length == 0)
					return;
				settings.Name = nameBox.Text.Trim();
				settings.Values.Clear();
				foreach (string line in values.Lines)
				{
					int eq = line.IndexOf('=');
					if (eq > 0)
						settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
				}
				new DiscoverySettingsUtil(settings).Save();
				Fill(settings.Name);
			}
		}
	}

	public class ARPDiscoverySettingsForm : DiscoverySettingsForm
	{
		public ARPDiscoverySettingsForm() : base("ARP discovery settings") { }

		protected override DiscoverySettings Create() { return new ARPDiscoverySettings(); }

		protected override ArrayList ConfigurationNames { get { return ARPDiscoverySettings.ConfigurationNames; } }
	}

	public class WAPDiscoverySettingsForm : DiscoverySettingsForm
	{
		public WAPDiscoverySettingsForm() : base("Wireless access point discovery settings") { }

		protected override DiscoverySettings Create() { return new WAPDiscoverySettings(); }

		protected override ArrayList ConfigurationNames { get { return WAPDiscoverySettings.ConfigurationNames; } }
	}
}
