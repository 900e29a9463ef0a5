/*
 * Coordinates the source path property panels and answers the sheet's OK, apply, load and cancel
 * calls. It holds the source path being edited along with the targets, mirroring and agent panels.
 * On OK every panel commits into the shared source path. The path is then saved and its preferred
 * server associations are rewritten from the targets panel. The dialog closes only when the save
 * reports success.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;

using SoftwareDistribution = CyviVia.ManagementSuite.SoftwareDistribution;
using CyviVia.ManagementSuite.Data;
using Business = CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class SourcePathPanelManager : PanelManager
    {
        #region Data members
        internal Business.FileReplSourcePath SourcePath;

        private CyviVia.ManagementSuite.ldPropertySheet.ldPropertySheetDialog _dialog;
        private SourcePathForm2 _abDialog;
        private bool _readOnly;

        internal SourcePathTargetsPanel TargetsPanel;
        internal SourcePathMirroringPanel MirroringPanel;
        internal SourcePathAgentPanel SourcePathAgentPanel;
        #endregion

        #region Accessors
        public CyviVia.ManagementSuite.ldPropertySheet.ldPropertySheetDialog Dialog
        {
            set { _dialog = value; }
            get { return _dialog; }
        }
        public bool ReadOnly
        {
            set { _readOnly = value; }
            get { return _readOnly; }
        }
        #endregion

        #region Ctor
        internal SourcePathPanelManager(Business.FileReplSourcePath sourcePath, SourcePathForm2 abDialog)
        {
            this.SourcePath = sourcePath;
            // A null argument means a new source path, so SourcePath is never null after
            // construction.
            if (SourcePath == null) SourcePath = new Business.FileReplSourcePath();
            _abDialog = abDialog;
        }
        #endregion

        #region PanelManager
        public bool OnOk(System.Collections.Hashtable hashTable)
        {
            if (!ValidatePanels())
                return false;

            // Any panel whose OnOk returns false stops here with nothing saved and the dialog
            // still open.
            foreach (PanelObject panelObject in hashTable.Values)
            {
                if (!panelObject.OnOk()) return false;
            }

            Cursor _saveCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            int saveResult = SourcePath.Save();

            // Associations are written only when Save reported success. TargetsPanel must have
            // been assigned by this point or this line throws.
            if (saveResult > 0)
            {
                List<int> saveServers = TargetsPanel.GetIncludedServerIDs();
                SourcePath.SavePreferredServerAssociations(saveServers);
            }

            Cursor.Current = Cursors.Default;

            // A result of zero or less counts as failure: the error is shown, and false keeps the
            // dialog open.
            if (saveResult <= 0)
            {
                MessageBox.Show(FileReplBiz.Strings.MessageText_FailedToSaveSourcePath, FileReplBiz.Strings.ToolTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            Cursor.Current = _saveCursor;
            this.Dialog.Close();
            return true;
        }
        /// <summary>
        /// Negative ids come back as their decimal text. Other ids are looked up and give the
        /// group's Guid, or the decimal text when no group matches, so 5 with no match gives "5".
        /// </summary>
        private string ConvertGroupIdnToGuid(int groupIdn)
        {
            string idn = groupIdn.ToString();
            if (groupIdn < 0) return idn;
            ECustomGroup group = ECustomGroup.Find(groupIdn);
            if (group != null)
            {
                return group.Guid;
            }
            return idn;
        }

        public bool OnApply(System.Collections.Hashtable hashTable)
        {
            return true;
        }

        public bool OnLoad(System.Collections.Hashtable hashTable)
        {
            // In read-only mode the form's OK is disabled and every panel's direct child controls
            // are turned off.
            if (ReadOnly)
            {
                MakeReadOnly(hashTable);
            }
            return true;
        }

        public bool OnCancel(System.Collections.Hashtable hashTable)
        {
            // DialogResult is set before Close so the caller sees Cancel.
            Dialog.DialogResult = DialogResult.Cancel;
            this.Dialog.Close();
            return true;
        }
        private bool ValidatePanels()
        {
            return true;
        }

        private void MakeReadOnly(System.Collections.Hashtable hashTable)
        {
            _abDialog.MakeReadOnly();
            foreach (PanelObject panelObject in hashTable.Values)
            {
                foreach (Control c in panelObject.Controls)
                {
                    c.Enabled = false;
                }
            }
        }
        #endregion
    }
}
