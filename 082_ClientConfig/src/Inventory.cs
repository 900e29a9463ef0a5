/*
 * Edits the inventory scan settings held in the panel manager's inventoryDataObject: the automatic
 * or manual update method, the HTTP option, and a local schedule with a login delay and
 * user-logged-in and address-change flags. The constructor applies the defaults and sets tagName
 * before any load. OnLoad copies the stored values into the controls, and OnOk writes them back
 * together with component and the manager itself. The HTTP checkbox is usable only while automatic
 * update is selected, and both radio buttons share one CheckedChanged handler that keeps it in
 * step.
 */
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig 
{
    public class Inventory : LocalSchedulerEnabledObject
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.RadioButton radioButtonManualUpdate;
		private System.Windows.Forms.RadioButton radioButtonAutomaticUpdate;
		private System.Windows.Forms.CheckBox checkBoxUpdateUsingHTTP;
		private System.Windows.Forms.GroupBox groupBoxInventory;
		private System.Windows.Forms.Label labelManualUpdate;
		private System.Windows.Forms.Label labelAutomaticUpdate;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.ErrorProvider errorProviderBetweenHourfrom, errorProviderBetweenhourto;
		private System.Windows.Forms.GroupBox groupBoxLocalSchedulerSetting;
		private System.Windows.Forms.CheckBox checkBoxUserLoggedIn;
		private System.Windows.Forms.Button buttonSchedule;
		private System.Windows.Forms.TextBox textBoxSchedulerItems;
 		private System.Windows.Forms.CheckBox checkBoxOnIPChange;
		/// <summary>
		/// The designer caps the delay at 23, so loading a stored delay above 23 throws and OnLoad
		/// returns false.
		/// </summary>
		private System.Windows.Forms.NumericUpDown numericUpDownDelay;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ErrorProvider errorProviderFrquency;

		public Inventory()
		{
			InitializeComponent();
			SetDefautValue();
			tagName = "Inventory";

		}

		/// <summary>
		/// These defaults, automatic update with HTTP on, repeat the designer's settings and stay
		/// in place unless OnLoad succeeds in replacing them.
		/// </summary>
		private void SetDefautValue()
		{
			radioButtonAutomaticUpdate.Checked=true;
			checkBoxUpdateUsingHTTP.Checked=true;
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
		/// Returns false if PanelManager is not a ClientCfgPanelManager or any assignment throws.
		/// Values assigned before the failure remain in the data object.
		/// </summary>
		public override bool OnOk()
		{
			bool bRetVal = false;
			try 
			{	
				InventoryDataObject invDataObj = ((ClientCfgPanelManager)PanelManager).inventoryDataObject;

				invDataObj.Component = component;
				// Gives the data object a reference back to the manager that owns it.
				invDataObj.Pm = (ClientCfgPanelManager)PanelManager;
				invDataObj.UpdateMethodAutomatic = radioButtonAutomaticUpdate.Checked;//RadioButton checked = automatic
				invDataObj.UpdateUsingHttp = checkBoxUpdateUsingHTTP.Checked;
				
				invDataObj.SchedulerItem = this.SchedulerItem;		
				invDataObj.DelayAfterLogin = System.Convert.ToInt32(this.numericUpDownDelay.Value);
				invDataObj.UserLoggedIn = this.checkBoxUserLoggedIn.Checked;
				invDataObj.IPCheck = this.checkBoxOnIPChange.Checked;
				
				bRetVal = true;
			}
			catch (System.Exception)
            {
                bRetVal = false;
            }
			return bRetVal;

		}

		public override bool OnLoad()
		{
			bool bRetVal;
			if (PanelManager != null)
			{
				try
				{
					InventoryDataObject invDataObj = ((ClientCfgPanelManager)PanelManager).inventoryDataObject;

					// Setting both buttons explicitly keeps the pair consistent with the stored
					// flag. For example, if UpdateMethodAutomatic is false, Manual is checked and
					// the handler disables the HTTP box, while its Checked state is still loaded
					// on the next line.
					radioButtonManualUpdate.Checked=!invDataObj.UpdateMethodAutomatic;
					radioButtonAutomaticUpdate.Checked=invDataObj.UpdateMethodAutomatic;
					checkBoxUpdateUsingHTTP.Checked=invDataObj.UpdateUsingHttp;

                
			
					// SchedulerItem has to be assigned before SetDescriptionText, because the
					// description is read from it.
					SchedulerItem = invDataObj.SchedulerItem;
					SetDescriptionText(this.textBoxSchedulerItems);	
					
					this.checkBoxOnIPChange.Checked = invDataObj.IPCheck;
					this.checkBoxUserLoggedIn.Checked = invDataObj.UserLoggedIn;
					this.numericUpDownDelay.Value = invDataObj.DelayAfterLogin;

					bRetVal=true;
				}
				catch (System.Exception)
				{
					bRetVal = false;
				}
			}
			else
			{
				return false;
			}
			return bRetVal;
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.IDR_RTM_INVENTORY_SETTINGS;
			}
		}

		public override string TreeNodeName 
		{
			get 
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Inventory));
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Inventory));
			this.groupBoxInventory = new System.Windows.Forms.GroupBox();
			this.labelAutomaticUpdate = new System.Windows.Forms.Label();
			this.labelManualUpdate = new System.Windows.Forms.Label();
			this.checkBoxUpdateUsingHTTP = new System.Windows.Forms.CheckBox();
			this.radioButtonAutomaticUpdate = new System.Windows.Forms.RadioButton();
			this.radioButtonManualUpdate = new System.Windows.Forms.RadioButton();
			this.TreeList = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.errorProviderBetweenHourfrom = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBoxLocalSchedulerSetting = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
			this.checkBoxOnIPChange = new System.Windows.Forms.CheckBox();
			this.textBoxSchedulerItems = new System.Windows.Forms.TextBox();
			this.buttonSchedule = new System.Windows.Forms.Button();
			this.checkBoxUserLoggedIn = new System.Windows.Forms.CheckBox();
			this.errorProviderBetweenhourto = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorProviderFrquency = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBoxInventory.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderBetweenHourfrom)).BeginInit();
			this.groupBoxLocalSchedulerSetting.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderBetweenhourto)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderFrquency)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBoxInventory
			// 
			this.groupBoxInventory.Controls.Add(this.labelAutomaticUpdate);
			this.groupBoxInventory.Controls.Add(this.labelManualUpdate);
			this.groupBoxInventory.Controls.Add(this.checkBoxUpdateUsingHTTP);
			this.groupBoxInventory.Controls.Add(this.radioButtonAutomaticUpdate);
			this.groupBoxInventory.Controls.Add(this.radioButtonManualUpdate);
			this.groupBoxInventory.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBoxInventory, "groupBoxInventory");
			this.groupBoxInventory.Name = "groupBoxInventory";
			this.groupBoxInventory.TabStop = false;
			// 
			// labelAutomaticUpdate
			// 
			resources.ApplyResources(this.labelAutomaticUpdate, "labelAutomaticUpdate");
			this.labelAutomaticUpdate.Name = "labelAutomaticUpdate";
			// 
			// labelManualUpdate
			// 
			resources.ApplyResources(this.labelManualUpdate, "labelManualUpdate");
			this.labelManualUpdate.Name = "labelManualUpdate";
			// 
			// checkBoxUpdateUsingHTTP
			// 
			this.checkBoxUpdateUsingHTTP.Checked = true;
			this.checkBoxUpdateUsingHTTP.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxUpdateUsingHTTP, "checkBoxUpdateUsingHTTP");
			this.checkBoxUpdateUsingHTTP.Name = "checkBoxUpdateUsingHTTP";
			// 
			// radioButtonAutomaticUpdate
			// 
			this.radioButtonAutomaticUpdate.Checked = true;
			resources.ApplyResources(this.radioButtonAutomaticUpdate, "radioButtonAutomaticUpdate");
			this.radioButtonAutomaticUpdate.Name = "radioButtonAutomaticUpdate";
			this.radioButtonAutomaticUpdate.TabStop = true;
			this.radioButtonAutomaticUpdate.CheckedChanged += new System.EventHandler(this.radioButtonUpdate_CheckedChanged);
			// 
			// radioButtonManualUpdate
			// 
			resources.ApplyResources(this.radioButtonManualUpdate, "radioButtonManualUpdate");
			this.radioButtonManualUpdate.Name = "radioButtonManualUpdate";
			this.radioButtonManualUpdate.CheckedChanged += new System.EventHandler(this.radioButtonUpdate_CheckedChanged);
			// 
			// TreeList
			// 
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// errorProviderBetweenHourfrom
			// 
			this.errorProviderBetweenHourfrom.ContainerControl = this;
			resources.ApplyResources(this.errorProviderBetweenHourfrom, "errorProviderBetweenHourfrom");
			// 
			// groupBoxLocalSchedulerSetting
			// 
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.label4);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.label3);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.label2);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.label1);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.numericUpDownDelay);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.checkBoxOnIPChange);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.textBoxSchedulerItems);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.buttonSchedule);
			this.groupBoxLocalSchedulerSetting.Controls.Add(this.checkBoxUserLoggedIn);
			resources.ApplyResources(this.groupBoxLocalSchedulerSetting, "groupBoxLocalSchedulerSetting");
			this.groupBoxLocalSchedulerSetting.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxLocalSchedulerSetting.Name = "groupBoxLocalSchedulerSetting";
			this.groupBoxLocalSchedulerSetting.TabStop = false;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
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
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// numericUpDownDelay
			// 
			resources.ApplyResources(this.numericUpDownDelay, "numericUpDownDelay");
			this.numericUpDownDelay.Maximum = new System.Decimal(new int[] {
																			   23,
																			   0,
																			   0,
																			   0});
			this.numericUpDownDelay.Name = "numericUpDownDelay";
			// 
			// checkBoxOnIPChange
			// 
			resources.ApplyResources(this.checkBoxOnIPChange, "checkBoxOnIPChange");
			this.checkBoxOnIPChange.Checked = true;
			this.checkBoxOnIPChange.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxOnIPChange.Name = "checkBoxOnIPChange";
			this.checkBoxOnIPChange.UseVisualStyleBackColor = true;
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
			// checkBoxUserLoggedIn
			// 
			this.checkBoxUserLoggedIn.Checked = true;
			this.checkBoxUserLoggedIn.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxUserLoggedIn, "checkBoxUserLoggedIn");
			this.checkBoxUserLoggedIn.Name = "checkBoxUserLoggedIn";
			// 
			// errorProviderBetweenhourto
			// 
			this.errorProviderBetweenhourto.ContainerControl = this;
			resources.ApplyResources(this.errorProviderBetweenhourto, "errorProviderBetweenhourto");
			// 
			// errorProviderFrquency
			// 
			this.errorProviderFrquency.ContainerControl = this;
			resources.ApplyResources(this.errorProviderFrquency, "errorProviderFrquency");
			// 
			// Inventory
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.groupBoxLocalSchedulerSetting);
			this.Controls.Add(this.groupBoxInventory);
			this.Controls.Add(this.TreeList);
			this.Name = "Inventory";
			resources.ApplyResources(this, "$this");
			this.groupBoxInventory.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.errorProviderBetweenHourfrom)).EndInit();
			this.groupBoxLocalSchedulerSetting.ResumeLayout(false);
			this.groupBoxLocalSchedulerSetting.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDelay)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderBetweenhourto)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProviderFrquency)).EndInit();
			this.ResumeLayout(false);

		}
		
		/// <summary>
		/// Both radio buttons call this handler. Only the Automatic state matters: true enables the
		/// HTTP box, and anything else disables it without changing whether it is checked.
		/// </summary>
		private void radioButtonUpdate_CheckedChanged(object sender, System.EventArgs e)
		{
			if (radioButtonAutomaticUpdate.Checked==true) 
			{
				checkBoxUpdateUsingHTTP.Enabled=true;
			}
			else 
			{
				checkBoxUpdateUsingHTTP.Enabled=false;
			}
		}

		private void HelpButton_Click_1(object sender, System.EventArgs e)
		{
			Help();
		}

		/// <summary>
		/// Unlike the Mac panel, this switches the dialog to client-config mode before checking the
		/// command. If the item has no command and no parameter, the scan executable becomes the
		/// default command and the command line is locked.
		/// </summary>
		private void buttonSchedule_Click(object sender, System.EventArgs e)
		{
			CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm localSchedulerCommandForm = new CyviVia.ManagementSuite.WinConsole.Tools.Scripts.LocalSchedulerCommandForm(this.SchedulerItem);
			
			localSchedulerCommandForm.EnableForClientConfig();

			if( ("" == localSchedulerCommandForm.Command ) && ( "" == localSchedulerCommandForm.Parameter))   {localSchedulerCommandForm.Command = "LDIScn32.EXE";localSchedulerCommandForm.Parameter = "";}
			localSchedulerCommandForm.CommandlineEnabled = false;
			System.Resources.ResourceManager resFinder = new System.Resources.ResourceManager("ClientConfig.Resource1",System.Reflection.Assembly.GetExecutingAssembly());
			localSchedulerCommandForm.Text = resFinder.GetString("Inventory.Schedule_Title");
			// On OK, the dialog's data is copied into SchedulerItem and the summary is refreshed.
			// On Cancel, both are left unchanged.
			if(localSchedulerCommandForm.ShowDialog()==System.Windows.Forms.DialogResult.OK)
			{    
				GetLocalSchedulerCommandFormData(localSchedulerCommandForm);
				SetDescriptionText(this.textBoxSchedulerItems);
			}
			localSchedulerCommandForm.Dispose();

		}

	}
}
