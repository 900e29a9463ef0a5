/*
 * Hosts the console tool window for mobile policies: a toolbar above a tree-and-list control whose
 * root is a MobilePolicyRootNode wrapped in MobileTreeListNodeWrapper. On load, the edit-settings
 * right decides whether the policy, configuration and delete buttons are enabled. The two license
 * checks decide which entries the configuration split button offers and what its main click opens.
 * Each toolbar dialog is modal, and RefreshForm then reloads the tree while keeping expansion and
 * selection. Static helpers let the host check view rights and licensing without a form instance.
 * CredentialsConverter turns Wi-Fi credentials into a localized summary for property grids.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.UserManagement.Common;
using Mobile.WinUI.PolicyNodes;
using Mobile.WinUI.Framework;
using System.Collections.Generic;
using CyviVia.ManagementSuite.WinConsole.Help;
using Mobile.Public.Configurations;

namespace Mobile.WinUI
{
	public class MobilePolicyPluginForm : ToolForm
	{
		#region Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
        private ToolStrip toolStrip1;
        private TreeListControl treeView1;
        private ToolStripButton toolStripButtonRefresh;
        private ImageList _imageList;
        private ToolStripButton _helpButton;
        private ToolStripButton toolStripPoliciesBtn;
        private ToolStripButton toolStripConfigsBtn;
        private ToolStripButton adPoliciesBtn;
        private ToolStripButton toolStripDeleteBtn;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components owns the image list created with it in InitializeComponent, so
				// disposing it also releases that list.
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        private ToolStripButton toolStripConfiguration;
        private ToolStripSplitButton toolStripConfigsSplitButton;
        private ToolStripMenuItem selmelinToolStripMenuItem;
        private ToolStripMenuItem thinkSlateToolStripMenuItem;
        

		/// <summary>
		/// Builds the designer layout. Load later clears the dropdown items added here, rebuilds
		/// them from the licenses and overrides the Enabled states.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MobilePolicyPluginForm));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripConfiguration = new System.Windows.Forms.ToolStripButton();
            this.adPoliciesBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripPoliciesBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripConfigsBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripConfigsSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.selmelinToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.thinkSlateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDeleteBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRefresh = new System.Windows.Forms.ToolStripButton();
            this._helpButton = new System.Windows.Forms.ToolStripButton();
            this.treeView1 = new CyviVia.ManagementSuite.WinConsole.TreeListControl();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripConfiguration,
            this.adPoliciesBtn,
            this.toolStripPoliciesBtn,
            this.toolStripConfigsBtn,
            this.toolStripConfigsSplitButton,
            this.toolStripDeleteBtn,
            this.toolStripButtonRefresh,
            this._helpButton});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripConfiguration
            // 
            this.toolStripConfiguration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripConfiguration, "toolStripConfiguration");
            this.toolStripConfiguration.Name = "toolStripConfiguration";
            this.toolStripConfiguration.Click += new System.EventHandler(this.toolStripConfiguration_Click);
            // 
            // adPoliciesBtn
            // 
            this.adPoliciesBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.adPoliciesBtn, "adPoliciesBtn");
            this.adPoliciesBtn.Name = "adPoliciesBtn";
            this.adPoliciesBtn.Click += new System.EventHandler(this.adPoliciesBtn_Click);
            // 
            // toolStripPoliciesBtn
            // 
            this.toolStripPoliciesBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripPoliciesBtn, "toolStripPoliciesBtn");
            this.toolStripPoliciesBtn.Name = "toolStripPoliciesBtn";
            this.toolStripPoliciesBtn.Click += new System.EventHandler(this.toolStripPoliciesBtn_Click);
            // 
            // toolStripConfigsBtn
            // 
            this.toolStripConfigsBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripConfigsBtn, "toolStripConfigsBtn");
            this.toolStripConfigsBtn.Name = "toolStripConfigsBtn";
            this.toolStripConfigsBtn.Click += new System.EventHandler(this.toolStripConfigsBtn_Click);
            // 
            // toolStripConfigsSplitButton
            // 
            this.toolStripConfigsSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripConfigsSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selmelinToolStripMenuItem,
            this.thinkSlateToolStripMenuItem});
            resources.ApplyResources(this.toolStripConfigsSplitButton, "toolStripConfigsSplitButton");
            this.toolStripConfigsSplitButton.Name = "toolStripConfigsSplitButton";
            // 
            // selmelinToolStripMenuItem
            // 
            this.selmelinToolStripMenuItem.Name = "selmelinToolStripMenuItem";
            resources.ApplyResources(this.selmelinToolStripMenuItem, "selmelinToolStripMenuItem");
            this.selmelinToolStripMenuItem.Click += new System.EventHandler(this.toolStripConfigsSplitButton_ButtonClick);
            // 
            // thinkSlateToolStripMenuItem
            // 
            this.thinkSlateToolStripMenuItem.Name = "thinkSlateToolStripMenuItem";
            resources.ApplyResources(this.thinkSlateToolStripMenuItem, "thinkSlateToolStripMenuItem");
            this.thinkSlateToolStripMenuItem.Click += new System.EventHandler(this.thinkSlateToolStripMenuItem_Click);
            // 
            // toolStripDeleteBtn
            // 
            this.toolStripDeleteBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripDeleteBtn, "toolStripDeleteBtn");
            this.toolStripDeleteBtn.Name = "toolStripDeleteBtn";
            this.toolStripDeleteBtn.Click += new System.EventHandler(this.toolStripDeleteBtn_Click);
            // 
            // toolStripButtonRefresh
            // 
            this.toolStripButtonRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonRefresh, "toolStripButtonRefresh");
            this.toolStripButtonRefresh.Name = "toolStripButtonRefresh";
            this.toolStripButtonRefresh.Click += new System.EventHandler(this.toolStripButtonRefresh_Click);
            // 
            // _helpButton
            // 
            this._helpButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this._helpButton, "_helpButton");
            this._helpButton.Image = global::Mobile.WinUI.Resources.help18blue;
            this._helpButton.Name = "_helpButton";
            this._helpButton.Click += new System.EventHandler(this._helpButton_Click);
            // 
            // treeView1
            // 
            this.treeView1.CanKeyboardPaste = true;
            resources.ApplyResources(this.treeView1, "treeView1");
            this.treeView1.FixedToolBarButtons = new string[0];
            this.treeView1.Name = "treeView1";
            this.treeView1.ToolBar = null;
            this.treeView1.ViewImageList = null;
            // 
            // _imageList
            // 
            this._imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this._imageList, "_imageList");
            this._imageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // MobilePolicyPluginForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "MobilePolicyPluginForm";
            this.Load += new System.EventHandler(this.MobilityPluginForm_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		IMobileServices _services;
		/// <summary>
		/// Records which dialog a click on the main part of the split button should open; Load uses
		/// it only to make that choice.
		/// </summary>
		enum PAYLOADHANDLERS
		{
			General, 
			ThinkPad
		};
		/// <summary>
		/// Set in the constructor before InitializeComponent, so it always refers to the most
		/// recently constructed form.
		/// </summary>
		static MobilePolicyPluginForm _sMobilityForm;
		public static MobilePolicyPluginForm Form => _sMobilityForm;

		MobileTreeListNodeWrapper _rootNode;

		public MobilePolicyPluginForm()
		{
			_services = MobileServices.GetInstance();

			_sMobilityForm = this;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		Icons _icons;

        private void MobilityPluginForm_Load(object sender, EventArgs e)
        {
            // The denied branch also disables the delete button. The allowed branch leaves the
            // delete button alone; the selection handlers set it later.
            if (_services.RightCheckEditSettings())
            {
                adPoliciesBtn.Enabled = true;
                toolStripPoliciesBtn.Enabled = true;
                toolStripConfigsSplitButton.Enabled = true;
                toolStripConfigsBtn.Enabled = true;

                // Removes the designer's dropdown items, so that only the entries allowed by the
                // licenses remain.
                toolStripConfigsSplitButton.DropDown.Items.Clear();
                // If both licenses hold, the dropdown has two entries and a main click opens the
                // container dialog. If only the second license holds, there is one entry and a
                // main click opens ConfigurationsForm. If neither holds, the dropdown is empty and
                // no click handler is attached.
                PAYLOADHANDLERS handler;
                if (_services.IsMDMLicensed())
                {
                    toolStripConfigsSplitButton.DropDown.Items.Add(_services.GetLocalizedString("ContextMenu_ViewSelmelinPayloads"), null, new EventHandler(toolStripConfigsSplitButton_ButtonClick));
                    handler = PAYLOADHANDLERS.General;
                    toolStripConfigsSplitButton.ButtonClick += new EventHandler(toolStripConfigsSplitButton_ButtonClick);
                }
                else
                {
                    handler = PAYLOADHANDLERS.ThinkPad;
                }
                if (_services.IsEvritraLicensed())
                {
                    toolStripConfigsSplitButton.DropDown.Items.Add(_services.GetLocalizedString("ContextMenu_ViewPayloads"), null, new EventHandler(thinkSlateToolStripMenuItem_Click));
                    // The second license claims the main click only when the first license did
                    // not.
                    if (handler == PAYLOADHANDLERS.ThinkPad)
                    {
                        toolStripConfigsSplitButton.ButtonClick += new EventHandler(thinkSlateToolStripMenuItem_Click);
                    }
                }
            }
            else
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Policy settings permission denied");
                adPoliciesBtn.Enabled = false;
                toolStripPoliciesBtn.Enabled = false;
                toolStripConfigsSplitButton.Enabled = false;
                toolStripConfigsBtn.Enabled = false;
                toolStripDeleteBtn.Enabled = false;
            }

            // _icons wraps the designer image list; its ImageList becomes the tree's image list
            // once the root is attached.
            _icons = new Icons(_imageList);

            _rootNode = new MobileTreeListNodeWrapper(new MobilePolicyRootNode(), null);
            treeView1.SetRootTreeNodes(new TreeListNode[] { _rootNode });
            treeView1.ViewImageList = _icons.ImageList;
            _rootNode.Expand();

            // Both selection events recompute the delete button, so its state follows a selection
            // made in either the list or the tree.
            treeView1.ListView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
            treeView1.TreeView.AfterSelect += new TreeViewEventHandler(TreeView_AfterSelect);
        }

        private void toolStripButtonRefresh_Click(object sender, EventArgs e)
        {
            RefreshForm();
        }

        public void RefreshForm()
        {
            // Falls back to the root when nothing is selected.
            TreeListNode selectedNode = treeView1.TreeView.SelectedNode;
            if (selectedNode == null)
            {
                selectedNode = _rootNode;
            }

            treeView1.SaveExpandedNodes();
            // The path, not the node object, is kept, so that the same item can be found again in
            // the rebuilt tree.
            string fullyQualifiedPath = selectedNode.FullyQualifiedPath;

            _rootNode.Refresh();
            treeView1.RestoreExpandedNodes();

            // The path lookup can fail, for example after the selected configuration was deleted.
            // The root is then selected and scrolled into view.
            TreeListNode newNode = _rootNode.FindFullyQualifiedChild(fullyQualifiedPath, true);
            if (newNode == null)
            {
                newNode = _rootNode;
            }

            treeView1.TreeView.SelectedNode = newNode;
            newNode.EnsureVisible();
        }

        /// <summary>
        /// Static and based on MobileServices.GetInstance(), so it needs no form; it checks only
        /// the view-plugin right.
        /// </summary>
        public static bool VerifyRights(IAuthPlugin AuthPlugin)
        {
            IMobileServices services = MobileServices.GetInstance();
            return services.RightCheckViewPlugin();
        }

        /// <summary>
        /// Returns true if either license holds, and logs a line only when both checks fail.
        /// </summary>
        public static bool IsLicenseAuthorized()
        {
            bool result = false;

            //if any licenses are valid return true
            IMobileServices services = MobileServices.GetInstance();
            if (services.IsEvritraLicensed() || services.IsMDMLicensed())
            {
                result = true;
            }
            else
            {
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Mobile Management is not licensed");
            }
            return result;
        }

        private void _helpButton_Click(object sender, EventArgs e)
        {
            HelpApi.Help.ShowHelp(HelpIDs.Mobile_Policies);
        }

        private void adPoliciesBtn_Click(object sender, EventArgs e)
        {
            // Shown modally with this form as owner. The tree is reloaded after the dialog closes;
            // the same pattern is used by the other toolbar dialogs.
            Policies.UserPoliciesForm userPolicyForm = new Policies.UserPoliciesForm(_services);
            userPolicyForm.ShowDialog(this);
            userPolicyForm.Dispose();
            RefreshForm();
        }

        private void toolStripPoliciesBtn_Click(object sender, EventArgs e)
        {
            Policies.PoliciesForm policiesForm = new Policies.PoliciesForm(_services);
            policiesForm.ShowDialog(this);
            policiesForm.Dispose();
            RefreshForm();
        }

        private void toolStripConfigsBtn_Click(object sender, EventArgs e)
        {
            Policies.ConfigurationsForm configurationsForm = new Policies.ConfigurationsForm(_services);
            configurationsForm.ShowDialog(this);
            configurationsForm.Dispose();
            RefreshForm();
        }

        private void toolStripConfiguration_Click(object sender, EventArgs e)
        {
            // Unlike the other dialogs, this one opens without an owner and is not followed by a
            // refresh.
            Settings.Configure_Dialog configure = new Settings.Configure_Dialog();
            configure.ShowDialog();
            configure.Dispose();
        }

        private void toolStripDeleteBtn_Click(object sender, EventArgs e)
        {
            List<MobileTreeListNodeWrapper> deletableNodes = new List<MobileTreeListNodeWrapper>();
            // The foreach cast requires every selected node to be a MobileTreeListNodeWrapper.
            foreach (MobileTreeListNodeWrapper node in treeView1.SelectedNodes)
            {
                if (node.DeleteSupported)
                {
                    deletableNodes.Add(node);
                }
            }
            // Nothing happens when no selected node allows deletion. Otherwise the first node's
            // HandleDelete receives the whole array, so one node handles the batch.
            if (deletableNodes.Count > 0)
            {
                deletableNodes[0].HandleDelete(deletableNodes.ToArray());
            }
        }

        /// <summary>
        /// Returns true as soon as one selected node allows deletion, and false for an empty
        /// selection.
        /// </summary>
        private bool ShouldEnableDeleteButton()
        {
            bool retVal = false;
            foreach (MobileTreeListNodeWrapper node in treeView1.SelectedNodes)
            {
                if (node.DeleteSupported)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            toolStripDeleteBtn.Enabled = ShouldEnableDeleteButton();
        }

        private void TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            toolStripDeleteBtn.Enabled = ShouldEnableDeleteButton();
        }

        private void toolStripConfigsSplitButton_ButtonClick(object sender, EventArgs e)
        {
            Policies.Athena.AthenaContainerForm edForm = new Policies.Athena.AthenaContainerForm(_services);
            edForm.ShowDialog();
            edForm.Dispose();
            RefreshForm();
            
        }

        private void thinkSlateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Policies.ConfigurationsForm configurationsForm = new Policies.ConfigurationsForm(_services);
            configurationsForm.ShowDialog(this);
            configurationsForm.Dispose();
            RefreshForm();
        }
	}
}

namespace Mobile.WinUI.Policies
{
	#region Converters
	/// <summary>
	/// Display-only converter for a Credentials value in a property grid.
	/// </summary>
	public class CredentialsConverter : StringConverter
	{
		public override Boolean CanConvertTo(ITypeDescriptorContext context,
			Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

        public override Object ConvertTo(ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture, Object value,
			Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				IMobileServices services = MobileServices.GetInstance();
				if (value == null)
				{
					return services.GetLocalizedString("Value_None");
				}
				else if (value is Mobile.Public.Configurations.Wifi.Credentials)
				{
					Mobile.Public.Configurations.Wifi.Credentials credentials = (Mobile.Public.Configurations.Wifi.Credentials)value;
					// Shown as none when certificates are chosen but either index is -1, or when
					// user credentials are chosen with no user ID. For example, UseCert true with
					// CACertificateIndex 2 and UserCertificateIndex -1 gives Value_None.
					if (credentials.UseCert && (credentials.CACertificateIndex == -1 || credentials.UserCertificateIndex == -1) ||
						!credentials.UseCert && String.IsNullOrEmpty(credentials.UserID))
					{
						return services.GetLocalizedString("Value_None");
					}
					else
					{
						return services.GetLocalizedString(credentials.UseCert ? "Value_UseCert" : "Value_UseCreds");
					}
				}
			}

			// Targets other than string, and values that are not null or Credentials, go to the
			// base StringConverter.
			return base.ConvertTo(context, culture, value, destinationType);
		}


		public override Boolean CanConvertFrom(ITypeDescriptorContext context,
			Type sourceType)
		{
			// Refusing string input means text typed into the grid cannot be turned back into a
			// value.
			if (sourceType == typeof(string))
			{
				return false;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override Boolean GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// No dropdown of standard values is offered.
			return false;
		}

		public override Boolean GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return false;
		}

	}
    #endregion
}
