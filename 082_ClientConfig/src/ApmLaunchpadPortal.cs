/*
 * Windows Forms panel for the client-configuration tree that edits launcher options stored on the
 * panel manager's apmLocalSchedulerDataObject. OnLoad copies the stored values into the check
 * boxes, fills the category combo from a database-backed link source and then selects the stored
 * category. OnOk copies the controls back onto the same object. Each property maps one setting to
 * one control, so the controls are the only state this panel keeps. Two change handlers keep
 * dependent controls in step: docking depends on sizing, and the category combo depends on its
 * check box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using System.Resources;
using System.Reflection;
using LaunchPad;
using LaunchPad.Link.Business;
using LaunchPad.Link.Business.Data;
using LaunchPad.Link.Business.Helpers;
using LaunchPad.Link.Data;


namespace ClientConfig
{
	public class ApmLaunchpadPortal : CustomClientCfgPanelObject
	{
		public bool LaunchPadAllowSizing { get { return checkBoxAllowSizing.Checked; } set { checkBoxAllowSizing.Checked = value; } }
        /// <summary>
        /// The getter is true only when sizing is also checked, so a stored docking value of true
        /// with sizing off is saved back as false; the setter writes the dock box unchanged.
        /// </summary>
        public bool LaunchPadAllowDocking { get { return checkBoxAllowSizing.Checked && checkBoxAllowDock.Checked; } set { checkBoxAllowDock.Checked = value; } }
        public bool LaunchPadShowFavorites { get { return checkBoxAllowFavorites.Checked; } set { checkBoxAllowFavorites.Checked = value; } }
        public bool LaunchPadShowOneTab { get { return checkShowOneTab.Checked; } set { checkShowOneTab.Checked = value; } }
        public bool LaunchPadShowDefaultCategory { get { return checkDefaultCategory.Checked; } set { checkDefaultCategory.Checked = value; } }
        /// <summary>
        /// The getter returns an empty string when nothing is selected, otherwise the selected
        /// item's text. The setter goes through Text on a DropDownList
        /// combo, which can only select an existing item, so Items must be filled first.
        /// </summary>
        public string LaunchPadDefaultCategory { get { return comboCategory.SelectedItem == null ? string.Empty : comboCategory.SelectedItem.ToString(); } set { comboCategory.Text = value; } }

		#region Variables		

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.GroupBox groupBoxIconLocation;
		private System.Windows.Forms.CheckBox checkBoxAllowDock;
		private System.Windows.Forms.CheckBox checkBoxAllowSizing;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxAllowFavorites;
		private System.Windows.Forms.CheckBox checkShowOneTab;
		private System.Windows.Forms.CheckBox checkDefaultCategory;
		private System.Windows.Forms.ComboBox comboCategory;
		#endregion

		#region Constructors
		public ApmLaunchpadPortal()
			: base()
		{
			InitializeComponent();
			// UsePanel is false whenever IsLicenseInventoryOnly returns true.
			base.UsePanel = !ClientConfigPanelObject.IsLicenseInventoryOnly();
			base.component = ComponentType.Launchpad;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Copies every setting to the manager's data object and also stamps it with this panel's
		/// component and the manager itself. Any exception, such as a failed PanelManager cast,
		/// returns false and leaves the earlier fields already
		/// written.
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadAllowSizing = this.LaunchPadAllowSizing;
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadAllowDocking = this.LaunchPadAllowDocking;
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadShowFavorites = this.LaunchPadShowFavorites;
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadShowOneTab = this.LaunchPadShowOneTab;
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadShowDefaultCategory = this.LaunchPadShowDefaultCategory;
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadDefaultCategory = this.LaunchPadDefaultCategory;
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.Component = component;
				((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.Pm = (ClientCfgPanelManager)PanelManager;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}


		public override bool OnLoad()
		{
			if (this.PanelManager != null)
			{
				try
				{
                    // Sizing is written before docking, so if sizing changes, its handler enables
                    // or clears the dock box before the stored docking value is applied.
                    this.LaunchPadAllowSizing = ((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadAllowSizing;
					this.LaunchPadAllowDocking = ((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadAllowDocking;
					checkBoxAllowSizing_CheckedChanged(this, EventArgs.Empty);
					this.LaunchPadShowFavorites = ((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadShowFavorites;
					this.LaunchPadShowOneTab = ((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadShowOneTab;
					this.LaunchPadShowDefaultCategory = ((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadShowDefaultCategory;
					// Setting Checked raises CheckedChanged only when the value changes, so the
					// combo's enabled state is set here directly.
					this.comboCategory.Enabled = this.checkDefaultCategory.Checked;
					// Builds the link source over the database and adds its category list to the
					// combo. This must come before LaunchPadDefaultCategory is set, because the
					// DropDownList can only select an item that is already present.
					ILinkSource ls = ConsoleLinkSource.GetInstance(DataLayer.GetInstance(DataContext.Database), KeyValueWrapper.GetInstance(DataContext.Database));
					this.comboCategory.Items.AddRange(UserList.GetCategoryUserList(ls).Items.ToArray());
					this.LaunchPadDefaultCategory = ((ClientCfgPanelManager)this.PanelManager).apmLocalSchedulerDataObject.LaunchPadDefaultCategory;
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
			else
				return false;
		}

		#endregion



		#region Standard PanelObject Methodss

		/// <summary>
		/// Gets the help id for this panelObject.
		/// </summary>
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get { return HelpIDs.AMT; }
		}

		public override string TreeNodeName
		{
			get
			{
				//load the resource from this components resource manager
				ResourceManager Rm = new ResourceManager("ClientConfig.Resource1", Assembly.GetExecutingAssembly());
				// Looks up the tree label in this assembly's ClientConfig.Resource1 resources on
				// every call.
				return Rm.GetString("LaunchPad.TreeListText");
			}

		}
		#endregion


		#region Windows Code Region

		/// <summary>
		/// Turning sizing off in the UI disables the dock box and unchecks it, so docking cannot
		/// stay on by itself.
		/// </summary>
		private void checkBoxAllowSizing_CheckedChanged(object sender, System.EventArgs e)
		{
			checkBoxAllowDock.Enabled = checkBoxAllowSizing.Checked;
			if (!checkBoxAllowSizing.Checked)
				checkBoxAllowDock.Checked = false;
		}

		private void checkDefaultCategory_CheckedChanged(object sender, EventArgs e)
		{
			this.comboCategory.Enabled = this.checkDefaultCategory.Checked;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Text and layout come from the class's resource file through ApplyResources; only the two
		/// CheckedChanged handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApmLaunchpadPortal));
			this.labelDescription = new System.Windows.Forms.Label();
			this.groupBoxIconLocation = new System.Windows.Forms.GroupBox();
			this.comboCategory = new System.Windows.Forms.ComboBox();
			this.checkDefaultCategory = new System.Windows.Forms.CheckBox();
			this.checkShowOneTab = new System.Windows.Forms.CheckBox();
			this.checkBoxAllowFavorites = new System.Windows.Forms.CheckBox();
			this.checkBoxAllowDock = new System.Windows.Forms.CheckBox();
			this.checkBoxAllowSizing = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxIconLocation.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelDescription
			// 
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.Name = "labelDescription";
			// 
			// groupBoxIconLocation
			// 
			this.groupBoxIconLocation.Controls.Add(this.comboCategory);
			this.groupBoxIconLocation.Controls.Add(this.checkDefaultCategory);
			this.groupBoxIconLocation.Controls.Add(this.checkShowOneTab);
			this.groupBoxIconLocation.Controls.Add(this.checkBoxAllowFavorites);
			this.groupBoxIconLocation.Controls.Add(this.checkBoxAllowDock);
			this.groupBoxIconLocation.Controls.Add(this.checkBoxAllowSizing);
			resources.ApplyResources(this.groupBoxIconLocation, "groupBoxIconLocation");
			this.groupBoxIconLocation.Name = "groupBoxIconLocation";
			this.groupBoxIconLocation.TabStop = false;
			// 
			// comboCategory
			// 
			this.comboCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboCategory.FormattingEnabled = true;
			resources.ApplyResources(this.comboCategory, "comboCategory");
			this.comboCategory.Name = "comboCategory";
			// 
			// checkDefaultCategory
			// 
			resources.ApplyResources(this.checkDefaultCategory, "checkDefaultCategory");
			this.checkDefaultCategory.Name = "checkDefaultCategory";
			this.checkDefaultCategory.UseVisualStyleBackColor = true;
			this.checkDefaultCategory.CheckedChanged += new System.EventHandler(this.checkDefaultCategory_CheckedChanged);
			// 
			// checkShowOneTab
			// 
			resources.ApplyResources(this.checkShowOneTab, "checkShowOneTab");
			this.checkShowOneTab.Name = "checkShowOneTab";
			this.checkShowOneTab.UseVisualStyleBackColor = true;
			// 
			// checkBoxAllowFavorites
			// 
			resources.ApplyResources(this.checkBoxAllowFavorites, "checkBoxAllowFavorites");
			this.checkBoxAllowFavorites.Name = "checkBoxAllowFavorites";
			this.checkBoxAllowFavorites.UseVisualStyleBackColor = true;
			// 
			// checkBoxAllowDock
			// 
			resources.ApplyResources(this.checkBoxAllowDock, "checkBoxAllowDock");
			this.checkBoxAllowDock.Name = "checkBoxAllowDock";
			this.checkBoxAllowDock.UseVisualStyleBackColor = true;
			// 
			// checkBoxAllowSizing
			// 
			resources.ApplyResources(this.checkBoxAllowSizing, "checkBoxAllowSizing");
			this.checkBoxAllowSizing.Name = "checkBoxAllowSizing";
			this.checkBoxAllowSizing.UseVisualStyleBackColor = true;
			this.checkBoxAllowSizing.CheckedChanged += new System.EventHandler(this.checkBoxAllowSizing_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ApmLaunchpadPortal
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.groupBoxIconLocation);
			this.Name = "ApmLaunchpadPortal";
			resources.ApplyResources(this, "$this");
			this.groupBoxIconLocation.ResumeLayout(false);
			this.groupBoxIconLocation.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
		#endregion
	}
}
