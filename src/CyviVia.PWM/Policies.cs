/*
 * Power management policies. A policy (PWMPolicy row) holds schemes (PWMScheme rows): at a time of
 * day on some weekdays, an action (standby, hibernate, shut down, power on, log off) after an idle
 * time. A policy may also act when listed processes start (ProcessTrigger) or on the machine's use
 * (UsageTrigger). SchemeScript writes a policy as the agent's script files (PWM\<version><guid>_*
 * under ldlogon), which the agent configuration puts into the agent's package.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.PWM.Data
{
	public enum SchemeAction { None = 0, Standby = 1, Hibernate = 2, ShutDown = 3, PowerOn = 4, LogOff = 5 }

	public enum PolicyProcessTrigger { None = 0, Enter = 1, Exit = 2 }

	public enum PolicyUsageTrigger { No = 0, Yes = 1 }

	public class PolicyDef : Exportable
	{
		[EColumn] public int ProcessTrigger;
		[EColumn] public int UsageTrigger;
		[EColumn] public string ProcessList;

		public override string TableName { get { return "PWMPolicy"; } }

		public int IDN { get { return ID; } }

		/// <summary>1 when a scheme of the policy powers the machine on, else 0.</summary>
		public int HasPowerOn
		{
			get
			{
				foreach (SchemeDef scheme in new SchemeContainer(ID).Schemes)
					if (scheme.Action == (int)SchemeAction.PowerOn)
						return 1;
				return 0;
			}
		}
	}

	public class SchemeDef
	{
		public int Action;
		public string Name;
		public string Time;
		public string Days;
		public int IdleMinutes;
	}

	/// <summary>Every stored policy, by name.</summary>
	public class PolicyContainer
	{
		public readonly ArrayList Policys = new ArrayList();

		public PolicyContainer()
		{
			foreach (Exportable policy in Exportable.LoadFromDBWithSQL(typeof(PolicyDef), "SELECT * FROM PWMPolicy ORDER BY Name"))
				Policys.Add(policy);
		}

		public PolicyDef Find(string guid)
		{
			foreach (PolicyDef policy in Policys)
				if (string.Equals(policy.Guid, guid, StringComparison.OrdinalIgnoreCase))
					return policy;
			return null;
		}
	}

	/// <summary>The schemes of one policy.</summary>
	public class SchemeContainer
	{
		public readonly List<SchemeDef> Schemes = new List<SchemeDef>();

		public SchemeContainer(int policyIdn)
		{
			DataTable table = DB.db.ExecuteDataTableP("SELECT * FROM PWMScheme WHERE PWMPolicy_Idn = ? ORDER BY PWMScheme_Idn", policyIdn);
			foreach (DataRow row in table.Rows)
			{
				SchemeDef scheme = new SchemeDef();
				scheme.Action = Convert.ToInt32(row["Action"]);
				scheme.Name = RowHelper.GetString(row, "Name", "");
				scheme.Time = RowHelper.GetString(row, "Time", "");
				scheme.Days = RowHelper.GetString(row, "Days", "");
				scheme.IdleMinutes = row["IdleMinutes"] == DBNull.Value ? 0 : Convert.ToInt32(row["IdleMinutes"]);
				Schemes.Add(scheme);
			}
		}
	}

	/// <summary>
	/// The agent's files of a policy: the scheme script (one section a scheme), the process list
	/// script, the process trigger service's configuration and the power-on (wake-up) script.
	/// </summary>
	public class SchemeScript
	{
		private readonly PolicyDef _policy;
		private readonly string _prefix;

		public SchemeScript(string policyGuid, string version)
		{
			_policy = new PolicyContainer().Find(policyGuid);
			if (_policy == null)
				throw new ArgumentException("No power management policy " + policyGuid);
			_prefix = Path.Combine(Folder, version + _policy.Guid);
			TVTProfileNames = new List<string>();
		}

		public static string Folder
		{
			get
			{
				string dir = Path.Combine(DB.LDLogonPath, "PWM");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public string SchemeScriptFullFileName { get { return _prefix + "_scheme.ini"; } }
		public string ProcessListScriptFullFileName { get { return _prefix + "_proc.ini"; } }
		public string ProcTriggerSvcCfgFullFileName { get { return _prefix + "_ProcTriggerSvcCfg.xml"; } }
		public string PoweronScriptFullFileName { get { return _prefix + "_wakeup.ini"; } }

		/// <summary>Profiles of vendor power tools the policy uses (none here).</summary>
		public List<string> TVTProfileNames { get; private set; }

		public void CreateSchemeScript()
		{
			StringBuilder schemes = new StringBuilder();
			StringBuilder wakeUp = new StringBuilder();
			schemes.AppendFormat("[Policy]\r\nName={0}\r\nGuid={1}\r\n", _policy.Name, _policy.Guid);
			int n = 0;
			foreach (SchemeDef scheme in new SchemeContainer(_policy.ID).Schemes)
			{
				StringBuilder target = scheme.Action == (int)SchemeAction.PowerOn ? wakeUp : schemes;
				target.AppendFormat("[Scheme{0}]\r\nName={1}\r\nAction={2}\r\nTime={3}\r\nDays={4}\r\nIdleMinutes={5}\r\n",
					n++, scheme.Name, (SchemeAction)scheme.Action, scheme.Time, scheme.Days, scheme.IdleMinutes);
			}
			File.WriteAllText(SchemeScriptFullFileName, schemes.ToString());
			File.WriteAllText(PoweronScriptFullFileName, wakeUp.ToString());
			StringBuilder processes = new StringBuilder("[Processes]\r\n");
			foreach (string process in (_policy.ProcessList ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
				processes.AppendFormat("{0}\r\n", process.Trim());
			File.WriteAllText(ProcessListScriptFullFileName, processes.ToString());
			WriteProcTriggerSvcCfg(ProcTriggerSvcCfgFullFileName, _policy.ProcessTrigger != (int)PolicyProcessTrigger.None, _policy.ProcessList);
		}

		/// <summary>The process trigger service's configuration (on, with its processes, or off); answers its file.</summary>
		public static string CreateProcTriggerSvcCfgXMLFile(string version, bool enable, string processList)
		{
			string file = Path.Combine(Folder, version + "ProcTriggerSvcCfg.xml");
			WriteProcTriggerSvcCfg(file, enable, processList);
			return file;
		}

		/// <summary>The usage tracking service's configuration (tracking on or off); answers its file.</summary>
		public static string CreateTracksvcCfgXMLFile(string version, bool enable)
		{
			string file = Path.Combine(Folder, version + "tracksvcCfg.xml");
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("TrackSvcConfig");
			root.SetAttribute("Enabled", enable ? "1" : "0");
			doc.AppendChild(root);
			doc.Save(file);
			return file;
		}

		private static void WriteProcTriggerSvcCfg(string file, bool enable, string processList)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("ProcTriggerSvcConfig");
			root.SetAttribute("Enabled", enable ? "1" : "0");
			foreach (string process in (processList ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				XmlElement element = doc.CreateElement("Process");
				element.InnerText = process.Trim();
				root.AppendChild(element);
			}
			doc.AppendChild(root);
			doc.Save(file);
		}
	}
}

namespace CyviVia.PWM.Business
{
	using CyviVia.PWM.Data;

	public static class DefaultPolicyHelper
	{
		public const string DefaultPolicyName = "Default power policy";

		/// <summary>
		/// On the first use (no policy stored), stores the default policy: stand by after an hour
		/// idle at 22:00 on weekdays.
		/// </summary>
		public static void FirstTimeHandleDefaultPolicy()
		{
			if (new PolicyContainer().Policys.Count > 0)
				return;
			PolicyDef policy = new PolicyDef();
			policy.Name = DefaultPolicyName;
			policy.Guid = System.Guid.NewGuid().ToString();
			policy.SaveToDB();
			DB.db.ExecuteNonQueryP("INSERT INTO PWMScheme (PWMPolicy_Idn, Name, Action, Time, Days, IdleMinutes) VALUES (?, ?, ?, ?, ?, ?)",
				policy.ID, "Night", (int)SchemeAction.Standby, "22:00", "1-5", 60);
		}
	}
}

namespace CyviVia.PWM.WinUI
{
	/// <summary>The power management texts the pages show.</summary>
	public static class L10n
	{
		private static readonly System.Collections.Generic.Dictionary<string, string> Texts = new System.Collections.Generic.Dictionary<string, string>
		{
			{ "AgentBehaviors.NonePolicy", "None" },
		};

		public static string GetString(string key)
		{
			string text;
			return Texts.TryGetValue(key, out text) ? text : key;
		}
	}
}

namespace CyviVia.PWM.WinUI.AgentBehaviors
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using CyviVia.PWM.Data;

	/// <summary>Lists the power policies ("name (owner)") and answers the one chosen.</summary>
	public class ManagePWMBehaviors : Form
	{
		private readonly ListBox _policies = new ListBox();
		private readonly List<PolicyDef> _defs = new List<PolicyDef>();

		public ManagePWMBehaviors(string selected)
		{
			Text = "Power management policies";
			ClientSize = new Size(340, 240);
			_policies.SetBounds(10, 10, 320, 190);
			foreach (PolicyDef policy in new PolicyContainer().Policys)
			{
				_defs.Add(policy);
				_policies.Items.Add(policy.Name + " (" + policy.Owner + ")");
			}
			_policies.SelectedItem = selected;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(174, 208, 75, 24);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(255, 208, 75, 24);
			Controls.AddRange(new Control[] { _policies, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public string SelectedPolicy
		{
			get { return _policies.SelectedIndex < 0 ? string.Empty : _policies.SelectedItem.ToString(); }
		}

		public string SelectedPolicyGuid
		{
			get { return _policies.SelectedIndex < 0 ? string.Empty : _defs[_policies.SelectedIndex].Guid; }
		}
	}
}
