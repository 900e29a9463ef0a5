/*
 * Edits one ActiveSync device type entry: its name, its description and whether connections are
 * allowed. The caller fills CurrentDeviceList with the existing entries and, when renaming, sets
 * CurrentName, which also remembers the old name. OK is recalculated on each name change and is
 * enabled only while the name is non-empty and does not clash, ignoring case, with another entry.
 * Key presses in the name box are filtered so that only certain characters can be typed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;
using Mobile.Public;

namespace Mobile.WinUI.Settings
{
    public partial class DeviceTypeForm : Form
    {
        #region Instance properties and methods

        /// <summary>
        /// Empty means a new entry. Otherwise it holds the name the entry had when CurrentName was
        /// set, and the duplicate check lets the entry keep that name.
        /// </summary>
        private string _rename { get; set; }

        public List<ActiveSyncDeviceTypeAccessData> CurrentDeviceList { get; set; }

        public string CurrentName
        {
            get
            {
                return deviceName.Text;
            }

            set
            {
                // The chained assignment stores _rename before the text changes, so the
                // TextChanged check already sees the old name. CurrentDeviceList should be set
                // first so that check includes it.
                deviceName.Text = _rename = value;
            }
        }

        public string CurrentDescription
        {
            get
            {
                return deviceDescription.Text;
            }

            set
            {
                deviceDescription.Text = value;
            }
        }

        public bool CurrentAllowed
        {
            get
            {
                return allowConnectionChk.Checked;
            }

            set
            {
                allowConnectionChk.Checked = value;
            }
        }

        /// <summary>
        /// The comparison ignores case. With a list holding "iPhone", typing "IPHONE" fails for a
        /// new entry, but it passes while renaming "iphone", because the clashing record is the one
        /// being renamed.
        /// </summary>
        private bool isUnique
        {
            get
            {
                foreach (ActiveSyncDeviceTypeAccessData record in CurrentDeviceList)
                {
                    if (record.Name.ToUpper().Equals(CurrentName.ToUpper()))
                    {
                        if (_rename.Length.Equals(0) || !record.Name.ToUpper().Equals(_rename.ToUpper()))
                            return false;
                    }
                }

                return true;
            }
        }
        #endregion

        #region Constructor

        public DeviceTypeForm()
        {
            InitializeComponent();
            CurrentDeviceList = new List<ActiveSyncDeviceTypeAccessData>();
            _rename = string.Empty;
        }
        #endregion

        private void SetOKState()
        {
            okBtn.Enabled = ((deviceName.Text.Length > 0) && isUnique);
        }

        #region Event handler methods

        private void deviceName_TextChanged(object sender, EventArgs e)
        {
            SetOKState();
        }

        private void deviceName_KeyDown(object sender, KeyEventArgs e)
        {
            // Allows Backspace, Delete, the Shift key itself and the minus key. It also allows
            // top-row digits unless Shift is the only modifier, with Shift+2 and Shift+4 excepted,
            // plus numeric-pad digits and letters A–Z. Any other key, such as space or Shift+3,
            // has its key press suppressed.
            if (e.KeyCode != Keys.Back &&
                e.KeyCode != Keys.Delete &&
                e.KeyCode != Keys.Shift &&
                e.KeyCode != Keys.ShiftKey &&
                e.KeyCode != Keys.OemMinus &&
                (((int)e.KeyCode) < 48 || ((int)e.KeyCode) > 57 || e.Modifiers == Keys.Shift) &&
                !(e.KeyCode == Keys.D2 && ((e.Modifiers & Keys.Shift) != 0)) &&
                !(e.KeyCode == Keys.D4 && ((e.Modifiers & Keys.Shift) != 0)) &&
                !(((int)e.KeyCode) >= 0x60 && ((int)e.KeyCode) <= 0x69) &&
                !(((int)e.KeyCode) >= 0x41 && ((int)e.KeyCode) <= 0x5A))
            {
                e.SuppressKeyPress = true;
            }
        }
        #endregion

    }
}
