/*
 * Lets a user pick the packages that a software distribution task or a launch link will deliver.
 * The choice is stored straight into whatever object the hosting panel manager holds, not in
 * fields of this panel. A combo box of package types drives LoadAvailablePackages, which builds a
 * tree of custom groups and their packages for the current user, each of the user's teams and the
 * public user. Clicking a package node stores it in the preliminary, main or final slot chosen by
 * the radio buttons and refreshes the matching labels; a search box collects matching nodes and
 * the next button steps through them with a highlight. OnLoad must run before ShowPanel, which
 * selects the first combo entry that OnLoad adds, and OnOk requires a main package before the
 * panel may close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Web.Services.Protocols;
using System.Web.UI;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.LaunchPad;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Plugins;

using CyviVia.SWD.Package.Business;

using TreeListNode = CyviVia.ManagementSuite.WinConsole.TreeListNode;
using Global = CyviVia.ManagementSuite.WinConsole.Global;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
    /// <summary>
    /// Panel to select a software distribution package.
    /// </summary>
    public class DistributionPackage : PanelObject
    {
        #region Declarations

        private System.Windows.Forms.Label helpLabel;
        private System.Windows.Forms.Label currentSelectedTitleLabel;
        private System.Windows.Forms.ComboBox _packageTypeComboBox;
        private System.Windows.Forms.ErrorProvider packageErrorProvider;
        private System.Windows.Forms.TreeView availablePackagesView;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox _searchTextBox;
        private System.Windows.Forms.Button nextButton;
        private System.Windows.Forms.RadioButton preRadioButton;
        private System.Windows.Forms.RadioButton mainRadioButton;
        private System.Windows.Forms.RadioButton finalRadioButton;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label preliminaryLabel;
        private System.Windows.Forms.Label finalLabel;
        private System.Windows.Forms.Label mainLabel;
        private System.Windows.Forms.Label preDesclabel;
        private System.Windows.Forms.Label mainDesclabel;
        private System.Windows.Forms.Button clearMainbutton;
        private System.Windows.Forms.Label finalDesclabel;
        /// <summary>
        /// Root of the package tree, recreated by each LoadAvailablePackages call; its Tag is 0,
        /// the group id its children are loaded from, and every search starts from its Nodes.
        /// </summary>
        private System.Windows.Forms.TreeNode _rootnodePackages;
        private Label typeLabel;
        private ToolTip _toolTip;
        /// <summary>
        /// Node currently painted with the search highlight, or null; every path that moves the
        /// highlight restores this node's colors first.
        /// </summary>
        private TreeNode _previousNode;
        /// <summary>
        /// Set once ShowPanel has picked the first package type, so later showings keep the loaded
        /// tree and the user's chosen filter instead of reloading.
        /// </summary>
        protected bool bAlreadySelected;
        /// <summary>
        /// Matches from the latest search in visiting order, or null when nothing matched; replaced
        /// on each search.
        /// </summary>
        private TreeNode[] _searchNodeList;
        /// <summary>
        /// Position in _searchNodeList of the node the next button will show next; every new search
        /// resets it to 0.
        /// </summary>
        private int _iSearchIndex;
        /// <summary>
        /// Holds the colors that ClearNodeColor puts back on a node when its highlight is removed.
        /// </summary>
        private TreeNodeBKColorHandler _nodeColor = new TreeNodeBKColorHandler();

        /// <summary>
        /// Gets a value indicating whether a package has been selected.
        /// </summary>
        /// <value><c>true</c> if a  package has been selected; otherwise, <c>false</c>.</value>
        public bool PackageSelected
        {
            // In link mode only the main slot can count, because the preliminary and final getters
            // always return null there.
            get { return (Package != null || PreliminaryPackage != null || FinalPackage != null); }
        }

        /// <summary>
        /// Get or set the software distribution package that has been selected.
        /// </summary>
        public Package Package
        {
            get
            {
                // For a launch link only a package id is kept, with 0 meaning no package; every
                // read builds a new Package object from that id, so code that reads the property
                // several times gets separate objects.
                if (PanelManager is LinkPropertiesManager)
                {
                    var packageIdn = (PanelManager as LinkPropertiesManager).PackageIdn;
                    if (packageIdn == 0)
                        return null;
                    else
                        return new Package(Global.ConnectionString, packageIdn);
                }
                else
                {
                    // Any other manager is treated as a ScheduledTaskPanelManager whose task is a
                    // SoftwareDistributionTask, and the package is read straight from that task.
                    return (((PanelManager as ScheduledTaskPanelManager).Task) as SoftwareDistributionTask).Package;
                }
            }
            set
            {
                if (PanelManager is LinkPropertiesManager)
                {
                    // Null is stored as id 0, which the getter reads back as no package.
                    if (value == null)
                        (PanelManager as LinkPropertiesManager).PackageIdn = 0;
                    else
                        (PanelManager as LinkPropertiesManager).PackageIdn = value.Id;
                }
                else
                    (((PanelManager as ScheduledTaskPanelManager).Task) as SoftwareDistributionTask).Package = value;
            }
        }

        /// <summary>
        /// Get or set the Preliminary Software distribution package that has been selected.
        /// </summary>
        public Package PreliminaryPackage
        {
            get
            {
                // Launch links have no preliminary slot, so it always reads as empty there.
                if (PanelManager is LinkPropertiesManager)
                    return null;
                else
                    return (((PanelManager as ScheduledTaskPanelManager).Task) as SoftwareDistributionTask).PreTaskPackage;
            }
            set
            {
                (((PanelManager as ScheduledTaskPanelManager).Task) as SoftwareDistributionTask).PreTaskPackage = value;
            }
        }

        /// <summary>
        /// Get or set the Final Software distribution package that has been selected.
        /// </summary>
        public Package FinalPackage
        {
            get
            {
                // Launch links have no final slot either, so it always reads as empty there.
                if (PanelManager is LinkPropertiesManager)
                    return null;
                else
                    return (((PanelManager as ScheduledTaskPanelManager).Task) as SoftwareDistributionTask).PostTaskPackage;
            }
            set
            {
                (((PanelManager as ScheduledTaskPanelManager).Task) as SoftwareDistributionTask).PostTaskPackage = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the pre and post tasks are enabled for the current delivery method.
        /// </summary>
        public bool PrePostTaskEnabled
        {
            get
            {
                if (PanelManager is LinkPropertiesManager)
                    return false;// DCR #52-0918: temporarily hide pre and post tasks.

                // A task whose delivery method is not chosen yet (null) allows pre and post
                // packages; otherwise the method's SupportsMultiplePackages flag decides.
                DeliveryMethod method = (PanelManager as ScheduledTaskPanelManager).SoftwareDistributionTask.DeliveryMethod;

                if (method == null)
                    return true;
                else
                    return method.SupportsMultiplePackages;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Create and initialize a new <see cref="DistributionPackage"/> instance.
        /// </summary>
        public DistributionPackage()
        {
            // InitializeComponent must run first because it creates the tree view that the image
            // list is attached to.
            InitializeComponent();

            // Attach our packageimages to the tree view.
            availablePackagesView.ImageList = PackageImages.LoadTreeViewImageList();
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the error provider.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DistributionPackage));
            this.helpLabel = new System.Windows.Forms.Label();
            this._packageTypeComboBox = new System.Windows.Forms.ComboBox();
            this.currentSelectedTitleLabel = new System.Windows.Forms.Label();
            this.packageErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.availablePackagesView = new System.Windows.Forms.TreeView();
            this._searchTextBox = new System.Windows.Forms.TextBox();
            this.nextButton = new System.Windows.Forms.Button();
            this.preRadioButton = new System.Windows.Forms.RadioButton();
            this.mainRadioButton = new System.Windows.Forms.RadioButton();
            this.finalRadioButton = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.clearMainbutton = new System.Windows.Forms.Button();
            this.finalDesclabel = new System.Windows.Forms.Label();
            this.mainDesclabel = new System.Windows.Forms.Label();
            this.preDesclabel = new System.Windows.Forms.Label();
            this.finalLabel = new System.Windows.Forms.Label();
            this.mainLabel = new System.Windows.Forms.Label();
            this.preliminaryLabel = new System.Windows.Forms.Label();
            this.typeLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.packageErrorProvider)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // helpLabel
            // 
            this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.Name = "helpLabel";
            // 
            // _packageTypeComboBox
            // 
            this._packageTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this._packageTypeComboBox, "_packageTypeComboBox");
            this._packageTypeComboBox.Name = "_packageTypeComboBox";
            this._packageTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.packageTypeComboBox_SelectedIndexChanged);
            // 
            // currentSelectedTitleLabel
            // 
            this.currentSelectedTitleLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.currentSelectedTitleLabel, "currentSelectedTitleLabel");
            this.currentSelectedTitleLabel.Name = "currentSelectedTitleLabel";
            // 
            // packageErrorProvider
            // 
            this.packageErrorProvider.ContainerControl = this;
            resources.ApplyResources(this.packageErrorProvider, "packageErrorProvider");
            // 
            // availablePackagesView
            // 
            resources.ApplyResources(this.availablePackagesView, "availablePackagesView");
            this.availablePackagesView.ItemHeight = 18;
            this.availablePackagesView.Name = "availablePackagesView";
            this.availablePackagesView.Enter += new System.EventHandler(this.availablePackagesView_Enter);
            this.availablePackagesView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.availablePackagesView_AfterSelect);
            this.availablePackagesView.Leave += new System.EventHandler(this.availablePackagesView_Enter);
            this.availablePackagesView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.availablePackagesView_NodeMouseClick);
            // 
            // _searchTextBox
            // 
            resources.ApplyResources(this._searchTextBox, "_searchTextBox");
            this._searchTextBox.Name = "_searchTextBox";
            this._searchTextBox.TextChanged += new System.EventHandler(this._searchTextBox_TextChanged);
            this._searchTextBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this._searchTextBox_MouseDown);
            // 
            // nextButton
            // 
            resources.ApplyResources(this.nextButton, "nextButton");
            this.nextButton.Name = "nextButton";
            this.nextButton.UseVisualStyleBackColor = true;
            this.nextButton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.nextButton_MouseClick);
            // 
            // preRadioButton
            // 
            resources.ApplyResources(this.preRadioButton, "preRadioButton");
            this.preRadioButton.Name = "preRadioButton";
            this.preRadioButton.UseVisualStyleBackColor = true;
            // 
            // mainRadioButton
            // 
            resources.ApplyResources(this.mainRadioButton, "mainRadioButton");
            this.mainRadioButton.Checked = true;
            this.mainRadioButton.Name = "mainRadioButton";
            this.mainRadioButton.TabStop = true;
            this.mainRadioButton.UseVisualStyleBackColor = true;
            // 
            // finalRadioButton
            // 
            resources.ApplyResources(this.finalRadioButton, "finalRadioButton");
            this.finalRadioButton.Name = "finalRadioButton";
            this.finalRadioButton.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.clearMainbutton);
            this.groupBox1.Controls.Add(this.finalDesclabel);
            this.groupBox1.Controls.Add(this.mainDesclabel);
            this.groupBox1.Controls.Add(this.preDesclabel);
            this.groupBox1.Controls.Add(this.finalLabel);
            this.groupBox1.Controls.Add(this.mainLabel);
            this.groupBox1.Controls.Add(this.preliminaryLabel);
            this.groupBox1.Controls.Add(this.preRadioButton);
            this.groupBox1.Controls.Add(this.finalRadioButton);
            this.groupBox1.Controls.Add(this.mainRadioButton);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // clearMainbutton
            // 
            resources.ApplyResources(this.clearMainbutton, "clearMainbutton");
            this.clearMainbutton.Name = "clearMainbutton";
            this.clearMainbutton.UseVisualStyleBackColor = true;
            this.clearMainbutton.MouseClick += new System.Windows.Forms.MouseEventHandler(this.clearMainbutton_MouseClick);
            // 
            // finalDesclabel
            // 
            this.finalDesclabel.AutoEllipsis = true;
            resources.ApplyResources(this.finalDesclabel, "finalDesclabel");
            this.finalDesclabel.Name = "finalDesclabel";
            this.finalDesclabel.MouseHover += new System.EventHandler(this.finalDesclabel_MouseHover);
            // 
            // mainDesclabel
            // 
            this.mainDesclabel.AutoEllipsis = true;
            resources.ApplyResources(this.mainDesclabel, "mainDesclabel");
            this.mainDesclabel.Name = "mainDesclabel";
            this.mainDesclabel.MouseHover += new System.EventHandler(this.mainDesclabel_MouseHover);
            // 
            // preDesclabel
            // 
            this.preDesclabel.AutoEllipsis = true;
            resources.ApplyResources(this.preDesclabel, "preDesclabel");
            this.preDesclabel.Name = "preDesclabel";
            this.preDesclabel.MouseHover += new System.EventHandler(this.preDesclabel_MouseHover);
            // 
            // finalLabel
            // 
            this.finalLabel.AutoEllipsis = true;
            resources.ApplyResources(this.finalLabel, "finalLabel");
            this.finalLabel.Name = "finalLabel";
            this.finalLabel.MouseHover += new System.EventHandler(this.finalLabel_MouseHover);
            // 
            // mainLabel
            // 
            this.mainLabel.AutoEllipsis = true;
            resources.ApplyResources(this.mainLabel, "mainLabel");
            this.mainLabel.Name = "mainLabel";
            this.mainLabel.MouseHover += new System.EventHandler(this.mainLabel_MouseHover);
            // 
            // preliminaryLabel
            // 
            this.preliminaryLabel.AutoEllipsis = true;
            resources.ApplyResources(this.preliminaryLabel, "preliminaryLabel");
            this.preliminaryLabel.Name = "preliminaryLabel";
            this.preliminaryLabel.MouseHover += new System.EventHandler(this.preliminaryLabel_MouseHover);
            // 
            // typeLabel
            // 
            resources.ApplyResources(this.typeLabel, "typeLabel");
            this.typeLabel.Name = "typeLabel";
            // 
            // DistributionPackage
            // 
            this.Controls.Add(this.typeLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this._searchTextBox);
            this.Controls.Add(this.availablePackagesView);
            this.Controls.Add(this.currentSelectedTitleLabel);
            this.Controls.Add(this._packageTypeComboBox);
            this.Controls.Add(this.helpLabel);
            this.Name = "DistributionPackage";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.packageErrorProvider)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region Public Methods and Properties

        /// <summary>
        /// Save the user control data.
        /// </summary>
        /// <returns>Returns true if the data was saved ok, false if something failed.</returns>
        public override bool OnOk()
        {
            // An empty message means valid; a failed check fills it, and the length test below
            // turns it into the return value.
            string message = "";

            // if pre/post tasks not enabled, then reset
            if (!PrePostTaskEnabled && !(PanelManager is LinkPropertiesManager))
            {
                // Dropping the pre and post packages here keeps a task whose delivery method takes
                // a single package from saving ones chosen earlier.
                PreliminaryPackage = null;
                FinalPackage = null;
            }

            // The main package is the only required slot; pre and post packages may stay empty.
            if (Package == null)
            {
                message = L10n.GetString("ValidationError.TaskRequiresPackage");
            }

            // SetError with an empty string removes any error icon left by an earlier failed
            // attempt, so this call runs on both outcomes.
            packageErrorProvider.SetError(availablePackagesView, message);
            return (message.Length == 0);
        }


        /// <summary>
        /// Get the context sensitive help ID for the panel.
        /// </summary>
        /// <value>The panel's contect sensitive help ID.</value>
        public override HelpIDs HelpID
        {
            get { return HelpIDs.DistributionPackages; }
        }


        /// <summary>
        /// Get the name to be used to display this panel in the tree view.
        /// </summary>
        /// <value>The name to be used to display this panel in the panel's tree.</value>
        public override string TreeNodeName
        {
            get { return L10n.GetString("PackageDialog.Title"); }
        }


        /// <summary>
        /// Setup the interface as it gets displayed.
        /// </summary>
        public override void ShowPanel()
        {
            base.ShowPanel();

            // Selecting index 0 raises SelectedIndexChanged, which loads the tree; Items[0] is the
            // All entry that InitPackageTypes adds first, so OnLoad must already have run.
            if (!bAlreadySelected)
            {
                _packageTypeComboBox.SelectedItem = _packageTypeComboBox.Items[0];
                bAlreadySelected = true;
            }
            // Every showing starts with the main slot checked, so a click on a package fills the
            // main package unless the user picks another slot.
            ConfigurePackageTypeRadionButtons();
            // Stays disabled until a search yields matches; FindNodeList turns it back on.
            nextButton.Enabled = false;

            // The pre and final slots cannot be picked when the delivery method takes a single
            // package or the panel edits a launch link.
            preRadioButton.Enabled = PrePostTaskEnabled;
            finalRadioButton.Enabled = PrePostTaskEnabled;

            // If this changes the text, TextChanged fires but returns early on this exact
            // placeholder string, so no search runs.
            _searchTextBox.Text = L10n.GetString("DistributionPackage.Search");
        }


        /// <summary>
        /// Gets the human-readable string that explains the postion of the
        /// package instance in the task execution cycle.
        /// </summary>
        /// <param name="position">The position of the package.</param>
        /// <returns>A human-readable string describing the package position.</returns>
        string GetPositionString(PackagePostion position)
        {
            // Main and any other position fall through to the default main-package caption.
            switch (position)
            {
                case PackagePostion.Preliminary:
                    return L10n.GetString("PackageDialog.Radio.PreliminaryPackage");

                case PackagePostion.Final:
                    return L10n.GetString("PackageDialog.Radio.FinalPackage");

                default:
                    return L10n.GetString("PackageDialog.Radio.MainPackage");
            }
        }


        /// <summary>
        /// Configures the package type radion buttons (Preliminary, Main, Final).
        /// </summary>
        private void ConfigurePackageTypeRadionButtons()
        {
            mainRadioButton.Checked = true;
        }


        /// <summary>
        /// Gets the selected package position from the radio
        /// buttons.
        /// </summary>
        private PackagePostion GetSelectedPackagePosition()
        {
            // Preliminary wins over final, and main is the fallback, so main is returned even when
            // no radio button is checked.
            if (preRadioButton.Checked)
            {
                return PackagePostion.Preliminary;
            }
            else if (finalRadioButton.Checked)
            {
                return PackagePostion.Final;
            }
            else
            {
                return PackagePostion.Main;
            }
        }


        private bool GroupIsVisible(int groupIdn, int groupParentIdn)
        {
            bool isVisible = true;

            return isVisible;
        }


        private void AddChildGroups(int group, int user, TreeNode parentNode, int published)
        {
            // Returns the ids of the groups directly under group for the given user; every caller
            // in this file passes 0 for published.
            ArrayList groups = CustomGroup.GetCustomGroups(Global.ConnectionString, group, user, 10, published);
            if (groups.Count > 0)
            {
                ArrayList groupData = new ArrayList();
                foreach (int iGroup in groups)
                {
                    if (GroupIsVisible(iGroup, group))
                    {
                        string groupName = string.Empty;
                        // Each group's display name comes back through the ref parameter, one
                        // lookup per group id.
                        CustomGroup.GetPackageGroupData(Global.ConnectionString, iGroup, out groupName);
                        groupData.Add(new GroupData(iGroup, groupName));
                    }
                }

                // The throwaway GroupData only serves as the IComparer, so siblings are ordered by
                // name, not by id; groups named "Tools" and "Apps" are added as Apps, then Tools.
                groupData.Sort(new GroupData(0, string.Empty));

                foreach (GroupData aGroup in groupData)
                {
                    TreeNode childNode = parentNode.Nodes.Add(aGroup.GroupName);
                    childNode.SelectedImageIndex = childNode.ImageIndex = 7;	// parent node icon
                    childNode.Tag = aGroup.GroupID;

                    // Subgroups are added before the group's own packages, so each group node
                    // lists its child groups first, then its packages; recursion stops at groups
                    // with no subgroups.
                    AddChildGroups(aGroup.GroupID, user, childNode, published);
                    AddChildPackages(aGroup.GroupID, user, childNode);
                }
            }
        }

        private TYPES GetCurrentType()
        {
            // Reads the filter from the combo box, so an item must already be selected; this holds
            // on the SelectedIndexChanged path that loads the tree.
            PackageTypes types = (PackageTypes)_packageTypeComboBox.SelectedItem;
            return types.Type;
        }

        private void AddChildPackages(int group, int user, TreeNode parentNode)
        {
            // The summaries call takes a list of types; a single-entry list limits the packages to
            // the chosen filter, which may be the All entry.
            List<TYPES> TypeList = new List<TYPES>();

            TypeList.Add(GetCurrentType());

            // Both flags are combined with a bitwise OR into one filter value for the query.
            VIEW_FILTERS FilterWithGroup = VIEW_FILTERS.FilterPublished;
            FilterWithGroup |= VIEW_FILTERS.FilterProvides;

            // Packages are fetched per group and per owner, so a group node lists only what the
            // query returns for that user id and group id.
            foreach (PackageSummary item in CyviVia.SWD.Package.Business.PackageSummaries.GetSummaries(Global.ConnectionString, TypeList, FilterWithGroup, user, group, true))
            {
                TreeNode newNode = null;
                newNode = parentNode.Nodes.Add(item.Name);

                // set the treeview node image
                newNode.SelectedImageIndex = newNode.ImageIndex = PackageImages.ImageIndexFromType(item.Type);
                // The Tag keeps the package id, but the click handler looks packages up by the
                // node's text instead.
                newNode.Tag = item.Id;
            }
        }


        protected void LoadPackageGroups(int groupId, TreeNode parentNode)
        {
            // The tree is filled in a fixed order: groups of the signed-in console user, then
            // those of each team of the NT user, then the public user's, each call appending under
            // the same parent node.
            AddChildGroups(groupId, Global.MainForm.User.ID, parentNode, 0);

            // get a list of the teams that the NT user belongs to
            List<DBConsoleUser> teams = Global.MainForm.NTUser.Teams;

            // for each of the teams, add the child packages and groups
            foreach (DBConsoleUser team in teams)
            {
                AddChildGroups(groupId, team.ID, parentNode, 0);
            }

            // add the child packages and groups for the public user group
            AddChildGroups(groupId, Users.User.GetPublicUser().ID, parentNode, 0);
        }


        protected void LoadAvailablePackages()
        {
            // The wait cursor covers the loading below; the saved cursor is put back at the end.
            Cursor saveCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // Clearing first means a change of type filter rebuilds the whole tree rather than
            // adding to it.
            availablePackagesView.Nodes.Clear();
            _rootnodePackages =
                new TreeNode(L10n.GetString("Label.DistributionPackages"), 0, 0);
            // Tag 0 marks the root group id, the same id passed to LoadPackageGroups below.
            _rootnodePackages.Tag = 0;

            // Add the root group and its packages to the tree.
            LoadPackageGroups(0, _rootnodePackages);

            // The root is attached only after its children are built; its image index 0 is one of
            // the indexes IsParentNode treats as a group.
            availablePackagesView.Nodes.Add(_rootnodePackages);
            // Expanding shows the top-level groups at once.
            _rootnodePackages.Expand();
            Cursor.Current = saveCursor;
        }


        protected Package GetPackageByName(string packageName)
        {
            // Builds the package from its name rather than an id; the click handler passes the
            // tree node's text here.
            return new Package(Global.ConnectionString, packageName);
        }


        private void packageTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each type change rebuilds the tree for the new filter.
            LoadAvailablePackages();
        }


        protected void LocalizeComponent()
        {
            typeLabel.Text = L10n.GetString("Label.Type.Filter");
            this.helpLabel.Text = L10n.GetString("Panel.DistributionPackagesHelpText");
            this.currentSelectedTitleLabel.Text = L10n.GetString("Label.DistributionPackage");
            // Puts the search placeholder in the box; TextChanged compares against this same
            // localized string to ignore it.
            this._searchTextBox.Text = L10n.GetString("DistributionPackage.Search");
        }

        protected void InitPackageTypes()
        {
            // The All entry is added first so that ShowPanel's default of index 0 shows every
            // type; the database types follow in the order GetTypes returns them.
            _packageTypeComboBox.Items.Add(new PackageTypes(Global.ConnectionString, TYPES.All));

            foreach (PackageTypes types in PackageTypes.GetTypes(Global.ConnectionString))
            {
                _packageTypeComboBox.Items.Add(types);
            }
        }


        /// <summary>
        /// Init the content of the panel.
        /// </summary>
        /// <returns>True if the panel loaded ok, false otherwise.</returns>
        public override bool OnLoad()
        {
            // Order matters: InitializeControls creates the tooltip used by the hover handlers and
            // fills labels from the manager's current packages, and InitPackageTypes must fill the
            // combo before ShowPanel selects its first item.
            try
            {
                InitializeControls();
                LocalizeComponent();
                InitPackageTypes();
                ConfigurePackageTypeRadionButtons();

                InitializeNodeColors();

                return true;
            }
            catch (Exception e)
            {
                // Any exception during set-up is shown to the user and reported as a failed load
                // instead of being thrown on.
                ErrorForm.ShowError(e, e.Message);
                return false;
            }
        }

        private void InitializeControls()
        {
            // The tooltip is created here, not in InitializeComponent, so the label hover handlers
            // rely on OnLoad having run.
            this._toolTip = new ToolTip(this.components);
            // Shows names and descriptions of packages already on the task or link, so editing an
            // existing item opens with its current choice.
            SetPackageNamesAndLabels();
        }

        #region Initial Search

        /// <summary>
        /// Captures default node colors for ClearNodeColor; the tree is filled only by
        /// LoadAvailablePackages, so while it is empty the colors fall back to a white background
        /// and black text.
        /// </summary>
        private void InitializeNodeColors()
        {
            if (availablePackagesView.Nodes.Count > 0)
            {
                _nodeColor.BGColor = availablePackagesView.Nodes[0].BackColor;
                _nodeColor.FGColor = availablePackagesView.Nodes[0].ForeColor;
            }
            else
            {
                _nodeColor.BGColor = Color.White;
                _nodeColor.FGColor = Color.Black;
            }
        }

        private void availablePackagesView_AfterSelect(object sender, TreeViewEventArgs e)
        {

        }

        private void availablePackagesView_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Image indexes 0 and 7 are the ones this file gives the root and group nodes, and 6 is
        /// also treated as a parent; any other node is taken to be a package. Parents are neither
        /// selectable nor searchable.
        /// </summary>
        private bool IsParentNode(TreeNode node)
        {
            if (node == null)
                return false;
            else if (node.ImageIndex == 0 || node.ImageIndex == 7 || node.ImageIndex == 6)
                return true;
            else
                return false;
        }

        private void FindNodeList(string searchString, bool searchChildren,
            TreeNodeCollection tree)
        {
            // The fresh ArrayList collects results across all recursion levels.
            ArrayList foundNodes = FindNodesRecursive(searchString,
                searchChildren, tree, new ArrayList());

            // An empty result becomes null, the same state that the next button treats as no
            // matches.
            if (foundNodes != null && foundNodes.Count > 0)
                _searchNodeList = (TreeNode[])foundNodes.ToArray(typeof(TreeNode));
            else
                _searchNodeList = null;

            // A new search always restarts at the first match.
            _iSearchIndex = 0;
            this.nextButton.Enabled = (_searchNodeList != null && _searchNodeList.Length > 0);
        }
        /// <summary>
        /// Every matching package at the current level is added before any child level is visited.
        /// For example, a level holding group A (containing "Foo Tools") and a package "Foo Agent"
        /// yields Foo Agent first, then Foo Tools. A null tree or list returns null.
        /// </summary>
        private ArrayList FindNodesRecursive(string searchString, bool searchChildren,
            TreeNodeCollection tree, ArrayList foundNodes)
        {
            if (tree == null || foundNodes == null)
                return null;

            for (int i = 0; i < tree.Count; i++)
            {
                // Matching is a case-insensitive substring test done by lowercasing both sides, so
                // "foo" finds "MyFOOPkg"; group names may match but IsParentNode keeps them out,
                // so only packages enter the list.
                if (tree[i] != null && tree[i].Text.ToLower().Contains(searchString.ToLower()))
                    if (!IsParentNode(tree[i]))
                        foundNodes.Add(tree[i]);
            }
            if (searchChildren)
            {
                for (int i = 0; i < tree.Count; i++)
                {
                    // Only nodes with children are descended into, and the same list object is
                    // passed down and returned.
                    if (tree[i] != null && tree[i].Nodes != null && tree[i].Nodes.Count > 0)
                        foundNodes = FindNodesRecursive(searchString, searchChildren, tree[i].Nodes, foundNodes);
                }
            }
            return foundNodes;
        }

        #endregion

        private void SetNodeColor(TreeNode node)
        {
            if (node != null)
            {
                // A fixed dark-blue highlight marks the current search hit, separate from the
                // tree's own selection color.
                node.BackColor = Color.DarkBlue;
                node.ForeColor = Color.White;
            }
        }

        private void ClearNodeColor(TreeNode node)
        {
            if (node != null)
            {
                // Restores the colors captured by InitializeNodeColors, not the colors the node
                // had before it was highlighted.
                node.BackColor = _nodeColor.BGColor;
                node.ForeColor = _nodeColor.FGColor;
            }
        }

        private void _searchTextBox_TextChanged(object sender, EventArgs e)
        {
            // An empty box, as after the mouse-down clear, only removes the highlight; the old
            // match list is kept.
            if (string.IsNullOrEmpty(_searchTextBox.Text))
            {
                if (_previousNode != null)
                    ClearNodeColor(_previousNode);

                return;
            }

            // The localized placeholder is not a real query, so setting it never starts a search.
            if (_searchTextBox.Text == L10n.GetString("DistributionPackage.Search"))
                return;

            // The search starts beneath the root, so the root node itself is never a match.
            FindNodeList(_searchTextBox.Text, true, _rootnodePackages.Nodes);
            // nextButton_MouseClick ignores its arguments, so null is passed; this jumps straight
            // to the first match as the user types.
            nextButton_MouseClick(null, null);
        }

        private void _searchTextBox_MouseDown(object sender, MouseEventArgs e)
        {
            // Clicking into the box drops the placeholder or old query; the TextChanged that
            // follows with empty text clears the highlight.
            _searchTextBox.Text = string.Empty;
            nextButton.Enabled = false;
        }

        private void availablePackagesView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Any search highlight is dropped as soon as the user clicks a node.
            if (_previousNode != null)
                ClearNodeColor(_previousNode);

            TreeNode selectedNode = e.Node;
            // Clicks on the root or group nodes store nothing and leave the chosen packages as
            // they are.
            if (selectedNode == null || IsParentNode(selectedNode))
                return;

            CyviVia.ManagementSuite.SoftwareDistribution.Business.Package package = GetPackageByName(selectedNode.Text);
            // A null Name is treated as a lookup that found no package, so no slot changes; the
            // labels are left as they are.
            if (package.Name != null)
            {
                // The checked radio button decides which slot the package fills, with main as the
                // default.
                switch (GetSelectedPackagePosition())
                {
                    case PackagePostion.Preliminary:
                        PreliminaryPackage = package;
                        break;

                    case PackagePostion.Final:
                        FinalPackage = package;
                        break;

                    default:
                        Package = package;
                        break;
                }
            }


            // Only the labels of the checked slot are refreshed here.
            if (package.Name != null)
                SetPackageData();
        }

        private void SetPackageData()
        {
            SetPackageDataByType();
        }

        private void nextButton_MouseClick(object sender, MouseEventArgs e)
        {
            // _iSearchIndex acts as a cursor into the matches. With three matches: the first call
            // shows match 0 and leaves the button enabled (0 < 2), the second shows match 1 (1 <
            // 2), and the third shows match 2 and disables the button (2 < 2 is false), so the
            // user cannot step past the last match.
            if (_searchNodeList != null && _searchNodeList.Length > 0)
            {
                // Computed before the increment, so the button turns off on the call that shows
                // the last match.
                nextButton.Enabled = _iSearchIndex < _searchNodeList.Length - 1;

                if (_iSearchIndex < _searchNodeList.Length)
                {
                    TreeNode indexNode = _searchNodeList[_iSearchIndex];
                    _iSearchIndex++;

                    if (indexNode != null)
                    {
                        if (_previousNode != null)
                            ClearNodeColor(_previousNode);

                        _previousNode = indexNode;
                        // Selecting, scrolling into view and expanding the node makes the hit
                        // visible even inside collapsed groups.
                        availablePackagesView.SelectedNode = indexNode;
                        availablePackagesView.SelectedNode.EnsureVisible();
                        availablePackagesView.SelectedNode.Expand();
                        SetNodeColor(indexNode);

                        // Focus goes back to the search box so typing can go on without an extra
                        // click.
                        _searchTextBox.DeselectAll();
                        _searchTextBox.Focus();
                    }
                    else
                    {
                        ClearNodeColor(_previousNode);
                    }
                }
            }
            else
            {
                // With no matches any earlier highlight is removed, so a query that finds nothing
                // leaves no node marked.
                ClearNodeColor(_previousNode);
            }
        }

        private void SetPackageDescriptions()
        {
            // Each description label shows the package's description, or stays empty when the slot
            // is empty or the description is null or empty.
            if (PreliminaryPackage != null)
                preDesclabel.Text = (string.IsNullOrEmpty(PreliminaryPackage.Description)) ? string.Empty : PreliminaryPackage.Description;
            else
                preDesclabel.Text = string.Empty;

            if (Package != null)
                mainDesclabel.Text = (string.IsNullOrEmpty(Package.Description)) ? string.Empty : Package.Description;
            else
                mainDesclabel.Text = string.Empty;

            if (FinalPackage != null)
                finalDesclabel.Text = (string.IsNullOrEmpty(FinalPackage.Description)) ? string.Empty : FinalPackage.Description;
            else
                finalDesclabel.Text = string.Empty;
        }

        private void ClearPackageLabels()
        {
            preDesclabel.Text = string.Empty;
            mainDesclabel.Text = string.Empty;
            finalDesclabel.Text = string.Empty;
        }

        private void SetPackageNames()
        {
            // Same pattern as SetPackageDescriptions, but for the package names.
            if (PreliminaryPackage != null)
                preliminaryLabel.Text = (string.IsNullOrEmpty(PreliminaryPackage.Name)) ? string.Empty : PreliminaryPackage.Name;
            else
                preliminaryLabel.Text = string.Empty;

            if (Package != null)
                mainLabel.Text = (string.IsNullOrEmpty(Package.Name)) ? string.Empty : Package.Name;
            else
                mainLabel.Text = string.Empty;

            if (FinalPackage != null)
                finalLabel.Text = (string.IsNullOrEmpty(FinalPackage.Name)) ? string.Empty : FinalPackage.Name;
            else
                finalLabel.Text = string.Empty;
        }

        private void ClearPackageNames()
        {
            preliminaryLabel.Text = string.Empty;
            mainLabel.Text = string.Empty;
            finalLabel.Text = string.Empty;
        }

        private void SetPackageDataByType()
        {
            // Unlike SetPackageNamesAndLabels, only the two labels of the checked slot are
            // rewritten, from the package the click handler just stored.
            switch (GetSelectedPackagePosition())
            {
                case PackagePostion.Preliminary:
                    preliminaryLabel.Text = PreliminaryPackage.Name;
                    preDesclabel.Text = PreliminaryPackage.Description;
                    break;

                case PackagePostion.Main:
                    mainLabel.Text = Package.Name;
                    mainDesclabel.Text = Package.Description;
                    break;

                case PackagePostion.Final:
                    finalLabel.Text = FinalPackage.Name;
                    finalDesclabel.Text = FinalPackage.Description;
                    break;
            }

        }

        private void clearMainbutton_MouseClick(object sender, MouseEventArgs e)
        {
            // Clears whichever slot is checked, not only the main one, then redraws all six labels
            // so the cleared slot shows empty.
            switch (GetSelectedPackagePosition())
            {
                case PackagePostion.Preliminary:
                    PreliminaryPackage = null;
                    break;
                case PackagePostion.Final:
                    FinalPackage = null;
                    break;
                default:
                    Package = null;
                    break;
            }

            SetPackageNamesAndLabels();
        }

        /// <summary>
        /// Names first, then descriptions; each reads all three slots, so together they redraw
        /// every label from the stored packages.
        /// </summary>
        private void SetPackageNamesAndLabels()
        {
            SetPackageNames();
            SetPackageDescriptions();
        }

        /// <summary>
        /// The labels use AutoEllipsis and may cut text off, so the tooltip shows the full text;
        /// nothing is set when the slot or the text is empty.
        /// </summary>
        private void preDesclabel_MouseHover(object sender, EventArgs e)
        {
            if (PreliminaryPackage != null && !string.IsNullOrEmpty(PreliminaryPackage.Description))
                _toolTip.SetToolTip(preDesclabel, PreliminaryPackage.Description);
        }

        private void preliminaryLabel_MouseHover(object sender, EventArgs e)
        {
            if (PreliminaryPackage != null && !string.IsNullOrEmpty(PreliminaryPackage.Name))
                _toolTip.SetToolTip(preliminaryLabel, PreliminaryPackage.Name);
        }

        private void mainLabel_MouseHover(object sender, EventArgs e)
        {
            if (Package != null && !string.IsNullOrEmpty(Package.Name))
                _toolTip.SetToolTip(mainLabel, Package.Name);
        }

        private void mainDesclabel_MouseHover(object sender, EventArgs e)
        {
            if (Package != null && !string.IsNullOrEmpty(Package.Description))
                _toolTip.SetToolTip(mainDesclabel, Package.Description);
        }

        private void finalLabel_MouseHover(object sender, EventArgs e)
        {
            if (FinalPackage != null && !string.IsNullOrEmpty(FinalPackage.Name))
                _toolTip.SetToolTip(finalLabel, FinalPackage.Name);
        }

        private void finalDesclabel_MouseHover(object sender, EventArgs e)
        {
            if (FinalPackage != null && !string.IsNullOrEmpty(FinalPackage.Description))
                _toolTip.SetToolTip(finalDesclabel, FinalPackage.Description);
        }


        #endregion

        #region Internal Classes (GroupData Class)

        /// <summary>
        /// Used both as a row holding a group id and name and as the comparer that sorts those
        /// rows.
        /// </summary>
        internal class GroupData : IComparer
        {
            public int GroupID;
            public string GroupName;
            public GroupData(int groupID, string groupName)
            {
                this.GroupID = groupID;
                this.GroupName = groupName;
            }

            public int Compare(Object x, Object y)
            {
                GroupData g1 = (GroupData)x;
                GroupData g2 = (GroupData)y;

                // Ordering uses string.CompareTo, which compares with the current culture; both
                // arguments must be GroupData, or the casts throw InvalidCastException.
                return g1.GroupName.CompareTo(g2.GroupName);
            }
        }
        #endregion
    }
}
