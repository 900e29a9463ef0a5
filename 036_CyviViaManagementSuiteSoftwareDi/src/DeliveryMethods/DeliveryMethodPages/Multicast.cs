/*
 * A settings page where the administrator picks multicast, run from source or neither, and stores
 * the choice as two flags on the owning DeliveryMethodManager. OnLoad first localizes the texts,
 * then sets a default and disables buttons based on the manager's Type, then restores the saved
 * flags. OnOk writes the radio state back to the manager. Toggling the run-from-source button also
 * updates the manager's EnablePeerDownloadOnly right away, before OnOk.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.ComponentModel;
	using CyviVia.ManagementSuite.WinConsole;
	using CyviVia.ManagementSuite.WinConsole.Help;
	using CyviVia.ManagementSuite.SoftwareDistribution.Business;
	using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages;
	using CyviVia.ManagementSuite.PanelObjectInterface;

	/// <summary>
	/// Summary description for Multicast.
	/// </summary>
	[DesignerCategory("UserControl")]
	public class Multicast : PanelObject
	{
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.Label multicastLabel;
		private System.Windows.Forms.PictureBox tipPictureBox;
		private System.Windows.Forms.Label tipLabel;
		private System.Windows.Forms.RadioButton useMulticastRadioButton;
		private System.Windows.Forms.RadioButton useRunFromSourceRadioButton;
		private System.Windows.Forms.RadioButton useNothingRadioButton;
		private System.Windows.Forms.Label runFromSourceLabel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Multicast()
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

		/// <summary>
		/// Reads the live radio button, so before OnOk it can differ from the manager's stored
		/// UseMulticast.
		/// </summary>
		public bool MulticastEnabled
		{
			get { return useMulticastRadioButton.Checked; }
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Multicast));
			this.helpLabel = new System.Windows.Forms.Label();
			this.multicastLabel = new System.Windows.Forms.Label();
			this.tipPictureBox = new System.Windows.Forms.PictureBox();
			this.tipLabel = new System.Windows.Forms.Label();
			this.useMulticastRadioButton = new System.Windows.Forms.RadioButton();
			this.useRunFromSourceRadioButton = new System.Windows.Forms.RadioButton();
			this.useNothingRadioButton = new System.Windows.Forms.RadioButton();
			this.runFromSourceLabel = new System.Windows.Forms.Label();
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
			// multicastLabel
			// 
			this.multicastLabel.AccessibleDescription = resources.GetString("multicastLabel.AccessibleDescription");
			this.multicastLabel.AccessibleName = resources.GetString("multicastLabel.AccessibleName");
			this.multicastLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("multicastLabel.Anchor")));
			this.multicastLabel.AutoSize = ((bool)(resources.GetObject("multicastLabel.AutoSize")));
			this.multicastLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("multicastLabel.Dock")));
			this.multicastLabel.Enabled = ((bool)(resources.GetObject("multicastLabel.Enabled")));
			this.multicastLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.multicastLabel.Font = ((System.Drawing.Font)(resources.GetObject("multicastLabel.Font")));
			this.multicastLabel.Image = ((System.Drawing.Image)(resources.GetObject("multicastLabel.Image")));
			this.multicastLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("multicastLabel.ImageAlign")));
			this.multicastLabel.ImageIndex = ((int)(resources.GetObject("multicastLabel.ImageIndex")));
			this.multicastLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("multicastLabel.ImeMode")));
			this.multicastLabel.Location = ((System.Drawing.Point)(resources.GetObject("multicastLabel.Location")));
			this.multicastLabel.Name = "multicastLabel";
			this.multicastLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("multicastLabel.RightToLeft")));
			this.multicastLabel.Size = ((System.Drawing.Size)(resources.GetObject("multicastLabel.Size")));
			this.multicastLabel.TabIndex = ((int)(resources.GetObject("multicastLabel.TabIndex")));
			this.multicastLabel.Text = resources.GetString("multicastLabel.Text");
			this.multicastLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("multicastLabel.TextAlign")));
			this.multicastLabel.Visible = ((bool)(resources.GetObject("multicastLabel.Visible")));
			// 
			// tipPictureBox
			// 
			this.tipPictureBox.AccessibleDescription = resources.GetString("tipPictureBox.AccessibleDescription");
			this.tipPictureBox.AccessibleName = resources.GetString("tipPictureBox.AccessibleName");
			this.tipPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tipPictureBox.Anchor")));
			this.tipPictureBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tipPictureBox.BackgroundImage")));
			this.tipPictureBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tipPictureBox.Dock")));
			this.tipPictureBox.Enabled = ((bool)(resources.GetObject("tipPictureBox.Enabled")));
			this.tipPictureBox.Font = ((System.Drawing.Font)(resources.GetObject("tipPictureBox.Font")));
			this.tipPictureBox.Image = ((System.Drawing.Image)(resources.GetObject("tipPictureBox.Image")));
			this.tipPictureBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tipPictureBox.ImeMode")));
			this.tipPictureBox.Location = ((System.Drawing.Point)(resources.GetObject("tipPictureBox.Location")));
			this.tipPictureBox.Name = "tipPictureBox";
			this.tipPictureBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tipPictureBox.RightToLeft")));
			this.tipPictureBox.Size = ((System.Drawing.Size)(resources.GetObject("tipPictureBox.Size")));
			this.tipPictureBox.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("tipPictureBox.SizeMode")));
			this.tipPictureBox.TabIndex = ((int)(resources.GetObject("tipPictureBox.TabIndex")));
			this.tipPictureBox.TabStop = false;
			this.tipPictureBox.Text = resources.GetString("tipPictureBox.Text");
			this.tipPictureBox.Visible = ((bool)(resources.GetObject("tipPictureBox.Visible")));
			// 
			// tipLabel
			// 
			this.tipLabel.AccessibleDescription = resources.GetString("tipLabel.AccessibleDescription");
			this.tipLabel.AccessibleName = resources.GetString("tipLabel.AccessibleName");
			this.tipLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("tipLabel.Anchor")));
			this.tipLabel.AutoSize = ((bool)(resources.GetObject("tipLabel.AutoSize")));
			this.tipLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("tipLabel.Dock")));
			this.tipLabel.Enabled = ((bool)(resources.GetObject("tipLabel.Enabled")));
			this.tipLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.tipLabel.Font = ((System.Drawing.Font)(resources.GetObject("tipLabel.Font")));
			this.tipLabel.Image = ((System.Drawing.Image)(resources.GetObject("tipLabel.Image")));
			this.tipLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("tipLabel.ImageAlign")));
			this.tipLabel.ImageIndex = ((int)(resources.GetObject("tipLabel.ImageIndex")));
			this.tipLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("tipLabel.ImeMode")));
			this.tipLabel.Location = ((System.Drawing.Point)(resources.GetObject("tipLabel.Location")));
			this.tipLabel.Name = "tipLabel";
			this.tipLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("tipLabel.RightToLeft")));
			this.tipLabel.Size = ((System.Drawing.Size)(resources.GetObject("tipLabel.Size")));
			this.tipLabel.TabIndex = ((int)(resources.GetObject("tipLabel.TabIndex")));
			this.tipLabel.Text = resources.GetString("tipLabel.Text");
			this.tipLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("tipLabel.TextAlign")));
			this.tipLabel.Visible = ((bool)(resources.GetObject("tipLabel.Visible")));
			// 
			// useMulticastRadioButton
			// 
			this.useMulticastRadioButton.AccessibleDescription = resources.GetString("useMulticastRadioButton.AccessibleDescription");
			this.useMulticastRadioButton.AccessibleName = resources.GetString("useMulticastRadioButton.AccessibleName");
			this.useMulticastRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("useMulticastRadioButton.Anchor")));
			this.useMulticastRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("useMulticastRadioButton.Appearance")));
			this.useMulticastRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("useMulticastRadioButton.BackgroundImage")));
			this.useMulticastRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useMulticastRadioButton.CheckAlign")));
			this.useMulticastRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("useMulticastRadioButton.Dock")));
			this.useMulticastRadioButton.Enabled = ((bool)(resources.GetObject("useMulticastRadioButton.Enabled")));
			this.useMulticastRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("useMulticastRadioButton.FlatStyle")));
			this.useMulticastRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("useMulticastRadioButton.Font")));
			this.useMulticastRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("useMulticastRadioButton.Image")));
			this.useMulticastRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useMulticastRadioButton.ImageAlign")));
			this.useMulticastRadioButton.ImageIndex = ((int)(resources.GetObject("useMulticastRadioButton.ImageIndex")));
			this.useMulticastRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("useMulticastRadioButton.ImeMode")));
			this.useMulticastRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("useMulticastRadioButton.Location")));
			this.useMulticastRadioButton.Name = "useMulticastRadioButton";
			this.useMulticastRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("useMulticastRadioButton.RightToLeft")));
			this.useMulticastRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("useMulticastRadioButton.Size")));
			this.useMulticastRadioButton.TabIndex = ((int)(resources.GetObject("useMulticastRadioButton.TabIndex")));
			this.useMulticastRadioButton.Text = resources.GetString("useMulticastRadioButton.Text");
			this.useMulticastRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useMulticastRadioButton.TextAlign")));
			this.useMulticastRadioButton.Visible = ((bool)(resources.GetObject("useMulticastRadioButton.Visible")));
			// 
			// useRunFromSourceRadioButton
			// 
			this.useRunFromSourceRadioButton.AccessibleDescription = resources.GetString("useRunFromSourceRadioButton.AccessibleDescription");
			this.useRunFromSourceRadioButton.AccessibleName = resources.GetString("useRunFromSourceRadioButton.AccessibleName");
			this.useRunFromSourceRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("useRunFromSourceRadioButton.Anchor")));
			this.useRunFromSourceRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("useRunFromSourceRadioButton.Appearance")));
			this.useRunFromSourceRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("useRunFromSourceRadioButton.BackgroundImage")));
			this.useRunFromSourceRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useRunFromSourceRadioButton.CheckAlign")));
			this.useRunFromSourceRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("useRunFromSourceRadioButton.Dock")));
			this.useRunFromSourceRadioButton.Enabled = ((bool)(resources.GetObject("useRunFromSourceRadioButton.Enabled")));
			this.useRunFromSourceRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("useRunFromSourceRadioButton.FlatStyle")));
			this.useRunFromSourceRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("useRunFromSourceRadioButton.Font")));
			this.useRunFromSourceRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("useRunFromSourceRadioButton.Image")));
			this.useRunFromSourceRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useRunFromSourceRadioButton.ImageAlign")));
			this.useRunFromSourceRadioButton.ImageIndex = ((int)(resources.GetObject("useRunFromSourceRadioButton.ImageIndex")));
			this.useRunFromSourceRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("useRunFromSourceRadioButton.ImeMode")));
			this.useRunFromSourceRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("useRunFromSourceRadioButton.Location")));
			this.useRunFromSourceRadioButton.Name = "useRunFromSourceRadioButton";
			this.useRunFromSourceRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("useRunFromSourceRadioButton.RightToLeft")));
			this.useRunFromSourceRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("useRunFromSourceRadioButton.Size")));
			this.useRunFromSourceRadioButton.TabIndex = ((int)(resources.GetObject("useRunFromSourceRadioButton.TabIndex")));
			this.useRunFromSourceRadioButton.Text = resources.GetString("useRunFromSourceRadioButton.Text");
			this.useRunFromSourceRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useRunFromSourceRadioButton.TextAlign")));
			this.useRunFromSourceRadioButton.Visible = ((bool)(resources.GetObject("useRunFromSourceRadioButton.Visible")));
			this.useRunFromSourceRadioButton.CheckedChanged += new System.EventHandler(this.useRunFromSourceRadioButton_CheckChanged);
			// 
			// useNothingRadioButton
			// 
			this.useNothingRadioButton.AccessibleDescription = resources.GetString("useNothingRadioButton.AccessibleDescription");
			this.useNothingRadioButton.AccessibleName = resources.GetString("useNothingRadioButton.AccessibleName");
			this.useNothingRadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("useNothingRadioButton.Anchor")));
			this.useNothingRadioButton.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("useNothingRadioButton.Appearance")));
			this.useNothingRadioButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("useNothingRadioButton.BackgroundImage")));
			this.useNothingRadioButton.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useNothingRadioButton.CheckAlign")));
			this.useNothingRadioButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("useNothingRadioButton.Dock")));
			this.useNothingRadioButton.Enabled = ((bool)(resources.GetObject("useNothingRadioButton.Enabled")));
			this.useNothingRadioButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("useNothingRadioButton.FlatStyle")));
			this.useNothingRadioButton.Font = ((System.Drawing.Font)(resources.GetObject("useNothingRadioButton.Font")));
			this.useNothingRadioButton.Image = ((System.Drawing.Image)(resources.GetObject("useNothingRadioButton.Image")));
			this.useNothingRadioButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useNothingRadioButton.ImageAlign")));
			this.useNothingRadioButton.ImageIndex = ((int)(resources.GetObject("useNothingRadioButton.ImageIndex")));
			this.useNothingRadioButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("useNothingRadioButton.ImeMode")));
			this.useNothingRadioButton.Location = ((System.Drawing.Point)(resources.GetObject("useNothingRadioButton.Location")));
			this.useNothingRadioButton.Name = "useNothingRadioButton";
			this.useNothingRadioButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("useNothingRadioButton.RightToLeft")));
			this.useNothingRadioButton.Size = ((System.Drawing.Size)(resources.GetObject("useNothingRadioButton.Size")));
			this.useNothingRadioButton.TabIndex = ((int)(resources.GetObject("useNothingRadioButton.TabIndex")));
			this.useNothingRadioButton.Text = resources.GetString("useNothingRadioButton.Text");
			this.useNothingRadioButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("useNothingRadioButton.TextAlign")));
			this.useNothingRadioButton.Visible = ((bool)(resources.GetObject("useNothingRadioButton.Visible")));
			// 
			// runFromSourceLabel
			// 
			this.runFromSourceLabel.AccessibleDescription = resources.GetString("runFromSourceLabel.AccessibleDescription");
			this.runFromSourceLabel.AccessibleName = resources.GetString("runFromSourceLabel.AccessibleName");
			this.runFromSourceLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("runFromSourceLabel.Anchor")));
			this.runFromSourceLabel.AutoSize = ((bool)(resources.GetObject("runFromSourceLabel.AutoSize")));
			this.runFromSourceLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("runFromSourceLabel.Dock")));
			this.runFromSourceLabel.Enabled = ((bool)(resources.GetObject("runFromSourceLabel.Enabled")));
			this.runFromSourceLabel.Font = ((System.Drawing.Font)(resources.GetObject("runFromSourceLabel.Font")));
			this.runFromSourceLabel.Image = ((System.Drawing.Image)(resources.GetObject("runFromSourceLabel.Image")));
			this.runFromSourceLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("runFromSourceLabel.ImageAlign")));
			this.runFromSourceLabel.ImageIndex = ((int)(resources.GetObject("runFromSourceLabel.ImageIndex")));
			this.runFromSourceLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("runFromSourceLabel.ImeMode")));
			this.runFromSourceLabel.Location = ((System.Drawing.Point)(resources.GetObject("runFromSourceLabel.Location")));
			this.runFromSourceLabel.Name = "runFromSourceLabel";
			this.runFromSourceLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("runFromSourceLabel.RightToLeft")));
			this.runFromSourceLabel.Size = ((System.Drawing.Size)(resources.GetObject("runFromSourceLabel.Size")));
			this.runFromSourceLabel.TabIndex = ((int)(resources.GetObject("runFromSourceLabel.TabIndex")));
			this.runFromSourceLabel.Text = resources.GetString("runFromSourceLabel.Text");
			this.runFromSourceLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("runFromSourceLabel.TextAlign")));
			this.runFromSourceLabel.Visible = ((bool)(resources.GetObject("runFromSourceLabel.Visible")));
			// 
			// Multicast
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.runFromSourceLabel);
			this.Controls.Add(this.useNothingRadioButton);
			this.Controls.Add(this.useRunFromSourceRadioButton);
			this.Controls.Add(this.useMulticastRadioButton);
			this.Controls.Add(this.tipLabel);
			this.Controls.Add(this.tipPictureBox);
			this.Controls.Add(this.multicastLabel);
			this.Controls.Add(this.helpLabel);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "Multicast";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Overwrites the resource-file texts with L10n strings, and runs on every OnLoad.
		/// </summary>
		protected void LocalizeComponent()
		{
			multicastLabel.Text = L10n.GetString("Label.MulticastOverview");
			useMulticastRadioButton.Text = L10n.GetString("Button.UseMulticast");
			useRunFromSourceRadioButton.Text = L10n.GetString("Button.UseRunFromSource");
			useNothingRadioButton.Text = L10n.GetString("Button.UseNothing");
			tipLabel.Text = L10n.GetString("Label.MulticastTip");
			helpLabel.Text = L10n.GetString("HelpLabel.Multicast");
			runFromSourceLabel.Text = L10n.GetString("Label.RunFromSourceTip");
		}

		/// <summary>
		/// The radio group checks at most one button, so both flags false means the user chose
		/// neither.
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				// If PanelManager is not a DeliveryMethodManager, delMgr is null and the next line
				// throws, which the catch turns into false.
				DeliveryMethodManager delMgr = PanelManager as DeliveryMethodManager;
				delMgr.RunFromSource = useRunFromSourceRadioButton.Checked;
				delMgr.UseMulticast = useMulticastRadioButton.Checked;
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception storing " + this.ToString() + " options " + ex.Message);
				return false;
			}
		}

		public override bool OnLoad()
		{
			LocalizeComponent();
			
			DeliveryMethodManager delMgr = PanelManager as DeliveryMethodManager;
			
			// Multicast is the default, and the type checks and saved flags below may override it.
			// Example: Type SUPERPEER with RunFromSource false and UseMulticast true disables
			// multicast, checks nothing, and nothing stays checked.
			useMulticastRadioButton.Checked = true;
			if (DELIVERY_METHODS.SUPERPEER == delMgr.Type)
			{
				useMulticastRadioButton.Enabled = false;
				useNothingRadioButton.Checked = true;
			}
			if (DELIVERY_METHODS.MULTICAST == delMgr.Type)
			{
				useNothingRadioButton.Enabled = false;
				useRunFromSourceRadioButton.Enabled = false;
			}
			// RunFromSource wins over UseMulticast. If only UseMulticast is true, the earlier
			// selection is kept.
			if (delMgr.RunFromSource)
				useRunFromSourceRadioButton.Checked = true;
			else if (!delMgr.UseMulticast)
				useNothingRadioButton.Checked = true;		    

		    return true;
		}

        public override HelpIDs HelpID
		{
			get { return HelpIDs.DistPackageDeliveryMethodsMulticast; }
		}

		public override string TreeNodeName
		{
			get { return CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("DeliveryMethodPages.Multicast"); }
		}

        /// <summary>
        /// Fires on both check and uncheck, and also when OnLoad checks the button, so
        /// EnablePeerDownloadOnly stays the inverse of this button.
        /// </summary>
        private void useRunFromSourceRadioButton_CheckChanged(object sender, System.EventArgs e)
    {
        // if run from source is enables, do not enable send to peer dowload path
        ((DeliveryMethodManager) PanelManager).EnablePeerDownloadOnly = !useRunFromSourceRadioButton.Checked;
	}
	}
}
