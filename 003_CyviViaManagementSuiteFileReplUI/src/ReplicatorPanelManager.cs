/*
 * Coordinates the replicator property sheet. OnLoad picks the settings, schedule, targets,
 * overview and configuration panels out of the hashtable by type, loads the replicator's
 * ReplicationBehavior into them, and can disable every control for a read-only view. OnOk checks
 * the configuration panel first and then every panel, saves the targets, writes the behavior only
 * when the settings and schedule panels produce different name/value pairs, and then closes the
 * dialog. OnLoad must run before OnOk, because it assigns the panel fields that OnOk uses.
 */
using CyviVia.ManagementSuite.ldPropertySheet;
using System;
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using DialogResult = System.Windows.Forms.DialogResult;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class ReplicatorPanelManager : CyviVia.ManagementSuite.PanelObjectInterface.PanelManager
    {
        private ldPropertySheetDialog _dialog;
        private ReplicatorForm _abDialog;
        /// <summary>
        /// Null means a new replicator; it is set by the constructor and again by
        /// LoadReplicatorSettings.
        /// </summary>
        internal ComputerWithNoGroupMenuOptions Replicator;
        /// <summary>
        /// Must be set before OnLoad, which is the only place it is checked.
        /// </summary>
        private bool _readOnly;
        internal PoliciesEntry_Targets TargetsPanel;
        internal PoliciesEntry_Schedule ReplicatorSchedulePanel;
        internal PoliciesEntry_Settings ReplicatorSettingsPanel;
        internal SettingsOverviewPanel overviewPanel;
        internal ReplicatorConfigurationPanel configurationPanel;

        /// <summary>
        /// Must be assigned before OnOk or OnCancel, since both call Close on it.
        /// </summary>
        public CyviVia.ManagementSuite.ldPropertySheet.ldPropertySheetDialog Dialog
        {
            get { return _dialog; }
            set { _dialog = value; }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }


        internal ReplicatorPanelManager(ComputerWithNoGroupMenuOptions replicator, ReplicatorForm abDialog)
        {
            Replicator = replicator;
            _abDialog = abDialog;
        }

        /// <summary>
        /// OnLoad sets this to true when Replicator is null; nothing shown here sets it back to
        /// false.
        /// </summary>
        internal bool IsNewReplicator;

        public bool OnOk(Hashtable hashTable)
        {
            // Requires that OnLoad found a ReplicatorConfigurationPanel in its hashtable, because
            // this field is dereferenced here without a check.
            if (!configurationPanel.OnOk())
                return false;

            foreach (PanelObject panel in hashTable.Values)
            {
                // Any panel that refuses stops the save: nothing is written and the dialog stays
                // open.
                if (!panel.OnOk()) return false;
            }

            Cursor currentCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            if (TargetsPanel != null)
            {
                TargetsPanel.SaveTargets();
            }

            // Requires a non-null Replicator for its ID; a changed behavior is saved only for an
            // ID of 1 or more.
            SaveReplicationBehavior(Replicator.ID, ReplicatorSettingsPanel, ReplicatorSchedulePanel);

            Cursor.Current = currentCursor;

            Dialog.Close();
            return true;
        }

        private string ConvertGroupIdnToGuid(int groupIdn)
        {
            string retVal = groupIdn.ToString();
            if (groupIdn < 0)
            {
                return retVal;
            }
            ECustomGroup customGroup = ECustomGroup.Find(groupIdn);
            if (customGroup != null)
            {
                return customGroup.Guid;
            }
            return retVal;
        }

        public bool OnApply(Hashtable hashTable)
        {
            // Applying without closing is not supported; this always returns false.
            return false;
        }

        public bool OnLoad(Hashtable hashTable)
        {
            if (Replicator == null)
                IsNewReplicator = true;

            foreach (PanelObject panel in hashTable.Values)
            {
                if (panel is PoliciesEntry_Settings)
                    ReplicatorSettingsPanel = panel as PoliciesEntry_Settings;
                else if (panel is PoliciesEntry_Schedule)
                    ReplicatorSchedulePanel = panel as PoliciesEntry_Schedule;
                else if (panel is PoliciesEntry_Targets)
                    TargetsPanel = panel as PoliciesEntry_Targets;
                else if (panel is SettingsOverviewPanel)
                    overviewPanel = panel as SettingsOverviewPanel;
                else if (panel is ReplicatorConfigurationPanel)
                    configurationPanel = panel as ReplicatorConfigurationPanel;
            }
            // Runs after the loop because it passes the panel fields that the loop has just
            // assigned.
            LoadReplicatorSettings(Replicator);
            if (ReadOnly)
                MakeReadOnly(hashTable);

            return true;
        }

        public bool OnCancel(Hashtable hashTable)
        {
            Dialog.DialogResult = DialogResult.Cancel;
            Dialog.Close();
            return true;
        }

        private void MakeReadOnly(Hashtable hashTable)
        {
            _abDialog.MakeReadOnly();
            // Only each panel's direct child controls are disabled; in Windows Forms, controls
            // inside a disabled parent are disabled along with it.
            foreach (PanelObject panel in hashTable.Values)
                foreach (Control control in panel.Controls)
                    control.Enabled = false;
        }

        internal static ReplicationBehavior LoadReplicationBehavior(int? computerIdn, PoliciesEntry_Settings settingsPanel,
                                                            PoliciesEntry_Schedule schedulePanel)
        {
            // Returns null when either panel is missing, which makes LoadReplicatorSettings skip
            // the overview.
            if (settingsPanel == null || schedulePanel == null)
                return null;
            
            ReplicationBehavior ab = ReplicationBehavior.LoadOrCreate(computerIdn);
            
            settingsPanel.LoadSettings(ab);
            schedulePanel.LoadSettings(ab);
            return ab;
        }

        /// <summary>
        /// Returns true with newBehavior set only when the panels' values differ from the stored
        /// ones. A null ID or an ID below 1 returns false without loading anything, so a new
        /// replicator with ID 0 is never saved through this path. For example, stored {A=1} and
        /// panel output {A=2} compare as different.
        /// </summary>
        internal static bool ReplicationBehaviorChanged(int? computerIdn, PoliciesEntry_Settings settingsPanel, PoliciesEntry_Schedule schedulePanel, out ReplicationBehavior newBehavior)
        {
            newBehavior = null;
            if (!computerIdn.HasValue || computerIdn < 1)
                return false;

            ReplicationBehavior modifiedBehavior = ReplicationBehavior.LoadOrCreate(computerIdn);
            ReplicationBehavior existingBehavior = modifiedBehavior.MakeCopy();
            // Cleared so that the modified behavior holds only what the panels write, which is
            // then compared against the untouched copy.
            modifiedBehavior.values.Clear();

            if (settingsPanel != null)
            {
                settingsPanel.SaveSettings(modifiedBehavior);
            }
            if (schedulePanel != null)
            {
                schedulePanel.SaveSettings(modifiedBehavior);
            }

            int difference = modifiedBehavior.CompareNameValuePairs(existingBehavior);
            if (difference != 0)
            {
                //	differences found
                newBehavior = modifiedBehavior;
                return true;
            }
            return false;
        }

        internal static void SaveReplicationBehavior(int computerIdn, PoliciesEntry_Settings settingsPanel, PoliciesEntry_Schedule schedulePanel)
        {
            ReplicationBehavior newBehavior;
            if (ReplicationBehaviorChanged(computerIdn, settingsPanel, schedulePanel, out newBehavior))
            {
                // Writes only when something changed, so an unchanged dialog causes no save.
                newBehavior.Save(computerIdn);
            }
        }

        internal void LoadReplicatorSettings(ComputerWithNoGroupMenuOptions computer)
        {
            // A null computer loads with ID 0.
            int id = 0;
            Replicator = computer;
            if (computer != null)
            {
                id = computer.ID;
            }
            
            ReplicationBehavior ab = LoadReplicationBehavior(id, ReplicatorSettingsPanel, ReplicatorSchedulePanel);
            // The overview is filled only when both the settings and schedule panels are present.
            if (overviewPanel != null && ab != null)
                overviewPanel.LoadSettings(ab);
        }
    }
}
