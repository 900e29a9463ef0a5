/*
 * A property page that lists the return code templates for the current package's type, lets the
 * user edit or copy one and choose which one is assigned, and writes the result when the page is
 * accepted. OnLoad fills the list from a per-type collection, takes the assigned ID from the
 * package, sets the labels, restores column widths and selects the package's template or the type
 * default. Pressing Assign only changes SelectedID in memory. OnOk deletes templates that are no
 * longer listed, saves every listed template and stores SelectedID on the package. Each list row's
 * Tag holds its ReturnCodeTemplateItem, and every lookup here depends on that.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
    /// <summary>
    /// Summary description for AssignReturnCode.
    /// </summary>
    [System.ComponentModel.DesignerCategory("UserControl")]
    public class AssignReturnCode :PanelObject
    {
        #region Members

        /// <summary>
        /// Key under which ColumnPersistence saves and loads the column widths.
        /// </summary>
        private const string ApplicationName = @"SWDProperySheetTemplateReturnCodeColumnInfo";
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxTemplateInformation;
        private System.Windows.Forms.Button buttonAssign;
        private System.Windows.Forms.Button buttonModify;
        private System.Windows.Forms.ListView listViewTemplates;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderDescripton;
        private System.Windows.Forms.ColumnHeader columnHeaderDateModified;
        private System.Windows.Forms.GroupBox groupBoxPackageInformation;
        private System.Windows.Forms.Label labelAssignedTemplate;
        private System.Windows.Forms.Label labelPackageType;
        private System.Windows.Forms.Label labelPackageName;
        private System.Windows.Forms.Label labelDefault;
        private ErrorProvider errorProvider1;
        private ToolTip toolTip;

        /// <summary>
        /// Created lazily over listViewTemplates by ListHandler.
        /// </summary>
        private ListViewHandler _listView;
        /// <summary>
        /// ID of the template assigned to the package. It stays 0 until something is assigned; OnOk
        /// treats a negative value as a template that has not been saved yet.
        /// </summary>
        private int _selectedID = 0;
        /// <summary>
        /// Last ID read through CurrentID, kept so CurrentID still has a value when no row is
        /// selected.
        /// </summary>
        private int _currentID = 0;
        private ReturnCodeTemplateCollection _templates = null;
        private ColumnPersistence _columnPersist = null;
        #endregion

        #region Properties
        protected ListViewHandler ListHandler
        {
            get
            {
                if (_listView == null)
                {
                    _listView = ListViewHandler.GetInstance(listViewTemplates);
                }
                return _listView;
            }
        }

        protected string DefaultTemplateName
        {
            get
            {
                // Returns the name of the first template, in collection order, whose ID is the MSI
                // default or the other default. The PowerShell default is not matched here.
                // Returns empty text when neither default is in the collection.
                foreach (ReturnCodeTemplateItem template in Templates)
                {
                    if (template.ID == SharedResources.DefaultMSI ||
                        template.ID == SharedResources.DefaultOther)
                    {
                        return template.Name;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Holds the value SelectedID had when OnOk found it negative; InternalCommit uses it to
        /// find that template and take its ID after saving. OnLoad resets it to 0.
        /// </summary>
        protected int TemporaryAssignedID
        {
            get;
            set;
        }

        protected bool IsCurrentTemplateADefaultTemplate
        {
            get
            {
                // Needs a selected row, because SelectedTemplate is null when none is selected.
                return SelectedTemplate.ID == SharedResources.DefaultMSI ||
                        SelectedTemplate.ID == SharedResources.DefaultOther ||
                        SelectedTemplate.ID == SharedResources.DefaultPowerShell;
            }
        }

        protected bool IsSelectedTemplateAssigned
        {
            get
            {
                // EnableDisableControls reads this only after IsOneItemSelected is true, through
                // the && guard, so SelectedTemplate is set at that point.
                return SelectedID == SelectedTemplate.ID;
            }
        }

        protected string SelectedTemplateName
        {
            get
            {
                string sName = string.Empty;
                if (ListHandler.IsOneItemSelected)
                {
                    sName = ListHandler.SelectedItem.Text;
                }
                return sName;
            }
        }

        protected string AssignedTemplate
        {
            get
            {
                // Chooses the label text in this order: the template whose ID is SelectedID, else
                // the selected row's text (which may carry the "* " prefix), else
                // DefaultTemplateName. For example, with SelectedID 0 and no row selected, the
                // label shows the MSI or other default's name.
                foreach (ReturnCodeTemplateItem template in Templates)
                {
                    if (SelectedID == template.ID)
                    {
                        return string.Format(L10n.GetString("Label.ReturnCodeMappingPackageAssignedTemplate"), template.Name);
                    }
                }
                if (SelectedTemplateName.Length > 0)
                {
                    return string.Format(L10n.GetString("Label.ReturnCodeMappingPackageAssignedTemplate"), SelectedTemplateName);
                }
                return string.Format(L10n.GetString("Label.ReturnCodeMappingPackageAssignedTemplate"), DefaultTemplateName);
            }
        }

        protected ReturnCodeTemplateItem SelectedTemplate
        {
            get
            {
                return ListHandler.SelectedItemTag as ReturnCodeTemplateItem;
            }
        }

        protected int SelectedID
        {
            get { return _selectedID; }
            set { _selectedID = value; }
        }

        protected int CurrentID
        {
            get
            {
                // Reading CurrentID also stores the selected template's ID, so after the selection
                // is cleared it still returns the last selected template.
                if (SelectedTemplate != null)
                {
                    _currentID = SelectedTemplate.ID;
                }
                return _currentID;
            }
            set
            {
                _currentID = value;
            }
        }

        protected ReturnCodeTemplateCollection Templates
        {
            get
            {
                // Loaded once for the package's type; LoadTemplateData sets this to null to force
                // a fresh load.
                if (_templates == null)
                {
                    _templates = ReturnCodeTemplateCollection.GetInstance(Pkg.Type);
                }
                return _templates;
            }
            set { _templates = value; }
        }

        protected Package Pkg
        {
            get
            {
                // Null when the page's PanelManager is not a Package; PackageName and PackageType
                // fall back to empty text in that case.
                return PanelManager as Package;
            }
        }

        protected TYPES PackageTypeEnum
        {
            get
            {
                return Pkg.Type;
            }
        }

        protected string PackageName
        {
            get
            {
                if (Pkg != null)
                {
                    return string.Format(L10n.GetString("Label.ReturnCodeMappingPackageName"),Pkg.Name);
                }
                return string.Format(L10n.GetString("Label.ReturnCodeMappingPackageName"), string.Empty);
            }
        }

        protected string PackageType
        {
            get
            {
                if (Pkg != null)
                {
                    return string.Format(L10n.GetString("Label.ReturnCodeMappingPackageType"), PackageTypes.PackageTypeName(Pkg.Type));
                }
                return string.Format(L10n.GetString("Label.ReturnCodeMappingPackageType"), string.Empty);
            }
        }

        protected ColumnPersistence ColumnPersist
        {
            get 
            {
                if (_columnPersist == null)
                {
                    _columnPersist = ColumnPersistence.GetInstance();
                }
                return _columnPersist; 
            }
        }
        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AssignReturnCode));
            this.groupBoxTemplateInformation = new System.Windows.Forms.GroupBox();
            this.buttonAssign = new System.Windows.Forms.Button();
            this.buttonModify = new System.Windows.Forms.Button();
            this.listViewTemplates = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescripton = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDateModified = new System.Windows.Forms.ColumnHeader();
            this.groupBoxPackageInformation = new System.Windows.Forms.GroupBox();
            this.labelAssignedTemplate = new System.Windows.Forms.Label();
            this.labelPackageType = new System.Windows.Forms.Label();
            this.labelPackageName = new System.Windows.Forms.Label();
            this.labelDefault = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBoxTemplateInformation.SuspendLayout();
            this.groupBoxPackageInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxTemplateInformation
            // 
            this.groupBoxTemplateInformation.Controls.Add(this.buttonAssign);
            this.groupBoxTemplateInformation.Controls.Add(this.buttonModify);
            this.groupBoxTemplateInformation.Controls.Add(this.listViewTemplates);
            this.groupBoxTemplateInformation.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            resources.ApplyResources(this.groupBoxTemplateInformation, "groupBoxTemplateInformation");
            this.groupBoxTemplateInformation.Name = "groupBoxTemplateInformation";
            this.groupBoxTemplateInformation.TabStop = false;
            // 
            // buttonAssign
            // 
            resources.ApplyResources(this.buttonAssign, "buttonAssign");
            this.buttonAssign.Name = "buttonAssign";
            this.buttonAssign.UseVisualStyleBackColor = true;
            this.buttonAssign.Click += new System.EventHandler(this.buttonAssign_Click);
            this.buttonAssign.MouseHover += new System.EventHandler(this.buttonAssign_MouseHover);
            // 
            // buttonModify
            // 
            resources.ApplyResources(this.buttonModify, "buttonModify");
            this.buttonModify.Name = "buttonModify";
            this.buttonModify.UseVisualStyleBackColor = true;
            this.buttonModify.Click += new System.EventHandler(this.buttonModify_Click);
            this.buttonModify.MouseHover += new System.EventHandler(this.buttonModify_MouseHover);
            // 
            // listViewTemplates
            // 
            this.listViewTemplates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderDescripton,
            this.columnHeaderDateModified});
            this.listViewTemplates.FullRowSelect = true;
            this.listViewTemplates.HideSelection = false;
            resources.ApplyResources(this.listViewTemplates, "listViewTemplates");
            this.listViewTemplates.Name = "listViewTemplates";
            this.listViewTemplates.ShowItemToolTips = true;
            this.listViewTemplates.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewTemplates.UseCompatibleStateImageBehavior = false;
            this.listViewTemplates.View = System.Windows.Forms.View.Details;
            this.listViewTemplates.VisibleChanged += new System.EventHandler(this.listViewTemplates_VisibleChanged);
            this.listViewTemplates.SelectedIndexChanged += new System.EventHandler(this.listViewTemplates_SelectedIndexChanged);
            this.listViewTemplates.DoubleClick += new System.EventHandler(this.listViewTemplates_DoubleClick);
            this.listViewTemplates.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewTemplates_MouseUp);
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderDescripton
            // 
            resources.ApplyResources(this.columnHeaderDescripton, "columnHeaderDescripton");
            // 
            // columnHeaderDateModified
            // 
            resources.ApplyResources(this.columnHeaderDateModified, "columnHeaderDateModified");
            // 
            // groupBoxPackageInformation
            // 
            this.groupBoxPackageInformation.Controls.Add(this.labelAssignedTemplate);
            this.groupBoxPackageInformation.Controls.Add(this.labelPackageType);
            this.groupBoxPackageInformation.Controls.Add(this.labelPackageName);
            this.groupBoxPackageInformation.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            resources.ApplyResources(this.groupBoxPackageInformation, "groupBoxPackageInformation");
            this.groupBoxPackageInformation.Name = "groupBoxPackageInformation";
            this.groupBoxPackageInformation.TabStop = false;
            // 
            // labelAssignedTemplate
            // 
            resources.ApplyResources(this.labelAssignedTemplate, "labelAssignedTemplate");
            this.labelAssignedTemplate.Name = "labelAssignedTemplate";
            // 
            // labelPackageType
            // 
            resources.ApplyResources(this.labelPackageType, "labelPackageType");
            this.labelPackageType.Name = "labelPackageType";
            // 
            // labelPackageName
            // 
            resources.ApplyResources(this.labelPackageName, "labelPackageName");
            this.labelPackageName.Name = "labelPackageName";
            // 
            // labelDefault
            // 
            resources.ApplyResources(this.labelDefault, "labelDefault");
            this.labelDefault.Name = "labelDefault";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // AssignReturnCode
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.labelDefault);
            this.Controls.Add(this.groupBoxTemplateInformation);
            this.Controls.Add(this.groupBoxPackageInformation);
            this.Name = "AssignReturnCode";
            resources.ApplyResources(this, "$this");
            this.groupBoxTemplateInformation.ResumeLayout(false);
            this.groupBoxPackageInformation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        public AssignReturnCode()
        {
            // This call is required by the Windows Forms Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        public override bool OnLoad()
        {
            // The tooltip is created here rather than in InitializeComponent, so the hover
            // handlers depend on OnLoad having run.
            if (toolTip == null)
            {
                toolTip = new ToolTip(this.components);
            }

            // The order matters. The list and SelectedID must be loaded before the labels are set
            // and the buttons enabled, and the rows must exist before AutoSelectTemplate can
            // select one.
            LoadTemplateData(true);
            LocalizeComponent();
            LoadColumnInformation();
            EnableDisableControls();
            TemporaryAssignedID = 0;
            AutoSelectTemplate();

            return true;
        }

        public override bool OnOk()
        {
            SaveColumnInformation();

            // When no template is assigned, and the user confirms, the MSI default is used for MSI
            // packages and the other default for every other type, including PowerShell.
            if (SelectedID == 0)
            {
                if (MessageBox.Show(L10n.GetString("MessageBox.NoTemplateSelected"), L10n.GetString("ToolBar.ReturnCodeTemplateManager"), MessageBoxButtons.OKCancel) != DialogResult.OK)
                {
                    return false;
                }
                SelectedID = (Pkg.Type == TYPES.MSI) ? SharedResources.DefaultMSI : SharedResources.DefaultOther;
            }
            else if (SelectedID < 0)
            {
                // A negative ID marks a template that has not been saved yet. Remembering it lets
                // InternalCommit replace it with the ID the template has after saving.
                TemporaryAssignedID = SelectedID;
            }

            // Deletes first, then saves the listed templates, and stores the assignment only after
            // InternalCommit has settled SelectedID.
            InternalDelete();
            InternalCommit();
            Pkg.UpdateReturnCodeTemplateID(SelectedID, Pkg.Id);
            SaveColumnInformation();

            return true;
        }


        public override string TreeNodeName
        {
            get
            {
                return L10n.GetString("PackagePages.AssignReturnCode");
            }
        }
        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
        {
            get
            {
                return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ReturnCodeMapping;
            }
        }

        public override void ShowPanel()
        {
            base.ShowPanel();
        }

        private void LocalizeComponent()
        {
            labelPackageName.Text = PackageName;
            labelPackageType.Text = PackageType;
            SetAssignedTemplate();
            labelDefault.Text = L10n.GetString("Label.DefaultReturnCodeTemplate");
        }

        private void LoadTemplateData(bool bForceReload)
        {
            ClearTemplateList();
            if (bForceReload)
            {
                Templates = null;
            }

            // SetSelectedID runs before the rows are built so the assigned-template label reflects
            // the package's stored template.
            SetSelectedID();
            SetAssignedTemplate();

            foreach (ReturnCodeTemplateItem template in Templates)
            {
                ListViewItem item = new ListViewItem();
                // Default templates, including the PowerShell default, get a "* " prefix in the
                // name column.
                item.Text = IsADefaultTemplate(template) ? "* " + template.Name : template.Name;
                item.SubItems.Add(template.Description);
                item.SubItems.Add(template.LastSavedDate.ToString());

                item.Tag = template;
                listViewTemplates.Items.Add(item);
            }
        }

        private void AutoSelectTemplate(int iId)
        {
            // Selects the first row whose template has the given ID; if no row matches, nothing is
            // selected.
            foreach (ListViewItem item in listViewTemplates.Items)
            {
                ReturnCodeTemplateItem template = item.Tag as ReturnCodeTemplateItem;
                if (template.ID == iId)
                {
                    item.Selected = true;
                    break;
                }
            }
        }

        private void AutoSelectTemplate()
        {
            // A stored template ID above 0 wins. Otherwise the type's default is selected: the MSI
            // default for MSI packages and the other default for all other types.
            int defaultTemplateId = (Pkg.Type == TYPES.MSI) ? SharedResources.DefaultMSI : SharedResources.DefaultOther;
            AutoSelectTemplate((Pkg.ReturnCodeTemplateId > 0) ? Pkg.ReturnCodeTemplateId : defaultTemplateId);
        }

        private void InternalDelete()
        {
            foreach (ReturnCodeTemplateItem template in Templates)
            {
                // Check to find out if a template was deleted
                if (!IsTemplateInLocalList(template.ID))
                {
                    template.Delete();
                }
            }
        }

        private void InternalCommit()
        {
            foreach (ListViewItem item in listViewTemplates.Items)
            {
                ReturnCodeTemplateItem template = item.Tag as ReturnCodeTemplateItem;
                // The check runs before Save so that the match uses the ID the template had while
                // unsaved. If Save changes the ID, SelectedID follows it.
                bool bTemporaryItemWasSelected = template.ID == TemporaryAssignedID;
                template.Save();
                if (bTemporaryItemWasSelected)
                {
                    SelectedID = template.ID;
                }
            }
        }

        private bool IsTemplateInLocalList(int templateId)
        {
            foreach (ListViewItem item in listViewTemplates.Items)
            {
                ReturnCodeTemplateItem template = item.Tag as ReturnCodeTemplateItem;
                if (template.ID == templateId)
                {
                    return true;
                }
            }
            return false;
        }

        private void EnableDisableControls()
        {
            // Modify needs exactly one selected row; Assign also needs that row not to be the
            // assigned template.
            buttonModify.Enabled = ListHandler.IsOneItemSelected;
            buttonAssign.Enabled = (ListHandler.IsOneItemSelected && !IsSelectedTemplateAssigned);
        }

        private void ClearTemplateList()
        {
            foreach (ListViewItem item in listViewTemplates.Items)
            {
                listViewTemplates.Items.Remove(item);
            }
        }

        private void SetSelectedID()
        {
            // Takes the package's stored ID only when nothing has been assigned yet, so a reload
            // keeps an assignment made on this page.
            if (SelectedID == 0)
            {
                SelectedID = Pkg.ReturnCodeTemplateId;
            }
        }

        private void SetAssignedTemplate()
        {
            labelAssignedTemplate.Text = AssignedTemplate;
        }

        private string GetDefaultTemplateString(ReturnCodeTemplateItem template)
        {
            if (!IsADefaultTemplate(template))
            {
                return "";
            }
            return L10n.GetString("Label.ReturnCodeTemplateSelected");
        }

        protected bool IsADefaultTemplate(ReturnCodeTemplateItem template)
        {
            return template.ID == SharedResources.DefaultMSI ||
                    template.ID == SharedResources.DefaultOther ||
                    template.ID == SharedResources.DefaultPowerShell;
        }

        #region ListView Management
        private void SaveColumnInformation()
        {
            // Clears first so the stored set holds only the current columns' header texts and
            // widths.
            ColumnPersist.Clear();
            foreach (ColumnHeader column in listViewTemplates.Columns)
            {
                ColumnInfo info = ColumnInfo.GetInstance();
                info.Name = column.Text;
                info.Width = column.Width;
                ColumnPersist.AddColumn(info);
            }
            ColumnPersist.Persist(ApplicationName);
        }

        private void LoadColumnInformation()
        {
            ColumnPersist.Clear();
            foreach (ColumnHeader column in listViewTemplates.Columns)
            {
                ColumnInfo info = ColumnInfo.GetInstance();
                info.Name = column.Text;
                // The default width splits the list evenly, minus one. Division comes first, so a
                // 600-pixel list with 3 columns gives 600 / 3 - 1 = 199.
                info.Width = listViewTemplates.Width / listViewTemplates.Columns.Count - 1;
                ColumnPersist.AddColumn(info);
            }
            // Stored widths, keyed by header text, replace the defaults; only widths above 0 are
            // applied.
            ColumnPersist.Load(ApplicationName);
            foreach (ColumnHeader column in listViewTemplates.Columns)
            {
                int width = ColumnPersist.GetValue(column.Text);
                if (width > 0)
                {
                    column.Width = width;
                }
            }
        }
        #endregion

        #region Button Events
        private void buttonModify_Click(object sender, EventArgs e)
        {
            // The dialog is told whether the template is a default one. Its result decides whether
            // a new row is added or the selected row is updated.
            PackageReturnCodeMapping dlg  = PackageReturnCodeMapping.GetInstance(SelectedTemplate, IsCurrentTemplateADefaultTemplate);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.CustomResult == PackageReturnCodeMapping.Result.SaveAs)
                {
                    // A Save As result becomes a new row with its template in Tag, so OnOk will
                    // save it; no "* " prefix is added.
                    ListViewItem item = new ListViewItem();
                    item.Text = dlg.Template.Name;
                    item.SubItems.Add(dlg.Template.Description);
                    item.SubItems.Add(dlg.Template.LastSavedDate.ToString());

                    item.Tag = dlg.Template;
                    listViewTemplates.Items.Add(item);
                }
                else
                {
                    // Default templates keep their listed name and description; only the saved
                    // date is refreshed.
                    if (!IsCurrentTemplateADefaultTemplate)
                    {
                        ListHandler.SelectedItem.Text = dlg.Template.Name;
                        ListHandler.SelectedItem.SubItems[1].Text = dlg.Template.Description;
                    }
                    ListHandler.SelectedItem.SubItems[2].Text = dlg.Template.LastSavedDate.ToString();

                }
                EnableDisableControls();
            }
        }

        private void buttonAssign_Click(object sender, EventArgs e)
        {
            // The assignment stays in memory until OnOk stores it on the package.
            SelectedID = CurrentID;

            SetAssignedTemplate();
            EnableDisableControls();
        }
        #endregion

        #region Control Events
        private void listViewTemplates_MouseUp(object sender, MouseEventArgs e)
        {
            EnableDisableControls();
        }

        private void listViewTemplates_VisibleChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }

        private void listViewTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }

        private void listViewTemplates_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking a row does the same as pressing Modify.
            buttonModify_Click(null, null);
        }

        private void buttonModify_MouseHover(object sender, EventArgs e)
        {
            toolTip.SetToolTip(buttonModify, L10n.GetString("Hover.ModifyTemplateButtonTooltip"));
        }

        private void buttonAssign_MouseHover(object sender, EventArgs e)
        {
            toolTip.SetToolTip(buttonAssign, L10n.GetString("Hover.AssignTemplateButtonTooltip"));
        }
    #endregion
    }
}
