/*
 * Shows two checkboxes, one to monitor blocked applications and one to notify about them, and
 * keeps them consistent so notify is only ticked while monitor is ticked. OnLoad copies the values
 * from the panel manager's shared appBlockDataObject into the checkboxes, and OnOk copies them
 * back; each returns false when that fails. The checkbox handlers and the Load handler enforce the
 * dependency between the two boxes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	[DesignerCategory("UserControl")] 
	public class AppBlock : CustomClientCfgPanelObject
	{
		private System.ComponentModel.Container components = null;

		#region WinUI controls
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.CheckBox checkBoxNotifyAppBlock;
		private System.Windows.Forms.CheckBox checkBoxMonitorAppBlock;
		private System.Windows.Forms.RichTextBox richTextBox1;
		#endregion

		public AppBlock()
		{
			InitializeComponent();

			this.tagName = "AppBlock";
			// UsePanel starts true only when the licence is none of the four restricted kinds, and
			// the next line also requires app blocking to be licensed.
			this.UsePanel = !IsLicenseInventoryOnly() && !IsLicenseRCOnly() 
				&& !IsLicenseRcInvOnly() && !IsLicenseRcInvSwdOnly();
			this.UsePanel &= IsAppBlockerLicensed();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
				if (components != null) 
					components.Dispose();

			base.Dispose( disposing );
		}

		#region Methods

		/// <summary>
		/// Store the panel values in the data object
		/// </summary>
		public override bool OnOk()
		{
			bool doSave = false;

			try
			{
				AppBlockDataObject dataObject = ((ClientCfgPanelManager) this.PanelManager).appBlockDataObject;
				// The data object's Component and Pm are refreshed on every OK, before the
				// checkbox values are copied into it.
				dataObject.Component = this.component;
				dataObject.Pm = (ClientCfgPanelManager) this.PanelManager;

			    dataObject.MonitorAppBlock = MonitorAppBlock;
				dataObject.NotifyAppBlock = NotifyAppBlock;

				// success
				doSave = true;
			}
			catch(Exception)
			{
				// Any exception, such as a missing or mistyped panel manager, reports failure
				// instead of propagating.
				doSave = false;
			}

			return doSave;
		}

		public override bool OnLoad()
		{
			if (this.PanelManager == null)
			{
				return false;
			}

			// Attempt to retreive data
			try
			{
				AppBlockDataObject dataObject = ((ClientCfgPanelManager) this.PanelManager).appBlockDataObject;
				// Monitor must be set before notify. A stored value with notify on and monitor off
				// comes out as both ticked, because ticking notify ticks monitor.
				this.MonitorAppBlock = dataObject.MonitorAppBlock;

				this.NotifyAppBlock = dataObject.NotifyAppBlock;

				return true;
			}
			catch(Exception)
			{
				return false;
			}		
		}

		#endregion

		#region Properties

		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{

			get
			{
				return HelpIDs.clientconfig_AppBlock_HELPID;
			}
		}

		public override string TreeNodeName
		{
			get
			{
				// Reads the same resource key as the TreeList label, so the tree node and the
				// label show the same text.
				System.Resources.ResourceManager cResource = new System.Resources.ResourceManager(typeof(AppBlock));
				return cResource.GetString("TreeList.Text");
			}
		}
		#endregion

		#region WinUI generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AppBlock));
			this.TreeList = new System.Windows.Forms.Label();
			this.checkBoxNotifyAppBlock = new System.Windows.Forms.CheckBox();
			this.checkBoxMonitorAppBlock = new System.Windows.Forms.CheckBox();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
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
			// checkBoxNotifyAppBlock
			// 
			this.checkBoxNotifyAppBlock.AccessibleDescription = resources.GetString("checkBoxNotifyAppBlock.AccessibleDescription");
			this.checkBoxNotifyAppBlock.AccessibleName = resources.GetString("checkBoxNotifyAppBlock.AccessibleName");
			this.checkBoxNotifyAppBlock.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxNotifyAppBlock.Anchor")));
			this.checkBoxNotifyAppBlock.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxNotifyAppBlock.Appearance")));
			this.checkBoxNotifyAppBlock.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxNotifyAppBlock.BackgroundImage")));
			this.checkBoxNotifyAppBlock.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxNotifyAppBlock.CheckAlign")));
			this.checkBoxNotifyAppBlock.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxNotifyAppBlock.Dock")));
			this.checkBoxNotifyAppBlock.Enabled = ((bool)(resources.GetObject("checkBoxNotifyAppBlock.Enabled")));
			this.checkBoxNotifyAppBlock.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxNotifyAppBlock.FlatStyle")));
			this.checkBoxNotifyAppBlock.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxNotifyAppBlock.Font")));
			this.checkBoxNotifyAppBlock.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxNotifyAppBlock.Image")));
			this.checkBoxNotifyAppBlock.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxNotifyAppBlock.ImageAlign")));
			this.checkBoxNotifyAppBlock.ImageIndex = ((int)(resources.GetObject("checkBoxNotifyAppBlock.ImageIndex")));
			this.checkBoxNotifyAppBlock.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxNotifyAppBlock.ImeMode")));
			this.checkBoxNotifyAppBlock.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxNotifyAppBlock.Location")));
			this.checkBoxNotifyAppBlock.Name = "checkBoxNotifyAppBlock";
			this.checkBoxNotifyAppBlock.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxNotifyAppBlock.RightToLeft")));
			this.checkBoxNotifyAppBlock.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxNotifyAppBlock.Size")));
			this.checkBoxNotifyAppBlock.TabIndex = ((int)(resources.GetObject("checkBoxNotifyAppBlock.TabIndex")));
			this.checkBoxNotifyAppBlock.Text = resources.GetString("checkBoxNotifyAppBlock.Text");
			this.checkBoxNotifyAppBlock.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxNotifyAppBlock.TextAlign")));
			this.checkBoxNotifyAppBlock.Visible = ((bool)(resources.GetObject("checkBoxNotifyAppBlock.Visible")));
			this.checkBoxNotifyAppBlock.CheckedChanged += new System.EventHandler(this.checkBoxNotifyAppBlock_CheckedChanged);
			// 
			// checkBoxMonitorAppBlock
			// 
			this.checkBoxMonitorAppBlock.AccessibleDescription = resources.GetString("checkBoxMonitorAppBlock.AccessibleDescription");
			this.checkBoxMonitorAppBlock.AccessibleName = resources.GetString("checkBoxMonitorAppBlock.AccessibleName");
			this.checkBoxMonitorAppBlock.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxMonitorAppBlock.Anchor")));
			this.checkBoxMonitorAppBlock.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxMonitorAppBlock.Appearance")));
			this.checkBoxMonitorAppBlock.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxMonitorAppBlock.BackgroundImage")));
			this.checkBoxMonitorAppBlock.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxMonitorAppBlock.CheckAlign")));
			this.checkBoxMonitorAppBlock.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxMonitorAppBlock.Dock")));
			this.checkBoxMonitorAppBlock.Enabled = ((bool)(resources.GetObject("checkBoxMonitorAppBlock.Enabled")));
			this.checkBoxMonitorAppBlock.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxMonitorAppBlock.FlatStyle")));
			this.checkBoxMonitorAppBlock.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxMonitorAppBlock.Font")));
			this.checkBoxMonitorAppBlock.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxMonitorAppBlock.Image")));
			this.checkBoxMonitorAppBlock.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxMonitorAppBlock.ImageAlign")));
			this.checkBoxMonitorAppBlock.ImageIndex = ((int)(resources.GetObject("checkBoxMonitorAppBlock.ImageIndex")));
			this.checkBoxMonitorAppBlock.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxMonitorAppBlock.ImeMode")));
			this.checkBoxMonitorAppBlock.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxMonitorAppBlock.Location")));
			this.checkBoxMonitorAppBlock.Name = "checkBoxMonitorAppBlock";
			this.checkBoxMonitorAppBlock.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxMonitorAppBlock.RightToLeft")));
			this.checkBoxMonitorAppBlock.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxMonitorAppBlock.Size")));
			this.checkBoxMonitorAppBlock.TabIndex = ((int)(resources.GetObject("checkBoxMonitorAppBlock.TabIndex")));
			this.checkBoxMonitorAppBlock.Text = resources.GetString("checkBoxMonitorAppBlock.Text");
			this.checkBoxMonitorAppBlock.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxMonitorAppBlock.TextAlign")));
			this.checkBoxMonitorAppBlock.Visible = ((bool)(resources.GetObject("checkBoxMonitorAppBlock.Visible")));
			this.checkBoxMonitorAppBlock.CheckedChanged += new System.EventHandler(this.checkBoxMonitorAppBlock_CheckedChanged);
			// 
			// richTextBox1
			// 
			this.richTextBox1.AccessibleDescription = resources.GetString("richTextBox1.AccessibleDescription");
			this.richTextBox1.AccessibleName = resources.GetString("richTextBox1.AccessibleName");
			this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("richTextBox1.Anchor")));
			this.richTextBox1.AutoSize = ((bool)(resources.GetObject("richTextBox1.AutoSize")));
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("richTextBox1.BackgroundImage")));
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.BulletIndent = ((int)(resources.GetObject("richTextBox1.BulletIndent")));
			this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
			this.richTextBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("richTextBox1.Dock")));
			this.richTextBox1.Enabled = ((bool)(resources.GetObject("richTextBox1.Enabled")));
			this.richTextBox1.Font = ((System.Drawing.Font)(resources.GetObject("richTextBox1.Font")));
			this.richTextBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("richTextBox1.ImeMode")));
			this.richTextBox1.Location = ((System.Drawing.Point)(resources.GetObject("richTextBox1.Location")));
			this.richTextBox1.MaxLength = ((int)(resources.GetObject("richTextBox1.MaxLength")));
			this.richTextBox1.Multiline = ((bool)(resources.GetObject("richTextBox1.Multiline")));
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.RightMargin = ((int)(resources.GetObject("richTextBox1.RightMargin")));
			this.richTextBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("richTextBox1.RightToLeft")));
			this.richTextBox1.ScrollBars = ((System.Windows.Forms.RichTextBoxScrollBars)(resources.GetObject("richTextBox1.ScrollBars")));
			this.richTextBox1.Size = ((System.Drawing.Size)(resources.GetObject("richTextBox1.Size")));
			this.richTextBox1.TabIndex = ((int)(resources.GetObject("richTextBox1.TabIndex")));
			this.richTextBox1.TabStop = false;
			this.richTextBox1.Text = resources.GetString("richTextBox1.Text");
			this.richTextBox1.Visible = ((bool)(resources.GetObject("richTextBox1.Visible")));
			this.richTextBox1.WordWrap = ((bool)(resources.GetObject("richTextBox1.WordWrap")));
			this.richTextBox1.ZoomFactor = ((float)(resources.GetObject("richTextBox1.ZoomFactor")));
			// 
			// AppBlock
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.checkBoxNotifyAppBlock);
			this.Controls.Add(this.checkBoxMonitorAppBlock);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.TreeList);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "AppBlock";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.Load += new System.EventHandler(this.AppBlock_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Code
		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			this.Help();
		}
		#endregion

		private void checkBoxMonitorAppBlock_CheckedChanged(object sender, System.EventArgs e)
		{
			SetNotifyAppBlockControl();
		}

		private void SetNotifyAppBlockControl()
		{
			// Notify is greyed out while monitor is off, and clearing monitor also clears notify.
			checkBoxNotifyAppBlock.Enabled = checkBoxMonitorAppBlock.Checked;

			if(!checkBoxMonitorAppBlock.Checked)
			{
				checkBoxNotifyAppBlock.Checked = false;
			}
		}
		
		private void checkBoxNotifyAppBlock_CheckedChanged(object sender, System.EventArgs e)
		{
			// force monitor to be checked if it isn't already
			if(checkBoxNotifyAppBlock.Checked)
			{
				checkBoxMonitorAppBlock.Checked = true;
			}
		}

		public bool MonitorAppBlock
		{
			get
			{
				return checkBoxMonitorAppBlock.Checked;
			}
			set
			{
				checkBoxMonitorAppBlock.Checked = value;
			}
		}

		public bool NotifyAppBlock
		{
			get
			{
				return checkBoxNotifyAppBlock.Checked;
			}
			set
			{
				checkBoxNotifyAppBlock.Checked = value;
			}
		}

        private void AppBlock_Load(object sender, System.EventArgs e)
        {
            // CheckedChanged fires only on a change, so an unchecked monitor that was never
            // toggled would otherwise leave notify enabled.
            if (!MonitorAppBlock)
            {
                SetNotifyAppBlockControl();
            }
        }
	}
}
