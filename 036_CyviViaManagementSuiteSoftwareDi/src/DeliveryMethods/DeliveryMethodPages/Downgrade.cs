/*
 * Provides a property page with two radio-button pairs that choose, for the OS and for the client,
 * whether a delivery method downgrades or fails when a feature is unsupported. OnLoad localizes
 * the captions and copies the manager's two flags into the buttons. OnOk writes the downgrade
 * buttons' states back to the manager. Both methods catch any exception, trace it and return
 * false. This lets the hosting panel treat a missing or wrong manager as a failed step rather than
 * a crash.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.PanelObjectInterface;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;


namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	/// <summary>
	/// Summary description for Downgrade.
	/// </summary>
	[ DesignerCategory( "UserControl" ) ]
	public class Downgrade : PanelObject
	{
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.GroupBox osDowngradeGroupBox;
		private System.Windows.Forms.RadioButton osDowgradeRadioButton;
		private System.Windows.Forms.RadioButton osFailRadioButton;
		private System.Windows.Forms.GroupBox clientDowngradeGroupBox;
		private System.Windows.Forms.RadioButton clientDowngradeRadioButton;
		private System.Windows.Forms.RadioButton clientFailRadioButton;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Downgrade()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Downgrade));
			 
			this.helpLabel = new System.Windows.Forms.Label();
			this.osDowngradeGroupBox = new System.Windows.Forms.GroupBox();
			this.osFailRadioButton = new System.Windows.Forms.RadioButton();
			this.osDowgradeRadioButton = new System.Windows.Forms.RadioButton();
			this.clientDowngradeGroupBox = new System.Windows.Forms.GroupBox();
			this.clientFailRadioButton = new System.Windows.Forms.RadioButton();
			this.clientDowngradeRadioButton = new System.Windows.Forms.RadioButton();
			this.osDowngradeGroupBox.SuspendLayout();
			this.clientDowngradeGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpLabel
			// 
			this.helpLabel.AccessibleDescription = resources.GetString("helpLabel.AccessibleDescription");
			this.helpLabel.AccessibleName = resources.GetString("helpLabel.AccessibleName");
			this.helpLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("helpLabel.Anchor")));
			this.helpLabel.AutoSize = ((bool)(resources.GetObject("helpLabel.AutoSize")));
			this.helpLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("helpLabel.Dock")));
			this.helpLabel.Enabled = ((bool)(resources.GetObject("helpLabel.Enabled")));
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.helpLabel.Font = ((System.Drawing.Font)(resources.GetObject("helpLabel.Font")));
			this.helpLabel.Image = ((System.Drawing.Image)(resources.GetObject("helpLabel.Image")));
			this.helpLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.ImageAlign")));
			this.helpLabel.ImageIndex = ((int)(resources.GetObject("helpLabel.ImageIndex")));
			this.helpLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("helpLabel.ImeMode")));
			this.helpLabel.Location = ((System.Drawing.Point)(resources.GetObject("helpLabel.Location")));
			this.helpLabel.Name = "helpLabel";
			this.helpLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("helpLabel.RightToLeft")));
			this.helpLabel.Size = ((System.Drawing.Size)(resources.GetObject("helpLabel.Size")));
			this.helpLabel.TabIndex = ((int)(resources.GetObject("helpLabel.TabIndex")));
			this.helpLabel.Text = resources.GetString("helpLabel.Text");
			this.helpLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("helpLabel.TextAlign")));
			this.helpLabel.Visible = ((bool)(resources.GetObject("helpLabel.Visible")));
			// 
			// osDowngradeGroupBox
			// 
			this.osDowngradeGroupBox.AccessibleDescription = resources.GetString("osDowngradeGroupBox.AccessibleDescription");
			this.osDowngradeGroupBox.AccessibleName = resources.GetString("osDowngradeGroupBox.AccessibleName");
			this.osDowngradeGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("osDowngradeGroupBox.Anchor")));
			this.osDowngradeGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("osDowngradeGroupBox.BackgroundImage")));
			this.osDowngradeGroupBox.Controls.Add(this.osFailRadioButton);
			this.osDowngradeGroupBox.Controls.Add(this.osDowgradeRadioButton);
			this.osDowngradeGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("osDowngradeGroupBox.Dock")));
			this.osDowngradeGroupBox.Enabled = ((bool)(resources.GetObject("osDowngradeGroupBox.Enabled")));
			this.osDowngradeGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.osDowngradeGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("osDowngradeGroupBox.Font")));
			this.osDowngradeGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("osDowngradeGroupBox.ImeMode")));
			this.osDowngradeGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("osDowngradeGroupBox.Location")));
			this.osDowngradeGroupBox.Name = "osDowngradeGroupBox";
			this.osDowngradeGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("osDowngradeGroupBox.RightToLeft")));
			this.osDowngradeGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("osDowngradeGroupBox.Size")));
			this.osDowngradeGroupBox.TabIndex = ((int)(resources.GetObject("osDowngradeGroupBox.TabIndex")));
			this.osDowngradeGroupBox.TabStop = false;
			this.osDowngradeGroupBox.Text = resources.GetString("osDowngradeGroupBox.Text");
			this.osDowngradeGroupBox.Visible = ((bool)(resources.GetObject("osDowngradeGroupBox.Visible")));
			// 
			// osFailRadioButton
			// 
			this.osFailRadioButton.AccessibleDescription = resources.GetString("osFailRadioButton.AccessibleDescription");
			this.osFailRadioButton.AccessibleName = resources.GetString("osFailRadioButton.AccessibleName");
			this.osFailRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("osFailRadioButton.Anchor")));
			this.osFailRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("osFailRadioButton.Appearance")));
			this.osFailRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("osFailRadioButton.BackgroundImage")));
			this.osFailRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("osFailRadioButton.CheckAlign")));
			this.osFailRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("osFailRadioButton.Dock")));
			this.osFailRadioButton.Enabled = ((bool)(resources.GetObject("osFailRadioButton.Enabled")));
			this.osFailRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("osFailRadioButton.FlatStyle")));
			this.osFailRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("osFailRadioButton.Font")));
			this.osFailRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("osFailRadioButton.Image")));
			this.osFailRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("osFailRadioButton.ImageAlign")));
			this.osFailRadioButton.ImageIndex = ((int)(resources.GetObject("osFailRadioButton.ImageIndex")));
			this.osFailRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("osFailRadioButton.ImeMode")));
			this.osFailRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("osFailRadioButton.Location")));
			this.osFailRadioButton.Name = "osFailRadioButton";
			this.osFailRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("osFailRadioButton.RightToLeft")));
			this.osFailRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("osFailRadioButton.Size")));
			this.osFailRadioButton.TabIndex = ((int)(resources.GetObject("osFailRadioButton.TabIndex")));
			this.osFailRadioButton.Text = resources.GetString("osFailRadioButton.Text");
			this.osFailRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("osFailRadioButton.TextAlign")));
			this.osFailRadioButton.Visible = ((bool)(resources.GetObject("osFailRadioButton.Visible")));
			// 
			// osDowgradeRadioButton
			// 
			this.osDowgradeRadioButton.AccessibleDescription = resources.GetString("osDowgradeRadioButton.AccessibleDescription");
			this.osDowgradeRadioButton.AccessibleName = resources.GetString("osDowgradeRadioButton.AccessibleName");
			this.osDowgradeRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("osDowgradeRadioButton.Anchor")));
			this.osDowgradeRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("osDowgradeRadioButton.Appearance")));
			this.osDowgradeRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("osDowgradeRadioButton.BackgroundImage")));
			this.osDowgradeRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("osDowgradeRadioButton.CheckAlign")));
			this.osDowgradeRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("osDowgradeRadioButton.Dock")));
			this.osDowgradeRadioButton.Enabled = ((bool)(resources.GetObject("osDowgradeRadioButton.Enabled")));
			this.osDowgradeRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("osDowgradeRadioButton.FlatStyle")));
			this.osDowgradeRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("osDowgradeRadioButton.Font")));
			this.osDowgradeRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("osDowgradeRadioButton.Image")));
			this.osDowgradeRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("osDowgradeRadioButton.ImageAlign")));
			this.osDowgradeRadioButton.ImageIndex = ((int)(resources.GetObject("osDowgradeRadioButton.ImageIndex")));
			this.osDowgradeRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("osDowgradeRadioButton.ImeMode")));
			this.osDowgradeRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("osDowgradeRadioButton.Location")));
			this.osDowgradeRadioButton.Name = "osDowgradeRadioButton";
			this.osDowgradeRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("osDowgradeRadioButton.RightToLeft")));
			this.osDowgradeRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("osDowgradeRadioButton.Size")));
			this.osDowgradeRadioButton.TabIndex = ((int)(resources.GetObject("osDowgradeRadioButton.TabIndex")));
			this.osDowgradeRadioButton.Text = resources.GetString("osDowgradeRadioButton.Text");
			this.osDowgradeRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("osDowgradeRadioButton.TextAlign")));
			this.osDowgradeRadioButton.Visible = ((bool)(resources.GetObject("osDowgradeRadioButton.Visible")));
			// 
			// clientDowngradeGroupBox
			// 
			this.clientDowngradeGroupBox.AccessibleDescription = resources.GetString("clientDowngradeGroupBox.AccessibleDescription");
			this.clientDowngradeGroupBox.AccessibleName = resources.GetString("clientDowngradeGroupBox.AccessibleName");
			this.clientDowngradeGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("clientDowngradeGroupBox.Anchor")));
			this.clientDowngradeGroupBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("clientDowngradeGroupBox.BackgroundImage")));
			this.clientDowngradeGroupBox.Controls.Add(this.clientFailRadioButton);
			this.clientDowngradeGroupBox.Controls.Add(this.clientDowngradeRadioButton);
			this.clientDowngradeGroupBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("clientDowngradeGroupBox.Dock")));
			this.clientDowngradeGroupBox.Enabled = ((bool)(resources.GetObject("clientDowngradeGroupBox.Enabled")));
			this.clientDowngradeGroupBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.clientDowngradeGroupBox.Font = ((System.Drawing.Font)(resources.GetObject("clientDowngradeGroupBox.Font")));
			this.clientDowngradeGroupBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("clientDowngradeGroupBox.ImeMode")));
			this.clientDowngradeGroupBox.Location = ((System.Drawing.Point)(resources.GetObject("clientDowngradeGroupBox.Location")));
			this.clientDowngradeGroupBox.Name = "clientDowngradeGroupBox";
			this.clientDowngradeGroupBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("clientDowngradeGroupBox.RightToLeft")));
			this.clientDowngradeGroupBox.Size = ((System.Drawing.Size)(resources.GetObject("clientDowngradeGroupBox.Size")));
			this.clientDowngradeGroupBox.TabIndex = ((int)(resources.GetObject("clientDowngradeGroupBox.TabIndex")));
			this.clientDowngradeGroupBox.TabStop = false;
			this.clientDowngradeGroupBox.Text = resources.GetString("clientDowngradeGroupBox.Text");
			this.clientDowngradeGroupBox.Visible = ((bool)(resources.GetObject("clientDowngradeGroupBox.Visible")));
			// 
			// clientFailRadioButton
			// 
			this.clientFailRadioButton.AccessibleDescription = resources.GetString("clientFailRadioButton.AccessibleDescription");
			this.clientFailRadioButton.AccessibleName = resources.GetString("clientFailRadioButton.AccessibleName");
			this.clientFailRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("clientFailRadioButton.Anchor")));
			this.clientFailRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("clientFailRadioButton.Appearance")));
			this.clientFailRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("clientFailRadioButton.BackgroundImage")));
			this.clientFailRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("clientFailRadioButton.CheckAlign")));
			this.clientFailRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("clientFailRadioButton.Dock")));
			this.clientFailRadioButton.Enabled = ((bool)(resources.GetObject("clientFailRadioButton.Enabled")));
			this.clientFailRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("clientFailRadioButton.FlatStyle")));
			this.clientFailRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("clientFailRadioButton.Font")));
			this.clientFailRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("clientFailRadioButton.Image")));
			this.clientFailRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("clientFailRadioButton.ImageAlign")));
			this.clientFailRadioButton.ImageIndex = ((int)(resources.GetObject("clientFailRadioButton.ImageIndex")));
			this.clientFailRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("clientFailRadioButton.ImeMode")));
			this.clientFailRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("clientFailRadioButton.Location")));
			this.clientFailRadioButton.Name = "clientFailRadioButton";
			this.clientFailRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("clientFailRadioButton.RightToLeft")));
			this.clientFailRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("clientFailRadioButton.Size")));
			this.clientFailRadioButton.TabIndex = ((int)(resources.GetObject("clientFailRadioButton.TabIndex")));
			this.clientFailRadioButton.Text = resources.GetString("clientFailRadioButton.Text");
			this.clientFailRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("clientFailRadioButton.TextAlign")));
			this.clientFailRadioButton.Visible = ((bool)(resources.GetObject("clientFailRadioButton.Visible")));
			// 
			// clientDowngradeRadioButton
			// 
			this.clientDowngradeRadioButton.AccessibleDescription = resources.GetString("clientDowngradeRadioButton.AccessibleDescription");
			this.clientDowngradeRadioButton.AccessibleName = resources.GetString("clientDowngradeRadioButton.AccessibleName");
			this.clientDowngradeRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("clientDowngradeRadioButton.Anchor")));
			this.clientDowngradeRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("clientDowngradeRadioButton.Appearance")));
			this.clientDowngradeRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("clientDowngradeRadioButton.BackgroundImage")));
			this.clientDowngradeRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("clientDowngradeRadioButton.CheckAlign")));
			this.clientDowngradeRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("clientDowngradeRadioButton.Dock")));
			this.clientDowngradeRadioButton.Enabled = ((bool)(resources.GetObject("clientDowngradeRadioButton.Enabled")));
			this.clientDowngradeRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("clientDowngradeRadioButton.FlatStyle")));
			this.clientDowngradeRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("clientDowngradeRadioButton.Font")));
			this.clientDowngradeRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("clientDowngradeRadioButton.Image")));
			this.clientDowngradeRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("clientDowngradeRadioButton.ImageAlign")));
			this.clientDowngradeRadioButton.ImageIndex = ((int)(resources.GetObject("clientDowngradeRadioButton.ImageIndex")));
			this.clientDowngradeRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("clientDowngradeRadioButton.ImeMode")));
			this.clientDowngradeRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("clientDowngradeRadioButton.Location")));
			this.clientDowngradeRadioButton.Name = "clientDowngradeRadioButton";
			this.clientDowngradeRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("clientDowngradeRadioButton.RightToLeft")));
			this.clientDowngradeRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("clientDowngradeRadioButton.Size")));
			this.clientDowngradeRadioButton.TabIndex = ((int)(resources.GetObject("clientDowngradeRadioButton.TabIndex")));
			this.clientDowngradeRadioButton.Text = resources.GetString("clientDowngradeRadioButton.Text");
			this.clientDowngradeRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("clientDowngradeRadioButton.TextAlign")));
			this.clientDowngradeRadioButton.Visible = ((bool)(resources.GetObject("clientDowngradeRadioButton.Visible")));
			// 
			// Downgrade
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.clientDowngradeGroupBox);
			this.Controls.Add(this.osDowngradeGroupBox);
			this.Controls.Add(this.helpLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "Downgrade";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.osDowngradeGroupBox.ResumeLayout(false);
			this.clientDowngradeGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Overwrites the captions loaded from the resource file with L10n strings; OnLoad calls
		/// this every time the page loads.
		/// </summary>
		protected void LocalizeComponent()
		{
			osDowngradeGroupBox.Text = Business.L10n.GetString("GroupBox.OSDowngradeOptions");
			osDowgradeRadioButton.Text = Business.L10n.GetString("RadioButton.OSDowgradeFeatures");
			osFailRadioButton.Text = Business.L10n.GetString("RadioButton.OSFaileIfNotSupported");
			clientDowngradeGroupBox.Text = Business.L10n.GetString("GroupBox.ClientDowngradeOptions");
			clientDowngradeRadioButton.Text = Business.L10n.GetString("RadioButton.ClientDowgradeFeatures");
			clientFailRadioButton.Text = Business.L10n.GetString("RadioButton.ClientFailIfNotSupported");
			helpLabel.Text = Business.L10n.GetString("HelpLabel.Downgrade");
		}

		#region PanObject Overrides
	
		/// <summary>
		/// Only the downgrade buttons are read, because each fail button is the other choice in its
		/// group; so an unchecked downgrade button stores false. If PanelManager is not a
		/// DeliveryMethodManager, the cast yields null and the resulting exception is traced and
		/// returned as false.
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				DeliveryMethodManager mgr = PanelManager as DeliveryMethodManager;
				mgr.OSDowngrade = osDowgradeRadioButton.Checked;
				mgr.ClientDowngrade = clientDowngradeRadioButton.Checked;
				return true;
			}
			catch(Exception e)
			{
				Trace.WriteLine("Exception storing " + this.ToString() + " options " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Each pair is set to exact complements so one button per group is checked; for example,
		/// OSDowngrade false checks osFailRadioButton and clears osDowgradeRadioButton.
		/// </summary>
		public override bool OnLoad()
		{
			try
			{
				LocalizeComponent();
				DeliveryMethodManager mgr = PanelManager as DeliveryMethodManager;
				osDowgradeRadioButton.Checked = mgr.OSDowngrade;
				osFailRadioButton.Checked = !mgr.OSDowngrade;
				clientDowngradeRadioButton.Checked = mgr.ClientDowngrade;
				clientFailRadioButton.Checked = !mgr.ClientDowngrade;
				return true;
			}
			catch(Exception e)
			{
				Trace.WriteLine("Exception loading " + this.ToString() + " options " + e.Message);
				return false;
			}
		}
		#endregion
		
		/// <summary> 
		/// Help page to use when the help button is pressed
		/// </summary>
		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.DeliveryMethodDowngrade;
			}
		}
		/// <summary>
		/// Tree node name for this panel page
		/// </summary>
		public override string TreeNodeName
		{
			get
			{
				// The caption is fetched from L10n on every read, so it follows the current
				// localization.
				return L10n.GetString("DeliveryPages.Downgrade");
			}
		}
	}

}
