/*
 * Lists device configurations from the web service, lets the user add, rename and delete them, and
 * edits the selected one in a property grid. Initialize registers type converters and editors for
 * the configuration property types, so the grid shows and edits those values through them. Each
 * list entry caches its configuration object, which is fetched on first selection, and every grid
 * edit is sent straight back with OverwriteDeviceConfig. Entries are reselected by name after a
 * reload, and the name given to the constructor is applied the same way when the form loads.
 */
using System;
using Mobile.Public.Configurations;
using Wifi = Mobile.Public.Configurations.Wifi;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Drawing.Design;

namespace Mobile.WinUI.Policies
{
    public class ConfigurationsForm : Form
    {
        private Public.IMobileWebService _webService;
        private Framework.IMobileServices _services;
        private string _prettyDefaultPolicyName;

        /// <summary>
        /// Name of the entry to select when the form loads; null selects nothing.
        /// </summary>
        private string _selectedConfig;

        private System.ComponentModel.IContainer components;

        private static bool _typesRegistered;

        private Label label1;
        private Button addBtn;
        private Button renameBtn;
        private Button deleteBtn;
        private ListBox configLB;
        private Label configTypeLabel;
        private PropertyGrid configPG;
        private Button closeBtn;

        /// <summary>
        /// Shared by both constructors, which differ only in the name to select; the registrations
        /// run only for the first form constructed.
        /// </summary>
        private void Initialize(Framework.IMobileServices services, string selectedConfig)
        {
            InitializeComponent();

            _webService = services.GetMobileWSInstance();
            _services = services;
            _selectedConfig = selectedConfig;

            // Register type converters and UI editors.
            // Note that we create converters on demand in order to make all
            // these attributes static. By invoking AddAttribute with an instance of
            // attribute type, the attributes will belong to the local type descriptor
            // rather than the global type descriptor for the specified type.

            if (_typesRegistered)
                return;
            _typesRegistered = true;

            TypeDescriptor.AddAttributes(typeof(Base64CertificateData),
                new EditorAttribute(typeof(UICertificateDataEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(CertContentConverter)));

            TypeDescriptor.AddAttributes(typeof(CertificateLocationData),
                new EditorAttribute(typeof(UserCertLocationEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(CertLocationConverter)));

            TypeDescriptor.AddAttributes(typeof(RootCertSelection),
                new TypeConverterAttribute(typeof(RootCertSelectionConverter)));

            TypeDescriptor.AddAttributes(typeof(UserCertSelection),
                new TypeConverterAttribute(typeof(UserCertSelectionConverter)));

            TypeDescriptor.AddAttributes(typeof(PasswordQuality),
                new TypeConverterAttribute(typeof(PasswordQualityConverter)));

            TypeDescriptor.AddAttributes(typeof(Wifi.W8021xConfig.AuthenticationAlgorithm),
                new TypeConverterAttribute(typeof(AuthenticationAlgorithmConverter)));

            TypeDescriptor.AddAttributes(typeof(Wifi.KeyManagement),
                new TypeConverterAttribute(typeof(KeyManagementConverter)));

            TypeDescriptor.AddAttributes(typeof(Wifi.W8021xConfig.PairwiseCipher),
                new TypeConverterAttribute(typeof(PairwiseCipherConverter)));

            // GroupCipherConverter shows each GroupCipher as a display string and turns the chosen
            // string back into the enum value.
            TypeDescriptor.AddAttributes(typeof(Wifi.W8021xConfig.GroupCipher),
                new TypeConverterAttribute(typeof(GroupCipherConverter)));

            TypeDescriptor.AddAttributes(typeof(Wifi.W8021xConfig.Protocol),
                new TypeConverterAttribute(typeof(ProtocolConverter)));

            TypeDescriptor.AddAttributes(typeof(Wifi.W8021xConfig.Proxy),
                new EditorAttribute(typeof(UIProxyEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(ProxyConverter)));

            TypeDescriptor.AddAttributes(typeof(Wifi.Credentials),
                new EditorAttribute(typeof(UICredentialsEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(CredentialsConverter)));

            TypeDescriptor.AddAttributes(typeof(AccessPointFilterCollection),
                new EditorAttribute(typeof(UIAccessPointFilterCollectionEditor), typeof(UITypeEditor)),
                new TypeConverterAttribute(typeof(AccessPointFilterCollectionConverter)));

            TypeDescriptor.AddAttributes(typeof(EmailServiceConfig.EmailServerType),
                    new TypeConverterAttribute(typeof(EmailServerTypeConverter)));
            
            // Applies to every bool property the grid shows, not only to those of configuration
            // classes.
            TypeDescriptor.AddAttributes(typeof(bool),
                    new TypeConverterAttribute(typeof(BoolConverter)));
        }

        public ConfigurationsForm(Framework.IMobileServices services)
        {
            Initialize(services, null);
        }

        public ConfigurationsForm(Framework.IMobileServices services, string selectedConfig)
        {
            Initialize(services, selectedConfig);
        }

        /// <summary>
        /// Rebuilds the list from the server. New items start with a null Config, so each one is
        /// fetched again on its next selection and earlier cached objects are dropped.
        /// </summary>
        private void RefreshConfigs(string selectedConfig)
        {
            configLB.Items.Clear();

            DeviceConfigInfo configsInfo = _webService.GetDeviceConfigInformation();

            foreach (EvritraDeviceConfigInfo configInfo in configsInfo.EvritraConfigList)
            {
                configLB.Items.Add(new ConfigListBoxItem(configInfo.Identity, configInfo.Name, configInfo.ConfigType, null));
            }

            // Matching is by name, so if two configurations share a name, the first one in list
            // order is selected.
            if (selectedConfig != null)
            {
                SelectConfigName(selectedConfig);
            }
        }

        private void RefreshConfigs()
        {
            // Reads the selected name before the list is cleared, so the same entry can be
            // selected again after the reload.
            ConfigListBoxItem selectedItem = (ConfigListBoxItem)configLB.SelectedItem;
            string selectedConfig = (selectedItem == null) ? null : selectedItem.ToString();
            RefreshConfigs(selectedConfig);
        }

        private void ConfigurationsForm_Load(object sender, EventArgs e)
        {
            // The finally block restores the cursor even when a web service call throws.
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                _prettyDefaultPolicyName = _services.GetLocalizedString("Value_PrettyDefaultPolicyName");

                RefreshConfigs(_selectedConfig);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void configLB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rename and delete need a selected item, so both buttons follow the selection.
            renameBtn.Enabled = (configLB.SelectedIndex != -1);
            deleteBtn.Enabled = (configLB.SelectedIndex != -1);

            if (configLB.SelectedIndex == -1)
            {
                configTypeLabel.Text = "";
                configPG.SelectedObject = null;
            }
            else
            {
                ConfigListBoxItem lbi = (ConfigListBoxItem)configLB.SelectedItem;

                string typeName = _services.GetLocalizedString(lbi.ConfigType);
                string format = _services.GetLocalizedString("Message_ConfigProperties");
                configTypeLabel.Text = string.Format(format, typeName);

                // Fetched only on first selection and then cached on the item; the configInfo out
                // value is not used.
                if (lbi.Config == null)
                {
                    Cursor.Current = Cursors.WaitCursor;

                    try
                    {
                        EvritraDeviceConfigInfo configInfo;
                        lbi.Config = _webService.GetDeviceConfig(lbi.Identity, out configInfo);
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }
                }

                // Runs on every selection, cached or not, before the object is put in the grid.
                lbi.Config.SetResourceAssembly(Assembly.GetExecutingAssembly());
                configPG.SelectedObject = lbi.Config;
            }

        }

        private void addBtn_Click(object sender, EventArgs e)
        {
            try
            {
                using (NewConfigForm form = new NewConfigForm(_services))
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // The new item carries the prototype it was created from, so selecting it
                    // shows that object without a fetch. Assigning SelectedIndex raises
                    // SelectedIndexChanged, which fills the label and the grid.
                    ConfigTypeComboItem configType = (ConfigTypeComboItem)form.configTypeCB.SelectedItem;
                    int identity = _webService.AddDeviceConfig(form.configNameTB.Text, configType.Prototype);
                    configLB.SelectedIndex = configLB.Items.Add(
                        new ConfigListBoxItem(
                            identity,
                            form.configNameTB.Text,
                            configType.Prototype.ConfigTypeName(),
                            configType.Prototype)
                        );
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void SelectConfigName(string configName)
        {
            foreach (ConfigListBoxItem item in configLB.Items)
            {
                if (item.ToString() == configName)
                {
                    configLB.SelectedItem = item;
                    break;
                }
            }
        }

        private void renameBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // The button is enabled only while an item is selected, so SelectedItem is
                // expected to be non-null here.
                ConfigListBoxItem item = (ConfigListBoxItem)configLB.SelectedItem;

                ConfigNameForm form = new ConfigNameForm(_services, item.Identity);
                form.configNameTB.Text = item.Name;

                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    _webService.RenameDeviceConfig(item.Identity, form.configNameTB.Text);
                    // The parameterless reload tries the old name that the item still holds, and
                    // the next line then selects the entry by its new name.
                    RefreshConfigs();
                    SelectConfigName(form.configNameTB.Text);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void deleteBtn_Click(object sender, EventArgs e)
        {
            try
            {

                Framework.IMobileServices services = Framework.MobileServices.GetInstance();

                string title = string.Format(_services.GetLocalizedString("Message_DeleteConfig"));
                if (services.MessageBox(title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    ConfigListBoxItem item = (ConfigListBoxItem)configLB.SelectedItem;

                    ConfigDeletion Delete = new ConfigDeletion(_services);
                    // The entry is removed from the list only when DeleteConfig reports success.
                    if (Delete.DeleteConfig(item.Identity, this))
                    {
                        configLB.Items.RemoveAt(configLB.SelectedIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The grid changes the selected DeviceConfig in place, and after each property change the
        /// whole object is sent back to the server under the item's identity.
        /// </summary>
        private void configPG_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            try
            {
                ConfigListBoxItem item = (ConfigListBoxItem)configLB.SelectedItem;
                _webService.OverwriteDeviceConfig(item.Identity, (DeviceConfig)configPG.SelectedObject);
                item.Config = (DeviceConfig)configPG.SelectedObject;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationsForm));
            this.label1 = new System.Windows.Forms.Label();
            this.addBtn = new System.Windows.Forms.Button();
            this.renameBtn = new System.Windows.Forms.Button();
            this.deleteBtn = new System.Windows.Forms.Button();
            this.configLB = new System.Windows.Forms.ListBox();
            this.configTypeLabel = new System.Windows.Forms.Label();
            this.configPG = new System.Windows.Forms.PropertyGrid();
            this.closeBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // addBtn
            // 
            resources.ApplyResources(this.addBtn, "addBtn");
            this.addBtn.Name = "addBtn";
            this.addBtn.UseVisualStyleBackColor = true;
            this.addBtn.Click += new System.EventHandler(this.addBtn_Click);
            // 
            // renameBtn
            // 
            resources.ApplyResources(this.renameBtn, "renameBtn");
            this.renameBtn.Name = "renameBtn";
            this.renameBtn.UseVisualStyleBackColor = true;
            this.renameBtn.Click += new System.EventHandler(this.renameBtn_Click);
            // 
            // deleteBtn
            // 
            resources.ApplyResources(this.deleteBtn, "deleteBtn");
            this.deleteBtn.Name = "deleteBtn";
            this.deleteBtn.UseVisualStyleBackColor = true;
            this.deleteBtn.Click += new System.EventHandler(this.deleteBtn_Click);
            // 
            // configLB
            // 
            resources.ApplyResources(this.configLB, "configLB");
            this.configLB.FormattingEnabled = true;
            this.configLB.Name = "configLB";
            this.configLB.SelectedIndexChanged += new System.EventHandler(this.configLB_SelectedIndexChanged);
            // 
            // configTypeLabel
            // 
            resources.ApplyResources(this.configTypeLabel, "configTypeLabel");
            this.configTypeLabel.Name = "configTypeLabel";
            // 
            // configPG
            // 
            resources.ApplyResources(this.configPG, "configPG");
            this.configPG.Name = "configPG";
            this.configPG.PropertySort = System.Windows.Forms.PropertySort.NoSort;
            this.configPG.ToolbarVisible = false;
            this.configPG.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.configPG_PropertyValueChanged);
            // 
            // closeBtn
            // 
            resources.ApplyResources(this.closeBtn, "closeBtn");
            this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.UseVisualStyleBackColor = true;
            // 
            // ConfigurationsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.configPG);
            this.Controls.Add(this.configTypeLabel);
            this.Controls.Add(this.configLB);
            this.Controls.Add(this.deleteBtn);
            this.Controls.Add(this.renameBtn);
            this.Controls.Add(this.addBtn);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigurationsForm";
            this.Load += new System.EventHandler(this.ConfigurationsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// List entry that ties a server identity to its name, its type key and a lazily loaded
        /// config. ToString returns Name, which is both what the ListBox displays and what
        /// SelectConfigName matches.
        /// </summary>
        private class ConfigListBoxItem
        {
            public ConfigListBoxItem(int id, string name, string configType, DeviceConfig config)
            {
                Identity = id;
                Name = name;
                ConfigType = configType;
                Config = config;
            }

            public override string ToString()
            {
                return Name;
            }

            public int Identity { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// A key passed to GetLocalizedString to build the label, not display text.
            /// </summary>
            public string ConfigType { get; set; }

            /// <summary>
            /// Null until first selected, unless the item was just added with its prototype.
            /// </summary>
            public DeviceConfig Config { get; set; }
        }
    }
}
