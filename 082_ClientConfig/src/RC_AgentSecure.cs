/*
 * Provides the console panel where an operator picks how remote-control agents authenticate (local
 * template, NT group security or integrated security), along with two operator lists: full control
 * and view only. OnLoad copies the settings from the panel manager's shared
 * RC_AgentSecureDataObject into the radio buttons, the list boxes and the checkbox, and OnOk
 * writes them back. The click, double-click, Space key and focus handlers move names between the
 * two lists, and each of them ends by calling EnableSubControls, which recomputes which controls
 * are usable. NETAPI32DLL wraps Netapi32 calls that read the domain, its controller, trusted
 * domains, users and groups. LinuxInventory is an empty panel that only sets its help ID.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace ClientConfig
{
	/// <summary>
	/// IntegratedSecurity Remote Control panel
	/// </summary>
	public class RC_AgentSecure : ClientConfigPanelObject
	{
		#region controls
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label TreeList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button addButton;
		/// <summary>
		/// Full-control operator names. Every entry is a string, because IsContains casts each item
		/// to string.
		/// </summary>
		private System.Windows.Forms.ListBox listBoxMembers;
		private System.Windows.Forms.RadioButton radioButtonNTSecurity;
		private System.Windows.Forms.RadioButton radioButtonLocalTemplate;
		private System.Windows.Forms.RadioButton radioButtonIntegratedSecurity;
		private System.Windows.Forms.Label label_RC_OPRGroup;
		/// <summary>
		/// View-only operator names. A name added through addButton never appears in this list and
		/// in listBoxMembers at the same time.
		/// </summary>
		private System.Windows.Forms.ListBox listBoxViewOnly;
		private System.Windows.Forms.Button buttonRemoveViewGroup;
		private System.Windows.Forms.Button buttonAddViewGroup;		
		/// <summary>
		/// When checked, OnOk stores true in NotInstallViewOnlyGroup, and the view-only list is
		/// highlighted in the Info colour.
		/// </summary>
		private System.Windows.Forms.CheckBox checkBoxNotInstallViewOnlyGroup;
		private System.Windows.Forms.Label label_RC_ViewGroup;
		#endregion controls

		/// <summary>
		/// Constructor
		/// </summary>
		public RC_AgentSecure()
		{
			// This call has to come first, because EnableSubControls below reads radio buttons and
			// list boxes that InitializeComponent creates.
			InitializeComponent();
			System.Resources.ResourceManager resManager = new System.Resources.ResourceManager(typeof(RC_AgentSecure));

			tagName = "RC_AgentSecure";

			// The designer checks the local template by default, so the lists, the add buttons and
			// the checkbox all start disabled.
			EnableSubControls();

			// The panel is used only when the license is neither inventory-only nor patch-only.
			UsePanel = !ClientConfigPanelObject.IsLicenseInventoryOnly() && !ClientConfigPanelObject.IsLicensePatchOnly();

			component = ComponentType.RC_AgentSecure;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RC_AgentSecure));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonIntegratedSecurity = new System.Windows.Forms.RadioButton();
            this.radioButtonNTSecurity = new System.Windows.Forms.RadioButton();
            this.radioButtonLocalTemplate = new System.Windows.Forms.RadioButton();
            this.panel3 = new System.Windows.Forms.Panel();
            this.checkBoxNotInstallViewOnlyGroup = new System.Windows.Forms.CheckBox();
            this.buttonRemoveViewGroup = new System.Windows.Forms.Button();
            this.TreeList = new System.Windows.Forms.Label();
            this.removeButton = new System.Windows.Forms.Button();
            this.addButton = new System.Windows.Forms.Button();
            this.listBoxMembers = new System.Windows.Forms.ListBox();
            this.label_RC_OPRGroup = new System.Windows.Forms.Label();
            this.listBoxViewOnly = new System.Windows.Forms.ListBox();
            this.label_RC_ViewGroup = new System.Windows.Forms.Label();
            this.buttonAddViewGroup = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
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
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonIntegratedSecurity);
            this.groupBox1.Controls.Add(this.radioButtonNTSecurity);
            this.groupBox1.Controls.Add(this.radioButtonLocalTemplate);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonIntegratedSecurity
            // 
            resources.ApplyResources(this.radioButtonIntegratedSecurity, "radioButtonIntegratedSecurity");
            this.radioButtonIntegratedSecurity.Name = "radioButtonIntegratedSecurity";
            this.radioButtonIntegratedSecurity.CheckedChanged += new System.EventHandler(this.radioButtonIntegratedSecurity_CheckedChanged);
            // 
            // radioButtonNTSecurity
            // 
            resources.ApplyResources(this.radioButtonNTSecurity, "radioButtonNTSecurity");
            this.radioButtonNTSecurity.Name = "radioButtonNTSecurity";
            this.radioButtonNTSecurity.CheckedChanged += new System.EventHandler(this.radioButtonNTSecurity_CheckedChanged);
            // 
            // radioButtonLocalTemplate
            // 
            this.radioButtonLocalTemplate.Checked = true;
            resources.ApplyResources(this.radioButtonLocalTemplate, "radioButtonLocalTemplate");
            this.radioButtonLocalTemplate.Name = "radioButtonLocalTemplate";
            this.radioButtonLocalTemplate.TabStop = true;
            this.radioButtonLocalTemplate.CheckedChanged += new System.EventHandler(this.radioButtonLocalTemplate_CheckedChanged);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.checkBoxNotInstallViewOnlyGroup);
            this.panel3.Controls.Add(this.buttonRemoveViewGroup);
            this.panel3.Controls.Add(this.TreeList);
            this.panel3.Controls.Add(this.removeButton);
            this.panel3.Controls.Add(this.addButton);
            this.panel3.Controls.Add(this.listBoxMembers);
            this.panel3.Controls.Add(this.label_RC_OPRGroup);
            this.panel3.Controls.Add(this.listBoxViewOnly);
            this.panel3.Controls.Add(this.label_RC_ViewGroup);
            this.panel3.Controls.Add(this.buttonAddViewGroup);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // checkBoxNotInstallViewOnlyGroup
            // 
            resources.ApplyResources(this.checkBoxNotInstallViewOnlyGroup, "checkBoxNotInstallViewOnlyGroup");
            this.checkBoxNotInstallViewOnlyGroup.Name = "checkBoxNotInstallViewOnlyGroup";
            this.checkBoxNotInstallViewOnlyGroup.UseVisualStyleBackColor = true;
            this.checkBoxNotInstallViewOnlyGroup.CheckedChanged += new System.EventHandler(this.checkBoxNotInstallViewOnlyGroup_CheckedChanged);
            // 
            // buttonRemoveViewGroup
            // 
            resources.ApplyResources(this.buttonRemoveViewGroup, "buttonRemoveViewGroup");
            this.buttonRemoveViewGroup.Name = "buttonRemoveViewGroup";
            this.buttonRemoveViewGroup.Click += new System.EventHandler(this.buttonRemoveViewGroup_Click);
            // 
            // TreeList
            // 
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // listBoxMembers
            // 
            resources.ApplyResources(this.listBoxMembers, "listBoxMembers");
            this.listBoxMembers.Name = "listBoxMembers";
            this.listBoxMembers.Enter += new System.EventHandler(this.listBoxMembers_Enter);
            this.listBoxMembers.DoubleClick += new System.EventHandler(this.listBoxMembers_DoubleClick);
            this.listBoxMembers.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxMembers_KeyPress);
            // 
            // label_RC_OPRGroup
            // 
            resources.ApplyResources(this.label_RC_OPRGroup, "label_RC_OPRGroup");
            this.label_RC_OPRGroup.Name = "label_RC_OPRGroup";
            // 
            // listBoxViewOnly
            // 
            resources.ApplyResources(this.listBoxViewOnly, "listBoxViewOnly");
            this.listBoxViewOnly.Name = "listBoxViewOnly";
            this.listBoxViewOnly.Enter += new System.EventHandler(this.listBoxViewOnly_Enter);
            this.listBoxViewOnly.DoubleClick += new System.EventHandler(this.listBoxViewOnly_DoubleClick);
            this.listBoxViewOnly.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.listBoxViewOnly_KeyPress);
            // 
            // label_RC_ViewGroup
            // 
            resources.ApplyResources(this.label_RC_ViewGroup, "label_RC_ViewGroup");
            this.label_RC_ViewGroup.Name = "label_RC_ViewGroup";
            // 
            // buttonAddViewGroup
            // 
            resources.ApplyResources(this.buttonAddViewGroup, "buttonAddViewGroup");
            this.buttonAddViewGroup.Name = "buttonAddViewGroup";
            this.buttonAddViewGroup.Click += new System.EventHandler(this.buttonAddViewGroup_Click);
            // 
            // RC_AgentSecure
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.richTextBox1);
            this.Name = "RC_AgentSecure";
            resources.ApplyResources(this, "$this");
            this.VisibleChanged += new System.EventHandler(this.RC_AgentSecure_VisibleChanged);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.RC_AgentSecure_KeyPress);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

		#region panel event methods
		/// <summary>
		/// Walk through all controls on this panel saving state
		/// </summary>
		/// <returns></returns>
		public override bool OnOk()
		{
			// The data object belongs to the panel manager and is shared with it. This method only
			// refreshes its contents from the controls.
			RC_AgentSecureDataObject rc_AgentSecureDataObject = ((ClientCfgPanelManager)PanelManager).rc_AgentSecureDataObject;
			rc_AgentSecureDataObject.Component = component;
			rc_AgentSecureDataObject.Pm = (ClientCfgPanelManager)PanelManager;
			// Both lists are rebuilt from scratch, so a name removed in the UI does not survive in
			// the saved data. If an exception is thrown later, they stay empty or partly filled
			// while the method returns false.
			rc_AgentSecureDataObject.UserList.Clear();
			rc_AgentSecureDataObject.ViewOnlyList.Clear();

			try
			{
				// Maps the radio buttons to the enum. Any state other than local or NT, including
				// no radio checked, is saved as integrated security.
				if(radioButtonLocalTemplate.Checked == true)
				{
					rc_AgentSecureDataObject.RCAuthType = RC_AgentSecureDataObject.RemoteControlSecurityType.localSecurity;
				}
				else if(radioButtonNTSecurity.Checked == true)
				{
					rc_AgentSecureDataObject.RCAuthType = RC_AgentSecureDataObject.RemoteControlSecurityType.NTSecurity;
				}
				else
				{
					rc_AgentSecureDataObject.RCAuthType = RC_AgentSecureDataObject.RemoteControlSecurityType.integratedSecurity;
				}
				// Items are copied as objects, in their on-screen order.
				foreach(object o in this.listBoxMembers.Items)
				{
					rc_AgentSecureDataObject.UserList.Add(o);
				}

                foreach (object o in this.listBoxViewOnly.Items)
                {
                    rc_AgentSecureDataObject.ViewOnlyList.Add(o);
                }

				rc_AgentSecureDataObject.NotInstallViewOnlyGroup = this.checkBoxNotInstallViewOnlyGroup.Checked;

				return true;
			}
			catch(System.Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Initialize any states based on what is in the data object
		/// </summary>
		/// <returns></returns>
		public override bool OnLoad()
		{
			// Returns false without touching any control when no panel manager is attached.
			if(PanelManager != null)
			{
				try
				{
					RC_AgentSecureDataObject rc_AgentSecureDataObject = ((ClientCfgPanelManager)PanelManager).rc_AgentSecureDataObject;					
					// An existing list is cleared only when the stored list has entries. When the
					// stored list is empty, the names already shown stay, and OnOk later saves
					// them back.
					if(rc_AgentSecureDataObject.UserList != null && rc_AgentSecureDataObject.UserList.Count > 0)
					{
						this.listBoxMembers.Items.Clear(); // Clear all old data out
					}
					
                    if (rc_AgentSecureDataObject.ViewOnlyList != null && rc_AgentSecureDataObject.ViewOnlyList.Count > 0)
                    {
                        this.listBoxViewOnly.Items.Clear(); // Clear all old data out
                    }

                    // Setting Checked raises CheckedChanged, which runs EnableSubControls, so the
                    // enabled state follows the loaded security type.
                    if (rc_AgentSecureDataObject.RCAuthType == RC_AgentSecureDataObject.RemoteControlSecurityType.localSecurity)
					{
						this.radioButtonLocalTemplate.Checked = true;
						this.radioButtonNTSecurity.Checked = false;
						this.radioButtonIntegratedSecurity.Checked = false;
					}
					else if(rc_AgentSecureDataObject.RCAuthType == RC_AgentSecureDataObject.RemoteControlSecurityType.NTSecurity)
					{
						this.radioButtonLocalTemplate.Checked = false;
						this.radioButtonNTSecurity.Checked = true;
						this.radioButtonIntegratedSecurity.Checked = false;
					}
					else
					{
						this.radioButtonLocalTemplate.Checked = false;
						this.radioButtonNTSecurity.Checked = false;
						this.radioButtonIntegratedSecurity.Checked = true;
					}
					// Duplicates are skipped without regard to case. For example, stored entries
					// "DOM\Ann" and "dom\ann" produce a single list item.
					int i = 0;
					for(i = 0; i < rc_AgentSecureDataObject.UserList.Count; i++)
					{
						string item = rc_AgentSecureDataObject.UserList[i].ToString();
						if(!IsContains(item))
						{								
							this.listBoxMembers.Items.Add(item);
						}
					}

				    for (i = 0; i < rc_AgentSecureDataObject.ViewOnlyList.Count; i++)
				    {
				        string item = rc_AgentSecureDataObject.ViewOnlyList[i].ToString();
				        // This checks only the view-only list, so a name stored in both lists
				        // appears in both lists.
				        if (!IsViewOnlyContains(item))
				        {
				            this.listBoxViewOnly.Items.Add(item);
				        }
				    }

					this.checkBoxNotInstallViewOnlyGroup.Checked = rc_AgentSecureDataObject.NotInstallViewOnlyGroup;

					return true;
				}
				catch(System.Exception)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		#endregion panel event methods

		#region properties
		/// <summary>
		/// Override of HelpID property
		/// </summary>
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{	
				return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ClientConfiguration_RC_IntegratedSecurity_Panel;
			}
		}

		/// <summary>
		/// override of TreeNodeName property
		/// </summary>		
		public override string TreeNodeName
		{
			get
			{
				// Uses the same resource key as the TreeList label, so the tree node and the label
				// show the same text. A new ResourceManager is created on every read.
				System.Resources.ResourceManager resManager = new System.Resources.ResourceManager(typeof(RC_AgentSecure));
				return resManager.GetString("TreeList.Text");
			}
		}
		#endregion properties

		#region event handling methods
		/// <summary>
		/// Help button clicked - show context sensitive help
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			Help();
		}

		#endregion event handling methods	

        /// <summary>
        /// Add button event method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void addButton_Click(object sender, System.EventArgs e)
		{
			// The dialog returns its chosen operators as one semicolon-separated string.
			RC_OperatorsGroup rcOGroup = new RC_OperatorsGroup();
			System.Windows.Forms.DialogResult result = rcOGroup.ShowDialog();
			if(result == System.Windows.Forms.DialogResult.OK)
			{
				string members = rcOGroup.OperatorMembers;
			    // For example, " DOM\Ann; ;DOM\Bob" splits into three parts. After trimming, the
			    // empty middle part is skipped and two names are added.
			    string[] users =
			        members.Split(';');

			    foreach (string s in users)
			    {
			        string tempmembers = s.Trim();
                    
			        // A name already present in either list, compared without regard to case, is
			        // not added again. This keeps each name in at most one list.
			        if (tempmembers.Length > 0 && !IsContains(tempmembers) && !(IsViewOnlyContains(tempmembers)))
			        {
			            this.listBoxMembers.Items.Add(tempmembers.Trim());
			        }
			    }

				// Re-evaluates the enabled state, because the member list may have been empty
				// before.
				EnableSubControls();
			}
			rcOGroup.Dispose();
		}

        /// <summary>
        /// Linear search that ignores case by lowering both strings, used to keep the view-only
        /// list free of duplicates.
        /// </summary>
        private bool IsViewOnlyContains(string item)
        {
            for (int i = 0; i < this.listBoxViewOnly.Items.Count; i++)
            {
                string temp = (string)this.listBoxViewOnly.Items[i];
                if (temp.ToLower() == item.ToLower())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same search over the full-control list. Both addButton_Click and OnLoad depend on it to
        /// avoid duplicate entries.
        /// </summary>
        private bool IsContains(string item)
        {
            for (int i = 0; i < this.listBoxMembers.Items.Count; i++)
            {
                string temp = (string)this.listBoxMembers.Items[i];
                if (temp.ToLower() == item.ToLower())
                    return true;
            }
            return false;
        }

		private void removeButton_Click(object sender, System.EventArgs e)
		{
			if (listBoxMembers.SelectedIndex >= 0)
			{
				// The index is saved before the removal so the selection can move to the
				// neighbouring item.
				int selectedIndex = listBoxMembers.SelectedIndex;
				listBoxMembers.Items.RemoveAt(listBoxMembers.SelectedIndex);
				selectNextItem(listBoxMembers, selectedIndex);
			}
			EnableSubControls();
		}

	    /// <summary>
	    /// Select Next Item which at the index of the listbox.
	    /// </summary>
	    /// <param name="listBox">the specified one</param>
	    /// <param name="index">the index to be selected.</param>
	    private void selectNextItem(System.Windows.Forms.ListBox listBox, int index)
	    {
	        // For example, after the last of three items (index 2) is removed, the count is 2, so
	        // index 1 is selected. After the only item is removed, the count is 0 and the index is
	        // 0, so nothing is selected.
	        if (listBox.Items.Count > index)
	        {
	            listBox.SelectedIndex = index;
	        }
            else if (index > 0)
	        {
	            listBox.SelectedIndex = index - 1;
	        }
	    }

		private bool isDomainUserLogin()
		{
			string computerName = System.Environment.MachineName;
			string domainName = System.Environment.UserDomainName;

			if (domainName.ToLower().Equals(computerName.ToLower()))
			{
				return false;
			}

			return true;

		}
		private void InitializeMembers()
		{
			if( isDomainUserLogin() )
			{
				this.listBoxMembers.Items.Add( System.Environment.UserDomainName + @"\" + System.Environment.UserName);
			}
			else
			{
				this.listBoxMembers.Items.Add( System.Environment.UserName );
			}
		}

		private void EnableSubControls()
		{
		    // Every control requires NT security to be selected and the panel's radio buttons to
		    // be enabled. Because radioButtonLocalTemplate.Enabled is part of the test, disabling
		    // the panel disables them all.
		    this.addButton.Enabled = radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled;
		    this.listBoxMembers.Enabled = this.radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled;
            this.listBoxViewOnly.Enabled = this.radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled;
			this.label_RC_OPRGroup.Enabled = this.radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled;
            this.label_RC_ViewGroup.Enabled = this.radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled;
            // The move buttons also need a selection in their source list. The Enter handlers
            // ensure that only one list has a selection at a time.
            this.buttonAddViewGroup.Enabled = this.radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled && (-1 != this.listBoxMembers.SelectedIndex);
            this.buttonRemoveViewGroup.Enabled = this.radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled && (-1 != this.listBoxViewOnly.SelectedIndex);
		    this.checkBoxNotInstallViewOnlyGroup.Enabled = this.radioButtonNTSecurity.Checked && this.radioButtonLocalTemplate.Enabled;
			// removeButton additionally needs the member list to have focus and a selected item,
			// and the local template to be unchecked.
			this.removeButton.Enabled = this.listBoxMembers.Focused && this.radioButtonNTSecurity.Checked &&
				((listBoxMembers.SelectedIndex >= 0) ? !this.radioButtonLocalTemplate.Checked : false);

		}

		/// <summary>
		/// A switch between radio buttons raises CheckedChanged on the button losing its check and
		/// on the one gaining it, so the state is recomputed twice. The result is the same both
		/// times.
		/// </summary>
		private void radioButtonLocalTemplate_CheckedChanged(object sender, System.EventArgs e)
		{
			this.EnableSubControls();
		}

		private void radioButtonNTSecurity_CheckedChanged(object sender, System.EventArgs e)
		{
			this.EnableSubControls();
		}

		private void radioButtonCertificateBased_CheckedChanged(object sender, System.EventArgs e)
		{
			this.EnableSubControls();
		}

		private void radioButtonIntegratedSecurity_CheckedChanged(object sender, System.EventArgs e)
		{
			this.EnableSubControls();
		}

		/// <summary>
		/// Recomputes when the panel is shown, because focus-dependent states such as removeButton
		/// may be out of date.
		/// </summary>
		private void RC_AgentSecure_VisibleChanged(object sender, System.EventArgs e)
		{
			this.EnableSubControls();
		}

        private void ResetListSelectedItem()
        {
            this.listBoxMembers.SelectedIndex = -1; //Clear its selected index
        }

        private void ResetViewOnlySelectedItem()
        {
            this.listBoxViewOnly.SelectedIndex = -1; //Clear its selected index
        }

        /// <summary>
        /// Moves the selected full-control name to the view-only list.
        /// </summary>
        private void buttonAddViewGroup_Click(object sender, EventArgs e)
        {
            // With no selection, this click only selects the first member and clears the view-only
            // selection, so a second click performs the move.
            if (-1 == this.listBoxMembers.SelectedIndex)
            {
                this.listBoxViewOnly.SelectedIndex = -1;
                if (0 != this.listBoxMembers.Items.Count)
                {
                    this.listBoxMembers.SelectedIndex = 0;
                }
                this.EnableSubControls();
                return;
            }

            // The item and its index are read before RemoveAt so the item can be added to the
            // other list and the selection moved to its neighbour.
            object selectedItem = this.listBoxMembers.SelectedItem;
            this.listBoxViewOnly.Items.Add(selectedItem);
            int selectedIndex = this.listBoxMembers.SelectedIndex;
            this.listBoxMembers.Items.RemoveAt(this.listBoxMembers.SelectedIndex);

            this.selectNextItem(this.listBoxMembers, selectedIndex);

            this.EnableSubControls();
        }

        /// <summary>
        /// The reverse move, from the view-only list back to full control, following the same steps
        /// and the same first-click selection rule.
        /// </summary>
        private void buttonRemoveViewGroup_Click(object sender, EventArgs e)
        {
            if (-1 == this.listBoxViewOnly.SelectedIndex)
            {
                this.listBoxMembers.SelectedIndex = -1;
                if (0 != this.listBoxViewOnly.Items.Count)
                {
                    this.listBoxViewOnly.SelectedIndex = 0;
                }
                this.EnableSubControls();
                return;
            }

            object selectedItem = this.listBoxViewOnly.SelectedItem;
            this.listBoxMembers.Items.Add(selectedItem);
            int selectedIndex = this.listBoxViewOnly.SelectedIndex;
            this.listBoxViewOnly.Items.RemoveAt(this.listBoxViewOnly.SelectedIndex);

            this.selectNextItem(this.listBoxViewOnly, selectedIndex);

            this.EnableSubControls();
        }

        private void listBoxMembers_Enter(object sender, EventArgs e)
        {
            // Clearing the other list's selection means only one move button can be enabled,
            // matching the list the user is working in.
            this.ResetViewOnlySelectedItem();

            // Selects the first item on entry, so the move buttons are usable straight away when
            // the list has items.
            if ((-1 == this.listBoxMembers.SelectedIndex) && 0 != this.listBoxMembers.Items.Count)
            {
                this.listBoxMembers.SelectedIndex = 0;
            }

            this.EnableSubControls();
        }

        private void listBoxViewOnly_Enter(object sender, EventArgs e)
        {
            this.ResetListSelectedItem();

            if ((-1 == this.listBoxViewOnly.SelectedIndex) && 0 != this.listBoxViewOnly.Items.Count)
            {
                this.listBoxViewOnly.SelectedIndex = 0;
            }

            this.EnableSubControls();
        }

        /// <summary>
        /// Double-clicking a member moves it to the view-only list.
        /// </summary>
        private void listBoxMembers_DoubleClick(object sender, EventArgs e)
        {
            this.buttonAddViewGroup_Click(sender, e);
        }

        /// <summary>
        /// Double-clicking a view-only entry moves it back to full control.
        /// </summary>
        private void listBoxViewOnly_DoubleClick(object sender, EventArgs e)
        {
            this.buttonRemoveViewGroup_Click(sender, e);
        }

        private void RC_AgentSecure_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // The Space key moves a name in the direction given by whichever list or move button
            // has focus. Setting Handled stops the list from also acting on the key.
            if (' ' == e.KeyChar)                            
            {
                if (this.listBoxMembers.Focused || this.buttonAddViewGroup.Focused)
                {
                    this.buttonAddViewGroup_Click(sender, e);
                    e.Handled = true;
                }
                else if (this.listBoxViewOnly.Focused || this.buttonRemoveViewGroup.Focused)
                {
                    this.buttonRemoveViewGroup_Click(sender, e);
                    e.Handled = true;
                }
            }
        }

        private void listBoxViewOnly_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // The list box receives the key press itself, so it forwards it to the shared handler.
            RC_AgentSecure_KeyPress(sender, e);
        }

        private void listBoxMembers_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            this.RC_AgentSecure_KeyPress(sender, e);
        }

        private void checkBoxNotInstallViewOnlyGroup_CheckedChanged(object sender, EventArgs e)
        {
            // Changes only the highlight colour. The stored flag is read from Checked in OnOk.
            if (this.checkBoxNotInstallViewOnlyGroup.Checked)
            {
                this.listBoxViewOnly.BackColor = SystemColors.Info;
            }
            else
            {
                this.listBoxViewOnly.BackColor = SystemColors.Window;
            }
        }
	}

    /// <summary>
    /// Static wrappers over Netapi32. Each buffer the API allocates is released with
    /// NetApiBufferFree after it has been marshalled into managed strings.
    /// </summary>
    public class NETAPI32DLL
    {
        /// <summary>
        /// Passing this as the preferred length lets the API size each buffer itself.
        /// </summary>
        private static uint MAX_PREFERRED_LENGTH = 0xFFFFFFFF;
        private static uint ERROR_MORE_DATA = 234;
        private static uint NetWkstaGetInfo_Level = 102;
        /// <summary>
        /// The number of entries requested on each page of NetQueryDisplayInformation.
        /// </summary>
        private static uint MAX_ENTRY_NUM = 1000;
        private static uint NetQueryDisplayInformation_Group_Level = 3;
        private static uint NetQueryDisplayInformation_User_Level = 1;
        private static uint DsEnumerateDomainTrusts_Flag = 0x0000003F;

        [DllImport("Netapi32.dll")]
        static extern int NetApiBufferFree(IntPtr Buffer);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        static extern int NetGetJoinInformation(string servername,
            out string lpNameBuffer, out int joinstatus);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        static extern int NetQueryDisplayInformation(string servername, UInt32 Level, UInt32 Index, 
            UInt32 EntriesRequested, UInt32 PreferredMaximumLength, ref UInt32 returnedentrycount, 
            out IntPtr bufptr);

        [DllImport("Netapi32", CharSet = CharSet.Unicode)]
        private static extern
            int DsEnumerateDomainTrusts(
            string serverName,
            UInt32 flags,
            out IntPtr pBuf,
            out int domainCount
            );

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        static extern int NetWkstaGetInfo(string servername, uint level, out IntPtr bufptr);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern int NetGetDCName(string servername, string domainname, out IntPtr bufptr);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        static extern int NetServerEnum(string servername, uint level, out IntPtr bufptr, uint prefmaxlen,
                                  ref uint entriesread, ref uint totalentries, uint servertype,
                                          string domain, ref uint resume_handle);

        /// <summary>
        /// Get JoinInformation. 
        /// </summary>
        /// <param name="domain">the domain </param>
        /// <param name="joinstatus">whether the computer joined the domain.</param>
        /// <returns>NERR_Success if the function succeeds; otherwise, the error code. </returns>
        public static int GetJoinInformation(out string domain, out int joinstatus)
        {        
            // A null server name targets the local computer. The joined domain or workgroup name
            // is returned through the out string.
            int nErrorCode = NetGetJoinInformation(null, out domain, out joinstatus);

            return nErrorCode;
        }

        /// <summary>
        /// Get PDCServer Name by specified domain.
        /// </summary>
        /// <param name="domainname">the specified domain.</param>
        /// <param name="pdcservername">the servername returned.</param>
        /// <returns>NERR_Success if the function succeeds; otherwise, the error code. </returns>
		public static int GetPDCServerName(string domainname, ref string pdcservername)
        {
            IntPtr buffer = System.IntPtr.Zero;
            // The buffer is read and freed only when the call returns 0. On any error the method
            // returns only the error code and leaves pdcservername as it was.
            int errorcode = NetGetDCName(null, domainname, out buffer);

            if (errorcode == 0)
            {
                pdcservername = System.Runtime.InteropServices.Marshal.PtrToStringUni(buffer);
                NetApiBufferFree(buffer);
            }
            return errorcode;
        }

        /// <summary>
        /// Get domain name of current computer.
        /// </summary>
        /// <param name="domainname">return current domain's name.</param>
        /// <returns></returns>
        public static int GetDomainName(ref string domainname)
        {
            IntPtr buffer = System.IntPtr.Zero;
            uint level = NetWkstaGetInfo_Level;
            // Level 102 fills a WKSTA_INFO_102 structure, and its langroup field gives the domain
            // or workgroup name of the local workstation.
            int errorcode = NetWkstaGetInfo(null, level, out buffer);
            if (errorcode == 0)
            {
                WKSTA_INFO_102 wksta_info_102 = new WKSTA_INFO_102();
                wksta_info_102 = (WKSTA_INFO_102)System.Runtime.InteropServices.Marshal.PtrToStructure(
                    buffer, typeof(WKSTA_INFO_102)
                    );
                domainname = wksta_info_102.wki102_langroup;
                NetApiBufferFree(buffer);
            }
            
            return errorcode;
        }

        /// <summary>
        /// To get the Local domain name.
        /// </summary>
        /// <returns>the domain name.</returns>
        public static string GetLocalDomainName()
        {
            // Read from the process environment rather than from Netapi32, so on a workgroup
            // machine it gives the account's domain, which can be the computer name.
            return System.Environment.UserDomainName;
        }

        /// <summary>
        /// Get the local group's name list of the specifed service.
        /// </summary>
        /// <param name="servername">the specifed service.</param>
        /// <param name="groupnameList">the local group's name list.</param>
        /// <returns>the error code. </returns>
        public static int GetGroupNameList(string servername, ref System.Collections.Specialized.NameValueCollection groupnameList)
        {
            // Reads the groups page by page. Each call resumes at index and returns up to
            // MAX_ENTRY_NUM entries, and the loop continues while the API reports ERROR_MORE_DATA.
            int errorcode = 0;
            uint index = 0;
            uint returnedentrycount = 0;
            IntPtr buffer = System.IntPtr.Zero;
            uint level = NetQueryDisplayInformation_Group_Level;
            uint entriesrequested = MAX_ENTRY_NUM;
            uint preferredmaxlen = MAX_PREFERRED_LENGTH;
            do
            {
                errorcode = NetQueryDisplayInformation(servername, level, index, entriesrequested, preferredmaxlen,
                                                       ref returnedentrycount, out buffer);
                if (errorcode == 0 || errorcode == ERROR_MORE_DATA)
                {
                    NET_DISPLAY_GROUP netgroup = new NET_DISPLAY_GROUP();
                    IntPtr tmpBuff = (IntPtr)buffer;
                    uint i;
                    for (i = 0; i < returnedentrycount; i++)
                    {
                        netgroup = (NET_DISPLAY_GROUP)System.Runtime.InteropServices.Marshal.PtrToStructure(
                           tmpBuff, typeof(NET_DISPLAY_GROUP)
                           );
                        // NameValueCollection keeps names as keys, with the comment as the value.
                        // Entries already present in the passed collection count toward the cap
                        // below.
                        groupnameList.Add(netgroup.grpi3_name,netgroup.grpi3_comment);

                        // Entries sit back to back in the buffer, so the pointer advances by one
                        // structure size for each entry.
                        tmpBuff = (IntPtr)((int)tmpBuff + System.Runtime.InteropServices.Marshal.SizeOf(typeof(NET_DISPLAY_GROUP)));
                        // After the inner loop, index holds the resume point of the last entry,
                        // which is where the next page starts.
                        index = netgroup.grpi3_next_index;
                    }
                    NetApiBufferFree(buffer);

                    // The cap is checked only after a whole page. For example, 4,500 groups plus a
                    // page of 1,000 gives 5,500 before the loop stops, and the method then returns
                    // ERROR_MORE_DATA.
                    if (groupnameList.Count > 5000)
                    {
                        break;
                    }
                }
            } while (errorcode == ERROR_MORE_DATA);
            
            return errorcode;
        }

        /// <summary>
        /// Get the users' name list of the specifed service.
        /// </summary>
        /// <param name="servername">the specifed service.</param>
        /// <param name="usercollection">the users' name list.</param>
        /// <returns>the error code. </returns>
        public static int GetUserNameList(string servername, ref System.Collections.Specialized.NameValueCollection usercollection)
        {
            // Same paging scheme as GetGroupNameList, but at the user display level and with a
            // larger cap.
            int errorcode = 0;
            uint index = 0;
            uint returnedentrycount = 0;
            IntPtr buffer = System.IntPtr.Zero;
            uint level = NetQueryDisplayInformation_User_Level;
            uint entriesrequested = MAX_ENTRY_NUM;
            uint preferredmaxlen = MAX_PREFERRED_LENGTH;
            do
            {
                errorcode = NetQueryDisplayInformation(servername, level, index, entriesrequested, preferredmaxlen,
                                                       ref returnedentrycount, out buffer);

                if (errorcode == 0 || errorcode == ERROR_MORE_DATA)
                {
                    NET_DISPLAY_USER netuser = new NET_DISPLAY_USER();
                    IntPtr tmpBuff = (IntPtr)buffer;
                    uint i;
                    for (i = 0; i < returnedentrycount; i++)
                    {
                        netuser = (NET_DISPLAY_USER)System.Runtime.InteropServices.Marshal.PtrToStructure(
                           tmpBuff, typeof(NET_DISPLAY_USER)
                           );
                        usercollection.Add(netuser.usri1_name, netuser.usri1_comment);

                        tmpBuff = (IntPtr)((int)tmpBuff + System.Runtime.InteropServices.Marshal.SizeOf(typeof(NET_DISPLAY_USER)));
                        index = netuser.usri1_next_index;
                    }
                    NetApiBufferFree(buffer);

                    // Stops after more than 10,000 names. After a break the return value is
                    // ERROR_MORE_DATA, so callers can tell that the list is partial.
                    if (usercollection.Count > 10000)
                    {
                        break;
                    }
                }

            } while (errorcode == ERROR_MORE_DATA);
            
            return errorcode;
        }

        /// <summary>
        /// Get trusted domain 's name collection.
        /// </summary>
        /// <param name="trustedDCList">the trusted domain 's name collection.</param>
        /// <returns>the error code. </returns>
        public static int GetTrustedDomainList(ref System.Collections.ArrayList trustedDCList)
        {
            IntPtr pBuf = System.IntPtr.Zero;

            Type type = typeof(PDS_DOMAIN_TRUSTS);
            int domainCount = 0;
            PDS_DOMAIN_TRUSTS pdsdt;
            int result = -1;

            try
            {
                // A null server queries the local computer, using the trust-type flags held in
                // DsEnumerateDomainTrusts_Flag.
                result = NETAPI32DLL.DsEnumerateDomainTrusts(
                    null, DsEnumerateDomainTrusts_Flag, out pBuf, out domainCount
                    );
                if (result == 0)
                {
                    // Walks the returned array of domainCount structures and adds only trusts that
                    // have a NetBIOS name.
                    int pBufAddress = (int)pBuf;
                    for (int i = 0; i < domainCount; i++)
                    {
                        pdsdt = (PDS_DOMAIN_TRUSTS)Marshal.PtrToStructure(new IntPtr(pBufAddress), type);
                        
                        if (pdsdt.netbiosDomainName != null)
                        {
                            trustedDCList.Add(pdsdt.netbiosDomainName);
                        }

                        //Move to the next structure
                        pBufAddress += Marshal.SizeOf(type);
                    }
                }
            }
            finally
            {
                // Runs even when marshalling throws, so the API buffer is released on every path.
                NetApiBufferFree(pBuf);
                pBuf = System.IntPtr.Zero;
            }
        

            return result;
        }
    }
    
    /// <summary>
    /// Linux inventory panel. Its only behaviour is setting the help ID, and everything else comes
    /// from NixInventory.
    /// </summary>
    public class LinuxInventory : NixInventory
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public LinuxInventory()
        {
            InitializeComponent();
            // Set after InitializeComponent so the base panel reports this panel's help topic.
            this.CurrentHelpID = CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ClientConfiguration_LinuxInventory_Panel; //6262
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

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

    }
}
