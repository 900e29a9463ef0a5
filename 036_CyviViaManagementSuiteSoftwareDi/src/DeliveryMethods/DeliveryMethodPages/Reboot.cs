/*
 * Settings page with three radio buttons in a group box for choosing when target machines reboot
 * after installation. OnLoad first localizes the texts, then checks the button that matches the
 * RebootOption held by the page's DeliveryMethodManager; OnOk writes the checked button back to
 * that property. Both write a trace line and return false if anything throws, including when
 * PanelManager is not a DeliveryMethodManager and the cast gives null.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Help;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	/// <summary>
	/// Summary description for Reboot.
	/// </summary>
	[DesignerCategory("UserControl")]
	public class Reboot : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private System.Windows.Forms.Label rebootOptionsLabel;
		private System.Windows.Forms.RadioButton neverRebootRadioButton;
		private System.Windows.Forms.RadioButton rebootIfNeededRadioButton;
		private System.Windows.Forms.RadioButton alwayRebootRadioButton;
		private System.Windows.Forms.GroupBox rebootOptionGroup;
		private System.Windows.Forms.GroupBox groupBox1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Reboot()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Reboot));
			this.rebootOptionsLabel = new System.Windows.Forms.Label();
			this.neverRebootRadioButton = new System.Windows.Forms.RadioButton();
			this.rebootIfNeededRadioButton = new System.Windows.Forms.RadioButton();
			this.alwayRebootRadioButton = new System.Windows.Forms.RadioButton();
			this.rebootOptionGroup = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rebootOptionGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// rebootOptionsLabel
			// 
			this.rebootOptionsLabel.AccessibleDescription = resources.GetString("rebootOptionsLabel.AccessibleDescription");
			this.rebootOptionsLabel.AccessibleName = resources.GetString("rebootOptionsLabel.AccessibleName");
			this.rebootOptionsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rebootOptionsLabel.Anchor")));
			this.rebootOptionsLabel.AutoSize = ((bool)(resources.GetObject("rebootOptionsLabel.AutoSize")));
			this.rebootOptionsLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rebootOptionsLabel.Dock")));
			this.rebootOptionsLabel.Enabled = ((bool)(resources.GetObject("rebootOptionsLabel.Enabled")));
			this.rebootOptionsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rebootOptionsLabel.Font = ((System.Drawing.Font)(resources.GetObject("rebootOptionsLabel.Font")));
			this.rebootOptionsLabel.Image = ((System.Drawing.Image)(resources.GetObject("rebootOptionsLabel.Image")));
			this.rebootOptionsLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rebootOptionsLabel.ImageAlign")));
			this.rebootOptionsLabel.ImageIndex = ((int)(resources.GetObject("rebootOptionsLabel.ImageIndex")));
            this.rebootOptionsLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rebootOptionsLabel.ImeMode")));
			this.rebootOptionsLabel.Location = ((System.Drawing.Point)(resources.GetObject("rebootOptionsLabel.Location")));
			this.rebootOptionsLabel.Name = "rebootOptionsLabel";
			this.rebootOptionsLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rebootOptionsLabel.RightToLeft")));
			this.rebootOptionsLabel.Size = ((System.Drawing.Size)(resources.GetObject("rebootOptionsLabel.Size")));
			this.rebootOptionsLabel.TabIndex = ((int)(resources.GetObject("rebootOptionsLabel.TabIndex")));
			this.rebootOptionsLabel.Text = resources.GetString("rebootOptionsLabel.Text");
			this.rebootOptionsLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rebootOptionsLabel.TextAlign")));
			this.rebootOptionsLabel.Visible = ((bool)(resources.GetObject("rebootOptionsLabel.Visible")));
			// 
			// neverRebootRadioButton
			// 
			this.neverRebootRadioButton.AccessibleDescription = resources.GetString("neverRebootRadioButton.AccessibleDescription");
			this.neverRebootRadioButton.AccessibleName = resources.GetString("neverRebootRadioButton.AccessibleName");
			this.neverRebootRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("neverRebootRadioButton.Anchor")));
			this.neverRebootRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("neverRebootRadioButton.Appearance")));
			this.neverRebootRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("neverRebootRadioButton.BackgroundImage")));
			this.neverRebootRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("neverRebootRadioButton.CheckAlign")));
			this.neverRebootRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("neverRebootRadioButton.Dock")));
			this.neverRebootRadioButton.Enabled = ((bool)(resources.GetObject("neverRebootRadioButton.Enabled")));
			this.neverRebootRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("neverRebootRadioButton.FlatStyle")));
			this.neverRebootRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("neverRebootRadioButton.Font")));
			this.neverRebootRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("neverRebootRadioButton.Image")));
			this.neverRebootRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("neverRebootRadioButton.ImageAlign")));
			this.neverRebootRadioButton.ImageIndex = ((int)(resources.GetObject("neverRebootRadioButton.ImageIndex")));
			this.neverRebootRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("neverRebootRadioButton.ImeMode")));
			this.neverRebootRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("neverRebootRadioButton.Location")));
			this.neverRebootRadioButton.Name = "neverRebootRadioButton";
			this.neverRebootRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("neverRebootRadioButton.RightToLeft")));
			this.neverRebootRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("neverRebootRadioButton.Size")));
			this.neverRebootRadioButton.TabIndex = ((int)(resources.GetObject("neverRebootRadioButton.TabIndex")));
			this.neverRebootRadioButton.Text = resources.GetString("neverRebootRadioButton.Text");
			this.neverRebootRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("neverRebootRadioButton.TextAlign")));
			this.neverRebootRadioButton.Visible = ((bool)(resources.GetObject("neverRebootRadioButton.Visible")));
			// 
			// rebootIfNeededRadioButton
			// 
			this.rebootIfNeededRadioButton.AccessibleDescription = resources.GetString("rebootIfNeededRadioButton.AccessibleDescription");
			this.rebootIfNeededRadioButton.AccessibleName = resources.GetString("rebootIfNeededRadioButton.AccessibleName");
			this.rebootIfNeededRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rebootIfNeededRadioButton.Anchor")));
			this.rebootIfNeededRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("rebootIfNeededRadioButton.Appearance")));
			this.rebootIfNeededRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rebootIfNeededRadioButton.BackgroundImage")));
			this.rebootIfNeededRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rebootIfNeededRadioButton.CheckAlign")));
			this.rebootIfNeededRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rebootIfNeededRadioButton.Dock")));
			this.rebootIfNeededRadioButton.Enabled = ((bool)(resources.GetObject("rebootIfNeededRadioButton.Enabled")));
			this.rebootIfNeededRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("rebootIfNeededRadioButton.FlatStyle")));
			this.rebootIfNeededRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("rebootIfNeededRadioButton.Font")));
			this.rebootIfNeededRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("rebootIfNeededRadioButton.Image")));
			this.rebootIfNeededRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rebootIfNeededRadioButton.ImageAlign")));
			this.rebootIfNeededRadioButton.ImageIndex = ((int)(resources.GetObject("rebootIfNeededRadioButton.ImageIndex")));
			this.rebootIfNeededRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rebootIfNeededRadioButton.ImeMode")));
			this.rebootIfNeededRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("rebootIfNeededRadioButton.Location")));
			this.rebootIfNeededRadioButton.Name = "rebootIfNeededRadioButton";
			this.rebootIfNeededRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rebootIfNeededRadioButton.RightToLeft")));
			this.rebootIfNeededRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("rebootIfNeededRadioButton.Size")));
			this.rebootIfNeededRadioButton.TabIndex = ((int)(resources.GetObject("rebootIfNeededRadioButton.TabIndex")));
			this.rebootIfNeededRadioButton.Text = resources.GetString("rebootIfNeededRadioButton.Text");
			this.rebootIfNeededRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("rebootIfNeededRadioButton.TextAlign")));
			this.rebootIfNeededRadioButton.Visible = ((bool)(resources.GetObject("rebootIfNeededRadioButton.Visible")));
			// 
			// alwayRebootRadioButton
			// 
			this.alwayRebootRadioButton.AccessibleDescription = resources.GetString("alwayRebootRadioButton.AccessibleDescription");
			this.alwayRebootRadioButton.AccessibleName = resources.GetString("alwayRebootRadioButton.AccessibleName");
			this.alwayRebootRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("alwayRebootRadioButton.Anchor")));
			this.alwayRebootRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("alwayRebootRadioButton.Appearance")));
			this.alwayRebootRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("alwayRebootRadioButton.BackgroundImage")));
			this.alwayRebootRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("alwayRebootRadioButton.CheckAlign")));
			this.alwayRebootRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("alwayRebootRadioButton.Dock")));
			this.alwayRebootRadioButton.Enabled = ((bool)(resources.GetObject("alwayRebootRadioButton.Enabled")));
			this.alwayRebootRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("alwayRebootRadioButton.FlatStyle")));
			this.alwayRebootRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("alwayRebootRadioButton.Font")));
			this.alwayRebootRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("alwayRebootRadioButton.Image")));
			this.alwayRebootRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("alwayRebootRadioButton.ImageAlign")));
			this.alwayRebootRadioButton.ImageIndex = ((int)(resources.GetObject("alwayRebootRadioButton.ImageIndex")));
			this.alwayRebootRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("alwayRebootRadioButton.ImeMode")));
			this.alwayRebootRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("alwayRebootRadioButton.Location")));
			this.alwayRebootRadioButton.Name = "alwayRebootRadioButton";
			this.alwayRebootRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("alwayRebootRadioButton.RightToLeft")));
			this.alwayRebootRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("alwayRebootRadioButton.Size")));
			this.alwayRebootRadioButton.TabIndex = ((int)(resources.GetObject("alwayRebootRadioButton.TabIndex")));
			this.alwayRebootRadioButton.Text = resources.GetString("alwayRebootRadioButton.Text");
			this.alwayRebootRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("alwayRebootRadioButton.TextAlign")));
			this.alwayRebootRadioButton.Visible = ((bool)(resources.GetObject("alwayRebootRadioButton.Visible")));
			// 
			// rebootOptionGroup
			// 
			this.rebootOptionGroup.AccessibleDescription = resources.GetString("rebootOptionGroup.AccessibleDescription");
			this.rebootOptionGroup.AccessibleName = resources.GetString("rebootOptionGroup.AccessibleName");
			this.rebootOptionGroup.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("rebootOptionGroup.Anchor")));
			this.rebootOptionGroup.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("rebootOptionGroup.BackgroundImage")));
			this.rebootOptionGroup.Controls.Add(this.alwayRebootRadioButton);
			this.rebootOptionGroup.Controls.Add(this.rebootIfNeededRadioButton);
			this.rebootOptionGroup.Controls.Add(this.neverRebootRadioButton);
			this.rebootOptionGroup.Controls.Add(this.rebootOptionsLabel);
			this.rebootOptionGroup.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("rebootOptionGroup.Dock")));
			this.rebootOptionGroup.Enabled = ((bool)(resources.GetObject("rebootOptionGroup.Enabled")));
			this.rebootOptionGroup.Font = ((System.Drawing.Font)(resources.GetObject("rebootOptionGroup.Font")));
			this.rebootOptionGroup.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("rebootOptionGroup.ImeMode")));
			this.rebootOptionGroup.Location = ((System.Drawing.Point)(resources.GetObject("rebootOptionGroup.Location")));
			this.rebootOptionGroup.Name = "rebootOptionGroup";
			this.rebootOptionGroup.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("rebootOptionGroup.RightToLeft")));
			this.rebootOptionGroup.Size = ((System.Drawing.Size)(resources.GetObject("rebootOptionGroup.Size")));
			this.rebootOptionGroup.TabIndex = ((int)(resources.GetObject("rebootOptionGroup.TabIndex")));
			this.rebootOptionGroup.TabStop = false;
			this.rebootOptionGroup.Text = resources.GetString("rebootOptionGroup.Text");
			this.rebootOptionGroup.Visible = ((bool)(resources.GetObject("rebootOptionGroup.Visible")));
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = resources.GetString("groupBox1.AccessibleDescription");
			this.groupBox1.AccessibleName = resources.GetString("groupBox1.AccessibleName");
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox1.Anchor")));
			this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
			this.groupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox1.Dock")));
			this.groupBox1.Enabled = ((bool)(resources.GetObject("groupBox1.Enabled")));
			this.groupBox1.Font = ((System.Drawing.Font)(resources.GetObject("groupBox1.Font")));
			this.groupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox1.ImeMode")));
			this.groupBox1.Location = ((System.Drawing.Point)(resources.GetObject("groupBox1.Location")));
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox1.RightToLeft")));
			this.groupBox1.Size = ((System.Drawing.Size)(resources.GetObject("groupBox1.Size")));
			this.groupBox1.TabIndex = ((int)(resources.GetObject("groupBox1.TabIndex")));
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = resources.GetString("groupBox1.Text");
			this.groupBox1.Visible = ((bool)(resources.GetObject("groupBox1.Visible")));
			// 
			// Reboot
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.rebootOptionGroup);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "Reboot";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.rebootOptionGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// Replaces the resource texts with L10n strings; OnLoad calls it before any option is
		/// checked.
		/// </summary>
		protected void LocalizeComponent()
		{
			string rebootOptions = L10n.GetString("Label.RebootOptions");
			int colon;

			// Strip off any trailing ":" since the label seems to want to add that itself.
			colon = rebootOptions.LastIndexOf(':');
			// Cuts only a colon at the very end, so "Reboot options:" becomes "Reboot options", and
			// "A: b:" becomes "A: b".
			if (colon >= 0 && colon == rebootOptions.Length - 1) rebootOptionGroup.Text = rebootOptions.Substring(0,colon);
			else rebootOptionGroup.Text = rebootOptions;

            rebootOptionsLabel.Text = L10n.GetString("DeliveryMethodPages.Reboot");
			neverRebootRadioButton.Text = L10n.GetString("Button.NeverReboot"); 
			rebootIfNeededRadioButton.Text = L10n.GetString("Button.RebootIfNeeded"); 
			alwayRebootRadioButton.Text = L10n.GetString("Button.AlwaysReboot");    
		}

		#region IPanelObject Members

		public override bool OnOk()
		{
			try
			{
				DeliveryMethodManager manager = PanelManager as DeliveryMethodManager;

				// Never and always are tested directly; anything else, including no button
				// checked, is stored as ONLY_IF_REQUIRED.
				if(neverRebootRadioButton.Checked)
					manager.RebootOption = REBOOT_OPTIONS.NEVER;
				else if(alwayRebootRadioButton.Checked)
					manager.RebootOption = REBOOT_OPTIONS.ALWAYS;
				else
					manager.RebootOption = REBOOT_OPTIONS.ONLY_IF_REQUIRED;

				return true;
			}
			catch(Exception ex)
			{
				// A failure is only traced, and returning false tells the caller the option was
				// not stored.
				Trace.WriteLine("Exception storing " + ToString() + " options " + ex.Message  );
				return false;
			}
		}

		public override bool OnLoad()
		{
			try
			{
				LocalizeComponent();
				
				DeliveryMethodManager manager = PanelManager as DeliveryMethodManager;

				// Each case sets all three buttons, so exactly one ends up checked; an unknown
				// option value falls to the default and shows as reboot-if-needed.
				switch(manager.RebootOption)
				{
					case REBOOT_OPTIONS.ALWAYS:
						rebootIfNeededRadioButton.Checked = false;
						alwayRebootRadioButton.Checked = true;
						neverRebootRadioButton.Checked = false;
						break;
					case REBOOT_OPTIONS.NEVER:
						rebootIfNeededRadioButton.Checked = false;
						alwayRebootRadioButton.Checked = false;
						neverRebootRadioButton.Checked = true;
						break;
					case REBOOT_OPTIONS.ONLY_IF_REQUIRED:
					default:
						rebootIfNeededRadioButton.Checked = true;
						alwayRebootRadioButton.Checked = false;
						neverRebootRadioButton.Checked = false;
						break;
				}

				return true;
			}
			catch(Exception ex)
			{
				Trace.WriteLine("Exception loading " + ToString() + " options " + ex.Message  );
				return false;
			}
		}

		#endregion

		#region IPanelTreeInterface Members

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.DeliveryHelpPages;
			}
		}

		public override string TreeNodeName
		{
			get
			{
				// The tree label is looked up on every access, so it follows the current L10n
				// strings.
				return L10n.GetString("DeliveryPages.Reboot");
			}
		}

		#endregion
	}
}
