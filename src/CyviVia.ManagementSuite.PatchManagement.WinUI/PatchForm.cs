/*
 * The console's agent behavior tool, which the agent configuration pages reach by the name PatchForm: it lists
 * the stored agent behaviors (096) of one kind. As the pages' IAgentBehavior, each Get lists a kind's behaviors
 * (Guid to name); each Manage shows the tool on that kind as a modal picker and answers the Guid of the behavior
 * picked (empty when none is, or on Cancel). It makes and edits no behavior.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using CyviVia.ManagementSuite.WinConsole.Tools;

namespace CyviVia.ManagementSuite.PatchManagement
{
	public class PatchForm : ToolForm, IAgentBehavior
	{
		/// <summary>The kinds the pages pick from, in the order of the kind list.</summary>
		private static readonly BehaviorTypeEnum[] Kinds =
		{
			BehaviorTypeEnum.Agent, BehaviorTypeEnum.AntiVirus, BehaviorTypeEnum.CV, BehaviorTypeEnum.WindowsFirewall, BehaviorTypeEnum.EndpointSecurity
		};

		private readonly ComboBox _kind = new ComboBox();
		private readonly ListView _list = new ListView();
		private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();

		public PatchForm()
		{
			Text = "Agent behaviors";
			ClientSize = new Size(400, 300);
			_kind.Dock = DockStyle.Top;
			_kind.DropDownStyle = ComboBoxStyle.DropDownList;
			_kind.Items.AddRange(new object[] { "Agent settings", "Antivirus settings", "Custom variables", "Windows firewall", "Endpoint security" });
			_kind.SelectedIndexChanged += delegate { OnRefresh(); };
			_list.Dock = DockStyle.Fill;
			_list.View = View.Details;
			_list.FullRowSelect = true;
			_list.MultiSelect = false;
			_list.HideSelection = false;
			_list.Columns.Add("Name", 370);
			_list.ItemActivate += delegate
			{
				if (Modal)
					DialogResult = DialogResult.OK;
			};
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			_buttons.FlowDirection = FlowDirection.RightToLeft;
			_buttons.Dock = DockStyle.Bottom;
			_buttons.Height = 32;
			_buttons.Controls.Add(cancel);
			_buttons.Controls.Add(ok);
			_buttons.Visible = false;
			AcceptButton = ok;
			CancelButton = cancel;
			Controls.Add(_list);
			Controls.Add(_kind);
			Controls.Add(_buttons);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (_kind.SelectedIndex < 0)
				_kind.SelectedIndex = 0;
			base.OnLoad(e);
		}

		protected override void OnRefresh()
		{
			_list.Items.Clear();
			foreach (DictionaryEntry behavior in List(Kinds[_kind.SelectedIndex]))
				_list.Items.Add(new ListViewItem((string)behavior.Value) { Tag = behavior.Key });
		}

		private static ListDictionary List(BehaviorTypeEnum kind)
		{
			ListDictionary behaviors = new ListDictionary();
			foreach (AgentBehavior behavior in AgentBehavior.GetBehaviors(kind))
				behaviors[behavior.Guid] = behavior.Name;
			return behaviors;
		}

		/// <summary>The tool shown modally on that kind, with that behavior selected: the Guid of the one picked.</summary>
		private static string Pick(BehaviorTypeEnum kind, string selected)
		{
			using (PatchForm picker = new PatchForm())
			{
				picker._kind.SelectedIndex = Array.IndexOf(Kinds, kind);
				picker._kind.Enabled = false;
				picker._buttons.Visible = true;
				foreach (ListViewItem item in picker._list.Items)
					item.Selected = (string)item.Tag == selected;
				if (picker.ShowDialog() != DialogResult.OK || picker._list.SelectedItems.Count == 0)
					return string.Empty;
				return (string)picker._list.SelectedItems[0].Tag;
			}
		}

		public ListDictionary GetAVBehaviors()
		{
			return List(BehaviorTypeEnum.AntiVirus);
		}

		public string ManageAVBehaviors()
		{
			return Pick(BehaviorTypeEnum.AntiVirus, null);
		}

		public ListDictionary GetCCMBehaviors()
		{
			return List(BehaviorTypeEnum.EndpointSecurity);
		}

		public string ManageCCMBehaviors()
		{
			return Pick(BehaviorTypeEnum.EndpointSecurity, null);
		}

		public ListDictionary GetCVBehaviors()
		{
			return List(BehaviorTypeEnum.CV);
		}

		public string ManageCVBehaviors()
		{
			return Pick(BehaviorTypeEnum.CV, null);
		}

		public ListDictionary GetFirewallBehaviors()
		{
			return List(BehaviorTypeEnum.WindowsFirewall);
		}

		public string ManageFirewallBehaviors()
		{
			return Pick(BehaviorTypeEnum.WindowsFirewall, null);
		}

		public string ManageFirewallBehaviors(string name, string value)
		{
			return Pick(BehaviorTypeEnum.WindowsFirewall, value);
		}

		public ListDictionary GetAgentBehaviorsWithGroup()
		{
			return List(BehaviorTypeEnum.Agent);
		}

		public string ManageAgentBehaviors(bool withGroup)
		{
			return Pick(BehaviorTypeEnum.Agent, null);
		}

		/// <summary>096's switch of the behavior of that Guid (empty when there is none).</summary>
		public string FormatAgentBehaviorForCommandline(string behavior, bool leaveOffAgentBehavior)
		{
			AgentBehavior found = AgentBehavior.FindWithGuid(BehaviorTypeEnum.Unknown, behavior);
			return found == null ? string.Empty : found.FormatAgentBehaviorForCommandline(leaveOffAgentBehavior);
		}
	}
}
