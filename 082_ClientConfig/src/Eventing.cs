/*
 * Shows and edits the list of alert rulesets assigned to an agent configuration profile, stored as
 * EventConfigItem objects. OnLoad takes the list from the panel manager's eventingDataObject, may
 * swap a lone assigned ruleset for the matching one the alert tool reports, then binds the list to
 * the list box. The Add and Remove buttons edit the list in place and rebind it. OnOk hands the
 * list back to the same data object. The list box and the data object both work from the
 * _eventConfigList field, so any code that replaces that field must rebind the list box
 * afterwards.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Help;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.AlertBiz;
using CyviVia.ManagementSuite.Diagnostics;


namespace ClientConfig
{
    public class Eventing : ClientConfigPanelObject
    {
        private IContainer components;
        private Label TreeList;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Label label2;
        private ListBox listBoxEventConfigs;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonRemove;

        /// <summary>
        /// Holds EventConfigItem entries and is the list box's DataSource. After OnLoad it refers
        /// to whatever list the data object returned.
        /// </summary>
        ArrayList _eventConfigList = new System.Collections.ArrayList();

        public Eventing()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            base.tagName = "Eventing";
            // Set without a condition, unlike the license check in the antivirus panel.
            base.UsePanel = true;
            _eventConfigList.Clear();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Eventing));
            this.TreeList = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.listBoxEventConfigs = new System.Windows.Forms.ListBox();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TreeList
            // 
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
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
            // label2
            // 
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // listBoxEventConfigs
            // 
            this.listBoxEventConfigs.FormattingEnabled = true;
            resources.ApplyResources(this.listBoxEventConfigs, "listBoxEventConfigs");
            this.listBoxEventConfigs.Name = "listBoxEventConfigs";
            this.listBoxEventConfigs.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxEventConfigs.Sorted = false;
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
            // Eventing
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.listBoxEventConfigs);
            this.Controls.Add(this.TreeList);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.label2);
            this.Name = "Eventing";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Reads and replaces the same field the list box binds to. Setting it does not rebind the
        /// list box; that happens only in LoadSelectedEventConfigList or
        /// RefreshSelectedEventConfigListSettings.
        /// </summary>
        public System.Collections.ArrayList EventConfigList
        {
            get { return _eventConfigList; }
            set { _eventConfigList = value; }
        }



        /// <summary>
        /// A null or wrongly typed PanelManager throws on the cast or on the member access, which
        /// the catch turns into false.
        /// </summary>
        public override bool OnOk()
        {
            // Fill the data object with the data from the panel
            bool returnFlag = false;
            try
            {
                EventingDataObject eventingDataObject = ((ClientCfgPanelManager)PanelManager).eventingDataObject;

                {
                    ((ClientConfigDataObject)eventingDataObject).Component = this.component;
                    ((ClientConfigDataObject)eventingDataObject).Pm = ((ClientCfgPanelManager)PanelManager);

                    // Only the list reference is handed over, so later edits made through the Add
                    // and Remove buttons act on whatever list the data object now holds.
                    eventingDataObject.EventConfigList = EventConfigList;
                    returnFlag = true;
                }
            }
            catch (Exception ex)
            {
                returnFlag = false;
            }
            return returnFlag;
        }

        public override bool OnLoad()
        {
            // Fill the panel from the data object
            EventingDataObject eventingDataObject;
            bool returnFlag = false;
            if (PanelManager != null)
            {
                try
                {
                    eventingDataObject = ((ClientCfgPanelManager)PanelManager).eventingDataObject;

                    _eventConfigList = eventingDataObject.EventConfigList;

                    // Runs before binding so that the list box shows the replacement item rather
                    // than the stored one.
                    LocalizeDALSALORDefaultRuleset();

                    LoadSelectedEventConfigList();
                    returnFlag = true;
                }
                catch (Exception ex)
                {
                    returnFlag = false;
                }
            }
            else
            {
                return false;
            }
            return returnFlag;
        }

        // This function is to fix if the user does an upgrade from dalsalor 8.8(english) to 9.0
        // with a japanese client and the ruleset was called "DALSALOR Default 8.8" instead of 
        // "dalsalor.default".  This function will see any rulesets that are asigned to the box with the 
        // internal name of dalsalor.default and will push in the current rule set(localized) into the list.
        //
        private void LocalizeDALSALORDefaultRuleset()
        {
            if (_eventConfigList.Count == 0)
                return;

            // Only a list with exactly one entry is examined. With two or more entries, nothing is
            // replaced even if one of them has this internal name.
            if (_eventConfigList.Count == 1)
                if (((EventConfigItem)_eventConfigList[0]).ConfigInternalName == "dalsalor.default")
                {
                    // The as cast yields null when the tool does not implement IEventConfig, and
                    // the replacement is then skipped.
                    IEventConfig alert = FormMain.GetTool("AlertForm", false, true) as IEventConfig;
                    if (alert != null)
                    {
                        ArrayList eventConfigs = new System.Collections.ArrayList();
                        eventConfigs = alert.GetEventConfigs();
                        // Example: the assigned item is named X, and the tool lists an item named
                        // Y with the same internal name, so the list becomes a single new item Y.
                        // If the tool's item is already named X, the condition fails and the list
                        // is unchanged.
                        foreach (EventConfigItem eci in eventConfigs)
                            if ((eci.ConfigInternalName == "dalsalor.default") && (eci.ConfigName != ((EventConfigItem)_eventConfigList[0]).ConfigName))
                            {
                                EventConfigItem item = new EventConfigItem(eci.ConfigName,
                                                                  eci.Guid,
                                                                  eci.ConfigInternalName,
                                                                  eci.Date);

                                _eventConfigList.Clear();

                                _eventConfigList.Add(item);
                                // Stops at the first match, so the list ends with exactly one
                                // entry.
                                break;
                            }



                    }
                }
        }
        /// <summary>
        /// An empty list leaves the list box cleared with no data source. DisplayMember and
        /// ValueMember are set before DataSource so the first render already uses ConfigName.
        /// </summary>
        private void LoadSelectedEventConfigList()
        {
            this.listBoxEventConfigs.Items.Clear();

            try
            {
                if (_eventConfigList.Count > 0)
                {
                    this.listBoxEventConfigs.DisplayMember = "ConfigName";
                    this.listBoxEventConfigs.ValueMember = "Guid";
                    this.listBoxEventConfigs.DataSource = _eventConfigList;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
        {
            get
            {
                return (CyviVia.ManagementSuite.WinConsole.Help.HelpIDs)HelpIDs.AgentProfile_Eventing;
            }
        }

        public override string TreeNodeName
        {
            get
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Eventing));

                return resources.GetString("TreeList.Text");
            }
        }

        /// <summary>
        /// Items are added only when the dialog returns OK with at least one selection. Contains
        /// relies on EventConfigItem's equality, so what counts as a duplicate depends on that
        /// type.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            AddEventConfig form = new AddEventConfig();
            if (DialogResult.OK == form.ShowDialog() && form.SelectedEventConfigs.Count > 0)
            {
                foreach (EventConfigItem ci in form.SelectedEventConfigs)
                {
                    if (!_eventConfigList.Contains(ci))
                    {
                        _eventConfigList.Add(ci);
                    }
                }
                RefreshSelectedEventConfigListSettings();
                UpdateButtonStatus();
            } 
            form.Dispose();
        }

        /// <summary>
        /// Removes every highlighted item from the backing list, selects the first remaining entry
        /// if any are left, and then rebinds.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            foreach (EventConfigItem item in this.listBoxEventConfigs.SelectedItems)
            {
                _eventConfigList.Remove(item);
            }
            if (_eventConfigList.Count > 0)
            {
                this.listBoxEventConfigs.SelectedIndex = 0;
            }

            RefreshSelectedEventConfigListSettings();
            UpdateButtonStatus();
        }

        private void RefreshSelectedEventConfigListSettings()
        {
            // The Items collection cannot be changed while a DataSource is set, so the binding is
            // dropped first. Rebinding the same ArrayList is what makes the list box re-read it,
            // because ArrayList raises no change notifications.
            listBoxEventConfigs.DataSource = null;
            listBoxEventConfigs.Items.Clear();
            listBoxEventConfigs.DisplayMember = "ConfigName";
            listBoxEventConfigs.ValueMember = "Guid";
            listBoxEventConfigs.DataSource = _eventConfigList;
        }

        /// <summary>
        /// No selection-change handler is wired, so the Remove button's state only changes here,
        /// after an add or a remove.
        /// </summary>
        private void UpdateButtonStatus()
        {
            this.buttonRemove.Enabled = (this.listBoxEventConfigs.SelectedItems.Count > 0);
        }

    }
}
