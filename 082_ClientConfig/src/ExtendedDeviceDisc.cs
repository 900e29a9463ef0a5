/*
 * Lets the user turn on discovery by ARP and by WAP, pick a saved setting for each, and set a
 * download interval, then saves those choices as an XML file. OnLoad copies the panel manager's
 * shared XDD data object into the controls and fills both combo boxes. Checkbox and combo events
 * re-run CheckError so the error icons follow the input, and ValidatePanel reuses the same check.
 * OnOk copies the controls back into that data object and writes the file, using the Pm that
 * OnLoad stored on the data object to name it.
 */
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.XDD.WinConsole;
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

namespace ClientConfig
{
	/// <summary>
	/// A configuration panel driven by its PanelManager through the overridden OnLoad,
	/// ValidatePanel and OnOk members.
	/// </summary>
	public class ExtendedDeviceDisc : ClientConfigPanelObject
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;
        private GroupBox arpGroupBox;
        private ComboBox arpComboBox;
        private Label arpLabel;
        private Button arpConfigButton;
        private CheckBox wapCheckBox;
        private GroupBox wapGroupBox;
        private Button wapConfigButton;
        private Label wapLabel;
        private ComboBox wapComboBox;
        private Label freqLabel;
        private NumericUpDown frequencyUpDown;
        private CheckBox arpCheckBox;
        private ErrorProvider errorProvider;

