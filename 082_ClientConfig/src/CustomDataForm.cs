/*
 * Shows two groups of radio buttons: when the custom data form is displayed, and whether form
 * updates are manual or automatic. The panel converts these choices to and from strings held in
 * the panel manager's customDataFormDataObject. OnLoad pushes the stored strings into the controls
 * through the UpdateMethod and DispalyFormMethod setters. OnOk reads the controls back through the
 * getters and writes them to the same shared object. Both string tables are indexed by
 * CollectionTimes values. Under an inventory-only licence the automatic string is forced and the
 * update buttons are replaced by a message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// Custom Data Collection class
	/// </summary>
	public class CustomDataForm : ClientConfigPanelObject
	{
		#region Variables

		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.GroupBox groupBoxDisplayForm;
		private System.Windows.Forms.RadioButton radioButtonCyviviaProgram;
		private System.Windows.Forms.RadioButton radioButtonInventoryScanner;
		private System.Windows.Forms.RadioButton radioButtonStartup;
		private System.Windows.Forms.Label labelAutomaticUpdate;
		private System.Windows.Forms.Label labelManualUpdate;
		private System.Windows.Forms.RadioButton radioButtonAutomaticUpdate;
		private System.Windows.Forms.RadioButton radioButtonManualUpdate;
		private System.Windows.Forms.Label labelInvOnlyUpdateMessage;
		/// <summary>
		/// Container that owns imageList1; Dispose releases it when disposing is true.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#endregion

		/// <summary>
		/// Gets or sets how script updates will be performed.
		/// </summary>
		public string UpdateMethod
		{
			get
			{
				// Manual maps to updateOptions[0] and automatic to updateOptions[1]; the
				// CollectionTimes names serve only as indices here. Whenever manual is unchecked,
				// the automatic string is returned.
				if(radioButtonManualUpdate.Checked)
				{
					return CustomDataFormDataObject.updateOptions[(int)CollectionTimes.COLLECTION_AT_STARTUP];
				}
				else
				{
					return CustomDataFormDataObject.updateOptions[(int)CollectionTimes.COLLECTION_BY_SCANNER];
				}			
			}
			set
			{
				// A null value throws here. Any string other than updateOptions[0], including an
				// unknown one, selects automatic. Both buttons are set explicitly, so the pair
				// never ends up with both checked or both cleared.
				if (value.Equals(CustomDataFormDataObject.updateOptions[(int)CollectionTimes.COLLECTION_AT_STARTUP]))			
				{
					radioButtonManualUpdate.Checked = true;
					radioButtonAutomaticUpdate.Checked = false;
				}
				else
				{
					radioButtonManualUpdate.Checked = false;
					radioButtonAutomaticUpdate.Checked = true;
				}
			}
		}
		/// <summary>
		/// Gets or sets when the custom data form is displayed.
		/// </summary>
		public string DispalyFormMethod
		{
			get
			{
				// Checks run in the order startup, then scanner. If neither is checked, the
				// COLLECTION_OTHER string is returned even when no button is checked at all.
				if(radioButtonStartup.Checked)
				{
					return CustomDataFormDataObject.displayFormOptions[(int)CollectionTimes.COLLECTION_AT_STARTUP];
				}
				else if(radioButtonInventoryScanner.Checked)
				{
					return CustomDataFormDataObject.displayFormOptions[(int)CollectionTimes.COLLECTION_BY_SCANNER];
				}
				else
				{
					return CustomDataFormDataObject.displayFormOptions[(int)CollectionTimes.COLLECTION_OTHER];
				}			
			}
			set
			{
				// A null value throws. An unrecognised string falls through to the program option
				// rather than leaving the previous selection.
				if(value.Equals(CustomDataFormDataObject.displayFormOptions[(int)CollectionTimes.COLLECTION_AT_STARTUP]))
				{					
					radioButtonStartup.Checked = true;
					radioButtonInventoryScanner.Checked = false;
					radioButtonCyviviaProgram.Checked = false;
				}
				else if(value.Equals(CustomDataFormDataObject.displayFormOptions[(int)CollectionTimes.COLLECTION_BY_SCANNER]))
				{
					radioButtonStartup.Checked = false;
					radioButtonInventoryScanner.Checked = true;
					radioButtonCyviviaProgram.Checked = false;
				}
				else
				{
					radioButtonStartup.Checked = false;
					radioButtonInventoryScanner.Checked = false;
					radioButtonCyviviaProgram.Checked = true;
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomDataForm"/> class.
		/// </summary>
		public CustomDataForm()
		{
			InitializeComponent();

			// The panel is used only when the licence is neither patch-only nor RC-only.
			base.UsePanel      = !IsLicensePatchOnly() && !IsLicenseRCOnly() ;
			base.component = ComponentType.CUSTOMDATA;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"><b>true</b> if disposing, otherwise <b>false</b>.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Performs all OK button actions.
		/// </summary>
		/// <returns>True if all items are saved correctly, otherwise False.</returns>
		public override bool OnOk()
		{
			// The casts and assignments below throw if PanelManager is null or of another type,
			// and OnOk then returns false. Assignments already made before the failure are not
			// undone.
			try
			{	
				((ClientConfigDataObject)(((ClientCfgPanelManager)PanelManager).customDataFormDataObject)).Component = base.component;
				((ClientConfigDataObject)(((ClientCfgPanelManager)PanelManager).customDataFormDataObject)).Pm = ((ClientCfgPanelManager)PanelManager);
				((ClientCfgPanelManager)PanelManager).customDataFormDataObject.UpdateMethod  = UpdateMethod;
				((ClientCfgPanelManager)PanelManager).customDataFormDataObject.DispalyFormMethod  = DispalyFormMethod;
				
				return true;
			}
			catch(System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Performs all Load actions.
		/// </summary>
		/// <returns>True if all items are loaded correctly, otherwise False.</returns>
		public override bool OnLoad()
		{
			// Returns before any control is touched, so the controls keep their
			// InitializeComponent defaults.
			if( PanelManager == null )
			{
				return false;
			}

			try
			{	
				//if the current license is inventory only, make sure the radio button is set to automatic and 
				//that's the only option available.
				if( IsLicenseInventoryOnly() )
				{
					// The stored update method is never read on this path. Because the buttons now
					// hold automatic, OnOk later writes the automatic string back to the data
					// object.
					UpdateMethod = CustomDataFormDataObject.updateOptions[(int)CollectionTimes.COLLECTION_BY_SCANNER];

					radioButtonManualUpdate.Visible = false;
					radioButtonAutomaticUpdate.Visible = false;
					labelManualUpdate.Visible = false;
					labelAutomaticUpdate.Visible = false; 
					labelInvOnlyUpdateMessage.Visible = true;

				}
				else
				{
					UpdateMethod = ((ClientCfgPanelManager)PanelManager).customDataFormDataObject.UpdateMethod;
				}
				
				// The display option is loaded under every licence; only the update choice is
				// restricted.
				DispalyFormMethod = ((ClientCfgPanelManager)PanelManager).customDataFormDataObject.DispalyFormMethod;
				
				return true;
			}
			catch(System.Exception )
			{
				// A failure partway through leaves the controls partly updated from the data
				// object.
				return false;
			}
		}

		/// <summary>
		/// Gets HelpID.
		/// </summary>
		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.CustomDataForm;
			}
		}

		/// <summary>
		/// Gets the tree node name.
		/// </summary>
		public override string TreeNodeName
		{
			get
			{
				// A new ResourceManager is created on every access. It reads the same
				// TreeList.Text resource that InitializeComponent assigns to the TreeList label.
				ResourceManager  clientCfgStrings_enUS = new ResourceManager(typeof(CustomDataForm));	
				return clientCfgStrings_enUS.GetString("TreeList.Text");
			}        
		}

		/// <summary>
		/// Shows help whenever the help button is pressed.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			base.Help();
		}

		/// <summary>
		/// The values 0, 1 and 2 index updateOptions and displayFormOptions. Reordering or
		/// inserting members changes which strings are read and written.
		/// </summary>
		enum CollectionTimes 
		{
			COLLECTION_AT_STARTUP,
			COLLECTION_BY_SCANNER,
			COLLECTION_OTHER
		};

		enum FormLocations
		{
			FORMS_LOCAL,
			FORMS_AT_LDLOGON
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomDataForm));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.TreeList = new System.Windows.Forms.Label();
			this.groupBoxDisplayForm = new System.Windows.Forms.GroupBox();
			this.radioButtonCyviviaProgram = new System.Windows.Forms.RadioButton();
			this.radioButtonInventoryScanner = new System.Windows.Forms.RadioButton();
			this.radioButtonStartup = new System.Windows.Forms.RadioButton();
			this.labelAutomaticUpdate = new System.Windows.Forms.Label();
			this.labelManualUpdate = new System.Windows.Forms.Label();
			this.radioButtonAutomaticUpdate = new System.Windows.Forms.RadioButton();
			this.radioButtonManualUpdate = new System.Windows.Forms.RadioButton();
			this.labelInvOnlyUpdateMessage = new System.Windows.Forms.Label();
			this.groupBoxDisplayForm.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList1.ImageSize")));
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// TreeList
			// 
			this.TreeList.AccessibleDescription = resources.GetString("TreeList.AccessibleDescription");
			this.TreeList.AccessibleName = resources.GetString("TreeList.AccessibleName");
			this.TreeList.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("TreeList.Anchor")));
			this.TreeList.AutoSize = ((bool)(resources.GetObject("TreeList.AutoSize")));
			this.TreeList.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("TreeList.Dock")));
			this.TreeList.Enabled = ((bool)(resources.GetObject("TreeList.Enabled")));
			this.TreeList.Font = ((System.Drawing.Font)(resources.GetObject("TreeList.Font")));
			this.TreeList.Image = ((System.Drawing.Image)(resources.GetObject("TreeList.Image")));
			this.TreeList.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("TreeList.ImageAlign")));
			this.TreeList.ImageIndex = ((int)(resources.GetObject("TreeList.ImageIndex")));
			this.TreeList.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("TreeList.ImeMode")));
			this.TreeList.Location = ((System.Drawing.Point)(resources.GetObject("TreeList.Location")));
			this.TreeList.Name = "TreeList";
			this.TreeList.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("TreeList.RightToLeft")));
			this.TreeList.Size = ((System.Drawing.Size)(resources.GetObject("TreeList.Size")));
			this.TreeList.TabIndex = ((int)(resources.GetObject("TreeList.TabIndex")));
			this.TreeList.Text = resources.GetString("TreeList.Text");
			this.TreeList.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("TreeList.TextAlign")));
			this.TreeList.Visible = ((bool)(resources.GetObject("TreeList.Visible")));

			// 
			// groupBoxDisplayForm
			// 
			this.groupBoxDisplayForm.AccessibleDescription = resources.GetString("groupBoxDisplayForm.AccessibleDescription");
			this.groupBoxDisplayForm.AccessibleName = resources.GetString("groupBoxDisplayForm.AccessibleName");
			this.groupBoxDisplayForm.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxDisplayForm.Anchor")));
			this.groupBoxDisplayForm.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxDisplayForm.BackgroundImage")));
			this.groupBoxDisplayForm.Controls.Add(this.radioButtonCyviviaProgram);
			this.groupBoxDisplayForm.Controls.Add(this.radioButtonInventoryScanner);
			this.groupBoxDisplayForm.Controls.Add(this.radioButtonStartup);
			this.groupBoxDisplayForm.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxDisplayForm.Dock")));
			this.groupBoxDisplayForm.Enabled = ((bool)(resources.GetObject("groupBoxDisplayForm.Enabled")));
			this.groupBoxDisplayForm.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxDisplayForm.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxDisplayForm.Font")));
			this.groupBoxDisplayForm.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxDisplayForm.ImeMode")));
			this.groupBoxDisplayForm.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxDisplayForm.Location")));
			this.groupBoxDisplayForm.Name = "groupBoxDisplayForm";
			this.groupBoxDisplayForm.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxDisplayForm.RightToLeft")));
			this.groupBoxDisplayForm.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxDisplayForm.Size")));
			this.groupBoxDisplayForm.TabIndex = ((int)(resources.GetObject("groupBoxDisplayForm.TabIndex")));
			this.groupBoxDisplayForm.TabStop = false;
			this.groupBoxDisplayForm.Text = resources.GetString("groupBoxDisplayForm.Text");
			this.groupBoxDisplayForm.Visible = ((bool)(resources.GetObject("groupBoxDisplayForm.Visible")));
			// 
			// radioButtonCyviviaProgram
			// 
			this.radioButtonCyviviaProgram.AccessibleDescription = resources.GetString("radioButtonCyviviaProgram.AccessibleDescription");
			this.radioButtonCyviviaProgram.AccessibleName = resources.GetString("radioButtonCyviviaProgram.AccessibleName");
			this.radioButtonCyviviaProgram.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonCyviviaProgram.Anchor")));
			this.radioButtonCyviviaProgram.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonCyviviaProgram.Appearance")));
			this.radioButtonCyviviaProgram.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonCyviviaProgram.BackgroundImage")));
			this.radioButtonCyviviaProgram.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCyviviaProgram.CheckAlign")));
			this.radioButtonCyviviaProgram.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonCyviviaProgram.Dock")));
			this.radioButtonCyviviaProgram.Enabled = ((bool)(resources.GetObject("radioButtonCyviviaProgram.Enabled")));
			this.radioButtonCyviviaProgram.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonCyviviaProgram.FlatStyle")));
			this.radioButtonCyviviaProgram.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonCyviviaProgram.Font")));
			this.radioButtonCyviviaProgram.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonCyviviaProgram.Image")));
			this.radioButtonCyviviaProgram.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCyviviaProgram.ImageAlign")));
			this.radioButtonCyviviaProgram.ImageIndex = ((int)(resources.GetObject("radioButtonCyviviaProgram.ImageIndex")));
			this.radioButtonCyviviaProgram.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonCyviviaProgram.ImeMode")));
			this.radioButtonCyviviaProgram.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonCyviviaProgram.Location")));
			this.radioButtonCyviviaProgram.Name = "radioButtonCyviviaProgram";
			this.radioButtonCyviviaProgram.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonCyviviaProgram.RightToLeft")));
			this.radioButtonCyviviaProgram.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonCyviviaProgram.Size")));
			this.radioButtonCyviviaProgram.TabIndex = ((int)(resources.GetObject("radioButtonCyviviaProgram.TabIndex")));
			this.radioButtonCyviviaProgram.Text = resources.GetString("radioButtonCyviviaProgram.Text");
			this.radioButtonCyviviaProgram.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonCyviviaProgram.TextAlign")));
			this.radioButtonCyviviaProgram.Visible = ((bool)(resources.GetObject("radioButtonCyviviaProgram.Visible")));
			// 
			// radioButtonInventoryScanner
			// 
			this.radioButtonInventoryScanner.AccessibleDescription = resources.GetString("radioButtonInventoryScanner.AccessibleDescription");
			this.radioButtonInventoryScanner.AccessibleName = resources.GetString("radioButtonInventoryScanner.AccessibleName");
			this.radioButtonInventoryScanner.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonInventoryScanner.Anchor")));
			this.radioButtonInventoryScanner.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonInventoryScanner.Appearance")));
			this.radioButtonInventoryScanner.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonInventoryScanner.BackgroundImage")));
			this.radioButtonInventoryScanner.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonInventoryScanner.CheckAlign")));
			this.radioButtonInventoryScanner.Checked = true;
			this.radioButtonInventoryScanner.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonInventoryScanner.Dock")));
			this.radioButtonInventoryScanner.Enabled = ((bool)(resources.GetObject("radioButtonInventoryScanner.Enabled")));
			this.radioButtonInventoryScanner.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonInventoryScanner.FlatStyle")));
			this.radioButtonInventoryScanner.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonInventoryScanner.Font")));
			this.radioButtonInventoryScanner.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonInventoryScanner.Image")));
			this.radioButtonInventoryScanner.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonInventoryScanner.ImageAlign")));
			this.radioButtonInventoryScanner.ImageIndex = ((int)(resources.GetObject("radioButtonInventoryScanner.ImageIndex")));
			this.radioButtonInventoryScanner.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonInventoryScanner.ImeMode")));
			this.radioButtonInventoryScanner.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonInventoryScanner.Location")));
			this.radioButtonInventoryScanner.Name = "radioButtonInventoryScanner";
			this.radioButtonInventoryScanner.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonInventoryScanner.RightToLeft")));
			this.radioButtonInventoryScanner.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonInventoryScanner.Size")));
			this.radioButtonInventoryScanner.TabIndex = ((int)(resources.GetObject("radioButtonInventoryScanner.TabIndex")));
			this.radioButtonInventoryScanner.TabStop = true;
			this.radioButtonInventoryScanner.Text = resources.GetString("radioButtonInventoryScanner.Text");
			this.radioButtonInventoryScanner.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonInventoryScanner.TextAlign")));
			this.radioButtonInventoryScanner.Visible = ((bool)(resources.GetObject("radioButtonInventoryScanner.Visible")));
			// 
			// radioButtonStartup
			// 
			this.radioButtonStartup.AccessibleDescription = resources.GetString("radioButtonStartup.AccessibleDescription");
			this.radioButtonStartup.AccessibleName = resources.GetString("radioButtonStartup.AccessibleName");
			this.radioButtonStartup.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonStartup.Anchor")));
			this.radioButtonStartup.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonStartup.Appearance")));
			this.radioButtonStartup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonStartup.BackgroundImage")));
			this.radioButtonStartup.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonStartup.CheckAlign")));
			this.radioButtonStartup.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonStartup.Dock")));
			this.radioButtonStartup.Enabled = ((bool)(resources.GetObject("radioButtonStartup.Enabled")));
			this.radioButtonStartup.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonStartup.FlatStyle")));
			this.radioButtonStartup.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonStartup.Font")));
			this.radioButtonStartup.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonStartup.Image")));
			this.radioButtonStartup.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonStartup.ImageAlign")));
			this.radioButtonStartup.ImageIndex = ((int)(resources.GetObject("radioButtonStartup.ImageIndex")));
			this.radioButtonStartup.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonStartup.ImeMode")));
			this.radioButtonStartup.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonStartup.Location")));
			this.radioButtonStartup.Name = "radioButtonStartup";
			this.radioButtonStartup.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonStartup.RightToLeft")));
			this.radioButtonStartup.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonStartup.Size")));
			this.radioButtonStartup.TabIndex = ((int)(resources.GetObject("radioButtonStartup.TabIndex")));
			this.radioButtonStartup.Text = resources.GetString("radioButtonStartup.Text");
			this.radioButtonStartup.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonStartup.TextAlign")));
			this.radioButtonStartup.Visible = ((bool)(resources.GetObject("radioButtonStartup.Visible")));
			// 
			// labelAutomaticUpdate
			// 
			this.labelAutomaticUpdate.AccessibleDescription = resources.GetString("labelAutomaticUpdate.AccessibleDescription");
			this.labelAutomaticUpdate.AccessibleName = resources.GetString("labelAutomaticUpdate.AccessibleName");
			this.labelAutomaticUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelAutomaticUpdate.Anchor")));
			this.labelAutomaticUpdate.AutoSize = ((bool)(resources.GetObject("labelAutomaticUpdate.AutoSize")));
			this.labelAutomaticUpdate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelAutomaticUpdate.Dock")));
			this.labelAutomaticUpdate.Enabled = ((bool)(resources.GetObject("labelAutomaticUpdate.Enabled")));
			this.labelAutomaticUpdate.Font = ((System.Drawing.Font)(resources.GetObject("labelAutomaticUpdate.Font")));
			this.labelAutomaticUpdate.Image = ((System.Drawing.Image)(resources.GetObject("labelAutomaticUpdate.Image")));
			this.labelAutomaticUpdate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelAutomaticUpdate.ImageAlign")));
			this.labelAutomaticUpdate.ImageIndex = ((int)(resources.GetObject("labelAutomaticUpdate.ImageIndex")));
			this.labelAutomaticUpdate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelAutomaticUpdate.ImeMode")));
			this.labelAutomaticUpdate.Location = ((System.Drawing.Point)(resources.GetObject("labelAutomaticUpdate.Location")));
			this.labelAutomaticUpdate.Name = "labelAutomaticUpdate";
			this.labelAutomaticUpdate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelAutomaticUpdate.RightToLeft")));
			this.labelAutomaticUpdate.Size = ((System.Drawing.Size)(resources.GetObject("labelAutomaticUpdate.Size")));
			this.labelAutomaticUpdate.TabIndex = ((int)(resources.GetObject("labelAutomaticUpdate.TabIndex")));
			this.labelAutomaticUpdate.Text = resources.GetString("labelAutomaticUpdate.Text");
			this.labelAutomaticUpdate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelAutomaticUpdate.TextAlign")));
			this.labelAutomaticUpdate.Visible = ((bool)(resources.GetObject("labelAutomaticUpdate.Visible")));
			// 
			// labelManualUpdate
			// 
			this.labelManualUpdate.AccessibleDescription = resources.GetString("labelManualUpdate.AccessibleDescription");
			this.labelManualUpdate.AccessibleName = resources.GetString("labelManualUpdate.AccessibleName");
			this.labelManualUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelManualUpdate.Anchor")));
			this.labelManualUpdate.AutoSize = ((bool)(resources.GetObject("labelManualUpdate.AutoSize")));
			this.labelManualUpdate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelManualUpdate.Dock")));
			this.labelManualUpdate.Enabled = ((bool)(resources.GetObject("labelManualUpdate.Enabled")));
			this.labelManualUpdate.Font = ((System.Drawing.Font)(resources.GetObject("labelManualUpdate.Font")));
			this.labelManualUpdate.Image = ((System.Drawing.Image)(resources.GetObject("labelManualUpdate.Image")));
			this.labelManualUpdate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelManualUpdate.ImageAlign")));
			this.labelManualUpdate.ImageIndex = ((int)(resources.GetObject("labelManualUpdate.ImageIndex")));
			this.labelManualUpdate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelManualUpdate.ImeMode")));
			this.labelManualUpdate.Location = ((System.Drawing.Point)(resources.GetObject("labelManualUpdate.Location")));
			this.labelManualUpdate.Name = "labelManualUpdate";
			this.labelManualUpdate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelManualUpdate.RightToLeft")));
			this.labelManualUpdate.Size = ((System.Drawing.Size)(resources.GetObject("labelManualUpdate.Size")));
			this.labelManualUpdate.TabIndex = ((int)(resources.GetObject("labelManualUpdate.TabIndex")));
			this.labelManualUpdate.Text = resources.GetString("labelManualUpdate.Text");
			this.labelManualUpdate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelManualUpdate.TextAlign")));
			this.labelManualUpdate.Visible = ((bool)(resources.GetObject("labelManualUpdate.Visible")));
			// 
			// radioButtonAutomaticUpdate
			// 
			this.radioButtonAutomaticUpdate.AccessibleDescription = resources.GetString("radioButtonAutomaticUpdate.AccessibleDescription");
			this.radioButtonAutomaticUpdate.AccessibleName = resources.GetString("radioButtonAutomaticUpdate.AccessibleName");
			this.radioButtonAutomaticUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonAutomaticUpdate.Anchor")));
			this.radioButtonAutomaticUpdate.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonAutomaticUpdate.Appearance")));
			this.radioButtonAutomaticUpdate.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonAutomaticUpdate.BackgroundImage")));
			this.radioButtonAutomaticUpdate.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonAutomaticUpdate.CheckAlign")));
			this.radioButtonAutomaticUpdate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonAutomaticUpdate.Dock")));
			this.radioButtonAutomaticUpdate.Enabled = ((bool)(resources.GetObject("radioButtonAutomaticUpdate.Enabled")));
			this.radioButtonAutomaticUpdate.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonAutomaticUpdate.FlatStyle")));
			this.radioButtonAutomaticUpdate.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonAutomaticUpdate.Font")));
			this.radioButtonAutomaticUpdate.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonAutomaticUpdate.Image")));
			this.radioButtonAutomaticUpdate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonAutomaticUpdate.ImageAlign")));
			this.radioButtonAutomaticUpdate.ImageIndex = ((int)(resources.GetObject("radioButtonAutomaticUpdate.ImageIndex")));
			this.radioButtonAutomaticUpdate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonAutomaticUpdate.ImeMode")));
			this.radioButtonAutomaticUpdate.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonAutomaticUpdate.Location")));
			this.radioButtonAutomaticUpdate.Name = "radioButtonAutomaticUpdate";
			this.radioButtonAutomaticUpdate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonAutomaticUpdate.RightToLeft")));
			this.radioButtonAutomaticUpdate.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonAutomaticUpdate.Size")));
			this.radioButtonAutomaticUpdate.TabIndex = ((int)(resources.GetObject("radioButtonAutomaticUpdate.TabIndex")));
			this.radioButtonAutomaticUpdate.Text = resources.GetString("radioButtonAutomaticUpdate.Text");
			this.radioButtonAutomaticUpdate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonAutomaticUpdate.TextAlign")));
			this.radioButtonAutomaticUpdate.Visible = ((bool)(resources.GetObject("radioButtonAutomaticUpdate.Visible")));
			// 
			// radioButtonManualUpdate
			// 
			this.radioButtonManualUpdate.AccessibleDescription = resources.GetString("radioButtonManualUpdate.AccessibleDescription");
			this.radioButtonManualUpdate.AccessibleName = resources.GetString("radioButtonManualUpdate.AccessibleName");
			this.radioButtonManualUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonManualUpdate.Anchor")));
			this.radioButtonManualUpdate.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonManualUpdate.Appearance")));
			this.radioButtonManualUpdate.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonManualUpdate.BackgroundImage")));
			this.radioButtonManualUpdate.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonManualUpdate.CheckAlign")));
			this.radioButtonManualUpdate.Checked = true;
			this.radioButtonManualUpdate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonManualUpdate.Dock")));
			this.radioButtonManualUpdate.Enabled = ((bool)(resources.GetObject("radioButtonManualUpdate.Enabled")));
			this.radioButtonManualUpdate.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonManualUpdate.FlatStyle")));
			this.radioButtonManualUpdate.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonManualUpdate.Font")));
			this.radioButtonManualUpdate.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonManualUpdate.Image")));
			this.radioButtonManualUpdate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonManualUpdate.ImageAlign")));
			this.radioButtonManualUpdate.ImageIndex = ((int)(resources.GetObject("radioButtonManualUpdate.ImageIndex")));
			this.radioButtonManualUpdate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonManualUpdate.ImeMode")));
			this.radioButtonManualUpdate.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonManualUpdate.Location")));
			this.radioButtonManualUpdate.Name = "radioButtonManualUpdate";
			this.radioButtonManualUpdate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonManualUpdate.RightToLeft")));
			this.radioButtonManualUpdate.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonManualUpdate.Size")));
			this.radioButtonManualUpdate.TabIndex = ((int)(resources.GetObject("radioButtonManualUpdate.TabIndex")));
			this.radioButtonManualUpdate.TabStop = true;
			this.radioButtonManualUpdate.Text = resources.GetString("radioButtonManualUpdate.Text");
			this.radioButtonManualUpdate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonManualUpdate.TextAlign")));
			this.radioButtonManualUpdate.Visible = ((bool)(resources.GetObject("radioButtonManualUpdate.Visible")));
			// 
			// labelInvOnlyUpdateMessage
			// 
			this.labelInvOnlyUpdateMessage.AccessibleDescription = resources.GetString("labelInvOnlyUpdateMessage.AccessibleDescription");
			this.labelInvOnlyUpdateMessage.AccessibleName = resources.GetString("labelInvOnlyUpdateMessage.AccessibleName");
			this.labelInvOnlyUpdateMessage.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelInvOnlyUpdateMessage.Anchor")));
			this.labelInvOnlyUpdateMessage.AutoSize = ((bool)(resources.GetObject("labelInvOnlyUpdateMessage.AutoSize")));
			this.labelInvOnlyUpdateMessage.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelInvOnlyUpdateMessage.Dock")));
			this.labelInvOnlyUpdateMessage.Enabled = ((bool)(resources.GetObject("labelInvOnlyUpdateMessage.Enabled")));
			this.labelInvOnlyUpdateMessage.Font = ((System.Drawing.Font)(resources.GetObject("labelInvOnlyUpdateMessage.Font")));
			this.labelInvOnlyUpdateMessage.Image = ((System.Drawing.Image)(resources.GetObject("labelInvOnlyUpdateMessage.Image")));
			this.labelInvOnlyUpdateMessage.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelInvOnlyUpdateMessage.ImageAlign")));
			this.labelInvOnlyUpdateMessage.ImageIndex = ((int)(resources.GetObject("labelInvOnlyUpdateMessage.ImageIndex")));
			this.labelInvOnlyUpdateMessage.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelInvOnlyUpdateMessage.ImeMode")));
			this.labelInvOnlyUpdateMessage.Location = ((System.Drawing.Point)(resources.GetObject("labelInvOnlyUpdateMessage.Location")));
			this.labelInvOnlyUpdateMessage.Name = "labelInvOnlyUpdateMessage";
			this.labelInvOnlyUpdateMessage.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelInvOnlyUpdateMessage.RightToLeft")));
			this.labelInvOnlyUpdateMessage.Size = ((System.Drawing.Size)(resources.GetObject("labelInvOnlyUpdateMessage.Size")));
			this.labelInvOnlyUpdateMessage.TabIndex = ((int)(resources.GetObject("labelInvOnlyUpdateMessage.TabIndex")));
			this.labelInvOnlyUpdateMessage.Text = resources.GetString("labelInvOnlyUpdateMessage.Text");
			this.labelInvOnlyUpdateMessage.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelInvOnlyUpdateMessage.TextAlign")));
			this.labelInvOnlyUpdateMessage.Visible = ((bool)(resources.GetObject("labelInvOnlyUpdateMessage.Visible")));
			// 
			// CustomDataForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.labelInvOnlyUpdateMessage);
			this.Controls.Add(this.labelAutomaticUpdate);
			this.Controls.Add(this.labelManualUpdate);
			this.Controls.Add(this.radioButtonAutomaticUpdate);
			this.Controls.Add(this.radioButtonManualUpdate);
			this.Controls.Add(this.groupBoxDisplayForm);
			this.Controls.Add(this.TreeList);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "CustomDataForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.groupBoxDisplayForm.ResumeLayout(false);
			this.ResumeLayout(false);
		}		
		#endregion

	}
}
