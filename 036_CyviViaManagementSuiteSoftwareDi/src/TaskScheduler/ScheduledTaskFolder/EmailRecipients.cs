/*
 * Shows the console users that have email addresses as checkable rows and saves which ones receive
 * a scheduled task's report, along with the reply-to address. OnLoad binds _targetUser to the
 * task, adds columns, fills the reply field from the task's SMTP settings, localizes the text,
 * then loads the rows with stored recipients pre-checked. OnOk checks the input, writes the reply
 * address, then writes the checked rows. When a check fails it records which control should take
 * focus, and SetFocus uses that afterwards.
 */
using System;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using System.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
    [DesignerCategory("UserControl")]
    public class EmailRecipients : PanelObject
    {
        private System.Windows.Forms.Label helpLabel;
        private System.Windows.Forms.Button btnClearAll;
        private System.Windows.Forms.Button btnCheckAll;
        private SelectionListView userList;
        /// <summary>
        /// Created in OnLoad for the current task; it supplies the stored recipient ids and the
        /// user rows, and OnOk saves the checked rows through it.
        /// </summary>
        private CyviVia.ManagementSuite.SoftwareDistribution.Business.PublishReport.TargetUser _targetUser;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TextBox replyEmail;
        private System.Windows.Forms.Label fromEmailLabel;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Set only by failed checks in OnOk, so SetFocus relies on OnOk having returned false
        /// first.
        /// </summary>
        private Control _focusControl;

		public EmailRecipients()
		{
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
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(EmailRecipients));
            this.helpLabel = new System.Windows.Forms.Label();
            this.userList = new SelectionListView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.btnClearAll = new System.Windows.Forms.Button();
            this.btnCheckAll = new System.Windows.Forms.Button();
            this.replyEmail = new System.Windows.Forms.TextBox();
            this.fromEmailLabel = new System.Windows.Forms.Label();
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
            // userList
            // 
            this.userList.AccessibleDescription = resources.GetString("userList.AccessibleDescription");
            this.userList.AccessibleName = resources.GetString("userList.AccessibleName");
            this.userList.Alignment = ((System.Windows.Forms.ListViewAlignment)(resources.GetObject("userList.Alignment")));
            this.userList.AllowDrop = true;
            this.userList.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("userList.Anchor")));
            this.userList.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("userList.BackgroundImage")));
            this.userList.CheckBoxes = true;
            this.userList.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("userList.Dock")));
            this.userList.Enabled = ((bool)(resources.GetObject("userList.Enabled")));
            this.userList.Font = ((System.Drawing.Font)(resources.GetObject("userList.Font")));
            this.userList.FullRowSelect = true;
            this.userList.HideSelection = false;
            this.userList.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("userList.ImeMode")));
            this.userList.LabelEdit = true;
            this.userList.LabelWrap = ((bool)(resources.GetObject("userList.LabelWrap")));
            this.userList.Location = ((System.Drawing.Point)(resources.GetObject("userList.Location")));
            this.userList.Name = "userList";
            this.userList.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("userList.RightToLeft")));
            this.userList.Size = ((System.Drawing.Size)(resources.GetObject("userList.Size")));
            this.userList.SmallImageList = this.imageList;
            this.userList.SortColumn = 0;
            this.userList.SortColumnColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(247)), ((System.Byte)(247)));
            this.userList.SortDataColumn = null;
            this.userList.TabIndex = ((int)(resources.GetObject("userList.TabIndex")));
            this.userList.Text = resources.GetString("userList.Text");
            this.userList.View = System.Windows.Forms.View.Details;
            this.userList.Visible = ((bool)(resources.GetObject("userList.Visible")));
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList.ImageSize")));
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // btnClearAll
            // 
            this.btnClearAll.AccessibleDescription = resources.GetString("btnClearAll.AccessibleDescription");
            this.btnClearAll.AccessibleName = resources.GetString("btnClearAll.AccessibleName");
            this.btnClearAll.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnClearAll.Anchor")));
            this.btnClearAll.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnClearAll.BackgroundImage")));
            this.btnClearAll.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnClearAll.Dock")));
            this.btnClearAll.Enabled = ((bool)(resources.GetObject("btnClearAll.Enabled")));
            this.btnClearAll.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnClearAll.FlatStyle")));
            this.btnClearAll.Font = ((System.Drawing.Font)(resources.GetObject("btnClearAll.Font")));
            this.btnClearAll.Image = ((System.Drawing.Image)(resources.GetObject("btnClearAll.Image")));
            this.btnClearAll.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnClearAll.ImageAlign")));
            this.btnClearAll.ImageIndex = ((int)(resources.GetObject("btnClearAll.ImageIndex")));
            this.btnClearAll.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnClearAll.ImeMode")));
            this.btnClearAll.Location = ((System.Drawing.Point)(resources.GetObject("btnClearAll.Location")));
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnClearAll.RightToLeft")));
            this.btnClearAll.Size = ((System.Drawing.Size)(resources.GetObject("btnClearAll.Size")));
            this.btnClearAll.TabIndex = ((int)(resources.GetObject("btnClearAll.TabIndex")));
            this.btnClearAll.Tag = "";
            this.btnClearAll.Text = resources.GetString("btnClearAll.Text");
            this.btnClearAll.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnClearAll.TextAlign")));
            this.btnClearAll.Visible = ((bool)(resources.GetObject("btnClearAll.Visible")));
            this.btnClearAll.Click += new System.EventHandler(this.btnClearAll_Click);
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.AccessibleDescription = resources.GetString("btnCheckAll.AccessibleDescription");
            this.btnCheckAll.AccessibleName = resources.GetString("btnCheckAll.AccessibleName");
            this.btnCheckAll.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnCheckAll.Anchor")));
            this.btnCheckAll.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnCheckAll.BackgroundImage")));
            this.btnCheckAll.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnCheckAll.Dock")));
            this.btnCheckAll.Enabled = ((bool)(resources.GetObject("btnCheckAll.Enabled")));
            this.btnCheckAll.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("btnCheckAll.FlatStyle")));
            this.btnCheckAll.Font = ((System.Drawing.Font)(resources.GetObject("btnCheckAll.Font")));
            this.btnCheckAll.Image = ((System.Drawing.Image)(resources.GetObject("btnCheckAll.Image")));
            this.btnCheckAll.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnCheckAll.ImageAlign")));
            this.btnCheckAll.ImageIndex = ((int)(resources.GetObject("btnCheckAll.ImageIndex")));
            this.btnCheckAll.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnCheckAll.ImeMode")));
            this.btnCheckAll.Location = ((System.Drawing.Point)(resources.GetObject("btnCheckAll.Location")));
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnCheckAll.RightToLeft")));
            this.btnCheckAll.Size = ((System.Drawing.Size)(resources.GetObject("btnCheckAll.Size")));
            this.btnCheckAll.TabIndex = ((int)(resources.GetObject("btnCheckAll.TabIndex")));
            this.btnCheckAll.Text = resources.GetString("btnCheckAll.Text");
            this.btnCheckAll.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("btnCheckAll.TextAlign")));
            this.btnCheckAll.Visible = ((bool)(resources.GetObject("btnCheckAll.Visible")));
            this.btnCheckAll.Click += new System.EventHandler(this.btnCheckAll_Click);
            // 
            // replyEmail
            // 
            this.replyEmail.AccessibleDescription = resources.GetString("replyEmail.AccessibleDescription");
            this.replyEmail.AccessibleName = resources.GetString("replyEmail.AccessibleName");
            this.replyEmail.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("replyEmail.Anchor")));
            this.replyEmail.AutoSize = ((bool)(resources.GetObject("replyEmail.AutoSize")));
            this.replyEmail.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("replyEmail.BackgroundImage")));
            this.replyEmail.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("replyEmail.Dock")));
            this.replyEmail.Enabled = ((bool)(resources.GetObject("replyEmail.Enabled")));
            this.replyEmail.Font = ((System.Drawing.Font)(resources.GetObject("replyEmail.Font")));
            this.replyEmail.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("replyEmail.ImeMode")));
            this.replyEmail.Location = ((System.Drawing.Point)(resources.GetObject("replyEmail.Location")));
            this.replyEmail.MaxLength = ((int)(resources.GetObject("replyEmail.MaxLength")));
            this.replyEmail.Multiline = ((bool)(resources.GetObject("replyEmail.Multiline")));
            this.replyEmail.Name = "replyEmail";
            this.replyEmail.PasswordChar = ((char)(resources.GetObject("replyEmail.PasswordChar")));
            this.replyEmail.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("replyEmail.RightToLeft")));
            this.replyEmail.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("replyEmail.ScrollBars")));
            this.replyEmail.Size = ((System.Drawing.Size)(resources.GetObject("replyEmail.Size")));
            this.replyEmail.TabIndex = ((int)(resources.GetObject("replyEmail.TabIndex")));
            this.replyEmail.Text = resources.GetString("replyEmail.Text");
            this.replyEmail.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("replyEmail.TextAlign")));
            this.replyEmail.Visible = ((bool)(resources.GetObject("replyEmail.Visible")));
            this.replyEmail.WordWrap = ((bool)(resources.GetObject("replyEmail.WordWrap")));
            // 
            // fromEmailLabel
            // 
            this.fromEmailLabel.AccessibleDescription = resources.GetString("fromEmailLabel.AccessibleDescription");
            this.fromEmailLabel.AccessibleName = resources.GetString("fromEmailLabel.AccessibleName");
            this.fromEmailLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("fromEmailLabel.Anchor")));
            this.fromEmailLabel.AutoSize = ((bool)(resources.GetObject("fromEmailLabel.AutoSize")));
            this.fromEmailLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("fromEmailLabel.Dock")));
            this.fromEmailLabel.Enabled = ((bool)(resources.GetObject("fromEmailLabel.Enabled")));
            this.fromEmailLabel.Font = ((System.Drawing.Font)(resources.GetObject("fromEmailLabel.Font")));
            this.fromEmailLabel.Image = ((System.Drawing.Image)(resources.GetObject("fromEmailLabel.Image")));
            this.fromEmailLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("fromEmailLabel.ImageAlign")));
            this.fromEmailLabel.ImageIndex = ((int)(resources.GetObject("fromEmailLabel.ImageIndex")));
            this.fromEmailLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("fromEmailLabel.ImeMode")));
            this.fromEmailLabel.Location = ((System.Drawing.Point)(resources.GetObject("fromEmailLabel.Location")));
            this.fromEmailLabel.Name = "fromEmailLabel";
            this.fromEmailLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("fromEmailLabel.RightToLeft")));
            this.fromEmailLabel.Size = ((System.Drawing.Size)(resources.GetObject("fromEmailLabel.Size")));
            this.fromEmailLabel.TabIndex = ((int)(resources.GetObject("fromEmailLabel.TabIndex")));
            this.fromEmailLabel.Text = resources.GetString("fromEmailLabel.Text");
            this.fromEmailLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("fromEmailLabel.TextAlign")));
            this.fromEmailLabel.Visible = ((bool)(resources.GetObject("fromEmailLabel.Visible")));
            // 
            // EmailRecipients
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.replyEmail);
            this.Controls.Add(this.fromEmailLabel);
            this.Controls.Add(this.btnCheckAll);
            this.Controls.Add(this.btnClearAll);
            this.Controls.Add(this.userList);
            this.Controls.Add(this.helpLabel);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "EmailRecipients";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.ResumeLayout(false);

        }
        #endregion

        private void InitializeUserList()
        {
            // The last argument names the DataTable column each column shows, so these must match
            // the "UserName" and "Email" columns that LoadUserList fills; both columns are 225
            // wide.
            userList.Columns.Add(new SelectionColumn(L10n.GetString("ColumnHeader.EmailRecipient.Name"), 225, HorizontalAlignment.Left, "UserName"));
            userList.Columns.Add(new SelectionColumn(L10n.GetString("ColumnHeader.EmailRecipient.Destination"), 225, HorizontalAlignment.Left, "Email"));
        }

        private void InitializeReplyEmail()
        {
            // Reads the stored SMTP settings for this task so the field shows the reply address
            // already saved.
            CyviVia.ManagementSuite.SoftwareDistribution.Business.PublishReport.SmtpConfig mySmtpConfig = new SoftwareDistribution.Business.PublishReport.SmtpConfig(Global.ConnectionString, Task.Id);
            CyviVia.ManagementSuite.SmtpEmail.Smtp taskSmtp = mySmtpConfig.GetTaskSmtp();
            taskSmtp.Password = EncryptionHelper.Decrypt(taskSmtp.Password);
            replyEmail.Text = taskSmtp.ReplyEmail;
        }

        protected void LocalizeComponent()
        {
            helpLabel.Text = L10n.GetString("EmailRecipients.HelpText");
            btnClearAll.Text = L10n.GetString("EmailRecipients.ClearAll");
            btnCheckAll.Text = L10n.GetString("EmailRecipients.CheckAll");
            fromEmailLabel.Text = L10n.GetString("EmailRecipients.ReplyEmail");
        }

		private void LoadUserList()
        {
            ArrayList selectedItems = _targetUser.GetTargetedUserIds();
            DataTable dt = _targetUser.GetUsersWithEmail();
            foreach (DataRow row in dt.Rows)
            {
                // The report row is relabelled in place, so its DataRow shows the shared folder
                // instead of a user; for example, if Global.Core is core01, the destination
                // becomes \\core01\FenraTo\Reports.
                if (Convert.ToInt32(row["ConsoleUser_Idn"]) == (int)ConsoleUserId.Report)
                {
                    row["UserName"] = L10n.GetString("EmailRecipients.ReportShare");
                    row["Email"] = String.Format("\\\\{0}\\FenraTo\\Reports", Global.Core);
                }
                // The row starts checked only if its id is in the stored target list; the id goes
                // through Convert.ToInt32 so that ArrayList.Contains compares it as a boxed int
                // against the stored ids.
                userList.AddItem(row, selectedItems.Contains(Convert.ToInt32(row["ConsoleUser_Idn"])));
            }
        }

		public ArrayList SelectedItems
		{
			get
			{
                // Builds a new list from the current check boxes on every read, so each use in
                // OnOk sees the live state; each entry is the row's DataRow.
                ArrayList selectedItems = new ArrayList();
                foreach (SelectionItem item in userList.Items)
                {
                    if (item.Checked)
                    {
                        selectedItems.Add(item.DataRow);
                    }
                }
                return selectedItems;
			}
		}

        public override void ShowPanel()
        {
            base.ShowPanel();
        }

		public CyviVia.ManagementSuite.SoftwareDistribution.Business.Task Task
		{
			// Requires the panel manager to be a ScheduledTaskPanelManager; otherwise the as-cast
			// gives null and this access throws.
			get { return (PanelManager as ScheduledTaskPanelManager).Task; }
        }

        public override bool OnLoad()
        {
            _targetUser = new CyviVia.ManagementSuite.SoftwareDistribution.Business.PublishReport.TargetUser(Global.ConnectionString, Task.Id);

            // _targetUser has to exist before LoadUserList runs, and the columns have to be added
            // before rows go in.
            InitializeUserList();
            InitializeReplyEmail();
            LocalizeComponent();
            LoadUserList();

            return true;
        }

		public override string TreeNodeName
		{
			get { return L10n.GetString("Title.EmailRecipients"); }
		}

        public override HelpIDs HelpID
        {
            get { return HelpIDs.Deployment_Tasks__ScheduledTask_EmailRecipients; }
        }

        // Method called on panel close
        public override bool OnOk()
        {
            string text;
            string caption;

            if (SelectedItems.Count == 0)
            {
                text = L10n.GetString("EmailRecipients.SelectRecipient");
                caption = L10n.GetString("EmailRecipients.RecipientRequired");
                MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _focusControl = userList;
                return false;
            }
            if (replyEmail.Text == string.Empty)
            {
                // The first row is read only when exactly one row is checked, since the count is
                // known to be at least one here; the address may be blank only when that single
                // row is the report share.
                if (SelectedItems.Count > 1 || Convert.ToInt32((SelectedItems[0] as DataRow)["ConsoleUser_Idn"]) != (int)ConsoleUserId.Report)
                {
                    text = L10n.GetString("EmailRecipients.SelectReplyEmail");
                    caption = L10n.GetString("EmailRecipients.ReplyEmailRequired");
                    MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    _focusControl = replyEmail;
                    return false;
                }
            }
            else
            {
                // The last part of the domain must be lowercase letters because the pattern uses
                // [a-z] with no ignore-case option, so a name ending in COM fails. A name with no
                // dot after the @ also fails.
                if (!Regex.IsMatch(replyEmail.Text, @"^(\w|\+|\-|\.)+@((\w|\-)+\.)+[a-z]+$"))
                {
                    text = L10n.GetString("EmailRecipients.ReplyEmail.InvalidEmail");
                    caption = L10n.GetString("SmtpConfigure.ReplyEmail.InvalidEmailCaption");

                    // Yes accepts the address as typed and goes on to save it; No keeps the panel
                    // open.
                    if (DialogResult.No == MessageBox.Show(text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    {
                        _focusControl = replyEmail;
                        return false;
                    }
                }
            }
            // Reloads the stored settings and changes only the reply address, so the other SMTP
            // values are written back as they were stored.
            CyviVia.ManagementSuite.SoftwareDistribution.Business.PublishReport.SmtpConfig mySmtpConfig = new SoftwareDistribution.Business.PublishReport.SmtpConfig(Global.ConnectionString, Task.Id);
            CyviVia.ManagementSuite.SmtpEmail.Smtp taskSmtp = mySmtpConfig.GetTaskSmtp();
            taskSmtp.ReplyEmail = replyEmail.Text;

            mySmtpConfig.Update(taskSmtp);
            _targetUser.Update(SelectedItems);
            return true;
        }

        private void btnCheckAll_Click(object sender, EventArgs e)
        {
            // Checking changes only the boxes; nothing is saved until OnOk runs.
            foreach (ListViewItem lvi in userList.Items)
            {
                lvi.Checked = true;
            }
        }

        private void btnClearAll_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvi in userList.Items)
            {
                lvi.Checked = false;
            }
        }

        /// <summary>
        /// Moves focus to the control that failed the last OnOk check.
        /// </summary>
        public void SetFocus()
        {
            _focusControl.Focus();
        }
    }
}
