/*
 * Holds shared input helpers and two configuration panels. NumEdit is a text box that refuses
 * keystrokes, pastes and assigned text that would not parse to an integer between Min and Max, and
 * CustomClientCfgPanelObject adds range checks for NumericUpDown controls that report through an
 * ErrorProvider. NixCBA edits a core name, a path and a set of trusted certificates: the
 * constructor fills and checks the certificate list, OnLoad copies the manager's NixCBADataObject
 * into the controls, and OnOk validates and writes them back. LocalSchedulerEnabledObject keeps
 * one LocalSchedulerListItem that is filled from a command form and can describe itself in a
 * control.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Resources;
using System.Net;


using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.Data.SqlClient;
using CyviVia.ManagementSuite.WinConsole.Help;


namespace ClientConfig
{
    #region class NumEdit
    /// <summary>
    /// This class provides a numeric edit box.
    /// This is a textbox that will only accept integer numbers
    /// NOTE :Only non-negative integer number is allowed for this class.
    /// If a negative integer is required, another parameters should be set, the minimum integer value.
    /// </summary>
    public class NumEdit : TextBox
    {
        /// <summary>
        /// Inclusive bounds used by IsValid; both start at 0, so until Max is set only an empty
        /// string or "0" is accepted.
        /// </summary>
        private int m_min;
        private int m_max;

        public NumEdit()
        {
            // An empty context menu replaces the default edit menu, so right-click offers no Paste
            // or Cut that would skip the checks in ProcessCmdKey.
            this.ContextMenu = new ContextMenu();
        }

        [Category("Behavior"),
        Description("Sets the Minimum allowed value")]
        public int Min
        {
            get { return m_min; }
            set { m_min = CheckMin(value); }
        }

        [Category("Behavior"),
        Description("Sets the Maximum allowed value")]
        public int Max
        {
            get { return m_max; }
            set { m_max = CheckMax(value); }
        }

        public override string Text
        {
            get { return base.Text; }
            // A value that fails IsValid is dropped silently: the text keeps its previous contents
            // and no exception is raised.
            set { if (IsValid(value)) base.Text = value; }
        }

        private bool IsValid(string val)
        { //Verify that the current/new value passes our filter
            bool isValid = true;
            // An empty box counts as valid so a cleared field is not blocked; code reading Text
            // must be ready for the empty string.
            if (val.Equals("") || val.Equals(String.Empty)) return isValid;

            // A lone minus sign passes only when Min is negative, letting an unfinished negative
            // entry stand.
            if (Min < 0)
            {
                //Make sure New/Just Typed Value isn't just a '-' char without numbers following it
                if (val.Equals("-"))
                {
                    return isValid;
                }
            }

            try
            {
                // Int32.Parse throws on letters, decimals or values beyond the int range, and the
                // catch turns each into invalid; with Min 1 and Max 60, "75" parses but fails the
                // range test.
                int v = Int32.Parse(val);
                isValid &= ((v >= Min) && (v <= Max));
            }
            catch
            {
                isValid = false;
            }
            return isValid;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.V | Keys.Control)
                // a paste might put an invalid value in there.  If it does
                //   it is rejected.
                // With a right-click, or if a number was on the clipboard before, it will
                //   get changed to 0 after the context menu opens
                || keyData == (Keys.LButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Shift))
            {
                // The would-be text is rebuilt by replacing the selection with the clipboard text:
                // with "1234", selection start 1 and length 2, pasting "9" gives "194", which
                // IsValid then checks.
                IDataObject clip = Clipboard.GetDataObject();
                string s = this.Text.Substring(0, this.SelectionStart) + (string) clip.GetData(DataFormats.Text)
                    + this.Text.Substring(this.SelectionStart + this.SelectionLength);
                // Returning true marks the key as handled, so the paste never reaches the base
                // text box and the contents stay unchanged.
                if (!this.IsValid(s)) return (true);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            char keyChar = e.KeyChar;

            // Only digits and Backspace get through; every other character, including '-', is
            // swallowed here, and typed digits are not checked against Min or Max at this point.
            if (!char.IsDigit(keyChar) && keyChar != Convert.ToChar(Keys.Back))
            {
                e.Handled = true;
                return;
            }
            base.OnKeyPress(e);
        }

        private int CheckMin(int Min)
        {
            if (Int32.MinValue > Min)
            {
                return Int32.MinValue;
            }

            return Min;
        }

        private int CheckMax(int Max)
        {
            if (Int32.MaxValue < Max)
            {
                return Int32.MaxValue;
            }

            return Max;

        }

    }
    #endregion

    #region class CustomClientCfgPanelObject

    /// <summary>
    /// return the value after the validation of the private control of the subclass.
    /// If the control holds the valid value, return true. else return false.
    /// </summary>
    public class CustomClientCfgPanelObject : ClientConfigPanelObject
    {
        public CustomClientCfgPanelObject()
        {
        }

        /// <summary>
        /// This fucntion validate the value of the control(up down control)
        /// if the value is valid, return true
        /// else return false.
        /// </summary>
        /// <param name="errorprovider"></param>
        /// <param name="updowncontrol"></param>
        /// <returns></returns>
        protected bool ValidateUpDownControl(ErrorProvider errorprovider, object updowncontrol)
        {

            // Messages come from the assembly's Resource1 table; EnterIntegerScope is formatted
            // with min and max as its two arguments.
            ResourceManager resources = new ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());

            String errorMsg = "";
            //validate the value of the input control.
            int min;
            int max;
            // A disabled control is never flagged, so the SetError call below clears its error
            // text even if its value is out of range.
            if (((NumericUpDown) updowncontrol).Enabled && !ValidateUpDownControl(updowncontrol, out min, out max))
            {// if the min ,max control is invalid, set the errorstr prompt to the errorstr parameter.
                errorMsg = resources.GetString("EnterIntegerScope");
                errorMsg = String.Format(errorMsg, min, max);
            }
            //set the errorstr text to the error provider
            errorprovider.SetError((Control) updowncontrol, (string) errorMsg);

            // The result is read back from the provider, so it always matches whether an error is
            // shown beside the control.
            bool isValid = (errorprovider.GetError((Control) updowncontrol).Length == 0);
            return isValid;
        }

        /// <summary>
        /// the parameters of the funciton :
        /// 1. updowncontrol is numerireupDown WIN32 control.
        /// 2. min - the min value allowed for the 
        /// 3. max - the max valuce allowed for the control
        /// 4. the return value specify if the value is valid.
        /// </summary>
        /// <param name="updowncontrol"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        protected bool ValidateUpDownControl(object updowncontrol, out int min, out int max)
        {

            min = 0;
            max = 0;

            try
            {
                // decimal.ToInt32 truncates toward zero and throws OverflowException for bounds
                // outside the int range; that exception lands in the catch and makes the value
                // invalid.
                min = decimal.ToInt32(((NumericUpDown) updowncontrol).Minimum);
                max = decimal.ToInt32(((NumericUpDown) updowncontrol).Maximum);
                // The typed Text is checked rather than Value, so an entry not yet committed by
                // the control is caught; empty text or any '.' is rejected before parsing, so
                // "2.5" fails even if 2.5 lies in range.
                string tempStr = ((NumericUpDown) updowncontrol).Text.Trim();
                if ((tempStr.Length == 0) || (tempStr.IndexOf(".") >= 0))
                {
                    return false;
                }
                // Convert.ToInt32 throws on text such as "12a", which the catch reports as
                // invalid; min and max are already set by then, so the caller can still show the
                // allowed range.
                int textnum = Convert.ToInt32(((NumericUpDown) updowncontrol).Text);
                if (textnum > max || textnum < min)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }


    }

    #endregion

    #region class NixCBA

    /// <summary>
    /// Panel editing the core name, a path and the checked set of trusted certificates, all stored
    /// in the NixCBADataObject of a NixClientConfigPanelManager.
    /// </summary>
    public class NixCBA : CustomClientCfgPanelObject
    {
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.Label TreeList;
        protected System.Windows.Forms.TextBox textBoxPath;
        protected System.Windows.Forms.Label label5;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Panel panel1;
        protected System.Windows.Forms.RichTextBox richTextBox2;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.ImageList imageList1;
        protected System.Windows.Forms.CheckedListBox checkedListBoxTrustedCertificates;
        private System.Windows.Forms.Label labelPossibleValuesCoreNameInDomain;
        private System.Windows.Forms.Label labelPossibleValuesIPAddr;
        private Button buttonCoreNameTest;
        private TextBox textBoxCoreName;
        private ErrorProvider errorProviderCoreName;
        private System.Resources.ResourceManager resources; // to store UI strings
        private ArrayList listCertificates; // to store trusted certificates
        private NixCBADataObject _data; // INTERNAL use
        private HelpIDs _help; // current HelpID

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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(NixCBA));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.TreeList = new System.Windows.Forms.Label();
            this.textBoxPath = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.richTextBox2 = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.checkedListBoxTrustedCertificates = new System.Windows.Forms.CheckedListBox();
            this.labelPossibleValuesCoreNameInDomain = new System.Windows.Forms.Label();
            this.labelPossibleValuesIPAddr = new System.Windows.Forms.Label();
            this.buttonCoreNameTest = new System.Windows.Forms.Button();
            this.textBoxCoreName = new System.Windows.Forms.TextBox();
            this.errorProviderCoreName = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.errorProviderCoreName)).BeginInit();
            this.SuspendLayout();
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.TreeList);
            this.groupBox1.Controls.Add(this.textBoxPath);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // TreeList
            //
            resources.ApplyResources(this.TreeList, "TreeList");
            this.TreeList.Name = "TreeList";
            //
            // textBoxPath
            //
            resources.ApplyResources(this.textBoxPath, "textBoxPath");
            this.textBoxPath.Name = "textBoxPath";
            //
            // label5
            //
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // panel1
            //
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.richTextBox2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            //
            // richTextBox2
            //
            this.richTextBox2.BackColor = System.Drawing.SystemColors.Control;
            this.richTextBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox2.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.richTextBox2, "richTextBox2");
            this.richTextBox2.Name = "richTextBox2";
            this.richTextBox2.ReadOnly = true;
            this.richTextBox2.TabStop = false;
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // imageList1
            //
            this.imageList1.ImageStream =
                ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList1.Images.SetKeyName(0, "");
            //
            // checkedListBoxTrustedCertificates
            //
            this.checkedListBoxTrustedCertificates.CheckOnClick = true;
            resources.ApplyResources(this.checkedListBoxTrustedCertificates, "checkedListBoxTrustedCertificates");
            this.checkedListBoxTrustedCertificates.Name = "checkedListBoxTrustedCertificates";
            this.checkedListBoxTrustedCertificates.ItemCheck +=
                new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxTrustedCertificates_ItemCheck);
            //
            // labelPossibleValuesCoreNameInDomain
            //
            resources.ApplyResources(this.labelPossibleValuesCoreNameInDomain, "labelPossibleValuesCoreNameInDomain");
            this.labelPossibleValuesCoreNameInDomain.Name = "labelPossibleValuesCoreNameInDomain";
            //
            // labelPossibleValuesIPAddr
            //
            resources.ApplyResources(this.labelPossibleValuesIPAddr, "labelPossibleValuesIPAddr");
            this.labelPossibleValuesIPAddr.Name = "labelPossibleValuesIPAddr";
            //
            // buttonCoreNameTest
            //
            resources.ApplyResources(this.buttonCoreNameTest, "buttonCoreNameTest");
            this.buttonCoreNameTest.Name = "buttonCoreNameTest";
            this.buttonCoreNameTest.Click += new System.EventHandler(this.buttonCoreNameTest_Click);
            //
            // textBoxCoreName
            //
            resources.ApplyResources(this.textBoxCoreName, "textBoxCoreName");
            this.textBoxCoreName.Name = "textBoxCoreName";
            //
            // errorProviderCoreName
            //
            this.errorProviderCoreName.ContainerControl = this;
            resources.ApplyResources(this.errorProviderCoreName, "errorProviderCoreName");
            //
            // NixCBA
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelPossibleValuesCoreNameInDomain);
            this.Controls.Add(this.labelPossibleValuesIPAddr);
            this.Controls.Add(this.buttonCoreNameTest);
            this.Controls.Add(this.textBoxCoreName);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.checkedListBoxTrustedCertificates);
            this.Name = "NixCBA";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (this.errorProviderCoreName)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// INTERNAL use.
        /// </summary>
        public NixCBADataObject Data
        {
            get
            {
                // The data object is fetched on first use and cached; before a manager is attached
                // this returns null. The cast throws InvalidCastException if the manager is not a
                // NixClientConfigPanelManager.
                if (_data == null && PanelManager != null)
                {
                    _data = ((NixClientConfigPanelManager) PanelManager).NixCBADataObject;
                }
                return _data;
            }
        }

        public HelpIDs CurrentHelpID
        {
            get { return _help; }
            // HelpID reports this value, so the owner sets it to choose the help topic; until then
            // it holds the enum's default value.
            set { _help = value; }
        }

        public NixCBA()
        {
            // Created first so that the validation messages and event handlers in this panel can
            // read their strings.
            resources = new ResourceManager("ClientConfig.Resource1", System.Reflection.Assembly.GetExecutingAssembly());
            InitializeComponent();
            // Set defaut values
            SetDefaultValues();
        }

        /// <summary>
        /// Runs from the constructor, so each new panel queries the certificate list once and
        /// starts with every certificate checked.
        /// </summary>
        public void SetDefaultValues()
        {
            //initial trusted certificates
            InitialCertificates();
        }

        public override bool OnOk()
        {
            // ValidateCertificates shows its own message box before returning false, so a false
            // result from OnOk has already told the user why.
            bool bRetVal = false;

            // Verify Certificates Check
            if (!ValidateCertificates())
                return bRetVal;

            try
            {
                // Any exception while writing, including a null Data when no manager is attached,
                // is swallowed and reported as false; fields written before the failure stay
                // changed.
                Data.Path = textBoxPath.Text.Trim();
                Data.CoreName = textBoxCoreName.Text.Trim(); // trim leading blanks as well as trailing blanks.

                // build trusted certificates
                foreach (CheckedListBoxItem item in checkedListBoxTrustedCertificates.Items)
                {
                    // Every listed certificate is passed with a true or false checked flag, not
                    // only the checked ones, so AddCertificate receives each KEY together with its
                    // state.
                    Data.AddCertificate(item.KEY, checkedListBoxTrustedCertificates.CheckedItems.Contains(item));
                }

                bRetVal = true;
            }
            catch (System.Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }


        /// <summary>
        /// This method will set the current config state to match the dataobject value.
        /// </summary>
        /// <returns></returns>
        public override bool OnLoad()
        {
            // Returns false without touching the controls when no manager is attached.
            bool bRetVal = false;

            if (PanelManager == null)
                return bRetVal;

            try
            {
                // Display current settings.
                textBoxCoreName.Text = Data.CoreName;
                textBoxPath.Text = Data.Path;

                // Items.Contains finds a match only if CheckedListBoxItem's equality treats a
                // probe built from an empty label and the stored key as equal to the listed item.
                ArrayList _checkedItems = new ArrayList();

                // Set TrustedCertificates to the current settings.
                foreach (string key in Data.certs.Keys)
                {
                    CheckedListBoxItem item = new CheckedListBoxItem("", key);
                    if (checkedListBoxTrustedCertificates.Items.Contains(item))
                    {
                        _checkedItems.Add(item);
                    }
                }

                // Make sure none of the checkedlistbox item
                // out of the checked items collection.
                if (_checkedItems.Count > 0)
                {
                    // Items are only ever unchecked here, relying on the constructor having
                    // checked them all; with listed keys A, B and C and stored keys A and C, only
                    // B is unchecked. If no stored key matches, the list stays fully checked.
                    for (int i = 0; i < checkedListBoxTrustedCertificates.Items.Count; ++i)
                    {
                        object item = checkedListBoxTrustedCertificates.Items[i];
                        if (!_checkedItems.Contains(item))
                        {
                            // Unchecking raises ItemCheck; since the matched items stay checked,
                            // the handler's last-item guard does not stop these changes.
                            checkedListBoxTrustedCertificates.SetItemChecked(
                                checkedListBoxTrustedCertificates.Items.IndexOf(item), false);
                        }
                    }
                }

                bRetVal = true;
            }
            catch (System.Exception)
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        public override string TreeNodeName
        {
            get
            {
                // The node label is read from the resources of type cba under TreeList.Text, not
                // from the Resource1 table used elsewhere in this class.
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(cba));
                return resources.GetString("TreeList.Text");
            }
        }

        public override HelpIDs HelpID
        {
            get { return CurrentHelpID; }
        }

        private string BuildRegMultiString(ArrayList list)
        {
            // Each entry is followed by the [~] separator and the string also starts with one:
            // {"a", "b"} gives "[~]a[~]b[~]", and an empty list gives "[~]".
            string strRetVal = "[~]";

            for (int i = 0; i < list.Count; i++)
            {
                strRetVal += (string) list[i] + "[~]";
            }

            return strRetVal;
        }

        /// <summary>
        /// Return trustedCertificate list
        /// </summary>
        /// <returns></returns>
        public CheckedListBox.ObjectCollection GetCheckedListBoxObjectCollection()
        {
            // The live Items collection is returned, so callers that add or remove entries change
            // the displayed list directly.
            return checkedListBoxTrustedCertificates.Items;
        }

        /// <summary>
        /// Get all certificates and box them.
        /// </summary>
        public void InitialCertificates()
        {
            listCertificates = new System.Collections.ArrayList();
            GetCoreInfo gci = new GetCoreInfo();
            // The list is read after GetTrustedCertificateList returns, and each entry it then
            // holds is added to the box already checked.
            gci.GetTrustedCertificateList(listCertificates);

            foreach (object task in listCertificates)
            {
                checkedListBoxTrustedCertificates.Items.Add(task, true);
            }
        }

        /// <summary>
        /// Validate the certificate(s) selected.  Verify the certificate has been selected for checking.
        /// </summary>
        /// <returns></returns>
        public bool ValidateCertificates()
        {
            bool isValid = false;

            // Two failures show different messages: an empty list shows Cert_Error, and a
            // non-empty list with nothing checked shows Certificate_Text. Only a list with at
            // least one checked item returns true.
            if (checkedListBoxTrustedCertificates.Items.Count > 0)
            {
                //at least one
                if (checkedListBoxTrustedCertificates.CheckedItems.Count == 0)
                {
                    // none checked
                    string caption = resources.GetString("Certificate_Text");
                    string title = resources.GetString("Remote_Client_Config");
                    MessageBox.Show(caption, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    isValid = false;
                }
                else
                    isValid = true;
            }
            else
            {
                // none in list ... not possible with error logging on the UI side but doesn't hurt to check
                string caption = resources.GetString("Cert_Error");
                string title = resources.GetString("Remote_Client_Config");
                MessageBox.Show(caption, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Handle Selecting/Deselecting checkedList items. Also prevent the removal of the last selected item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkedListBoxTrustedCertificates_ItemCheck(object sender,
            System.Windows.Forms.ItemCheckEventArgs e)
        {
            // ItemCheck fires before the change is applied, so CheckedItems still counts the item
            // being cleared; a count of 1 means it is the last checked one, and setting NewValue
            // back to Checked cancels the change.
            if (checkedListBoxTrustedCertificates.CheckedItems.Count == 1 && // last one
                e.CurrentValue == CheckState.Checked && e.NewValue == CheckState.Unchecked)
            {
                // do not allow it to be unchecked, checked will be reset.
                e.NewValue = CheckState.Checked;


                // The message is shown only while the panel is visible; unchecks made from code
                // while it is hidden are still blocked, just without a message.
                if (this.Visible)
                {
                    // show message
                    string caption = resources.GetString("Certificate_Text");
                    string title = resources.GetString("Remote_Client_Config");
                    MessageBox.Show(caption, title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Handle the help button click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            Help();
        }

        private void buttonCoreNameTest_Click(object sender, System.EventArgs e)
        {
            string errorMsg;

            // Runs the same check as ValidatePanel, including the DNS lookup, so a failed test
            // also sets the error icon beside the core name box.
            if (ValidatePanel(out errorMsg))
            {
                MessageBox.Show(string.Format(resources.GetString("ResolveName.OK"), textBoxCoreName.Text),
                    resources.GetString("ResolveName.Caption"));
            }
            else
            {
                MessageBox.Show(errorMsg, resources.GetString("ResolveName.Caption"));
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the text is not a literal IP address, so the
        /// caller can fall back to name resolution.
        /// </summary>
        IPAddress ParseIpAddress(string host)
        {
            IPAddress ipAddress = null;

            try
            {
                ipAddress = IPAddress.Parse(host);
            }
            catch
            {
                return null;
            }

            return ipAddress;
        }

        protected bool ValidateCoreName(ErrorProvider errorprovider, object coreNameControl)
        {
            bool isValid = false;
            errorprovider.SetError((Control) coreNameControl, "");

            // The name is always read from textBoxCoreName whatever control is passed in;
            // coreNameControl only decides where the error icon appears.
            string coreName = textBoxCoreName.Text.Trim();
            if (coreName == "")
            {
                errorprovider.SetError((Control) coreNameControl, resources.GetString("ResolveName.Empty"));
            }
            else if (!coreName.Contains(".")) // require fqdn or ip address
            {
                errorprovider.SetError((Control) coreNameControl, resources.GetString("ResolveName.NotFqdnNorIpAddr"));
            }
            else
            {
                try
                {
                    IPAddress ipAddress = ParseIpAddress(coreName);

                    if (ipAddress != null)
                    {
                        // An address is checked by reverse lookup and a name by forward lookup;
                        // either throws on failure and lands in the catch below. Both calls are
                        // synchronous, so the UI waits until DNS answers.
                        System.Net.Dns.GetHostByAddress(ipAddress);
                    }
                    else
                    {
                        System.Net.Dns.GetHostEntry(coreName);
                    }

                    isValid = true;
                }
                catch
                {
                    errorprovider.SetError((Control) coreNameControl,
                        string.Format(resources.GetString("ResolveName.Fail"), coreName));
                }
            }

            return isValid;
        }

        public override bool ValidatePanel(out string errorMsg)
        {
            // errorMsg is taken from the provider, so it carries the same localized text that is
            // shown beside the box.
            bool isValid = ValidateCoreName(errorProviderCoreName, textBoxCoreName);
            errorMsg = errorProviderCoreName.GetError((Control) textBoxCoreName);
            return isValid;
        }

    }

    #endregion

    #region class LocalSchedulerEnabledObject

    /// <summary>
    /// Holds one LocalSchedulerListItem for a scheduler settings panel; the item is created once
    /// with empty arguments and then updated in place.
    /// </summary>
    public class LocalSchedulerEnabledObject : CustomClientCfgPanelObject
    {
        private System.ComponentModel.IContainer components;

        LocalSchedulerListItem _schedulerItem = new LocalSchedulerListItem("", "");

        public LocalSchedulerEnabledObject()
        {
            InitializeComponent();
        }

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

        public LocalSchedulerListItem SchedulerItem
        {
            set
            {
                // The setter copies each setting into the existing _schedulerItem instead of
                // storing the passed object, so the getter always returns the same instance and
                // later changes to the caller's object do not reach it. Any setting added to
                // LocalSchedulerListItem must also be copied here or it will be lost. A null value
                // throws NullReferenceException.
                _schedulerItem.Command = value.Command;
                _schedulerItem.Parameter = value.Parameter;
                _schedulerItem.StartTime = value.StartTime;
                _schedulerItem.FrequencyType = value.FrequencyType;
                _schedulerItem.FrequencyValue = value.FrequencyValue;
                _schedulerItem.BandwidthType = value.BandwidthType;
                _schedulerItem.BandwidthMachine = value.BandwidthMachine;
                _schedulerItem.HourOfDayStart = value.HourOfDayStart;
                _schedulerItem.HourOfDayEnd = value.HourOfDayEnd;
                _schedulerItem.DayOfWeekStart = value.DayOfWeekStart;
                _schedulerItem.DayOfWeekEnd = value.DayOfWeekEnd;
                _schedulerItem.DayOfMonthStart = value.DayOfMonthStart;
                _schedulerItem.DayOfMonthEnd = value.DayOfMonthEnd;
                _schedulerItem.StartTimeEnabled = value.StartTimeEnabled;
                _schedulerItem.FrequencyEnabled = value.FrequencyEnabled;
                _schedulerItem.BandwidthEnabled = value.BandwidthEnabled;
                _schedulerItem.TimeOfDayEnabled = value.TimeOfDayEnabled;
                _schedulerItem.DayOfWeekEnabled = value.DayOfWeekEnabled;
                _schedulerItem.DayOfMonthEnabled = value.DayOfMonthEnabled;
                _schedulerItem.IPAddressChangedEnabled = value.IPAddressChangedEnabled;
                _schedulerItem.MachineLockedState = value.MachineLockedState;
                _schedulerItem.RandomDelayHours = value.RandomDelayHours;
                _schedulerItem.RandomDelayChecked = value.RandomDelayChecked;
                _schedulerItem.MinDelayMinutes = value.MinDelayMinutes;
                _schedulerItem.UserLoginEvent = value.UserLoginEvent;
            }
            get { return _schedulerItem; }
        }


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public void SetDescriptionText(Control textBox)
        {
            // An empty description disables the target control; any other text enables it.
            string descriptionStr = SchedulerItem.DescriptionNoName;
            textBox.Text = descriptionStr;
            if (descriptionStr != "")
                textBox.Enabled = true;
            else
                textBox.Enabled = false;
        }

        /// <summary>
        /// This function gets the data from the commandForm control and stores in _schedulerItem.
        /// </summary>
        /// <param name="commandForm"></param>
        public void GetLocalSchedulerCommandFormData(LocalSchedulerCommandForm commandForm)
        {
            // A fresh item is filled from the form by SaveItemParameters and then copied field by
            // field into _schedulerItem through the SchedulerItem setter.
            LocalSchedulerListItem localScheduler = new LocalSchedulerListItem("", "");
            LocalSchedulerConfigWizard.SaveItemParameters(commandForm, ref localScheduler);
            SchedulerItem = localScheduler;
        }
    }

    #endregion
}
