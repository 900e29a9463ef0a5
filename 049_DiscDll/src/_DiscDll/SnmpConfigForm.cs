/*
 * The SNMP settings of a discovery configuration: the v2 community, and the v3 user with its
 * authentication and privacy types and passwords, with the port, timeout (ms) and retries they
 * share. OK writes them into the parameter objects it was given; without the edit right it
 * opens read-only.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using INIReaderAPI;

namespace _DiscDll
{
    public class SnmpConfigForm : Form
    {
        private readonly SNMPV2Param _v2;
        private readonly SNMPV3Param _v3;
        private readonly TextBox textCommunity = new TextBox();
        private readonly NumericUpDown numericPort = new NumericUpDown();
        private readonly NumericUpDown numericTimeout = new NumericUpDown();
        private readonly NumericUpDown numericRetries = new NumericUpDown();
        private readonly TextBox textUser = new TextBox();
        private readonly ComboBox comboAuthType = new ComboBox();
        private readonly TextBox textAuthPassword = new TextBox();
        private readonly ComboBox comboPrivType = new ComboBox();
        private readonly TextBox textPrivPassword = new TextBox();
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();
        private int _top = 10;

        public SnmpConfigForm(SNMPV2Param v2, SNMPV3Param v3)
        {
            _v2 = v2;
            _v3 = v3;
            Name = "SnmpConfigForm";
            Text = "SNMP settings";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            numericPort.Maximum = 65535;
            numericTimeout.Maximum = 60000;
            numericRetries.Maximum = 10;
            comboAuthType.DropDownStyle = comboPrivType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboAuthType.Items.AddRange(v3.localizedAuthentication);
            comboPrivType.Items.AddRange(v3.localizedPrivacy);
            textAuthPassword.UseSystemPasswordChar = textPrivPassword.UseSystemPasswordChar = true;

            Row("Community (v2):", textCommunity, "textCommunity");
            Row("Port:", numericPort, "numericPort");
            Row("Timeout (ms):", numericTimeout, "numericTimeout");
            Row("Retries:", numericRetries, "numericRetries");
            Row("User (v3):", textUser, "textUser");
            Row("Authentication:", comboAuthType, "comboAuthType");
            Row("Authentication password:", textAuthPassword, "textAuthPassword");
            Row("Privacy:", comboPrivType, "comboPrivType");
            Row("Privacy password:", textPrivPassword, "textPrivPassword");
            buttonOK.Name = "buttonOK";
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Bounds = new Rectangle(170, _top + 5, 80, 25);
            buttonOK.Click += delegate { Save(); };
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Bounds = new Rectangle(260, _top + 5, 80, 25);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(350, _top + 40);

            textCommunity.Text = v2.community;
            numericPort.Value = Math.Min(numericPort.Maximum, Math.Max(0, v2.port));
            numericTimeout.Value = Math.Min(numericTimeout.Maximum, Math.Max(0, v2.timeOut));
            numericRetries.Value = Math.Min(numericRetries.Maximum, Math.Max(0, v2.retries));
            textUser.Text = v3.userName;
            comboAuthType.SelectedIndex = v3.GetConcreteAuthenticationIndex(v3.authType);
            textAuthPassword.Text = v3.authPassword;
            comboPrivType.SelectedIndex = v3.GetConcretePrivacyIndex(v3.privType);
            textPrivPassword.Text = v3.privPassword;
        }

        public bool CanEdit
        {
            set { buttonOK.Enabled = value; }
        }

        private void Save()
        {
            _v2.community = textCommunity.Text.Trim();
            _v2.port = _v3.port = (int)numericPort.Value;
            _v2.timeOut = _v3.timeOut = (int)numericTimeout.Value;
            _v2.retries = _v3.retries = (int)numericRetries.Value;
            _v3.userName = textUser.Text.Trim();
            _v3.authType = _v3.GetConcreteAuthenticationString(comboAuthType.SelectedIndex);
            _v3.authPassword = textAuthPassword.Text;
            _v3.privType = _v3.GetConcretePrivacyString(comboPrivType.SelectedIndex);
            _v3.privPassword = textPrivPassword.Text;
        }

        private void Row(string label, Control box, string name)
        {
            Label caption = new Label();
            caption.Text = label;
            caption.Bounds = new Rectangle(10, _top + 3, 150, 20);
            Controls.Add(caption);
            box.Name = name;
            box.Bounds = new Rectangle(170, _top, 170, 22);
            Controls.Add(box);
            _top += 30;
        }
    }
}