		public ExtendedDeviceDisc()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Must run after InitializeComponent, because it overwrites the designer's English
            // texts with localized ones.
            LocalizationDisplayStrings();
            // The designer puts error text on both combo boxes and the frequency box, and this
            // clears it so the panel opens with no error icons.
            errorProvider.Clear();
		}

		#region Component Designer generated code
        /// <summary>
        /// Each key is read from the Resource1 resources of this assembly, and a key missing there
        /// returns null.
        /// </summary>
        private void LocalizationDisplayStrings()
        {
            ResourceManager rm = new ResourceManager("ClientConfig.Resource1", Assembly.GetExecutingAssembly());

            this.arpCheckBox.Text = rm.GetString("XDD.UseARP");
            this.arpGroupBox.Text = rm.GetString("XDD.ARPSettings");
            this.arpConfigButton.Text = rm.GetString("XDD.ARPConfigure");
            this.arpLabel.Text = rm.GetString("XDD.ChooseARPSettings");
            this.wapCheckBox.Text  = rm.GetString("XDD.UseWARP");
            this.wapGroupBox.Text = rm.GetString("XDD.WARPSettings");
            this.wapConfigButton.Text = rm.GetString("XDD.WARPConfigure");
            this.wapLabel.Text = rm.GetString("XDD.ChooseWARPSettings");
            this.freqLabel.Text = rm.GetString("XDD.DownloadFreq");
        }
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.arpCheckBox = new System.Windows.Forms.CheckBox();
            this.arpGroupBox = new System.Windows.Forms.GroupBox();
            this.arpConfigButton = new System.Windows.Forms.Button();
            this.arpComboBox = new System.Windows.Forms.ComboBox();
            this.arpLabel = new System.Windows.Forms.Label();
            this.wapCheckBox = new System.Windows.Forms.CheckBox();
            this.wapGroupBox = new System.Windows.Forms.GroupBox();
            this.wapConfigButton = new System.Windows.Forms.Button();
            this.wapLabel = new System.Windows.Forms.Label();
            this.wapComboBox = new System.Windows.Forms.ComboBox();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.frequencyUpDown = new System.Windows.Forms.NumericUpDown();
            this.freqLabel = new System.Windows.Forms.Label();
            this.arpGroupBox.SuspendLayout();
            this.wapGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.frequencyUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // arpCheckBox
            // 
            this.arpCheckBox.AutoSize = true;
            this.arpCheckBox.Location = new System.Drawing.Point(16, 23);
            this.arpCheckBox.Name = "arpCheckBox";
            this.arpCheckBox.Size = new System.Drawing.Size(205, 17);
            this.arpCheckBox.TabIndex = 0;
            this.arpCheckBox.Text = "Use address resolution protocol (&ARP)";
            this.arpCheckBox.UseVisualStyleBackColor = true;
            this.arpCheckBox.CheckedChanged += new System.EventHandler(this.arpCheckBox_CheckedChanged);
            // 
            // arpGroupBox
            // 
            this.arpGroupBox.Controls.Add(this.arpConfigButton);
            this.arpGroupBox.Controls.Add(this.arpComboBox);
            this.arpGroupBox.Controls.Add(this.arpLabel);
            this.arpGroupBox.Location = new System.Drawing.Point(33, 46);
            this.arpGroupBox.Name = "arpGroupBox";
            this.arpGroupBox.Size = new System.Drawing.Size(404, 115);
            this.arpGroupBox.TabIndex = 1;
            this.arpGroupBox.TabStop = false;
            this.arpGroupBox.Text = "ARP discovery settings";
            // 
            // arpConfigButton
            // 
            this.arpConfigButton.Location = new System.Drawing.Point(278, 77);
            this.arpConfigButton.Name = "arpConfigButton";
            this.arpConfigButton.Size = new System.Drawing.Size(108, 26);
            this.arpConfigButton.TabIndex = 2;
            this.arpConfigButton.Text = "Co&nfigure...";
            this.arpConfigButton.UseVisualStyleBackColor = true;
            this.arpConfigButton.Click += new System.EventHandler(this.arpConfigButton_Click);
            // 
            // arpComboBox
            // 
            this.arpComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorProvider.SetError(this.arpComboBox, "Cannot empty");
            this.arpComboBox.FormattingEnabled = true;
            this.arpComboBox.Location = new System.Drawing.Point(19, 50);
            this.arpComboBox.Name = "arpComboBox";
            this.arpComboBox.Size = new System.Drawing.Size(365, 21);
            this.arpComboBox.TabIndex = 1;
            this.arpComboBox.SelectedIndexChanged += new System.EventHandler(this.arpComboBox_SelectedIndexChanged);
            // 
            // arpLabel
            // 
            this.arpLabel.AutoSize = true;
            this.arpLabel.Location = new System.Drawing.Point(19, 25);
            this.arpLabel.Name = "arpLabel";
            this.arpLabel.Size = new System.Drawing.Size(165, 13);
            this.arpLabel.TabIndex = 0;
            this.arpLabel.Text = "Cho&ose an ARP discovery setting";
            // 
            // wapCheckBox
            // 
            this.wapCheckBox.AutoSize = true;
            this.wapCheckBox.Location = new System.Drawing.Point(16, 189);
            this.wapCheckBox.Name = "wapCheckBox";
            this.wapCheckBox.Size = new System.Drawing.Size(230, 17);
            this.wapCheckBox.TabIndex = 2;
            this.wapCheckBox.Text = "Use wireless access point discovery (&WAP)";
            this.wapCheckBox.UseVisualStyleBackColor = true;
            this.wapCheckBox.CheckedChanged += new System.EventHandler(this.wapCheckBox_CheckedChanged);
            // 
            // wapGroupBox
            // 
            this.wapGroupBox.Controls.Add(this.wapConfigButton);
            this.wapGroupBox.Controls.Add(this.wapLabel);
            this.wapGroupBox.Controls.Add(this.wapComboBox);
            this.wapGroupBox.Location = new System.Drawing.Point(33, 212);
            this.wapGroupBox.Name = "wapGroupBox";
            this.wapGroupBox.Size = new System.Drawing.Size(404, 115);
            this.wapGroupBox.TabIndex = 3;
            this.wapGroupBox.TabStop = false;
            this.wapGroupBox.Text = "WAP discovery settings";
            // 
            // wapConfigButton
            // 
            this.wapConfigButton.Location = new System.Drawing.Point(278, 77);
            this.wapConfigButton.Name = "wapConfigButton";
            this.wapConfigButton.Size = new System.Drawing.Size(108, 26);
            this.wapConfigButton.TabIndex = 5;
            this.wapConfigButton.Text = "Con&figure...";
            this.wapConfigButton.UseVisualStyleBackColor = true;
            this.wapConfigButton.Click += new System.EventHandler(this.wapButton_Click);
            // 
            // wapLabel
            // 
            this.wapLabel.AutoSize = true;
            this.wapLabel.Location = new System.Drawing.Point(19, 25);
            this.wapLabel.Name = "wapLabel";
            this.wapLabel.Size = new System.Drawing.Size(162, 13);
            this.wapLabel.TabIndex = 3;
            this.wapLabel.Text = "Choose a WAP &discovery setting";
            // 
            // wapComboBox
            // 
            this.wapComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.errorProvider.SetError(this.wapComboBox, "Cannot empty");
            this.wapComboBox.FormattingEnabled = true;
            this.wapComboBox.Location = new System.Drawing.Point(19, 50);
            this.wapComboBox.Name = "wapComboBox";
            this.wapComboBox.Size = new System.Drawing.Size(365, 21);
            this.wapComboBox.TabIndex = 4;
            this.wapComboBox.SelectedIndexChanged += new System.EventHandler(this.wapComboBox_SelectedIndexChanged);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // frequencyUpDown
            // 
            this.errorProvider.SetError(this.frequencyUpDown, "Invalid value");
            this.frequencyUpDown.Location = new System.Drawing.Point(336, 345);
            this.frequencyUpDown.Maximum = new decimal(new int[] {
            70000,
            0,
            0,
            0});
            this.frequencyUpDown.Minimum = new decimal(new int[] {
            60,
            0,
            0,
            0});
            this.frequencyUpDown.Name = "frequencyUpDown";
            this.frequencyUpDown.Size = new System.Drawing.Size(101, 20);
            this.frequencyUpDown.TabIndex = 5;
            this.frequencyUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.frequencyUpDown.Value = new decimal(new int[] {
            720,
            0,
            0,
            0});
            // 
            // freqLabel
            // 
            this.freqLabel.AutoSize = true;
            this.freqLabel.Location = new System.Drawing.Point(21, 347);
            this.freqLabel.Name = "freqLabel";
            this.freqLabel.Size = new System.Drawing.Size(235, 13);
            this.freqLabel.TabIndex = 4;
            this.freqLabel.Text = "Configuration Download &Frequency  (in minutes):";
            // 
            // ExtendedDeviceDisc
            // 
            this.Controls.Add(this.frequencyUpDown);
            this.Controls.Add(this.freqLabel);
            this.Controls.Add(this.wapGroupBox);
            this.Controls.Add(this.wapCheckBox);
            this.Controls.Add(this.arpGroupBox);
            this.Controls.Add(this.arpCheckBox);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "ExtendedDeviceDisc";
            this.Size = new System.Drawing.Size(464, 397);
            this.arpGroupBox.ResumeLayout(false);
            this.arpGroupBox.PerformLayout();
            this.wapGroupBox.ResumeLayout(false);
            this.wapGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.frequencyUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.ClientConfigXDD;
			}
		}

        /// <summary>
        /// Rebuilds the list and chooses a selection: the given name if there is one, otherwise the
        /// first name. selected must not be null, since its Length is read. If the name is not in
        /// the list, for example "Old" against {"Default", "Lab"}, FindStringExact gives -1 and the
        /// box is left with nothing selected, which CheckError then flags while the box is enabled.
        /// </summary>
        private void UpdateConfigList(ComboBox combo, ArrayList nameList, string selected)
        {
            combo.Items.Clear();
            // Every element must be a string, or the cast in this loop throws.
            foreach(string s in nameList)
            {
                combo.Items.Add(s);
            }
            if(selected.Length > 0)
            {
                combo.SelectedIndex = combo.FindStringExact(selected);
            }
            else if(nameList.Count > 0)
            {
                combo.SelectedIndex = combo.FindStringExact(nameList[0].ToString());
            }
            else if(combo.Items.Count > 0)
            {
                combo.SelectedIndex = 0;
            }
        }


		/// <summary>
		/// The data object is updated before the file is written, so a failed write, such as a
		/// missing folder, leaves the object changed but still returns false. No exception leaves
		/// this method.
		/// </summary>
		public override bool OnOk()
		{
            try
            {
                XDDDataObject xdd = (XDDDataObject)((ClientCfgPanelManager)PanelManager).xddDataObject;
                xdd.ARP = arpCheckBox.Checked;
                xdd.WAP = wapCheckBox.Checked;
                // An empty name stands for no selection, and on the next OnLoad it makes
                // UpdateConfigList fall back to the first saved setting.
                if(arpComboBox.SelectedItem == null)
                {
                    xdd.SelectedARP = string.Empty;
                }
                else
                {
                    xdd.SelectedARP = arpComboBox.SelectedItem.ToString();
                }
                if(wapComboBox.SelectedItem == null)
                {
                    xdd.SelectedWAP = string.Empty;
                }
                else
                {
                    xdd.SelectedWAP = wapComboBox.SelectedItem.ToString();
                }
                xdd.DownloadFrenquency = Convert.ToInt32(frequencyUpDown.Value);

                // Write config file
                string xddConfigPath = Path.Combine(DB.LDLogonPath, "xddconfigfiles\\" + xdd.Pm.Name + ".xml");
                // For a Pm named "Agent1" this writes "Agent1.xml" in the xddconfigfiles folder
                // under DB.LDLogonPath. An existing file is replaced.
                WriteConfigXML(xddConfigPath);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
		}

        /// <summary>
        /// Reads the controls directly, not the data object. A disabled or empty discovery leaves
        /// out its element, while the frequency element is always written, for example
        /// &lt;DownloadFrequencyInMinutes&gt;720&lt;/DownloadFrequencyInMinutes&gt;.
        /// </summary>
        private void WriteConfigXML(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            ARPDiscoverySettings arpSettings = new ARPDiscoverySettings();
            WAPDiscoverySettings wapSettings= new WAPDiscoverySettings();

            settings.Indent = true;
            settings.IndentChars = "    ";
            using(XmlWriter w = XmlWriter.Create(path, settings))
            {
                w.WriteStartElement("XDD-Config");

                if(arpCheckBox.Checked && arpComboBox.SelectedItem != null)
                {
                    w.WriteElementString("ARPSelected", ARPDiscoverySettings.KeyValueApplicationName + '_' + arpComboBox.SelectedItem.ToString() + ".xml");
                }
                if(wapCheckBox.Checked && wapComboBox.SelectedItem != null)
                {
                    w.WriteElementString("WAPSelected", WAPDiscoverySettings.KeyValueApplicationName + '_' + wapComboBox.SelectedItem.ToString() + ".xml");
                }
                w.WriteElementString("DownloadFrequencyInMinutes", Convert.ToString(frequencyUpDown.Value));

                w.WriteEndElement();
                w.Flush();
            }
        }

        /// <summary>
        /// Returns true only if every checked discovery has a selected setting and the frequency is
        /// between 60 and 70000. Each control gets either a message or an empty string, and the
        /// empty string removes its icon. The bounds match the Minimum and Maximum set in
        /// InitializeComponent, so change both together.
        /// </summary>
        private bool CheckError()
        {
            bool valid = true;
            ResourceManager rm = new ResourceManager("ClientConfig.Resource1", Assembly.GetExecutingAssembly());
            string msg = rm.GetString("XDD.Empty");

            // Clears icons left by the previous call before new ones are set.
            errorProvider.Clear();
            if(arpCheckBox.Checked &&
               arpComboBox.SelectedItem == null)
            {
                errorProvider.SetError(arpComboBox, msg);
                valid = false;
            }
            else
            {
                errorProvider.SetError(arpComboBox, string.Empty);
            }

            if(wapCheckBox.Checked &&
               wapComboBox.SelectedItem == null)
            {
                errorProvider.SetError(wapComboBox, msg);
                valid = false;
            }
            else
            {
                errorProvider.SetError(wapComboBox, string.Empty);
            }
            if(frequencyUpDown.Value > 70000)
            {
                msg = rm.GetString("XDD.FreqTooLarge");
                errorProvider.SetError(frequencyUpDown, msg);
                valid = false;
            }
            else if(frequencyUpDown.Value < 60)
            {
                msg = rm.GetString("XDD.FreqTooSmall");
                errorProvider.SetError(frequencyUpDown, msg);
                valid = false;

            }
            else
            {
                errorProvider.SetError(frequencyUpDown, string.Empty);
            }
            return valid;
        }

        /// <summary>
        /// Returns false when there is no PanelManager or when any step throws, and the controls
        /// may then be only partly filled.
        /// </summary>
        public override bool OnLoad()
        {
            if(PanelManager != null)
            {
                try
                {
                    XDDDataObject xdd = (XDDDataObject)((ClientCfgPanelManager)PanelManager).xddDataObject;
                    // OnOk later builds the file name from this Pm's Name.
                    xdd.Pm = (ClientCfgPanelManager)PanelManager;
                    arpCheckBox.Checked = xdd.ARP;
                    wapCheckBox.Checked = xdd.WAP;
                    // A stored 0 counts as unset and becomes 720. A stored value outside 60 to
                    // 70000, such as 30, makes the Value setter throw, and OnLoad then returns
                    // false.
                    frequencyUpDown.Value = (Convert.ToDecimal(xdd.DownloadFrenquency == 0 ? 720 : xdd.DownloadFrenquency));
                    // Setting Checked to the value it already has raises no event, so the enabled
                    // state is set here explicitly.
                    EnableUIControls();
                    // Filling the lists raises SelectedIndexChanged, which re-runs CheckError
                    // against the checkbox states already loaded.
                    UpdateConfigList(arpComboBox, ARPDiscoverySettings.ConfigurationNames, xdd.SelectedARP);
                    UpdateConfigList(wapComboBox, WAPDiscoverySettings.ConfigurationNames, xdd.SelectedWAP);
                    return true;
                }
                catch(Exception)
                {
                }
            }
            return false;
		}

		/// <summary>
		/// Read from resources again on every access.
		/// </summary>
		public override string TreeNodeName
		{
			get
			{
				ResourceManager rm = new ResourceManager("ClientConfig.Resource1", Assembly.GetExecutingAssembly());
				return rm.GetString("XDD.Name");
			}
		}

		/// <summary>
		/// Detailed reasons stay on the error icons, and the caller gets one general message.
		/// </summary>
		public override bool ValidatePanel(out string errorMsg)
		{
            bool valid = true;

            valid = CheckError();

            if(valid)
            {
                errorMsg=string.Empty;
            }
            else
            {
                ResourceManager rm = new ResourceManager("ClientConfig.Resource1", Assembly.GetExecutingAssembly());
                errorMsg = rm.GetString("XDD.InvalidValue");
                valid = false;
            }
            return valid;
		}

        private void EnableUIControls()
        {
            arpComboBox.Enabled = arpCheckBox.Checked;
            arpConfigButton.Enabled = arpCheckBox.Checked;
            wapComboBox.Enabled = wapCheckBox.Checked;
            wapConfigButton.Enabled = wapCheckBox.Checked;
        }

        /// <summary>
        /// XddActive is true while either discovery is checked. Without a PanelManager nothing
        /// happens, including the enabling of controls.
        /// </summary>
        private void CheckedChanged()
        {
            if(PanelManager != null)
            {
                ((ClientCfgPanelManager)PanelManager).XddActive = arpCheckBox.Checked || wapCheckBox.Checked;
                EnableUIControls();
            }
        }

        private void wapComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckError();
        }

        private void arpComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckError();
        }

        private void arpCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The enabled state is updated before the errors are checked again.
            CheckedChanged();
            CheckError();
        }

        private void wapCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckedChanged();
            CheckError();
        }

        /// <summary>
        /// The dialog may add or remove saved settings, so the list is rebuilt in both cases. OK
        /// selects the name the dialog returns, and any other result keeps the current selection.
        /// Afterwards the combo's error icon is cleared.
        /// </summary>
        private void arpConfigButton_Click(object sender, EventArgs e)
        {
            ARPDiscoverySettingsForm settingsDialog = new ARPDiscoverySettingsForm();
            settingsDialog.FromPanel = true;
            if(settingsDialog.ShowDialog() == DialogResult.OK)
            {
                UpdateConfigList(arpComboBox, ARPDiscoverySettings.ConfigurationNames, settingsDialog.UseConfigName);
            }
            else
            {
                UpdateConfigList(arpComboBox, ARPDiscoverySettings.ConfigurationNames, arpComboBox.SelectedItem == null ? string.Empty : arpComboBox.SelectedItem.ToString());
            }
            errorProvider.SetError(arpComboBox, "");
            settingsDialog.Dispose();
        }

        /// <summary>
        /// Works like the ARP button, but for the WAP list.
        /// </summary>
        private void wapButton_Click(object sender, EventArgs e)
        {
            WAPDiscoverySettingsForm settingsDialog = new WAPDiscoverySettingsForm();
            settingsDialog.FromPanel = true;
            if(settingsDialog.ShowDialog() == DialogResult.OK)
            {
                UpdateConfigList(wapComboBox, WAPDiscoverySettings.ConfigurationNames, settingsDialog.UseConfigName);
            }
            else
            {
                UpdateConfigList(wapComboBox, WAPDiscoverySettings.ConfigurationNames, wapComboBox.SelectedItem == null ? string.Empty : wapComboBox.SelectedItem.ToString());
            }
            errorProvider.SetError(wapComboBox, "");
            settingsDialog.Dispose();
        }
    }
}
