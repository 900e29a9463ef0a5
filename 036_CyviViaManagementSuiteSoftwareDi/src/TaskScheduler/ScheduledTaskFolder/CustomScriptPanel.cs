/*
 * Shows a read-only view of a scheduled task's script: its file name, optionally its contents, a
 * task type and behaviour settings parsed from it. OnLoad drops the panel when the working task
 * has no script. The Load handler fills the controls from the task reached through the owning
 * ScheduledTaskPanelManager. It scans the script for the [machines_win] section, and the first
 * remexec line there that mentions vulscan.exe feeds both PopulateTaskType and
 * PopulateBehaviorInfo. OnOk always succeeds because nothing here is editable.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
	/// Shows the custom script attached to a scheduled task.
	/// </summary>
	public class CustomScriptPanel : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		#region MyCode
		private System.Windows.Forms.Label helpLabel;
		#endregion

		private System.Windows.Forms.Label labelScriptName;
		private System.Windows.Forms.TextBox textBoxScriptName;
		private System.Windows.Forms.TextBox textBoxScriptContents;
		private System.Windows.Forms.Label labelScriptContents;
		private System.Windows.Forms.TextBox textBoxTaskType;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelSettings;
		private System.Windows.Forms.ListView listViewSettings;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.ComponentModel.Container components = null; 

		#region Constructor
		public CustomScriptPanel()
		{
			InitializeComponent();
		}
		#endregion


		#region IDisposable 
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomScriptPanel));
			this.helpLabel = new System.Windows.Forms.Label();
			this.labelScriptName = new System.Windows.Forms.Label();
			this.textBoxScriptName = new System.Windows.Forms.TextBox();
			this.textBoxScriptContents = new System.Windows.Forms.TextBox();
			this.labelScriptContents = new System.Windows.Forms.Label();
			this.textBoxTaskType = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.labelSettings = new System.Windows.Forms.Label();
			this.listViewSettings = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// helpLabel
			// 
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.helpLabel, "helpLabel");
			this.helpLabel.Name = "helpLabel";
			// 
			// labelScriptName
			// 
			this.labelScriptName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.labelScriptName, "labelScriptName");
			this.labelScriptName.Name = "labelScriptName";
			// 
			// textBoxScriptName
			// 
			resources.ApplyResources(this.textBoxScriptName, "textBoxScriptName");
			this.textBoxScriptName.Name = "textBoxScriptName";
			this.textBoxScriptName.ReadOnly = true;
			// 
			// textBoxScriptContents
			// 
			resources.ApplyResources(this.textBoxScriptContents, "textBoxScriptContents");
			this.textBoxScriptContents.Name = "textBoxScriptContents";
			this.textBoxScriptContents.ReadOnly = true;
			// 
			// labelScriptContents
			// 
			this.labelScriptContents.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.labelScriptContents, "labelScriptContents");
			this.labelScriptContents.Name = "labelScriptContents";
			// 
			// textBoxTaskType
			// 
			resources.ApplyResources(this.textBoxTaskType, "textBoxTaskType");
			this.textBoxTaskType.Name = "textBoxTaskType";
			this.textBoxTaskType.ReadOnly = true;
			// 
			// label2
			// 
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// labelSettings
			// 
			this.labelSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.labelSettings, "labelSettings");
			this.labelSettings.Name = "labelSettings";
			// 
			// listViewSettings
			// 
			this.listViewSettings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.listViewSettings.GridLines = true;
			resources.ApplyResources(this.listViewSettings, "listViewSettings");
			this.listViewSettings.Name = "listViewSettings";
			this.listViewSettings.UseCompatibleStateImageBehavior = false;
			this.listViewSettings.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// columnHeader2
			// 
			resources.ApplyResources(this.columnHeader2, "columnHeader2");
			// 
			// CustomScriptPanel
			// 
			this.Controls.Add(this.listViewSettings);
			this.Controls.Add(this.labelSettings);
			this.Controls.Add(this.textBoxTaskType);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.labelScriptContents);
			this.Controls.Add(this.textBoxScriptContents);
			this.Controls.Add(this.textBoxScriptName);
			this.Controls.Add(this.labelScriptName);
			this.Controls.Add(this.helpLabel);
			this.Name = "CustomScriptPanel";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.CustomScriptPanel_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		// Overridden ShowPanel allows rebinding to databound controls each time a panel is selected.
		public override void ShowPanel()
		{
			base.ShowPanel();
		}

		/// <summary>
		/// The owning PanelManager must be a ScheduledTaskPanelManager; otherwise the cast yields
		/// null and reading Task fails.
		/// </summary>
		public Task Task
		{
			get 
			{
				return (PanelManager as ScheduledTaskPanelManager).Task;
			}
		}

		public override bool OnLoad()
		{
			// Setting UsePanel to false leaves the panel out when there is no script; the Load
			// handler repeats the null check.
			if (Task._eTask.script == null) {
				this.UsePanel = false;
			}
			return true;
		}

		public override String TreeNodeName { get { return L10n.GetString("Title.CustomScript"); } }

		public override bool OnOk()
		{
			return true;
		}

		private void HideScriptContentControls()
		{
			labelScriptContents.Hide();
			textBoxScriptContents.Hide();
		}

		private void CustomScriptPanel_Load(object sender, EventArgs e)
		{
			try
			{
				EScript script = Task._eTask.script;

				if (script == null)
				{
					// nothing to populate
					return;
				}
				// else, try to populate the controls

				textBoxScriptName.Text = Path.GetFileName(script.iniFilePath);

				// Script contents are shown only when CheckRights approves the listed rights;
				// otherwise the name stays visible and the contents label and box are hidden.
				if (ResolutionFactory.CheckRights
						(new DALSALORRights[] { DALSALORRights.VulnerabilityScanner_Remediation,
						 DALSALORRights.VulnerabilityScanner_ChangeScanOptions }))
				{
					textBoxScriptContents.Text = script.iniFileContent;
				}
				else
				{
					// no show
					HideScriptContentControls();
				}


                // Splitting on both CR and LF leaves empty entries between CRLF pairs, which trim
                // to empty and match nothing; lines are trimmed and lowercased, so matching
                // ignores case.
                String[] lines = script.iniFileContent.Split('\r', '\n');
				bool foundWindowsSection = false;
				foreach (String cleanLine in lines)
				{
					String line = cleanLine.Trim().ToLower();
					if (foundWindowsSection)
					{
						// The next line starting with '[' ends the section; if no matching line is
						// found, the settings controls are hidden below.
						if (line.StartsWith("["))
						{
							break;
						}
						else
						{
							// Only the first matching line is used, and returning here skips
							// HideSettingsControls.
							if (line.StartsWith("remexec") && line.Contains("vulscan.exe"))
							{
								PopulateTaskType(line);
								PopulateBehaviorInfo(line);
								return;
							}
						}
					}
					else
					{
						if (line.StartsWith(WinSection))
						{
							foundWindowsSection = true;
						}
					}
				}

				HideSettingsControls();
			}
			catch {}
		}

		private void HideSettingsControls()
		{
			labelSettings.Hide();
			listViewSettings.Hide();
		}

		/// <summary>
		/// Pairs a lowercase key, including its '=', with the resource key for its label.
		/// </summary>
		internal struct BehaviorToTextBoxMapping
        {
			internal String behavior;
			internal String resourceTag;
			internal BehaviorToTextBoxMapping(String behavior, String resourceTag)
			{
				this.behavior = behavior;
				this.resourceTag = resourceTag;
			}
		}

		/// <summary>
		/// For each key found, the value runs from just after the '=' to the next space, with
		/// quotes stripped. For example, 'remexec vulscan.exe /agentbehavior="42" /x' gives 42,
		/// which is shown under the ScanAndRepairSettings label with the name EAgentBehavior
		/// resolves. A key can never sit at position 0 because the line starts with remexec.
		/// </summary>
		private void PopulateBehaviorInfo(String line)
		{
			BehaviorToTextBoxMapping[] mappings = new BehaviorToTextBoxMapping[]
			{
				/* ********** add new controls here ********** */
				new BehaviorToTextBoxMapping("agentbehavior=", "ScanAndRepairSettings"),
				new BehaviorToTextBoxMapping("compliancebehavior=", "ComplianceSettings"),
				new BehaviorToTextBoxMapping("cvbehavior=", "CustomVariables"),
				new BehaviorToTextBoxMapping("hipsbehavior=", "HipsSettings"),
				new BehaviorToTextBoxMapping("avbehavior=", "AntivirusSettings"),
			};

			foreach (BehaviorToTextBoxMapping mapping in mappings)
			{
				int index = line.IndexOf(mapping.behavior);
				if (index > 0)
				{
					// found a behavior instruction in the string, so add it to the list
					index += mapping.behavior.Length;
					String objectIdOrGuid = line.Substring(index).Split(' ')[0].Trim('"');

					String label = L10n.GetString(mapping.resourceTag);
					String value = EAgentBehavior.GetNameFromIDOrGuid(objectIdOrGuid);

					ListViewItem item = new ListViewItem(new String[] { label, value });
					listViewSettings.Items.Add(item);
				}
			}
		}


		/// <summary>
		/// Dashes become slashes, so -repair and /repair match alike. Tests run in order and the
		/// first hit wins: repair, compliance, change settings, scan or group, else patch action.
		/// '/repair' must be followed by a space to count.
		/// </summary>
		private void PopulateTaskType(String inputLine)
		{
			// clean-up the input so it's easy to match for the parameters
			String line = inputLine;
			line = line.Replace("-", "/");
			// Remove the keyword "compliancebehavior" since we are now searching for it explicitly!
			line = line.Replace("compliancebehavior", "lookedLikeCompliance");
			
			if (line.Contains("/repair ") || line.Contains("-repair "))
			{
				textBoxTaskType.Text = L10n.GetString("CustomScriptPanel.Repair");
			}
			// Check for compliance (not parameters are used yet)
			else if (line.Contains("/compliance"))
			{
				textBoxTaskType.Text = L10n.GetString("CustomScriptPanel.ComplianceScan");
			}
			// Check for change settings (not parameters are used yet)
			else if (line.Contains("/changebehaviors") || line.Contains("/changesettings"))
			{
				textBoxTaskType.Text = L10n.GetString("CustomScriptPanel.ChangeSettings");
			}
			// Vulscan.exe doesn't support this anymore
			else if (line.Contains("/scan") || line.Contains("/group"))
			{
				textBoxTaskType.Text = L10n.GetString("CustomScriptPanel.Scan");
			}
			else
			{
				textBoxTaskType.Text = L10n.GetString("CustomScriptPanel.PatchAction");
			}
		}

		#region MyCode
		/// <summary>
		/// Compared against trimmed, lowercased lines, so it must stay lowercase.
		/// </summary>
		private static readonly string WinSection = "[machines_win]";
		#endregion

	}
}
