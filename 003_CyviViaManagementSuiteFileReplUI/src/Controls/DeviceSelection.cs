/*
 * A WinForms control for picking one replicator computer, either from a searchable list or as a
 * single preset device in a compact layout; it shows the chosen device's owner, LDAP location,
 * name and IP address. Callers get an instance from GetInstance, fill the list with Load or
 * LoadAndSelect, and listen to BeforeSelectDevice and AfterSelectDevice. A non-empty search goes
 * through GetSql, which builds a LIKE filter narrowed by the current user's scopes, and shows at
 * most 500 rows. An empty search lists replicators through ReplicatorsNode.GetAllReplicators. The
 * buttons, double-click and id lookup all route through SelectDevice(device), which updates the
 * text boxes and button states and raises the events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using System.Collections;
using CyviVia.ManagementSuite.WinConsole.Inventory;
using CyviVia.ManagementSuite.WinConsole.Users;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using FileReplBiz = CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI.Controls
{
    public class DeviceSelection : UserControl
    {
        #region Private Members
        /// <summary>
        /// True after MinimalView and false after FullView; EnableDisableButtons,
        /// buttonInventory_Click and buttonSelect_Click read it to choose between the list
        /// selection and Device.
        /// </summary>
        private bool IsMinimalView { get; set; }
        /// <summary>
        /// The group box position set by the designer, captured in the constructor so FullView can
        /// move the box back after MinimalView has moved it.
        /// </summary>
        private System.Drawing.Point _groupBoxFullViewLocation;
        /// <summary>
        /// Holds the last computer that was the single selected row, so InternalDevice still
        /// returns it when the selection count is not 1.
        /// </summary>
        ComputerWithNoGroupMenuOptions _internalDevice;
        private ComputerWithNoGroupMenuOptions InternalDevice 
        { 
            get
            {
                // The getter refreshes the cache only when exactly one row is selected; otherwise
                // it returns the previous value, which is null if no single row was ever selected.
                if (this.availableComputers.SelectedItems.Count == 1)
                {
                    _internalDevice = (this.availableComputers.SelectedItems[0] as CyviVia.ManagementSuite.WinConsole.WinConsoleListViewItem).TreeNode as ComputerWithNoGroupMenuOptions;
                }
                return _internalDevice;
            }
            set { _internalDevice = value; }
        }

        private ComputerWithNoGroupMenuOptions _device;
        /// <summary>
        /// The device currently shown in the text boxes; null means nothing is selected, and
        /// EnableDisableButtons uses that to enable Clear and, in minimal view, Inventory.
        /// </summary>
        public ComputerWithNoGroupMenuOptions Device
        {
            get { return _device; }
            set { _device = value; }
        }

        /// <summary>
        /// While true, SelectDevice skips the non-Windows prompt and the BeforeSelectDevice veto,
        /// but it still raises AfterSelectDevice.
        /// </summary>
        public bool IsLoading { get; set; }

        #region Events

        /// <summary>
        /// Raised before a user-driven selection changes; a handler sets cancel to true to leave
        /// the current device unchanged.
        /// </summary>
        public event BeforeSelectDeviceDelegate BeforeSelectDevice;
        public event AfterSelectDeviceDelegate AfterSelectDevice;

        #endregion

        #endregion

        #region Constructors
        private DeviceSelection()
        {
            this.InitializeComponent();
            // The location must be read before FullView runs, because FullView assigns this saved
            // value back to the group box.
            _groupBoxFullViewLocation = this.groupBoxReplicatorAttributes.Location;
            FullView();
        }
        #endregion

        #region Public methods
        public static DeviceSelection GetInstance()
        {
            DeviceSelection deviceSelection = new DeviceSelection();
            return deviceSelection;
        }

        public void Load()
        {
            // With "*", GetSql only wraps and converts the pattern to "%" and searches column 0,
            // so the list shows every row the database and scopes allow, capped at 500.
            Load("*", 0);
        }

        public void Load(string filter)
        {
            Load(filter, 0);
        }

        public void Load(string filter, int column)
        {
            AddMachineColumns();
            LoadMachines(filter, column);
        }

        /// <summary>
        /// IsLoading is raised only around SelectDevice, so selecting a preset id does not prompt
        /// the user or let BeforeSelectDevice cancel it.
        /// </summary>
        public void LoadAndSelect(int id)
        {
            this.Load();
            IsLoading = true;
            this.SelectDevice(id);
            IsLoading = false;
        }
        #endregion

        #region Helper Methods

        private void AddMachineColumns()
        {
            // Columns are cleared and re-added on every Load, so repeated loads don't duplicate
            // headers.
            this.availableComputers.SmallImageList = CyviVia.ManagementSuite.WinConsole.Global.Bitmaps._imageList;

            this.availableComputers.Columns.Clear();
            foreach (CyviVia.ManagementSuite.WinConsole.WinConsoleColumnHeader col in ComputerWithNoGroupMenuOptions.GetColumnHeaders())
            {
                this.availableComputers.Columns.Add(col);
            }

            // The search bar offers these columns; GetSql treats the chosen index as a position in
            // ComputerWithNoGroupMenuOptions.GetColumnBnfs.
            this.searchBar.SearchColumnItems = this.availableComputers.Columns;
        }

        #endregion

        #region Button Handling
        /// <summary>
        /// Show Inventory Window.
        /// </summary>
        private void buttonInventory_Click(object sender, EventArgs e)
        {
            // In minimal view the list is hidden, so the id comes from Device; in full view it
            // comes from the single selected row.
            int id = (this.IsMinimalView) ? Device.ID : InternalDevice.ID;
            InventoryForm inventoryForm = new InventoryForm(id);
            inventoryForm.Show();
        }

        private void searchBar_Search(object sender, SearchEventArgs e)
        {
            string searchText = e.SearchText;
            // An empty search becomes "*" so it reaches the SQL path instead of the
            // GetAllReplicators path in LoadMachines.
            if (string.IsNullOrEmpty(searchText))
            {
                searchText = "*";
            }
            LoadMachines(searchText, e.SearchColumnIndex);
        }
        #endregion

        #region Visibility Methods
        public void MinimalView()
        {
            this.panelAvailableComputers.Hide();
            // The attribute group box takes the hidden list panel's place so the control shows
            // only the device details.
            this.groupBoxReplicatorAttributes.Location = this.panelAvailableComputers.Location;
            IsMinimalView = true;
            EnableDisableButtons();
        }

        public void FullView()
        {
            this.panelAvailableComputers.Enabled = true;
            this.panelAvailableComputers.Visible = true;
            this.groupBoxReplicatorAttributes.Enabled = true;
            this.groupBoxReplicatorAttributes.Visible = true;
            this.groupBoxReplicatorAttributes.Location = _groupBoxFullViewLocation;
            IsMinimalView = false;
            EnableDisableButtons();
        }
        #endregion

        #region Load Methods

        /// <summary>
        /// Load Machine.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="columnIndex"></param>
        public void LoadMachines(string searchText, int columnIndex)
        {
            Cursor curCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            ArrayList alItems = new ArrayList();

            // Only direct callers passing null or empty reach this branch, because the search bar
            // and Load always pass at least "*".
            if (string.IsNullOrEmpty(searchText))
            {
                availableComputers.DataSource = ReplicatorsNode.GetAllReplicators() as List<ComputerWithNoGroupMenuOptions>;
            }
            else
            {
                string sql = GetSql(searchText, columnIndex);
                // If GetSql returns null, alItems stays empty and the list is cleared rather than
                // left with old rows.
                if (sql != null)
                {
                    DataTable dataTable = CyviVia.ManagementSuite.Data.DB.db.ExecuteDataTable(sql);
                    if (dataTable != null)
                    {
                        ArrayList columnNames = ComputerWithNoGroupMenuOptions.GetColumnBnfs();
                        int count = 0;
                        foreach (DataRow dataRow in dataTable.Rows)
                        {
                            ComputerWithNoGroupMenuOptions tmpComputer = new ComputerWithNoGroupMenuOptions(dataRow, columnNames);
                            tmpComputer.ListView = availableComputers;
                            alItems.Add(tmpComputer);
                            ++count;
                            // Reading stops after the 500th row, so larger result sets are cut off
                            // silently.
                            if (count >= 500)
                            {
                                break;
                            }
                        }
                    }
                }
                availableComputers.DataSource = alItems;
            }

            // The saved cursor is restored on this normal path.
            Cursor.Current = curCursor;
        }

        private string GetSql(string searchText, int columnIndex)
        {
            ArrayList names = ComputerWithNoGroupMenuOptions.GetColumnBnfs();
            // Row 0 holds each column name and row 1 an empty string; the array is passed by
            // reference to IDal.GetSQL as its sorting argument.
            Array sortingColumns = new string[2, names.Count];

            String sql = "";
            for (int i = 0; i < names.Count; i++)
            {
                sortingColumns.SetValue((string)names[i], 0, i);
                sortingColumns.SetValue("", 1, i);
                if (!string.IsNullOrEmpty(searchText))
                {
                    // A columnIndex of -1 ORs a LIKE test for every column; any other index tests
                    // only the column at that position.
                    if (columnIndex == -1 || //Search All Columns or
                            (columnIndex == i)) // Search this Column
                    {
                        // Search this Column
                        if (sql.Length > 0)
                        {
                            sql += " OR ";
                        }
                        // A search without a wildcard becomes a contains-match, so "ab" on column
                        // 1 yields ( name LIKE "%ab%" ); a user "*" is turned into the SQL "%".
                        if (!searchText.Contains("*"))
                        {
                            searchText = "*" + searchText + "*";
                        }
                        searchText = searchText.Replace("*", "%");
                        // Double quotes are doubled because the pattern is inserted inside a
                        // double-quoted literal.
                        string pattern = searchText.Replace("\"", "\"\"");
                        sql += string.Format("( {0} LIKE \"{1}\")", names[i], pattern);
                    }
                }
            }

            Object obj = names.ToArray();
            object oConnectionString = null;
            object oColumnSortingWhat = sortingColumns;
            bool preferredServerExists = false;
            string connectionString = DB.db.ConnectionString;
            // No condition was built, because the text was empty or the index matched no column,
            // so the query falls back to an ID list filled in after GetSQL.
            if (string.IsNullOrEmpty(sql))
            {
                sql = string.Format("{0} in (REPLACE_ME)", CyviVia.ManagementSuite.Database.Bnf.Computer.ID);
                preferredServerExists = true;
            }

            TreeListNodeEx currentUser = (TreeListNodeEx)CyviVia.ManagementSuite.WinConsole.Global.MainForm.User;
            if (currentUser != null)
            {
                if (!currentUser.Scopes.HasAll)
                {
                    // A user without full scope gets the condition rewritten through
                    // Scopes.Filter; a null user or one with all scopes keeps it as built.
                    sql = currentUser.Scopes.Filter(sql);
                }
            }

            sql = DB.db.IDal.GetSQL(connectionString,
                sql,
                ref obj,
                ref oConnectionString,
                ref oColumnSortingWhat,
                0);


            // The PreferredServer subquery is substituted only after the scope filter and GetSQL
            // have processed the statement holding the placeholder.
            if (preferredServerExists)
            {
                sql = sql.Replace("REPLACE_ME", "Select distinct Replicator_Idn from PreferredServer");
            }
            return sql;
        }
        #endregion

        private void EnableDisableButtons()
        {
            // Select needs exactly one row; Inventory needs that row or, in minimal view, a preset
            // Device (&& binds before ||); Clear needs a Device in full view.
            bool b = this.availableComputers.SelectedItems.Count == 1;
            this.buttonSelect.Enabled = b;
            this.buttonInventory.Enabled = b || IsMinimalView && Device != null;
            this.buttonClear.Enabled = Device != null && !IsMinimalView;
        }

        private void availableComputers_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableDisableButtons();
        }

        public delegate void BeforeSelectDeviceDelegate(ref bool cancel);
        public delegate void AfterSelectDeviceDelegate();

        public void SelectDevice(ComputerWithNoGroupMenuOptions device)
        {
            // Declining the non-Windows warning returns before any field, Device or event is
            // touched.
            if (device != null && IsLoading == false && device.IsWindows == false)
            {
                DialogResult result = MessageBox.Show(
                          string.Format(CyviVia.ManagementSuite.FileReplBiz.Strings.Message_NotWindowsReplicator, device.DisplayName),
                          CyviVia.ManagementSuite.FileReplBiz.Strings.Title,
                          MessageBoxButtons.YesNo,
                          MessageBoxIcon.Warning);
                if(result!=DialogResult.Yes)
                    return;
            }

            if (!IsLoading && BeforeSelectDevice != null)
            {
                bool cancel = false;
                BeforeSelectDevice(ref cancel);
                if (cancel)
                {
                    return;
                }
            }

            // A null device blanks all four text boxes, which is how buttonClear_Click clears the
            // selection.
            textBoxPrimaryOwner.Text = ((device != null) ? device[Bnf.Computer.PrimaryOwner] as string : String.Empty);
            textBoxLDAPLocation.Text = ((device != null) ? device[Bnf.Computer.LDAPLocation] as string : String.Empty);
            textBoxMachineName.Text = ((device != null) ? device[Bnf.Computer.DisplayName] as string : String.Empty);
            textBoxIPAddress.Text = ((device != null) ? device[Bnf.Computer.Network.TcpIp.Address] as string : String.Empty);

            // Device is set only after the prompt and the veto have passed.
            this.Device = device;

            this.EnableDisableButtons();

            if (AfterSelectDevice != null)
            {
                AfterSelectDevice();
            }
        }

        public void SelectDevice(int id)
        {
            // The id is matched against rows already listed first; if none matches, the computer
            // is loaded by id, so a device outside the current filter can still be selected.
            if (this.availableComputers.Items.Count > 0)
            {
                foreach (CyviVia.ManagementSuite.WinConsole.WinConsoleListViewItem item in this.availableComputers.Items)
                {
                    if (item.TreeNode.ID == id)
                    {
                        this.SelectDevice(item.TreeNode as ComputerWithNoGroupMenuOptions);
                        return;
                    }
                }
            }
            ComputerWithNoGroupMenuOptions device = ComputerWithNoGroupMenuOptions.Load(id);
            this.SelectDevice(device);
        }

        private void buttonSelect_Click(object sender, EventArgs e)
        {
            // In minimal view the list is hidden, so Select and double-click do nothing.
            if (IsMinimalView)
            {
                return;
            }
            bool selected = this.availableComputers.SelectedItems.Count == 1;
            // Inventory is enabled here from the selection alone, before SelectDevice runs
            // EnableDisableButtons again.
            this.buttonInventory.Enabled = selected;
            if (selected)
            {
                SelectDevice(InternalDevice); 
            }

        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            SelectDevice( (ComputerWithNoGroupMenuOptions)null);
        }

        /// <summary>
        /// Double-clicking a row acts like pressing Select.
        /// </summary>
        private void availableComputers_DoubleClick(object sender, EventArgs e)
        {
            buttonSelect_Click(sender, e);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceSelection));
            this.groupBoxReplicatorAttributes = new System.Windows.Forms.GroupBox();
            this.buttonClear = new System.Windows.Forms.Button();
            this.labelLDAPLocation = new System.Windows.Forms.Label();
            this.textBoxLDAPLocation = new System.Windows.Forms.TextBox();
            this.buttonInventory = new System.Windows.Forms.Button();
            this.labelIPAddress = new System.Windows.Forms.Label();
            this.textBoxIPAddress = new System.Windows.Forms.TextBox();
            this.textBoxPrimaryOwner = new System.Windows.Forms.TextBox();
            this.labelPrimaryOwner = new System.Windows.Forms.Label();
            this.labelMachineName = new System.Windows.Forms.Label();
            this.textBoxMachineName = new System.Windows.Forms.TextBox();
            this.labelMaxAvailableComputers = new System.Windows.Forms.Label();
            this.labelAvailableComputers = new System.Windows.Forms.Label();
            this.panelAvailableComputers = new System.Windows.Forms.Panel();
            this.buttonSelect = new System.Windows.Forms.Button();
            this.availableComputers = new CyviVia.ManagementSuite.WinConsole.WinConsoleListView();
            this.searchBar = new CyviVia.ManagementSuite.WinConsole.SearchBar();
            this.groupBoxReplicatorAttributes.SuspendLayout();
            this.panelAvailableComputers.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxReplicatorAttributes
            // 
            this.groupBoxReplicatorAttributes.Controls.Add(this.buttonClear);
            this.groupBoxReplicatorAttributes.Controls.Add(this.labelLDAPLocation);
            this.groupBoxReplicatorAttributes.Controls.Add(this.textBoxLDAPLocation);
            this.groupBoxReplicatorAttributes.Controls.Add(this.buttonInventory);
            this.groupBoxReplicatorAttributes.Controls.Add(this.labelIPAddress);
            this.groupBoxReplicatorAttributes.Controls.Add(this.textBoxIPAddress);
            this.groupBoxReplicatorAttributes.Controls.Add(this.textBoxPrimaryOwner);
            this.groupBoxReplicatorAttributes.Controls.Add(this.labelPrimaryOwner);
            this.groupBoxReplicatorAttributes.Controls.Add(this.labelMachineName);
            this.groupBoxReplicatorAttributes.Controls.Add(this.textBoxMachineName);
            resources.ApplyResources(this.groupBoxReplicatorAttributes, "groupBoxReplicatorAttributes");
            this.groupBoxReplicatorAttributes.Name = "groupBoxReplicatorAttributes";
            this.groupBoxReplicatorAttributes.TabStop = false;
            // 
            // buttonClear
            // 
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // labelLDAPLocation
            // 
            resources.ApplyResources(this.labelLDAPLocation, "labelLDAPLocation");
            this.labelLDAPLocation.Name = "labelLDAPLocation";
            // 
            // textBoxLDAPLocation
            // 
            resources.ApplyResources(this.textBoxLDAPLocation, "textBoxLDAPLocation");
            this.textBoxLDAPLocation.Name = "textBoxLDAPLocation";
            this.textBoxLDAPLocation.ReadOnly = true;
            // 
            // buttonInventory
            // 
            resources.ApplyResources(this.buttonInventory, "buttonInventory");
            this.buttonInventory.Name = "buttonInventory";
            this.buttonInventory.Click += new System.EventHandler(this.buttonInventory_Click);
            // 
            // labelIPAddress
            // 
            resources.ApplyResources(this.labelIPAddress, "labelIPAddress");
            this.labelIPAddress.Name = "labelIPAddress";
            // 
            // textBoxIPAddress
            // 
            resources.ApplyResources(this.textBoxIPAddress, "textBoxIPAddress");
            this.textBoxIPAddress.Name = "textBoxIPAddress";
            this.textBoxIPAddress.ReadOnly = true;
            // 
            // textBoxPrimaryOwner
            // 
            resources.ApplyResources(this.textBoxPrimaryOwner, "textBoxPrimaryOwner");
            this.textBoxPrimaryOwner.Name = "textBoxPrimaryOwner";
            this.textBoxPrimaryOwner.ReadOnly = true;
            // 
            // labelPrimaryOwner
            // 
            resources.ApplyResources(this.labelPrimaryOwner, "labelPrimaryOwner");
            this.labelPrimaryOwner.Name = "labelPrimaryOwner";
            // 
            // labelMachineName
            // 
            resources.ApplyResources(this.labelMachineName, "labelMachineName");
            this.labelMachineName.Name = "labelMachineName";
            // 
            // textBoxMachineName
            // 
            resources.ApplyResources(this.textBoxMachineName, "textBoxMachineName");
            this.textBoxMachineName.Name = "textBoxMachineName";
            this.textBoxMachineName.ReadOnly = true;
            // 
            // labelMaxAvailableComputers
            // 
            resources.ApplyResources(this.labelMaxAvailableComputers, "labelMaxAvailableComputers");
            this.labelMaxAvailableComputers.Name = "labelMaxAvailableComputers";
            // 
            // labelAvailableComputers
            // 
            resources.ApplyResources(this.labelAvailableComputers, "labelAvailableComputers");
            this.labelAvailableComputers.Name = "labelAvailableComputers";
            // 
            // panelAvailableComputers
            // 
            this.panelAvailableComputers.Controls.Add(this.buttonSelect);
            this.panelAvailableComputers.Controls.Add(this.availableComputers);
            this.panelAvailableComputers.Controls.Add(this.labelMaxAvailableComputers);
            this.panelAvailableComputers.Controls.Add(this.labelAvailableComputers);
            this.panelAvailableComputers.Controls.Add(this.searchBar);
            resources.ApplyResources(this.panelAvailableComputers, "panelAvailableComputers");
            this.panelAvailableComputers.Name = "panelAvailableComputers";
            // 
            // buttonSelect
            // 
            resources.ApplyResources(this.buttonSelect, "buttonSelect");
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
            // 
            // availableComputers
            // 
            this.availableComputers.AcceptsKeyboardInput = true;
            this.availableComputers.AllowDrop = true;
            resources.ApplyResources(this.availableComputers, "availableComputers");
            this.availableComputers.CanDiscover = false;
            this.availableComputers.CanKeyboardPaste = true;
            this.availableComputers.ColumnSorting = true;
            this.availableComputers.DataMember = null;
            this.availableComputers.DataSource = null;
            this.availableComputers.DoSearch = false;
            this.availableComputers.FullRowSelect = true;
            this.availableComputers.HeaderImageList = null;
            this.availableComputers.HideContextMenu = false;
            this.availableComputers.HideSelection = false;
            this.availableComputers.IsAgentList = false;
            this.availableComputers.LabelEdit = true;
            this.availableComputers.MultiSelect = false;
            this.availableComputers.Name = "availableComputers";
            this.availableComputers.SearchColumn = 0;
            this.availableComputers.SearchCriteria = null;
            this.availableComputers.ShowAllOnEmptySearch = true;
            this.availableComputers.ShowAllOnEmptySearchEnabled = false;
            this.availableComputers.SortAscending = true;
            this.availableComputers.SortColumn = 0;
            this.availableComputers.SortColumnColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.availableComputers.TreeView = null;
            this.availableComputers.UseCompatibleStateImageBehavior = false;
            this.availableComputers.View = System.Windows.Forms.View.Details;
            this.availableComputers.SelectedIndexChanged += new System.EventHandler(this.availableComputers_SelectedIndexChanged);
            this.availableComputers.DoubleClick += new System.EventHandler(this.availableComputers_DoubleClick);
            // 
            // searchBar
            // 
            resources.ApplyResources(this.searchBar, "searchBar");
            this.searchBar.EnableDateFilterCheckBox = false;
            this.searchBar.EndDatePicker = new System.DateTime(2007, 7, 11, 10, 0, 13, 31);
            this.searchBar.Name = "searchBar";
            this.searchBar.SearchColumnIndex = -1;
            this.searchBar.SearchText = "";
            this.searchBar.StartDatePicker = new System.DateTime(2007, 7, 11, 10, 0, 13, 31);
            this.searchBar.Search += new CyviVia.ManagementSuite.WinConsole.SearchEventHandler(this.searchBar_Search);
            // 
            // DeviceSelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxReplicatorAttributes);
            this.Controls.Add(this.panelAvailableComputers);
            this.Name = "DeviceSelection";
            this.groupBoxReplicatorAttributes.ResumeLayout(false);
            this.groupBoxReplicatorAttributes.PerformLayout();
            this.panelAvailableComputers.ResumeLayout(false);
            this.panelAvailableComputers.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBoxReplicatorAttributes;
        private System.Windows.Forms.Label labelLDAPLocation;
        private System.Windows.Forms.TextBox textBoxLDAPLocation;
        private System.Windows.Forms.Button buttonInventory;
        private System.Windows.Forms.Label labelIPAddress;
        private System.Windows.Forms.TextBox textBoxIPAddress;
        private System.Windows.Forms.TextBox textBoxPrimaryOwner;
        private System.Windows.Forms.Label labelPrimaryOwner;
        private System.Windows.Forms.Label labelMachineName;
        private System.Windows.Forms.TextBox textBoxMachineName;
        private System.Windows.Forms.Label labelMaxAvailableComputers;
        private System.Windows.Forms.Label labelAvailableComputers;
        private CyviVia.ManagementSuite.WinConsole.WinConsoleListView availableComputers;
        private System.Windows.Forms.Panel panelAvailableComputers;
        private CyviVia.ManagementSuite.WinConsole.SearchBar searchBar;
        private System.Windows.Forms.Button buttonSelect;
        private System.Windows.Forms.Button buttonClear;

        #endregion
    }
}
