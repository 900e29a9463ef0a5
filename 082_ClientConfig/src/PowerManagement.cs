/*
 * Backs the power-management panel of the agent configuration, where a power-saving policy is
 * picked from a list of display names. On load it copies the saved settings from the panel
 * manager's PowerManagementDataObject into the controls. It then rebuilds the policy list from the
 * database and reselects the stored policy by matching names. On OK it turns the chosen name back
 * into a policy guid and writes everything into the same data object. One string, the policy name
 * followed by the owner in parentheses, serves as the lookup key in every method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Resources;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Users;
using CyviVia.PWM.Business;
using CyviVia.PWM.WinUI;
using CyviVia.PWM.WinUI.AgentBehaviors;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.Database;
using CyviVia.PWM.Data;

namespace ClientConfig
{
    /// <summary>
    /// This is the class that the Power Managment panel code resides.  
    /// This code manages the relationship between the UI and the objects that store Power Management data for Client Config policy.
    /// </summary>
    public class PowerManagement : ClientConfigPanelObject
    {
        #region Form Elements

        private CheckBox trackingCB;
        private Label TreeList;
        private ComboBox policyComboBox;
        private Label policyDescriptionLabel;
        private Label warningLabel;
        private Button buttonConfigure;
        private CheckBox checkBoxPWM;
        private GroupBox policyGroupBox;

        /// <summary>
        /// The policy controls sit inside policyGroupBox, so enabling or disabling that box is
        /// enough to switch all of them together; checkBoxPWM sits outside it so it stays usable.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PowerManagement));
            this.policyGroupBox = new System.Windows.Forms.GroupBox();
            this.buttonConfigure = new System.Windows.Forms.Button();
            this.warningLabel = new System.Windows.Forms.Label();
            this.policyComboBox = new System.Windows.Forms.ComboBox();
            this.policyDescriptionLabel = new System.Windows.Forms.Label();
            this.TreeList = new System.Windows.Forms.Label();
            this.trackingCB = new System.Windows.Forms.CheckBox();
            this.checkBoxPWM = new System.Windows.Forms.CheckBox();
            this.policyGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // policyGroupBox
            // 
            this.policyGroupBox.Controls.Add(this.buttonConfigure);
            this.policyGroupBox.Controls.Add(this.warningLabel);
            this.policyGroupBox.Controls.Add(this.policyComboBox);
            this.policyGroupBox.Controls.Add(this.trackingCB);
            this.policyGroupBox.Controls.Add(this.policyDescriptionLabel);
            resources.ApplyResources(this.policyGroupBox, "policyGroupBox");
            this.policyGroupBox.Name = "policyGroupBox";
            this.policyGroupBox.TabStop = false;
            // 
            // buttonConfigure
            // 
            resources.ApplyResources(this.buttonConfigure, "buttonConfigure");
            this.buttonConfigure.Name = "buttonConfigure";
            this.buttonConfigure.UseVisualStyleBackColor = true;
            this.buttonConfigure.Click += new System.EventHandler(this.buttonConfigure_Click);
            // 
            // warningLabel
            // 
            resources.ApplyResources(this.warningLabel, "warningLabel");
            this.warningLabel.Name = "warningLabel";
            // 
            // policyComboBox
            // 
            this.policyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.policyComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.policyComboBox, "policyComboBox");
            this.policyComboBox.Name = "policyComboBox";
            this.policyComboBox.SelectedIndexChanged += new System.EventHandler(this.policyComboBox_SelectedIndexChanged);
            // 
            // policyDescriptionLabel
            // 
            resources.ApplyResources(this.policyDescriptionLabel, "policyDescriptionLabel");
            this.policyDescriptionLabel.Name = "policyDescriptionLabel";
            // 
            // TreeList
            // 
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            // 
            // trackingCB
            // 
            resources.ApplyResources(this.trackingCB, "trackingCB");
            this.trackingCB.Name = "trackingCB";
            this.trackingCB.UseVisualStyleBackColor = true;
            // 
            // checkBoxPWM
            // 
            resources.ApplyResources(this.checkBoxPWM, "checkBoxPWM");
            this.checkBoxPWM.Name = "checkBoxPWM";
            this.checkBoxPWM.UseVisualStyleBackColor = true;
            this.checkBoxPWM.CheckedChanged += new System.EventHandler(this.checkBoxPWM_CheckedChanged);
            // 
            // PowerManagement
            // 
            this.Controls.Add(this.checkBoxPWM);
            this.Controls.Add(this.policyGroupBox);
            this.Controls.Add(this.TreeList);
            this.Name = "PowerManagement";
            resources.ApplyResources(this, "$this");
            this.policyGroupBox.ResumeLayout(false);
            this.policyGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #region Private Members

        /// <summary>
        /// Holds the display names of listed policies whose HasPowerOn is 1. LoadPowerPolicies
        /// clears it, AddPoliciesContainSchemes refills it, and the combo box handler uses it to
        /// drive the warning label.
        /// </summary>
        private ArrayList _policyWithTurnOnAction = new ArrayList();

        #endregion

        public PowerManagement()
        {
            InitializeComponent();
            tagName = "PowerManagement";
            // The panel is only used when power management is licensed.
            UsePanel = IsPowerManagementLicensed();
            component = ComponentType.PowerManagement;
        }
        #region Properties
        /// <summary>
        /// Class's helper storage folder
        /// </summary>
        public string PWMScriptPath { get { return @"pwm\"; } }

        /// <summary>
        /// Property for the selected policy name
        /// </summary>
        public string SelectedPolicyName
        {
            get
            {
                // Returns null when nothing is selected. Otherwise it returns the displayed text,
                // either the "None" entry or a policy name with its owner.
                return policyComboBox.SelectedItem as String;
            }
            set
            {
                // Setting the name rebuilds the whole list and selects the matching entry.
                // LoadPowerPolicies only reselects when SelectedPolicyGuid is non-empty, so the
                // guid must be set before the name.
                LoadPowerPolicies(value);
            }
        }

        /// <summary>
        /// Get property for the selected policy guid
        /// </summary>
        public string SelectedPolicyGuid
        {
            get
            {
                return _policyGuid;
            }
            set
            {
                _policyGuid = value;
            }
        }

        /// <summary>
        /// Property indicating if PWM script should be executed in the agent
        /// </summary>
        public bool EnableConfigurePWM
        {
            get { return checkBoxPWM.Checked; }
            set { checkBoxPWM.Checked = value; }
        }


        /// <summary>
        /// Property indicating if Tracking should be executed in the agent
        /// </summary>
        public bool EnableTracking
        {
            get { return trackingCB.Checked; }
            set { trackingCB.Checked = value; }
        }

        /// <summary>
        /// The ability to start the PWM moniter program
        /// </summary>
        public bool StartMonitorProgram
        {
            // Filled as a side effect of GetPolicyGuid, from the selected policy's process and
            // usage triggers.
            get { return _startMonitorProgram; }
            set { _startMonitorProgram = value; }
        }
        #endregion



        private string _policyGuid;
        private bool _startMonitorProgram;   

        /// <summary>
        /// Property containing the physical policy schedule file associated with. Empty is none.
        /// </summary>
        public string PolicyScriptFile
        {
            get
            {
                // The result is relative to the logon path, e.g. a guid G gives "pwm\G.ini". It
                // becomes empty when the component is inactive or the file is absent under
                // DB.LDLogonPath.
                string Result = Path.Combine(PWMScriptPath, SelectedPolicyGuid + ".ini");    
                if ((!((ClientCfgPanelManager)this.PanelManager).IsComponentActive(ComponentType.PowerManagement)) || !File.Exists(Path.Combine(CyviVia.ManagementSuite.Data.DB.LDLogonPath, Result)))
                    return string.Empty;
                return Result;
            }
        }
        /// <summary>
        /// Property containing the physical policy schedule file associated with. Empty is none.
        /// </summary>
        public string ProcessScriptFile
        {
            get
            {
                // Same rules as PolicyScriptFile, but with the "_pt.ini" suffix, e.g.
                // "pwm\G_pt.ini".
                string Result = Path.Combine(PWMScriptPath, SelectedPolicyGuid + "_pt.ini");
                if ((!((ClientCfgPanelManager)this.PanelManager).IsComponentActive(ComponentType.PowerManagement)) || !File.Exists(Path.Combine(CyviVia.ManagementSuite.Data.DB.LDLogonPath, Result)))
                    return string.Empty;
                return Result;
            }
        }
        /// <summary>
        /// Property containing the physical policy schedule file associated with. Empty is none.
        /// </summary>
        public string WakeUpScriptFile
        {
            get
            {
                // Same rules again, with the "_pwon.ini" suffix, e.g. "pwm\G_pwon.ini".
                string Result = Path.Combine(PWMScriptPath, SelectedPolicyGuid + "_pwon.ini");
                if ((!((ClientCfgPanelManager)this.PanelManager).IsComponentActive(ComponentType.PowerManagement)) || !File.Exists(Path.Combine(CyviVia.ManagementSuite.Data.DB.LDLogonPath, Result)))
                    return string.Empty;
                return Result;
            }
        }
        /// <summary>
        /// Loads the power policies.
        /// </summary>
        private void LoadPowerPolicies(string selectedPolicyName)
        {
            // With no main form the list is left untouched. AddPoliciesContainSchemes needs
            // Global.MainForm.User.
            if (Global.MainForm != null)
            {
                // Refresh the list
                policyComboBox.Items.Clear();
                _policyWithTurnOnAction.Clear();

                // Always add none option
                string nonePolicyText = L10n.GetString("AgentBehaviors.NonePolicy");
                policyComboBox.Items.Add(nonePolicyText);
                // The "None" entry is always index 0 and stays selected unless a stored policy is
                // found. OnOk relies on index 0 meaning no policy.
                policyComboBox.SelectedIndex = 0;

                //Add all policies that contain schema
                AddPoliciesContainSchemes(-1);
                
                if (!string.IsNullOrEmpty(SelectedPolicyGuid))
                {
                    // Find the index of last selected policy.
                    int index = policyComboBox.FindStringExact(selectedPolicyName, 1);
                    // FindStringExact returns -1 when the name is missing, and index 0 is the
                    // "None" entry. Both cases fall back to "None".
                    policyComboBox.SelectedIndex = index > 0 ? index : 0;
                }
            }
        }
        /// <summary>
        /// Adds the policies contain the schemes.
        /// </summary>
        /// <param name="owner">The owner.</param>
        private void AddPoliciesContainSchemes(int owner)
        {
            // Names are gathered separately and appended after sorting, so "None" stays first and
            // the policies follow in alphabetical order.
            ArrayList policyNames = new ArrayList();
            PolicyContainer mh = new PolicyContainer();
            for (int i = 0; i < mh.Policys.Count; ++i)
            {
                PolicyDef p = mh.Policys[i] as PolicyDef;
                // If not admin and this is not my policy then skip it
                if (owner <= 0 && !(Global.MainForm.User as TreeListNodeEx).IsAdmin && p.OwnerID > 1 && !DBConsoleUser.IsMine(p.OwnerID))
                    continue;
                // If admin and has owner then show all the policies belong to this owner, otherwise show all policies
                if (owner > 0 && owner != p.OwnerID)
                    continue;

                // Add policies only contain schemas
                SchemeContainer sm = new SchemeContainer(p.IDN);
                // Temporary fix for core (53342): PSE - PWM Schemes fail to be removed in the DB in certain conditions (PSE: PWM Scheme Exists in error, but doesn't show up in WC's Advanced Page Policy)
                // The above issue has been fixed in the back-end, but still needs to keep this client-side fix as a back-up. 
                // Not found any policy from DB in policyComboBox if only with the 'Custom (user)' schema (core issue 54152).                        
                if (sm.Schemes.Count > 0)
                {
                    //If policy only have logout action, then we don't need to add it to the policy-list
                    bool containsSchema = false;
                    // A policy is listed as soon as one scheme has an action other than None.
                    // Policies whose schemes all have action None are left out.
                    foreach (SchemeDef sd in sm.Schemes)
                        if (sd.Action != (int)SchemeAction.None)
                        {
                            containsSchema = true;
                            break;
                        }
                    if (containsSchema)
                    {
                        // The display name joins name and owner, e.g. "Night (admin)".
                        // GetPolicyGuid and PolicyNameFromGuid build the same string to match
                        // entries, so the format must stay identical in all three places.
                        string policyName = p.Name + " (" + p.Owner + ")";
                        // Two policies that produce the same display name are listed only once.
                        // GetPolicyGuid will then resolve to the first of them.
                        if (!policyNames.Contains(policyName))
                                                    policyNames.Add(policyName);
                        if (p.HasPowerOn == 1) // has power on, it needs power on information
                            _policyWithTurnOnAction.Add(policyName);
                    }
                }
 
            }
            
            // Sort, add to list view
            policyNames.Sort();
            policyComboBox.Items.AddRange(policyNames.ToArray());
        }
        public override string TreeNodeName
        {
            get
            {
                // The resource manager is created on each read, and the text comes from the
                // "PowerManagement.Name" entry.
                ResourceManager languageResourceManager = new ResourceManager("ClientConfig.Resource1", Assembly.GetExecutingAssembly());
                return languageResourceManager.GetString("PowerManagement.Name");
            }
        }

        /// <summary>
        /// Commit all changes during "Ok" button pressed. Do as less as you can
        /// </summary>
        public override bool OnOk()
        {
            bool result = true;

            Cursor.Current = Cursors.WaitCursor;

            //If this is first time running, default policy would be created
            DefaultPolicyHelper.FirstTimeHandleDefaultPolicy();

            PowerManagementDataObject pmd = ((ClientCfgPanelManager)this.PanelManager).powerManagementDataObject;
            try
            {
                // Update info.
                StartMonitorProgram = false;
                SelectedPolicyGuid = (policyComboBox.SelectedIndex == 0) ? null : GetPolicyGuid();

                // Dump the new data into the object
                pmd.Component = base.component;
                // The manager is stored in the data object along with the component type and the
                // current control values.
                pmd.Pm = (ClientCfgPanelManager)PanelManager;
                pmd.SelectedPolicyName = SelectedPolicyName;
                pmd.SelectedPolicyGuid = SelectedPolicyGuid;
                pmd.EnablePWM = EnableConfigurePWM;
                pmd.EnableTracking = EnableTracking;
                pmd.StartMonitorProgram = StartMonitorProgram;

                //we found that policy name but can not get its guid
                if (policyComboBox.SelectedIndex > 0 && String.IsNullOrEmpty(SelectedPolicyGuid))
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                result = false;
            }
            Cursor.Current = Cursors.Default;
            return result;
        }

        /// <summary>
        /// Load all information in OnLoad call
        /// </summary>
        /// <returns></returns>
        public override bool OnLoad()
        {
            if (this.PanelManager == null)
            {
                return false;
            }

            PowerManagementDataObject pmd = ((ClientCfgPanelManager)this.PanelManager).powerManagementDataObject;
            try
            {
                // The guid is assigned before the name because the name setter reloads the list
                // and reselects only when a guid is present. An unknown guid gives an empty name,
                // which leaves "None" selected.
                this.EnableConfigurePWM = pmd.EnablePWM;
                this.EnableTracking = pmd.EnableTracking;
                this.SelectedPolicyGuid = pmd.SelectedPolicyGuid;
                this.SelectedPolicyName = PolicyNameFromGuid(SelectedPolicyGuid);
            }
            catch (Exception e)
            {
                CyviVia.ManagementSuite.Database.RollingLog.Log("PowerManagement OnLoad() Exception: " + e.ToString());
                return false;
            }

            return true;
        }


        /// <summary>
        /// Set enabled/disabled state of controls. When call this funtion, object's position in tree 
        /// view of ClientConfig panel might have been changed(when enable/disable other panel objects). 
        /// So DO NOT USE ANY CACHED OBJECT DATA UNLESS YOU REFRESH YOUR CACHE.
        /// </summary>
        public override void EnableControls()
        {
            base.EnableControls();

            // Re-applied here because base.EnableControls may have changed the enabled state of
            // child controls.
            policyGroupBox.Enabled = checkBoxPWM.Checked;
            
            if (buttonConfigure.Enabled)
            {
                // The configure button can only lose its enabled state here, never gain it. It
                // stays enabled only if the base left it enabled and the console user has the
                // PowerManagementAssign right.
                buttonConfigure.Enabled = Global.MainForm.NTUser.CheckRights(DALSALORRights.PowerManagementAssign);
            }
        }
        /// <summary>
        /// Gets the help ID.
        /// </summary>
        public override HelpIDs HelpID
        {
            get { return HelpIDs.PWM_Options; }
        }

        /// <summary>
        /// Refresh warning lable when the selected policy changed
        /// </summary>
        private void policyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The warning shows only for a real policy that has a power-on action, looked up by
            // its display name.
            warningLabel.Enabled = ((policyComboBox.SelectedIndex != 0) &&
                                     (_policyWithTurnOnAction.Contains(policyComboBox.SelectedItem.ToString())));
        }

        /// <summary>
        /// Gets the policy GUID from the current name.
        /// </summary>
        private string GetPolicyGuid()
        {
            string guid = null;

            PolicyContainer pc = new PolicyContainer();
            // Stops at the first policy whose built name matches the selection. With no match, it
            // returns null and leaves StartMonitorProgram unchanged.
            foreach (PolicyDef p in pc.Policys)
            {
                string curPolicyName = p.Name + " (" + p.Owner + ")";
                if (curPolicyName == SelectedPolicyName)
                {
                    guid = p.Guid;

                    // The monitor program is needed when the policy has a process trigger of Enter
                    // or a usage trigger of Yes.
                    StartMonitorProgram = (p.ProcessTrigger == (int)PolicyProcessTrigger.Enter
                        || p.UsageTrigger == (int)PolicyUsageTrigger.Yes);
                    break;
                }
            }
            return guid;
        }

        /// <summary>
        /// Gets the policy name from the current GUID.
        /// </summary>
        private string PolicyNameFromGuid(string guid)
        {
            string policyName = string.Empty;

            PolicyContainer  pc = new PolicyContainer();
            // The loop does not stop early, so if several policies share the guid the last one
            // wins. A null or unknown guid gives an empty string.
            foreach (PolicyDef p in pc.Policys)
            {
                if (p.Guid == guid)
                {
                    policyName = p.Name + " (" + p.Owner + ")";
                }
            }
            return policyName;
        }

        private void buttonConfigure_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog opens on the current combo box text, which is the "None" entry when
                // no policy is chosen.
                SelectedPolicyGuid = GetPolicyGuid();
                ManagePWMBehaviors mpb = new ManagePWMBehaviors(policyComboBox.Text);
                if (mpb.ShowDialog() == DialogResult.OK)
                {
                    if (mpb.SelectedPolicy != string.Empty)
                    {
                        // The guid goes in before the name so that the name setter's reload can
                        // reselect the returned policy.
                        SelectedPolicyGuid = mpb.SelectedPolicyGuid;
                        SelectedPolicyName = mpb.SelectedPolicy;
                    }
                }
                mpb.Dispose();

                // reload power policies info.
                LoadPowerPolicies(SelectedPolicyName);
            }
            catch (Exception ex)
            {
                CyviVia.ManagementSuite.Database.RollingLog.Log("PowerManagement buttonConfigure_Click() Exception: " + ex.ToString());
                MessageBox.Show(ex.Message);
            }
        }

        private void checkBoxPWM_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the rule in EnableControls, so the group box follows the checkbox straight
            // away.
            policyGroupBox.Enabled = checkBoxPWM.Checked;
        }
    }
}
