/*
 * Modal picker that lists the alert event configurations supplied by the console's AlertForm tool
 * and lets the user build a list of chosen ones. On Load, the tree is filled through
 * GetAllEventConfigList, skipping the item whose internal name is coreservice. Add copies the
 * selected node's item into _selectedEventConfigs, and Remove takes the list-box selections out of
 * it. After each change the list box is rebound to that ArrayList, and UpdateButtonStatus sets
 * Add, Remove and OK from the current focus and selections. Callers read SelectedEventConfigs
 * after the dialog closes with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.AlertBiz;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using System.Collections;
using System.Resources;

namespace ClientConfig
{
    /// <summary>
    /// Summary description for AddEventConfig.
    /// </summary>
    public class AddEventConfig : Form
    {
        private IContainer components;
        private ListBox listBoxSelectedEventConfigs;
        private Label label1;
        private Button cancelButton;
        private Button okButton;
        private TreeView treeViewEventConfigs;
        private Button buttonAdd;
        private Button buttonRemove;
        private Label label9;
        /// <summary>
        /// Holds every configuration returned by the tool; each fetch replaces the whole list.
        /// </summary>
        private ArrayList _allEventConfigs = new ArrayList();
        /// <summary>
        /// Holds the user's choices in the order they were added; the list box binds to it, and
        /// SelectedEventConfigs returns this same instance.
        /// </summary>
        private ArrayList _selectedEventConfigs = new ArrayList();

        private ImageList _viewImageList;


        #region constructor
        public AddEventConfig()
        {
            _selectedEventConfigs.Clear();
            InitializeComponent();
        }
        #endregion

        #region public properties
        public ArrayList SelectedEventConfigs
        {
            get
            {
                return _selectedEventConfigs;
            }
        }
        #endregion

        #region event handling
        private void AddEventConfig_Load(object sender, EventArgs e)
        {
            // The tree gets focus before UpdateButtonStatus runs, because Add is enabled only
            // while the tree is focused.
            treeViewEventConfigs.ImageList = this._viewImageList;
            treeViewEventConfigs.Focus();
            PopulateTree();
            UpdateButtonStatus();
        }
        #endregion

        private void PopulateTree()
        {
            GetAllEventConfigList();
            foreach (EventConfigItem item in _allEventConfigs)
            {              
                // The coreservice configuration is never offered. Every other item becomes a
                // top-level node tagged with its EventConfigItem, so the tree is flat.
                if (item.ConfigInternalName == "coreservice")
                    continue;
                System.Windows.Forms.TreeNode tn = new System.Windows.Forms.TreeNode();
                tn.Tag = item;
                tn.Text = item.ConfigName;
                treeViewEventConfigs.Nodes.Add(tn);
                
            }
        }

        public void GetAllEventConfigList()
        {
            _allEventConfigs.Clear();

            // If the AlertForm tool is missing or does not implement IEventConfig, the list stays
            // empty and the tree shows nothing.
            IEventConfig eventConfig = FormMain.GetTool("AlertForm", false, true) as IEventConfig;
            if (eventConfig != null)
            {
                _allEventConfigs = eventConfig.GetEventConfigs();
                // get sorted eventlist
                try
                {
                    // ArrayList.Sort throws when the items cannot be compared; the exception is
                    // ignored and the list is used as it stands.
                    _allEventConfigs.Sort();
                }
                catch (Exception)
                { }
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // Contains compares with Equals, so adding the same item twice keeps a single entry
            // and skips the refresh.
            EventConfigItem item = (EventConfigItem)this.treeViewEventConfigs.SelectedNode.Tag;


            // add item to selected list only if it doesn't exist yet
            if (!_selectedEventConfigs.Contains(item))
            {
                _selectedEventConfigs.Add(item);
                RefreshSelectedEventConfigListSettings();
            }

            treeViewEventConfigs.Focus();
            UpdateButtonStatus();
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {

            foreach (EventConfigItem item in listBoxSelectedEventConfigs.SelectedItems)
            {
                _selectedEventConfigs.Remove(item);
            }
            if (this.listBoxSelectedEventConfigs.Items.Count > 0)
                this.listBoxSelectedEventConfigs.SelectedIndex = 0;

            RefreshSelectedEventConfigListSettings();

            UpdateButtonStatus();
        }

        private void RefreshSelectedEventConfigListSettings()
        {
            // DataSource is cleared first because Items cannot be changed while the list is bound.
            // Rebinding to the same ArrayList is what makes the list box show additions and
            // removals, since ArrayList raises no change events.
            listBoxSelectedEventConfigs.DataSource = null;
            listBoxSelectedEventConfigs.Items.Clear();
            listBoxSelectedEventConfigs.DisplayMember = "ConfigName";
            listBoxSelectedEventConfigs.ValueMember = "Guid";
            listBoxSelectedEventConfigs.DataSource = _selectedEventConfigs;
        }


        private void UpdateButtonStatus()
        {
            // OK stays disabled until at least one configuration has been chosen.
            buttonAdd.Enabled = this.treeViewEventConfigs.Focused && this.treeViewEventConfigs.SelectedNode != null;
            buttonRemove.Enabled = this.listBoxSelectedEventConfigs.SelectedItems.Count > 0;
            this.okButton.Enabled = this.listBoxSelectedEventConfigs.Items.Count > 0;
        }



        #region Windows Form Designer generated code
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddEventConfig));
            this.listBoxSelectedEventConfigs = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.treeViewEventConfigs = new System.Windows.Forms.TreeView();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this._viewImageList = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // listBoxSelectedEventConfigs
            // 
            this.listBoxSelectedEventConfigs.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxSelectedEventConfigs, "listBoxSelectedEventConfigs");
            this.listBoxSelectedEventConfigs.Name = "listBoxSelectedEventConfigs";
            this.listBoxSelectedEventConfigs.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxSelectedEventConfigs.SelectedIndexChanged += new System.EventHandler(this.listBoxSelectedEventConfigs_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // treeViewEventConfigs
            // 
            resources.ApplyResources(this.treeViewEventConfigs, "treeViewEventConfigs");
            this.treeViewEventConfigs.Name = "treeViewEventConfigs";
            this.treeViewEventConfigs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewEventConfigs_AfterSelect);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonRemove
            // 
            resources.ApplyResources(this.buttonRemove, "buttonRemove");
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // label9
            // 
            this.label9.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label9.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // _viewImageList
            // 
            this._viewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_viewImageList.ImageStream")));
            this._viewImageList.TransparentColor = System.Drawing.Color.Magenta;
            this._viewImageList.Images.SetKeyName(0, "eventconfig_group.bmp");
            this._viewImageList.Images.SetKeyName(1, "eventconfig.bmp");
            // 
            // AddEventConfig
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.label9);
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.treeViewEventConfigs);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBoxSelectedEventConfigs);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AddEventConfig";
            this.Load += new System.EventHandler(this.AddEventConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The dialog closes through the button's DialogResult of OK; the click itself does nothing
        /// more.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
        }

        private void treeViewEventConfigs_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selecting a node enables Add without the focus check that UpdateButtonStatus
            // applies.
            buttonAdd.Enabled = true;
        }

        private void listBoxSelectedEventConfigs_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtonStatus();
        }
    }

    /// <summary>
    /// Tree node for a configuration group. In a tree using _viewImageList it shows image 0, keyed
    /// eventconfig_group.bmp, both when normal and when selected.
    /// </summary>
    public class ECGroupNode : TreeNode
    {
        public ECGroupNode(EventConfigItem item)
        {
            this.Tag = item;
            this.Text = item.ConfigName;
            this.ImageIndex = 0;
            this.SelectedImageIndex = this.ImageIndex;
        }
    }

    /// <summary>
    /// Tree node for a single configuration. In a tree using _viewImageList it shows image 1, keyed
    /// eventconfig.bmp, both when normal and when selected.
    /// </summary>
    public class ECNode : TreeNode
    {
        public ECNode(EventConfigItem item)
        {
            this.Tag = item;
            this.Text = item.ConfigName;
            this.ImageIndex = 1;
            this.SelectedImageIndex = this.ImageIndex;
        }
    }
}
