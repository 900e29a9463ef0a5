/*
 * Edits the port, schedule and address-change settings held in the panel manager's
 * macTcpPortDataObject. OnLoad copies the stored values into the controls, and OnOk copies them
 * back. The schedule button opens a local scheduler dialog seeded with the current SchedulerItem,
 * and an OK result pulls the dialog's data back and refreshes the read-only summary box.
 * ValidatePanel checks only the port spinner. Load and save both cast PanelManager to
 * MacClientCfgPanelManager, so the panel must be hosted by that manager before either runs.
 */
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	public class MacTcpPort : MacClientConfigPanelObject
	{
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RichTextBox richTextBox2;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label TreeList;
		/// <summary>
		/// The designer gives the spinner a maximum of 20000 and a starting value of 12176, which
		/// shows until OnLoad replaces it.
		/// </summary>
		private System.Windows.Forms.NumericUpDown portNumber;
        private System.Windows.Forms.ErrorProvider errorProviderTCPPort;
		private System.Windows.Forms.Button buttonSchedule;
		private System.Windows.Forms.TextBox textBoxSchedulerItems;
		private System.Windows.Forms.GroupBox groupBoxScheduleAgent2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxIPAddressChange;
		private System.ComponentModel.IContainer components;
		
		public MacTcpPort()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        
        /// <summary>
        /// Any exception, such as a null or differently typed PanelManager, makes this return
        /// false. Fields assigned before the failing step stay written to the data object.
        /// </summary>
        public override bool OnOk()
        {
            bool bRetVal = false;
            try
            {
                MacTcpPortDataObject macTCPDataObj = ((MacClientCfgPanelManager)PanelManager).macTcpPortDataObject;
                
                // NumericUpDown.Value is a decimal, so it is converted to int for the data object,
                // for example 12176m becomes 12176.
                macTCPDataObj.Port = System.Convert.ToInt32(portNumber.Value);

				macTCPDataObj.SchedulerItem = this._schedulerItem;
				macTCPDataObj.IPCheck = this.checkBoxIPAddressChange.Checked;
                
                bRetVal = true;
            }
            catch (System.Exception)
            {
                bRetVal = false;
            }

            return bRetVal;
        }
        
        /// <summary>
        /// Returns false without touching the controls when no manager is set. A stored port above
        /// the spinner's maximum of 20000 makes the Value setter throw, so OnLoad returns false and
        /// the later fields are not loaded.
        /// </summary>
        public override bool OnLoad()
        {
			bool bRetVal	= false;
            if (this.PanelManager != null)
            {
                try
                {
                    portNumber.Value = ((MacClientCfgPanelManager)PanelManager).macTcpPortDataObject.Port;
					SchedulerItem = ((MacClientCfgPanelManager)PanelManager).macTcpPortDataObject.SchedulerItem;

					checkBoxIPAddressChange.Checked = ((MacClientCfgPanelManager)PanelManager).macTcpPortDataObject.IPCheck;
					// This has to follow the SchedulerItem assignment, because the summary text is
					// read from that item.
					SetDescriptionText(textBoxSchedulerItems);

                    bRetVal = true;
                }
                catch (System.Exception)
                {
                    bRetVal = false;
                }
            }
            else
            {
                bRetVal = false;
            }
            return bRetVal;
        }
        
        public override HelpIDs HelpID
        {
            get
            {
                return HelpIDs.IDR_RTM_POWER_MGMT_SETTINGS;
            }
        }
        
        public override string TreeNodeName 
        {
            get 
            {
                // Reads the same "TreeList.Text" resource that the designer applies to the
                // TreeList label, so the tree node and the page heading share one string.
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MacTcpPort));
                return resources.GetString("TreeList.Text");
            }
        }
        
        private void HelpButton_Click(object sender, System.EventArgs e)
        {
            Help();
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MacTcpPort));
			this.label1 = new System.Windows.Forms.Label();
			this.portNumber = new System.Windows.Forms.NumericUpDown();
			this.richTextBox2 = new System.Windows.Forms.RichTextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.TreeList = new System.Windows.Forms.Label();
			this.errorProviderTCPPort = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBoxScheduleAgent2 = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxIPAddressChange = new System.Windows.Forms.CheckBox();
			this.buttonSchedule = new System.Windows.Forms.Button();
			this.textBoxSchedulerItems = new System.Windows.Forms.TextBox();
			((System.ComponentModel.ISupportInitialize)(this.portNumber)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderTCPPort)).BeginInit();
			this.groupBoxScheduleAgent2.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// portNumber
			// 
			resources.ApplyResources(this.portNumber, "portNumber");
			this.portNumber.Maximum = new System.Decimal(new int[] {
																	   20000,
																	   0,
																	   0,
																	   0});
			this.portNumber.Name = "portNumber";
			this.portNumber.Value = new System.Decimal(new int[] {
																	 12176,
																	 0,
																	 0,
																	 0});
			// 
			// richTextBox2
			// 
			this.richTextBox2.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox2.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.richTextBox2, "richTextBox2");
			this.richTextBox2.Name = "richTextBox2";
			this.richTextBox2.ReadOnly = true;
			this.richTextBox2.TabStop = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// TreeList
			// 
			this.TreeList.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// errorProviderTCPPort
			// 
			this.errorProviderTCPPort.ContainerControl = this;
			resources.ApplyResources(this.errorProviderTCPPort, "errorProviderTCPPort");
			// 
			// groupBoxScheduleAgent2
			// 
			this.groupBoxScheduleAgent2.Controls.Add(this.label3);
			this.groupBoxScheduleAgent2.Controls.Add(this.label2);
			this.groupBoxScheduleAgent2.Controls.Add(this.checkBoxIPAddressChange);
			this.groupBoxScheduleAgent2.Controls.Add(this.buttonSchedule);
			this.groupBoxScheduleAgent2.Controls.Add(this.textBoxSchedulerItems);
			this.groupBoxScheduleAgent2.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.groupBoxScheduleAgent2, "groupBoxScheduleAgent2");
			this.groupBoxScheduleAgent2.Name = "groupBoxScheduleAgent2";
			this.groupBoxScheduleAgent2.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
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
			// buttonSchedule
			// 
			resources.ApplyResources(this.buttonSchedule, "buttonSchedule");
			this.buttonSchedule.Name = "buttonSchedule";
			this.buttonSchedule.Click += new System.EventHandler(this.buttonSchedule_Click_1);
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
			// MacTcpPort
			// 
			this.Controls.Add(this.groupBoxScheduleAgent2);
			this.Controls.Add(this.TreeList);
			this.Controls.Add(this.portNumber);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.richTextBox2);
			this.ForeColor = System.Drawing.SystemColors.Control;
			this.Name = "MacTcpPort";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.portNumber)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderTCPPort)).EndInit();
			this.groupBoxScheduleAgent2.ResumeLayout(false);
			this.groupBoxScheduleAgent2.PerformLayout();
			this.ResumeLayout(false);

		}

		public override bool ValidatePanel(out string errorMsg)
		{
			// Validation marks the spinner through errorProviderTCPPort, and the message returned
			// is whatever that provider now holds for it. ErrorProvider returns an empty string
			// when no error is set.
			bool success = ValidateUpDownControl(this.errorProviderTCPPort, this.portNumber);
			errorMsg = this.errorProviderTCPPort.GetError(this.portNumber);
			return success;
		}

		private void buttonSchedule_Click(object sender, System.EventArgs e)
		{
			CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm localSchedulerCommandForm 
				= new CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm(this.SchedulerItem); 
			
			
			// A dialog built from an item with neither a command nor a parameter gets a default
			// command. Disabling the command line afterwards keeps the user from editing it.
			if( ("" == localSchedulerCommandForm.Command ) && ( "" == localSchedulerCommandForm.Parameter))   
			{
				localSchedulerCommandForm.Command = "/Library/Application Support/CyviVia/bin/ldapm";
				localSchedulerCommandForm.Parameter = "";
			}			
			
			localSchedulerCommandForm.CommandlineEnabled = false;
			System.Resources.ResourceManager resFinder = new System.Resources.ResourceManager("ClientConfig.Resource1",System.Reflection.Assembly.GetExecutingAssembly());
			localSchedulerCommandForm.Text = resFinder.GetString("Apm.Schedule_Title");
			localSchedulerCommandForm.EnableForMACClientConfig();
			
			// On Cancel, SchedulerItem and the summary text are left as they were.
			if(localSchedulerCommandForm.ShowDialog()==System.Windows.Forms.DialogResult.OK)
			{    
				GetLocalSchedulerCommandFormData(localSchedulerCommandForm);
				SetDescriptionText(this.textBoxSchedulerItems);

			}
			localSchedulerCommandForm.Dispose();

		}
		
		/// <summary>
		/// Shows the item's description without its name. An empty description disables the box so
		/// that it appears greyed out.
		/// </summary>
		public void SetDescriptionText(System.Windows.Forms.Control textBox)
		{
			string description=SchedulerItem.DescriptionNoName;
			textBox.Text=description;
			if ("" == description)
				textBox.Enabled=false;
			else 
				textBox.Enabled=true;
		}

		/// <summary>
		/// This is the handler the designer wires to buttonSchedule. It follows the same steps as
		/// buttonSchedule_Click, but its default command puts a backslash before the space in the
		/// path and appends "-r" inside the command string, leaving Parameter empty.
		/// </summary>
		private void buttonSchedule_Click_1(object sender, System.EventArgs e)
		{
			CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm localSchedulerCommandForm 
				= new CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm(this.SchedulerItem); 
			
			
			if( ("" == localSchedulerCommandForm.Command ) && ( "" == localSchedulerCommandForm.Parameter))   
			{
				localSchedulerCommandForm.Command = "/Library/Application\\ Support/CyviVia/bin/ldapm -r";
				localSchedulerCommandForm.Parameter = "";
			}			
			
			localSchedulerCommandForm.CommandlineEnabled = false;
			System.Resources.ResourceManager resFinder = new System.Resources.ResourceManager("ClientConfig.Resource1",System.Reflection.Assembly.GetExecutingAssembly());
			localSchedulerCommandForm.Text = resFinder.GetString("Apm.Schedule_Title");
			// The title and the Mac-specific dialog mode are set before ShowDialog so that the
			// dialog opens already configured.
			localSchedulerCommandForm.EnableForMACClientConfig();
			
			if(localSchedulerCommandForm.ShowDialog()==System.Windows.Forms.DialogResult.OK)
			{    
				GetLocalSchedulerCommandFormData(localSchedulerCommandForm);
				SetDescriptionText(this.textBoxSchedulerItems);

			}
			localSchedulerCommandForm.Dispose();

		}
	}
}
