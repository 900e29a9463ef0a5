/*
 * Edits the Mac inventory agent's settings held in the panel manager's
 * MacAppleBaseAgentDataObject. OnLoad copies the data object into the controls and OnOk copies the
 * controls back; both return false when there is no panel manager or when any step throws. In the
 * checked list the hardware options come first and the software options follow them, and both
 * methods rely on that index layout. The schedule button opens a local scheduler dialog and
 * refreshes the schedule summary. The save-directory box is enabled only while saving to a
 * directory is checked.
 */
namespace ClientConfig
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Resources;

	public class MacAppleBaseAgent : MacClientConfigPanelObject
	{
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label TreeList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox checkBoxSendScanToDalsalorCoreServer;
		private System.Windows.Forms.CheckBox checkBoxSaveScanInDirectory;
		private System.Windows.Forms.TextBox textBoxSaveDirectory;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox checkedListBoxCompenent;
		private System.Windows.Forms.CheckBox checkBoxScanApplicationsFolderOnly;
		private System.Windows.Forms.CheckBox checkBoxForeceSoftwareScan;
		private System.Windows.Forms.GroupBox groupBoxLocalSchedulerSetting;
		private System.Windows.Forms.TextBox textBoxSchedulerItems;
		private System.Windows.Forms.Button buttonSchedule;
		private System.Windows.Forms.CheckBox checkBoxIPAddressChange;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RichTextBox richTextBox1;

		public MacAppleBaseAgent()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Tags the panel with its component type in the base class field; SetInitialState then
			// overrides the designer defaults.
			base.component = ComponentType.MacAppleBaseAgent;
			SetInitialState();
		}

		private void SetInitialState()
		{
			checkBoxSendScanToDalsalorCoreServer.Checked = true;

			// Every scan item starts checked, so until OnLoad runs every hardware and software
			// item is selected.
			for (int i = 0; i < checkedListBoxCompenent.Items.Count; i++)
			{
				checkedListBoxCompenent.SetItemChecked(i, true);
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion
		
		public override bool OnOk()
		{		
			bool ok;
			if(PanelManager != null)
			{
				try 
				{
					// The cast expects a MacClientCfgPanelManager; any other type throws
					// InvalidCastException, which the catch below turns into false.
					MacAppleBaseAgentDataObject d = ((MacClientCfgPanelManager)PanelManager).macAppleBaseAgentDataObject;

					d.ScanToServer = checkBoxSendScanToDalsalorCoreServer.Checked;
					d.ScanToFile = checkBoxSaveScanInDirectory.Checked;
					// Trimmed so spaces typed around the path are not stored.
					d.ScanFileURL = textBoxSaveDirectory.Text.Trim();
					d.ForceSoftwareScan = checkBoxForeceSoftwareScan.Checked;
					d.ScanOnlyApplicationsFolder = checkBoxScanApplicationsFolderOnly.Checked;
					d.SchedulerItem = _schedulerItem;
					d.IPCheck = checkBoxIPAddressChange.Checked;

					int i;

					//Hardware Options
					for(i=0; i< d.AppleBaseAgentHardwareOptions.Length; ++i)
					{
						// Hardware option i maps to list item i; if the list has fewer items than
						// there are options, GetItemChecked throws and OnOk returns false.
						d.AppleBaseAgentHardwareOptions[i].Value = checkedListBoxCompenent.GetItemChecked(i);
					}

					//Software Options
					for(i=0; i < d.AppleBaseAgentSoftwareOptions.Length; ++i)
					{
						// Software options follow the hardware block: for example, with 10
						// hardware options, software option 2 reads list item 12.
						d.AppleBaseAgentSoftwareOptions[i].Value = checkedListBoxCompenent.GetItemChecked(d.AppleBaseAgentHardwareOptions.Length + i);
					}

					ok = true;
				}
				catch (Exception)
				{
					ok = false;
				}

			}
			else
			{
				return false;
			}

			return ok;
		}

		public override bool OnLoad()
		{
			bool ok;

			if(PanelManager != null)
			{
				try 
				{
					MacAppleBaseAgentDataObject d = ((MacClientCfgPanelManager)PanelManager).macAppleBaseAgentDataObject;

					checkBoxSendScanToDalsalorCoreServer.Checked = d.ScanToServer;
					// The Checked setter raises CheckedChanged only when the value actually
					// changes, and that event updates the directory box's enabled state.
					checkBoxSaveScanInDirectory.Checked = d.ScanToFile;
					textBoxSaveDirectory.Text = d.ScanFileURL;
					checkBoxForeceSoftwareScan.Checked = d.ForceSoftwareScan;
					checkBoxScanApplicationsFolderOnly.Checked = d.ScanOnlyApplicationsFolder;
					checkBoxIPAddressChange.Checked = d.IPCheck;

					int i;
					//Hardware Options
					for(i=0; i < d.AppleBaseAgentHardwareOptions.Length; ++i)
					{
						checkedListBoxCompenent.SetItemChecked(i, d.AppleBaseAgentHardwareOptions[i].Value);
					}

					//Software Options;
					for(i=0; i < d.AppleBaseAgentSoftwareOptions.Length; ++i)
					{
						// Uses the same offset as OnOk, list position = hardware count + software
						// index, so loading and saving stay in step.
						checkedListBoxCompenent.SetItemChecked(d.AppleBaseAgentHardwareOptions.Length + i, d.AppleBaseAgentSoftwareOptions[i].Value);
					}


					// Assigned before SetDescriptionText, which reads SchedulerItem to fill the
					// read-only summary box.
					SchedulerItem = d.SchedulerItem;
					SetDescriptionText(textBoxSchedulerItems);					
					ok = true;
				}
				catch (Exception)
				{
					ok = false;
				}

			}
			else
			{
				ok = false;
			}

			return ok;
		}


		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{
				return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.MacAppleBaseAgent;
			}
		}

		public override string TreeNodeName
		{
			get
			{
				// A new ResourceManager is built on each get; the name comes from the same key
				// that sets the TreeList label's text.
				ResourceManager resources = new System.Resources.ResourceManager(typeof(MacAppleBaseAgent));
				return resources.GetString("TreeList.Text");
			}
		}

		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			base.Help();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacAppleBaseAgent));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.TreeList = new System.Windows.Forms.Label();
			this.checkBoxSendScanToDalsalorCoreServer = new System.Windows.Forms.CheckBox();
			this.checkBoxSaveScanInDirectory = new System.Windows.Forms.CheckBox();
			this.textBoxSaveDirectory = new System.Windows.Forms.TextBox();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.label1 = new System.Windows.Forms.Label();
			this.checkedListBoxCompenent = new System.Windows.Forms.CheckedListBox();
			this.checkBoxScanApplicationsFolderOnly = new System.Windows.Forms.CheckBox();
			this.checkBoxForeceSoftwareScan = new System.Windows.Forms.CheckBox();
			this.groupBoxLocalSchedulerSetting = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxIPAddressChange = new System.Windows.Forms.CheckBox();
			this.textBoxSchedulerItems = new System.Windows.Forms.TextBox();
			this.buttonSchedule = new System.Windows.Forms.Button();
			this.groupBoxLocalSchedulerSetting.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.richTextBox1, "richTextBox1");
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.TabStop = false;
			// 
			// TreeList
			// 
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// checkBoxSendScanToDalsalorCoreServer
			// 
			this.checkBoxSendScanToDalsalorCoreServer.Checked = true;
			this.checkBoxSendScanToDalsalorCoreServer.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxSendScanToDalsalorCoreServer, "checkBoxSendScanToDalsalorCoreServer");
			this.checkBoxSendScanToDalsalorCoreServer.Name = "checkBoxSendScanToDalsalorCoreServer";
			// 
			// checkBoxSaveScanInDirectory
			// 
			this.checkBoxSaveScanInDirectory.Checked = true;
			this.checkBoxSaveScanInDirectory.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxSaveScanInDirectory, "checkBoxSaveScanInDirectory");
			this.checkBoxSaveScanInDirectory.Name = "checkBoxSaveScanInDirectory";
			this.checkBoxSaveScanInDirectory.CheckedChanged += new System.EventHandler(this.checkBoxSaveScanInDirectory_CheckedChanged);
			// 
			// textBoxSaveDirectory
			// 
			resources.ApplyResources(this.textBoxSaveDirectory, "textBoxSaveDirectory");
			this.textBoxSaveDirectory.Name = "textBoxSaveDirectory";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkedListBoxCompenent
			// 
			this.checkedListBoxCompenent.CheckOnClick = true;
			this.checkedListBoxCompenent.Items.AddRange(new object[] {
																		 resources.GetString("checkedListBoxCompenent.Items"),
																		 resources.GetString("checkedListBoxCompenent.Items1"),
																		 resources.GetString("checkedListBoxCompenent.Items2"),
																		 resources.GetString("checkedListBoxCompenent.Items3"),
																		 resources.GetString("checkedListBoxCompenent.Items4"),
																		 resources.GetString("checkedListBoxCompenent.Items5"),
																		 resources.GetString("checkedListBoxCompenent.Items6"),
																		 resources.GetString("checkedListBoxCompenent.Items7"),
																		 resources.GetString("checkedListBoxCompenent.Items8"),
																		 resources.GetString("checkedListBoxCompenent.Items9"),
																		 resources.GetString("checkedListBoxCompenent.Items15"),
																		 resources.GetString("checkedListBoxCompenent.Items10"),
																		 resources.GetString("checkedListBoxCompenent.Items11"),
																		 resources.GetString("checkedListBoxCompenent.Items12"),
																		 resources.GetString("checkedListBoxCompenent.Items13"),
																		 resources.GetString("checkedListBoxCompenent.Items14")});
			resources.ApplyResources(this.checkedListBoxCompenent, "checkedListBoxCompenent");
			this.checkedListBoxCompenent.Name = "checkedListBoxCompenent";
			// 
			// checkBoxScanApplicationsFolderOnly
			// 
			this.checkBoxScanApplicationsFolderOnly.Checked = true;
			this.checkBoxScanApplicationsFolderOnly.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxScanApplicationsFolderOnly, "checkBoxScanApplicationsFolderOnly");
			this.checkBoxScanApplicationsFolderOnly.Name = "checkBoxScanApplicationsFolderOnly";
			// 
			// checkBoxForeceSoftwareScan
			// 
			this.checkBoxForeceSoftwareScan.Checked = true;
			this.checkBoxForeceSoftwareScan.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxForeceSoftwareScan, "checkBoxForeceSoftwareScan");
			this.checkBoxForeceSoftwareScan.Name = "checkBoxForeceSoftwareScan";
			// 
			// groupBoxLocalSchedulerSetting
			// 
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.label2);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.checkBoxIPAddressChange);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.textBoxSchedulerItems);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.buttonSchedule);
			resources.ApplyResources(this.groupBoxLocalSchedulerSetting, "groupBoxLocalSchedulerSetting");
			this.groupBoxLocalSchedulerSetting.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxLocalSchedulerSetting.Name = "groupBoxLocalSchedulerSetting";
			this.groupBoxLocalSchedulerSetting.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// checkBoxIPAddressChange
			// 
			resources.ApplyResources(this.checkBoxIPAddressChange, "checkBoxIPAddressChange");
			this.checkBoxIPAddressChange.Name = "checkBoxIPAddressChange";
			this.checkBoxIPAddressChange.UseVisualStyleBackColor = true;
			// 
			// textBoxSchedulerItems
			// 
			this.textBoxSchedulerItems.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxSchedulerItems.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxSchedulerItems.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.textBoxSchedulerItems, "textBoxSchedulerItems");
			this.textBoxSchedulerItems.Name = "textBoxSchedulerItems";
			this.textBoxSchedulerItems.ReadOnly = true;
			// 
			// buttonSchedule
			// 
			resources.ApplyResources(this.buttonSchedule, "buttonSchedule");
			this.buttonSchedule.Name = "buttonSchedule";
			this.buttonSchedule.Click += new System.EventHandler(this.buttonSchedule_Click);
			// 
			// MacAppleBaseAgent
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.groupBoxLocalSchedulerSetting);
			this.Controls.Add(this.checkBoxForeceSoftwareScan);
			this.Controls.Add(this.checkedListBoxCompenent);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxSaveDirectory);
			this.Controls.Add(this.checkBoxSaveScanInDirectory);
			this.Controls.Add(this.checkBoxSendScanToDalsalorCoreServer);
			this.Controls.Add(this.TreeList);
			this.Controls.Add(this.richTextBox1);
			this.Name = "MacAppleBaseAgent";
			resources.ApplyResources(this, "$this");
			this.VisibleChanged += new System.EventHandler(this.MacAppleBaseAgent_VisibleChanged);
			this.groupBoxLocalSchedulerSetting.ResumeLayout(false);
			this.groupBoxLocalSchedulerSetting.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	
		private void checkBoxSaveScanInDirectory_CheckedChanged(object sender, System.EventArgs e)
		{
			SetSaveDirectoryState();
		}

		private void SetSaveDirectoryState()
		{
			// The directory box is editable only while saving to a directory is chosen.
			textBoxSaveDirectory.Enabled = checkBoxSaveScanInDirectory.Checked;
		}

		private void MacAppleBaseAgent_VisibleChanged(object sender, System.EventArgs e)
		{
			// Reapplied whenever the panel becomes visible, so the box matches the check box even
			// when CheckedChanged has not fired.
			if(this.Visible)
			{
				SetSaveDirectoryState();
			}
		}
		public void SetDescriptionText( System.Windows.Forms.Control textBox)
		{
			string description = this.SchedulerItem.DescriptionNoName;
			textBox.Text = description;
			// An empty description disables the box, greying out the summary when the item has no
			// description.
			textBox.Enabled = description != "";			
		}


		private void buttonSchedule_Click(object sender, System.EventArgs e)
		{
			CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm lscrf = 
				new CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm(this.SchedulerItem);
			// When the scheduler item has neither a command nor a parameter, the dialog is seeded
			// with the ldscan path; the backslash-space is a shell-style escaped space in the
			// folder name.
			if( "" == lscrf.Command && "" == lscrf.Parameter)
			{
				lscrf.Command = "/Library/Application\\ Support/CyviVia/bin/ldscan";
				lscrf.Parameter = "";
			}
			lscrf.CommandlineEnabled = false;
			// The title comes from the ClientConfig.Resource1 resources of this assembly.
			ResourceManager resources = new ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
			lscrf.Text = resources.GetString("Inventory.Schedule_Title");

			lscrf.EnableForMACClientConfig();
		
			// Only an OK result passes the dialog to GetLocalSchedulerCommandFormData and
			// refreshes the summary; any other result changes nothing here.
			if( lscrf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{				
				GetLocalSchedulerCommandFormData(lscrf);								
				SetDescriptionText(textBoxSchedulerItems);
			}
			lscrf.Dispose();
		}
	}
}
