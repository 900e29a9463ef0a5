/*
 * Shows the return-code mapping templates of the package type picked in the filter combo, and
 * keeps edits in the list view until Save writes them back. Templates are read into the cached
 * Templates collection, and each list row carries its ReturnCodeTemplateItem in Tag, which every
 * later step relies on. Save first deletes each cached template whose ID no longer appears among
 * the rows, then saves the rows flagged IsModified, then stores the column widths. Added templates
 * get negative IDs from DecrementingID until they are saved. Changing the filter saves pending
 * edits and reloads, and clicking a column header toggles that column's sort direction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.SWD.Package.Data;

using CyviViaPackage = CyviVia.SWD.Package.Data.Package;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI
    .PackageManager
{
    public class ReturnCodeMappingTemplateManager : Form
    {
        /// <summary>
        /// Key under which SaveColumnInformation and LoadColumnInformation store the column widths.
        /// </summary>
        private const String ApplicationName =
    "SWDTemplateReturnCodeColumnInfo";

        #region " Private Members "

        private System.ComponentModel.IContainer components;
        private ListView
    listViewTemplates;
        private GroupBox
    groupBoxTemplateInformation;
        private Button
    buttonAdd;
        private Button
    buttonCancel;
        private Button
    buttonModify;
        private Button
    buttonDelete;
        private Button
    buttonSave;
        private ColumnHeader
    columnHeaderName;
        private ColumnHeader
    columnHeaderDescripton;
        private ColumnHeader
    columnHeaderDateModified;
        private ToolTip
    toolTip;
        private Button
    buttonImport;
        private Button
    buttonExport;
        private Label
    labelDefault;
        private ComboBox
    comboBoxFilter;
        private Label
    labelTemplateFilter;
        private ColumnHeader
    columnHeaderType;

        // Export/Import
        private bool _lastImport = false;
        // Filter Map
        private
    Dictionary<SharedResources.ComboboxFilterType, TYPES>
    _packageFilterMapping;

        // Private 'cache'd variables
        private int _lastSortedCol = -1;

        // used to track which item was assigned
        private int _selectedID;
        private int _selectedIndex = -1;

        // used to track the item that needs to be saved
        private int _currentID;
        /// <summary>
        /// -2 is the same value CurrentIndex returns when the handler reports a negative selected
        /// count.
        /// </summary>
        private int _currentIndex = -2;

        // the entire set of templates
        private
    ReturnCodeTemplateCollection
    _templates = null;

        // column information
        private ColumnPersistence
    _columnPersist = null;

        // Used to decrement as a unique id
        private int _decrementingID = 0;

        /// <summary>
        /// Created on first use by ListHandler, which wraps listViewTemplates for the selection
        /// queries used throughout.
        /// </summary>
        private ListViewHandler
    _listView;

        #endregion " Private Members "

        #region " Dispose "

        /// <summary>
        /// Releases the designer container when disposing, then lets Form dispose the controls it
        /// owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && null != components)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion " Dispose "

        #region " Windows Form Designer generated code "

        /// <summary>
        /// Builds the controls, takes their text, positions and sizes from the form's resources,
        /// and wires the list, combo and button events to the handlers below. Save and Cancel both
        /// carry DialogResult.Cancel, so either one closes the dialog when it is shown modally.
        /// Save's Click handler still runs before the dialog closes. Escape maps to Cancel, which
        /// closes without saving.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(
            typeof(ReturnCodeMappingTemplateManager));
            this.listViewTemplates = new System.Windows.Forms.ListView();
            this.columnHeaderName =
                    new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescripton =
                    new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType =
                new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDateModified =
                    new System.Windows.Forms.ColumnHeader();
            this.groupBoxTemplateInformation =
                new System.Windows.Forms.GroupBox();
            this.labelTemplateFilter =
                new System.Windows.Forms.Label();
            this.comboBoxFilter =
                new System.Windows.Forms.ComboBox();
            this.buttonExport =
                new System.Windows.Forms.Button();
            this.buttonImport =
                new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonModify =
                new System.Windows.Forms.Button();
            this.buttonDelete =
                new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel =
                new System.Windows.Forms.Button();
            this.labelDefault = new System.Windows.Forms.Label();
            this.groupBoxTemplateInformation.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewTemplates
            // 
            this.listViewTemplates.Columns
                .AddRange(new System.Windows.Forms
                    .ColumnHeader[] {
        this.columnHeaderName,
        this.columnHeaderDescripton,
        this.columnHeaderType,
        this.columnHeaderDateModified});
            this.listViewTemplates.FullRowSelect = true;
            this.listViewTemplates.HideSelection = false;
            resources.ApplyResources(this.listViewTemplates,
                    "listViewTemplates");
            this.listViewTemplates.Name = "listViewTemplates";
            this.listViewTemplates.ShowItemToolTips = true;
            this.listViewTemplates.Sorting = System.Windows
                .Forms.SortOrder.Ascending;
            this.listViewTemplates.UseCompatibleStateImageBehavior = false;
            this.listViewTemplates.View = System.Windows.Forms.View.Details;
            this.listViewTemplates.SelectedIndexChanged +=
    new System.EventHandler(listViewTemplates_SelectedIndexChanged);
            this.listViewTemplates.DoubleClick +=
    new System.EventHandler(this.listViewTemplates_DoubleClick);
            this.listViewTemplates.MouseUp +=
    new System.Windows.Forms.MouseEventHandler(this.listViewTemplates_MouseUp);
            this.listViewTemplates.ColumnClick +=
    new System.Windows.Forms.ColumnClickEventHandler(
    this.listViewTemplatesColumnClick);
            this.listViewTemplates.KeyDown +=
    new System.Windows.Forms.KeyEventHandler(this.listViewTemplates_KeyDown);
            // 
            // columnHeaderName
            // 
            resources.ApplyResources(this.columnHeaderName,
                    "columnHeaderName");
            // 
            // columnHeaderDescripton
            // 
            resources.ApplyResources(this.columnHeaderDescripton,
                    "columnHeaderDescripton");
            // 
            // columnHeaderType
            // 
            resources.ApplyResources(this.columnHeaderType,
                "columnHeaderType");
            // 
            // columnHeaderDateModified
            // 
            resources.ApplyResources(this.columnHeaderDateModified,
                    "columnHeaderDateModified");
            // 
            // groupBoxTemplateInformation
            // 
            this.groupBoxTemplateInformation.Controls
                .Add(this.labelTemplateFilter);
            this.groupBoxTemplateInformation.Controls
                .Add(this.comboBoxFilter);
            this.groupBoxTemplateInformation.Controls
                .Add(this.buttonExport);
            this.groupBoxTemplateInformation.Controls
                .Add(this.buttonImport);
            this.groupBoxTemplateInformation.Controls
                .Add(this.buttonAdd);
            this.groupBoxTemplateInformation.Controls
                .Add(this.buttonModify);
            this.groupBoxTemplateInformation.Controls
                .Add(this.buttonDelete);
            this.groupBoxTemplateInformation.Controls
                .Add(this.listViewTemplates);
            this.groupBoxTemplateInformation.FlatStyle =
                System.Windows.Forms.FlatStyle.Popup;
            resources.ApplyResources(this.groupBoxTemplateInformation,
                    "groupBoxTemplateInformation");
            this.groupBoxTemplateInformation.Name =
                    "groupBoxTemplateInformation";
            this.groupBoxTemplateInformation.TabStop = false;
            // 
            // labelTemplateFilter
            // 
            resources.ApplyResources(this.labelTemplateFilter,
                "labelTemplateFilter");
            this.labelTemplateFilter.Name = "labelTemplateFilter";
            // 
            // comboBoxFilter
            // 
            this.comboBoxFilter.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxFilter, "comboBoxFilter");
            this.comboBoxFilter.Name = "comboBoxFilter";
            this.comboBoxFilter.SelectedIndexChanged +=
    new System.EventHandler(comboBoxFilter_SelectedIndexChanged);
            // 
            // buttonExport
            // 
            resources.ApplyResources(this.buttonExport, "buttonExport");
            this.buttonExport.Name = "buttonExport";
            this.buttonExport.UseVisualStyleBackColor = true;
            this.buttonExport.Click +=
                new System.EventHandler(buttonExport_Click);
            this.buttonExport.MouseHover +=
                new System.EventHandler(buttonExport_MouseHover);
            // 
            // buttonImport
            // 
            resources.ApplyResources(this.buttonImport, "buttonImport");
            this.buttonImport.Name = "buttonImport";
            this.buttonImport.UseVisualStyleBackColor = true;
            this.buttonImport.Click +=
                new System.EventHandler(buttonImport_Click);
            this.buttonImport.MouseHover +=
                new System.EventHandler(buttonImport_MouseHover);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click +=
                new System.EventHandler(this.buttonAdd_Click);
            this.buttonAdd.MouseHover +=
                new System.EventHandler(this.buttonAdd_MouseHover);
            // 
            // buttonModify
            // 
            resources.ApplyResources(
                        this.buttonModify, "buttonModify");
            this.buttonModify.Name = "buttonModify";
            this.buttonModify.UseVisualStyleBackColor = true;
            this.buttonModify.Click +=
                new System.EventHandler(this.buttonModify_Click);
            this.buttonModify.MouseHover +=
                new System.EventHandler(this.buttonModify_MouseHover);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click +=
                new System.EventHandler(this.buttonDelete_Click);
            this.buttonDelete.MouseHover +=
                new System.EventHandler(this.buttonDelete_MouseHover);
            // 
            // buttonSave
            // 
            this.buttonSave.DialogResult =
                System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click +=
                new System.EventHandler(this.buttonSave_Click);
            this.buttonSave.MouseHover +=
                new System.EventHandler(this.buttonSave_MouseHover);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult =
                System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.MouseHover +=
                new System.EventHandler(this.buttonCancel_MouseHover);
            // 
            // labelDefault
            // 
            resources.ApplyResources(this.labelDefault, "labelDefault");
            this.labelDefault.Name = "labelDefault";
            // 
            // ReturnCodeMappingTemplateManager
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.labelDefault);
            this.Controls.Add(this.groupBoxTemplateInformation);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = 
                System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReturnCodeMappingTemplateManager";
            this.groupBoxTemplateInformation.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region " Properties "


        /// <summary>
        /// Set by every completed modify. When the filter changes while this is true, the pending
        /// edits are saved before the list is reloaded.
        /// </summary>
        protected Boolean
    SaveNeeded { get; set; }

        /// <summary>
        /// Built on first read. eAll maps to ALL_DISTRIBUTABLE_PACKAGES, which Templates treats as
        /// the union of the EXE, MSI and PowerShell collections rather than as a single query.
        /// </summary>
        protected
    Dictionary<SharedResources.ComboboxFilterType, TYPES>
    PackageFilterMapping
        {
            get
            {
                if (null == _packageFilterMapping)
                {
                    _packageFilterMapping = new Dictionary
                <SharedResources.ComboboxFilterType, TYPES>();

                    _packageFilterMapping.Add(
                    SharedResources.ComboboxFilterType.eAll,
                    TYPES.ALL_DISTRIBUTABLE_PACKAGES);
                    _packageFilterMapping.Add(
                    SharedResources.ComboboxFilterType.eMSI,
                    TYPES.MSI_PACKAGE);
                    _packageFilterMapping.Add(
                    SharedResources.ComboboxFilterType.ePowerShell,
                    TYPES.POWERSHELL_PACKAGE);
                    _packageFilterMapping.Add(
                    SharedResources.ComboboxFilterType.eOther,
                    TYPES.EXE_PACKAGE);
                }

                return _packageFilterMapping;
            }
        }

        /// <summary>
        /// Converts the combo's selected text through RCHelpers, and passes null when nothing is
        /// selected.
        /// </summary>
        protected SharedResources.ComboboxFilterType FilterType
        {
            get 
            {
                String strSelected = this.comboBoxFilter.SelectedItem == null ?
            null : this.comboBoxFilter.SelectedItem.ToString();

                return RCHelpers.
            FilterTypeToCombaboxFilterType(strSelected);
            }
        }

        /// <summary>
        /// True when the selected row's template has one of the three built-in IDs. It reads
        /// SelectedTemplate, so it expects a selected row whose Tag holds a template.
        /// </summary>
        protected bool IsCurrentTemplateADefaultTemplate
        {
            get
            {
                return (SelectedTemplate.ID == SharedResources.DefaultMSI ||
                    SelectedTemplate.ID == SharedResources.DefaultOther ||
                    SelectedTemplate.ID == SharedResources.DefaultPowerShell);
            }
        }

        /// <summary>
        /// Compares the assigned ID kept in SelectedID with the ID of the selected row's template.
        /// </summary>
        protected bool IsSelectedTemplateAssigned
        {
            get
            {
                return this.SelectedID == this.SelectedTemplate.ID;
            }
        }

        /// <summary>
        /// Decides whether a delete may proceed. With one selected row, a built-in template blocks
        /// it. With several rows, any built-in template among them blocks it. With no selection it
        /// stays true. References from packages are checked later, row by row, in
        /// buttonDelete_Click.
        /// </summary>
        protected bool AllowDelete
        {
            get
            {
                bool allowDelete = true;
                
                if (ListHandler.IsOneItemSelected)
                {
                    if (IsCurrentTemplateADefaultTemplate)
                    {
                        allowDelete = false;
                    }
                }
                else if (ListHandler.IsMoreThanOneItemSelected)
                {
                    foreach (ListViewItem item in
                            listViewTemplates.SelectedItems)
                    {
                        var template = 
                item.Tag as ReturnCodeTemplateItem;

                        if (template.ID ==
                            SharedResources.DefaultMSI ||
                            template.ID ==
                            SharedResources.DefaultOther ||
                            template.ID ==
                            SharedResources.DefaultPowerShell)
                        {
                            allowDelete = false;
                            break;
                        }
                    }
                }

                return allowDelete;
            }
        }

        /// <summary>
        /// ID of the template marked as assigned. buttonDelete_Click resets it to 0 when that
        /// template's row is removed.
        /// </summary>
        protected int SelectedID 
        {
            get { return _selectedID; }
            set { _selectedID = value; }
        }

        protected int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; }
        }

        /// <summary>
        /// Refreshes the stored value from the selected template on every read, so with no
        /// selection it returns the last ID seen.
        /// </summary>
        protected int CurrentID 
        {
            get 
            {
                if (this.SelectedTemplate != null)
                {
                    _currentID = this.SelectedTemplate.ID;
                }

                return _currentID; 
            }
            set { _currentID = value; }
        }

        /// <summary>
        /// Returns -2 when the handler reports a negative selected count. Otherwise it caches and
        /// returns the handler's selected index.
        /// </summary>
        protected int CurrentIndex
        {
            get
            {
                if (this.ListHandler.SelectedItemCount < 0)
                {
                    return -2;
                }

                _currentIndex = this.ListHandler.SelectedItemIndex;

                return _currentIndex; 
            }
            set { _currentIndex = value; }
        }
        
        /// <summary>
        /// Reads the row text, which for built-in templates carries the "* " prefix added by
        /// LoadTemplateData, so it can differ from the template's Name. It is empty unless exactly
        /// one row is selected.
        /// </summary>
        protected String SelectedTemplateName
        {
            get
            {
                string templateName = string.Empty;

                if (this.ListHandler.IsOneItemSelected)
                {
                    templateName = this.ListHandler.SelectedItem.Text;
                }

                return templateName;
            }
        }

        protected String SelectedTemplateDescription
        {
            get
            {
                string templateDescription = string.Empty;

                if (this.ListHandler.IsOneItemSelected)
                {
                    // Sub-item indexes 1 to 3 follow the column order set in InitializeComponent:
                    // Description, Type, Date Modified.
                    templateDescription = this.ListHandler.SelectedItem.SubItems[1].Text;
                }

                return templateDescription;
            }
        }

        protected String SelectedTemplateType
        {
            get
            {
                string templateType = string.Empty;

                if (this.ListHandler.IsOneItemSelected)
                {
                    templateType = this.ListHandler.SelectedItem.SubItems[2].Text;
                }

                return templateType;
            }
        }

        protected String SelectedTemplateDate
        {
            get
            {
                string templateDate = string.Empty;

                if (this.ListHandler.IsOneItemSelected)
                {
                    templateDate = this.ListHandler.SelectedItem.SubItems[3].Text;
                }

                return templateDate;
            }
        }

        /// <summary>
        /// Falls back to eSTATUS_STOP when no template is selected.
        /// </summary>
        protected MACSTATUS SelectedTemplateDefaultAction
        {
            get
            { 
                if (this.SelectedTemplate != null)
                {
                    return this.SelectedTemplate.DefaultAction;
                }

                return MACSTATUS.eSTATUS_STOP;
            }
        }

        /// <summary>
        /// Falls back to the localized failure message when no template is selected.
        /// </summary>
        protected String SelectedTemplateDefaultActionMessage
        {
            get 
            {
                if (this.SelectedTemplate != null)
                {
                    return this.SelectedTemplate.DefaultActionMessage;
                }

                return
            L10n.GetString("Value.DefaultActionReturnCodeMappingFailed");
            }
        }

        /// <summary>
        /// Loaded on the first read after it has been set to null, which LoadTemplateData does on
        /// every forced reload. A single package type loads its own collection. The All filter
        /// takes the EXE collection and appends every MSI and PowerShell item to it. InternalDelete
        /// compares the rows against this cache, so the cache must hold what was loaded when the
        /// rows were built.
        /// </summary>
        protected ReturnCodeTemplateCollection
    Templates
        {
            get
            {
                if (null == _templates)
                {
                    // FilterType must be a key of PackageFilterMapping, because the dictionary
                    // indexer throws KeyNotFoundException for any other value.
                    var type =
                        PackageFilterMapping[this.FilterType];

                    if (type != TYPES.ALL_DISTRIBUTABLE_PACKAGES)
                    {
                        _templates = 
                    ReturnCodeTemplateCollection.GetInstance(type);
                    }
                    else
                    {
                        ReturnCodeTemplateCollection msis = 
                    ReturnCodeTemplateCollection
                        .GetInstance(TYPES.MSI_PACKAGE);

                        ReturnCodeTemplateCollection ps = 
                    ReturnCodeTemplateCollection
                        .GetInstance(TYPES.POWERSHELL_PACKAGE);

                        _templates = ReturnCodeTemplateCollection.GetInstance(
                            TYPES.EXE_PACKAGE);
                        
                        foreach (ReturnCodeTemplateItem item in msis)
                        {
                            _templates.Add(item);
                        }

                        foreach (
                    ReturnCodeTemplateItem item in ps)
                        {
                            _templates.Add(item);
                        }
                    }
                }

                return _templates;
            }
            set { _templates = value; }
        }

        /// <summary>
        /// Created on first use and shared by the methods that load and save column widths.
        /// </summary>
        protected 
    ColumnPersistence 
    ColumnPersist
        {
            get
            {
                if (null == _columnPersist)
                {
                    _columnPersist = ColumnPersistence.GetInstance();
                }

                return _columnPersist;
            }
        }

        /// <summary>
        /// The template object stored in the selected row's Tag, or null when that tag is not a
        /// ReturnCodeTemplateItem.
        /// </summary>
        protected ReturnCodeTemplateItem SelectedTemplate
        { 
            get 
            {
                object myItem = ListHandler.SelectedItemTag;

                return myItem as ReturnCodeTemplateItem;
            }
        }

        /// <summary>
        /// Returns the Name of the first built-in template in the cached set, in collection order,
        /// or an empty string when none is loaded.
        /// </summary>
        protected String DefaultTemplateName
        {
            get
            {
                foreach (ReturnCodeTemplateItem template in this.Templates)
                {
                    if (template.ID == SharedResources.DefaultMSI ||
                        template.ID == SharedResources.DefaultOther ||
                        template.ID == SharedResources.DefaultPowerShell)
                    {
                       return template.Name;
                    }
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// Each read lowers the counter before returning it, so successive added templates get -1,
        /// -2, -3 and so on. The counter is never reset, so values never repeat within one dialog.
        /// </summary>
        protected int DecrementingID 
        {
            get { return _decrementingID = _decrementingID - 1; }
        }


        protected ListViewHandler ListHandler
        {
            get
            {
                if (_listView == null)
                {
                    _listView =
                ListViewHandler.GetInstance(this.listViewTemplates);
                }

                return _listView;
            }
        }

        #endregion " Properties "

        #region " Public Methods "

        /// <summary>
        /// The only way to create the dialog. The private constructor fills the list and restores
        /// the column widths before the caller shows it.
        /// </summary>
        public static ReturnCodeMappingTemplateManager GetInstance()
        {
            return new ReturnCodeMappingTemplateManager();
        }

        #endregion " Public Methods "

        #region " Constructor "

        private ReturnCodeMappingTemplateManager()
        {
            Initialize();
        }

        #endregion " Constructor "

        #region "Private Methods "

        /// <summary>
        /// The order matters. Controls must exist before InitializeControls fills the combo, and
        /// selecting the combo's first entry there already fires the filter handler, which loads
        /// the All templates. LoadTemplateData then reloads them. Column images must be in place
        /// before a header click sets an ImageIndex. EnableDisableControls runs last so the buttons
        /// match the loaded list.
        /// </summary>
        private void Initialize()
        {
            InitializeComponent();

            this.SaveNeeded = false;

            InitializeControls();

            LoadTemplateData( true );

            LocalizeComponent();

            LoadColumnImages();

            LoadColumnInformation();

            EnableDisableControls();
        }

        private void LocalizeComponent()
        {
            this.Text = L10n.GetString(
            "ToolBar.ReturnCodeTemplateManager");

            labelTemplateFilter.Text = L10n.GetString(
        "Label.ReturnCodeMappingTemplateTypeFilter");

            this.labelDefault.Text = L10n.GetString(
        "Label.DefaultReturnCodeTemplate");
        }

        private void InitializeControls()
        {
            // Held in the form's container, so Dispose releases the tooltip with the form.
            this.components = new System.ComponentModel.Container();
            toolTip = new ToolTip(this.components);

            // Entries are added in the order All, MSI, PowerShell, Other. FilterType resolves them
            // by their text, not by their index.
            this.comboBoxFilter.Items
    .Add(SharedResources.FilterTypeAll);
            this.comboBoxFilter.Items
    .Add(SharedResources.FilterTypeMSI);
            this.comboBoxFilter.Items
            .Add(SharedResources.FilterTypePowerShell);
            this.comboBoxFilter.Items
            .Add(SharedResources.FilterTypeOther);

            // Setting the index fires comboBoxFilter_SelectedIndexChanged, since that handler is
            // wired in InitializeComponent. SaveNeeded is still false here, so the handler only
            // loads the All templates.
            this.comboBoxFilter.SelectedIndex = 0;
        }

        private void LoadColumnImages()
        {
            // Bitmaps are read from the resources folder of the console's (the tools') folder. A
            // missing file makes the Bitmap constructor throw, which stops the form from being built.
            String imagePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "SoftwareDistribution") +
    System.IO.Path.DirectorySeparatorChar;

            System.Windows.Forms.ImageList images = new ImageList();
            // Image 0 is the up arrow for ascending and image 1 the down arrow for descending.
            // listViewTemplatesColumnClick relies on these indexes, and column headers take their
            // ImageIndex from SmallImageList.
            images.Images.Add(new System.Drawing.Bitmap(
                        imagePath + "up_arrow.bmp"));
            images.Images.Add(new System.Drawing.Bitmap(
                        imagePath + "down_arrow.bmp"));
            // Red pixels in the bitmaps are drawn as transparent, and the images are shown at 8 by
            // 8.
            images.TransparentColor = System.Drawing.Color.Red;
            images.ImageSize = new System.Drawing.Size(8, 8);
            this.listViewTemplates.SmallImageList = images;

            // 
            // Set default column image indices to "none"
            // 
            foreach (ColumnHeader column in this.listViewTemplates.Columns)
            {
                // -1 shows no sort arrow on any header until one is clicked.
                column.ImageIndex = -1;
            }
        }

        /// <summary>
        /// Applies the same three-ID test as IsCurrentTemplateADefaultTemplate to any template
        /// passed in.
        /// </summary>
        private Boolean IsADefaultTemplate(ReturnCodeTemplateItem template)
        {
            return template.ID == SharedResources.DefaultMSI ||
                template.ID == SharedResources.DefaultOther ||
                template.ID == SharedResources.DefaultPowerShell;
        }

        private String GetTemplateSelectedString(
    ReturnCodeTemplateItem template)
        {
            return 
        this.SelectedID != template.ID ?
            "" : L10n.GetString("Label.ReturnCodeTemplateSelected");
        }

        /// <summary>
        /// Rebuilds every row from the Templates cache. With bForceReload the cache is dropped
        /// first, so the rows reflect the store and any unsaved row edits, additions or removals
        /// are discarded.
        /// </summary>
        private void LoadTemplateData( Boolean bForceReload )
        {
            ClearTemplateList();

            if ( bForceReload )
            {
                this.Templates = null;
            }

            foreach (ReturnCodeTemplateItem temp in this.Templates)
            {
                var item = new ListViewItem();

                var type = 
        RCHelpers.PackageTypeToFilterType(temp.Type);

                // The "* " prefix only marks built-in templates on screen, and the Tag keeps the
                // template's real Name.
                item.Text = IsADefaultTemplate(temp) ? 
    ("* " + temp.Name) : temp.Name;

                item.SubItems.Add(temp.Description);
                item.SubItems.Add(type);
                // The date is shown with DateTime.ToString, so its format follows the current
                // culture.
                item.SubItems.Add(temp.LastSavedDate.ToString());
                
                // Every other method finds the template through this Tag, so each row must carry
                // one.
                item.Tag = temp;

                listViewTemplates.Items.Add(item);
            }
        }

        /// <summary>
        /// Builds an unsaved template from the new-template dialog, appends it as the only selected
        /// row and opens the modify dialog on it. Cancelling the first dialog adds nothing.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            NewReturnCodeMappingTemplate newTemplate = 
        NewReturnCodeMappingTemplate
        .GetInstance(this.FilterType);

            if (newTemplate.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var template = ReturnCodeTemplateItem.GetInstance();
            template.Name  = newTemplate.TemplateName;
            template.Description  = newTemplate.TemplateDescription;
            // The dialog returns the type as filter text. It is converted to a package type for
            // the template, while the row shows the text as the dialog returned it.
            template.Type  = RCHelpers.FilterTypeToPackageType(newTemplate.TemplateType);
            template.LastSavedDate = DateTime.Now;

            // 
            // Set the id to a dynamically decreasing number
            // 
            template.ID = this.DecrementingID;

            // 
            //  Add the item to the list.
            // 
            var item = new ListViewItem();
            item.Text = newTemplate.TemplateName;
            item.SubItems.Add(newTemplate.TemplateDescription);
            item.SubItems.Add(newTemplate.TemplateType);
            item.SubItems.Add(DateTime.Now.ToString());
            item.Tag = template;

            // 
            // Add the item to the control
            // 
            this.listViewTemplates.Items.Add(item);
            item.EnsureVisible();

            // 
            // deselect every other item
            // 
            ListHandler.ClearAllSelections();

            // 
            // select the added item
            // 
            item.Selected = true;

            // Selecting only the new row first makes SelectedTemplate return it inside
            // buttonModify_Click. Outside the post-import path, that method flags the row as
            // modified before showing its dialog, so the next Save writes it even if the dialog is
            // cancelled.
            buttonModify_Click( null, null );
        }

        /// <summary>
        /// Opens the mapping editor on the selected template and copies the result back into the
        /// list. A Save As result becomes a new row. Otherwise the selected row is updated in
        /// place, keeping the name and description of built-in templates. Both paths set
        /// SaveNeeded.
        /// </summary>
        private void buttonModify_Click( object sender, EventArgs e )
        {
            PackageReturnCodeMapping returnCode = null;

            if (SelectedTemplate == null) return;

            // After an import, the editor gets a fresh instance built from the selected ID and
            // flagged as modified, so the row's own Tag object is not flagged. _lastImport is
            // never cleared in this form, so every later edit in this dialog takes this path.
            if (this._lastImport == true)
            {
                var temptemplate = ReturnCodeTemplateItem.GetInstance(SelectedTemplate.ID);
                temptemplate.IsModified = true;
                returnCode = 
            PackageReturnCodeMapping
            .GetInstance(temptemplate, IsCurrentTemplateADefaultTemplate);
            }
            else 
            {
                returnCode = PackageReturnCodeMapping
            .GetInstance(SelectedTemplate, IsCurrentTemplateADefaultTemplate);
                // Flagged before the dialog is shown, so InternalCommit saves the row whether or
                // not the dialog returns OK.
                SelectedTemplate.IsModified = true;
            }

            if (returnCode.ShowDialog() != DialogResult.OK) return;

            var type = 
        RCHelpers.PackageTypeToFilterType(returnCode.Template.Type);

            if (returnCode.CustomResult ==
        PackageReturnCodeMapping.Result.SaveAs)
            {
                var newItem = new ListViewItem();
                // The new row takes the editor's Template object as its Tag. It is not in the
                // cached set, so InternalDelete never deletes it, and InternalCommit saves it only
                // if that object reports IsModified.
                newItem.Text = returnCode.Template.Name;
                newItem.SubItems.Add(returnCode.Template.Description);
                newItem.SubItems.Add(type);
                newItem.SubItems.Add(returnCode.Template.LastSavedDate.ToString());
                newItem.Tag = returnCode.Template;

                this.listViewTemplates.Items.Add(newItem);
            }
    
            else 
            {
                // Evaluated after the dialog closes, on the row that is still selected.
                if (IsCurrentTemplateADefaultTemplate == false)
                {
                    ListHandler.SelectedItem.Text = returnCode.Template.Name;
                    
                    ListHandler.SelectedItem.SubItems[1]
                .Text = returnCode.Template.Description;
                }

                ListHandler.SelectedItem.SubItems[2].Text = type;

                ListHandler.SelectedItem.SubItems[3]
                .Text = returnCode.Template.LastSavedDate.ToString();
            }

            EnableDisableControls();

            SaveNeeded = true;            
        }

        /// <summary>
        /// Removes rows from the list only. The stored templates are deleted later, by
        /// InternalDelete, when Save runs. AllowDelete rules out built-in templates, and each
        /// selected row is then checked for references from packages.
        /// </summary>
        private void buttonDelete_Click( object sender, EventArgs e )
        {
            if (this.AllowDelete == false)
            {
                MessageBox.Show(L10n.GetString(
            "MessageBox.CantDeleteDefaultTemplate"),
            L10n.GetString("ToolBar.ReturnCodeTemplateManager"),
            MessageBoxButtons.OK);

                return;
            }

            if (MessageBox.Show(L10n.GetString(
        "MessageBox.VerifyTemplateDelete"),
        L10n.GetString(
        "ToolBar.ReturnCodeTemplateManager"),
        MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }

            foreach (ListViewItem item in listViewTemplates.SelectedItems)
            {
                var template = 
        item.Tag as ReturnCodeTemplateItem;

                // A positive count keeps the row and reports its name, so only unreferenced
                // templates are removed.
                var count = 
        CyviViaPackage.IsTemplateReferencedByAnyPackages(
            template.ID);

                if (count > 0)
                {
                    String strMessage =
                String.Format(
            L10n.GetString("MessageBox.TemplateInUse"),
            template.Name);

                    MessageBox.Show(strMessage, L10n.GetString(
                "ToolBar.ReturnCodeTemplateManager"),
                MessageBoxButtons.OK);
                }
                else
                {
                    listViewTemplates.Items.Remove(item);

                    // A removed template can no longer be the assigned one, so the assignment
                    // falls back to 0.
                    if (SelectedID == template.ID ) SelectedID = 0;
                }
            }
        }

        /// <summary>
        /// Deletions run first against the cached set, then flagged rows are saved, then the column
        /// widths are stored. The same method also runs when the filter changes while SaveNeeded is
        /// set.
        /// </summary>
        private void buttonSave_Click( object sender, EventArgs e )
        {
            InternalDelete();
            
            InternalCommit();

            SaveColumnInformation();
        }

        /// <summary>
        /// Clearing IsModified after each save keeps a later Save in the same dialog from writing
        /// the template again.
        /// </summary>
        private void InternalCommit()
        {
            foreach (ListViewItem item in listViewTemplates.Items)
            {
                var template = 
        item.Tag as ReturnCodeTemplateItem;

                if ( template.IsModified )
                {
                    template.Save();

                    template.IsModified = false;
                }
            }
        }

        /// <summary>
        /// Calls Delete on every cached template whose ID has no matching row. Rows added since the
        /// last load are not in the cache, so they are never deleted here. Example: the MSI filter
        /// loads IDs 3 and 7, the user removes the row for 7, and Save calls Delete on template 7
        /// only.
        /// </summary>
        private void InternalDelete()
        {
            //
            // loop over the 'db' list
            //
            foreach (ReturnCodeTemplateItem template in this.Templates)
            {
                if (!IsTemplateInLocalList(template.ID))
                {
                    template.Delete();
                }
            }
        }

        /// <summary>
        /// Scans the rows in order, comparing Tag IDs, so InternalDelete makes about rows times
        /// cached templates comparisons.
        /// </summary>
        private Boolean IsTemplateInLocalList( Int32 templateId )
        {
            foreach (ListViewItem listItem in listViewTemplates.Items)
            {
                var itemInDb = 
                    listItem.Tag as ReturnCodeTemplateItem;

                if (itemInDb.ID == templateId)
                {
                    return true;
                }
            }

            return false;
        }

        private Boolean IsTemplateInDB( Int32 templateId )
        {
            foreach (ReturnCodeTemplateItem template in this.Templates )
            {
                if ( template.ID == templateId )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A double-click opens the same editor as the Modify button.
        /// </summary>
        private void listViewTemplates_DoubleClick( object sender, EventArgs e )
        {
            buttonModify_Click( null, null );
        }

        /// <summary>
        /// Delete follows AllowDelete, which is also true with no selection. Modify and Export need
        /// exactly one selected row.
        /// </summary>
        private void EnableDisableControls()
        {
            this.buttonDelete.Enabled = AllowDelete;
            this.buttonModify.Enabled = this.ListHandler.IsOneItemSelected;
            this.buttonExport.Enabled = this.ListHandler.IsOneItemSelected;
        }

        /// <summary>
        /// Selection changes made with the mouse also refresh the buttons.
        /// </summary>
        private void listViewTemplates_MouseUp( object sender, MouseEventArgs e )
        {
            EnableDisableControls();
        }

        private void ClearTemplateList()
        {
            foreach (ListViewItem item in new System.Collections.ArrayList(this.listViewTemplates.Items))
            {
                listViewTemplates.Items.Remove(item);
            }
        }

        /// <summary>
        /// Replaces the stored set with each column's current header text and width, keyed by
        /// header text, and writes it under ApplicationName.
        /// </summary>
        private void SaveColumnInformation()
        {
            this.ColumnPersist.Clear();

            foreach (ColumnHeader column in this.listViewTemplates.Columns)
            {
                var info = ColumnInfo.GetInstance();
                info.Name = column.Text;
                info.Width = column.Width;

                this.ColumnPersist.AddColumn(info);
            }

            ColumnPersist.Persist(ApplicationName);
        }

        /// <summary>
        /// Seeds every column with an even share of the list width, then lets Load replace entries
        /// with stored widths. Only positive values are applied to the headers. Example: a
        /// 600-pixel list with 4 columns seeds 600 / 4 - 1 = 149 per column, since the division
        /// binds before the subtraction.
        /// </summary>
        private void LoadColumnInformation()
        {
            this.ColumnPersist.Clear();

            foreach (ColumnHeader column in this.listViewTemplates.Columns)
            {
                var info = 
                    ColumnInfo.GetInstance();

                info.Name = column.Text;
                info.Width = 
                    this.listViewTemplates.Width / this.listViewTemplates.Columns.Count - 1;

                this.ColumnPersist.AddColumn(info);
            }

            this.ColumnPersist.Load(ApplicationName);

            foreach (ColumnHeader column in this.listViewTemplates.Columns)
            {
                int Value = ColumnPersist.GetValue(column.Text);

                if (Value > 0)
                {
                   column.Width = Value;
                }
            }
        }

        private void listViewTemplates_VisibleChanged( object sender, EventArgs e )
        {
            EnableDisableControls();
        }

        /// <summary>
        /// The tooltip text is set from the localized strings on every hover, not once at start-up.
        /// </summary>
        private void buttonDelete_MouseHover( object sender, EventArgs e )
        {
            toolTip.SetToolTip(buttonDelete,
                L10n.GetString(
            "Hover.DeleteTemplateButtonTooltip"));
        }

        private void buttonModify_MouseHover( object sender, EventArgs e )
        {
            toolTip.SetToolTip(buttonModify,
                L10n.GetString(
            "Hover.ModifyTemplateButtonTooltip"));
        }

        private void buttonAdd_MouseHover(object sender, EventArgs e)
        {
            toolTip.SetToolTip(buttonAdd,
                L10n.GetString(
            "Hover.AddTemplateButtonTooltip"));
        }

        private void buttonSave_MouseHover( object sender, EventArgs e )
        {
            toolTip.SetToolTip(buttonSave,
                L10n.GetString(
            "Hover.SaveTemplateButtonTooltip"));
        }

        private void buttonCancel_MouseHover( object sender, EventArgs e )
        {
            toolTip.SetToolTip(buttonCancel,
                L10n.GetString(
            "Hover.CancelTemplateButtonTooltip"));
        }

        private void buttonImport_MouseHover(Object sender, EventArgs e)
        {
            toolTip.SetToolTip(buttonImport, CyviVia.ManagementSuite
        .SoftwareDistribution.Business.L10n.GetString(
                    "Hover.ImportReturnCodeTemplateTooltip"));
        }

        private void buttonExport_MouseHover(Object sender, EventArgs e)
        {
            toolTip.SetToolTip(buttonExport, CyviVia.ManagementSuite
        .SoftwareDistribution.Business.L10n.GetString(
                    "Hover.ExportReturnCodeTemplateTooltip"));
        }

        /// <summary>
        /// Delete runs the same AllowDelete check, confirmation and reference checks as the button,
        /// and Enter opens the editor. All other keys are ignored.
        /// </summary>
        private void listViewTemplates_KeyDown( object sender, KeyEventArgs e )
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    buttonDelete_Click( null, null );
                    break;

                case Keys.Return:
                    buttonModify_Click( null, null );
                    break;
            }
        }

        /// <summary>
        /// Selection changes made from the keyboard or from code also refresh the buttons.
        /// </summary>
        private void listViewTemplates_SelectedIndexChanged( object sender, EventArgs e )    
        {
            EnableDisableControls();
        }

        /// <summary>
        /// ImportExportForm performs the import. The list is then reloaded from the store, which
        /// discards unsaved row changes, and _lastImport switches buttonModify_Click to the
        /// fresh-instance path.
        /// </summary>
        private void buttonImport_Click(object sender, EventArgs e)
        {
            ImportExportForm.Import(Global.MainForm, this);
            this.LoadTemplateData(true);
            this._lastImport = true;
        }

        private String StripTemplateNameForExport()
        {
            String templateName = SelectedTemplateName;

            if (IsCurrentTemplateADefaultTemplate == true)
                templateName = templateName.Substring(2);
            
            return templateName;
        }

        /// <summary>
        /// Looks the template up again by its Name and exports the record returned for the selected
        /// ID, wrapped in an ExportableContainer.
        /// </summary>
        private void buttonExport_Click(object sender, System.EventArgs e)
        {
            var template =
        ReturnCodeTemplateItem.GetInstance(this.SelectedTemplate.Name);

            ExportableContainer exp = new ExportableContainer();
            exp.Items.Add(template.getEReturnCodeTemplate(
                    this.SelectedTemplate.ID));

            ImportExportForm.Export(Global.MainForm, exp);
        }

        #endregion " Private Methods "

        /// <summary>
        /// Saving first matters because the reload that follows discards both the rows and the
        /// cache. Only edits made through buttonModify_Click set SaveNeeded.
        /// </summary>
        private void comboBoxFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.SaveNeeded == true)
            {
                buttonSave_Click(null, null);

                this.SaveNeeded = false;
            }
            this.LoadTemplateData(true);
        }

        /// <summary>
        /// Sorts the list by the clicked column through RetrnCodeListViewItemCompare and moves the
        /// sort arrow to that header.
        /// </summary>
        private void listViewTemplatesColumnClick(Object sender,
            ColumnClickEventArgs e)
        {
            // 
            // Get the new sorting order
            // 
            bool isAscending;

            // 
            // Get the column that was selected.
            // 
            ColumnHeader column = listViewTemplates.Columns[e.Column];

            // The column's Tag holds the direction last applied to it. Null or -1 switches it to
            // ascending with the up arrow, and 1 switches it to descending with the down arrow.
            // Example: clicking the Name header three times sorts ascending, then descending, then
            // ascending.
            if (column.Tag == null || Convert.ToInt32(column.Tag) == -1)
            {
                column.Tag = 1;
                column.ImageIndex = 0;
                isAscending = true;
            }
            else
            {
                column.Tag = -1;
                column.ImageIndex = 1;
                isAscending = false;
            }

            // 
            // Configure the listViewItemSorter.
            // 
            listViewTemplates.ListViewItemSorter =
    new RetrnCodeListViewItemCompare(e.Column, isAscending, false);

            // 
            // Clear the sortcolum for the previously selected column
            // 

            if (_lastSortedCol >= 0 && _lastSortedCol != e.Column)
            {
                // Only the arrow is cleared, and the previous column keeps its Tag, so returning
                // to it continues from its last direction. Example: Name ascending, then Type,
                // then Name again sorts Name descending.
                column = listViewTemplates.Columns[_lastSortedCol];
                column.ImageIndex = -1;
            }

            // Remembered so that a click on another column can clear this column's arrow.
            _lastSortedCol = e.Column;
        }
    }
}
