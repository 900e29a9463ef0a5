using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ClientConfig;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.WinConsole.Tools;

namespace CyviVia.ManagementSuite.ClientConfigUI
{
    /// <summary>
    /// The console's agent configuration tool: the core's Windows agent configurations (010's ClientConfig rows).
    /// New and Properties open the sheet of ClientCfgPanelManager's pages with the configuration's name above
    /// them; OK saves it under that name (and 010 makes its INI and package). Rename (in place), Delete and
    /// Set as default go to ClientCfgPanelManager's own static methods.
    /// </summary>
    public class ClientConfigForm : ToolForm
    {
        /// <summary>The sheet's size: each page of the agent configuration fits beside the page tree.</summary>
        public static readonly Size SheetSize = new Size(780, 590);

        private readonly ListView _list = new ListView();
        private readonly ToolStrip _toolBar = new ToolStrip();
        private readonly ToolStripButton _propertiesButton = new ToolStripButton("Properties");
        private readonly ToolStripButton _renameButton = new ToolStripButton("Rename");
        private readonly ToolStripButton _deleteButton = new ToolStripButton("Delete");
        private readonly ToolStripButton _defaultButton = new ToolStripButton("Set as default");

        public ClientConfigForm()
        {
            Text = "Agent configuration";
            Size = new Size(620, 380);
            _toolBar.Font = Font;
            _list.Dock = DockStyle.Fill;
            _list.View = View.Details;
            _list.FullRowSelect = true;
            _list.MultiSelect = false;
            _list.HideSelection = false;
            _list.Columns.Add("Name", 360);
            _list.Columns.Add("Default", 100);
            _list.ItemActivate += delegate { if (SelectedName != null) ShowSheet(SelectedName); };
            _list.SelectedIndexChanged += delegate { EnableButtons(); };
            _list.AfterLabelEdit += OnAfterLabelEdit;
            _list.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.F2)
                    BeginRename();
                else if (e.KeyCode == Keys.Delete)
                    AskDelete();
            };
            _toolBar.Items.Add(new ToolStripButton("New configuration", null, delegate { ShowSheet(null); }));
            _toolBar.Items.Add(_propertiesButton);
            _toolBar.Items.Add(_renameButton);
            _toolBar.Items.Add(_deleteButton);
            _toolBar.Items.Add(_defaultButton);
            _toolBar.Items.Add(new ToolStripButton("Refresh", null, delegate { OnRefresh(); }));
            _propertiesButton.Click += delegate { ShowSheet(SelectedName); };
            _renameButton.Click += delegate { BeginRename(); };
            _deleteButton.Click += delegate { AskDelete(); };
            _defaultButton.Click += delegate { MakeDefault(SelectedName); };
            Controls.Add(_list);
            Controls.Add(_toolBar);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            ListConfigurations(null);
        }

        protected override void OnRefresh()
        {
            ListConfigurations(SelectedName);
        }

        /// <summary>The list's configurations: name and default flag, in list order.</summary>
        public ListView.ListViewItemCollection Items
        {
            get { return _list.Items; }
        }

        private string SelectedName
        {
            get { return _list.SelectedItems.Count > 0 ? ((EClientConfig)_list.SelectedItems[0].Tag).Name : null; }
        }

        private void EnableButtons()
        {
            bool selected = _list.SelectedItems.Count > 0;
            _propertiesButton.Enabled = _renameButton.Enabled = _deleteButton.Enabled = _defaultButton.Enabled = selected;
        }

        /// <summary>Lists the Windows configurations by name and selects the one named.</summary>
        public void ListConfigurations(string select)
        {
            _list.BeginUpdate();
            _list.Items.Clear();
            Hashtable configurations = ClientCfgPanelManager.GetConfigurations();
            List<EClientConfig> windows = new List<EClientConfig>();
            if (configurations != null)
            {
                foreach (EClientConfig config in configurations.Values)
                {
                    if (config.OSType == OSType.Windows)
                        windows.Add(config);
                }
            }
            windows.Sort(delegate(EClientConfig a, EClientConfig b) { return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase); });
            foreach (EClientConfig config in windows)
            {
                ListViewItem item = new ListViewItem(new[] { config.Name, config.DefaultConfig > 0 ? "Yes" : "" });
                item.Tag = config;
                _list.Items.Add(item);
                if (string.Equals(config.Name, select, StringComparison.OrdinalIgnoreCase))
                    item.Selected = true;
            }
            _list.EndUpdate();
            EnableButtons();
            StatusBarText = configurations == null ? "The agent configurations could not be read" : string.Format("Agent configurations: {0}", windows.Count);
        }

        /// <summary>
        /// The sheet of the configuration of that name (null: a new one): its pages, listed beside PanelManager.dll,
        /// under a box holding the name the configuration is saved as.
        /// </summary>
        public ldPropertySheetDialog CreateSheet(string name)
        {
            ClientCfgPanelManager manager = new ClientCfgPanelManager();
            if (name != null)
            {
                manager.Name = name;
                manager.Idn = ClientCfgPanelManager.GetConfigurationIdnFromName(name);
            }
            ldPropertySheetDialog dialog = FormMain.CreatePropertySheet(manager);
            dialog.DialogTitle = name == null ? "New agent configuration" : "Agent configuration: " + name;
            dialog.Size = SheetSize;

            Panel namePanel = new Panel();
            Label nameLabel = new Label();
            nameLabel.Text = "Configuration name:";
            nameLabel.Location = new Point(8, 12);
            nameLabel.Size = new Size(130, 20);
            TextBox nameBox = new TextBox();
            nameBox.Name = "configurationName";
            nameBox.Location = new Point(140, 9);
            nameBox.Size = new Size(360, 22);
            nameBox.Text = manager.Name;
            nameBox.TextChanged += delegate { manager.Name = nameBox.Text; };
            namePanel.Controls.Add(nameLabel);
            namePanel.Controls.Add(nameBox);
            dialog.SetSheetTitleControl(namePanel);
            namePanel.BringToFront();
            return dialog;
        }

        /// <summary>Shows the sheet; once it saved the configuration, lists it selected.</summary>
        private void ShowSheet(string name)
        {
            using (ldPropertySheetDialog dialog = CreateSheet(name))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    ListConfigurations(((ClientCfgPanelManager)dialog.panelManager).Name.Trim());
            }
        }

        /// <summary>Edits the selected name in place (only then, so that a click on the selection opens it).</summary>
        private void BeginRename()
        {
            if (_list.SelectedItems.Count == 0)
                return;
            _list.LabelEdit = true;
            _list.SelectedItems[0].BeginEdit();
        }

        private void OnAfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            _list.LabelEdit = false;
            string name = ((EClientConfig)_list.Items[e.Item].Tag).Name;
            if (e.Label == null || e.Label == name)
                return;
            e.CancelEdit = true;
            if (Rename(name, e.Label))
                BeginInvoke((MethodInvoker)delegate { ListConfigurations(e.Label); });
        }

        /// <summary>Renames a configuration (its files follow); an invalid or taken name is refused with a message.</summary>
        public bool Rename(string name, string newName)
        {
            return ClientCfgPanelManager.RenameConfiguration(newName, name, true);
        }

        private void AskDelete()
        {
            string name = SelectedName;
            if (name != null && MessageBox.Show(this, string.Format("Delete the agent configuration {0}?", name), Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                Delete(name);
        }

        /// <summary>Deletes a configuration and its files, unless a scheduled task deploys it.</summary>
        public bool Delete(string name)
        {
            bool deleted = false;
            if (ClientCfgPanelManager.IsConfigurationScheduled(ClientCfgPanelManager.GetConfigurationIdnFromName(name)))
                MessageBox.Show(this, string.Format("The agent configuration {0} is deployed by a scheduled task and can't be deleted.", name), Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            else if (!(deleted = ClientCfgPanelManager.DeleteConfiguration(name)))
                MessageBox.Show(this, string.Format("The agent configuration {0} could not be deleted.", name), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            ListConfigurations(null);
            return deleted;
        }

        /// <summary>Makes the configuration the default of Windows agents (DefaultClient.ini is its INI).</summary>
        public bool MakeDefault(string name)
        {
            if (name == null)
                return false;
            bool made = ClientCfgPanelManager.SetDefaultConfiguration(name, true, OSType.Windows);
            if (!made)
                MessageBox.Show(this, string.Format("The agent configuration {0} could not be made the default.", name), Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            ListConfigurations(name);
            return made;
        }
    }
}
