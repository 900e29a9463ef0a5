/*
 * A Windows Forms panel for choosing which agent components to install, which copies those choices
 * to and from a data object it gets from its panel manager. The host calls OnLoad to fill the
 * checkboxes from stored choices and OnOk to write them back; both do nothing and return false
 * when no data object is found. Checking the 64-bit box clears and disables the monitoring and
 * software distribution boxes and swaps their captions, and unchecking it restores them. The
 * monitoring licence check runs once and its result is cached.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite;

namespace ClientConfig
{
  public class NixConfigurationSettings : CustomClientCfgPanelObject
  {
    protected System.Windows.Forms.Label TreeList;
    protected System.Windows.Forms.CheckBox checkBoxMonitoring;
    protected System.Windows.Forms.CheckBox checkBoxRemoteControl;
    private System.ComponentModel.IContainer components;
    protected System.Windows.Forms.Button buttonDefaults;
    protected System.Windows.Forms.RichTextBox richTextBox1;
    protected System.Windows.Forms.GroupBox groupBox1;
    protected System.Windows.Forms.CheckBox checkBoxVulscan;
    protected System.Windows.Forms.CheckBox checkBoxStandardAgent;
    protected System.Windows.Forms.CheckBox checkBoxSoftwareDistribution;

    #region Properties
    /// <summary>
    /// Created on first use; the 64-bit handler reads both the override captions and the normal
    /// captions from it.
    /// </summary>
    protected System.ComponentModel.ComponentResourceManager Resources
    {
      get
      {
        if (_resources == null)
        {
          _resources = new System.ComponentModel.ComponentResourceManager(typeof(NixConfigurationSettings));
        }
        return _resources;
      }
    }
    private System.ComponentModel.ComponentResourceManager _resources;

    /// <summary>
    /// The first read calls IsMonitoringLicensed and caches the answer, so later reads skip the
    /// check. Assigning a value replaces the cached answer, and the check is then never made. This
    /// value decides whether the monitoring box can be enabled, and whether a stored monitoring
    /// choice is reloaded.
    /// </summary>
    public bool MonitoringEnabled
    {
      get
      {
        // Cache the value.
        if (_bMonitoringEnabled == null)
        {
          _bMonitoringEnabled = ClientConfigPanelObject.IsMonitoringLicensed();
        }
        return _bMonitoringEnabled.Value;
      }
      set { _bMonitoringEnabled = value; }
    }
    private bool? _bMonitoringEnabled = null;

    /// <summary>
    /// While PanelManager is null this stays null and is looked up again on the next read. Once
    /// found, it is kept.
    /// </summary>
    public NixConfigurationSettingsDataObject Data
    {
      get
      {
        if (_data == null && null != this.PanelManager)
        {
          _data = (this.PanelManager as NixClientConfigPanelManager).NixConfigSettingsObject;          
        }
        return _data;
      }
    }
    private NixConfigurationSettingsDataObject _data;
    #endregion

    #region Help Stuff
    private HelpIDs _help;
    #endregion

    #region Management Console Interface Members
    public HelpIDs CurrentHelpID 
    {
      get { return _help; }
      set { _help = value; }
    }
    protected System.Windows.Forms.CheckBox cb64bit;

    #endregion

    /// <summary>
    /// SetDefaults must run after InitializeComponent because it uses the checkboxes. Its read of
    /// MonitoringEnabled runs the licence check here.
    /// </summary>
    public NixConfigurationSettings()
    {
      InitializeComponent();

      SetDefaults();
    }
	
    private void buttonDefaults_Click(object sender, System.EventArgs e)
    {
      SetDefaults();  
    }

    /// <summary>
    /// Leaves the 64-bit box and the always-checked standard agent box as they are.
    /// </summary>
    protected virtual void SetDefaults()
    {
      checkBoxRemoteControl.Checked = false;
      checkBoxRemoteControl.Enabled = true;
      checkBoxSoftwareDistribution.Checked = false;
      checkBoxSoftwareDistribution.Enabled = true;
      checkBoxVulscan.Checked = false;
      checkBoxVulscan.Enabled = true;
      checkBoxMonitoring.Checked = false;
      checkBoxMonitoring.Enabled = MonitoringEnabled;
    }

    private bool ApplyChosenInstallOptions()
    {
      if (this.Data == null)
      {
        return false;
      }
      this.Data.InstallVulscan = checkBoxVulscan.Checked;
      this.Data.InstallMonitoring = checkBoxMonitoring.Checked;
      this.Data.InstallSoftwareDistribution = checkBoxSoftwareDistribution.Checked;
      this.Data.InstallRemoteControl = checkBoxRemoteControl.Checked;
      this.Data.Is64bit = this.cb64bit.Checked;      
      return true;
    }

    private bool ApplyPreviousInstallOptions()
    {
      if (this.Data == null)
      {
        return false;
      }

      // Assigning cb64bit raises cb64bit_CheckedChanged when the value changes. So a stored 64-bit
      // choice clears and disables the software distribution box set just above.
      checkBoxRemoteControl.Checked = this.Data.InstallRemoteControl;
      checkBoxSoftwareDistribution.Checked = this.Data.InstallSoftwareDistribution;
      checkBoxVulscan.Checked = this.Data.InstallVulscan;
      this.cb64bit.Checked = this.Data.Is64bit;
      // A box is ticked only when monitoring is licensed and the stored flag is set. For example,
      // stored true but unlicensed leaves it unchecked.
      checkBoxMonitoring.Checked = MonitoringEnabled && this.Data.InstallMonitoring && !this.Data.Is64bit;

      return true;
    }

    public override bool OnLoad()
    {
      return ApplyPreviousInstallOptions();
    }

    public override bool OnOk()
    {
      return ApplyChosenInstallOptions();
    }

    #region CustomClientCfgPanelObject Members

    public override string TreeNodeName
    {
      // The caption comes from the Start type's resources, not from this panel's.
      get { return new ResourceManager(typeof(Start)).GetString("TreeList.Text"); }
    }

    public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
    {
      get { return this.CurrentHelpID; }
    }
    #endregion

    #region Dispose
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    #endregion // Dispose

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NixConfigurationSettings));
      this.TreeList = new System.Windows.Forms.Label();
      this.checkBoxMonitoring = new System.Windows.Forms.CheckBox();
      this.checkBoxRemoteControl = new System.Windows.Forms.CheckBox();
      this.buttonDefaults = new System.Windows.Forms.Button();
      this.richTextBox1 = new System.Windows.Forms.RichTextBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.cb64bit = new System.Windows.Forms.CheckBox();
      this.checkBoxVulscan = new System.Windows.Forms.CheckBox();
      this.checkBoxStandardAgent = new System.Windows.Forms.CheckBox();
      this.checkBoxSoftwareDistribution = new System.Windows.Forms.CheckBox();
      this.labelNote = new System.Windows.Forms.Label();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // TreeList
      // 
      resources.ApplyResources(this.TreeList, "TreeList");
      this.TreeList.Name = "TreeList";
      // 
      // checkBoxMonitoring
      // 
      resources.ApplyResources(this.checkBoxMonitoring, "checkBoxMonitoring");
      this.checkBoxMonitoring.Name = "checkBoxMonitoring";
      // 
      // checkBoxRemoteControl
      // 
      resources.ApplyResources(this.checkBoxRemoteControl, "checkBoxRemoteControl");
      this.checkBoxRemoteControl.Name = "checkBoxRemoteControl";
      // 
      // buttonDefaults
      // 
      resources.ApplyResources(this.buttonDefaults, "buttonDefaults");
      this.buttonDefaults.Name = "buttonDefaults";
      this.buttonDefaults.Click += new System.EventHandler(this.buttonDefaults_Click);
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
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.cb64bit);
      this.groupBox1.Controls.Add(this.checkBoxRemoteControl);
      this.groupBox1.Controls.Add(this.checkBoxMonitoring);
      this.groupBox1.Controls.Add(this.checkBoxVulscan);
      this.groupBox1.Controls.Add(this.checkBoxStandardAgent);
      this.groupBox1.Controls.Add(this.checkBoxSoftwareDistribution);
      this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // cb64bit
      // 
      resources.ApplyResources(this.cb64bit, "cb64bit");
      this.cb64bit.Name = "cb64bit";
      this.cb64bit.UseVisualStyleBackColor = true;
      this.cb64bit.CheckedChanged += new System.EventHandler(this.cb64bit_CheckedChanged);
      // 
      // checkBoxVulscan
      // 
      resources.ApplyResources(this.checkBoxVulscan, "checkBoxVulscan");
      this.checkBoxVulscan.Name = "checkBoxVulscan";
      // 
      // checkBoxStandardAgent
      // 
      this.checkBoxStandardAgent.Checked = true;
      this.checkBoxStandardAgent.CheckState = System.Windows.Forms.CheckState.Checked;
      resources.ApplyResources(this.checkBoxStandardAgent, "checkBoxStandardAgent");
      this.checkBoxStandardAgent.Name = "checkBoxStandardAgent";
      // 
      // checkBoxSoftwareDistribution
      // 
      resources.ApplyResources(this.checkBoxSoftwareDistribution, "checkBoxSoftwareDistribution");
      this.checkBoxSoftwareDistribution.Name = "checkBoxSoftwareDistribution";
      // 
      // labelNote
      // 
      resources.ApplyResources(this.labelNote, "labelNote");
      this.labelNote.Name = "labelNote";
      // 
      // NixConfigurationSettings
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.labelNote);
      this.Controls.Add(this.buttonDefaults);
      this.Controls.Add(this.richTextBox1);
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.TreeList);
      this.Name = "NixConfigurationSettings";
      this.groupBox1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    /// <summary>
    /// Runs on every change to cb64bit, whether the user clicks it or ApplyPreviousInstallOptions
    /// assigns it.
    /// </summary>
    private void cb64bit_CheckedChanged(object sender, EventArgs e)
    {
        if (this.cb64bit.Checked)
        {
            checkBoxMonitoring.Enabled = false;
            checkBoxMonitoring.Checked = false;
            checkBoxSoftwareDistribution.Enabled = false;
            checkBoxSoftwareDistribution.Checked = false;
            checkBoxSoftwareDistribution.Text = this.Resources.GetString("softwareDistributionOverride");
            checkBoxMonitoring.Text = this.Resources.GetString("monitoringOverride");
            labelNote.Visible = true;
        }
        else
        {
            // Unchecking re-enables the boxes but does not restore their earlier checks.
            // Monitoring is enabled again only when licensed.
            checkBoxMonitoring.Enabled = MonitoringEnabled;
            checkBoxSoftwareDistribution.Enabled = true;
            // These are the same resource keys that ApplyResources used for the original captions.
            checkBoxSoftwareDistribution.Text = Resources.GetString("checkBoxSoftwareDistribution.Text");
            checkBoxMonitoring.Text = Resources.GetString("checkBoxMonitoring.Text");
            labelNote.Visible = false;
        }
    }

    protected System.Windows.Forms.Label labelNote;
  }
}
